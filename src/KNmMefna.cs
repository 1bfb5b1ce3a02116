/*
 * Exposes a WCF session service to COM clients. Each public method turns COM values such as DBNull
 * or a plain object into the object[] shapes the service contract expects, forwards the call over
 * the channel held in com, and turns every exception it catches into a COMException. Set_Appserver
 * must run first to build the channel, and then ProgramLogin, whose input is kept so that
 * InicializaServer can rebuild the channel and log in again. Only the AS_ data methods other than
 * AS_Execute, and EjecutarSQL, reconnect after a communication failure, and each resends just
 * once. Timeouts are resent by AS_GetRecords in every case, and by AS_ApplyUpdates and EjecutarSQL
 * only when the timeout fires early.
 */
using System;
using KNmMefnaBD.ServiceReference;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Diagnostics;
using KactusDiscovery;

namespace KNmMefnaBD
{
    /// <summary>
    /// The fixed GUID and ProgID register the class for COM. AutoDual also exposes every public
    /// member, the AS_ methods included, through a generated class interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("65007D1F-1D97-44B6-B2EC-EA4CD55C85C2")]
    [ProgId("KNmMefnaBD.KNmMefna")]

    public class KNmMefna : IAppServerBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The session channel that every call goes through. It is null until Set_Appserver runs,
        /// and each later Set_Appserver call replaces it, including the calls made by
        /// InicializaServer.
        /// </summary>
        KNmMefnaBD.ServiceReference.IKNmMefnaWCF com;
        /// <summary>
        /// Appended after the exception type name when a timeout, or a communication failure in the
        /// custom methods, is reported, in place of the exception's own text. It asks the user to
        /// log in again.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Holds the last login input. ProgramLogin stores it and InicializaServer replays it on a
        /// new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These receive the outputs of a replayed login. g_Txterror becomes the COMException
        /// message when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// The last values passed to Set_Appserver, which InicializaServer reuses to build the
        /// replacement channel.
        /// </summary>
        string g_serverAddress;
        string g_serviceName;
        #region GeneradoMIDAS

        /// <summary>
        /// Leaves com null. A call made before Set_Appserver gets a NullReferenceException; in most
        /// methods the generic catch wraps it in a COMException that names that type.
        /// </summary>
        public KNmMefna()
        {

        }

