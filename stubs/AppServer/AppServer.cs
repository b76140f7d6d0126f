// Plain stand-in of the application server behind ServiceReference.IKBpBevfaWCF (the product's
// own server, providers over a database, which can't be had here). It hosts the contract at the
// address ServiceWrapper builds for localhost, prints each call it receives and answers from that
// call's own input. Run: mono AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KBpBevfaBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKBpBevfaWCF
    {
        private readonly SortedSet<string> providers = new SortedSet<string>();
        private string user;
        private string company;

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKBpBevfaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + nameof(IKBpBevfaWCF));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Show(object value)
        {
            if (value == null) return "null";
            if (value is string) return "\"" + value + "\"";
            if (value is byte[]) return Encoding.UTF8.GetString((byte[])value);
            if (value is object[]) return "{" + string.Join(", ", ((object[])value).Select(Show)) + "}";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Prints the call and returns it as text; only a logged-in session may call.</summary>
        private string Call(string operation, params object[] args)
        {
            string text = (company == null ? "" : "[" + company + "] ") + operation + "(" + string.Join(", ", args.Select(Show)) + ")";
            Console.WriteLine(text);
            if (user == null) throw new FaultException("Sesion sin login: " + operation);
            return text;
        }

        private string Provider(string operation, string providerName, params object[] args)
        {
            string text = Call(operation, new object[] { providerName }.Concat(args).ToArray());
            if (string.IsNullOrEmpty(providerName)) throw new FaultException(operation + ": falta el nombre del proveedor");
            providers.Add(providerName);
            return text;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = Convert.ToString(pDataIN.ElementAtOrDefault(0));
            Console.WriteLine("ProgramLogin(" + Show(login) + ", ***)");
            pDataOUT = new object[] { login };
            pStError = login == "" ? "Falta el usuario" : Convert.ToString(pDataIN.ElementAtOrDefault(1)) == "" ? "Falta la clave" : "";
            if (pStError != "") return 1;
            user = login;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider(nameof(AS_ApplyUpdates), ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string packet = Provider(nameof(AS_GetRecords), ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return Encoding.UTF8.GetBytes(packet);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Provider(nameof(AS_DataRequest), ProviderName, (object)Data);
        }

        public object AS_GetProviderNames()
        {
            Call(nameof(AS_GetProviderNames));
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Provider(nameof(AS_GetParams), ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Provider(nameof(AS_RowRequest), ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Provider(nameof(AS_Execute), ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Call(nameof(Generic), (object)pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call(nameof(BuscarFechaServidor));
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call(nameof(ActualizarSalidas), pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Call(nameof(BuscarPathProgramaArreglo), pArrPrograma, pStParams, pStTipUsua, pStCodUsua) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call(nameof(GenerarRMT), (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call(nameof(AsignaEmpresa), (object)pDataIN);
            company = Convert.ToString(pDataIN.ElementAtOrDefault(0));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { Call(nameof(EjecutarSQL), (object)pDataIN) };
            pStError = "";
            return 0;
        }
    }
}
