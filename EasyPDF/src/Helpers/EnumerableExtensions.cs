using System;
using System.Collections.Generic;

namespace EasyPDF.Helpers
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Check whether the source enumerable holds minimum <paramref name="count"/> items.
        /// </summary>
        /// <typeparam name="T">type of item</typeparam>
        /// <param name="source">source collection</param>
        /// <param name="count">count to check for</param>
        /// <returns><c>true</c> if the enumerable has a count of at least <paramref name="count"/>, otherwise <c>false</c></returns>
        public static bool HasAtLeast<T>(this IEnumerable<T> source, int count)
        {
            // Collections answer through Count without being enumerated.
            if (source == null) throw new ArgumentNullException(nameof(source));

            // Optimization for ICollection
            if (source is System.Collections.ICollection collection)
                return collection.Count >= count;

            // Counting stops early, so an infinite sequence is safe. At the end, for example, a
            // count of 0 on an empty sequence gives c == 0, which is true.
            int c = 0;
            using (var enumerator = source.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    if (c++ >= count)
                        return true;
            }
            return c == count;
        }
    }
}
