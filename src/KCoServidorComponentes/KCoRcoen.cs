/*
 * Exposes a COM-visible object that forwards calls from COM clients to a WCF service channel. It
 * converts arguments between COM variants and object arrays, and turns service failures into
 * COMException. Set_Appserver must run first to build the channel and store the server and port.
 * ProgramLogin then logs in and stores its input, so InicializaServer can later rebuild the
 * channel and replay that login. Some methods do this once after a lost connection or timeout and
 * then repeat the call; Dispose closes the channel, or aborts it if it has faulted.
 */
using System;

using KactusDiscovery;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KCoRcoenBD.ServiceReference;

namespace KCoRcoenBD
{
    #region Interface referenciada en las fuentes Delphi

    /// <summary>
    /// COM contract for the non-IAppServer operations. The fixed Guid identifies the interface to
    /// registered clients, and for a dual interface the member order fixes the vtable layout, so
    /// neither can change without breaking bound clients.
    /// </summary>
    [ComVisible(true), Guid("D65A1957-EF37-4E1F-89C0-4D704EBF2595")]
    public interface IKCoRcoen
    {
        /// <summary>
        /// Has to be called before any other member, because it is what creates the channel the
        /// others call through.
        /// </summary>
        void Set_Appserver(String pStServidor, String pStPuerto);
        /// <summary>
        /// InicializaServer treats only a result of 1 from this call as a failed login.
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

    #endregion

    /// <summary>
    /// AutoDual exposes every public member through a generated class interface, and the ProgId
    /// lets COM clients create the object by name.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("FB06A7CD-59B0-4CC5-A910-8FD12E936992"), ProgId("KCoRcoenBD.KCoRcoen")]
    public class KCoRcoen : IKCoRcoen, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel that every forwarding method calls. It is null until Set_Appserver runs, so an
        /// earlier call fails with a NullReferenceException, which the general catch clauses rewrap
        /// as COMException.
        /// </summary>
        private IKCoRcoenWCF com;

        /// <summary>
        /// Login input stored by ProgramLogin so InicializaServer can replay the same login on a
        /// rebuilt channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Output and error text of a replayed login; only the error text is read, to build the
        /// exception when the replay returns 1.
        /// </summary>
        object g_data_out;
        String g_Txterror;

        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        String g_Servidor;
        String g_Puerto;

        /// <summary>
        /// Inactivity notice appended to the exception type name when a call times out, or loses
        /// its connection in methods that do not retry.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KCoRcoen()
        {

        }

        #region Interface Midas.IAppServer



        /// <summary>
        /// A null result from the service is returned as DBNull.Value, which COM interop marshals
        /// as a Null variant rather than an Empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object aDataOut;

