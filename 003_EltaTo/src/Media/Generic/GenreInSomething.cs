/*
 * Stores a genre name with a rank for data-contract serialization and joins genres or plain
 * strings into comma-separated text. Rank is kept at zero or above, and Name is trimmed and never
 * set to null through its setter; the constructor uses these setters. The static ToString
 * overloads separate names with ", ", and the limited versions stop early and append "..." when
 * more items exist. Instances compare by Rank only.
 */
namespace EltaTo.Media.Generic
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;

    [DataContract(Name = "GenreInSomething", Namespace = "http://www.vendor.example/draderex/2012")]
    public class GenreInSomething : IComparable<GenreInSomething>
    {
        #region "Properties"

        private int _rank;

        /// <summary>
        /// A negative value is clamped to 0 rather than rejected.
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
        ///     Specifies the genre name.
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
        public GenreInSomething(int rank = 0, string name = "")
        {
            // Setting the properties instead of the fields makes the constructor obey the same
            // clamping and trimming, e.g. (5, null) gives rank 5 and an empty name.
            Rank = rank;
            Name = name;
        }

        #endregion

        #region "ToString"

        /// <summary>
        /// Rank 1 with name "Comedy" gives "Genre: 1: Comedy".
        /// </summary>
        public override string ToString()
        {
            return "Genre: " + Rank + ": " + Name;
        }

        #endregion

        #region "Static ToString"

        /// <summary>
        ///     Display as a string of ",". Genres can be null.
        /// </summary>
        public static string ToString(GenreInSomething[] genres)
        {
            // Null input returns an empty string; a null element inside the array throws when Name
            // is read.
            if (genres == null) {
                return "";
            }

            var sb = new StringBuilder();

            var n = 0;

            foreach (var genre in genres) {
                n++;

                sb.Append(genre.Name);

                // No separator follows the last item because n then equals the array length:
                // Comedy and Drama give "Comedy, Drama".
                if (n != genres.Count()) {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Display as a string of ",". Genres can be null.
        /// </summary>
        public static string ToString(GenreInSomething[] genres, int limit)
        {
            if (genres == null) {
                return "";
            }

            var sb = new StringBuilder();

            var n = 0;

            // Output stops at limit items or at the end; if limit cut the list short, the last
            // shown name gets "..." instead of ", ", so three genres with limit 1 give
            // "Comedy...". Non-positive limits produce an empty string.
            for (var i = 0; i < limit && i < genres.Count(); i++) {
                var genre = genres[i];

                n++;

                sb.Append(genre.Name);

                if (n != genres.Count()) {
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
        ///     Display as a string of ",". Genres can be null.
        /// </summary>
        public static string ToString(string[] genres)
        {
            if (genres == null) {
                return "";
            }

            var sb = new StringBuilder();

            var n = 0;

            // Same joining over raw strings; null entries append nothing yet still advance the
            // count.
            foreach (var genre in genres) {
                n++;

                sb.Append(genre);

                if (n != genres.Count()) {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Display as a string of ",". Genres can be null.
        /// </summary>
        public static string ToString(string[] genres, int limit)
        {
            if (genres == null) {
                return "";
            }

            var sb = new StringBuilder();

            var n = 0;

            for (var i = 0; i < limit && i < genres.Count(); i++) {
                var genre = genres[i];

                n++;

                sb.Append(genre);

                if (n != genres.Count()) {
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

        public int CompareTo(GenreInSomething other)
        {
            // Ordering uses Rank only and treats a null other as equal, so genres with equal ranks
            // compare as 0 whatever their names.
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
