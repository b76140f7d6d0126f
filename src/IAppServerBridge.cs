/*
 * COM-visible contract for the login, session and helper operations. KBpBevfa implements it,
 * building the service channel in Set_Appserver and forwarding the other calls over that channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpBevfaBD
{
    [Guid("A1727C10-C7B3-4E42-9D38-68FAAD27BE7D"), ComVisible(true)]
    public interface IAppServerBridge
    {
        /// <summary>
        /// Must run before the other members, because it creates the channel they call through.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
