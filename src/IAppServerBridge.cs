/*
 * Declares the COM-visible contract through which COM clients reach the non-provider operations of
 * the bridge. KNmGHCpp implements it by casting each object-typed COM variant to the object[]
 * shape the WCF contract takes.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmGHCppBD
{
    /// <summary>
    /// The fixed Guid keeps this interface's identity stable for COM clients registered against it.
    /// </summary>
    [Guid("12417142-0002-4928-807B-4151894E6719")]
    [ComVisible(true)]
    public interface IAppServerBridge
    {
        // Procedimientos que necesita Delphi
        void Set_Appserver(string serverAddress, string serviceName);

        // Login principal
        int ProgramLogin(
            object p_data_in,
            out object p_data_out,
            out string p_txtError);

        int Generic(
            object pDataIN,
            out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(
            object pArrPrograma,
            string pStParams,
            string pStTipUsua,
            string pStCodUsua,
            out object pDataOUT);
        int GenerarRMT(
            object pDataIN);
        void AsignaEmpresa(
            object pDataIN);
        int EjecutarSQL(
            object pDataIN,
            out object pDataOUT,
            out string pStError);
    }
}
