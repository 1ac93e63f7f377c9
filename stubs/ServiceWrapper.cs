// Stand-in for the service discovery library's ServiceWrapper, which can't be had: it opens a WCF
// channel over net.tcp to the application server at host valueA, port valueB.
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to net.tcp://{valueA}:{valueB}/KNmCrplaWCF.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmCrplaWCF"));
            ObjectArrayKnownType.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
