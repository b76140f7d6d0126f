/*
 * Exposes a remote application server to COM clients by forwarding Midas-style provider calls and
 * a set of helper operations over a WCF channel to the IKBpBevfaWCF service. Set_Appserver must
 * run first to build the channel. ProgramLogin normally follows and stores its input, so that
 * InicializaServer can rebuild the channel and log in again. Most provider calls and EjecutarSQL
 * use that reconnect to repeat a call once after a CommunicationException, while the other methods
 * only report it. Service faults, timeouts and other errors are rethrown as COMException, usually
 * with the exception's type name in front. Dispose closes the channel, or aborts it if it has
 * faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KBpBevfaBD
{
    [Guid("07552BD1-5DA2-4E18-8258-77874984F388"),
     ClassInterface(ClassInterfaceType.AutoDual),
     ComVisible(true), ProgId("KBpBevfaBD.KBpBevfa")]
    public class KBpBevfa : IAppServerBridge, Midas.IAppServer, IDisposable
    {
        #region fields
        /// <summary>
        /// Channel shared by every call and replaced by Set_Appserver. It is cast to IClientChannel
        /// for Abort, Close and State, so those lines depend on the object from ServiceWrapper
        /// implementing that interface.
        /// </summary>
        private ServiceReference.IKBpBevfaWCF com;
        /// <summary>
        /// Last login input. ProgramLogin sets it before contacting the service, so
        /// InicializaServer can replay the same login after a reconnect even if the first attempt
        /// failed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the replayed login's outputs. Only the error text is used, as the
        /// COMException message when the replay returns non-zero.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint parts kept by Set_Appserver so that InicializaServer can reuse them.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Session-expired text placed after the exception type name in many catch blocks. A
        /// timeout in AS_GetParams, for example, yields "System.TimeoutException" followed directly
        /// by this text. The helper methods insert two spaces between the two parts.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion

        #region private functions
        /// <summary>
        /// Rebuilds the channel from the stored host and port, then repeats ProgramLogin with
        /// whatever input it last stored, or null if it never ran. A non-zero result throws a
        /// COMException with the service's error text. A COMException raised inside ProgramLogin
        /// also propagates, so in either case the caller's retry never runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores both values so a later reconnect can recreate an equivalent channel, then aborts
        /// the current channel and replaces it.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // Abort drops the old channel at once and does not throw if the channel is faulted.
            // The contract requires a session, so the new channel starts a new one, which is why
            // InicializaServer logs in again after this call.
            if (com != null) ((IClientChannel)com).Abort();

            com = (new ServiceWrapper<ServiceReference.IKBpBevfaWCF>(host, port)).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        #region public functions
        /// <summary>
        /// Retries once after reconnecting on a communication error; a timeout is reported with the
        /// session-expired message, since the server may already have applied the delta. A failure
        /// in the retry is not caught here and reaches the caller as the raw exception.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // If Set_Appserver has never run, com is null here. The resulting
                // NullReferenceException falls to the last catch and becomes a COMException with
                // its type name in front, and the same holds in every method below.
                Object dsSal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, which COM interop marshals as a null
                // variant instead of an empty one.
                return (dsSal == null ? System.DBNull.Value : dsSal);
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch has to stay
                // before the CommunicationException one. Otherwise a fault reported by the service
                // would trigger a reconnect and a second attempt.
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                Object dsSal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (dsSal == null ? System.DBNull.Value : dsSal);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before the call: a null CommandText becomes an empty
        /// string, and Params always reaches the service as an array. Unlike the other provider
        /// calls, a timeout here also reconnects and repeats the read. A failure in the repeated
        /// call reaches the caller unwrapped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull becomes an empty string, and the next check then wraps it, so DBNull ends up
            // as a one-element array holding "".
            if (Params is System.DBNull)
            {
                Params = "";
            }

            Object[] p_Params;

            // Arrays pass through unchanged, and any other value is wrapped; for example, Params =
            // 5 becomes new object[] { 5 }.
            if (Params is Object[] && !(Params is System.DBNull))
            {
                p_Params = (Object[])Params;
            }
            else
            {
                p_Params = new object[1];
                p_Params[0] = Params;
            }

            try
            {
                Object dsSal;
                dsSal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_Params, ref OwnerData);
                // The caller's Params is set to an empty string rather than to p_Params. Any
                // values the service returns through the ref array are therefore not passed back.
                Params = "";
                return dsSal;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                Object dsSal;
                dsSal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_Params, ref OwnerData);
                Params = "";
                return dsSal;
            }
            catch (TimeoutException e)
            {
                this.InicializaServer();
                Object dsSal;
                dsSal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_Params, ref OwnerData);
                Params = "";
                return dsSal;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Sends Data to the service as an array. DBNull is replaced by a one-element array holding
        /// an empty string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] p_Data;

            if (!(Data is System.DBNull))
            {
                // This cast runs before the try. A non-null Data that is neither DBNull nor an
                // object array therefore throws InvalidCastException directly to the caller
                // instead of a COMException.
                p_Data = (Object[])Data;
            }
            else
            {
                p_Data = new object[1];
                p_Data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, p_Data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnects and repeats the request once. An error in the repeat is not caught
                // here.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, p_Data);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Service faults keep only their message, a communication error reconnects and retries
        /// once, and a timeout reports the session-expired text. AS_GetParams and AS_RowRequest
        /// below handle errors in the same way.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {  
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            
            try
            {
                // OwnerData is passed by reference, so the value the service sets reaches the COM
                // caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            
            try
            {  
                // Row is forwarded as it is, without the DBNull or array conversion that
                // AS_DataRequest applies.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {  
                // There is no reconnect here: a communication error is only wrapped in a
                // COMException. This method therefore never sends the command a second time.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        
        /// <summary>
        /// Returns the service's result code. InicializaServer treats any value other than zero as
        /// a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so a later reconnect replays this input
                // even if this attempt throws.
                g_data_in = p_data_in;

                // The cast is inside the try. A non-array input therefore reaches the general
                // catch and becomes a COMException that holds only the message.
                object[] p_DataIN = (Object[])p_data_in;
                Object[] p_DataOUT;

                int p_IntRes = com.ProgramLogin(p_DataIN, out p_DataOUT, out p_txtError);

                p_data_out = p_DataOUT;

                return p_IntRes;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                if (((IClientChannel)com).State != CommunicationState.Opened) 
                {
                    throw new COMException(e.Message);
                }
                else
                {
                    throw new COMException(e.Message);
                }
            }
            catch (TimeoutException e)
            {
                // A timeout returns -1, which callers such as InicializaServer treat as failure,
                // with the timeout text in p_txtError and an empty output array.
                p_data_out = new Object[0];
                p_txtError = e.Message;
                return -1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Communication errors are not retried here. Both they and timeouts are reported as the
        /// type name followed by the session-expired text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] p_DataIN;
            // DBNull becomes a one-element array holding an empty string. Any other non-array
            // value fails in the cast below, which sits outside the try, so InvalidCastException
            // reaches the caller unwrapped.
            if (pDataIN is System.DBNull)
            {
                p_DataIN = new object[1];
                p_DataIN[0] = "";
            }
            else
            {
                p_DataIN = (Object[])pDataIN;
            }

            try
            {
                Object[] p_DataOUT;
                
                int p_IntRes = com.Generic(p_DataIN, out p_DataOUT);
                
                pDataOUT = p_DataOUT;
                return p_IntRes;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This method and the helpers after it, up to AsignaEmpresa, share one error shape. Faults
        /// keep their message. Communication errors and timeouts give the type name, two spaces and
        /// the session-expired text, with no reconnect.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument becomes a COMException that
                // starts with the InvalidCastException type name. GenerarRMT and AsignaEmpresa
                // cast their input in the same way.
                Object[] p_ArrPrograma = (Object[])pArrPrograma;

                Object[] p_DataOUT;
                // The service fills p_DataOUT, and the method hands it back to the COM caller as
                // an object.
                com.BuscarPathProgramaArreglo(p_ArrPrograma, pStParams, pStTipUsua, pStCodUsua, out p_DataOUT);
                pDataOUT = p_DataOUT; 
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] p_DataIN = (Object[])pDataIN;
                return com.GenerarRMT(p_DataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] p_DataIN = (Object[])pDataIN;
                com.AsignaEmpresa(p_DataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnect on a communication error, recasting the input; a timeout
        /// is reported with the session-expired message, so a statement the server may already
        /// have run is not sent twice.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] p_DataIN = (Object[])pDataIN;
                Object[] p_DataOUT;

                // On success the result code, the output array and the error text are all returned
                // exactly as the service gives them.
                int p_IntRes = com.EjecutarSQL(p_DataIN, out p_DataOUT, out pStError);

                pDataOUT = p_DataOUT;

                return p_IntRes;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // If the replayed login fails, InicializaServer throws and the statement is not
                // resent.
                this.InicializaServer();
                Object[] p_DataIN = (Object[])pDataIN;
                Object[] p_DataOUT;
                int p_IntRes = com.EjecutarSQL(p_DataIN, out p_DataOUT, out pStError);
                pDataOUT = p_DataOUT;
                return p_IntRes;
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        #region IDispose Members
        /// <summary>
        /// Calling Set_Appserver after this aborts the closed channel and creates a new one, so the
        /// object can be reconnected.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws CommunicationObjectFaultedException, so a
                // faulted channel is aborted instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion
    }
}
