/*
 * Represents a disc identifier as a kind plus a trimmed string, and treats two identifiers as
 * equal when the kinds match and the strings match ignoring case. MatchScore scores two lists of
 * identifiers: it adds a large weight per matching pair and subtracts penalties for unmatched
 * entries on each side, so the list with the highest score matches best. DiscIDKindHelper converts
 * kinds to and from strings and integers and accepts several spellings for the named kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alvotor.Utilities.Extensions;


using System.Runtime.Serialization;

namespace EltaTo.Media.Video
{
    [DataContract(Name = "DiscIdentifier", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class DiscIdentifier
    {
        #region  ---------------------------------------------------------------- Members


        /// <summary>
        /// Never null through the Identifier setter, which maps null to empty and trims.
        /// </summary>
        private string _identifier = "";
        private DiscIDKind _kind = DiscIDKind.Unknown;


        [DataMember]
        public DiscIDKind Kind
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
        [DataMember]
        public string Identifier
        {
            get
            {
                return _identifier;
            }
            set
            {
                if (value == null)
                {
                    _identifier = "";
                    return;
                }
                _identifier = value.Trim();
            }
        }

        #endregion
        #region  ---------------------------------------------------------------- Constructors


        /// <summary>
        /// Both arguments go through the property setters, so null or padded identifiers are
        /// normalised here as well.
        /// </summary>
        public DiscIdentifier(DiscIDKind kind = DiscIDKind.Unknown, string identifier = "")
        {
            this.Kind = kind;
            this.Identifier = identifier;
        }


        #endregion
        #region  ---------------------------------------------------------------- Overrides

        /// <summary>
        /// Example: "ABC" and "abc" of the same kind are equal, while the same string under
        /// different kinds is not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to DiscIdentifier return false.
            DiscIdentifier value = obj as DiscIdentifier;
            if ((object)value == null)
            {
                return false;
            }

            // Return true if the fields match:
            if (value.Kind != this.Kind)
            {
                return false;
            }
            if (value.Identifier == null && this.Identifier == null)
            {
                return true;
            }
            return (value.Identifier.Equals(this.Identifier, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Uses the same case-insensitive ordinal comparer as Equals, so identifiers that are equal
        /// also hash alike, as dictionaries and hash sets need.
        /// </summary>
        public override int GetHashCode()
        {
            return Kind.GetHashCode() ^ (Identifier == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Identifier));
        }

        #endregion
        #region  ---------------------------------------------------------------- Comparers


        /// <summary>
        /// Returns 0 when either list is null or empty.
        /// </summary>
        public static int MatchScore(List<DiscIdentifier> search, List<DiscIdentifier> target)
        {
            if (search == null)
            {
                return 0;
            }
            if (search.Count <= 0)
            {
                return 0;
            }
            if (target == null)
            {
                return 0;
            }
            if (target.Count <= 0)
            {
                return 0;
            }

            // Every equal pair is counted, so duplicate entries in either list raise this term.
            int value = 0;
            int count = 0;
            foreach (var s in search)
            {
                foreach (var t in target)
                {
                    if (s.Equals(t))
                    {
                        count += 1;
                    }
                }
            }
            value += count * 10000;

            // Each search entry with no equal in target costs 1.
            count = 0;
            bool isFound;
            foreach (var s in search)
            {
                isFound = false;
                foreach (var t in target)
                {
                    if (s.Equals(t))
                    {
                        isFound = true;
                    }
                }
                if (!isFound)
                {
                    count += 1;
                }
            }
            value -= count;

            // Each target entry with no equal in search costs 100.
            count = 0;
            foreach (var t in target)
            {
                isFound = false;
                foreach (var s in search)
                {
                    if (s.Equals(t))
                    {
                        isFound = true;
                    }
                }
                if (!isFound)
                {
                    count += 1;
                }
            }
            // Example: search {A,B} and target {A,C,D} give one pair (10000), B unmatched in
            // search (−1), and C and D unmatched in target (−200), for 9799.
            value -= count * 100;

            return value;
        }


        #endregion
    }


    public static class DiscIDKindHelper
    {
        /// <summary>
        /// Trims and upper-cases the input, then maps the listed aliases. Any other text goes to
        /// the TryParse extension with Unknown as the fallback and case ignored. A null argument
        /// throws at ToUpper.
        /// </summary>
        public static DiscIDKind Parse(string discIdKind)
        {
            string s = "";
            s = discIdKind.ToUpper().Trim();
            switch (s)
            {
                case "MICROSOFT":
                case "MICROSOFTID":
                case "MSID":
                case "MS":
                    return DiscIDKind.MicrosoftID;
                case "FUSIONIDV1":
                case "FUSIONID1":
                case "FUSIONV1":
                case "FUSION1":
                    return DiscIDKind.FusionIDv1;
                case "FUSIONIDV2":
                case "FUSIONID2":
                case "FUSIONV2":
                case "FUSION2":
                    return DiscIDKind.FusionIDv2;
                case "FUSIONIDV3":
                case "FUSIONID3":
                case "FUSIONV3":
                case "FUSION3":
                    return DiscIDKind.FusionIDv3;
                case "FUSIONIDV3ISO":
                case "FUSIONID3ISO":
                case "FUSIONV3ISO":
                case "FUSION3ISO":
                    return DiscIDKind.FusionIDv3ISO;
                default:
                    return discIdKind.TryParse(DiscIDKind.Unknown, ignoreCase : true);
            }

        }
        /// <summary>
        /// An integer that is not a defined DiscIDKind value maps to Unknown rather than being cast
        /// to an undefined enum value.
        /// </summary>
        public static DiscIDKind Parse(int discIdKind)
        {
            if (Enum.IsDefined(typeof(DiscIDKind), discIdKind))
            {
                return (DiscIDKind)discIdKind;
            }
            return DiscIDKind.Unknown;
        }

        public static int ToInteger(DiscIDKind discIdKind)
        {
            return (int)discIdKind;
        }
        public static string ToString(DiscIDKind discIdKind)
        {
            // Enum.GetName returns null for a value not defined in DiscIDKind.
            return Enum.GetName(typeof(DiscIDKind), discIdKind);
        }


        /// <summary>
        /// Writes to the console the integer and name of the kind parsed from "Microsoft" and of
        /// the kind parsed from the integer 3.
        /// </summary>
        public static void Test()
        {
            DiscIDKind kind = DiscIDKind.Unknown;
            kind = DiscIDKindHelper.Parse("Microsoft");
            Console.WriteLine(DiscIDKindHelper.ToInteger(kind));
            Console.WriteLine(DiscIDKindHelper.ToString(kind));
            Console.WriteLine("");

            kind = DiscIDKindHelper.Parse(3);
            Console.WriteLine(DiscIDKindHelper.ToInteger(kind));
            Console.WriteLine(DiscIDKindHelper.ToString(kind));
            Console.WriteLine("");

        }

    }
}
