/*
 * Bridges COM clients to a sessionful WCF service: the service methods forward their arguments to
 * the IKNmGHCppWCF channel held in com, first reshaping COM variants such as DBNull or a boxed
 * array into the object[] forms the contract takes, and rethrow failures as COMException.
 * Set_Appserver has to run before any forwarded call, since it builds the channel and records the
 * address and service name, while ProgramLogin records the login payload. InicializaServer uses
 * both records to rebuild the channel and log in again, which some methods do after a
 * communication or timeout error before retrying once.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmGHCppBD.ServiceReference;

namespace KNmGHCppBD
{
    [Guid("8D86AEA4-849B-4033-9304-076A796FECB3")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmGHCppBD.KNmGHCpp")]
    public class KNmGHCpp : IAppServerBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This is replaced on every Set_Appserver call, and the previous channel is aborted
        /// there.
        /// </summary>
        private IKNmGHCppWCF com;
        /// <summary>
        /// Login payload saved by ProgramLogin and replayed by InicializaServer; null until
        /// ProgramLogin has been called.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Error text from a re-login in InicializaServer, used as the COMException message when
        /// that re-login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver, together with g_serviceName, so InicializaServer can rebuild the
        /// channel with the same address and service name.
        /// </summary>
        private string g_serverAddress;
        private string g_serviceName;

        /// <summary>
        /// Appended to the exception type name when a timeout, or in some methods a communication
        /// error, is not retried; the methods differ in whether two spaces separate the two parts.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// On a communication or timeout error it reconnects through InicializaServer and retries
        /// once; an error in the reconnect or the retry is thrown from inside the catch block, so
        /// it reaches the caller as raised and is not wrapped by the last catch.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch has to come first:
            // a fault returned by the service is passed on as a COMException with its message and
            // never triggers a reconnect.
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant rather than an empty one.
                return result ?? DBNull.Value;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result ?? DBNull.Value;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result ?? DBNull.Value;
            }
            catch (Exception ex)
            {
                // Any other error is reported as its full type name joined directly to its
                // message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before the call, then forwards with the same single
        /// reconnect-and-retry as AS_ApplyUpdates.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull parameter becomes an empty string, which the next step wraps, so the
            // service receives { "" } rather than DBNull.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] paramArray;
            // The contract takes object[]: an array passes through unchanged, while any single
            // value, for example 5, is wrapped as { 5 }.
            if (Params is object[])
            {
                paramArray = (object[])Params;
            }
            else
            {
                paramArray = new object[] { Params };
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                // Params is reset to an empty string after the call, so values the service writes
                // back into paramArray are not returned to the caller.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same reconnect-and-retry on communication errors, but a timeout is reported with
        /// InactivityMessage instead of being retried.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataArray;
            // DBNull becomes { "" }; any other value must already be an object array, since the
            // cast sits outside the try and an InvalidCastException would reach the caller
            // unwrapped.
            if (Data is DBNull)
            {
                dataArray = new object[] { "" };
            }
            else
            {
                dataArray = (object[])Data;
            }

            try
            {
                return com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a communication error; a timeout becomes a COMException
        /// carrying InactivityMessage.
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
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames, passing OwnerData by reference in both the
        /// first call and the retry.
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
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames; Row is passed as given, with no DBNull or
        /// array conversion.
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
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects: a communication error is rethrown as a COMException with only its
        /// message, and a timeout with InactivityMessage.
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
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other methods, communication and timeout errors are not thrown: they come
        /// back as a return value of 0, with p_data_out set to 0 and the exception message in
        /// p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so that InicializaServer can replay this same login after
                // rebuilding the channel.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input ends in the last catch and
                // becomes a COMException with the cast error's message.
                object[] dataIn = (object[])p_data_in;
                object[] dataOut;
                int result = com.ProgramLogin(dataIn, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Example: when InicializaServer logs in again and the new channel also fails,
                // this returns 0, which is not 1, so InicializaServer does not throw and its
                // caller goes on to its own retry.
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
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as { "" }, as in AS_DataRequest; communication and timeout errors
        /// are both reported with InactivityMessage and never retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            if (pDataIN is DBNull)
            {
                dataIn = new object[] { "" };
            }
            else
            {
                dataIn = (object[])pDataIN;
            }

            try
            {
                object[] dataOut;
                int result = com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same non-retrying pattern as Generic, but with two spaces between the type name and the
        /// message text.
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
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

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
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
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
                // The cast is inside the try, so a non-array pArrPrograma surfaces as a
                // COMException naming InvalidCastException.
                object[] programs = (object[])pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(programs, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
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
                // As in BuscarPathProgramaArreglo, a failed cast is reported through the last
                // catch with its type name.
                object[] dataIn = (object[])pDataIN;
                return com.GenerarRMT(dataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                com.AsignaEmpresa(dataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects through InicializaServer and retries once on a communication or timeout
        /// error; the retry repeats the cast and rethrows anything it hits unwrapped, as in
        /// AS_ApplyUpdates.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                int result = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                int result = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                int result = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the saved address and service name, then replays the saved
        /// login, so Set_Appserver must have run at least once before any method reaches here.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_serverAddress, g_serviceName);
            // Only a return value of 1 stops the reconnect, with the stored error text; any other
            // value, including the 0 ProgramLogin returns on a connection failure, lets the caller
            // retry its call.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string serverAddress, string serviceName)
        {
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;
            // Every call creates a new channel, and the session state on the old channel is not
            // carried over. The old channel, often faulted, is aborted so it is released.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The channel object is later cast to IClientChannel in this method and in Dispose, so
            // the wrapper's Channel has to implement that interface.
            com = new KactusDiscovery.ServiceWrapper<IKNmGHCppWCF>(serverAddress, serviceName).Channel;
        }

        /// <summary>
        /// Closes the channel normally but aborts a faulted one, because Close on a faulted WCF
        /// channel throws instead of releasing it.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                channel.Close();
            }
        }
    }
}
