using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace de.BrileTia.Core
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// A read-only snapshot: later changes to the source are not seen.
        /// </summary>
        public static IReadOnlyCollection<T> AsImmutable<T>(this IEnumerable<T> source)
        {
            return new ReadOnlyCollection<T>(source.ToList());
        }
    }
}
