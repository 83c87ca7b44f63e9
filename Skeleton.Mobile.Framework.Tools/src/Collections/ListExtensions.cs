using System.Collections;
using System.Collections.Generic;

namespace Skeleton.Mobile.Framework.Tools.Collections
{
    public static class ListExtensions
    {
        /// <summary>
        /// Copies a non-generic list into a typed one; items of another type are left out.
        /// </summary>
        public static List<T> ConvertToList<T>(this IList list)
        {
            List<T> result = new List<T>();

            if (list == null)
            {
                return result;
            }

            foreach (object item in list)
            {
                if (item is T typed)
                {
                    result.Add(typed);
                }
            }

            return result;
        }
    }
}
