/*
 * List helpers: an in-place random shuffle that draws from one shared static Random, and a joiner
 * that renders elements with ToString and can cap how many of them appear.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Alvotor.Utilities.Extensions
{
    public static class GenericListExtensions
    {
        static readonly Random random = new Random();


        public static void Shuffle<T>(this IList<T> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a List<T>");

            int n = source.Count;

            // Fisher–Yates: walking n down from the end, each slot swaps with a random index in
            // 0..n, giving an unbiased ordering; empty and one-item lists are left as they are.
            while (n > 1)
            {
                n--;
                int k = random.Next(n + 1);
                T value = source[k];
                source[k] = source[n];
                source[n] = value;
            }
        }


        public static string ToString_SeparatedBy<T>(this IList<T> source, string separator, int limit = 0, bool includeElipsis = true)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a List<T>");

            StringBuilder builder = new StringBuilder();

            int count = 0;
            foreach (T item in source)
            {
                // With separator "," and limit 2 over a, b, c: with the ellipsis on, a separator
                // comes before it, giving "a,b,..."; with it off, no separator is added once count
                // reaches the limit, giving "a,b".
                if (builder.Length > 0 && (includeElipsis || limit <= 0 || count < limit))
                    builder.Append(separator);

                count++;
                if (limit > 0 && count > limit)
                {
                    if (includeElipsis)
                        builder.Append("...");
                    break;
                }

                builder.Append(item.ToString());
            }

            return builder.ToString();
        }
    }
}
