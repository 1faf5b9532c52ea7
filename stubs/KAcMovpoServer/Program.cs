// Stand-in for the Kactus application server: hosts IKAcMovpoWCF over net.tcp so that
// KAcMovpo can be run here. Usage: mono KAcMovpoServer.exe [port] [name]; Enter stops it.
using System;
using System.ServiceModel;

namespace KAcMovpoServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8731;
            string nombre = args.Length > 1 ? args[1] : "KAcMovpoWCF";
            ServiceHost host = Abrir(puerto, nombre);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + puerto + "/" + nombre + " (Enter para terminar)");
            Console.ReadLine();
            host.Close();
        }

        public static ServiceHost Abrir(int puerto, string nombre)
        {
            ServiceHost host = new ServiceHost(typeof(KAcMovpoServicio));
            host.AddServiceEndpoint(typeof(KAcMovpoBD.ServiceReference.IKAcMovpoWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + puerto + "/" + nombre);
            host.Open();
            return host;
        }
    }
}
