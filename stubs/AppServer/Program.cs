// Stand-in for the application server: hosts AppService on net.tcp://127.0.0.1:PORT/IKNmImserWCF.
using System;
using System.ServiceModel;
using System.Threading;
using KNmImserBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppService), new Uri("net.tcp://127.0.0.1:" + port + "/"));
            host.AddServiceEndpoint(typeof(IKNmImserWCF), new NetTcpBinding(SecurityMode.None), "IKNmImserWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on net.tcp://127.0.0.1:" + args[0] + "/IKNmImserWCF");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
