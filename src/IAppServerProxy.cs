/*
 * Declares the non-Midas operations that AppServerProxy publishes to COM, next to its
 * Midas.IAppServer members; the fixed Guid identifies the interface to registered clients.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    [ComVisible(true), Guid("C3E9459B-361B-41BC-A85B-4BF2846940CC")]
    public interface IAppServerProxy
    {
        /// <summary>
        /// Has to be called first: it builds the channel that every other call goes through.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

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
