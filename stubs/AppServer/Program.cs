// Stand-in for the application server, a host program that can't be had here: it serves
// IAppServerContract on net.tcp://localhost:PORT/KNmLividWCF (PORT from the command line, default
// 8090) until it is stopped.
using System;
using System.ServiceModel;
using System.Threading;
using KNmLividBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerContract), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmLividWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Console.WriteLine("Listening on " + Open(port).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
