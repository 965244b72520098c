using System;
using System.Collections.Generic;
using System.Linq;


namespace Alvotor.Utilities.Extensions
{
    public static class LinqExtensions
    {
        /// <summary>
        /// Determines whether the collection contains at least one of the items
        /// </summary>
        /// <param name="source">The collection</param>
        /// <param name="items">The collection of items to search for</param>
        /// <param name="comparer">Used to compare "equality" of objects</param>
        /// <returns>True if any items found</returns>
        public static bool ContainsAny<T>(this IEnumerable<T> source, IEnumerable<T> items, IEqualityComparer<T> comparer = null)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            foreach (T item in items)
            {
                if (comparer == null)
                {
                    if (source.Contains(item))
                        return true;
                }
                else
                {
                    if (source.Contains(item, comparer))
                        return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Determines whether the collection contains all of the items
        /// </summary>
        /// <param name="source">The collection</param>
        /// <param name="items">The collection of items to search for</param>
        /// <param name="comparer">Used to compare "equality" of objects</param>
        /// <returns>True if all items found</returns>
        public static bool ContainsAll<T>(this IEnumerable<T> source, IEnumerable<T> items, IEqualityComparer<T> comparer = null)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            foreach (T item in items)
            {
                if (comparer == null)
                {
                    if (!source.Contains(item))
                        return false;
                }
                else
                {
                    if (!source.Contains(item, comparer))
                        return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Determines whether a string collection contains a specific string value
        /// </summary>
        /// <param name="source">The collection of strings</param>
        /// <param name="item">The string value to search for</param>
        /// <param name="comparison">Determines how the comparison of strings is done</param>
        /// <returns>True if it contains the string value</returns>
        public static bool ContainsString(this IEnumerable<string> source, string item, StringComparison comparison)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            foreach (string value in source)
            {
                if (string.Equals(value, item, comparison))
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Returns if an item equals any element
        /// </summary>
        /// <param name="source">The element to compare</param>
        /// <param name="items">The collection of elements</param>
        /// <returns>True if the item equals one of the items in the collection</returns>
        public static bool EqualsAny<T>(this T source, IEnumerable<T> items)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            foreach (T item in items)
            {
                if (source.Equals(item))
                    return true;
            }

            return false;
        }
    }
}
