// Stand-in for the Kactus application server: hosts the IKNmAcEncWCF contract over NetTcp so that
// KNmAcEncBD can be run and tested. Its answers are computed from what it receives.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmAcEncBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmAcEncWCF : IKNmAcEncWCF
    {
        // Proveedores compartidos por todas las sesiones: paquete de datos y Params recibidos
        private static readonly Dictionary<string, object> g_paquetes = new Dictionary<string, object>();
        private static readonly Dictionary<string, object[]> g_params = new Dictionary<string, object[]>();
        private object[] g_login;

        #region "Host"

        public static ServiceHost Abrir(int pPuerto)
        {
            ServiceHost lvHost = new ServiceHost(typeof(KNmAcEncWCF));
            lvHost.AddServiceEndpoint(typeof(IKNmAcEncWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + pPuerto + "/IKNmAcEncWCF");
            lvHost.Open();
            return lvHost;
        }

        static void Main(string[] args)
        {
            Abrir(Int32.Parse(args[0]));
            Console.WriteLine("IKNmAcEncWCF en net.tcp://localhost:" + args[0] + "/IKNmAcEncWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void ValidarLogin()
        {
            if (g_login == null)
                throw new FaultException("La sesion no ha iniciado con ProgramLogin");
        }

        #endregion

        #region "Midas"

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarLogin();
            lock (g_paquetes)
                g_paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarLogin();
            object lvPaquete;
            lock (g_paquetes)
            {
                g_params[ProviderName] = Params;
                g_paquetes.TryGetValue(ProviderName, out lvPaquete);
            }
            RecsOut = lvPaquete == null ? 0 : 1;
            return lvPaquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarLogin();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            ValidarLogin();
            lock (g_paquetes)
                return String.Join(",", g_paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarLogin();
            object[] lvParams;
            lock (g_paquetes)
                g_params.TryGetValue(ProviderName, out lvParams);
            return lvParams == null ? 0 : lvParams.Length;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarLogin();
            OwnerData = CommandText;
        }

        #endregion

        #region "KNmAcEnc"

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || String.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "usuario no valido: ProgramLogin requiere un usuario";
                return 1;
            }
            g_login = pDataIN;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarLogin();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarLogin();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarLogin();
            Console.WriteLine("AsignaEmpresa: " + String.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Procesar(pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Generic(pDataIn, out pDataOut);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Procesar(pDataIn, out pDataOut, out pStError);
        }

        #endregion
    }
}
