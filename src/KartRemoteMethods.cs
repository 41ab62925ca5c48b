/*
 * Exposes a COM-visible object that forwards data-provider calls and application calls from COM
 * clients to a session-based WCF service, using the channel held in com. A client first calls
 * Set_Appserver to open a channel to a host and port, then calls ProgramLogin, whose input is kept
 * so the session can be rebuilt later. Each forwarding method wraps its remote call in the same
 * four catch clauses. Depending on the method, a communication or timeout error is rethrown as
 * COMException, returned as an error result, or handled by InicializaServer, which reopens the
 * channel and replays the stored login, after which the call is repeated once. Dispose closes or
 * aborts the channel.
 */
namespace KNmEntidBD
{
    using System;
    using System.Runtime.InteropServices;
    using KNmEntidBD.ServiceReference;
    using Midas;
    using KactusDiscovery;
    using System.ServiceModel;   
    

    /// <summary>
    /// COM contract for the application-level calls; COM clients reach the class through the ProgId
    /// declared below, and the data-provider calls come through IAppServer instead.
    /// </summary>
    [Guid("7BBA309D-4C68-4FD2-B67B-0774A4746716")]
    [ComVisible(true)]
    public interface IKNmEntid
    {        
        /// <summary>
        /// Must be called before any call that reaches the service, because com stays null until
        /// then; such a call would end in the general catch clause as a COMException.
        /// </summary>
        void Set_Appserver(string host, string port);

