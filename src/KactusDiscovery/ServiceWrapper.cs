using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private T channel;

        // valueA: nombre del servidor de aplicaciones, valueB: puerto TCP
        public ServiceWrapper(String valueA, String valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1));

            channel = new ChannelFactory<T>(binding, direccion).CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
