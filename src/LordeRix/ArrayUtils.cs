using System;

namespace LordeRix
{
    /// <summary>
    /// Array helpers.
    /// </summary>
    public static class ArrayUtils
    {
        /// <summary>
        /// Returns a new array of the elements for which in_keep is true, in their order.
        /// </summary>
        public static T[] Filter<T>(T[] in_array, Func<T, bool> in_keep)
        {
            return Array.FindAll(in_array, (T in_item) => in_keep(in_item));
        }

        /// <summary>
        /// Shuffles the array in place (Fisher-Yates), drawing from UnityEngine.Random.
        /// </summary>
        public static void Shuffle<T>(this T[] in_array)
        {
            for (int i = in_array.Length - 1; i > 0; --i)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = in_array[i];
                in_array[i] = in_array[j];
                in_array[j] = swap;
            }
        }
    }
}
