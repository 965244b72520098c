/*
 * Holds a ranked category name for data-contract serialization and builds comma-separated lists of
 * categories or plain strings. The property setters clamp Rank to zero or more and trim Name, and
 * the constructor routes through them so both rules hold from creation. The static ToString
 * overloads join names with ", ", and the limited forms cut the list short and end it with "..."
 * when items remain. CompareTo orders instances by Rank alone.
 */
namespace EltaTo.Media.Generic
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;

    [DataContract(Name = "CategoryInSomething", Namespace = "http://www.vendor.example/draderex/2012")]
    public class CategoryInSomething : IComparable<CategoryInSomething>
    {
        #region "Properties"

        private int _rank;

        /// <summary>
        /// Negative ranks are stored as 0, so setting -3 reads back as 0.
        /// </summary>
        [DataMember]
        public int Rank
        {
            get {
                return _rank;
            }
            set {
                if (value < 0) {
                    _rank = 0;
                } else {
                    _rank = value;
                }
            }
        }

        private string _name = "";

        /// <summary>
        ///     Specifies the category name.
        ///     If equal to null, it will be converted to empty string.
        ///     Setter trims the string.
        /// </summary>
        [DataMember]
        public string Name
        {
            get {
                return _name;
            }
            set {
                if (value == null) {
                    _name = "";
                } else {
                    _name = value.Trim();
                }
            }
        }

        #endregion

        #region "Constructor"

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public CategoryInSomething(int rank = 0, string name = "")
        {
            // Assigning through the properties rather than the fields applies clamping and
            // trimming to constructor arguments, e.g. (-1, " Drama ") gives rank 0 and name
            // "Drama".
            Rank = rank;
            Name = name;
        }

        #endregion

        #region "ToString"

        /// <summary>
        /// Rank 2 with name "Drama" prints "Category: 2: Drama".
        /// </summary>
        public override string ToString()
        {
            return "Category: " + Rank + ": " + Name;
        }

        #endregion

        #region "Static ToString"

        /// <summary>
        ///     Display as a string of ",". Categories can be null.
        /// </summary>
        public static string ToString(CategoryInSomething[] categories)
        {
            // A null array gives an empty string, but a null element throws when its Name is read.
            if (categories == null) {
                return "";
            }

            var sb = new StringBuilder();

            var n = 0;

            foreach (var category in categories) {
                n++;
                sb.Append(category.Name);
                // The separator is skipped after the item whose position equals the array length,
                // so names A, B, C give "A, B, C" with no trailing comma.
                if (n != categories.Count()) {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Display as a string of ",". Categories can be null.
        /// </summary>
        public static string ToString(CategoryInSomething[] categories, int limit)
        {
            if (categories == null) {
                return "";
            }

            var sb = new StringBuilder();

            var n = 0;

            // The loop stops at limit or at the array's end; when it stops at limit with items
            // left, "..." replaces the comma, so four names with limit 2 give "A, B...". A limit
            // of zero or less yields an empty string, and a limit at or above the length adds no
            // ellipsis.
            for (var i = 0; i < limit && i < categories.Count(); i++) {
                var category = categories[i];

                n++;
                sb.Append(category.Name);
                if (n != categories.Count()) {
                    if (n == limit) {
                        sb.Append("...");
                    } else {
                        sb.Append(", ");
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Display as a string of ",". Categories can be null.
        /// </summary>
        public static string ToString(string[] categories)
        {
            if (categories == null) {
                return "";
            }

            var sb = new StringBuilder();

            var n = 0;

            // Plain strings are joined the same way; a null element adds nothing but still counts
            // toward the position.
            foreach (var category in categories) {
                n++;
                sb.Append(category);
                if (n != categories.Count()) {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Display as a string of ",". Categories can be null.
        /// </summary>
        public static string ToString(string[] categories, int limit)
        {
            if (categories == null) {
                return "";
            }

            var sb = new StringBuilder();

            var n = 0;

            for (var i = 0; i < limit && i < categories.Count(); i++) {
                var category = categories[i];

                n++;
                sb.Append(category);
                if (n != categories.Count()) {
                    if (n == limit) {
                        sb.Append("...");
                    } else {
                        sb.Append(", ");
                    }
                }
            }

            return sb.ToString();
        }

        #endregion

        #region "Comparison"

        public int CompareTo(CategoryInSomething other)
        {
            // A null other compares as equal, and names play no part, so two categories with the
            // same rank sort as equal.
            if (other == null) {
                return 0;
            }

            if (Rank > other.Rank) {
                return 1;
            }

            if (Rank < other.Rank) {
                return -1;
            }

            return 0;
        }

        #endregion
    }
}
