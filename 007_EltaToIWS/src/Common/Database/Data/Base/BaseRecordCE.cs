using System;
using System.Runtime.Serialization;
using Alvotor.Utilities.ConfigurationSerializer;

namespace EltaTo.IWS.Common.Database.Data.Base
{
    /// <summary>Provides the base database record with creation and last edit details.</summary>
    [DataContract(Name = "BaseRecordCE", Namespace = "http://www.vendor.example/draderex/2012")]
    public class BaseRecordCE
    {
        #region Members

        private DateTime _created = DateTime.Now;
        private DateTime _lastEditedOn = DateTime.Now;
        private string _lastEditedBy = "";

        #endregion

        #region Properties

        /// <summary>When the record was created.</summary>
        [DataMember]
        [RobustConfigurationMember]
        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }

        /// <summary>When the record was last edited.</summary>
        [DataMember]
        [RobustConfigurationMember]
        public DateTime LastEditedOn
        {
            get { return _lastEditedOn; }
            set { _lastEditedOn = value; }
        }

        /// <summary>Who last edited the record.</summary>
        [DataMember]
        [RobustConfigurationMember]
        public string LastEditedBy
        {
            get { return _lastEditedBy; }
            set { if (value != null) _lastEditedBy = value; }
        }

        #endregion

        #region Constructors/destructors/disposal

        /// <summary>Construct a default record.</summary>
        public BaseRecordCE() { }

        #endregion
    }
}
