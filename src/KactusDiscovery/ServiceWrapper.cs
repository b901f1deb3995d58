using System.ServiceModel;

namespace KactusDiscovery {
    /// <summary>
    /// Opens the channel to the application server: pStDireccion is the server's address as
    /// host:port, pStServicio the name of the service there. net.tcp carries the session the
    /// contract requires.
    /// </summary>
    public class ServiceWrapper<T> {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStDireccion, string pStServicio) {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + pStDireccion + "/" + pStServicio));
            Channel = factory.CreateChannel();
        }
    }
}
