/*
 * Exposes a WCF client to COM callers: KNmHctor implements the Midas IAppServer operations and the
 * IKNmHctor methods by forwarding each call over an IAppServerContract channel and turning WCF
 * errors into COMException. Set_Appserver opens the channel and stores host and port, and
 * ProgramLogin stores its input, so a caller needs them in that order before the other calls. Some
 * methods reconnect once through InicializaServer on a broken channel or timeout, which reopens
 * the channel and replays the stored login, then repeat the call. DBNull and plain object
 * arguments are reshaped into object[] where the contract needs arrays.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using ValreviaDiscovery;
using RemoteDataBridge;

namespace RemoteDataBridge
{
    /// <summary>
    /// COM class registered under the shown GUID and ProgId with an AutoDual class interface, so
    /// clients can bind early or late. Every instance owns one channel in com, which it replaces on
    /// each Set_Appserver and closes or aborts in Dispose.
    /// </summary>
    [Guid("4073DE5C-CA6F-4C16-8B64-8FAE3E02230C")]            
    [ProgId("KNmHctorBD.KNmHctor")]
    [ClassInterface(ClassInterfaceType.AutoDual),
    ComVisible(true)]
    public class KNmHctor : IKNmHctor, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Client channel to the server; it stays null until Set_Appserver runs, so a call made
        /// earlier fails with a NullReferenceException that the general catch clauses wrap in a
        /// COMException.
        /// </summary>
        IAppServerContract com;
        /// <summary>
        /// Fixed text appended, after the exception type name, to the COMException raised on
        /// timeouts and, in some methods, on communication errors, in place of the exception's own
        /// message.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// g_data_in holds the last ProgramLogin input so InicializaServer can replay it;
        /// g_data_out only receives that replay's output.
        /// </summary>
        object g_data_in, g_data_out;
        /// <summary>
        /// Connection details kept by Set_Appserver, plus the error text from the last replayed
        /// login.
        /// </summary>
        string g_Txterror,g_host, g_port;

        /// <summary>
        /// Leaves com null; the channel is created only by Set_Appserver.
        /// </summary>
        public KNmHctor() { }
        
 
        /// <summary>
        /// Reconnect step used by the retrying catch blocks: it rebuilds the channel from the
        /// stored host and port, then logs in again with the stored input. Because ProgramLogin
        /// returns 1 instead of throwing on communication errors and timeouts, a failed reconnect
        /// also ends here as a COMException carrying that error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        #region IAppServer Members

        /// <summary>
        /// Forwards the update to the server; on a communication error or timeout it reconnects and
        /// tries exactly once more. An exception thrown by the retry inside a catch block is not
        /// handled by the sibling clauses, so it reaches the COM caller unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            object retVal;
            try
            {
                retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value so the COM caller sees a null VARIANT rather
                // than an empty one.
                if (retVal == null) { return DBNull.Value; } else { return retVal; }
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retVal == null) { return DBNull.Value; } else { return retVal; }
            }
            catch (TimeoutException)
            {
                InicializaServer();
                retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retVal == null) { return DBNull.Value; } else { return retVal; }
            }
            catch (Exception e)
            {
                // Type name and message are joined with no separator, for example
                // "System.InvalidCastException" followed directly by the message text.
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Reshapes Params into the object[] the contract requires, calls the server, and retries
        /// once after a reconnect on communication errors and timeouts.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            // DBNull becomes an empty string, which the next step wraps as a one-element array, so
            // a null VARIANT reaches the server as [""].
            if (Params is DBNull) { Params = ""; }

            object[] par1;
            // An array is passed as is; any other value, such as the string 5, is wrapped as [5].
            if (Params is object[] && !(Params is DBNull)) { par1 = (object[])Params; }
            else
            {
                par1 = new object[1];
                par1[0] = Params;
            }

            try
            {
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref par1, ref OwnerData);
                // The caller's Params is set to an empty string after the call; the values the
                // server wrote back into par1 are not passed on.
                Params = "";
                return retVal;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref par1, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref par1, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The cast and DBNull handling run before the try block, so a Data value that is neither
        /// DBNull nor object[] throws an InvalidCastException straight to the caller. Only
        /// communication errors trigger a reconnect; timeouts are reported with the fixed
        /// inactivity text.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Data1;

            if (!(Data is DBNull)) { Data1 = (object[])Data; }
            else
            {
                Data1 = new object[1];
                Data1[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Data1);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Data1);
            }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + Message); }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnect on communication errors only; timeouts are reported with
        /// the fixed inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e) { throw new COMException(e.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Same error policy as AS_GetProviderNames: one reconnect on communication errors, the
        /// fixed text on timeouts.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (System.ServiceModel.FaultException e) { throw new COMException(e.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Same error policy as AS_GetParams; Row and OwnerData are passed through unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (System.ServiceModel.FaultException e) { throw new COMException(e.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Never reconnects: a communication error is reported with its own message, a timeout with
        /// the fixed inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (System.ServiceModel.FaultException e) { throw new COMException(e.Message); }
            catch (System.ServiceModel.CommunicationException E)
            {
                throw new COMException(E.Message);
            }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        private void OnChannelFaulted(object sender, EventArgs e) { }

        /// <summary>
        /// Must run before any other call; it is also the first step of every reconnect, and the
        /// stored host and port are what InicializaServer reuses.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host; g_port = port;

            // The previous channel is aborted, not closed, because on a reconnect it is broken and
            // Close would throw.
            if (com != null) { ((IClientChannel)com).Abort(); }
            com = new ServiceWrapper<IAppServerContract>(host, port).Channel;
        }

        /// <summary>
        /// WCF Close throws on a faulted channel, so a faulted channel is aborted and any other one
        /// is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted) { ((IClientChannel)com).Abort(); }
                else { ((IClientChannel)com).Close(); }
            }
        }
        #endregion
        


        #region IKNmHctorBDMethods Miembros

        /// <summary>
        /// Returns the server's result code. Per InicializaServer, 1 means login failure. On
        /// communication errors or timeouts it returns 1 with p_data_out set to 0 and the error
        /// text in p_txtError, instead of throwing.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            // The input is stored before the call, so a later reconnect replays it even if this
            // login itself failed. A value that is not an object[] fails the cast and reaches the
            // caller as a COMException with the cast message.
            try
            {
                ///Versiones 2008 y 2010 de Delphi, son mas estrictas los que el tratamiento de los datos retornados
                ///Donde se necesita indicarle que si efectivamente es un  arreglo de objetos object[]
                g_data_in = p_data_in;
                object[] p_data_out_;
                int retVal = com.ProgramLogin((object[])p_data_in, out p_data_out_, out p_txtError);
                p_data_out = p_data_out_;
                return retVal;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException E)
            {
                // The error becomes a return value instead of an exception so InicializaServer can
                // turn it into its own COMException; p_data_out receives a boxed 0.
                p_data_out = 0; p_txtError = E.Message; return 1;
            }
            catch (TimeoutException E)
            {
                p_data_out = 0;
                p_txtError = E.Message; return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as [""]; any other value must be an object[], and a cast failure happens
        /// outside the try block. No reconnect is attempted: communication errors and timeouts both
        /// carry the fixed inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN1;
            if (pDataIN is DBNull)
            {
                pDataIN1 = new object[1];
                pDataIN1[0] = "";
            }
            else { pDataIN1 = (object[])pDataIN; }

            try
            {
                object[] pDataOUT_;
                int retVal = com.Generic(pDataIN1, out pDataOUT_);
                pDataOUT = pDataOUT_;
                return retVal;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException E)
            { throw new COMException(E.GetType().FullName + Message); }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Returns the server's date and time; every error is wrapped, with two spaces between type
        /// name and message, and nothing is retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try { return com.BuscarFechaServidor(); }
            catch (System.ServiceModel.FaultException e)
            { throw new COMException(e.Message); }
            catch (System.ServiceModel.CommunicationException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// Sends a single code to the server with the same no-retry error wrapping as
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try { com.ActualizarSalidas(pStCodProg); }
            catch (System.ServiceModel.FaultException e) { throw new COMException(e.Message); }
            catch (System.ServiceModel.CommunicationException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// pArrPrograma must be an object[]; the typed array from the server is handed back as a
        /// plain object so COM receives a VARIANT array.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT_;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_);
                pDataOUT = pDataOUT_;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// Casts the input to object[] inside the try block, so a wrong type ends as a COMException
        /// with the two-space format.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// Same cast and error wrapping as GenerarRMT, with no result returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (TimeoutException E)
            { throw new COMException(E.GetType().FullName + "  " + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// Runs the request and returns the server's code, output array and error text; on a
        /// communication error or timeout it reconnects once and repeats the same cast and call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUT_;
                int retVal = com.EjecutarSQL((object[])pDataIN, out pDataOUT_, out pStError);
                pDataOUT = pDataOUT_;
                return retVal;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] pDataOUT_; 
                int retVal = com.EjecutarSQL((object[])pDataIN, out pDataOUT_, out pStError);
                pDataOUT = pDataOUT_;
                return retVal;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pDataOUT_; 
                int retVal = com.EjecutarSQL((object[])pDataIN, out pDataOUT_, out pStError);
                pDataOUT = pDataOUT_;
                return retVal;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion
    }
        
    /// <summary>
    /// COM-visible interface with the default dual binding, holding the operations outside
    /// IAppServer that KNmHctor exposes to COM clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("1897797B-F26B-494D-9269-B772A2CAD626")]
    public interface IKNmHctor
    {
        /// <summary>
        /// Clients call this first, then ProgramLogin, since every other method needs the channel
        /// and reconnects replay the stored login.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }


}
