using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Opens a WCF session channel of contract T to the application server at valueA (host) and
    /// valueB (port). The contract requires a session, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmHctorWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
