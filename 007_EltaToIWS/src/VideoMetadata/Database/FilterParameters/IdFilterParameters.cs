/*
 * Holds the criteria for a disc-id lookup as a data contract: an optional DiscIDKind, an
 * identifier string and a flag named for partial matching. The properties only read and write
 * their fields. MatchKind is nullable, so an unset kind stays distinct from every enum value.
 */
using System.Runtime.Serialization;
using EltaTo.Media.Video;

namespace EltaTo.IWS.VideoMetadata.Database.FilterParameters
{
    [DataContract(Name = "IdFilterParameters", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class IdFilterParameters
    {
        #region Public Members

        private DiscIDKind? _matchKind;

        [DataMember]
        public DiscIDKind? MatchKind
        {
            get
            {
                return _matchKind;
            }
            set
            {
                _matchKind = value;
            }
        }

        /// <summary>
        /// Stays null until set, with no trimming or format check.
        /// </summary>
        private string _matchIdentifier;

        [DataMember]
        public string MatchIdentifier
        {
            get
            {
                return _matchIdentifier;
            }
            set
            {
                _matchIdentifier = value;
            }
        }

        /// <summary>
        /// Defaults to false and is stored independently of MatchIdentifier.
        /// </summary>
        private bool _partialIdentifier = false;

        [DataMember]
        public bool PartialIdentifier
        {
            get
            {
                return _partialIdentifier;
            }
            set
            {
                _partialIdentifier = value;
            }
        }

        #endregion Public Members
    }
}
