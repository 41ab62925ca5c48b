namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Opens a session channel of contract T to the application server, at
    /// net.tcp://host:port/(name of T). Reconnects and retries are left to the caller.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // valueA is the server's host name and valueB its port.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
