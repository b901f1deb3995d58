// Does the desktop client's part: it creates KNmRcmrf directly, as the client would by its ProgId
// through COM, and makes a few calls through it.
using System;
using KNmRcmrfBD;

namespace Example {
    public static class Program {
        public static void Main(string[] args) {
            KNmRcmrf servidor = new KNmRcmrf();
            // Needs at least four arguments: args[0] and args[1] go to Set_Appserver, args[2] and
            // args[3] to ProgramLogin; with fewer, an IndexOutOfRangeException is thrown before
            // any call.
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int retorno = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + retorno);
            // A return of 1 means the login failed and error holds the reason, so the program
            // releases the client and stops instead of calling on without a login.
            if (retorno == 1) {
                Console.WriteLine(error);
                servidor.Dispose();
                return;
            }
            int errores, registros;
            object owner = null;
            // Delta holds two names separated by a newline.
            servidor.AS_ApplyUpdates("Clientes", "Ana Pérez\nLuis Gómez", -1, out errores, ref owner);
            object parametros = DBNull.Value;
            // A Count of -1 asks for all records.
            object leidos = servidor.AS_GetRecords("Clientes", -1, out registros, 0, null, ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords (" + registros + "):\n" + leidos);
            Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            servidor.Dispose();
        }
    }
}
