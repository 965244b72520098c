using System;
using System.Text;
using System.Runtime.Serialization;
using EltaTo.IWS.Common.Database.Data.Base;

namespace EltaTo.IWS.VideoMetadata.Database.Data
{
    /// <summary>Provides actor information.</summary>
    [DataContract(Name = "ActorInL1DiscRecord", Namespace = "http://www.vendor.example/draderex/2012")]
    public class ActorInL1DiscRecord : BaseRecordCE
    {
        #region Members

        /// <summary>Contains the external content disc id.</summary>
        private long _discId;
        /// <summary>Contains the external content participant id the actor.</summary>
        private long _participantId;
        /// <summary>Contains the rank of the actor in a disc.</summary>
        private int _rank;

        #endregion

        #region Properties

        /// <summary>Contains the external content disc id.</summary>
        [DataMember]
        public long DiscId
        {
            get { return _discId; }
            set { _discId = value; }
        }

        /// <summary>Contains the external content participant id the actor.</summary>
        [DataMember]
        public long ParticipantId
        {
            get { return _participantId; }
            set { _participantId = value; }
        }

        /// <summary>Contains the rank of the actor in a disc.</summary>
        [DataMember]
        public int Rank
        {
            get { return _rank; }
            set { _rank = value; }
        }
        #endregion

        #region New methods
        #endregion

        #region Constructors/destructors/disposal

        /// <summary>Construct a default record.</summary>
        public ActorInL1DiscRecord() { }

        /// <summary>Construct a record with data.</summary>
        public ActorInL1DiscRecord(long discId,
                                    long participantId,
                                    int rank)
        {
            DiscId = discId;
            ParticipantId = participantId;
            Rank = rank;
        }

        // Override so records can be displayed nicely in GUI
        public override String ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("Actor (in disc): ");
            s.Append(Rank);
            return s.ToString();
        }

        #endregion
    }
}
