/*
 * Holds the criteria for a genre query as a data contract: a verify level, a single name string,
 * two name lists and an orphaned-only flag. All properties store and return values unchanged. The
 * strings and lists start null, the level starts at 0 and the flag starts at false, so a reader
 * must handle each of those before use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EltaTo.IWS.VideoMetadata.Database.FilterParameters
{
    [DataContract(Name = "GenreFilterParameters", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class GenreFilterParameters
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

        private string _matchName;

        [DataMember]
        public String MatchName
        {
            get
            {
                return _matchName;
            }
            set
            {
                _matchName = value;
            }
        }

        /// <summary>
        /// Null until assigned, not created lazily. Add to it only after assigning a list.
        /// </summary>
        private List<String> _matchNameAny;

        [DataMember]
        public List<String> MatchNameAny
        {
            get
            {
                return _matchNameAny;
            }
            set
            {
                _matchNameAny = value;
            }
        }

        /// <summary>
        /// Independent of MatchNameAny; either, both or neither may be set.
        /// </summary>
        private List<String> _matchNameEvery;

        [DataMember]
        public List<String> MatchNameEvery
        {
            get
            {
                return _matchNameEvery;
            }
            set
            {
                _matchNameEvery = value;
            }
        }

        /// <summary>
        /// Defaults to false.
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
        #endregion Public Members
    }
}
