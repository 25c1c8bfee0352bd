/*
 * Exposes a COM-callable object that forwards every call, from both the Midas IAppServer interface
 * and IServerGateway, to a session-based WCF channel typed as IKWfNefirWCF, turning COM values
 * such as DBNull into the object arrays the contract takes. Callers must run Set_Appserver and
 * then ProgramLogin first. The host, port and login payload those calls store are reused by
 * InicializaServer to rebuild the channel and log in again. Methods with a reconnect path catch
 * CommunicationException, reinitialize and repeat the call once. Other failures become
 * COMException text, except in ProgramLogin, which returns 0 on communication or timeout errors.
 * Dispose closes or aborts the current channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KWfNefirBD.ServiceReference;
using Midas;

namespace KWfNefirBD
{
    /// <summary>
    /// AutoDual exposes the class's public members to COM as a dual interface, and the ProgId lets
    /// COM clients create the object by that name.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid ( "01075B69-7D91-4AD9-B23C-5B1751B65C08")]
    [ProgId ( "KWfNefirBD.KWfNefir")]
    public class KWfNefir : IServerGateway, IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel to the service; the contract requires a session, so a login done by
        /// ProgramLogin belongs to this channel and is lost when Set_Appserver replaces it. It
        /// stays null until Set_Appserver runs, and a call made before then fails in the general
        /// catch as a COMException.
        /// </summary>
        private IKWfNefirWCF com = null;

		/// <summary>
		/// Last payload given to ProgramLogin, kept so InicializaServer can log in again with the
		/// same data; g_data_out and g_Txterror only receive that re-login's results.
		/// </summary>
		private Object g_data_in = null;
        private Object g_data_out = null;
        private String g_Txterror = null;
        /// <summary>
        /// Address from the last Set_Appserver call, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        private String g_host = null;
        private String g_port = null;

        /// <summary>
        /// Suffix appended to the exception type name for timeouts and lost connections, telling
        /// the user the inactivity time was exceeded and to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";



        #region IAppServer Members


        /// <summary>
        /// Forwards a Delta of changes; on a lost connection it reconnects, logs in again and sends
        /// the same Delta once more. A null result is returned as DBNull.Value so COM receives a
        /// null variant rather than an empty one.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                Object ReturnApply = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (ReturnApply==null)
                    return DBNull.Value;
                else
                    return ReturnApply;
            }
            catch (FaultException ex)
            {
                // FaultException is caught before CommunicationException, which it derives from,
                // so a fault reported by the service passes its own text to COM without triggering
                // a reconnect.
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();

                // The retry runs inside the catch block, so an exception it raises is not handled
                // by the later catch clauses and leaves the method unwrapped.
                Object ReturnApply = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ReturnApply == null)
                    return DBNull.Value;
                else
                    return ReturnApply;
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta already, so it is not sent again; the
                // session is renewed for the next call.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                // Any other error becomes a COMException whose text is the exception's full type
                // name followed directly by its message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }


        /// <summary>
        /// Normalizes COM inputs before the call: a null CommandText becomes an empty string, a
        /// DBNull Params becomes "", and a Params that is not already an object array is wrapped in
        /// a one-element array, so DBNull gives {""} and 5 gives {5}.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, [MarshalAs(UnmanagedType.BStr)] string CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";
            object[] oPar;
            if (Params is object[])
                oPar = (object[])Params;
            else oPar = new Object[] { Params };

            try
            {
                Object retorno;
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oPar, ref OwnerData);
                // Params is reset to an empty string, so the caller never receives the array the
                // service may have changed through ref.
                Params = "";
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();

                Object retorno;
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oPar, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is also answered by reconnecting and
                // repeating the read once.
                InicializaServer();

                Object retorno;
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oPar, ref OwnerData);
                Params = "";
                return retorno;
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data other than DBNull is cast to an object array before the try, so a different type
        /// raises InvalidCastException without being turned into a COMException; DBNull becomes
        /// {""}.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] Vpars;
            if (!(Data is System.DBNull))
                Vpars = (object[])Data;
            else Vpars = new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, Vpars);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the request once; a timeout is reported without a retry.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Vpars);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Takes no input; a lost connection triggers one reconnect and retry, a timeout does not.
        /// </summary>
        public Object AS_GetProviderNames()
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
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by ref, so a value the service sets is handed back to the COM caller;
        /// a lost connection triggers one reconnect and retry.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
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
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards Row and RequestType with OwnerData by ref, using the same single reconnect and
        /// retry on a lost connection.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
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
                    throw new COMException(ex.GetType().FullName + Message);
                }
                catch (Exception ex)
                {
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }
        }

        /// <summary>
        /// Unlike the other provider calls, a lost connection is not retried here: its message is
        /// passed to COM as is and the channel is not rebuilt.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException ex) //Sistema
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Flex) //Comunicación
            {
                throw new COMException(Flex.Message);
               
            }
            catch (TimeoutException ex) //Tiempo excedido
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex) //Cualquier otro error
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        #endregion


        public void Set_Appserver(string host, string port)
        {
            // Stored so InicializaServer can rebuild a channel to the same address.
            g_host = host;
            g_port = port;
            // Each call aborts the previous channel and replaces it, and the new channel has no
            // login until ProgramLogin runs.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Dispose and the next Set_Appserver cast com to IClientChannel, so the channel built
            // here must implement it.
            com = new KactusDiscovery.ServiceWrapper<IKWfNefirWCF>(host, port).Channel;
        }

        /// <summary>
        /// Used by the reconnect paths before they repeat a call: rebuilds the channel from the
        /// stored address and replays the payload saved by the last ProgramLogin.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A login result of 1 is treated as failure here, so the caller sees the service's
            // error text instead of a retried result. A CommunicationException or TimeoutException
            // during this login returns 0 from ProgramLogin with its message, which fails too.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || !String.IsNullOrEmpty(g_Txterror))
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the payload first, even if the cast then fails, so InicializaServer replays the
        /// most recent login attempt. The service's result code is returned unchanged.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {

            try
            {
                g_data_in = p_data_in;

                // A payload that is not an object array raises InvalidCastException, which the
                // general catch turns into a COMException.
                Object[] p_data_in2 = (Object[])p_data_in;
                Object[] p_data_aux;

                Int32 i = com.ProgramLogin(p_data_in2, out p_data_aux, out p_txtError);               
                p_data_out = p_data_aux;
                return i;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Rex)
            {
                // Communication and timeout failures are reported through the return value instead
                // of an exception: 0, a boxed 0 in p_data_out and the exception message in
                // p_txtError.
                p_data_out = 0;
                p_txtError = Rex.Message;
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
        /// DBNull input becomes {""}; any other value must be an object array, and that cast runs
        /// before the try, so a wrong type is not converted to a COMException. There is no
        /// reconnect: a lost connection and a timeout both report the session message.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] vRetornaDatos;
            if (pDataIN is DBNull)
                vRetornaDatos = new object[] { "" };
            else
                vRetornaDatos = (object[])pDataIN;

            try
            {
                Object[] p_data_aux;
                Int32 i = com.Generic(vRetornaDatos, out p_data_aux);
                pDataOUT = p_data_aux;
                return i;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Flex)
            {
                throw new COMException( Flex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException( ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date. Errors here, and in the calls after it, put two spaces
        /// between the exception type name and the text.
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
            catch (CommunicationException Flex)
            {
                throw new COMException(Flex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
            catch (CommunicationException Flex)
            {
                throw new COMException(Flex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The program array must be an object array; the cast is inside the try, so a wrong type
        /// surfaces as a COMException. pDataOUT receives the service's output array.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] p_data_in2 = (Object[])pArrPrograma;
                Object[] p_data_aux;

                com.BuscarPathProgramaArreglo(p_data_in2, pStParams, pStTipUsua, pStCodUsua, out p_data_aux);

                pDataOUT = p_data_aux;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Flex)
            {
                throw new COMException(Flex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's int result unchanged; a lost connection is reported, not retried.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] p_data_in2 = (Object[])pDataIN;

                return com.GenerarRMT(p_data_in2);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Flex)
            {
                throw new COMException(Flex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the array to the service and returns nothing; like GenerarRMT, a lost connection
        /// is reported, not retried.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] p_data_in2 = (Object[])pDataIN;

                 com.AsignaEmpresa(p_data_in2);
                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Flex)
            {
                throw new COMException(Flex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the request and returns the service's code, output array and error text. On a lost
        /// connection it reconnects, logs in again and sends the same request once more, casting
        /// pDataIN again because the first cast's variable is scoped to the try.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] p_data_in2 = (Object[])pDataIN;

                Object[] p_data_aux;
                Int32 i = com.EjecutarSQL(p_data_in2, out p_data_aux, out pStError);
                pDataOUT = p_data_aux;

                return i;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] p_data_in2 = (Object[])pDataIN;

                Object[] p_data_aux;
                Int32 i = com.EjecutarSQL(p_data_in2, out p_data_aux, out pStError);
                pDataOUT = p_data_aux;

                return i;

            }
            catch (TimeoutException ex) //Tiempo excedido
            {
                // The server may have run the SQL already, so it is not sent again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IDisposable Members


        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws; otherwise
        /// Close shuts the session down gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }

        }

        #endregion
    }
}
