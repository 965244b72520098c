/*
 * Extends a participant record with a kind and a series-regular flag, and makes equality depend on
 * Id and Kind together. The copy constructor lifts the base fields from an existing
 * ParticipantRecord. The two extra fields stay at their defaults until they are set afterwards.
 */
using System;
using System.Runtime.Serialization;
using EltaTo.Media.Generic;

namespace EltaTo.IWS.VideoMetadata.Database.Data
{
    [DataContract(Name = "ParticipantEXRecord", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class ParticipantEXRecord : ParticipantRecord
    {
        #region Constructor
        
        public ParticipantEXRecord()
            : base()
        {
        }

        /// <summary>
        /// Implicitly runs the base parameterless constructor, then copies six base members one by
        /// one. Kind keeps its enum default and SeriesRegular stays false. Name passes through the
        /// trimming setter again, so a copied name ends up trimmed.
        /// </summary>
        public ParticipantEXRecord(ParticipantRecord participant)
        {
            if (participant == null)
            {
                throw new ArgumentNullException("participant");
            }
            Id = participant.Id;
            Created = participant.Created;
            LastEditedBy = participant.LastEditedBy;
            LastEditedOn = participant.LastEditedOn;
            VerifyLevel = participant.VerifyLevel;
            Name = participant.Name;
        }

        #endregion Constructor

        #region Data Members

        private ParticipantKind _kind;

        [DataMember]
        public ParticipantKind Kind
        {
            get
            {
                return _kind;
            }
            set
            {
                _kind = value;
            }
        }

        private Boolean _seriesRegular;

        [DataMember]
        public bool SeriesRegular
        {
            get
            {
                return _seriesRegular;
            }
            set
            {
                _seriesRegular = value;
            }
        }

        #endregion Data Members

        #region Overrides

        /// <summary>
        /// Two extended records are equal when both Id and Kind match. For example, the same Id
        /// with a different Kind compares unequal. Any object that is not a ParticipantEXRecord, a
        /// plain ParticipantRecord included, falls through to base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ParticipantEXRecord)
            {
                return (((ParticipantEXRecord)obj).Id == Id) && (((ParticipantEXRecord)obj).Kind == Kind);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Delegates to the base hash and does not mix in Kind.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Overrides
    }
}
