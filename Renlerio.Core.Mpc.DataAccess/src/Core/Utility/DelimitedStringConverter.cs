/*
 * Parses a string of key/value pairs into a CaseInsensitiveDictionary. pairDelimiter separates the
 * pairs, and the first itemDelimiter in each pair separates its key from its value.
 */
using System;
using System.Diagnostics;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.Core.Utility {
    [DebuggerStepThrough]
    public static class DelimitedStringConverter {

        public static CaseInsensitiveDictionary<string> ToDictionary(string src, char pairDelimiter, char itemDelimiter) {
            var pairs = src.Split(new[] { pairDelimiter });
            var result = new CaseInsensitiveDictionary<string>(pairs.Length);
            foreach (var pair in pairs) {
                var ignoreCaseItemIndex = pair.IndexOf(itemDelimiter);
                // Pairs without itemDelimiter are skipped. Keys and values are trimmed, a value
                // may itself contain itemDelimiter, and a repeated key overwrites the earlier one.
                // For example, "a=1; b = x=y;c" with ';' and '=' gives a → 1 and b → x=y.
                if (ignoreCaseItemIndex >= 0) {
                    var key = pair.Substring(0, ignoreCaseItemIndex).Trim();
                    var value = pair.Substring(ignoreCaseItemIndex + 1).Trim();
                    result[key] = value;
                }
            }
            return result;
        }

    }

}
