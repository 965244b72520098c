using System.Runtime.Serialization;
using EltaTo.IWS.Common.Database.Data.Base;

namespace EltaTo.IWS.Common.Database.Data
{
    /// <summary>Provides the data shared by customer and employee users.</summary>
    [DataContract(Name = "UserRecord", Namespace = "http://www.vendor.example/draderex/2012")]
    public class UserRecord : BaseRecordCE
    {
        #region Members

        private string _id = "";
        private bool _enabled;

        #endregion

        #region Properties

        /// <summary>Unique ID of the user.</summary>
        [DataMember]
        public string Id
        {
            get { return _id; }
            set { if (value != null) _id = value; }
        }

        /// <summary>Indicates whether the user is enabled.</summary>
        [DataMember]
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        #endregion
    }
}
