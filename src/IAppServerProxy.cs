/*
 * Declares the COM-visible interface that KNmRcmrf implements; arrays and results cross it as
 * object variants, which the implementation casts to the channel contract's types.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRcmrfBD {
    [Guid("2391BB3E-EDCB-4322-A974-52F69D2AC765")]
    [ComVisible(true)]
    public interface IAppServerProxy {
        /// <summary>
        /// Must run before the other members, because it creates the channel they all use.
        /// </summary>
        void Set_Appserver(string pStDireccion, string pStServicio);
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
