/*
 * Exposes a COM object that relays Midas app-server calls and a set of business operations to a
 * WCF service channel typed by IKNmAcEncWCF. Set_Appserver must run first: it stores the host and
 * port and opens the channel that every other method uses through the com field. Each method turns
 * COM variants into object arrays, calls the channel, and converts faults and unexpected errors
 * into COMException. On a communication failure, and in some methods also on a timeout,
 * InicializaServer rebuilds the channel and replays the last login before the call is retried
 * once; other methods report the failure without retrying. Dispose closes the channel, or aborts
 * it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KNmAcEncBD.ServiceReference;
using System.ServiceModel;

namespace KNmAcEncBD
{
    [Guid("8FE9C2FA-3338-407D-B1F2-8D466BD4073D")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmAcEncBD.KNmAcEnc")]
    [ComVisible(true)]
    public class KNmAcEnc : IKNmAcEnc, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Stays null until Set_Appserver runs; calling a method before then raises a
        /// NullReferenceException inside the try, which the general catch turns into a
        /// COMException.
        /// </summary>
        private IKNmAcEncWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can replay the login on a
        /// fresh channel.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Receives the error text of a replayed login; it becomes the COMException message when
        /// that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host and port are kept so InicializaServer can rebuild the channel without the caller
        /// supplying them again.
        /// </summary>
        private string g_Host;
        private string g_Puerto;
        /// <summary>
        /// Spanish user text saying the inactivity time was exceeded and asking the user to log in
        /// again; it is appended after the exception type name in timeout and communication errors.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region "Contructors"

        public KNmAcEnc()
        { }

        #endregion

        #region "Methods"

        /// <summary>
        /// Reconnects after a lost channel: it builds a new channel and then logs in again with the
        /// stored login data, so a retried call runs in a new session.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_Host, g_Puerto); 
            // Only a return value of 1 counts as failure here. ProgramLogin returns 0 when its own
            // call hits a communication or timeout error, so that case does not throw here, and
            // the caller's retry then runs on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Saves the endpoint and replaces any earlier channel in com with one obtained from a
        /// ServiceWrapper for this host and port.
        /// </summary>
        public void Set_Appserver(string pHost, string pPuerto)
        {
            g_Host = pHost;
            g_Puerto = pPuerto;
            com = new ServiceWrapper<IKNmAcEncWCF>(pHost, pPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel throws if Close is called on it, so it is aborted instead. A
        /// healthy channel is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion

        #region "Midas"

        /// <summary>
        /// Returns DBNull.Value instead of null, which COM interop marshals as a null variant. Both
        /// communication and timeout failures lead to a reconnect and one retry.
        /// </summary>
        public Object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData)
        {
            object lvData;

            try
            {
                lvData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lvData == null)
                    return DBNull.Value;
                else
                    return lvData;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // ahead of the CommunicationException one. Otherwise a fault reported by the
                // server would trigger a reconnect and retry instead of reaching the caller.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect, then repeat the same call once. An exception from this second call
                // leaves the method unwrapped, not converted to COMException.
                InicializaServer();
                lvData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lvData == null)
                    return DBNull.Value;
                else
                    return lvData;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                lvData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lvData == null)
                    return DBNull.Value;
                else
                    return lvData;
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator, for example
                // "System.InvalidCastException" directly followed by the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before forwarding. CommandText must not be null, and Params
        /// must reach the service as an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) 
        {
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes an empty string, which the next step wraps as a one-element
            // array.
            if (Params is DBNull)
                Params = "";

            object[] lvData;

            // An object[] is passed through as it is; any other value, for example the string "x",
            // is wrapped as new object[] { "x" }.
            if ((Params is object[]) && (!(Params is DBNull)))
                lvData = (object[])Params;
            else
            {
                lvData = new object[1];
                lvData[0] = Params;
            }

            object lvRetorno;

            try
            {
                lvRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lvData, ref OwnerData);
                // Params always comes back to the caller as an empty string, and whatever the
                // service returned in lvData is not copied back.
                Params = "";
                return lvRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                lvRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lvData, ref OwnerData);
                Params = "";
                return lvRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                lvRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lvData, ref OwnerData);
                Params = "";
                return lvRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A DBNull Data becomes a one-element array holding an empty string. Any other value is
        /// cast to object[] outside the try, so a non-array value raises InvalidCastException
        /// without COMException wrapping.
        /// </summary>
        public Object AS_DataRequest(String ProviderName, Object Data)
        {
            object[] lvData;

            if (!(Data is DBNull))
                lvData = (object[])Data;
            else
            {
                lvData = new object[1];
                lvData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, lvData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here. A timeout is reported as a
                // COMException built from the type name and Message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lvData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: reconnect and retry once on a communication
        /// failure, and a COMException for timeouts and everything else.
        /// </summary>
        public Object AS_GetProviderNames() 
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference straight to the channel, so the service's changes reach
        /// the COM caller. The retry policy matches AS_GetProviderNames.
        /// </summary>
        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch(TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch(Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded untouched, without array wrapping. A communication failure triggers one
        /// reconnect and retry.
        /// </summary>
        public Object AS_RowRequest(String ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No failure is retried here: a communication error becomes a COMException carrying that
        /// exception's own message, not Message.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region "ProgramLogin"

        /// <summary>
        /// Besides logging in, this method records the login input that InicializaServer later
        /// replays.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so it is remembered even when the login
                // itself fails.
                g_data_in = p_data_in;
                object[] lvData_in;
                Object[] lvData_out;

                // The service takes an object array, so the variant must hold an array; any other
                // value throws inside the try and becomes a COMException.
                lvData_in = (object[])p_data_in;
                int lvRetorno = com.ProgramLogin(lvData_in, out lvData_out, out p_txtError);
                p_data_out = lvData_out;
                return lvRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                // Communication and timeout errors are reported rather than thrown: the result is
                // 0, the output is the integer 0, and p_txtError carries the exception text.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (TimeoutException timeoutEx)
            {
                p_data_out = 0;
                p_txtError = timeoutEx.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        #endregion

        #region "<< PUBLIC KNmAcEnc >>"

        /// <summary>
        /// A DBNull input is sent as a one-element array holding an empty string. There is no
        /// reconnect here, so every failure ends in a COMException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lvData;
               
            if (pDataIN is DBNull)
            {
                lvData= new object[1];
                lvData[0] = "";
            }
            else
                lvData = (object[])pDataIN;

            try
            {
                Object[] lvDataOUT;
                int liRetorno = com.Generic(lvData, out lvDataOUT);
                pDataOUT = lvDataOUT;
                return liRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                // For example, a lost connection yields
                // "System.ServiceModel.CommunicationException" directly followed by the inactivity
                // text in Message.
                throw new COMException(cex.GetType().FullName + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }            
        }

        /// <summary>
        /// From this method on, the type name and the message are separated by two spaces in the
        /// COMException text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the program code straight to the service with no conversion. Failures are not
        /// retried.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT) 
        {
            try
            {                
                object[] lvArrPrograma;
                // This cast is inside the try, so a non-array value surfaces as a COMException
                // whose text starts with "System.InvalidCastException".
                lvArrPrograma = (object[])pArrPrograma;

                Object[] lvData;
                com.BuscarPathProgramaArreglo(lvArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lvData);
                pDataOUT = lvData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged. The input must be an object array.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] lvDataIN;
                lvDataIN = (object[])pDataIN;

                return com.GenerarRMT(lvDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

       /// <summary>
       /// One-way in effect: nothing is returned, and any failure becomes a COMException with no
       /// reconnect.
       /// </summary>
       public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] lvData;
                lvData = (object[])pDataIN;
                com.AsignaEmpresa(lvData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

       /// <summary>
       /// Both communication and timeout failures trigger a reconnect and one retry.
       /// </summary>
       public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
       {
          try
          {
             object[] lvData;
             lvData = (object[])pDataIN;
             object[] lvDataOUT;
             int lvRetorno = com.EjecutarSQL(lvData, out lvDataOUT, out pStError);
             pDataOUT = lvDataOUT;
             return lvRetorno;
          }
          catch (FaultException ex)
          {
             throw new COMException(ex.Message);
          }
          catch (CommunicationException)
          {
             InicializaServer();
             // Locals from the try block are out of scope in a catch block, so the input is cast
             // again before the retry.
             object[] lvData;
             lvData = (object[])pDataIN;
             object[] lvDataOUT;
             int lvRetorno = com.EjecutarSQL(lvData, out lvDataOUT, out pStError);
             pDataOUT = lvDataOUT;
             return lvRetorno;
          }
          catch (TimeoutException)
          {
             InicializaServer();
             object[] lvData;
             lvData = (object[])pDataIN;
             object[] lvDataOUT;
             int lvRetorno = com.EjecutarSQL(lvData, out lvDataOUT, out pStError);
             pDataOUT = lvDataOUT;
             return lvRetorno;
          }
          catch (Exception ex)
          {
             throw new COMException(ex.GetType().FullName + "  " + ex.Message);
          }
       }

        /// <summary>
        /// Like ProgramLogin, this reports communication and timeout errors through the return
        /// value 0, with pDataOut set to the integer 0 and pStError holding the exception text. It
        /// does not reconnect.
        /// </summary>
        public int Procesar(Object pDataIn, out Object pDataOut, out string pStError)
        {
            try
            {
                Object[] lvData = (object[])pDataIn;
                Object[] lvDataOut;
                int lvRetorno = com.Procesar(lvData, out lvDataOut, out pStError);
                pDataOut = lvDataOut;
                return lvRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                pDataOut = 0;
                pStError = cex.Message;
                return 0;
            }
            catch (TimeoutException timeoutEx)
            {
                pDataOut = 0;
                pStError = timeoutEx.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries as EjecutarSQL does: both communication and timeout failures rebuild the
        /// channel, log in again, and repeat the call once.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] lvData = (object[])pDataIn;
                Object[] lvDataOut;
                int lvRetorno = com.Progreso(lvData, out lvDataOut, out pStError);
                pDataOut = lvDataOut;
                return lvRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If the replayed login returns 1, InicializaServer throws a COMException from
                // here and the call is not repeated.
                InicializaServer();
                Object[] lvData = (object[])pDataIn;
                Object[] lvDataOut;
                int lvRetorno = com.Progreso(lvData, out lvDataOut, out pStError);
                pDataOut = lvDataOut;
                return lvRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] lvData = (object[])pDataIn;
                Object[] lvDataOut;
                int lvRetorno = com.Progreso(lvData, out lvDataOut, out pStError);
                pDataOut = lvDataOut;
                return lvRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

    }
}
