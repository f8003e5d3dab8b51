using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a client channel of contract T to net.tcp://hostAndPort/serviceName, without security,
    /// since the contract requires sessions.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string hostAndPort, string serviceName)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + hostAndPort + "/" + serviceName).CreateChannel();
        }
    }
}
