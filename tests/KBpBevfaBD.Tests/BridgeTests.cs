using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace KBpBevfaBD.Tests
{
    /// <summary>
    /// Drives KBpBevfa as the COM client does (Set_Appserver, ProgramLogin, then the call) against
    /// the server stand-in hosted on a loopback port.
    /// </summary>
    public class BridgeTests : IDisposable
    {
        /// <summary>
        /// The port is kept for the instance so that RestartServer can reopen the host at the same
        /// address the bridge already uses.
        /// </summary>
        private readonly int port;
        private ServiceHost host;
        private readonly KBpBevfa bridge = new KBpBevfa();

        public BridgeTests()
        {
            // Port 0 lets the system choose a free port. The listener is stopped again so the host
            // can bind to that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.AppServer.Start(port);
            bridge.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        private int Login(string user, string password, out object dataOut, out string error)
        {
            return bridge.ProgramLogin(new object[] { user, password }, out dataOut, out error);
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", "secreto", out dataOut, out error));
        }

        private string GetRecords(string commandText, ref object parameters)
        {
            int recsOut;
            object ownerData = null;
            object packet = bridge.AS_GetRecords("clientes", 10, out recsOut, 0, commandText, ref parameters, ref ownerData);
            Assert.Equal(10, recsOut);
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void ProgramLogin_returns_the_server_answer_and_a_refusal_as_code_and_text()
        {
            object dataOut;
            string error;
            Assert.NotEqual(0, Login("ana", "", out dataOut, out error));
            Assert.Equal("Falta la clave", error);

            Assert.Equal(0, Login("ana", "secreto", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);

            // Under Mono the dropped session's next call times out: a failure, not a login.
            RestartServer();
            Assert.NotEqual(0, Login("ana", "secreto", out dataOut, out error));
            // This failure comes back as return values, not as an exception: dataOut is an empty
            // array and error holds text.
            Assert.Empty((object[])dataOut);
            Assert.NotEqual("", error);
        }

        [Fact]
        public void AS_GetRecords_sends_null_text_as_empty_wraps_params_and_resets_them()
        {
            Login();
            object parameters = DBNull.Value;
            // A null command text arrives as "", and DBNull parameters arrive as {""}, a
            // one-element array holding an empty string. The null ownerData prints as null.
            Assert.Equal("AS_GetRecords(\"clientes\", 10, 0, \"\", {\"\"}, null)", GetRecords(null, ref parameters));
            // After the call, the bridge sets the ref parameters to an empty string.
            Assert.Equal("", parameters);

            parameters = 5;
            // A single value such as 5 is wrapped into a one-element array, {5}.
            Assert.EndsWith("\"select\", {5}, null)", GetRecords("select", ref parameters));
            parameters = new object[] { 1, "a" };
            // An array is passed through as it is, and parameters is reset afterwards as well.
            Assert.EndsWith("{1, \"a\"}, null)", GetRecords("select", ref parameters));
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_ApplyUpdates_turns_a_null_answer_into_DBNull()
        {
            Login();
            int errorCount;
            object ownerData = null;
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("clientes", "delta", 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void Provider_calls_are_forwarded()
        {
            Login();
            object parameters = DBNull.Value, ownerData = "od";
            GetRecords("select", ref parameters);
            Assert.Equal("clientes", bridge.AS_GetProviderNames());
            Assert.Equal("AS_GetParams(\"clientes\", \"od\")", bridge.AS_GetParams("clientes", ref ownerData));
            Assert.Equal("AS_RowRequest(\"clientes\", \"fila\", 2, \"od\")", bridge.AS_RowRequest("clientes", "fila", 2, ref ownerData));
            parameters = "p";
            bridge.AS_Execute("clientes", "borrar", ref parameters, ref ownerData);
            Assert.Equal("AS_Execute(\"clientes\", \"borrar\", \"p\", \"od\")", parameters);
        }

        [Fact]
        public void DBNull_input_of_AS_DataRequest_and_Generic_is_sent_as_one_empty_string()
        {
            Login();
            // As with AS_GetRecords, DBNull is sent as {""}.
            Assert.Equal("AS_DataRequest(\"clientes\", {\"\"})", bridge.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal("AS_DataRequest(\"clientes\", {1})", bridge.AS_DataRequest("clientes", new object[] { 1 }));

            object dataOut;
            Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "Generic({\"\"})" }, (object[])dataOut);
            Assert.Equal(2, bridge.Generic(new object[] { "a", 3 }, out dataOut));
            Assert.Equal(new object[] { "Generic({\"a\", 3})" }, (object[])dataOut);
        }

        [Fact]
        public void Bridge_calls_are_forwarded()
        {
            Login();
            // Server and test run on the same machine, so a one-minute window is enough.
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            bridge.ActualizarSalidas("P01");
            object dataOut;
            bridge.BuscarPathProgramaArreglo(new object[] { "P01" }, "x", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "BuscarPathProgramaArreglo({\"P01\"}, \"x\", \"A\", \"ana\")" }, (object[])dataOut);
            Assert.Equal(2, bridge.GenerarRMT(new object[] { "a", "b" }));

            bridge.AsignaEmpresa(new object[] { "EMP1" });
            string error;
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "[EMP1] EjecutarSQL({\"select 1\"})" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void A_service_fault_reaches_the_caller_as_COMException_with_its_text()
        {
            Login();
            object ownerData = null;
            COMException e = Assert.Throws<COMException>(() => bridge.AS_GetParams("", ref ownerData));
            Assert.Contains("falta el nombre del proveedor", e.Message);
        }

        private void RestartServer()
        {
            // Closing and starting again on the same port drops the bridge's session while its
            // address stays valid.
            host.Close();
            host = AppServer.AppServer.Start(port);
        }

        [Fact]
        public void A_dropped_session_is_reconnected_and_logged_in_again_where_the_call_retries()
        {
            Login();
            object parameters = DBNull.Value, ownerData = null;
            RestartServer();
            // This only passes if the bridge opened a new session and logged in again before
            // retrying. The new host faults any call from a session without login.
            GetRecords("select", ref parameters);

            // A timeout (a dropped session under Mono) is reported, not sent again, where the
            // server may already have written; the caller then connects and logs in again.
            int errorCount;
            object dataOut;
            string error;
            Action[] reportTimeout =
            {
                () => bridge.AS_ApplyUpdates("clientes", "delta", 0, out errorCount, ref ownerData),
                () => bridge.EjecutarSQL(new object[] { "insert" }, out dataOut, out error),
                () => bridge.AS_GetProviderNames(),
            };
            foreach (Action call in reportTimeout)
            {
                // Each round connects and logs in afresh, because the previous round's timeout
                // left the bridge on a dropped session.
                bridge.Set_Appserver("localhost", port.ToString());
                Login();
                RestartServer();
                // After the restart, each of these calls must end in a COMException carrying the
                // timeout text, rather than being retried.
                COMException e = Assert.Throws<COMException>(call);
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            }
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            Login();
            bridge.Dispose();
            // Once Dispose has closed the channel, a later call raises a COMException.
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }
    }
}
