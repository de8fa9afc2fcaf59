using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(String servidor, String puerto)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            // Drops the leading character of the type name, so IKCoRcoenWCF gives the path
            // /KCoRcoenWCF.
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name.Substring(1));

            channel = new ChannelFactory<T>(binding, direccion).CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
