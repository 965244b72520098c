using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace EltaTo.DRADEREX.MediaManager.AkemiServerMgmtSvc
{
    /// <summary>The manager's session on a media server: its SNEBS serial number and service ID.</summary>
    [DataContract(Namespace = "http://www.vendor.example/draderex/2012/services")]
    public class SessionID
    {
        [DataMember] public string SwSerialNo { get; set; }
        [DataMember] public string SvcID { get; set; }
    }

    /// <summary>Sign-in to a media server; a bad user name or password comes back as a fault.</summary>
    [ServiceContract(Namespace = "http://www.vendor.example/draderex/2012/services")]
    public interface MgrSignInContract
    {
        [OperationContract]
        bool SignIn(SessionID sessionID, string userName, string password);

        [OperationContract]
        void SignOut(SessionID sessionID);
    }

    public class MgrSignInContractClient : ClientBase<MgrSignInContract>, MgrSignInContract
    {
        public MgrSignInContractClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public bool SignIn(SessionID sessionID, string userName, string password)
        {
            return Channel.SignIn(sessionID, userName, password);
        }

        public void SignOut(SessionID sessionID)
        {
            Channel.SignOut(sessionID);
        }
    }
}
