/*
 * Holds the search criteria for a driver-license query as a data contract, so it can be sent
 * between service and client and read back by whatever runs the query. The fields are a keyword, a
 * redeemed product name, a bool paired with a start and stop DateTime, and a sort direction. Every
 * property only reads or writes its backing field, with no checks. Any null, empty or inverted
 * value reaches the reader of this object unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace EltaTo.IWS.Licensing.Database.FilterParameters
{
    [DataContract(Name = "DriverLicenseFilterParameters", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class DriverLicenseFilterParameters
    {
        #region Public Members

        private string _matchKeyword;

        [DataMember]
        public string MatchKeyword
        {
            get
            {
                return _matchKeyword;
            }
            set
            {
                _matchKeyword = value;
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null when built with new, unlike MatchKeyword,
        /// which starts as null.
        /// </summary>
        private string _redeemedProductName = "";

        [DataMember]
        public string RedeemedProductName
        {
            get
            {
                return _redeemedProductName;
            }
            set
            {
                _redeemedProductName = value;
            }
        }

        /// <summary>
        /// A bool, not a date, despite the name. It defaults to false and sits beside the
        /// RedeemedStart and RedeemedStop pair.
        /// </summary>
        private bool _redeemedDate = false;

        [DataMember]
        public bool RedeemedDate
        {
            get
            {
                return _redeemedDate;
            }
            set
            {
                _redeemedDate = value;
            }
        }

        /// <summary>
        /// DataContractSerializer does not run field initializers. A message that omits this member
        /// therefore leaves default(DateTime), which also happens to be MinValue.
        /// </summary>
        private DateTime _redeemedStart = DateTime.MinValue;

        [DataMember]
        public DateTime RedeemedStart
        {
            get
            {
                return _redeemedStart;
            }
            set
            {
                _redeemedStart = value;
            }
        }

        /// <summary>
        /// Defaults to DateTime.MaxValue so that, with RedeemedStart at MinValue, an untouched
        /// range spans every DateTime. A deserialized message that omits this member gets
        /// default(DateTime), which is MinValue, not MaxValue.
        /// </summary>
        private DateTime _redeemedStop = DateTime.MaxValue;

        [DataMember]
        public DateTime RedeemedStop
        {
            get
            {
                return _redeemedStop;
            }
            set
            {
                _redeemedStop = value;
            }
        }

        /// <summary>
        /// True only when the object is built with new. After deserialization it holds whatever the
        /// message carried, or false if the member was absent.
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
