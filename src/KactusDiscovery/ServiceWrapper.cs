using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal WCF del servicio en el servidor de aplicaciones (host:puerto).
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string servidor, string servicio)
        {
            // The server endpoint must also use NetTcpBinding with Transport security, or calls on
            // the channel fail.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
