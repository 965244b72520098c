using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using EltaTo.DRADEREX.ClientTools.Service;

namespace EltaTo.DRADEREX.ClientTools
{
    /// <summary>
    /// Where a media server listens and who signed in to it. Every agent sends its calls to the
    /// server's WCF services at this address, with the stored user name and password.
    /// </summary>
    public class DRADEREXServerAddress
    {
        public string IPAddress { get; private set; }
        public int Port { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }

        public DRADEREXServerAddress(string ipAddress, int port, string userName, string password)
        {
            IPAddress = ipAddress;
            Port = port;
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// The binding of every service: plain HTTP, with messages large enough for pages of items and art.
        /// </summary>
        public static Binding Binding()
        {
            return new BasicHttpBinding
            {
                MaxReceivedMessageSize = 64 * 1024 * 1024,
                ReaderQuotas = { MaxArrayLength = 64 * 1024 * 1024, MaxStringContentLength = 64 * 1024 * 1024 },
                SendTimeout = TimeSpan.FromMinutes(2)
            };
        }

        public static EndpointAddress SvcEP(string ip, int port, string service)
        {
            return new EndpointAddress(string.Format("http://{0}:{1}/{2}", ip, port, service));
        }

        public static EndpointAddress SvcEP_SignIn(string ip, int port)
        {
            return SvcEP(ip, port, ServiceNames.SIGN_IN);
        }

        public EndpointAddress SvcEP_SignIn()
        {
            return SvcEP_SignIn(IPAddress, Port);
        }

        public EndpointAddress SvcEP_VideoBrowser()
        {
            return SvcEP(IPAddress, Port, ServiceNames.VIDEO_BROWSER);
        }

        public EndpointAddress SvcEP_VideoEditor()
        {
            return SvcEP(IPAddress, Port, ServiceNames.VIDEO_EDITOR);
        }

        public EndpointAddress SvcEP_Storage()
        {
            return SvcEP(IPAddress, Port, ServiceNames.STORAGE);
        }

        public Credentials Credentials()
        {
            return new Credentials { UserName = UserName, Password = Password };
        }
    }
}
