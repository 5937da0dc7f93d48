/*
 * Exposes a COM object that forwards each call to a WCF service channel. It converts COM values
 * such as DBNull or a single value into the object[] shapes the contract expects, and turns
 * service exceptions into COMException. Set_Appserver must run first, because every call goes
 * through the channel held in com. ProgramLogin keeps its input so that InicializaServer can
 * rebuild the channel from the stored host and port and log in again. On a CommunicationException,
 * several methods reconnect this way and send the call once more, while others only report the
 * error. Dispose closes or aborts the channel at the end.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KactusDiscovery;

namespace KNmImserBD
{
    /// <summary>
    /// AutoDual generates a class interface so COM clients can bind to every public member, and the
    /// ProgId lets them create the object by name.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("8C3D586D-3081-4D07-9D3B-15F28851D60C")]
    [ProgId("KNmImserBD.KNmImser")]
    public class KNmImser : IKNmImser, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel used by every forwarded call. It stays null until Set_Appserver runs, so a call
        /// made before that raises a NullReferenceException inside the try, and the general handler
        /// wraps it in a COMException.
        /// </summary>
        private ServiceReference.IKNmImserWCF com;
        /// <summary>
        /// Last login input, kept by ProgramLogin so that InicializaServer can repeat the login
        /// after a reconnect. g_data_out and g_Txterror only receive the results of that repeated
        /// login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver and reused by InicializaServer to rebuild the channel.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Fixed text appended after the exception type name in COMException messages for timeouts
        /// and for some communication errors.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM needs a public parameterless constructor to create the object. It opens no channel,
        /// so Set_Appserver must still be called before use.
        /// </summary>
        public KNmImser()
        {
        }

        #region private
        /// <summary>
        /// Rebuilds the channel from the stored endpoint and repeats the last login. ProgramLogin
        /// returns 1 on its own communication or timeout errors, so a login that cannot reach the
        /// server surfaces here as a COMException carrying that message, and the caller's resend
        /// never runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);                
            }            
        }
        #endregion

        #region DLL
        /// <summary>
        /// Stores the endpoint values for later reconnects and opens a new channel. Any previous
        /// channel is aborted first.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Stored before the new channel is built, so that a later reconnect uses these values.
            g_host = host;
            g_port = port;
            // Abort drops the old channel at once, whatever its state, instead of waiting on a
            // graceful close.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IKNmImserWCF>(host, port).Channel;
        }
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region "Midas"
        /// <summary>
        /// Retries once after reconnecting on communication errors; a timeout reconnects and is
        /// reported without a retry. The retry sits inside a catch block, so a second failure
        /// reaches the caller unwrapped as a WCF exception, not a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which a COM caller receives as a null
                // variant.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler has to come
                // first. If it did not, a server-side fault would trigger a reconnect and a resend
                // instead of being reported.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so it is not sent again.
                InicializaServer();
                // The message is the full type name followed directly by the fixed text, with no
                // separator, for example System.TimeoutException and then the text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes an empty string, which the next step wraps, so it is sent as
            // the one-element array {""}.
            if (Params is DBNull)
                Params = "";
            object[] ParamsTMP;
            // The contract takes object[], so an array is passed as is and any other value is
            // wrapped. For example, Params = 5 is sent as {5}.
            if (Params is object[])
                ParamsTMP = (object[])Params;
            else
            {
                ParamsTMP = new object[1] { Params };
            }
            object resultado;
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsTMP, ref OwnerData);
                // Params is reset to an empty string after the call, so the caller gets an empty
                // string back, not the array the service returned through ParamsTMP.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsTMP, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here also reconnects and resends the same
                // request with the same converted arguments.
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsTMP, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] DataTmp;
            // Any value that is not DBNull is cast to object[] before the try, so a value of
            // another type throws InvalidCastException to the caller without a COMException
            // wrapper. DBNull is sent as {""}.
            if (!(Data is DBNull))
                DataTmp = (object[])Data;
            else
            {
                DataTmp = new object[1] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, DataTmp);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataTmp);
            }
            catch (TimeoutException ex)
            {
                // A timeout is reported without reconnecting or resending.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and resends once on a communication error. A timeout is only reported.
        /// </summary>
        public object AS_GetProviderNames()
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and resends once on a communication error. OwnerData travels by ref both
        /// times, so the caller sees the value from whichever call succeeded.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed through unconverted. A communication error reconnects and resends once,
        /// and a timeout is only reported.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Neither a communication error nor a timeout reconnects here. Both become a COMException,
        /// and for a communication error the message holds only the exception's own text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Returns the service's result. On a communication error or timeout it returns 1 instead
        /// of throwing, with the exception message in p_txtError and 0 in p_data_out. Other errors
        /// become a COMException carrying only the message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, even if the login then fails, so InicializaServer always
                // replays the latest login input.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, and the last handler wraps
                // it in a COMException.
                object[] DatoIn = (object[])p_data_in;
                object[] DatoOut;
                int retorno = com.ProgramLogin(DatoIn, out DatoOut, out p_txtError);
                p_data_out = DatoOut;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // This return value of 1 is what InicializaServer treats as a failed login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Does not reconnect: communication errors and timeouts both become a COMException made of
        /// the type name and the fixed text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] DataTmp;
            // DBNull is sent as {""}. Other values are cast to object[] before the try, so a
            // non-array throws InvalidCastException directly.
            if (pDataIN is DBNull)
                DataTmp = new object[1] { "" };
            else
                DataTmp = (object[])pDataIN;         
            try
            {
                object[] resultado;
                int retorno = com.Generic(DataTmp, out resultado);
                pDataOUT = resultado;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }                   
        }

        /// <summary>
        /// Returns the service's DateTime. Errors become COMException messages with two spaces
        /// between the type name and the text, and nothing reconnects.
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the string unchanged. Errors use the same two-space COMException format, with
        /// no reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) 
        {
            try
            {
                // The cast is inside the try, so a non-array value ends up as a COMException whose
                // message names InvalidCastException.
                object[] ArrPrograma = (object[])pArrPrograma;
                object[] DataOut;
                com.BuscarPathProgramaArreglo(ArrPrograma, pStParams, pStTipUsua, pStCodUsua, out DataOut);
                pDataOUT = DataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] DataIN = (object[])pDataIN;
                // Returns the service's integer result unchanged.
                return com.GenerarRMT(DataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }    
        }
        /// <summary>
        /// Sends the array and returns nothing. Errors use the same two-space COMException format,
        /// with no reconnect.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] DataIN = (object[])pDataIN;
                com.AsignaEmpresa(DataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }    
        }
        /// <summary>
        /// Reconnects and retries once on communication errors; a timeout reconnects and is reported
        /// without a retry. The retry is not protected, so a second failure propagates unwrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] DataIN = (object[])pDataIN;
                object[] DataOut;
                int retorno = com.EjecutarSQL(DataIN, out DataOut, out pStError);
                pDataOUT = DataOut;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because the variable from the first cast is scoped to
                // the try block.
                object[] DataIN = (object[])pDataIN;
                object[] DataOut;
                int retorno = com.EjecutarSQL(DataIN, out DataOut, out pStError);
                pDataOUT = DataOut;
                return retorno;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so it is not sent again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }               
        }
        /// <summary>
        /// A communication error or timeout does not reconnect. It returns 0, with the exception
        /// message in pStError and 0 in pDataOut.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] DataIN = (object[])pDataIn;
                object[] DataOut;
                int retorno = com.Procesar(DataIN, out DataOut, out pStError);
                pDataOut = DataOut;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }   
        }

        /// <summary>
        /// Reconnects and retries once on communication or timeout errors.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] DataIN = (object[])pDataIn;
                object[] DataOut;
                int retorno = com.Progreso(DataIN, out DataOut, out pStError);
                pDataOut = DataOut;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] DataIN = (object[])pDataIn;
                object[] DataOut;
                // The resend runs inside a catch block, so a second failure reaches the caller as
                // the raw WCF exception, not as a COMException.
                int retorno = com.Progreso(DataIN, out DataOut, out pStError);
                pDataOut = DataOut;
                return retorno;
            }
            catch (TimeoutException)
            {
                // A timeout takes the same path as a communication error: reconnect and login
                // through InicializaServer, then the same request once more.
                InicializaServer();
                object[] DataIN = (object[])pDataIn;
                object[] DataOut;
                int retorno = com.Progreso(DataIN, out DataOut, out pStError);
                pDataOut = DataOut;
                return retorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws. Otherwise
        /// Close ends the session gracefully. com keeps its reference afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }        
    }
}
