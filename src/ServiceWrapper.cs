using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel of contract T for the application server at the host servidor and
    /// the TCP port puerto. The contract requires a session, so the binding is NetTcpBinding; the
    /// channel that CreateChannel returns is also an IClientChannel.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/KFdUnparWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
