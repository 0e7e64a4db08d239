using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel of contract T for the application server at valueA (host) and
    /// valueB (TCP port). The contract requires a session, so the binding is NetTcpBinding; the
    /// channel that CreateChannel returns is also an IClientChannel.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KFdUnparWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
