using System.Runtime.Serialization;

namespace EltaTo.IWS.VideoMetadata.Database.Data.Base
{
    /// <summary>Provides the database record with identification and a verification level.</summary>
    [DataContract(Name = "BaseRecordCEVI", Namespace = "http://www.vendor.example/draderex/2012")]
    public class BaseRecordCEVI : BaseRecordCEI
    {
        #region Members

        private int _verifyLevel;

        #endregion

        #region Properties

        /// <summary>How well the record has been verified.</summary>
        [DataMember]
        public int VerifyLevel
        {
            get { return _verifyLevel; }
            set { _verifyLevel = value; }
        }

        #endregion

        #region Constructors/destructors/disposal

        /// <summary>Construct a default record.</summary>
        public BaseRecordCEVI() { }

        #endregion
    }
}
