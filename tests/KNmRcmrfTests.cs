/*
 * Runs KNmRcmrf as a client against ServicioAppServer hosted in the same process, so a test can
 * check both what the client returns and, through a redirected Console, what the service printed
 * on receiving each call. xUnit builds a new instance for each test: the constructor opens a host
 * on a fresh port and points the client at it, and Dispose aborts that host. The service keeps its
 * providers in a static map that outlives each host, so tests use distinct provider names, and
 * Reiniciar can restart the host while the data stay.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using AppServer;
using Xunit;

namespace KNmRcmrfBD.Tests {
    /// <summary>
    /// Drives KNmRcmrf over net.tcp against the stand-in's service, hosted on a free loopback port.
    /// </summary>
    public class KNmRcmrfTests : IDisposable {
        private readonly string direccion;
        /// <summary>
        /// Not readonly because Reiniciar replaces it with a new host on the same address.
        /// </summary>
        private ServiceHost host;
        private readonly KNmRcmrf servidor = new KNmRcmrf();
        private object owner = null;

        public KNmRcmrfTests() {
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so the host can bind that same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            direccion = "localhost:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // Until Reiniciar changes the password, this user and password are the only pair
            // ProgramLogin accepts.
            host = ServicioAppServer.Abrir(direccion, "KNmRcmrf", "ADMIN", "clave1");
            servidor.Set_Appserver(direccion, "KNmRcmrf");
        }

        public void Dispose() {
            host.Abort();
        }

        private void Ingresar() {
            object datos;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ADMIN", "clave1" }, out datos, out error));
        }

        /// <summary>
        /// Closing the host drops the client's open channel while the static records survive;
        /// passing a different password makes any later login from the client fail.
        /// </summary>
        private void Reiniciar(string clave) {
            host.Close();
            host = ServicioAppServer.Abrir(direccion, "KNmRcmrf", "ADMIN", clave);
        }

        private object Leer(string proveedor, int cantidad, out int registros) {
            object parametros = DBNull.Value;
            object leidos = servidor.AS_GetRecords(proveedor, cantidad, out registros, 0, null, ref parametros, ref owner);
            // Params goes in as DBNull.Value, and the test requires the client to hand it back as
            // an empty string.
            Assert.Equal("", parametros);
            return leidos;
        }

        [Fact]
        public void ProgramLoginDevuelveUsuarioOErrorDelServidor() {
            object datos;
            string error;
            // A wrong password returns 1 with the service's error text; a correct login afterwards
            // on the same client returns 0 with the user name as the only output element.
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "ADMIN", "otra" }, out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ADMIN", "clave1" }, out datos, out error));
            Assert.Equal(new object[] { "ADMIN" }, (object[])datos);
        }

        [Fact]
        public void ApplyUpdatesYGetRecordsDevuelvenLosRegistros() {
            Ingresar();
            int errores, registros;
            // The test expects DBNull.Value back, although ServicioAppServer's AS_ApplyUpdates
            // returns null.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Clientes", "Ana\nLuis\nEva", -1, out errores, ref owner));
            Assert.Equal(0, errores);
            // Three records are stored and a Count of 2 takes the first two, Ana and Luis, with
            // RecsOut reporting 2.
            Assert.Equal("Ana\nLuis", Leer("Clientes", 2, out registros));
            Assert.Equal(2, registros);
        }

        [Fact]
        public void LlamadasMidasSobreUnProveedor() {
            Ingresar();
            int errores, registros;
            servidor.AS_ApplyUpdates("Ciudades", "Cali\nLima\nCuzco", -1, out errores, ref owner);
            // Contains rather than Equal, because providers added by other tests in the same
            // process are listed too.
            Assert.Contains("Ciudades", ((string)servidor.AS_GetProviderNames()).Split(','));
            Assert.Equal(3, servidor.AS_GetParams("Ciudades", ref owner));
            Assert.Equal("Lima", servidor.AS_RowRequest("Ciudades", 1, 0, ref owner));
            Assert.Equal("", servidor.AS_DataRequest("Ciudades", DBNull.Value));
            object parametros = null;
            // The match is case-sensitive: of Cali, Lima and Cuzco only Cali holds "li", so one
            // record is removed, the count 1 comes back in Params, and Lima and Cuzco remain.
            servidor.AS_Execute("Ciudades", "li", ref parametros, ref owner);
            Assert.Equal(1, parametros);
            parametros = new object[] { "filtro" };
            // Even an array passed as Params comes back as an empty string.
            Assert.Equal("Lima\nCuzco", servidor.AS_GetRecords("Ciudades", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Equal("", parametros);
        }

        [Fact]
        public void LlamadasDelProxy() {
            Ingresar();
            object salida;
            // The service echoes the array it receives and returns its length, so 1 and a single
            // empty string show the form in which DBNull.Value reached it and came back.
            Assert.Equal(1, servidor.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // Each path is built as /type/user/code?params, here /ADM/U7/NM01?p=1.
            servidor.BuscarPathProgramaArreglo(new object[] { "NM01" }, "p=1", "ADM", "U7", out salida);
            Assert.Equal(new object[] { "/ADM/U7/NM01?p=1" }, (object[])salida);
            Assert.Equal(2, servidor.GenerarRMT(new object[] { "a", "b" }));
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])salida);
            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("La sentencia SQL está vacía", error);

            // The host runs in this process, so swapping Console.Out captures what the service
            // prints; for these two void calls that output is the only evidence they arrived, with
            // arrays shown in brackets.
            TextWriter consola = Console.Out;
            StringWriter impreso = new StringWriter();
            Console.SetOut(impreso);
            try {
                servidor.ActualizarSalidas("NM01");
                servidor.AsignaEmpresa(new object[] { "E01" });
            } finally {
                Console.SetOut(consola);
            }
            Assert.Contains("ActualizarSalidas(NM01)", impreso.ToString());
            Assert.Contains("AsignaEmpresa([E01])", impreso.ToString());
        }

        [Fact]
        public void FallasDelServidorLleganComoCOMException() {
            int registros;
            // Without a login the service faults every call except ProgramLogin; the test requires
            // that fault to reach the caller as a COMException carrying its text.
            Assert.Contains("Sesión sin ingreso", Assert.Throws<COMException>(() => servidor.AS_GetProviderNames()).Message);
            Ingresar();
            // The fault message names the provider that has no records.
            Assert.Contains("Inexistente", Assert.Throws<COMException>(() => Leer("Inexistente", -1, out registros)).Message);
        }

        [Fact]
        public void ReconectaYRepiteElIngresoTrasPerderLaConexion() {
            Ingresar();
            int errores, registros;
            // The record goes into the static map, so it survives the restart below.
            servidor.AS_ApplyUpdates("Productos", "Pan", -1, out errores, ref owner);
            Reiniciar("clave1");
            // The read must succeed on the new host, which takes a new channel and a repeated
            // login before the call.
            Assert.Equal("Pan", Leer("Productos", -1, out registros));

            Reiniciar("clave2");
            // With the password changed the repeated login fails, and the exception message must
            // be the login error text itself.
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => Leer("Productos", -1, out registros)).Message);
        }

        /// <summary>
        /// Holds the stand-in for a second on each call whose line names "Lento", and keeps what it prints.
        /// </summary>
        private class ConsolaLenta : StringWriter {
            /// <summary>
            /// The service's Console.WriteLine lands here, so the call is held before the operation
            /// runs.
            /// </summary>
            public override void WriteLine(string linea) {
                base.WriteLine(linea);
                if (linea.Contains("Lento")) {
                    Thread.Sleep(1000);
                }
            }
        }

        // Brings the timeout of KNmRcmrf's current channel below ConsolaLenta's hold.
        private void Acortar() {
            // Reads KNmRcmrf's private field com by reflection and casts it to IContextChannel to
            // set the per-call timeout.
            object canal = typeof(KNmRcmrf).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(servidor);
            ((IContextChannel)canal).OperationTimeout = TimeSpan.FromMilliseconds(300);
        }

        [Fact]
        public void TiempoAgotadoNoRepiteApplyUpdatesNiEjecutarSQL() {
            Ingresar();
            int errores, registros;
            object salida;
            string error;
            TextWriter consola = Console.Out;
            ConsolaLenta impreso = new ConsolaLenta();
            Console.SetOut(impreso);
            try {
                Acortar();
                // The printed line for this call names Lento, so the service is held a second and
                // the client gives up at 300 ms, while the store of L1 still completes on the
                // server.
                Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates("Lento", "L1", -1, out errores, ref owner));
                // Set again so that the 300 ms limit applies to whatever channel the field holds
                // after the failure above.
                Acortar();
                Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "UPDATE Lento" }, out salida, out error));
                // Waits out both one-second holds so the service has finished before the console
                // is restored; Leer then runs unheld.
                Thread.Sleep(1500);
            } finally {
                Console.SetOut(consola);
            }
            // Exactly L1, not L1 twice, shows that the timed-out AS_ApplyUpdates was not sent
            // again.
            Assert.Equal("L1", Leer("Lento", -1, out registros));
            // A single line starting with EjecutarSQL likewise shows that call reached the service
            // once.
            Assert.Single(Regex.Matches(impreso.ToString(), "^EjecutarSQL", RegexOptions.Multiline));
        }

        [Fact]
        public void ExecuteNoReintenta() {
            Ingresar();
            int errores;
            servidor.AS_ApplyUpdates("Pedidos", "P1", -1, out errores, ref owner);
            Reiniciar("clave1");
            object parametros = null;
            // The restart kills the old channel; unlike the read in the reconnect test, AS_Execute
            // must fail instead of reconnecting and running again.
            Assert.Throws<COMException>(() => servidor.AS_Execute("Pedidos", "P1", ref parametros, ref owner));
        }

        [Fact]
        public void DespuesDeDisposeLasLlamadasFallan() {
            Ingresar();
            servidor.Dispose();
            // After Dispose the client must raise a COMException rather than reach the server.
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }
    }
}
