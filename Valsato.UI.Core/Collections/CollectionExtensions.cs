using System;
using System.Collections.Generic;

namespace Valsato.UI.Core.Collections
{
    /// <summary>
    /// Range insert and remove for any IList (ObservableCollection has neither); each element is
    /// inserted or removed on its own, so an observable list raises one change per element.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Inserts the items, in their order, starting at index.
        /// </summary>
        /// <returns>The number of items inserted.</returns>
        public static int InsertItems<T>(this IList<T> list, int index, IEnumerable<T> items)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list", "list is null.");
            }

            if (items == null)
            {
                throw new ArgumentNullException("items", "items is null.");
            }

            int count = 0;
            foreach (T item in items)
            {
                list.Insert(index + count, item);
                count++;
            }

            return count;
        }

        /// <summary>
        /// Removes count items starting at index.
        /// </summary>
        public static void RemoveItems<T>(this IList<T> list, int index, int count)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list", "list is null.");
            }

            for (int i = 0; i < count; i++)
            {
                list.RemoveAt(index);
            }
        }
    }
}
