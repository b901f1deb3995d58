/*
 * Exposes a session-based WCF channel to COM clients: each public method casts the caller's
 * variants to the contract's types, forwards them on the channel held in com, and turns WCF errors
 * into COMException. Set_Appserver builds the channel and ProgramLogin signs in; both keep their
 * inputs in fields so InicializaServer can rebuild the channel and replay the login after a
 * failure. Several methods then retry the call once on the new channel, while the others only
 * report the failure. Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KNmRcmrfBD.ServiceReference;
using Midas;

namespace KNmRcmrfBD {
    [Guid("0F9790EC-0F34-4968-B356-925F382A0B89")]
    [ProgId("KNmRcmrfBD.KNmRcmrf")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmRcmrf : IAppServerProxy, IAppServer, IDisposable {
        /// <summary>
        /// Appended after the exception type name whenever a timeout is reported, and in several
        /// methods also when a lost connection is reported.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Null until Set_Appserver runs and replaced on every reconnect, so a call made before
        /// Set_Appserver fails inside its try and surfaces as a COMException naming
        /// NullReferenceException.
        /// </summary>
        IKNmRcmrfWCF com;

        /// <summary>
        /// Last login input and its results; InicializaServer replays g_data_in, overwrites the
        /// other two, and throws g_Txterror as a COMException when the replayed login returns 1.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Address and service from the last Set_Appserver call, reused by InicializaServer to
        /// build a new channel.
        /// </summary>
        private string g_Direccion;
        private string g_Servicio;

        /// <summary>
        /// A lost connection gets one resend after reconnecting. An exception thrown by that resend
        /// is not caught by the sibling catch clauses, so it leaves the method without being
        /// converted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            try {
                object resultados = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is returned as DBNull.Value, which COM interop passes to the caller
                // as a null variant rather than an empty one.
                if (resultados == null) {
                    return System.DBNull.Value;
                }
                return resultados;
            } catch (FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                object resultados = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultados == null) {
                    return System.DBNull.Value;
                }
                return resultados;
            } catch (TimeoutException e) {
                // The server may already have applied the delta, so it is not sent again.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the arguments, then fetches records; both a lost connection and a timeout
        /// lead to a reconnect and one retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) {
            if (CommandText == null) {
                CommandText = "";
            }
            // The contract takes an object[]: DBNull becomes an empty string, and a value that is
            // not already an array is wrapped, so Params 5 is sent as {5} and DBNull as {""}.
            if (Params is System.DBNull) {
                Params = "";
            }
            object[] pStr;
            if (Params is object[]) {
                pStr = (object[])Params;
            } else {
                pStr = new object[1];
                pStr[0] = Params;
            }
            try {
                object resultados = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pStr, ref OwnerData);
                // The caller's Params is reset to an empty string, so whatever the server put in
                // pStr is not passed back.
                Params = "";
                return resultados;
            } catch (FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                object resultados = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pStr, ref OwnerData);
                Params = "";
                return resultados;
            } catch (TimeoutException) {
                InicializaServer();
                object resultados = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pStr, ref OwnerData);
                Params = "";
                return resultados;
            } catch (Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data is cast before the try, so a value that is neither DBNull nor an array throws
        /// InvalidCastException unconverted; DBNull is sent as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data) {
            object[] pStr;
            if (!(Data is System.DBNull)) {
                pStr = (object[])Data;
            } else {
                pStr = new object[1];
                pStr[0] = "";
            }
            try {
                return com.AS_DataRequest(ProviderName, pStr);
            } catch (FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pStr);
            } catch (TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same handling as AS_DataRequest: one retry after a lost connection, and a timeout
        /// reported with Message appended.
        /// </summary>
        public object AS_GetProviderNames() {
            try {
                return com.AS_GetProviderNames();
            } catch (FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetProviderNames();
            } catch (TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by reference in both directions, so the server's value reaches the
        /// caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            try {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch (FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch (TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded unchanged as an object; failures follow the same retry rule as
        /// AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            try {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A lost connection is not retried here; it is reported with only its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            try {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            } catch (FaultException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            } catch (CommunicationException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            } catch (TimeoutException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message);
            } catch (Exception Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Stores the raw input before casting so InicializaServer can replay this login on a new
        /// channel; a non-array input throws InvalidCastException, which the general catch reports
        /// as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) {
            try {
                g_data_in = p_data_in;
                object[] data_in = (object[])p_data_in;
                object[] data_out;
                int Retorno = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return Retorno;
            } catch (FaultException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            } catch (CommunicationException Ex) {
                // A lost connection or timeout is not thrown: the caller gets 0, the error text
                // and a boxed 0 as output. Because InicializaServer checks only for 1, such a
                // failure does not make it throw.
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            } catch (TimeoutException Ex) {
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            } catch (Exception Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as {""}; the cast happens before the try, so a non-array input throws
        /// InvalidCastException unconverted. No reconnect is attempted.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT) {
            object[] data_in;
            if (pDataIN is System.DBNull) {
                data_in = new object[1];
                data_in[0] = "";
            } else {
                data_in = (object[])pDataIN;                
            }
            
            try {
                object[] data_out;
                int Retorno = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return Retorno;
            } catch (FaultException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            } catch (CommunicationException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message);
            } catch (TimeoutException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Message);
            } catch (Exception Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Failures are converted with two spaces between the type name and the text, and no
        /// reconnect is attempted.
        /// </summary>
        public DateTime BuscarFechaServidor() {
            try {
                return com.BuscarFechaServidor();
            } catch (FaultException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            } catch (CommunicationException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Message);
            } catch (Exception Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }
        /// <summary>
        /// Returns nothing; every failure is converted and none leads to a reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg) {
            try {
                com.ActualizarSalidas(pStCodProg);
            } catch (FaultException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            } catch (CommunicationException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Message);
            } catch (Exception Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// pDataOUT is assigned only after the call returns; when the call fails, the method throws
        /// instead.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) {
            try {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            } catch (FaultException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            } catch (CommunicationException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Message);
            } catch (Exception Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }
        /// <summary>
        /// Returns the server's int result; a failure is converted without a reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN) {
            try {
                object[] datain = (object[])pDataIN;
                return com.GenerarRMT(datain);
            } catch (FaultException ex) {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException ex) {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN) {
            try {
                object[] data_in = (object[])pDataIN;
                com.AsignaEmpresa(data_in);
            } catch (FaultException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            } catch (CommunicationException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Message);
            } catch (Exception Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }  
        /// <summary>
        /// A lost connection leads to a reconnect and one resend, casting pDataIN again; a timeout
        /// reconnects and reports the failure without resending.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) {
            object[] data_in;
            try {
                data_in = (object[])pDataIN;
                object[] data_out;
                int Retorno = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return Retorno;
            } catch (FaultException Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            } catch (CommunicationException) {
                InicializaServer();
                object[] data_in2 = (object[])pDataIN;
                object[] data_out;
                int Retorno = com.EjecutarSQL(data_in2, out data_out, out pStError);
                pDataOUT = data_out;
                return Retorno;
            } catch (TimeoutException Ex) {
                // The server may already have run the statement, so it is not sent again.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Message);
            } catch (Exception Ex) {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// COM creation through the ProgId needs a public parameterless constructor; the channel is
        /// created later by Set_Appserver.
        /// </summary>
        public KNmRcmrf() {

        }

        /// <summary>
        /// The contract requires sessions, so each new channel starts a new session and the saved
        /// login is replayed on it. Set_Appserver and ProgramLogin must both have run first. A
        /// login result of 1, or an exception here, ends the calling method before its retry.
        /// </summary>
        private void InicializaServer() {
            Set_Appserver(g_Direccion, g_Servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        public void Set_Appserver(string pStDireccion, string pStServicio) {
            g_Direccion = pStDireccion;
            g_Servicio = pStServicio;
            // Aborts the previous channel, which may be faulted, and replaces it. Both values are
            // kept for later reconnects.
            if (com != null) {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IKNmRcmrfWCF>(pStDireccion, pStServicio).Channel;
        }

        /// <summary>
        /// Close throws on a faulted channel, so a faulted channel is aborted instead; a null
        /// channel is left alone.
        /// </summary>
        public void Dispose() {
            if (com != null) {
                if (((IClientChannel)com).State == CommunicationState.Faulted) {
                    ((IClientChannel)com).Abort();
                } else {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
