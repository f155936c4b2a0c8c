/*
 * Finds the index of the nearest value in an ascending array, clamping to the ends when the value
 * lies outside.
 */
using System;

namespace DomainArchive.Utils
{
    public static class ArrayUtil
    {
        public static int GetClosestIndex(double[] source, double value)
        {
            var index = Array.BinarySearch(source, value);
            if (index >= 0)
            {
                return index;
            }
            var lupper = ~index;
            // A value past the end clamps to the last index; an empty array gives -1.
            if (lupper == source.Length)
            {
                return source.Length - 1;
            }
            if (lupper == 0)
            {
                return 0;
            }
            // Ties go to the lower index: [1, 3, 7] with 5 gives 1.
            return Math.Abs(source[lupper] - value) < Math.Abs(source[lupper - 1] - value) ? lupper : lupper - 1;
        }
    }
}
