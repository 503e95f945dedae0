/*
 * Adds two IEnumerable extensions: a level-by-level search through a tree of items, and a ForEach
 * that runs an action on each element in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalveTo.Recruitment.Core.Extensions
{
    public static class Linq
    {
        /// <summary>
        /// Checks every item on the current level before going deeper, then flattens all children
        /// of that level and recurses, so a match higher up wins over a deeper one. A null or empty
        /// level ends the search with default. A match equal to default(T), such as 0 for int,
        /// counts as not found. Because each level is a deferred query, Any, FirstOrDefault and
        /// SelectMany re-run childrenSelector on it.
        /// </summary>
        public static T FirstOrDefaultFromMany<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> childrenSelector, Predicate<T> condition)
        {
            if (source == null || !source.Any())
            {
                return default;
            }

            var found = source.FirstOrDefault(t => condition(t));
            if (!Equals(found, default(T)))
            {
                return found;
            }
            else
            {
                return source.SelectMany(t => childrenSelector(t)).FirstOrDefaultFromMany(childrenSelector, condition);
            }
        }

        /// <summary>
        /// A null source or action throws ArgumentNullException before any element is visited.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            foreach (var element in source)
                action(element);
        }
    }
}
