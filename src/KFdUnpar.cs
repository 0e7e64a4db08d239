/*
 * Exposes a session-based WCF service to COM clients. Each public method casts its variant
 * arguments to the object[] shapes the service contract expects and forwards the call over the one
 * channel held in com. Most failures are turned into a COMException. Set_Appserver must run first
 * to create that channel and remember the endpoint, and ProgramLogin then follows, because its
 * input is kept and replayed whenever the channel has to be rebuilt. Several methods answer a
 * CommunicationException or TimeoutException by rebuilding the channel, logging in again through
 * InicializaServer and repeating the call once; the rest report the inactivity text instead.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;

namespace KFdUnparBD
{
    #region Instalador
    /// <summary>
    /// The fixed Guid is the COM interface identity that clients bind to, so changing it, or the
    /// order of the members below, breaks clients already compiled against this interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("288BC564-EC05-4FFC-908B-D8203D3BB152")]
    public interface IKFdUnpar
    {
        /// <summary>
        /// Must be called before any other member, because every call goes through the channel this
        /// creates.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);       

        //Programas estandar
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);       
    }

    /// <summary>
    /// Registered for COM under this ProgId and class Guid; AutoDual exposes the public members as
    /// a dual class interface, so both late-bound and early-bound clients can call them.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("CDF607B4-2733-4235-9B41-FF89B1B114E8")]
    [ProgId("KFdUnparBD.KFdUnpar")]
    public class KFdUnpar : IKFdUnpar, IDisposable, IAppServer
    {
        /// <summary>
        /// Null until Set_Appserver runs. The forwarding methods use it without a null check, so a
        /// call made earlier fails with a NullReferenceException, which the general catch clauses
        /// wrap in a COMException.
        /// </summary>
        private ServiceReference.IKFdUnparWCF com = null;

        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer after a new channel is
        /// built; it is kept even when that login failed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the replayed login's outputs; only g_Txterror is read afterwards, as the
        /// COMException message.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused when InicializaServer rebuilds the
        /// channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        #endregion
        /// <summary>
        /// Text sent to COM clients when a communication or timeout error is not retried; it tells
        /// the user the inactivity time was exceeded and to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation needs a public parameterless constructor; the object cannot make calls
        /// until Set_Appserver has run.
        /// </summary>
        public KFdUnpar()
        { }

        /// <summary>
        /// The contract requires a session, so a new channel starts a new server session that has
        /// no login yet. This rebuilds the channel from the stored endpoint values, then replays
        /// the last ProgramLogin input. A return of 1 is treated as a failed login and becomes a
        /// COMException. ProgramLogin also returns 1 on communication or timeout errors, so those
        /// throw here too.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        #region Metodos IAppServer
        /// <summary>
        /// Returns DBNull.Value in place of null so the COM client receives a Null variant; the
        /// other IAppServer methods pass the service result through unchanged.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException is caught first because it derives from CommunicationException; in
            // the other order, a fault reported by the server would trigger a reconnect and a
            // second attempt.
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value; else return result;
            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException ec)
            {
                // Rebuilds the channel, logs in again and repeats the call once. An exception from
                // this second attempt is not handled by the later catch clauses, so it reaches the
                // caller as the original WCF exception.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value; else return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value; else return result;
            }
            catch (Exception exx)
            {
                // The type name is joined directly to the message with no separator, for example
                // the full name of InvalidOperationException followed at once by its text.
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(exx.GetType().FullName + exx.Message);
                throw ce;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM callers may pass null or DBNull for missing values, so both arguments are
            // normalised before the contract call.
            if (CommandText == null) CommandText = "";
            // DBNull becomes "", which the branch below wraps as the one-element array {""}; any
            // other non-array value, for example 5, becomes {5}, because the contract takes
            // object[].
            if (Params is DBNull) Params = "";
            object[] aPar1;
            if (Params is object[])
                aPar1 = (object[])Params;
            else
            {
                aPar1 = new object[1];
                aPar1[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aPar1, ref OwnerData);
                // Params is reset to an empty string rather than copied back from aPar1, so
                // anything the service returns through its ref array is not passed on to the
                // caller.
                Params = "";
                return result;
            }
            catch (FaultException fe)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(fe.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // Same single retry as in AS_ApplyUpdates, reusing the aPar1 already prepared
                // above.
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aPar1, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aPar1, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
                throw ce;
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] aPar1;
            // The cast runs outside the try, so a value that is neither DBNull nor an array throws
            // InvalidCastException directly rather than a COMException; DBNull becomes {""}.
            if (!(Data is DBNull))
                aPar1 = (object[])Data;
            else
            {
                aPar1 = new object[1];
                aPar1[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, aPar1);
            }
            catch (FaultException e1)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e1.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                // Only communication errors are retried here; unlike AS_GetRecords, a timeout gets
                // the exception type name followed directly by the inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, aPar1);
            }
            catch (TimeoutException e2)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e2.GetType().FullName + Message);
                throw ce;
            }
            catch (Exception e3)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e3.GetType().FullName + e3.Message);
                throw ce;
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
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                // Retries once after reconnecting, on the same pattern as AS_DataRequest.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
                throw ce;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
                throw ce;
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
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
                throw ce;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
                throw ce;
            }
        }

        /// <summary>
        /// Row is sent as given, without the DBNull or array conversion that the other methods
        /// apply.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
                throw ce;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
                throw ce;
            }
        }

        /// <summary>
        /// The only IAppServer method that never reconnects; a CommunicationException is reported
        /// with its own message, not the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData pass straight through by reference, so changes made by the
                // service reach the caller, unlike in AS_GetRecords.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
                throw ce;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
                throw ce;
            }
        }
        #endregion

        #region  Programas Estandar
        /// <summary>
        /// Returns the service's code as is. Communication and timeout errors also give 1, with the
        /// exception text in p_txtError and the integer 0 in p_data_out, which InicializaServer
        /// treats the same as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so InicializaServer can replay exactly this
                // input later, even if this attempt fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, and the last catch clause
                // wraps it as a COMException; a null input passes through as null.
                object[] p_data_inX = (object[])p_data_in;
                object[] p_data_outX;
                int intRetorno = com.ProgramLogin(p_data_inX, out p_data_outX, out p_txtError);
                p_data_out = p_data_outX;
                return intRetorno;
            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                // Returning 1 instead of throwing lets InicializaServer, which calls this method,
                // raise a COMException that carries this text.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrPar;
            // DBNull becomes {""}. Any other value is cast outside the try, so a non-array input
            // throws InvalidCastException rather than a COMException.
            if (pDataIN is DBNull)
            {
                arrPar = new object[1];
                arrPar[0] = "";
            }
            else
                arrPar = (object[])pDataIN;
            try
            {
                object[] outpDataOUT;
                int intRetorno = com.Generic(arrPar, out outpDataOUT);
                pDataOUT = outpDataOUT;
                return intRetorno;
            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                // Generic does not reconnect; the client gets the exception type name followed
                // directly by the inactivity text.
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
                throw ce;
            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
                throw ce;
            }
            catch (Exception e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
                throw ce;
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                // From here through GenerarRMT and AsignaEmpresa, the message puts two spaces
                // between the type name and the text, unlike the methods above.
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (Exception e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
                throw ce;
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
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (Exception e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
                throw ce;
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array input is reported as a COMException
                // whose text names InvalidCastException.
                object[] arrPar = (object[])pArrPrograma;
                object[] pDataOUTX;
                com.BuscarPathProgramaArreglo(arrPar, pStParams, pStTipUsua, pStCodUsua, out pDataOUTX);
                pDataOUT = pDataOUTX;

            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (Exception e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
                throw ce;
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrPar = (object[])pDataIN;
                return com.GenerarRMT(arrPar);
            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (Exception e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
                throw ce;
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrPar = (object[])pDataIN;
                com.AsignaEmpresa(arrPar);
            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (TimeoutException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                throw ce;
            }
            catch (Exception e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
                throw ce;
            }
        }

        /// <summary>
        /// The only method in this region that reconnects and repeats the call on communication or
        /// timeout errors.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                object[] arrPar = (object[])pDataIN;
                object[] arrParOUT;
                int intRetorno = com.EjecutarSQL(arrPar, out arrParOUT, out pStError);
                pDataOUT = arrParOUT;
                return intRetorno;
            }
            catch (FaultException e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.Message);
                throw ce;
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // pDataIN is cast again because arrPar was scoped to the try block; the retry
                // sends the same array contents.
                object[] arrPar = (object[])pDataIN;
                object[] arrParOUT;
                int intRetorno = com.EjecutarSQL(arrPar, out arrParOUT, out pStError);
                pDataOUT = arrParOUT;
                return intRetorno;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object[] arrPar = (object[])pDataIN;
                object[] arrParOUT;
                int intRetorno = com.EjecutarSQL(arrPar, out arrParOUT, out pStError);
                pDataOUT = arrParOUT;
                return intRetorno;
            }
            catch (Exception e)
            {
                System.Runtime.InteropServices.COMException ce = new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
                throw ce;
            }
        }
        #endregion

        /// <summary>
        /// The endpoint values are kept so InicializaServer can build a new channel after a fault.
        /// Each call aborts the previous channel before replacing it.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // Stored before the channel is built, so InicializaServer reuses these values on every
            // later reconnect.
            g_servidor = pStServidor;
            g_puerto = pStPuerto;

            // Abort, rather than Close, drops the old channel at once even when it is faulted, a
            // state in which Close would throw.
            if (com != null) ((IClientChannel)com).Abort();
            // The new channel opens a new server session with no login, so session-bound calls
            // need ProgramLogin again before they can work.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKFdUnparWCF>(pStServidor, pStPuerto).Channel;

        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {

        }

        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel throws on Close, so it is aborted instead; any other state is
        /// closed normally, and aborted if Close fails.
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
                    try
                    {
                        ((IClientChannel)com).Close();
                    }
                    catch (Exception)
                    {
                        ((IClientChannel)com).Abort();
                    }
                }
            }
        }

        #endregion

    }
}
