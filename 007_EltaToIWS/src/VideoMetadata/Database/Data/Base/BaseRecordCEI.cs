using System;
using System.Runtime.Serialization;
using EltaTo.IWS.Common.Database.Data.Base;

namespace EltaTo.IWS.VideoMetadata.Database.Data.Base
{
    /// <summary>Provides the database record for externally sourced identities with identification.</summary>
    /// <remarks>Contains a variable that can be used to uniquely identify the record for external sources.</remarks>
    [DataContract(Name = "BaseRecordCEI", Namespace = "http://www.vendor.example/draderex/2012")]
    public class BaseRecordCEI : BaseRecordCE
    {
        #region Members

        private long _id;

        #endregion

        #region Properties

        /// <summary>Unique ID of a record.</summary>
        [DataMember]
        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        #endregion

        #region New methods

        public override bool Equals(object obj)
        {
            if (obj is BaseRecordCEI)
                return ((BaseRecordCEI)obj).Id == Id;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        #endregion

        #region Constructors/destructors/disposal

        /// <summary>Construct a default record.</summary>
        public BaseRecordCEI() { }

        #endregion
    }
}
