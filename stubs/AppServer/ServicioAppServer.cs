// Plain stand-in for the application server behind IKNmRcmrfWCF: no database and no business
// rules, only in-memory providers of string records shared by all sessions, and a login.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmRcmrfBD.ServiceReference;

namespace AppServer {
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioAppServer : IKNmRcmrfWCF {
        private static string usuario;
        private static string clave;
        private static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();

        private bool ingreso;

        /// <summary>
        /// Opens the service at net.tcp://{direccion}/{servicio}, accepting the given user and password.
        /// </summary>
        public static ServiceHost Abrir(string direccion, string servicio, string pUsuario, string pClave) {
            usuario = pUsuario;
            clave = pClave;
            ServiceHost host = new ServiceHost(typeof(ServicioAppServer));
            host.AddServiceEndpoint(typeof(IKNmRcmrfWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + direccion + "/" + servicio);
            host.Open();
            return host;
        }

        private void Recibir(string operacion, params object[] argumentos) {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (!ingreso && operacion != "ProgramLogin") {
                throw new FaultException("Sesión sin ingreso");
            }
        }

        private static string Texto(object valor) {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
        }

        private static List<string> Registros(string ProviderName) {
            List<string> registros;
            if (!proveedores.TryGetValue(ProviderName, out registros) || registros.Count == 0) {
                throw new FaultException("El proveedor " + ProviderName + " no tiene registros");
            }
            return registros;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (proveedores) {
                if (!proveedores.ContainsKey(ProviderName)) {
                    proveedores[ProviderName] = new List<string>();
                }
                proveedores[ProviderName].AddRange(((string)Delta).Split('\n'));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
            Recibir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (proveedores) {
                List<string> registros = Registros(ProviderName);
                List<string> leidos = Count == -1 ? registros : registros.Take(Count).ToList();
                RecsOut = leidos.Count;
                return string.Join("\n", leidos);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data) {
            Recibir("AS_DataRequest", ProviderName, Data);
            lock (proveedores) {
                Registros(ProviderName);
            }
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames() {
            Recibir("AS_GetProviderNames");
            lock (proveedores) {
                return string.Join(",", proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            Recibir("AS_GetParams", ProviderName, OwnerData);
            lock (proveedores) {
                return Registros(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            Recibir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            lock (proveedores) {
                return Registros(ProviderName)[Convert.ToInt32(Row)];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            Recibir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (proveedores) {
                Params = Registros(ProviderName).RemoveAll(registro => registro.Contains(CommandText));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Recibir("ProgramLogin", (object)pDataIN);
            ingreso = usuario.Equals(pDataIN[0]) && clave.Equals(pDataIN[1]);
            if (!ingreso) {
                pDataOUT = null;
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT) {
            Recibir("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg) {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(codigo => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + codigo + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN) {
            Recibir("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN) {
            Recibir("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Recibir("EjecutarSQL", (object)pDataIN);
            string sentencia = Convert.ToString(pDataIN[0]);
            if (sentencia == "") {
                pDataOUT = null;
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = new object[] { sentencia };
            pStError = "";
            return 0;
        }
    }
}
