/*
 * Splits a sequence into consecutive chunks of at most size items each, keeping the original
 * order.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelraVan.Extensions
{
    public static class ListExtensions
    {
        public static IEnumerable<IEnumerable<T>> Split<T>(this IEnumerable<T> source, int size)
        {
            if (size < 1)
            {
                throw new System.ArgumentOutOfRangeException(nameof(size));
            }

            // The index divided by size picks the chunk, so with size 3 indexes 0–2 go to chunk 0
            // and 3–5 go to chunk 1.
            return source.Select((item, index) => new { item, index })
                         .GroupBy(x => x.index / size)
                         .Select(g => g.Select(x => x.item));
        }
    }
}
