/*
 * Exposes a remote application server to COM callers by forwarding each call to a WCF channel of
 * IAppServerContract held in com. Set_Appserver must run first to build the channel, and then
 * ProgramLogin. ProgramLogin's input is kept so that InicializaServer can rebuild the channel and
 * log in again with the same host, service name and data. Fault text from the server is passed on
 * unchanged in a COMException. Timeouts and lost connections are handled per method: some
 * reconnect and retry once, some reconnect without retrying, and some only report the text in
 * Message. Variant arguments arrive as object and are cast or wrapped into the object[] shapes the
 * contract expects.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KNmLividBD.ServiceReference;


namespace KNmLividBD
{
    /// <summary>
    /// Fixed identity that COM clients bind to. Changing the Guid, or the order of the members
    /// below, changes the interface that already compiled clients expect.
    /// </summary>
    [Guid("9E4941CD-0B91-4CD8-BDB0-B3EC31C2E306")] 
    [ComVisible(true)] 
    public interface IKNmLivid 
    { 
        void Set_Appserver(string hostAndPort, string serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out , out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// AutoDual makes the class interface expose every public member to COM, including the
    /// IAppServer members not declared in IKNmLivid. COM callers create the object by the ProgId.
    /// </summary>
    [Guid("8BB8DFD0-94E1-4F71-A872-7209A5C620BA") , ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), ProgId("KNmLividBD.KNmLivid")] 
    public class KNmLivid : IKNmLivid, IAppServer, IDisposable 
    {
        /// <summary>
        /// Channel to the server. It is null until Set_Appserver runs, and each reconnect replaces
        /// it, so no code should keep an older reference.
        /// </summary>
        private IAppServerContract com = null;
        /// <summary>
        /// Text reported after the exception type name when a timeout or lost connection is turned
        /// into a COMException. Some methods join the two with two spaces and others with none.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input saved by ProgramLogin and sent again by InicializaServer. g_data_out and
        /// g_Txterror only receive the results of that repeated login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Set by Set_Appserver and read back by InicializaServer, so Set_Appserver must have run
        /// before any reconnect.
        /// </summary>
        private string g_hostAndPort;
        private string g_serviceName;
        
        public KNmLivid()
		{
        }
        /// <summary>
        /// Rebuilds the channel and logs in again. The contract requires a session, so a new
        /// channel does not carry the earlier login, and the stored login data is resent. Only a
        /// return of 1 counts as a refused login and raises the server's error text. ProgramLogin
        /// returns 0 when the connection still fails, so in that case the caller goes on to its own
        /// retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_hostAndPort, g_serviceName);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror); 
        }
 
        /// <summary>
        /// Keeps both values so InicializaServer can create the same channel again after a
        /// connection failure. A channel left from an earlier call is aborted, since it may be
        /// faulted.
        /// </summary>
        public void Set_Appserver(string hostAndPort,string serviceName)
        {
            g_hostAndPort = hostAndPort;
            g_serviceName = serviceName;
            if (com != null)
                ((IClientChannel)com).Abort();
            // The casts to IClientChannel in this method and in Dispose require the object
            // returned as Channel to implement that interface.
            com=new KactusDiscovery.ServiceWrapper<IAppServerContract>(hostAndPort, serviceName).Channel; 
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns DBNull.Value instead of null so the COM caller always receives a variant. On a
        /// connection failure it reconnects, logs in again and retries once. On a timeout it
        /// reconnects and logs in again but does not resend, since the server may already have
        /// applied the delta; the timeout is reported with Message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its handler must stay first;
            // otherwise faults would be treated as lost connections and resent. Exceptions thrown
            // inside a catch block are not caught by the sibling handlers, so a failing retry
            // leaves this method unwrapped.
            try
            {
                object o = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); 

                return o == null ? DBNull.Value: o;
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object o = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return o == null ? DBNull.Value : o;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message); 
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText and a DBNull Params are replaced with empty strings before
            // anything is sent.
            if (CommandText == null)
                CommandText = "";

            if (Params is System.DBNull)
                Params = "";

            object[] auxparams;

            // The contract takes Params as object[]. An array is passed on as it is, and any
            // single value is wrapped, so DBNull ends up as a one-element array holding "".
            if (Params is object[])
                auxparams = (object[])Params;
            else
            {
                auxparams = new object[1];
                auxparams[0] = Params;
            }
            try
            {
                object odata = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref auxparams, ref OwnerData); 
                // The caller gets an empty string back in Params. Whatever the server returns
                // through auxparams is not passed on.
                Params = "";


                return odata;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object odata = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref auxparams, ref OwnerData);
                Params = "";


                return odata;
            }
            catch (TimeoutException )
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and then repeats the read.
                InicializaServer();
                object odata = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref auxparams, ref OwnerData);
                Params = "";


                return odata;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message); 
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Declared outside the try so that the retry after a lost connection resends the same
            // array.
            object[] auxdata = null;
            try
            {
                // DBNull becomes a one-element array holding "". Any other value that is not an
                // object[] fails the cast, and the last handler reports it as a COMException.
                if (!(Data is DBNull))
                    auxdata = (object[])Data;
                else
                {
                    auxdata = new object[1];
                    auxdata[0] = "";
                }
                return com.AS_DataRequest(ProviderName, auxdata); 
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once. A timeout, by contrast, is reported with Message
                // without reconnecting.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, auxdata); 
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

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException)
            {
                // Same retry-once pattern as AS_DataRequest; the call carries no arguments.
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
                return com.AS_GetParams(ProviderName, ref OwnerData); 
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException)
            {
                // Retried with the same OwnerData reference after reconnecting.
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
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); 
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException)
            {
                // Retried once after reconnecting, as the other AS_ reads are.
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

        /// <summary>
        /// Does not reconnect on a lost connection: it reports only the exception text. The channel
        /// stays as it is until another method reconnects.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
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

        /// <summary>
        /// Returns the server's code along with its output array and error text. A lost connection
        /// or timeout is not thrown: the method returns 0, sets p_data_out to the integer 0 instead
        /// of an array, and puts the exception text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even a login that fails can be repeated by
                // InicializaServer.
                g_data_in = p_data_in;
                object[] dataOUT; 
                // A p_data_in that is not an object[] fails this cast, and the last handler
                // reports it as a COMException holding only the message.
                int intResponse = com.ProgramLogin((object[])p_data_in, out dataOUT, out p_txtError); 
                p_data_out = dataOUT; 
                return intResponse;
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0; 
            }
            catch (TimeoutException e )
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

        /// <summary>
        /// Makes no reconnect: both lost connections and timeouts are reported with Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN; 

            // This conversion sits outside the try, so an InvalidCastException from a value that
            // is not an array reaches the caller unwrapped. DBNull becomes a one-element array
            // holding "".
            if (pDataIN is System.DBNull)
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }
            else
                dataIN = (object[])pDataIN;
            try
            {
                object[] dataOUT; 
                int intResponse = com.Generic(dataIN, out dataOUT); 
                pDataOUT = dataOUT; 
                return intResponse;
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException e)
            {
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

        /// <summary>
        /// Like the methods after it, this does not reconnect and reports both lost connections and
        /// timeouts with Message. The exception type name and the text are joined by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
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

        /// <summary>
        /// Returns nothing. Failures are reported the same way as in BuscarFechaServidor.
        /// </summary>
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

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast of pArrPrograma, like the others to object[], throws when the caller
                // passes a single value or DBNull. The error then reaches the caller through the
                // general Exception handler.
                object[] odata; 
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out odata); 
                pDataOUT = odata;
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

        /// <summary>
        /// A pDataIN that is not an object[] fails the cast, and the last handler reports it with
        /// the exception type name.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN); 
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

        /// <summary>
        /// Casts and reports failures the same way as GenerarRMT, and returns no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN); 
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

        /// <summary>
        /// Retries once after reconnecting, as AS_ApplyUpdates does. A failure during the retry is
        /// not wrapped in a COMException. A timeout, after which the server may already have run
        /// the statement, reconnects but is reported with Message and not retried.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataOUT; 
                int intResponse = com.EjecutarSQL((object[])pDataIN, out dataOUT, out pStError); 
                pDataOUT = dataOUT; 
                return intResponse;
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException)
            {
                // A refused login inside InicializaServer throws its COMException straight to the
                // caller, so the retry below is skipped.
                InicializaServer();
                
                object[] dataOUT; 
                int intResponse = com.EjecutarSQL((object[])pDataIN, out dataOUT, out pStError); 
                pDataOUT = dataOUT; 
                return intResponse;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message); 
            }
        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead. com is
        /// not cleared, so a second Dispose acts on the same channel again.
        /// </summary>
        public void Dispose()
        {
            if (com == null)
            {
                return;
            }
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
