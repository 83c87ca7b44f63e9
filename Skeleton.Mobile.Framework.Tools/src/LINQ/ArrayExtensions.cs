using System;

namespace Skeleton.Mobile.Framework.Tools.LINQ
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Index of the first item that matches the predicate, or -1.
        /// </summary>
        public static int IndexOf<T>(this T[] array, Func<T, bool> predicate)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (predicate(array[i]))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