        /// <summary>
        /// Rebuilds the channel from the saved connection values and replays the last login. It
        /// needs a prior Set_Appserver and ProgramLogin; without them g_serverAddress,
        /// g_serviceName and g_data_in are null. A login result of 1 is raised as a COMException
        /// carrying the server's error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_serverAddress, g_serviceName);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// On a communication failure this reconnects and retries once. A second failure inside the
        /// catch is not caught again and reaches COM as it is. A call that outlasts the channel's
        /// timeout is not sent again, as the server may have applied the delta already.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,
               ref object OwnerData)
        {
            object pOBJ;
            // Started before the first attempt, so the timeout handler can tell a timeout that
            // fired at once from one that ran for the full operation timeout.
            Stopwatch reloj = Stopwatch.StartNew();
            try
            {
                pOBJ = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes as a null
                // variant rather than an empty one.
                if (pOBJ == null) { return DBNull.Value; } else { return pOBJ; }
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch has to stay
                // above the next one. If it did not, a fault raised by the server would trigger a
                // reconnect and a resend.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // InicializaServer replaces com, so the resend below goes over the new channel
                // with the same Delta and OwnerData.
                InicializaServer();
                pOBJ = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (pOBJ == null) { return DBNull.Value; } else { return pOBJ; }
            }
            catch (TimeoutException tex)
            {
                // Mono reports a connection that the server closed as a timeout at once; only that
                // one is retried like a communication failure.
                if (reloj.Elapsed >= ((IClientChannel)com).OperationTimeout) throw new COMException(tex.GetType().FullName + Message);
                // Example: with an OperationTimeout of 60 s, a timeout raised after 0.3 s reaches
                // this line and is resent. One raised after 60 s has already been reported by the
                // check above.
                InicializaServer();
                pOBJ = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (pOBJ == null) { return DBNull.Value; } else { return pOBJ; }
            }
            catch (Exception ex)
            {
                // The type name and the message are joined with no separator between them.
                throw new COMException(ex.GetType().FullName + ex.Message); //que el tipo de exepcion muestre en el cuadro de dialogo de error.
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,
               ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // DBNull params become an empty string, which the next step then wraps in a
            // one-element array.
            if (Params is DBNull) Params = "";
            object[] params_local;
            // An object[] is passed on as that same array, and any other value is wrapped. For
            // example, 5 becomes {5}, null becomes {null} and DBNull becomes {""}.
            if (Params is object[] && (Params is DBNull) == false) params_local = (object[])Params;
            else
            {
                params_local = new object[1];
                params_local[0] = Params;
            }
            object pOBJ;
            try
            {
                // The contract takes Params as ref object[], so whatever the service writes back
                // stays in params_local.
                pOBJ = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref params_local, ref OwnerData);
                // The caller's Params is set to an empty string instead of receiving params_local.
                Params = "";
                return pOBJ;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Resent with the same params_local after InicializaServer has replaced the
                // channel. A failure at this point is not wrapped.
                pOBJ = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref params_local, ref OwnerData);
                Params = "";
                return pOBJ;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, every timeout here leads to a reconnect and a resend,
                // with no check on elapsed time.
                InicializaServer();
                pOBJ = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref params_local, ref OwnerData);
                Params = "";
                return pOBJ;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] valor;
            // This conversion runs before the try, so a value that is not an object[] raises an
            // InvalidCastException that the catches below do not wrap. DBNull is sent as {""}.
            if (!(Data is DBNull)) valor = (object[])Data;
            else
            {
                valor = new object[1];
                valor[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, valor);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and resends once. Timeouts are not retried; they are reported with
                // the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, valor);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no arguments, so the retry below needs nothing but the new channel.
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
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData travels by ref to the service and back to the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After the reconnect, the call is resent with the caller's current OwnerData.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is passed as it is, without the DBNull or array conversion that
                // AS_GetRecords and AS_DataRequest apply.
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
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // There is no reconnect here. Unlike the other AS_ methods, a communication
                // failure is reported with its own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion GeneradoMIDAS

        [ComVisible(true)]
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so InicializaServer replays this input even
                // when this login fails.
                g_data_in = p_data_in;
                // A value that is not an object[] raises an InvalidCastException, which the last
                // catch wraps without the type name.
                object[] arr_data_in = (object[])p_data_in;
                object[] rep;
                // The return code is passed through unchanged; InicializaServer treats 1 as a
                // failed login.
                int _return = com.ProgramLogin(arr_data_in, out rep, out p_txtError);
                p_data_out = rep;
                return _return;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                // Communication failures and timeouts are not raised. The call returns 0 with
                // p_data_out set to a boxed 0 and the exception text in p_txtError, so a replay
                // from InicializaServer does not throw on them.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        [ComVisible(true)]
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arr_pDatain;
            // This conversion runs before the try, so a value that is not an array raises an
            // InvalidCastException that the catches do not wrap. DBNull is sent as {""}.
            if (pDataIN is DBNull)
            {
                arr_pDatain = new object[1];
                arr_pDatain[0] = "";


            }
            else arr_pDatain = (object[])pDataIN;
            try
            {
                object[] rep;
                // An out object[] cannot bind to the object out parameter, so the result goes
                // through rep and is then assigned.
                int _return = com.Generic(arr_pDatain, out rep);
                pDataOUT = rep;
                return _return;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                // Neither this method nor the custom methods after it reconnect, except
                // EjecutarSQL. Communication failures and timeouts both give the type name
                // followed by the inactivity message.
                throw new COMException(cex.GetType().FullName + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        [ComVisible(true)]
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
            catch (CommunicationException cex)
            {
                // From this method on, two spaces separate the exception type name from the text.
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        [ComVisible(true)]
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Nothing is returned, so a failure shows up only as a COMException.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        [ComVisible(true)]
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a value that is not an array becomes a
                // COMException naming InvalidCastException.
                object[] arr_pArrPrograma = (object[])pArrPrograma;
                object[] arr_pDataOUT;
                // The service fills a typed out array, which is then handed to the COM caller
                // through the object out parameter.
                com.BuscarPathProgramaArreglo(arr_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arr_pDataOUT);
                pDataOUT = arr_pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        [ComVisible(true)]
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The int result from the service is returned unchanged, with no conversion.
                object[] arr_pDataIN = (object[])pDataIN;
                return com.GenerarRMT(arr_pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        [ComVisible(true)]
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The cast sits inside the try, as in GenerarRMT, so a wrong argument type
                // surfaces as a wrapped InvalidCastException.
                object[] arr_pDataIN = (object[])pDataIN;
                com.AsignaEmpresa(arr_pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The only custom method that reconnects and retries once after a communication failure. An
        /// error during the retry is not wrapped. A call that outlasts the channel's timeout is not
        /// sent again, as the server may have run the statement already.
        /// </summary>
        [ComVisible(true)]
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] arr_pDataIN;
            object[] arr_pDataOUT;
            int _resultado;
            Stopwatch reloj = Stopwatch.StartNew();


            try
            {
                // The cast is inside the try, so a value that is not an object[] is wrapped by the
                // last catch.
                arr_pDataIN = (object[])pDataIN;
                _resultado = com.EjecutarSQL(arr_pDataIN, out arr_pDataOUT, out pStError);
                pDataOUT = arr_pDataOUT;
                return _resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because arr_pDataIN, assigned inside the try, is not
                // definitely assigned in a catch block.
                arr_pDataIN = (object[])pDataIN;
                _resultado = com.EjecutarSQL(arr_pDataIN, out arr_pDataOUT, out pStError);
                pDataOUT = arr_pDataOUT;
                return _resultado;
            }
            catch (TimeoutException tex)
            {
                // Mono reports a connection that the server closed as a timeout at once; only that
                // one is retried like a communication failure.
                if (reloj.Elapsed >= ((IClientChannel)com).OperationTimeout) throw new COMException(tex.GetType().FullName + "  " + Message);
                // Only timeouts that fired before the operation timeout reach this reconnect and
                // resend.
                InicializaServer();
                arr_pDataIN = (object[])pDataIN;
                _resultado = com.EjecutarSQL(arr_pDataIN, out arr_pDataOUT, out pStError);
                pDataOUT = arr_pDataOUT;
                return _resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        [ComVisible(true)]
        public int procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // Same shape as EjecutarSQL but with no reconnect: every failure it catches is
                // raised as a COMException.
                object[] arr_pDataIN = (object[])pDataIn;
                object[] arr_pDataOUT;
                int _resultado = com.procesar(arr_pDataIN, out arr_pDataOUT, out pStError);
                pDataOut = arr_pDataOUT;
                return _resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        [ComVisible(true)]
        public int progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // Same shape as procesar: the int result and the out array come straight from the
                // service.
                object[] arr_pDataIN = (object[])pDataIn;
                object[] arr_pDataOUT;
                int _resultado = com.progreso(arr_pDataIN, out arr_pDataOUT, out pStError);
                pDataOut = arr_pDataOUT;
                return _resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Saves the connection values for InicializaServer and replaces the current channel,
        /// aborting the old one, so its session and any login on it end.
        /// </summary>
        public void Set_Appserver(string serverAddress, string serviceName)
        {
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;
            // InicializaServer calls this after a failure, when the old channel may be faulted.
            // Abort ends it in any state, whereas Close throws on a faulted channel.
            if (this.com != null) ((IClientChannel)this.com).Abort();
            // A login made on the old channel does not carry over to this session;
            // InicializaServer repeats it right after this call.
            this.com = new ServiceWrapper<KNmMefnaBD.ServiceReference.IKNmMefnaWCF>(serverAddress, serviceName).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Releases the channel without setting com to null, so later calls reach a closed or
        /// aborted channel.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                // A faulted channel is aborted because Close throws on it; in any other state
                // Close ends the session normally.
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
