/*
 * Holds the search criteria for a license-request history query as a data contract: four match
 * strings, a minimum count and a sort direction. Each property passes values straight to and from
 * its field, with no trimming or range checks. A member left unset keeps its type default: null
 * for the strings, 0 for the count, and true for the sort flag only when the object is built with
 * new.
 */
using System;
using System.Runtime.Serialization;

namespace EltaTo.IWS.Licensing.Database.FilterParameters
{
    [DataContract(Name = "LicenseRequestHistoryFilterParameters", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class LicenseRequestHistoryFilterParameters
    {
        #region Public Members

        /// <summary>
        /// No initializer, so it stays null until set. Code that reads it must treat null and empty
        /// as separate cases if it cares.
        /// </summary>
        private string _matchSoftwareKey;

        [DataMember]
        public string MatchSoftwareKey
        {
            get
            {
                return _matchSoftwareKey;
            }
            set
            {
                _matchSoftwareKey = value;
            }
        }

        private string _matchLicenseType;

        [DataMember]
        public string MatchLicenseType
        {
            get
            {
                return _matchLicenseType;
            }
            set
            {
                _matchLicenseType = value;
            }
        }

        private string _matchIPAddress;

        [DataMember]
        public string MatchIPAddress
        {
            get
            {
                return _matchIPAddress;
            }
            set
            {
                _matchIPAddress = value;
            }
        }

        private string _matchStatus;

        [DataMember]
        public string MatchStatus
        {
            get
            {
                return _matchStatus;
            }
            set
            {
                _matchStatus = value;
            }
        }

        /// <summary>
        /// An int defaulting to 0. The setter stores any value unchecked, negatives included.
        /// </summary>
        private int _minimumUniqueIPsPerSoftwareKey;

        [DataMember]
        public int MinimumUniqueIPsPerSoftwareKey
        {
            get
            {
                return _minimumUniqueIPsPerSoftwareKey;
            }
            set
            {
                _minimumUniqueIPsPerSoftwareKey = value;
            }
        }

        /// <summary>
        /// Defaults to true on construction. DataContractSerializer skips this initializer, so a
        /// message without the member gives false.
        /// </summary>
        private Boolean _sortAscending = true;

        [DataMember]
        public Boolean SortAscending
        {
            get
            {
                return _sortAscending;
            }
            set
            {
                _sortAscending = value;
            }
        }

        #endregion Public Members
    }
}
