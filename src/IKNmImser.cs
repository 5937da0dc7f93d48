/*
 * Defines the COM-visible interface, under a fixed GUID, that KNmImser implements. Each operation
 * mirrors the service contract, but array arguments are typed object so COM callers can pass
 * variants, and the implementation casts them to object[].
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
namespace KNmImserBD {
    [ComVisible(true), Guid("98A19ABE-5812-4695-AD49-1826090BDFF9")]
    public interface IKNmImser {
        /// <summary>
        /// Must be called before any other member, because it creates the channel that the other
        /// members use.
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
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
