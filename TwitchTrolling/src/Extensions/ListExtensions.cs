using System;
using System.Collections.Generic;

namespace com.github.valrovia.TwitchTrolling.Extensions
{
    internal static class ListExtensions
    {
        /// <summary>
        /// Adds the item when the list does not hold it yet; true when it was added.
        /// </summary>
        public static bool AddSingleInstance<T>(this List<T> list, T item)
        {
            if (list.Contains(item))
            {
                return false;
            }

            list.Add(item);
            return true;
        }

        /// <summary>
        /// Matches the items of the list that the other list does not hold, for RemoveAll.
        /// </summary>
        public static Predicate<T> GetMissingFrom<T>(this List<T> list, List<T> other)
        {
            return item => !other.Contains(item);
        }
    }
}
