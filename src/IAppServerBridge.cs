/*
 * Declares the custom calls that KNmMefna exposes to COM beside its AS_ methods: channel setup,
 * login and further service calls, with arrays and results typed as object so COM clients can pass
 * variants.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmMefnaBD
{
    [ComVisible(true)]
    [Guid("6AEE6DC9-4235-4357-AB1F-F74885081B19")]

    public interface IAppServerBridge
    {
        /// <summary>
        /// Builds the channel that every other call uses, so it must be called first.
        /// </summary>
        void Set_Appserver(string serverAddress, string serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int procesar(object pDataIn, out object pDataOut, out string pStError);
        int progreso(object pDataIn, out object pDataOut, out string pStError);

    }
}
