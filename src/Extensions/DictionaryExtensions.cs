/*
 * Provides null-tolerant dictionary reads and writes, plus conversion of key-value pairs back into
 * a Dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InstallerAPI.MefImpl;

namespace InstallerAPI.Extensions
{
    public static class DictionaryExtensions
    {
        public static TValue GetValueIfKeyNotNull<TKey, TValue>
        (
            this IDictionary<TKey, TValue> source,
            TKey key,
            TValue defaultValue = default
        )
        {
            try
            {
                // Dictionary lookups throw ArgumentNullException on a null key, so a null key
                // returns defaultValue before any lookup. For a value-type key this test is always
                // false.
                if (key == null)
                    return defaultValue;
            }
            catch (Exception exception) when (exception.IsOverallHandledException())
            {
                ExceptionExtensions.HandleException(exception, Mef.GetService<Common.IEngineWrapper>(),
                                                     @"GetValueIfKeyNotNull: " + typeof(TKey).FullName + @" is not Nullable.");
            }

            return source.GetValueOrDefault(key, defaultValue);
        }

        public static TValue GetValueOrDefault<TKey, TValue>
        (
            this IDictionary<TKey, TValue> source,
            TKey key,
            TValue defaultValue = default
        )
        {
            // TryGetValue sets value to default(TValue) on a miss, so the explicit defaultValue is
            // returned instead. A null source also gives defaultValue.
            var value = defaultValue;

            return !(source?.TryGetValue(key, out value) ?? false)
                ? defaultValue
                : value;
        }

        public static void AddValueOrOverride<TKey, TValue>
        (
            this IDictionary<TKey, TValue> source,
            TKey key,
            TValue value
        )
        {
            // Replaces the value for an existing key and adds it otherwise, so no duplicate-key
            // exception is raised.
            if (source.ContainsKey(key))
                source[key] = value;
            else
                source.Add(key, value);
        }

        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>
        (
            this IEnumerable<KeyValuePair<TKey, TValue>> source
        )
        {
            // Both overloads throw ArgumentException on duplicate keys, as LINQ ToDictionary does.
            return source.ToDictionary(EqualityComparer<TKey>.Default);
        }

        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>
        (
            this IEnumerable<KeyValuePair<TKey, TValue>> source,
            IEqualityComparer<TKey> comparer
        )
        {
            return source.ToDictionary(pair => pair.Key, pair => pair.Value, comparer);
        }
    }
}
