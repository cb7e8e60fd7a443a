using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Opens a WCF session channel of contract T to the application server at host and
    /// port. The contract requires a session, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/KNmHctorWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
