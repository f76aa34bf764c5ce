/*
 * Applies actions and predicates to sequences, reporting InvalidOperationException to the engine
 * and returning an empty result. It also orders items by where their keys appear in another
 * sequence. The true and false checks all run through ApplyAction. OrderLike builds a
 * key-to-position map with CreateOrderDictionary and sorts by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InstallerAPI.MefImpl;

namespace InstallerAPI.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ApplyAction<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Reuses the projecting overload. Because closure defaults to true, the results are
            // listed at once, which is what makes action run.
            source.ApplyAction(element =>
            {
                if (action == null)
                    return false;

                action(element);

                return true;
            });
        }

        public static IEnumerable<TU> ApplyAction<T, TU>(this IEnumerable<T> source, Func<T, TU> action,
                                                         bool closure = true)
        {
            if (source == null || action == null)
                return Enumerable.Empty<TU>();

            try
            {
                // The copy is taken inside the try, so an InvalidOperationException from
                // enumerating the source, such as a collection changed mid-enumeration, is caught
                // below.
                var projection = source.ToList().Select(action);

                // With closure false the projection stays deferred, so action runs only when the
                // caller enumerates, outside this try.
                return closure ? projection.ToList() : projection;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                invalidOperationException.HandleException(Mef.GetService<Common.IEngineWrapper>(), @"ApplyAction");

                return Enumerable.Empty<TU>();
            }
        }

        public static bool IsTrueForAll<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            // Example: for 1, 2, 3 with x > 1 the results are false, true, true, so IsTrueForAll
            // and IsFalseForAll are false and both Any checks are true. An empty source makes both
            // All checks true.
            return source.AllIs(true, predicate);
        }

        public static bool IsTrueForAny<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            return source.AnyIs(true, predicate);
        }

        public static bool IsFalseForAll<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            return source.AllIs(false, predicate);
        }

        public static bool IsFalseForAny<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            return source.AnyIs(false, predicate);
        }

        public static IOrderedEnumerable<T> OrderLike<T, TKey>
        (
            this IEnumerable<T> source,
            IEnumerable<TKey> order,
            Func<T, TKey> keySelector
        )
        {
            var orderDictionary = CreateOrderDictionary(order);

            // OrderBy is stable, so unknown keys, all at int.MaxValue, keep their source order.
            // For example, order b, a with item keys a, c, b gives b, a, c.
            return source.OrderBy(item => GetItemOrder(orderDictionary, keySelector, item));
        }

        /// <summary>
        /// Create a Dictionary with unique keys from sequence. 
        /// Like Dictionary.ToDictionary but the latest duplicate key's value will be used instead of exception.
        /// </summary>
        public static Dictionary<TKey, int> CreateOrderDictionary<TKey>(IEnumerable<TKey> order)
        {
            // Each element takes the next position; for order a, b, a the map holds a as 2 and b
            // as 1. A null entry throws ArgumentNullException from the dictionary indexer.
            var position = 0;

            return order.ToDictionaryDistinct(key => key, key => position++);
        }

        private static int GetItemOrder<T, TKey>
        (
            IDictionary<TKey, int> orderDictionary,
            Func<T, TKey> keySelector,
            T item
        )
        {
            var key = keySelector(item);

            // Null keys get int.MaxValue without reaching the dictionary.
            return orderDictionary.GetValueIfKeyNotNull(key, int.MaxValue);
        }

        /// <summary>
        /// Create a Dictionary with unique keys from sequence.
        /// Like Dictionary.ToDictionary but the latest duplicate key's value will be used instead of exception.
        /// </summary>
        /// <param name="keyComparer">Custom equality comparer for the key type. Set to null to use the standard.</param>
        private static Dictionary<TKey, TValue> ToDictionaryDistinct<T, TKey, TValue>
        (
            this IEnumerable<T> source,
            Func<T, TKey> keySelector,
            Func<T, TValue> valueSelector,
            IEqualityComparer<TKey> keyComparer = null
        )
        {
            keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
            var dictionary = new Dictionary<TKey, TValue>(keyComparer);

            foreach (var item in source)
            {
                var key = keySelector(item);
                var value = valueSelector(item);

                dictionary[key] = value;
            }

            return dictionary;
        }

        private static bool AllIs<T>(this IEnumerable<T> source, bool isValue, Predicate<T> predicate)
        {
            // The predicate runs on every element before All or Any, with no early exit. A null
            // source or predicate gives false.
            return source != null && predicate != null &&
                   source.ApplyAction(predicate.Invoke)
                         .All(predicateResult => predicateResult == isValue);
        }

        private static bool AnyIs<T>(this IEnumerable<T> source, bool isValue, Predicate<T> predicate)
        {
            return source != null && predicate != null &&
                   source.ApplyAction(predicate.Invoke)
                         .Any(predicateResult => predicateResult == isValue);
        }
    }
}
