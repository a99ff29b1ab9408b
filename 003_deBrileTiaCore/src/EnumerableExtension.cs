using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace de.BrileTia.Core
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// Adds every item of <paramref name="items"/>, in order.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// A read-only snapshot: later changes to the source are not seen.
        /// </summary>
        public static IReadOnlyCollection<T> AsImmutable<T>(this IEnumerable<T> source)
        {
            return source.ToReadOnlyCollection();
        }

        public static bool Contains<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Any(predicate);
        }

        /// <summary>
        /// The first item that matches, or the default value when none does.
        /// </summary>
        public static T FindItem<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.FirstOrDefault(predicate);
        }

        public static IEnumerable<T> FindItems<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Where(predicate);
        }

        /// <summary>
        /// True for null as well as for a sequence without items.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// A new list of <paramref name="count"/> items from <paramref name="start"/> on.
        /// </summary>
        public static List<T> SubList<T>(this IList<T> source, int start, int count)
        {
            return source.Skip(start).Take(count).ToList();
        }

        public static T[] ToOneElementArray<T>(this T item)
        {
            return new[] { item };
        }

        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> source)
        {
            return new ReadOnlyCollection<T>(source.ToList());
        }
    }
}
