/*
 * Exposes a sessionful WCF service to COM callers: each public method forwards its call over the
 * channel held in com and turns service and transport exceptions into COMException. Set_Appserver
 * must run first, because it builds the channel and stores the two values needed to rebuild it.
 * ProgramLogin stores its login payload, so InicializaServer can later rebuild the channel and log
 * in again with the same data. AS_ApplyUpdates, AS_GetRecords, AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL reconnect after a
 * CommunicationException and resend the call once; the other methods raise the error instead.
 * DBNull or single values are wrapped into object[] where the contract takes arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

using Midas;
using KNmCrplaBD.ServiceReference;


namespace KNmCrplaBD
{
    /// <summary>
    /// COM-facing contract for the methods outside IAppServer. Parameters typed object carry
    /// arrays, which the class casts to object[] before forwarding them to the service.
    /// </summary>
    [Guid("879D6C71-08F8-4D4E-A52C-8AC6DE3A6E43")]
    [ComVisible(true)]
    public interface IKNmCrpla
    {
        void Set_Appserver(string valueA, string valueB);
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
    /// AutoDual makes COM generate a dual class interface from the public members, so late-bound
    /// and early-bound COM clients can both call the forwarding methods directly.
    /// </summary>
    [ComVisible(true)]
    [Guid("A603D727-F9C6-4658-9938-46095DAA1F12")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmCrplaBD.KNmCrpla")]
    public class KNmCrpla : IKNmCrpla, IAppServer, IDisposable
    {
        /// <summary>
        /// Current service channel. It is null until Set_Appserver runs; a call made before then
        /// throws NullReferenceException, which the general catch clauses report as COMException.
        /// It is cast to IClientChannel for Abort, Close and State.
        /// </summary>
        IKNmCrplaWCF com;
        /// <summary>
        /// Appended straight after the exception type name in timeout messages, e.g.
        /// "System.TimeoutException" followed by this text with no space; from Generic onward most
        /// methods insert two spaces between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// A null result is replaced by DBNull.Value, which COM interop hands to the caller as a
        /// null variant rather than an empty object reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (FaultException e)
            {
                // Service faults keep only their own message, without the exception type name that
                // the other branches prepend.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Exceptions thrown here, by InicializaServer or by the resent call, leave the
                // method unconverted: a sibling catch clause never handles an exception thrown
                // inside another catch block.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException e)
            {
                // The server may already have applied the delta, so it is not sent again: the
                // session is reopened for the next call and the timeout is raised.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes CommandText and Params, because the contract takes a string and an object[].
        /// For example, Params of DBNull becomes "" and then [""], while an array of two values is
        /// sent as it is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes "", so the next branch wraps it into a one-element array.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] arrayParams;

            // Only an actual object[] is passed through; any other value, including a single
            // string or number, becomes the only element of a new array.
            if (Params is object[])
            {
                arrayParams = (object[])Params;
            }
            else
            {
                arrayParams = new object[1];
                arrayParams[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParams, ref OwnerData);
                // The caller's Params always comes back as "". Any values the service wrote into
                // arrayParams are not copied back.
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here also reconnects and
                // resends the same request.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or object[]. The cast sits outside the try, so any other type throws
        /// InvalidCastException to the caller without a COMException wrapper.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrayData;
            if (!(Data is DBNull))
            {
                arrayData = (object[])Data;
            }
            else
            {
                arrayData = new object[1];
                arrayData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arrayData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrayData);
            }
            catch (TimeoutException e)
            {
                // A timeout here neither reconnects nor retries; the caller gets the type name
                // followed by the inactivity text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern: one reconnect and resend on a communication error, and the
        /// inactivity message on a timeout.
        /// </summary>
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

        /// <summary>
        /// Row is forwarded as it is, with no array conversion, unlike Data and Params in the
        /// methods above.
        /// </summary>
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
        /// Unlike the other AS_ methods, a communication error does not reconnect. It is raised
        /// with only its own message.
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
        /// Login payload from the most recent ProgramLogin call, replayed by InicializaServer.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the result of the replayed login. A boxed int here marks a transport failure,
        /// as returned by ProgramLogin.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, kept so that InicializaServer can build an
        /// equivalent channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Rebuilds the session after a failure. It must run before the retried call, because the
        /// failed channel cannot carry that call.
        /// </summary>
        private void InicializaServer()
        {
            // The channel is replaced before the login, so the login goes over the new channel.
            Set_Appserver(g_valueA, g_valueB);
            // A login result of 1 is treated as failure and raised with the service's error text,
            // and so is the 0 that ProgramLogin returns with 0 in p_data_out when the login itself
            // hits a communication error or timeout. Any other result counts as success.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
                throw new COMException(g_Txterror);
        }


        /// <summary>
        /// Returns the service's result code. On a communication error or timeout it returns 0 with
        /// an error text instead of throwing; other failures become COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so a later reconnect replays this payload
                // even if this login fails.
                g_data_in = p_data_in;
                object[] intemp;
                // A non-array p_data_in throws InvalidCastException here, which the final catch
                // converts without the type name.
                int ret = com.ProgramLogin((object[])p_data_in, out intemp, out p_txtError);
                p_data_out = intemp;
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A boxed int 0 distinguishes a transport failure from a completed login, whose
                // output comes from intemp as object[] or null.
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

        /// <summary>
        /// The new wrapper is created before the old channel is aborted. If the wrapper constructor
        /// throws, com keeps its previous channel, while the stored values already hold the new
        /// arguments.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            ServiceWrapper<IKNmCrplaWCF> wrapper = new ServiceWrapper<IKNmCrplaWCF>(valueA, valueB);
            // Each call replaces the channel with a new one and aborts the previous one, which on
            // a reconnect made through InicializaServer is already broken.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = wrapper.Channel;
        }

        /// <summary>
        /// DBNull is sent as [""]; any other non-array fails the cast outside the try, so that
        /// exception is not converted. No reconnect is tried: communication errors and timeouts
        /// both produce the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrayData;
            if (pDataIN is DBNull)
            {
                arrayData = new object[1];
                arrayData[0] = "";
            }
            else
            {
                arrayData = (object[])pDataIN;
            }
            try
            {
                object[] intemp;
                int ret = com.Generic(arrayData, out intemp);
                pDataOUT = intemp;
                return ret;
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
        /// Returns the service's DateTime unchanged. Transport errors are not retried.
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
        /// Sends the value unchanged; failures are reported with the two-space message format.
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

        /// <summary>
        /// The cast is inside the try, so a non-array pArrPrograma reaches the caller as a
        /// COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] intemp;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out intemp);
                pDataOUT = intemp;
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
        /// Passes the service's integer result back unchanged. A non-array argument is reported as
        /// an InvalidCastException inside a COMException.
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
        /// Has no result. Any failure, including a bad cast, becomes a COMException.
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
        /// pStError and pDataOUT come straight from the service. After a communication error, both
        /// come from the single resent call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] intemp;
                int ret = com.EjecutarSQL((object[])pDataIN, out intemp, out pStError);
                pDataOUT = intemp;
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] intemp;
                // If this resent call fails, its exception escapes unconverted, as in the other
                // retry branches.
                int ret = com.EjecutarSQL((object[])pDataIN, out intemp, out pStError);
                pDataOUT = intemp;
                return ret;
            }
            catch (TimeoutException e)
            {
                // The server may already have run the statement, so it is not sent again: the
                // session is reopened for the next call and the timeout is raised.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }


        #region IDisposable Members
        /// <summary> 
        /// Libera los recursos no administrados y lleva a cabo otras operaciones de limpieza. 
        /// </summary> 
        /// <filterpriority>2</filterpriority> 
        public void Dispose()
        {
            // A faulted channel can only be aborted, because Close on a faulted WCF channel throws
            // CommunicationObjectFaultedException; other states are closed normally.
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
    }


}