            // Catch order matters: FaultException derives from CommunicationException, so it has
            // to be caught first. Otherwise a fault raised by the service would trigger a
            // reconnect and retry instead of being reported with its message.
            try
            {

                aDataOut = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aDataOut == null)
                    return DBNull.Value;
                return aDataOut;
            }


            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException)
            {
                // Only one reconnect and retry happens here. If InicializaServer or the second
                // call throws, that exception leaves the method unwrapped, because sibling catch
                // clauses never catch exceptions raised inside a catch block.
                InicializaServer();

                aDataOut = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (aDataOut == null)
                    return DBNull.Value;
                return aDataOut;

            }

            catch (TimeoutException)
            {
                // In this method a timeout gets the same single reconnect and retry as a lost
                // connection.
                InicializaServer();

                aDataOut = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (aDataOut == null)
                    return DBNull.Value;
                return aDataOut;
            }

            catch (Exception objEx)
            {

                // The COMException text is the exception's full type name run straight into its
                // message, with no separator.
                COMException objcomEx = new COMException(objEx.GetType().FullName + objEx.Message);
                throw objcomEx;

            }
        }

        /// <summary>
        /// Normalizes the COM arguments before calling the service, whose contract takes a string
        /// command and an object array of parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }


            // A DBNull parameter set becomes an empty string, so the wrapping below sends it as a
            // one-element array.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] arr = null;

            // An array passes through unchanged and any other value is wrapped. For example,
            // DBNull becomes {""}, the integer 5 becomes {5}, and a three-item object[] stays
            // three items.
            if (Params is object[] && !(Params is DBNull))
            {
                arr = (object[])Params;
            }
            else
            {
                arr = new object[1];
                arr[0] = Params;
            }
            object aDataOut;

            try
            {

                aDataOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);



                // The caller's Params always comes back as an empty string; whatever the service
                // wrote into arr is not copied back.
                Params = "";

                return aDataOut;
            }
            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException)
            {
                InicializaServer();

                aDataOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);


                Params = "";

                return aDataOut;
            }

            catch (TimeoutException)
            {
                // As in AS_ApplyUpdates, a timeout here is retried once on a rebuilt channel.
                InicializaServer();
                aDataOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);

                Params = "";

                return aDataOut;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + objEx.Message);
                throw objcomEx;

            }
        }

        /// <summary>
        /// Data has to be an object[] unless it is DBNull, in which case it is sent as a
        /// one-element array holding an empty string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objdata;



            if (!(Data is DBNull))
            {
                objdata = (object[])Data;
            }
            else
            {
                objdata = new object[1];
                objdata[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, objdata);
            }

            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried after reconnecting; a timeout is reported with
                // the inactivity notice instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objdata);

            }
            catch (TimeoutException obEx)
            {
                // The text is the type name followed directly by the notice:
                // "System.TimeoutException" and then the notice, with no space between them.
                COMException objcomEx = new COMException(obEx.GetType().FullName + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + objEx.Message);
                throw objcomEx;

            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one reconnect and retry on a lost
        /// connection, and the inactivity notice on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }

            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
                

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + objEx.Message);
                throw objcomEx;

            }

        }

        /// <summary>
        /// OwnerData is passed by ref straight through to the service, so its returned value
        /// reaches the COM caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + objEx.Message);
                throw objcomEx;

            }
        }

        /// <summary>
        /// Row and RequestType go to the service unchanged; only the connection-loss path retries.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + objEx.Message);
                throw objcomEx;

            }
        }

        /// <summary>
        /// Unlike the other IAppServer members here, this one retries neither a lost connection nor
        /// a timeout. Both become COMException, the first carrying only its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }

            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException obEx)
            {
                COMException objcomEx = new COMException(obEx.Message);
                throw objcomEx;

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + objEx.Message);
                throw objcomEx;

            }
        }



        #endregion

        #region Metodos del servidor de aplicaciones

        /// <summary>
        /// Rebuilds the channel from the stored server and port, then replays the stored login.
        /// Set_Appserver and ProgramLogin must have run earlier for the stored values to point at a
        /// real session.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);

            // Only a result of 1 is treated as failure. A replayed login that itself loses its
            // connection returns 0 and does not throw, so the caller goes on to retry on the new
            // channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Stores the address before building the channel, so later reconnects reuse the same
        /// server and port.
        /// </summary>
        public void Set_Appserver(String pStServidor, String pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;

            com = (new ServiceWrapper<IKCoRcoenWCF>(pStServidor, pStPuerto)).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so it is available for replay even if this
                // login attempt fails.
                g_data_in = p_data_in;
                object[] obOut;

                // p_data_in has to be an object[]; any other value fails the cast and surfaces as
                // COMException from the general catch.
                int intValue = com.ProgramLogin((object[])p_data_in, out obOut, out p_txtError);

                p_data_out = obOut;

                return intValue;
            }
            catch (FaultException obFaultException)
            {
                COMException objcomEx = new COMException(obFaultException.Message);
                throw objcomEx;
            }
            catch (CommunicationException ex)
            {
                // Connection and timeout failures do not throw here. The output becomes the boxed
                // integer 0, the error text becomes the exception message, and the result is 0.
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
            catch (Exception objException)
            {
                COMException objcomEx = new COMException(objException.Message);
                throw objcomEx;
            }
        }

        /// <summary>
        /// DBNull input is sent as a one-element array holding an empty string, and any other input
        /// has to be an object[]. Nothing is retried: a lost connection or timeout becomes
        /// COMException with the inactivity notice.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arr = null;
            if (pDataIN is DBNull)
            {
                arr = new object[1];
                arr[0] = "";
            }
            else
            {
                arr = (object[])pDataIN;
            }
            try
            {
                object[] obOut;

                int intValue = com.Generic(arr, out obOut);
                pDataOUT = obOut;
                return intValue;
            }
            catch (FaultException obFaultException)
            {
                COMException objcomEx = new COMException(obFaultException.Message);
                throw objcomEx;
            }
            catch (CommunicationException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + Message);
                throw objcomEx;

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + objEx.Message);
                throw objcomEx;

            }
        }








        /// <summary>
        /// No retry here. Apart from service faults, each error text is the type name, two spaces,
        /// and then either the inactivity notice or the exception message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + "  " + objEx.Message);
                throw objcomEx;
            }
        }

        /// <summary>
        /// Uses the same error handling as BuscarFechaServidor, with no reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + "  " + objEx.Message);
                throw objcomEx;
            }
        }

        /// <summary>
        /// The program list has to be an object[]; the array the service returns becomes the COM
        /// out value.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {


                object[] arr = (object[])pArrPrograma;
                object[] arr2 = null;


                com.BuscarPathProgramaArreglo(arr, pStParams, pStTipUsua, pStCodUsua, out arr2);
                pDataOUT = arr2;
            }
            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + "  " + objEx.Message);
                throw objcomEx;
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; the input has to be an object[].
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {

                object[] arr = (object[])pDataIN;
                return com.GenerarRMT(arr);
            }
            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + "  " + objEx.Message);
                throw objcomEx;
            }
        }

        /// <summary>
        /// Sends the input array to the service and returns nothing; failures follow the same
        /// pattern as GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arr = (object[])pDataIN;
                com.AsignaEmpresa(arr);
            }

            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;

            }
            catch (TimeoutException obEx)
            {
                COMException objcomEx = new COMException(obEx.GetType().FullName + "  " + Message);
                throw objcomEx;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + "  " + objEx.Message);
                throw objcomEx;
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {

                object[] obOut;

                // One local holds both directions: it is first the cast input, and the service
                // call then overwrites it with the output array.
                obOut = (object[])pDataIN;

                int intValue = com.EjecutarSQL(obOut, out obOut, out pStError);

                pDataOUT = obOut;

                return intValue;
            }

            catch (FaultException obError)
            {
                COMException objcomEx = new COMException(obError.Message);
                throw objcomEx;
            }
            catch (CommunicationException)
            {
                // Reconnects once on a lost connection and recasts the original input, since the
                // local from the try block is out of scope here. A timeout below takes the same
                // path.
                InicializaServer();
                object[] obOut;

                obOut = (object[])pDataIN;

                int intValue = com.EjecutarSQL(obOut, out obOut, out pStError);

                pDataOUT = obOut;

                return intValue;
                
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] obOut;

                obOut = (object[])pDataIN;

                int intValue = com.EjecutarSQL(obOut, out obOut, out pStError);

                pDataOUT = obOut;

                return intValue;
            }

            catch (Exception objEx)
            {

                COMException objcomEx = new COMException(objEx.GetType().FullName + "  " + objEx.Message);
                throw objcomEx;
            }
        }


        #endregion


        #region SERVICE METHODS


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully, so it is aborted; otherwise Close
        /// ends the session. The cast relies on the channel object also implementing
        /// IClientChannel.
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
