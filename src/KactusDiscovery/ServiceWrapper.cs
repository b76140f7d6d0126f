using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates a session channel of contract T to the service at net.tcp://valueA:valueB/ followed
    /// by the contract's name, where valueA is the server's host name and valueB its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
