// Plain stand-in for the application server: hosts ServicioAppServer until it is ended.
using System;
using System.Threading;

namespace AppServer {
    public static class Program {
        public static void Main(string[] args) {
            if (args.Length != 4) {
                Console.WriteLine("Uso: AppServer.exe direccion(host:puerto) servicio usuario clave");
                Environment.Exit(2);
            }
            ServicioAppServer.Abrir(args[0], args[1], args[2], args[3]);
            Console.WriteLine("Escuchando en net.tcp://" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
