// Does the COM client's part (a Delphi program creates KBpBevfaBD.KBpBevfa by its ProgId) and no
// more. Run: mono Example.exe HOST PORT USER PASSWORD
using System;
using System.Text;
using KBpBevfaBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (KBpBevfa bridge = new KBpBevfa())
            {
                // Set_Appserver has to come before ProgramLogin, because it points the bridge at
                // the host and port it will call.
                bridge.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int code = bridge.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + code + " " + error);
                // A nonzero code is a refusal, and error holds the reason. Every later call needs
                // a logged-in session, so the example stops here.
                if (code != 0) return;

                Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
                int recsOut;
                object parameters = DBNull.Value, ownerData = null;
                // A DBNull parameters value goes to the server as one empty string and comes back
                // reset to an empty string, as the tests check.
                object packet = bridge.AS_GetRecords("clientes", -1, out recsOut, 0, "select * from clientes", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString((byte[])packet) + ", " + recsOut + " records");
                Console.WriteLine("AS_GetProviderNames: " + bridge.AS_GetProviderNames());
            }
        }
    }
}
