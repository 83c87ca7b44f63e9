/*
 * Sorts and clears an ObservableCollection in place through Move and Remove calls. Each method
 * first copies the items into a List and then changes the collection one step at a time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Skeleton.Mobile.Fenrilor.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static void Sort<T>(this ObservableCollection<T> collection, System.Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);

            for (int i = 0; i < sortableList.Count; i++)
            {
                // Slots before i already hold their sorted items, so the search for
                // sortableList[i] starts at i. With equal duplicates, the first match found is
                // moved.
                int j = i;
                while (!EqualityComparer<T>.Default.Equals(collection[j], sortableList[i])) j++;
                collection.Move(j, i);
            }
        }

        public static void RemoveAll<T>(this ObservableCollection<T> collection)
        {
            var collectionCopy = new List<T>(collection);

            foreach (T item in collectionCopy)
            {
                collection.Remove(item);
            }
        }
    }
}
