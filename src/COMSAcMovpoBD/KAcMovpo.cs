/*
 * Exposes a WCF service to COM callers: each public method unpacks COM variants into the object
 * arrays the contract expects, forwards the call to the channel in com, and turns failures into
 * COMException. Set_Appserver must run first, because it builds the channel that every other
 * method uses. ProgramLogin stores its input, and Set_Appserver stores the server and service
 * names, so that InicializaServer can later rebuild the channel and log in again. Some methods
 * call InicializaServer after a CommunicationException or TimeoutException and retry once; the
 * others only report the error. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;

using System.ServiceModel;

using Microsoft.Win32;
using Midas;
using System.Runtime.CompilerServices;
using KactusDiscovery;

namespace KAcMovpoBD
{
    /// <summary>
    /// COM interface for the non-Midas operations; its GUID identifies it to COM clients, so
    /// changing the GUID or the method order breaks callers that are already compiled against it.
    /// </summary>
    [ComVisible(true)]
    [Guid("7D690FD1-1733-4AB3-975C-2322928B5F88")]
    public interface IKAcMovpo
    {
        void Set_Appserver(string servidor, string servicio);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual class interface plus a fixed ProgId lets late-bound and early-bound COM clients
    /// create it; it also implements Midas.IAppServer, so it can serve as the remote provider for
    /// Midas datasets.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("69366CA1-F09F-4ABE-B42E-77995A9152AA")]
    [ProgId("KAcMovpoBD.KAcMovpo")]
    public class KAcMovpo : IKAcMovpo, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The WCF channel every call goes through; it is null until Set_Appserver runs, and
        /// InicializaServer replaces it after a connection failure.
        /// </summary>
        private ServiceReference.IKAcMovpoWCF com;
        /// <summary>
        /// The last login input, kept so InicializaServer can replay the same login on a new
        /// channel.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// These receive the output of a replayed login; only g_Txterror is read, as the exception
        /// text when the relogin returns 1.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The server and service names from the last Set_Appserver call, reused when the channel
        /// is rebuilt.
        /// </summary>
        private string g_servidor;
        private string g_servicio;
        /// <summary>
        /// Fixed user-facing text (inactivity time exceeded, log in again); several handlers append
        /// it to the exception type name instead of the original exception message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KAcMovpo()
        {
        }
        /// <summary>
        /// Rebuilds the channel and replays the stored login. The service contract requires a
        /// session, so a new channel starts without the earlier login. A login result of 1 throws.
        /// A result of 0, which ProgramLogin also returns on its own connection failure, lets the
        /// caller's retry go ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        public void Set_Appserver(string servidor, string servicio)
        {

            g_servidor = servidor;
            g_servicio = servicio;
            // A new channel is created on every call, which is what lets InicializaServer swap a
            // broken channel for a working one.
            this.com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKAcMovpoWCF>(servidor, servicio).Channel;

        }
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // The catch order matters: FaultException derives from CommunicationException, so it
            // must be caught first. Otherwise service-side faults would trigger a reconnect and
            // retry instead of being reported.
            try
            {
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a null variant
                // rather than an empty one.
                if (ret == null)
                    return System.DBNull.Value;
                else
                    return ret;

            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry runs inside the catch block and is not wrapped, so a second failure
                // leaves this method as the raw WCF exception rather than a COMException.
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return System.DBNull.Value;
                else
                    return ret;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return System.DBNull.Value;
                else
                    return ret;

            }
            catch (Exception e)
            {
                // Any other error is reported as the exception's full type name followed directly
                // by its message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a non-null command text and an object array, so the COM inputs
            // are normalized first.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull is swapped for "" before the array test, so it ends up as the one-element
            // array [""].
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] Arr;
            // An array is passed through unchanged; any other value is wrapped in a one-element
            // array. For example, Params = 5 gives Arr = [5].
            if (Params is object[] && !(Params is DBNull))
            {
                Arr = (object[])Params;
            }
            else
            {

                Arr = new object[1];
                Arr[0] = Params;
            }
            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Arr, ref OwnerData);
                // The caller's Params is always set to "" after a successful call; whatever the
                // service wrote back into Arr is not returned.
                Params = "";
                return ret;

            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Arr, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Arr, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] Arr;

            // Anything other than DBNull is cast to object[]. The cast runs outside the try, so a
            // non-array value throws InvalidCastException rather than COMException.
            if (!(Data is DBNull))
            {
                Arr = (object[])Data;
            }
            else
            {

                // DBNull becomes the one-element array [""].
                Arr = new object[1];
                Arr[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Arr);

            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a CommunicationException leads to a reconnect and retry here; a timeout is
                // reported with the fixed message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Arr);
            }
            catch (System.TimeoutException te)
            {
                // The exception type name plus the fixed inactivity message is reported, not the
                // timeout's own text.
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The retried call is outside the try, so a second failure propagates unwrapped.
                return com.AS_GetProviderNames();

            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// There is no reconnect or retry here: every failure, including a lost connection, becomes
        /// a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException ec)
            {
                throw new System.Runtime.InteropServices.COMException(ec.Message);
            }
            catch (System.TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        // Método de Inicialización
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {

            try
            {
                // The input is stored before the cast, so InicializaServer replays exactly what
                // the caller last passed, even if this call then fails.
                g_data_in = p_data_in;
                object[] DataIn = (object[])p_data_in;
                object[] DataOut;
                // The service returns the login status. InicializaServer treats 1 as a failure and
                // uses the error text it fills in.
                int lResultado = com.ProgramLogin(DataIn, out DataOut, out p_txtError);
                p_data_out = DataOut;
                return lResultado;

            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException ec)
            {
                // Connection failures and timeouts do not throw here. They return 0, with the
                // boxed integer 0 as output and the exception text as the error, and 0 is not the
                // value InicializaServer treats as failure.
                p_data_out = 0;
                p_txtError = ec.Message;
                return 0;

            }
            catch (System.TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Unlike most other methods, this reports only the message, without the exception
                // type name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }

        }
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] DataIn;
            // DBNull becomes [""]. Any other value is cast to object[] outside the try, so a
            // non-array throws InvalidCastException.
            if (pDataIN is DBNull)
            {
                DataIn = new object[1];
                DataIn[0] = "";
            }
            else
            {
                DataIn = (object[])pDataIN;
            }
            try
            {
                object[] DataOut;
                int lResultado = com.Generic(DataIn, out DataOut);
                pDataOUT = DataOut;
                return lResultado;

            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException ec)
            {
                // This method never reconnects; connection failures and timeouts both report the
                // fixed inactivity message.
                throw new System.Runtime.InteropServices.COMException(ec.GetType().FullName + Message);

            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException ec)
            {
                // From here on the handlers put two spaces between the type name and the message.
                throw new System.Runtime.InteropServices.COMException(ec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException ec)
            {
                throw new System.Runtime.InteropServices.COMException(ec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array input is reported as a COMException
                // through the general handler.
                object[] pArrProgramaT = (object[])pArrPrograma;
                object[] pDataOUTT;
                com.BuscarPathProgramaArreglo(pArrProgramaT, pStParams, pStTipUsua, pStCodUsua, out pDataOUTT);
                pDataOUT = pDataOUTT;
            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException ec)
            {
                throw new System.Runtime.InteropServices.COMException(ec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // The array is passed to the service as is; the return value comes straight from
                // the service.
                object[] DataIn = (object[])pDataIN;
                return com.GenerarRMT(DataIn);
            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException ec)
            {
                throw new System.Runtime.InteropServices.COMException(ec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // There is no reconnect on failure; the error is reported only as a COMException.
                object[] DataIn = (object[])pDataIN;
                com.AsignaEmpresa(DataIn);
            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException ec)
            {
                throw new System.Runtime.InteropServices.COMException(ec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] DataIn = (object[])pDataIN;
                object[] DataOut;
                int lResultado = com.EjecutarSQL(DataIn, out DataOut, out pStError);
                pDataOUT = DataOut;
                return lResultado;
            }
            catch (System.ServiceModel.FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The input is cast again because locals declared in the try block are not in
                // scope here. This retry and the one for timeouts are not wrapped, so a second
                // failure propagates unwrapped.
                InicializaServer();
                object[] DataIn = (object[])pDataIN;
                object[] DataOut;
                int lResultado = com.EjecutarSQL(DataIn, out DataOut, out pStError);
                pDataOUT = DataOut;
                return lResultado;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] DataIn = (object[])pDataIN;
                object[] DataOut;
                int lResultado = com.EjecutarSQL(DataIn, out DataOut, out pStError);
                pDataOUT = DataOut;
                return lResultado;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);

            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted and a healthy one
        /// is closed gracefully. The field is not cleared, so the object cannot be reused after
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
    }
}
