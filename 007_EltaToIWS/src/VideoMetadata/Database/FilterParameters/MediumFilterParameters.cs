/*
 * Holds the criteria for a medium query as a data contract: a verify level, title matches in
 * single and list form, an art-missing flag, an optional MediumKind and a medium id. The
 * properties pass values through unchanged. Strings and lists start null, the level and id start
 * at 0, and the flag starts false. Nothing orders or cross-checks the fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EltaTo.Media.Generic;

namespace EltaTo.IWS.VideoMetadata.Database.FilterParameters
{
    [DataContract(Name = "MediumFilterParameters", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class MediumFilterParameters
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
        /// A single string that stays null until set.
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
        /// Returns null until a list is assigned, so the caller has to create it before adding.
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
        /// Defaults to false.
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
        /// Nullable, so an unset kind is distinct from every MediumKind value.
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
        /// Int64 defaulting to 0. Nothing here tells 0 apart from a real id.
        /// </summary>
        private Int64 _mediumId;

        [DataMember]
        public Int64 MediumId
        {
            get
            {
                return _mediumId;
            }
            set
            {
                _mediumId = value;
            }
        }

        #endregion Public Members
    }
}
