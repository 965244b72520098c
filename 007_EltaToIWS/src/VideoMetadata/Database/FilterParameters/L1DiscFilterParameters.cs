/*
 * Holds the criteria for an L1 disc query as a data contract. It covers a verify level, title
 * matches in single and list form, a partial-guid string, two flags, an optional MediumKind, and
 * five Int64 ids for the disc, actor, director, genre and series. Every property stores and
 * returns its value with no validation. Unset strings and lists stay null, the ids and level stay
 * 0, and the flags stay false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EltaTo.Media.Generic;

namespace EltaTo.IWS.VideoMetadata.Database.FilterParameters
{
    [DataContract(Name = "L1DiscFilterParameters", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class L1DiscFilterParameters
    {
        #region Public Members

        /// <summary>
        /// An int defaulting to 0, with no range check.
        /// </summary>
        private int _verifyLevel;

        [DataMember]
        public int VerifyLevel
        {
            get
            {
                return _verifyLevel;
            }
            set
            {
                _verifyLevel = value;
            }
        }

        /// <summary>
        /// A single string, separate from the two lists below. It stays null until set.
        /// </summary>
        private String _matchTitle;

        [DataMember]
        public String MatchTitle
        {
            get
            {
                return _matchTitle;
            }
            set
            {
                _matchTitle = value;
            }
        }

        /// <summary>
        /// Not created lazily, so the getter returns null until a list is assigned.
        /// </summary>
        private List<String> _matchTitleAny;

        [DataMember]
        public List<String> MatchTitleAny
        {
            get
            {
                return _matchTitleAny;
            }
            set
            {
                _matchTitleAny = value;
            }
        }

        /// <summary>
        /// Null by default and independent of MatchTitleAny.
        /// </summary>
        private List<String> _matchTitleEvery; 

        [DataMember]
        public List<String> MatchTitleEvery
        {
            get
            {
                return _matchTitleEvery;
            }
            set
            {
                _matchTitleEvery = value;
            }
        }

        /// <summary>
        /// Stored as any string, null included. Nothing checks that it holds a GUID fragment.
        /// </summary>
        private String _matchGuidPartial;

        [DataMember]
        public String MatchGuidPartial
        {
            get
            {
                return _matchGuidPartial;
            }
            set
            {
                _matchGuidPartial = value;
            }
        }

        /// <summary>
        /// Defaults to false and is stored apart from ToBeApproved.
        /// </summary>
        private bool _artMissingOnly = false;

        [DataMember]
        public bool ArtMissingOnly
        {
            get
            {
                return _artMissingOnly;
            }
            set
            {
                _artMissingOnly = value;
            }
        }


        /// <summary>
        /// Nullable, so null is distinct from every MediumKind value.
        /// </summary>
        private MediumKind? _kind;

        [DataMember]
        public MediumKind? Kind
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

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool _toBeApproved = false;

        [DataMember]
        public bool ToBeApproved
        {
            get
            {
                return _toBeApproved;
            }
            set
            {
                _toBeApproved = value;
            }
        }

        /// <summary>
        /// Int64 ids default to 0, and each of the five is set independently. Nothing here checks
        /// that they refer to existing rows or to each other.
        /// </summary>
        private Int64 _l1DiscId;

        [DataMember]
        public Int64 L1DiscId
        {
            get
            {
                return _l1DiscId;
            }
            set
            {
                _l1DiscId = value;
            }
        }

        /// <summary>
        /// Defaults to 0, like the other ids.
        /// </summary>
        private Int64 _actorId;

        [DataMember]
        public Int64 ActorId
        {
            get
            {
                return _actorId;
            }
            set
            {
                _actorId = value;
            }
        }

        /// <summary>
        /// Defaults to 0 and is independent of ActorId.
        /// </summary>
        private Int64 _directorId;

        [DataMember]
        public Int64 DirectorId
        {
            get
            {
                return _directorId;
            }
            set
            {
                _directorId = value;
            }
        }

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        private Int64 _genreId;

        [DataMember]
        public Int64 GenreId
        {
            get
            {
                return _genreId;
            }
            set
            {
                _genreId = value;
            }
        }

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        private Int64 _seriesId;

        [DataMember]
        public Int64 SeriesId
        {
            get
            {
                return _seriesId;
            }
            set
            {
                _seriesId = value;
            }
        }


        #endregion Public Members
    }
}
