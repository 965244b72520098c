/*
 * Holds the criteria for a query over items awaiting import as a data contract. It has a title
 * string and two title lists, plus four nullable matches for kind, movie flag, priority and
 * archived flag. Because MatchMovie, MatchPriority and MatchArchived are nullable, a caller can
 * leave a criterion unset, which stays distinct from false or 0. Every property stores its value
 * unchanged and defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EltaTo.Media.Generic;

namespace EltaTo.IWS.VideoMetadata.Database.FilterParameters
{
    [DataContract(Name = "ToImportFilterParameters", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class ToImportFilterParameters
    {
        #region Public Members

        /// <summary>
        /// A single string that stays null until set, with no trimming.
        /// </summary>
        private string _matchTitle;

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
        /// Null until a list is assigned; nothing creates one lazily.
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
        /// Nullable MediumKind defaulting to null, so every enum value remains available as an
        /// explicit match.
        /// </summary>
        private MediumKind? _matchKind = null;

        [DataMember]
        public MediumKind? MatchKind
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
        /// A nullable bool with three states: null, true and false. Null is kept separate from
        /// false.
        /// </summary>
        private Boolean? _matchMovie = null;

        [DataMember]
        public Boolean? MatchMovie
        {
            get
            {
                return _matchMovie;
            }
            set
            {
                _matchMovie = value;
            }
        }

        /// <summary>
        /// A nullable int, so 0 is a real priority value rather than the unset marker. Negative
        /// values are stored unchecked.
        /// </summary>
        private int? _matchPriority = null;

        [DataMember]
        public int? MatchPriority
        {
            get
            {
                return _matchPriority;
            }
            set
            {
                _matchPriority = value;
            }
        }

        /// <summary>
        /// Three states like MatchMovie. It defaults to null and is set independently of the other
        /// matches.
        /// </summary>
        private Boolean? _matchArchived = null;

        [DataMember]
        public Boolean? MatchArchived
        {
            get
            {
                return _matchArchived;
            }
            set
            {
                _matchArchived = value;
            }
        }
        #endregion Public Members
    }
}
