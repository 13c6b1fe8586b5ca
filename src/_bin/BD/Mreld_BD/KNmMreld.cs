/*
 * Wraps a WCF service contract in a COM-visible class and forwards each call to it, turning
 * exceptions into COMException for the COM caller. Set_Appserver must run first: it saves the two
 * connection values and builds the channel that every other method uses. ProgramLogin saves its
 * input, so InicializaServer can later rebuild the channel and repeat the same login. Several
 * methods catch CommunicationException, and some also TimeoutException, then reconnect through
 * InicializaServer and try the call once more. Dispose releases the channel according to its
 * state.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KNmMreldBD.ServiceReference;
using System.ServiceModel;

namespace KNmMreldBD
{
    /// <summary>
    /// COM clients pass arrays as plain object; each method casts them to object[] before the WCF
    /// call, because the service contract takes typed arrays.
    /// </summary>
    [ComVisible(true)]
    [Guid("5580A0AF-02A1-4A43-9E8C-507B2A85CB6C")]
    public interface IKNmMreld
    {
        void Set_Appserver(String valueA, String valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }

    /// <summary>
    /// AutoDual publishes a class interface with these members, and the ProgId lets late-bound
    /// clients create the class by name. The channel and the saved login state belong to each
    /// instance.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("86C63FD2-589F-4CDE-9A99-0DE54831BBB0")]
    [ProgId("KNmMreldBD.KNmMreld")]
    public class KNmMreld : Midas.IAppServer, IDisposable, IKNmMreld
    {
        /// <summary>
        /// Stays null until Set_Appserver runs, and InicializaServer replaces it. Any call made
        /// before that fails with a NullReferenceException, which the general catch wraps in a
        /// COMException.
        /// </summary>
        private KNmMreldBD.ServiceReference.IKNmMreldWCF com;
        /// <summary>
        /// Timeout and communication failures append this fixed text after the exception type name,
        /// in place of the exception's own message.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// ProgramLogin captures g_data_in and InicializaServer replays it; the replayed login
        /// writes its results into g_data_out.
        /// </summary>
        object g_data_in, g_data_out;
        /// <summary>
        /// Set_Appserver saves these so InicializaServer can build a new channel with the same
        /// values.
        /// </summary>
        String g_Txterror, g_valueA, g_valueB;

        #region Constructor
        public KNmMreld()
        {
        }
        #endregion

        #region Inicializa Channel WCF
        /// <summary>
        /// Rebuilds the channel from the last saved values, then repeats the last login. A login
        /// result of 1 throws with the server's error text. Any other value continues, including
        /// the 0 that ProgramLogin returns when it cannot reach the service, so the caller's retry
        /// then runs on the new channel.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        #endregion

        #region Implementacion de la interface IKNmMreld
        /// <summary>
        /// Saving the values before building the channel means a later reconnect can reuse them
        /// even when this call is the only configuration step.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
             g_valueA = valueA;
             g_valueB = valueB;
             KactusDiscovery.ServiceWrapper<KNmMreldBD.ServiceReference.IKNmMreldWCF> wrapper = new KactusDiscovery.ServiceWrapper<KNmMreldBD.ServiceReference.IKNmMreldWCF>(valueA, valueB);
             com = wrapper.Channel;
        }
        #endregion

        #region AppServer

        /// <summary>
        /// FaultException derives from CommunicationException, so its catch must come first. If the
        /// order changed, errors reported by the service would trigger a reconnect and a second
        /// attempt. The retries in the later catches run outside any try, so a second failure
        /// reaches the caller as the raw WCF exception.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object results;
            try
            {
                results = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a null variant
                // rather than an empty one.
                if (results == null)
                    return DBNull.Value;
                else
                    return results;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);

            }
            catch (CommunicationException e)
            {
                // Both communication and timeout failures reconnect here, because this operation
                // retries in both cases.
                InicializaServer();
                object resultsok;
                resultsok = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultsok == null)
                    return DBNull.Value;
                else
                    return resultsok;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object resultsok;
                resultsok = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultsok == null)
                    return DBNull.Value;
                else
                    return resultsok;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
       }

        /// <summary>
        /// Normalizes the inputs before the call. A null CommandText becomes "". For Params, DBNull
        /// becomes "" and then { "" }, an array passes through unchanged, and a scalar such as 5
        /// becomes { 5 }.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            Object[] tmp;
            if ((Params is Object[]) && !(Params is DBNull))
                tmp = (Object[])Params;
            else
            { 
                tmp = new Object[1];
                tmp[0] = Params;
            }
            try
            {
    		    Object result = com.AS_GetRecords(ProviderName,Count,out RecsOut,Options,CommandText,ref tmp, ref OwnerData);     
                // The caller's ref Params is reset to "", so any parameters the service sends back
                // in tmp are not returned to COM.
                Params = "";
			    return result;
            }
            catch (FaultException fault)
			{
				throw new COMException(fault.Message);
			}


            catch (CommunicationException e)
            {
                // The retry reuses the already normalized tmp and CommandText, so the second
                // attempt sends the same request.
                InicializaServer();
                Object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmp, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                Object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmp, ref OwnerData);
                Params = "";
                return result;
            }
			catch (Exception e)
			{
				throw new COMException(e.GetType().FullName+e.Message);
			}
        }

        /// <summary>
        /// The cast happens before the try. A Data value that is neither DBNull nor an array
        /// therefore raises InvalidCastException directly, not a COMException. DBNull becomes { ""
        /// }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] tmp;
            if (!(Data is DBNull))
                tmp = (Object[])Data;
            else
            {
                tmp = new Object[1];
                tmp[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, tmp);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                // Only communication failures reconnect and retry here; a timeout is reported with
                // the fixed Message text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, tmp);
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
        /// Same handling as AS_DataRequest: one reconnect and retry for communication failures, and
        /// the fixed text on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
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
        /// <summary>
        /// OwnerData goes to the service by ref, so the value the service returns replaces the
        /// caller's value.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
               return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fault)
            {
              throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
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
        /// Row is forwarded as given, and OwnerData travels by ref, as in AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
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
        /// This operation has no reconnect path. A communication failure is rethrown with its own
        /// message only, without the type name. On success, Params and OwnerData carry back
        /// whatever the service returned.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                 com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
              throw new COMException(fault.Message);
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

        /// <summary>
        /// The input is stored before the call so that InicializaServer can replay it even if this
        /// attempt fails. Communication and timeout failures do not throw: they return 0, set
        /// p_data_out to a boxed 0 and set the error text to the exception message. The cast runs
        /// inside the try, so a non-array input becomes a COMException that carries only the
        /// message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] par1 = (object[])p_data_in;
                object[] par2;
                // InicializaServer treats a result of 1 as a failed login and throws with
                // p_txtError.
                int results = com.ProgramLogin(par1,out par2, out p_txtError);
                p_data_out = par2;
                return results;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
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
        /// DBNull becomes { "" }, and any other value is cast to object[] outside the try. Every
        /// failure, including communication failures, is rethrown without a reconnect.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] par1;
            if (pDataIN is DBNull) 
            {
                par1 = new object[1];
                par1[0] = "";
            }
            else
                par1 = (object[])pDataIN;

            try
            {
                object[] par2;
                int results = com.Generic(par1, out par2);
                pDataOUT = par2;
                return results;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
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
        /// Returns the service's DateTime. The error texts here separate the type name from the
        /// text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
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
        /// One-way update on the service with no result. Failures are reported in the same way as
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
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
        /// The array cast runs inside the try, so a bad pArrPrograma becomes a COMException. The
        /// service's output array is passed straight back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] par1= (object[])pArrPrograma;
                object[] par2;
                com.BuscarPathProgramaArreglo(par1, pStParams, pStTipUsua, pStCodUsua, out par2);
                pDataOUT = par2;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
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
        /// Returns the service's integer result unchanged and does not reconnect on failure.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] par1 = (object[])pDataIN;
                return com.GenerarRMT(par1);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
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
        /// Sends the array to the service without any local checks; the service's outcome is
        /// visible only through exceptions.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] par1 = (object[])pDataIN;
                com.AsignaEmpresa(par1);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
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
        /// Retries once after a reconnect on both communication and timeout failures. It casts
        /// pDataIN again inside each catch, because par1 is scoped to the try block. pStError is
        /// taken from whichever attempt finished last.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            object[] par2;
            int results;
            try
            {
                object[] par1 = (object[])pDataIN;
                results = com.EjecutarSQL(par1, out par2, out pStError);
                pDataOUT = par2;

                return results;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object[] par1resultstmp = (object[])pDataIN;
                object[] paresultstmp;
                int resultstmp;
                resultstmp = com.EjecutarSQL(par1resultstmp, out paresultstmp, out pStError);
                pDataOUT = paresultstmp;
                return resultstmp;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object[] par1resultstmp = (object[])pDataIN;
                object[] paresultstmp;
                int resultstmp;
                resultstmp = com.EjecutarSQL(par1resultstmp, out paresultstmp, out pStError);
                pDataOUT = paresultstmp;
                return resultstmp;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A channel in the Faulted state cannot be closed cleanly, because Close would throw, so
        /// it is aborted instead; any other state gets an orderly Close. If Set_Appserver never
        /// ran, com is null and there is nothing to release.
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
