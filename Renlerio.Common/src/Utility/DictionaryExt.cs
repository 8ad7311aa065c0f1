/*
 * Dictionary lookup with a fallback value, and building a CaseInsensitiveDictionary from any
 * sequence through key and element selector functions.
 */
using System.Collections.Generic;

namespace Renlerio.Core.Utility.Collections {

    /// <summary>
    /// Extension methods on a Dictionary
    /// </summary>
    public static class DictionaryExt {

        /// <summary>
        /// Returns the value with the key, if not found returns the specified default value 
        /// </summary>
        public static TResult SafeGetValue<TKey, TResult>(this Dictionary<TKey, TResult> dict, TKey key, TResult defaultValue) {
            TResult value;
            // A missing key returns the fallback instead of throwing. A null dict, or a null key,
            // still throws from the TryGetValue call.
            if (!dict.TryGetValue(key, out value)) {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Returns the value with the key, if not found returns the specified default value 
        /// </summary>
        public static TResult SafeGetValue<TKey, TResult>(this Dictionary<TKey, TResult> dict, TKey key) {
            // Falls back to default(TResult), which is null for reference types and zero or its
            // equivalent for value types. A stored default and a missing key therefore look the
            // same.
            return dict.SafeGetValue(key, default(TResult));
        }

        /// <summary>
        /// Creates a Dictionary&lt;TKey, TValue&gt; from an IEnumerable&lt;T&gt; according to a specified key selector 
        /// function.  This CaseInsensitiveDictionary is a wrapper around the 
        /// Dictionary&lt;String, TElement&gt; that ignores the case for all keys.
        /// </summary>
        public static CaseInsensitiveDictionary<TElement> ToCaseInsensitiveDictionary<TSource, TElement>(this IEnumerable<TSource> source,
                                                                                                 System.Func<TSource, string> fnKey,
                                                                                                 System.Func<TSource, TElement> fnElement) {
            if (source == null) {
                throw new System.ArgumentNullException("source", "Source cannot be NULL.");
            }

            if (fnKey == null) {
                throw new System.ArgumentNullException("fnKey", "Key function cannot be NULL.");
            }

            if (fnElement == null) {
                throw new System.ArgumentNullException("fnElement", "Element function cannot be NULL.");
            }

            // Items go in one at a time with Add, calling fnKey and then fnElement for each item
            // in source order. An exception from either function or from Add stops the loop, and
            // no partial result is returned.
            CaseInsensitiveDictionary<TElement> result = new CaseInsensitiveDictionary<TElement>();
            foreach (TSource item in source) {
                result.Add(fnKey(item), fnElement(item));
            }

            return result;
        }

    }

}
