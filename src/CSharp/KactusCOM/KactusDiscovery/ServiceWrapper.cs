using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private T g_channel;

        #region "Contructors"

        // Canal de sesion con el servidor de aplicaciones: net.tcp://pHost:pPuerto/<contrato>
        public ServiceWrapper(string pHost, string pPuerto)
        {
            // The path is the contract's type name, so T must carry the host's endpoint name, e.g.
            // IKNmAcEncWCF; both sides use Transport security.
            ChannelFactory<T> lvFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress(String.Format("net.tcp://{0}:{1}/{2}", pHost, pPuerto, typeof(T).Name)));
            g_channel = lvFactory.CreateChannel();
        }

        #endregion

        public T Channel
        {
            get { return g_channel; }
        }
    }
}
