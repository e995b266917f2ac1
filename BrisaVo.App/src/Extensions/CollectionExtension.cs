/*
 * Emptiness checks that accept null, plus list and sequence helpers over IEnumerable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.App.Extensions
{
    public static class CollectionExtension
    {
        /// <summary>
        /// A null sequence counts as empty, so neither check throws on null.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        public static bool IsNotEmpty<T>(this IEnumerable<T> items)
        {
            return !items.IsEmpty();
        }

        /// <summary>
        /// Adds items in enumeration order and returns the same list, so calls can be chained.
        /// </summary>
        public static IList<T> AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Runs the action at once on each item, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
