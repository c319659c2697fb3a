/*
 * Sends notifications to an application service over a local named pipe with WCF. The static
 * constructor fixes the base address and service sub-address, and each instance builds a channel
 * to their combination. NotifyKeyboardSaved passes a keyboard name through that channel.
 */
using System;
using System.ServiceModel;

//----
namespace Bririvia.Ipc
{
    // IPCクライアントクラス
	public class ApplicationIpcClient
    {
        static ApplicationIpcClient()
        {
            s_baseAddress = new Uri("net.pipe://localhost/BriviLio");
            s_serviceSubAddress = "ApplicationIpcService";
        }

        public static Uri BaseAddress
        {
            get { return s_baseAddress; }
        }

        public static string ServiceSubAddress
        {
            get { return s_serviceSubAddress; }
        }

        public static string ServiceAddress
        {
            // The base address's AbsoluteUri joined to the sub-address by a slash gives the full
            // endpoint the channel is created for.
            get { return s_baseAddress.AbsoluteUri + "/" + s_serviceSubAddress ; }
        }

        public ApplicationIpcClient()
        {
            ChannelFactory<IApplicationIpcService> cf = new ChannelFactory<IApplicationIpcService>( new NetNamedPipeBinding(), new EndpointAddress(ServiceAddress));
            m_service = cf.CreateChannel();
        }

        public void NotifyKeyboardSaved(string name)
        {
            m_service.NotifyKeyboardSaved(name);
        }

        //----
        private static Uri s_baseAddress;
        private static string s_serviceSubAddress;

        private IApplicationIpcService m_service;
    }
}
