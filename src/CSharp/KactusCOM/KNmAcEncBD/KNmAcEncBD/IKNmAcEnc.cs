/*
 * Declares the COM-visible contract that the KNmAcEnc class implements, so COM callers can reach
 * login, generic calls, server date, SQL execution and processing operations.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmAcEncBD
{
    [Guid("E8B55EFB-56D3-4A27-B0D7-493C3B220FB2")]
    [ComVisible(true)]
    public interface IKNmAcEnc
    {

        /// <summary>
        /// Must be called before the other members, because the implementation creates its service
        /// channel here.
        /// </summary>
        void Set_Appserver(string pHost, string pPuerto); 
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(Object pDataIn, out Object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
