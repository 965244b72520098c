namespace EltaTo.Media.Extensions
{
    using System;
    using System.Collections.Generic;

    using EltaTo.Media.Generic;

    public static class LinqExtensions
    {
        /// <summary>
        ///     Checks if a string is contained in a CategoryInSomething collection.
        /// </summary>
        /// <param name="stringComparison">
        ///     String comparison rules used to do the string comparison.
        /// </param>
        /// <returns>
        ///     Returns True if string is found, otherwise False.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">An item in the source or name is null.</exception>
        public static bool Contains(this IEnumerable<CategoryInSomething> source, string name,
            StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            if (source == null) {
                throw new ArgumentNullException("source");
            }

            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }

            foreach (var item in source) {
                if (item.Name.Equals(name, stringComparison)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Checks if a string is contained in a GenreInSomething collection.
        /// </summary>
        /// <param name="stringComparison">
        ///     String comparison rules used to do the string comparison.
        /// </param>
        /// <returns>
        ///     Returns True if string is found, otherwise False.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">An item in the source or name is null.</exception>
        public static bool Contains(this IEnumerable<GenreInSomething> source, string name,
            StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            if (source == null) {
                throw new ArgumentNullException("source");
            }

            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }


            foreach (var item in source) {
                if (item.Name.Equals(name, stringComparison)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Checks if a string is contained in a ParticipantInSomething collection.
        /// </summary>
        /// <param name="stringComparison">
        ///     String comparison rules used to do the string comparison.
        /// </param>
        /// <returns>
        ///     Returns True if string is found, otherwise False.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">An item in the source or name is null.</exception>
        public static bool Contains(this IEnumerable<ParticipantInSomething> source, string name,
            ParticipantKind kind = ParticipantKind.Unknown,
            StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            if (source == null) {
                throw new ArgumentNullException("source");
            }

            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }

            foreach (var item in source) {
                if (kind == ParticipantKind.Unknown) {
                    if (item.Part.Name.Equals(name, stringComparison)) {
                        return true;
                    }
                } else {
                    if (item.Kind == kind && item.Part.Name.Equals(name, stringComparison)) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        ///     Counts the number of items of a paticular kind.
        /// </summary>
        public static int Count(this IEnumerable<ParticipantInSomething> source, ParticipantKind kind)
        {
            if (source == null) {
                throw new ArgumentNullException("source");
            }

            var nCount = 0;

            foreach (var item in source) {
                if (item.Kind == kind) {
                    nCount++;
                }
            }

            return nCount;
        }

        /// <summary>
        ///     Return items of a paticular kind.
        /// </summary>
        public static IEnumerable<ParticipantInSomething> OfKind(this IEnumerable<ParticipantInSomething> source,
            ParticipantKind kind)
        {
            if (source == null) {
                throw new ArgumentNullException("source");
            }

            foreach (var item in source) {
                if (item.Kind == kind) {
                    yield return item;
                }
            }
        }

        /// <summary>
        ///     Return items of a paticular kind.
        /// </summary>
        public static List<ParticipantInSomething> ToList(this IEnumerable<ParticipantInSomething> source,
            ParticipantKind kind)
        {
            if (source == null) {
                throw new ArgumentNullException("source");
            }

            var participants = new List<ParticipantInSomething>();

            foreach (var item in source) {
                if (item.Kind == kind) {
                    participants.Add(item);
                }
            }

            return participants;
        }
    }
}
