/*
 * Exposes a remote service to COM clients. Each public method forwards its arguments to a WCF
 * channel, turns COM-style values (DBNull, untyped object) into the object[] parameters the
 * contract expects, and turns service errors into COMException. Set_Appserver must run first
 * because it creates the channel, and ProgramLogin records the login data that InicializaServer
 * sends again later. On a CommunicationException or TimeoutException, several methods call
 * InicializaServer to rebuild the channel from the stored server and port, log in again and retry
 * the call once; the others only wrap the error, some adding the inactivity message. Dispose
 * closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using KNmAcdisBD.ServiceReference;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KNmAcdisBD
{
    /// <summary>
    /// Registered for COM under the fixed Guid and ProgId. AutoDual generates a class interface, so
    /// clients can reach every public method, including the AS_ methods that IKNmAcdis does not
    /// declare.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F682E61D-CCCC-4A27-B520-FCC9DFDD453C")]
    [ProgId("KNmAcdisBD.KNmAcdis")]

    public class KNmAcdis : IKNmAcdis, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service. It stays null until Set_Appserver runs and is replaced on each
        /// reconnect, so every call goes through the newest channel.
        /// </summary>
        IKNmAcdisWCF com;
        /// <summary>
        /// Spanish text added to several COMException messages when a timeout or communication
        /// failure is not retried; it tells the user the idle time was exceeded and to sign in
        /// again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #region FUNCIONES GLOBALES
        /// <summary>
        /// Last login input given to ProgramLogin; InicializaServer sends it again when
        /// reconnecting.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the output and error text of a repeated login; only
        /// g_Txterror is read, and only when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, kept so InicializaServer can rebuild
        /// the channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Sends a delta of changes to the named provider. A null result becomes DBNull.Value, so
        /// COM callers get a null variant. Communication failures and timeouts reconnect and retry
        /// once; an exception from the retry is not caught here and reaches the caller as thrown.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            object miado;
            try
            {
                miado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (miado == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return miado;
                }
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so catching it first keeps
                // service-side faults from being retried; only the fault text becomes the COM
                // error.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // InicializaServer can itself throw a COMException when the repeated login returns
                // 1, and then no retry happens.
                InicializaServer();
                miado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (miado == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return miado;
                }
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                miado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (miado == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return miado;
                }
            }
            catch (Exception ex)
            {
                // Any other error keeps its type name, joined to the message with no separator,
                // e.g. "System.InvalidCastException" directly followed by the text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches records, first turning Params into the object[] the contract needs. DBNull
        /// becomes a one-element array holding "", an existing object[] is passed as is, and any
        /// other value is wrapped, e.g. 42 becomes {42}. On success Params is set to "", so
        /// whatever the service wrote into the array is not handed back, while RecsOut and
        /// OwnerData are.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] m_Data;
            if (Params is object[] && !(Params is System.DBNull))
            {
                m_Data = (object[])Params;
            }
            else
            {
                m_Data = new object[1];
                m_Data[0] = Params;
            }
            object miado;

            try
            {
                miado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref m_Data, ref OwnerData);
                Params = "";
                return miado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                miado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref m_Data, ref OwnerData);
                Params = "";
                return miado;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                miado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref m_Data, ref OwnerData);
                Params = "";
                return miado;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends request data to a provider. A Data value that is not DBNull must already be an
        /// object[]; any other value makes the cast throw InvalidCastException before the try, so
        /// it reaches the caller unwrapped. Only communication failures reconnect and retry; a
        /// timeout becomes a COMException carrying the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] m_Data;
            if (!(Data is DBNull))
            {
                m_Data = (object[])Data;
            }
            else
            {
                // DBNull is sent as a single empty string.
                m_Data = new object[1];
                m_Data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, m_Data);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, m_Data);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Handles errors as AS_DataRequest does: reconnect and retry on a communication failure,
        /// inactivity message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Handles errors the same way as AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed through without conversion; errors are handled as in AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs a command on the provider and never retries. A communication failure is wrapped
        /// with its own message, and a timeout with the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored server and port, then logs in again with the stored
        /// login data. Only a login result of 1 counts as failure and is raised as a COMException
        /// with the returned error text. ProgramLogin returns 0 when the channel itself fails, so
        /// that case does not throw here and the caller's retry still runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }


        }


        #endregion

        

        #region FUNCIONES PERSONALIZADAS
        /// <summary>
        /// Must be called before any other method. Until then com is null, and each call fails with
        /// a NullReferenceException that the general catch turns into a COMException.
        /// </summary>
        public void Set_Appserver(string p_servidor, string p_puerto)
        {
            g_servidor = p_servidor;
            g_puerto = p_puerto;
            com = new ServiceWrapper<IKNmAcdisWCF>(p_servidor,p_puerto).Channel;

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Logs in through the service. p_data_in is stored before the call, so it is kept even
        /// when the call fails. It must be an object[]; any other value makes the cast throw, which
        /// is reported as a COMException. A communication failure or timeout does not throw: the
        /// method returns 0, sets p_data_out to a boxed 0 and puts the exception message in
        /// p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                g_data_in = p_data_in;
                object[] vg_data_out;
                int miado = com.ProgramLogin((object[])p_data_in, out vg_data_out, out p_txtError);
                p_data_out = vg_data_out;
                return miado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;  
            }
             catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;    
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        /// <summary>
        /// Runs the service's generic operation. DBNull input is sent as {""}, and any other value
        /// must be an object[]; that cast happens before the try, so a wrong type throws
        /// InvalidCastException unwrapped. There is no retry: communication failures and timeouts
        /// both end in a COMException with the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vpDataIN;
            if (pDataIN is DBNull)
            {
                vpDataIN = new object[1];
                vpDataIN[0] = "";
            }
            else
            {
                vpDataIN = (object[])pDataIN;
            }
            try
            {
                object[] vpDataOUT;
                int miado = com.Generic(vpDataIN, out vpDataOUT);
                pDataOUT = vpDataOUT;
                return miado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the server's date and time. Like the methods after it except EjecutarSQL, it
        /// never reconnects, and its COM error messages put two spaces between the exception type
        /// name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Passes the code straight through; errors are handled as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// pArrPrograma must be an object[]; the result array comes back boxed in pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] vpDataOUT;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out vpDataOUT);
                pDataOUT = vpDataOUT;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's integer result unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// pDataIN must be an object[]; nothing is returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Runs SQL through the service. Unlike the methods around it, it reconnects and retries
        /// once on a communication failure or timeout, repeating the cast and the call; pStError
        /// carries the service's error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {

                object[] vpDataOUT;
                int miado = com.EjecutarSQL((object[])pDataIN, out vpDataOUT, out pStError);
                pDataOUT = vpDataOUT;
                return miado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object[] vpDataOUT;
                int miado = com.EjecutarSQL((object[])pDataIN, out vpDataOUT, out pStError);
                pDataOUT = vpDataOUT;
                return miado;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] vpDataOUT;
                int miado = com.EjecutarSQL((object[])pDataIN, out vpDataOUT, out pStError);
                pDataOUT = vpDataOUT;
                return miado;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Frees the channel. A faulted WCF channel is aborted because Close on a faulted channel
        /// throws; any other channel is closed.
        /// </summary>
        public void Dispose()
        {

            if (this.com != null)
            {
                if (((System.ServiceModel.IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                }
                else
                {
                    ((System.ServiceModel.ICommunicationObject)this.com).Close();
                }
            }
        }
    }
}
