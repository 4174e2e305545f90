/*
 * Adds an AddRange helper to observable collections that adds items one at a time, raising a
 * change notification per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuaraVel.Application.UserInterface
{
    internal static class Extensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
