using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre un canal WCF de tipo T hacia el servidor de aplicaciones Kactus (valueA: equipo, valueB: puerto).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String valueA, String valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
