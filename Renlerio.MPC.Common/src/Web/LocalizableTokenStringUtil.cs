/*
 * Turns a display value into its final text in two steps. First, a value starting with ':' is
 * looked up in a StringCacheEntry by the text after the colon. Then, if a callback is given,
 * tokens in the result are replaced through TokenString. The generic overloads do the same but
 * pass a caller state to the callback, and the data-object overloads unpack the bundle, treating a
 * null bundle as no strings and no callback.
 */
using System.Diagnostics.CodeAnalysis;
using Renlerio.Common.Utility;
using JetBrains.Annotations;
using Log = Renlerio.Common.Utility.Log;

namespace Renlerio.MPC.Common.Web
{
    public static class LocalizableTokenStringUtil
    {
        #region Resolve

        public static string Resolve([CanBeNull]string value, [CanBeNull]StringCacheEntry strings = null, TokenStringCallback callback = null)
        {
            return resolve(value, strings, callback);
        }

        public static string Resolve([CanBeNull]string value, LocalizableTokenStringData data)
        {            
            return (data == null) ? resolve(value, strings: null, callback: null)
                                  : resolve(value, data.Strings, data.Callback);
        }

        static string resolve(string value, [CanBeNull]StringCacheEntry strings, [CanBeNull]TokenStringCallback callback)
        {
            // Null, empty or whitespace values, and calls with neither strings nor callback, come
            // back unchanged; the whitespace test also ensures value[0] exists for the first
            // localize call.
            if (!string.IsNullOrWhiteSpace(value) && (strings != null || callback != null))
            {
                value = localize(value, strings);

                if (callback != null)
                {
                    value = new TokenString(localize(value, strings)).PerformReplacement(callback);
                }
            }

            return value;
        }

        #endregion


        #region Resolve<T>

        public static string Resolve<T>([CanBeNull]string value, [CanBeNull]StringCacheEntry strings = null, [CanBeNull]TokenStringCallback<T> callback = null, T state = default)
        {
            return resolve(value, strings, callback, state);
        }

        public static string Resolve<T>([CanBeNull]string value, LocalizableTokenStringData<T> data)
        {
            return (data == null) ? resolve<T>(value, strings: null, callback: null, state: default)
                                  : resolve(value, data.Strings, data.Callback, data.State);
        }

        static string resolve<T>(string value, [CanBeNull]StringCacheEntry strings, [CanBeNull]TokenStringCallback<T> callback, T state)
        {
            // Same guard as the non-generic resolve; state is only used when a callback is
            // present.
            if (!string.IsNullOrWhiteSpace(value) && (strings != null || callback != null))
            {
                value = localize(value, strings);

                if (callback != null)
                {                    
                    value = new TokenString(localize(value, strings)).PerformReplacement(callback, state);
                }
            }

            return value;
        }

        #endregion


        #region localize

        /// <returns>
        /// Returns the localized string when 'strings' is given and the value starts with ':'; otherwise returns the original 'value' parameter.
        /// </returns>
        static string localize(string value, StringCacheEntry strings)
        {
            // With a table, ':Save' looks up key 'Save', while 'Save' or any value with no table
            // is returned as is; a key missing from the entry yields its '#MISSING (Save)' text
            // rather than an exception.
            return (strings != null && value[0] == ':') ? strings[value.Substring(1)]
                                                        : value;
        }

        #endregion
    }
}
