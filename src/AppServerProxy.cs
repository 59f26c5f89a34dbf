/*
 * Exposes a WCF session channel to COM clients as a Midas IAppServer plus extra operations,
 * passing each call on to the operation of the same name in IAppServerContract. Set_Appserver must
 * come first to build the channel, then ProgramLogin. Both store their inputs in fields, so
 * InicializaServer can rebuild the channel and log in again after a lost session. All AS_ methods
 * except AS_Execute retry once after a CommunicationException; the other methods do not resend.
 * Exceptions caught in each method are rethrown as COMException, built from the type name plus
 * either the original message or the inactivity text in Message.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    /// <summary>
    /// AutoDual generates a class interface from the public members, so COM clients can bind to
    /// them early or late. The Guid and ProgId are the registration identity that registered
    /// clients look the class up by.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("CD84F52B-CEF0-4AB9-B887-6C2BCD440F9D"), ProgId("KBpGaaboBD.KBpGaabo")]
    public class AppServerProxy : AppServerBridge.IAppServerProxy, Midas.IAppServer, IDisposable
    {
        // A private object reference for the actual remote data module on the app server
        AppServerBridge.ServiceReference.IAppServerContract com;
        /// <summary>
        /// Inactivity text sent to the client in place of the real message after timeouts, and
        /// after communication failures in the non-Midas methods other than ProgramLogin. Generic
        /// and the AS_ methods append it straight after the exception type name with no separator;
        /// BuscarFechaServidor and the methods after it put two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login input from the last ProgramLogin call, which InicializaServer sends again
        /// unchanged.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Only InicializaServer fills these two, through ProgramLogin's out arguments, and of them
        /// only the error text is read back.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// The two values last given to Set_Appserver, kept so that InicializaServer can rebuild
        /// the channel from the same values.
        /// </summary>
        string g_valueA;
        string g_valueB;

        ///////////////////////////////////////////////////////
        // Midas.IAppServer methods

        //Applies client-side updates to the appserver.
        public object AS_ApplyUpdates(string ProviderName, object Delta, [MarshalAs(UnmanagedType.I4)] int MaxErrors,
                                                   out int ErrorCount, ref object OwnerData)
        {
            object reply;
            // Catch order matters: FaultException derives from CommunicationException, so it has
            // to come first for server faults to be reported as they are rather than retried.
            try
            {
                // A null reply is turned into DBNull so the COM client receives a Null variant
                // instead of an empty one.
                reply = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (reply == null)
                    return System.DBNull.Value;
                else
                    return reply;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // The lost session is rebuilt and the delta sent once more. If this second call
                // fails, its exception leaves the method unwrapped, since sibling catch clauses do
                // not cover code inside a catch block.
                InicializaServer();
                reply = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (reply == null)
                    return System.DBNull.Value;
                else
                    return reply;
            }
            catch (System.TimeoutException te)
            {
                // The server may already have applied the delta, so it is not sent again.
                InicializaServer();
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other exception is reported as its type name followed directly by its
                // message; this includes a NullReferenceException when no channel has been set
                // yet.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        //Executes a query on the appservers database.
        public object AS_GetRecords(string ProviderName, [MarshalAs(UnmanagedType.I4)] int Count,
                                                 [MarshalAs(UnmanagedType.I4)] out int RecsOut, [MarshalAs(UnmanagedType.I4)] int Options,
                                                 string CommandText, ref object Params, ref object OwnerData)
        {

            // The command text is sent as an empty string rather than null.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull parameter becomes an empty string here and is then wrapped below, so the
            // server receives a one-element array holding an empty string.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] arParams;
            // The contract takes object[]. An array passes through as it is; any other value is
            // wrapped. For example, Params = 5 becomes a one-element array holding 5, and after
            // the call Params is handed back as that array, not as 5.
            if (Params is object[])
            {
                arParams = (object[])Params;
            }
            else
            {
                arParams = new object[1];
                arParams[0] = Params;
            }

            object reply;

            try
            {
                reply = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arParams, ref OwnerData);
                // The parameters come back with the values that the server wrote into arParams.
                Params = arParams;
                return reply;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {

                // Lost session: rebuild and resend the same arParams once; a failure of the retry
                // is not wrapped into a COMException.
                InicializaServer();
                reply = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arParams, ref OwnerData);
                Params = arParams;
                return reply;
            }
            catch (System.TimeoutException te)
            {

                // Unlike AS_ApplyUpdates and the other AS_ methods, a timeout here is also
                // answered with a rebuild and a retry of the query.
                InicializaServer();
                reply = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arParams, ref OwnerData);
                Params = arParams;
                return reply;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        //Performs an action not directly associated with the data in the dataset.
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] arData;

            // This test and cast run outside the try block, so a Data value that is neither DBNull
            // nor an object[] throws InvalidCastException straight to the caller. A DBNull becomes
            // a one-element array holding an empty string.
            if (!(Data is System.DBNull))
                arData = (object[])Data;
            else
            {
                arData = new object[1];
                arData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // Lost session: rebuild and send the request once more; a second failure escapes
                // unwrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arData);
            }
            catch (System.TimeoutException te)
            {
                // Timeouts are not retried here, unlike in AS_GetRecords. The client only gets the
                // inactivity message.
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        //Returns the names of the providers available from the appserver.
        public object AS_GetProviderNames()
        {
            // Same pattern as AS_DataRequest: one retry after a CommunicationException, none after
            // a timeout, and no rebuild on timeout.
            try
            {

                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        //Returns the parameters of a stored procedure on the app server.
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        //Returns a row in the current attributes of the dataset.
        public object AS_RowRequest(string ProviderName, object Row,
                                                  [MarshalAs(UnmanagedType.I4)] int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        //Used to execute NON-SQL statements.
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // Communication failures are not retried here: the channel is left as it is and
                // the client gets the raw message.
                throw new COMException(ce.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        //Fin Midas.IAppServer methods

        public AppServerProxy()
        {
        }

        // nueva función para inicialización interna del server
        //   Esta funcion se llama desde el catch que captura el error
        //    Communication que suele aparecer cuando la comunicación se ha cortado
        //     por inactividad. Si nosotros lo capturamos en cada método , únicamente
        //     hay que llamar a ésta función en el catch para levantar de nuevo el servicio
        //     y volver a lanzar el método.

        private void InicializaServer()
        {
            // Rebuilds the channel from the stored values, then replays the stored login through
            // the public ProgramLogin. That method stores g_data_in again and turns communication
            // errors and timeouts into a return of 0.
            Set_Appserver(g_valueA, g_valueB);
            int liRes = this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // Only a result of 1 counts as a failed login, and it surfaces as a COMException
            // carrying the server's error text in place of the original error. Any other result,
            // including the 0 from a relogin that lost its own connection, lets the caller go on
            // to its retry.
            if (liRes == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Stores the two values for reconnects and replaces the channel. The old channel is
        /// aborted, since a lost session can't be closed.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built, so a later InicializaServer reuses them even if
            // building this channel throws.
            g_valueA = valueA;
            g_valueB = valueB;
            // The cast assumes the contract proxy from the wrapper is a WCF client channel.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            // Only the wrapper's Channel is kept; the wrapper itself is not referenced afterwards.
            KactusDiscovery.ServiceWrapper<AppServerBridge.ServiceReference.IAppServerContract> wrapper = new KactusDiscovery.ServiceWrapper<AppServerBridge.ServiceReference.IAppServerContract>(valueA, valueB);
            com = wrapper.Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes or aborts the channel if one was ever created; com is not cleared.
        /// </summary>
        public void Dispose() 
        {
            if (com != null)
            {
                // A faulted WCF channel throws on Close, so it is aborted instead; other states
                // get a graceful Close.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even a failed login leaves this input
                // for InicializaServer to replay.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last catch turns into a
                // COMException with the message alone.
                object[] arDataIN = (object[])p_data_in;
                object[] arDataOUT;
                int liRes = com.ProgramLogin(arDataIN, out arDataOUT, out p_txtError);
                p_data_out = arDataOUT;
                return liRes;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // Communication errors and timeouts are not thrown. The method returns 0,
                // p_data_out holds a boxed 0 rather than an array, and the error text carries the
                // message.
                p_data_out = 0;
                p_txtError = ce.Message;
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
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataINCast;
            // As in AS_DataRequest, DBNull becomes a one-element array holding an empty string,
            // and this cast runs outside the try.
            if (pDataIN is System.DBNull)
            {
                pDataINCast = new object[1] { "" };
            }
            else
                pDataINCast = (object[])pDataIN;
            try
            {
                object[] myObj;
                int liRes = com.Generic(pDataINCast, out myObj);
                pDataOUT = myObj;
                return liRes;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // No retry or rebuild here; the client only gets the exception type name with the
                // inactivity text.
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the DateTime the contract reports from the server; failures are reported with
        /// two spaces between type name and message.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return (com.BuscarFechaServidor());
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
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
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
             string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // Unlike Generic, the cast is inside the try, so a non-array argument reaches the
                // client as a COMException naming InvalidCastException.
                object[] arPrograma = (object[])pArrPrograma;
                object[] arDataOUT;
                com.BuscarPathProgramaArreglo(arPrograma, pStParams, pStTipUsua, pStCodUsua, out arDataOUT);
                pDataOUT = arDataOUT;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Returns the contract's integer result unchanged; errors are wrapped as in
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arDataIN = (object[])pDataIN;
                return com.GenerarRMT(arDataIN);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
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
                object[] arDataIN = (object[])pDataIN;
                com.AsignaEmpresa(arDataIN);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] arDataIN;
            object[] arDataOUT;
            int liRes;
            try
            {
                // A value that is not an array fails the cast with InvalidCastException.
                arDataIN = (object[])pDataIN;
                liRes = com.EjecutarSQL(arDataIN, out arDataOUT, out pStError);
                pDataOUT = arDataOUT;
                return liRes;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // The session is rebuilt, but the SQL is not sent again: the server may already
                // have run it when the reply was lost.
                InicializaServer();
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                // If the relogin itself returns 1, its COMException with the server's text is
                // thrown instead of the inactivity message below.
                InicializaServer();
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
    }
}
