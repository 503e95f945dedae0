/*
 * Adds one check that treats a null sequence and an empty sequence the same way.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalveTo.Recruitment.Core.Rest.Extensions
{
    internal static class EnumerableExtensions
    {
        internal static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // The null test runs first so Any is never called on null. Any stops after reading at
            // most one element.
            return source == null || !source.Any();
        }
    }
}
