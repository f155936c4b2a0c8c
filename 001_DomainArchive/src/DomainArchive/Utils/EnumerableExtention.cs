/*
 * Returns the zero-based position of the largest element under the type's default comparer,
 * scanning the sequence once.
 */
using System;
using System.Collections.Generic;

namespace DomainArchive.Utils
{
    public static class EnumerableExtention
    {
        public static int MaxIndex<T>(this IEnumerable<T> source)
        {
            IComparer<T> comparer = Comparer<T>.Default;
            using (var iterator = source.GetEnumerator())
            {
                // An empty sequence has no maximum, so it throws.
                if (!iterator.MoveNext())
                {
                    throw new InvalidOperationException("Empty sequence");
                }

                var idx = 0;
                var max = iterator.Current;
                var tmpIdx = 0;
                while (iterator.MoveNext())
                {
                    tmpIdx++;
                    T element = iterator.Current;
                    // Strict greater-than keeps the first of equal maxima: [3, 7, 7, 2] gives 1.
                    if (comparer.Compare(element, max) > 0)
                    {
                        max = element;
                        idx = tmpIdx;
                    }
                }

                return idx;
            }
        }

    }
}