        /// <summary>
        /// Returns the service's login result; InicializaServer treats 1 as a failed login and
        /// raises p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);       
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual generates a dual interface for the class itself, so COM clients can bind early to
    /// its members as well as late by ProgId.
    /// </summary>
    [Guid("648E56A5-CF13-4EF1-861B-8813AC7DC8B5"), ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmEntidBD.KNmEntid")]
    public class KNmEntid : IKNmEntid, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, replaced on every Set_Appserver call; all forwarding methods and
        /// Dispose read it.
        /// </summary>
        IKNmEntidWCF com;
        /// <summary>
        /// Last login input, saved by ProgramLogin so that InicializaServer can repeat the same
        /// login on a new channel.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port of the last Set_Appserver call, kept so InicializaServer can reconnect to
        /// the same endpoint.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Text sent to COM callers in place of the exception message when a call fails by timeout
        /// or, in some methods, by a communication error; it says the inactivity time was exceeded
        /// and asks the user to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmEntid() { }

        //Este metodo es el encargado de reiniciar la instancia del servidor
        private void InicializaServer()
        {
            // Reuses the stored endpoint; if ProgramLogin was never called, g_data_in is still
            // null and that null is what gets replayed.
            Set_Appserver(g_host, g_port);
            // Only a result of 1 throws. When the replayed login itself hits a communication or
            // timeout error, ProgramLogin returns 0, so no exception is raised here and the caller
            // goes on to retry on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {                
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Also called by InicializaServer. Each call aborts the previous channel, which may be
        /// faulted, and replaces com with a new one.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKNmEntidWCF>(host, port).Channel;
        }

        #region IAppServer Members

        public object
            AS_ApplyUpdates(string ProviderName, object Delta,
                         int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            // FaultException derives from CommunicationException, so its clause must stay ahead of
            // the CommunicationException clause or server faults would trigger a reconnect instead
            // of being reported.
            try
            {
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                {
                    // A null result is returned as DBNull.Value, which COM interop marshals as a
                    // Null variant rather than an empty one.
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and logs in again, then repeats the call once. This retry runs inside
                // the catch clause, so an exception from InicializaServer or from the second call
                // escapes as it is and is not wrapped by the clauses below.
                InicializaServer();
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }
            }
            catch (TimeoutException)
            {
                // TimeoutException is not a CommunicationException, so it needs its own clause to
                // get the same reconnect-and-retry handling.
                InicializaServer();
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }
            }
            catch (Exception e)
            {
                // Prefixing the exception type's full name lets the COM caller tell, for example,
                // an InvalidCastException from a service error.
                throw new COMException(e.GetType().FullName + e.Message);
            }          

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null and DBNull inputs are normalised to empty strings before the call. For example,
            // Params = DBNull becomes "" and then the single-element array [""].
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] param;
            // The contract takes object[]; a scalar Params is wrapped, e.g. 5 becomes [5], while
            // an array is passed as it is.
            if (Params is object[])
            {
                param = (object[])Params;
            }
            else
            {
                param = new object[1];
                param[0] = Params;
            }
            try
            {                
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // On success the caller's Params is set to "". Any values the service writes back
                // into param are not copied to the caller.
                Params = "";
                return data;       

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param;
            // The cast runs outside the try, so a non-array Data raises InvalidCastException to
            // the caller directly instead of a COMException; DBNull becomes [""].
            if (!(Data is DBNull))
            {                     
                param = (object[])Data;             
            }
            else
            {
                param = new object[1];
                param[0] = "";    
            }
            try
            {

                return com.AS_DataRequest(ProviderName, param);       

            }
            catch (FaultException e)
            {                
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();  
                // Only communication errors are retried here; a timeout is reported with the fixed
                // Message instead.
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (TimeoutException e)
            {               
                // The timeout's own text is dropped, and the caller sees the type name followed by
                // Message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {                            
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Same handling as AS_DataRequest: a communication error gets one reconnect and
                // retry, and a timeout becomes a COMException built from Message.
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference to the service, so the caller receives whatever
                // the service returns in it, including on the retry path.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded without conversion, unlike the object[] normalisation in
                // AS_GetRecords and AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // This method has no retry path: a communication error is turned straight into a
                // COMException carrying its own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {               
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region IKNmEntid Members

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                
                // Stored before the cast, so even an input that fails the cast becomes the value
                // InicializaServer replays later.
                g_data_in = p_data_in;
                object[] data_in = (object[])p_data_in;               
                object[] data_out;
                
                // The channel returns object[]; it is widened to object through data_out so it can
                // leave through the COM-facing out parameter.
                int result = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return result;
              
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);               
            }
            catch (CommunicationException e)
            {     

                // Communication and timeout errors are returned as a result of 0 with the
                // exception text in p_txtError and a boxed 0 in p_data_out, instead of being
                // thrown.
                p_data_out = 0;
                p_txtError = e.Message;                
                return 0;
            }
            catch (TimeoutException e)
            {                
                p_data_out = 0;
                p_txtError = e.Message;                
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);                
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;
            // A DBNull input is replaced with [""] because the contract needs an array; any other
            // non-array value fails the cast below with InvalidCastException.
            if (pDataIN is DBNull)
            {                            
                data_in = new object[1];
                data_in[0] = ""; 
              
            }
            else 
            {
                // This cast is outside the try, so its InvalidCastException reaches the caller
                // unwrapped.
                data_in = (object[])pDataIN;
            }
            
            try
            {
                
                object[] data_out;
                int result = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }                     
            catch (CommunicationException e)
            {
                // Unlike the IAppServer methods, Generic does not reconnect; both communication
                // and timeout errors become the type name plus Message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {   
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // From here on, the forwarding methods join the type name and the message with two
                // spaces. None of them reconnects; they only convert errors.
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);               
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,
                                                    string pStTipUsua, string pStCodUsua,
                                                    out object pDataOUT)
        {
            try
            {
                // Inside the try, so a non-array pArrPrograma ends in the general clause as a
                // COMException whose text begins with the InvalidCastException type name.
                object[] data_in = (object[])pArrPrograma;
                object[] data_out;                
                com.BuscarPathProgramaArreglo(data_in, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The int the service returns is passed back to the caller unchanged.
                object[] data_in = (object[])pDataIN;
                return com.GenerarRMT(data_in);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // A DBNull input is not normalised here, so it fails this cast and surfaces
                // through the general clause.
                object[] data_in = (object[])pDataIN;
                com.AsignaEmpresa(data_in);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {

                object[] data_in = (object[])pDataIN;
                object[] data_out;
                
                // pStError is assigned by the service through the out parameter; on success it
                // goes back to the caller as set there.
                int result = com.EjecutarSQL(data_in, out data_out, out pStError);                
                pDataOUT = data_out;
                return result;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the whole call, recasting pDataIN, because the locals
                // declared in the try are out of scope in the catch.
                InicializaServer();
                object[] data_in = (object[])pDataIN;
                object[] data_out;
                
                int result = com.EjecutarSQL(data_in, out data_out, out pStError);                
                pDataOUT = data_out;
                return result;
            }
            catch (TimeoutException)
            {
                // The timeout path is identical to the communication path; an error during this
                // retry propagates without the COMException wrapping.
                InicializaServer();
                object[] data_in = (object[])pDataIN;
                object[] data_out;
                
                int result = com.EjecutarSQL(data_in, out data_out, out pStError);                
                pDataOUT = data_out;
                return result;
            }
            catch (Exception e)
            {                
                // The general clause also receives an InvalidCastException from the first cast of
                // pDataIN, because that cast is inside the try.
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }

        public void Dispose()
        {
            // A channel that was never opened leaves com null, and in that case there is nothing
            // to release.
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted, while
                // any other state gets an orderly Close.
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
    }
}
