using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of the contract T to the application server at net.tcp://host:port/
    /// followed by the contract's name. net.tcp gives the session that the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
