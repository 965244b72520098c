/*
 * Stores a participant's whole name as one trimmed string of semicolon-separated parts and exposes
 * each part through read-only properties. SetName writes the parts in the order
 * last;suffix;first;middle. NameLast, NameSuffix, NameFirst and NameMiddle split on ';' and pick
 * indexes 0 to 3 in that same order. DisplayName reassembles them as "First Middle Last, Suffix",
 * skipping empty parts.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace EltaTo.IWS.VideoMetadata.Database.Data
{
    [DataContract(Name = "ParticipantRecord", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class ParticipantRecord : Base.BaseRecordCEVI
    {
        #region Data Members

        /// <summary>
        /// Starts empty rather than null when the object is built with new.
        /// </summary>
        private String _name = "";

        [DataMember]
        public String Name
        {
            get
            {
                return _name;
            }
            // Null or empty becomes "" and anything else is trimmed at both ends only. Spaces
            // around inner ';' separators are kept.
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _name = "";
                }
                else
                {
                    _name = value.Trim();
                }
            }
        }

        #endregion Data Members

        #region Public Supplemental Properties

        /// <summary>
        /// Index 2 of the split holds the first name. A name with fewer than three parts yields "".
        /// Unlike the other part properties, this one returns "" rather than null when Name is
        /// null.
        /// </summary>
        public String NameFirst
        {
            get
            {
                if (String.IsNullOrEmpty(Name))
                {
                    return "";
                }
                String[] tmpSplit = Name.Split(';');
                if (tmpSplit.Count() >= 3)
                {
                    return tmpSplit[2];
                }
                return "";
            }
        }

        /// <summary>
        /// Index 0 holds the last name. A name without any ';', such as "Cole", returns the whole
        /// string here, and the other parts return "".
        /// </summary>
        public String NameLast
        {
            get
            {
                if (Name == null)
                {
                    return null;
                }
                String[] tmpSplit = Name.Split(';');
                if (tmpSplit.Count() >= 1)
                {
                    return tmpSplit[0];
                }
                return "";
            }
        }

        /// <summary>
        /// Index 3 holds the middle name. Parts past the fourth are never read.
        /// </summary>
        public String NameMiddle
        {
            get
            {
                if (Name == null)
                {
                    return null;
                }
                String[] tmpSplit = Name.Split(';');
                if (tmpSplit.Count() >= 4)
                {
                    return tmpSplit[3];
                }
                return "";
            } 
        }

        /// <summary>
        /// Index 1 holds the suffix.
        /// </summary>
        public String NameSuffix
        {
            get
            {
                if (Name == null)
                {
                    return null;
                }
                String[] tmpSplit = Name.Split(';');
                if (tmpSplit.Count() >= 2)
                {
                    return tmpSplit[1];
                }
                return "";
            }
        }

        #endregion Public Supplemental Properties

        #region Public Supplemental Methods

        /// <summary>
        /// Null arguments become "", and each part is trimmed before joining. For example, ("Ana ",
        /// "B", "Cole", null) stores "Cole;;Ana;B". A ';' inside any argument adds a separator and
        /// moves every later part to the next index.
        /// </summary>
        public void SetName(String First, String Middle, String Last, String Suffix)
        {
            if (First == null) First = "";
            if (Middle == null) Middle = "";
            if (Last == null) Last = "";
            if (Suffix == null) Suffix = "";

            Name = Last.Trim() + ";" + Suffix.Trim() + ";" + First.Trim() + ";" + Middle.Trim();
        }

        #endregion Public Supplemental Methods

        #region Public Display Properties

        /// <summary>
        /// Traced with Name "Cole;Jr;Ana;B": "Ana" is appended, then " B", then " ", then "Cole",
        /// then ", Jr", giving "Ana B Cole, Jr". With no first name, the middle name is skipped as
        /// well, even if one is stored.
        /// </summary>
        public String DisplayName
        {
            get
            {
                StringBuilder RetValue = new StringBuilder();
                if (!String.IsNullOrEmpty(NameFirst))
                {
                    RetValue.Append(NameFirst);
                    if (!String.IsNullOrEmpty(NameMiddle))
                    {
                        RetValue.Append(" " + NameMiddle);
                    }
                    RetValue.Append(" ");
                }
                RetValue.Append(NameLast);
                if (!String.IsNullOrEmpty(NameSuffix))
                {
                    RetValue.Append(", " + NameSuffix);
                }
                return RetValue.ToString();
            }
        }

        #endregion Public Display Properties

        #region Stringer

        /// <summary>
        /// Shows the raw stored string after "Participant: ", separators included, not the
        /// DisplayName form.
        /// </summary>
        public override string ToString()
        {
            StringBuilder RetValue = new StringBuilder();

            RetValue.Append("Participant: ");
            RetValue.Append(Name);
            return RetValue.ToString();
        }

        #endregion Stringer
    }
}
