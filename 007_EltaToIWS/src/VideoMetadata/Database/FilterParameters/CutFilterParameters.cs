/*
 * Holds the criteria for a cut query as a data contract: ids, title matches in single and list
 * form, flags, and start/stop pairs for audience rating, release date and runtime. Each property
 * is a bare pass-through with no validation. A start greater than its stop, or a list of blank
 * strings, is stored as given. Defaults vary by type: ints and ids start at 0, strings, lists and
 * ReleaseDate fields at null, nullable enums at null, runtimes at -1 and the bools at false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EltaTo.Media.Generic;

namespace EltaTo.IWS.VideoMetadata.Database.FilterParameters
{
    [DataContract(Name = "CutFilterParameters", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class CutFilterParameters
    {
        #region Public Members

        /// <summary>
        /// An int defaulting to 0. No range is enforced.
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
        /// Int64 ids default to 0. Nothing here distinguishes 0 from an id that was set
        /// deliberately.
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

        private Int64 _programId;

        [DataMember]
        public Int64 ProgramId
        {
            get
            {
                return _programId;
            }
            set
            {
                _programId = value;
            }
        }

        /// <summary>
        /// A single string that stays null until set. It is separate from the two lists below.
        /// </summary>
        private string _matchTitleSort;

        [DataMember]
        public String MatchTitleSort
        {
            get
            {
                return _matchTitleSort;
            }
            set
            {
                _matchTitleSort = value;
            }
        }

        /// <summary>
        /// Unlike the lists in ProgramEXRecord, these are not created lazily. The getter returns
        /// null until a list is assigned, so callers must create one before adding.
        /// </summary>
        private List<String> _matchTitleSortAny;

        [DataMember]
        public List<String> MatchTitleSortAny
        {
            get
            {
                return _matchTitleSortAny;
            }
            set
            {
                _matchTitleSortAny = value;
            }
        }

        /// <summary>
        /// Also null by default. Setting one of the two lists does not affect the other.
        /// </summary>
        private List<String> _matchTitleSortEvery;

        [DataMember]
        public List<String> MatchTitleSortEvery
        {
            get
            {
                return _matchTitleSortEvery;
            }
            set
            {
                _matchTitleSortEvery = value;
            }
        }

        /// <summary>
        /// Both flags default to false, and a caller can set them independently of each other.
        /// </summary>
        private bool _orphanedOnly = false;

        [DataMember]
        public bool OrphanedOnly
        {
            get
            {
                return _orphanedOnly;
            }
            set
            {
                _orphanedOnly = value;
            }
        }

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
        /// Nullable, so null can be told apart from any AspectRatio value.
        /// </summary>
        private AspectRatio? _aspectRatioMatch = null;

        [DataMember]
        public AspectRatio? AspectRatioMatch
        {
            get
            {
                return _aspectRatioMatch;
            }
            set
            {
                _aspectRatioMatch = value;
            }
        }

        /// <summary>
        /// Both rating bounds are nullable and independent. Either may be set without the other,
        /// and nothing orders them.
        /// </summary>
        private AudienceRating? _audienceRatingStart = null;

        [DataMember]
        public AudienceRating? AudienceRatingStart
        {
            get
            {
                return _audienceRatingStart;
            }
            set
            {
                _audienceRatingStart = value;
            }
        }

        private AudienceRating? _audienceRatingStop = null;

        [DataMember]
        public AudienceRating? AudienceRatingStop
        {
            get
            {
                return _audienceRatingStop;
            }
            set
            {
                _audienceRatingStop = value;
            }
        }

        /// <summary>
        /// No initializer, so both release-date bounds start null. This differs from ProgramRecord,
        /// which replaces a null date with ReleaseDate(0, 0, 0).
        /// </summary>
        private ReleaseDate _releaseDateStart;

        [DataMember]
        public ReleaseDate ReleaseDateStart
        {
            get
            {
                return _releaseDateStart;
            }
            set
            {
                _releaseDateStart = value;
            }
        }

        private ReleaseDate _releaseDateStop;

        [DataMember]
        public ReleaseDate ReleaseDateStop
        {
            get
            {
                return _releaseDateStop;
            }
            set
            {
                _releaseDateStop = value;
            }
        }

        /// <summary>
        /// Defaults to -1 on construction. A deserialized message that omits this member gives 0
        /// instead, because the serializer skips initializers.
        /// </summary>
        private int _runtimeStart = -1;

        [DataMember]
        public int RuntimeStart
        {
            get
            {
                return _runtimeStart;
            }
            set
            {
                _runtimeStart = value;
            }
        }

        /// <summary>
        /// Also -1 by default, with the same serializer caveat. Nothing checks it against
        /// RuntimeStart.
        /// </summary>
        private int _runtimeStop = -1;

        [DataMember]
        public int RuntimeStop
        {
            get
            {
                return _runtimeStop;
            }
            set
            {
                _runtimeStop = value;
            }
        }

        /// <summary>
        /// Defaults to false. A plain pass-through like the other flags.
        /// </summary>
        private Boolean _threeDOnly = false;
        [DataMember]
        public Boolean ThreeDOnly
        {
            get
            {
                return _threeDOnly;
            }
            set
            {
                _threeDOnly = value;
            }
        }
        #endregion Public Members
    }
}
