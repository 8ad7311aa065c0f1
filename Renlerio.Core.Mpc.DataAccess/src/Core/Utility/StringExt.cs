/*
 * Extension and helper methods for strings: case-insensitive comparisons, replacement, Base64
 * conversion, slicing and splitting, SecureString conversion, enum parsing through
 * XmlEnumAttribute names, group splitting and masking of key=value pairs. Most comparisons ignore
 * case under the invariant culture, while IndexOf, IsInText and Extract use the current culture.
 * Several helpers, notably the Base64 ones, report failure by returning their input unchanged
 * rather than throwing. The only shared state is a static Base64 regex. StringWriterWithEncoding
 * lets a StringWriter report an encoding other than UTF-16.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// The debugger steps over these methods rather than into them.
    /// </summary>
    [DebuggerStepThrough]
    public static class StringExt
    {
        
        #region Comparisons

        public static bool AreEqual(this string s1, string s2)
        {
            // Invariant culture, ignoring case. Two nulls count as equal, while a null and a
            // non-null string do not; IsEqualTo below behaves the same way.
            return (string.Compare(s1, s2, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        public static bool IsEqualTo(this string s1, string s2)
        {
            return (string.Compare(s1, s2, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        public static bool IsEqualToAny(this string s1, IEnumerable<string> candidates)
        {
            // True when any candidate equals s1 ignoring case. Null candidates are compared like
            // any other string, but a null list throws.
            return candidates.Any(s => s.IsEqualTo(s1));
        }

        public static bool IsNullOrWhitespace(this string s)
        {
            // True for null, for empty text, and for text made only of whitespace characters.
            return ((s == null) || !s.Any(c => !Char.IsWhiteSpace(c)));
        }

        /// <summary>
        /// Determines whether a string begins with another string.
        /// </summary>
        /// <param name="source">The String to search.</param>
        /// <param name="value">The String to seek.</param>
        /// <remarks>
        /// <para>This method performs a culture-invariant, case-insensitive string comparison.</para>
        /// </remarks>
        public static bool StartsWith(string source, string value)
        {
            // Unlike string.StartsWith, an empty value gives false here, as does a null or empty
            // source.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(value))
            {
                return false;
            }
            return source.StartsWith(value, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Determines whether this string instance begins with another specified string.
        /// </summary>
        /// <param name="source">The String to search.</param>
        /// <param name="value">The String to seek.</param>
        /// <param name="startIndex">The search string starting position.</param>
        /// <remarks>
        /// <para>This method performs a linquistic, case-insensitive string comparison.</para>
        /// </remarks>
        public static bool StartsWith(this string source, string value, int startIndex)
        {
            // Index 0 takes the simpler overload, which has the same rule for empty values.
            if (startIndex == 0) return StartsWith(source, value);

            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(value))
            {
                return false;
            }
            // Example: source "abcdef" and value "DEF" at index 3 compares "def" with "DEF" and
            // matches. At index 4 it would need 4 + 3 = 7 characters out of 6, so it returns
            // false.
            if (startIndex + value.Length > source.Length)
            {
                // Not enough chars left on the source to match
                return false;
            }

            // Compares value.Length characters of source, starting at startIndex, with the whole
            // of value.
            return CultureInfo.InvariantCulture.CompareInfo.Compare(source, startIndex, value.Length, value, 0, value.Length, CompareOptions.IgnoreCase) == 0;
        }

        /// <summary>
        /// Determines whether a String instance ends with another string.
        /// </summary>
        /// <param name="source">The String to search.</param>
        /// <param name="value">The String to seek.</param>
        /// <remarks>
        /// <para>This method performs a culture-invariant, case-insensitive string comparison.</para>
        /// </remarks>
        public static bool EndsWith(string source, string value)
        {
            // A null or empty value on either side returns false, so an empty suffix never
            // matches.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(value))
            {
                return false;
            }
            return source.EndsWith(value, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool EndsWithAny(this string source, string[] values)
        {
            // Null entries in values fail the EndsWith check and are skipped.
            if (string.IsNullOrEmpty(source) || values == null || values.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < values.Length; i++)
            {
                if (EndsWith(source, values[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Initializes a new instance of the CompareInfo.IndexOf()
        /// using the current culture and the case-insensitve, linguistic compare option.
        /// </summary>
        /// <param name="source">The String to search.</param>
        /// <param name="value">The String to seek.</param>
        /// <remarks>
        /// <para>This method performs a linquistic, case-insensitive string comparison.</para>
        /// </remarks>
        public static int IndexOf(string source, string value)
        {
            // Uses the current culture, unlike the invariant comparisons above; null arguments
            // throw from CompareInfo.IndexOf.
            return CultureInfo.CurrentCulture.CompareInfo.IndexOf(source, value, CompareOptions.IgnoreCase);
        }

        public static bool Contains(this string source, string value, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            // A null source gives false instead of throwing.
            return (source != null && source.IndexOf(value, comparison) >= 0);
        }

        public static bool Contains(this string s, string value, bool ignoreCase)
        {
            // Ordinal comparison, case-sensitive unless ignoreCase is set; a null s throws.
            return s.IndexOf(value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Initializes a new instance of the CompareInfo.IndexOf()
        /// using the current culture and the case-insensitve, linguistic compare option.
        /// </summary>
        /// <param name="source">The String to search.</param>
        /// <param name="value">The String to seek.</param>
        /// <remarks>
        /// <para>This method performs a linquistic, case-insensitive string comparison.</para>
        /// <para>This method returns bool based on IndexOf() >= 0.</para>
        /// </remarks>
        public static bool IsInText(string source, string value)
        {
            // Same current-culture, case-insensitive search as IndexOf, so null arguments throw
            // here too.
            return IndexOf(source, value) >= 0;
        }

        #endregion

        #region replacement methods

        /// <summary> The string without any of the given characters; null stays null. </summary>
        public static string RemoveChars(this string s, params char[] chars)
        {
            if (s == null) return null;
            // Example: "a-b_c".RemoveChars('-', '_') gives "abc", and passing no chars copies the
            // string unchanged.
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (Array.IndexOf(chars, c) < 0) sb.Append(c);
            }
            return sb.ToString();
        }

        public static string Replace(this string source, string oldValue, string newValue, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            // Delegates to the generic overload with a function that ignores its state and always
            // returns newValue.
            return source.Replace<object>(oldValue, state => newValue, null, comparison);
        }

        public static string Replace<T>(this string source, string oldValue, Func<T, string> newValue, T state, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            // A null or empty oldValue returns source untouched. An empty match would never
            // advance the cursor and the loop would not end.
            if (string.IsNullOrEmpty(oldValue)) return source;

            int startIndex = source.IndexOf(oldValue, comparison);
            if (-1 == startIndex)
                return source;

            StringBuilder builder = new StringBuilder();

            int cursor = 0;
            // Matches are replaced left to right without overlap. In "aXbxc" with "x" replaced by
            // "-", the match at index 1 appends "a-" and resumes at 2, the match at 3 appends
            // "b-", and the remaining "c" is appended last, giving "a-b-c".
            while (-1 != startIndex)
            {
                builder.Append(source.Substring(cursor, startIndex - cursor));
                // newValue runs once per match with the same state, so it can return different
                // text each time.
                builder.Append(newValue(state));

                startIndex += oldValue.Length;
                cursor = startIndex;

                startIndex = source.IndexOf(oldValue, startIndex, comparison);
            }
            builder.Append(source.Substring(cursor));

            return builder.ToString();
        }

        #endregion

        #region encoding/decoding methods

        public static string Base64Encode(this string source)
        {
            // Defaults to UTF-8.
            return Base64Encode(source, Encoding.UTF8);
        }

        public static string Base64Encode(string source, Encoding encoding)
        {
            try
            {
                // Any failure, including a null source, returns the source itself, so a failed
                // encode looks like a successful call.
                byte[] bytes = encoding.GetBytes(source);
                return Convert.ToBase64String(bytes);
            }
            catch (Exception)
            {
                return source;
            }
        }

        public static string Base64Encode(string source, int startIndex, int count)
        {
            return Base64Encode(source, Encoding.UTF8, startIndex, count);
        }

        public static string Base64Encode(string source, Encoding encoding, int startIndex, int count)
        {
            try
            {
                // Sizes the buffer from only the characters between startIndex and startIndex +
                // count. A slice out of range throws, and the whole source is then returned.
                int bytesCount = encoding.GetByteCount(source.ToCharArray(), startIndex, count);
                byte[] bytes = new byte[bytesCount];
                encoding.GetBytes(source, startIndex, count, bytes, 0);
                return Convert.ToBase64String(bytes);
            }
            catch (Exception)
            {
                return source;
            }
        }

        public static string Base64Decode(this string source)
        {
            // Decodes the bytes as UTF-8.
            return StringExt.Base64Decode(source, Encoding.UTF8);
        }

        public static string Base64Decode(string source, Encoding encoding)
        {
            try
            {
                // Text that is not valid Base64, or null, comes back unchanged.
                byte[] bytes = Convert.FromBase64String(source);
                return encoding.GetString(bytes);
            }
            catch (Exception)
            {
                return source;
            }
        }

        #endregion

        #region misc. string routines

        /// <summary> The GUID the text holds, or null when it holds none. </summary>
        public static Guid? ParseNullableSafe(this string source)
        {
            return Guid.TryParse(source, out var value) ? value : (Guid?)null;
        }

        public static string Extract(this string source, string prefix, string suffix, string defaultValue = null)
        {
            if (source == null)
                return defaultValue;

            // A null or empty prefix makes the result start at index 0.
            int prefixLength = (prefix == null) ? 0 : prefix.Length;
            int prefixIndex = 0;

            CompareInfo compareInfo = CultureInfo.CurrentCulture.CompareInfo;

            if (prefixLength > 0)
            {
                prefixIndex = compareInfo.IndexOf(source, prefix, CompareOptions.IgnoreCase);
                // A missing prefix returns defaultValue.
                if (-1 == prefixIndex) return defaultValue;
            }

            // The suffix is searched only after the prefix, and a missing suffix means the text
            // runs to the end. Example: "Name=[Bob];" with "[" and "]" gives prefixIndex 5 and
            // suffixIndex 9, so Substring(6, 3) returns "Bob".
            int suffixIndex = (string.IsNullOrEmpty(suffix)) ? source.Length : compareInfo.IndexOf(source, suffix, prefixIndex + prefixLength, CompareOptions.IgnoreCase);
            if (-1 == suffixIndex) suffixIndex = source.Length;

            return source.Substring(prefixIndex + prefixLength, suffixIndex - (prefixIndex + prefixLength));
        }

        /// <summary> string.Format with this string as the format, e.g. "to {0}".FormatWith(path). </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            // A format such as "{1}" with only one argument throws FormatException.
            return string.Format(format, args);
        }

        public static string Left(this string source, int length)
        {
            // A null source throws; a length at or beyond the string's length returns it whole.
            if (source.Length > length)
                return source.Substring(0, length);

            return source;
        }

        public static string Right(this string source, int length)
        {
            // Takes the last length characters, so "abcdef".Right(2) gives "ef".
            if (source.Length > length)
                return source.Substring(source.Length - length, length);

            return source;
        }

        /// <summary>
        /// Drops single ampersands used as accelerator marks and turns a doubled ampersand into
        /// one.
        /// </summary>
        public static string RemoveAccelerators(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            StringBuilder builder = new StringBuilder(text.Length);

            int i = 0;
            // At least one character is present here because empty text returned early.
            do
            {
                char c = text[i];
                if (c != '&')
                {
                    builder.Append(c);
                }
                else if (i + 1 < text.Length)
                {
                    // A lone '&' is dropped. A '&' that is the last character is dropped too,
                    // since there is no following character to check.
                    char next = text[i + 1];

                    if (next == '&')
                    {
                        builder.Append('&');
                        // Skips the second '&' of the pair. Example: "Save && &Exit" gives "Save &
                        // Exit".
                        i++;
                    }
                }
                i++;
            } while (i < text.Length);

            return builder.ToString();
        }

        public static string Repeat(this string value, int count)
        {
            // A count of zero or less returns value unchanged rather than an empty string.
            // "ab".Repeat(3) gives "ababab".
            if (string.IsNullOrEmpty(value) || count <= 0)
                return value;

            StringBuilder builder = new StringBuilder(value.Length * count);

            for (int i = 0; i < count; i++)
            {
                builder.Append(value);
            }

            return builder.ToString();
        }

        public static string TrimSlash(this string source)
        {
            if (string.IsNullOrEmpty(source))
                return source;

            // Removes every trailing forward or back slash, not just one; leading slashes stay.
            return source.TrimEnd('/', '\\');
        }

        /// <summary>
        /// Splits up a fixed length string into a series of strings of the given length.
        /// Useful for splitting up strings for blob uploads.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string[] Split(this string source, int length)
        {
            // length must be positive even for null or empty text. A null source then yields a
            // one-element array whose element is null.
            if (length <= 0)
                throw new ArgumentOutOfRangeException("length", "Length must be positive");

            // Create an array with a single empty string
            if (source == null) return new string[1];

            // return a value with no splits
            if (source.Length == 0)
                return new[] { string.Empty };
            
            // A length greater than the string returns it whole; an equal length goes through the
            // loop and gives the same single item.
            if (length > source.Length)
                return new[] { source };

            int index = 0;
            int charIndex = 0;
            // The array holds the full chunks plus one for any remainder. "abcdefg" with length 3
            // gives 2 + 1 = 3 items: "abc", "def" and "g".
            var items = new string[(source.Length / length) + ((source.Length % length) > 0 ? 1 : 0)];
            while (index < items.Length)
            {
                items[index++] = charIndex + length > source.Length ?
                    source.Substring(charIndex) :
                    source.Substring(charIndex, length);
                charIndex += length;
            }
            return items;
        }
        #endregion
    

    
    /// <summary>
    /// Splits a string by a prefix where the string itself becomes the first
    /// entry in the return result. Meaning:
    /// 
    /// "one.two.three".SplitFor(".") returns ["one",".two",".three"];
    /// </summary>
    /// <param name="source"></param>
    /// <param name="eachPrefix"></param>
    /// <returns></returns>
        public static IEnumerable<string> SplitFor(this string source, string eachPrefix)
        {
            // Because the method is an iterator, these checks run only when enumeration starts.
            if (source == null) throw new ArgumentNullException("source");
            if (eachPrefix == null) throw new ArgumentNullException("eachPrefix");
            if (eachPrefix.Length == 0) throw new ArgumentException("eachPrefix may not be empty", "eachPrefix");

            int sourceLen = source.Length, prefixLen = eachPrefix.Length;
            int pos = 0, prevPos = 0;

            while (pos != -1)
            {
                // Each search starts one prefix length past the start of the previous piece, so a
                // prefix at index 0 does not yield an empty first entry; ".a.b" gives ".a" and
                // ".b".
                int searchFrom = prevPos + prefixLen;
                // For an empty source the first search is skipped, and one empty string is
                // yielded.
                pos = searchFrom >= sourceLen ? -1
                    : source.IndexOf(eachPrefix, searchFrom, StringComparison.InvariantCulture);
                // For "one.two.three" the searches find 3, then 7, then -1, and the last find ends
                // the loop after yielding ".three".
                yield return pos != -1 ? source.Substring(prevPos, pos - prevPos) : source.Substring(prevPos);
                prevPos = pos;
            }
        }

        /// <summary>
        /// Appends a range of items to a string builder
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="items"></param>
        public static void AppendRange(this StringBuilder sb, IEnumerable<string> items)
        {
            // A null items throws, while null entries append nothing.
            foreach (var item in items)
                sb.Append(item);
        }
        

    #region secure string helpers


    /// <summary>
    /// Converts a Secure string to a regular string
    /// </summary>
    /// <param name="src"></param>
    /// <returns></returns>
    [SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public static string ConvertToUnsecureString(this SecureString src)
    {
        // Copies the secret into an unmanaged UTF-16 buffer, reads it back as an ordinary managed
        // string, and wipes and frees the buffer in finally. The returned string is not protected
        // the way the SecureString was.
        if (src == null)
            throw new ArgumentNullException("src");

        //need to use marshal and ptr to call .net ondemand services
        SecurityPermission securityPermission = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
        // The assert covers the unmanaged-code permission that the Marshal calls below require.
        securityPermission.Assert();

        var stringPointer = IntPtr.Zero;
        try
        {
            //get a pointer to an unmanaged string 
            stringPointer = Marshal.SecureStringToGlobalAllocUnicode(src);
            return Marshal.PtrToStringUni(stringPointer);
        }
        finally
        {
            //It uses the GlobalAlloc() Windows API function internally to allocate the unmanaged memory. This buffer must be freed to avoid leaking memory. 
            Marshal.ZeroFreeGlobalAllocUnicode(stringPointer);
        }
    }

    /// <summary>
    /// Converts a string to a SecureString
    /// </summary>
    /// <param name="src"></param>
    /// <returns></returns>
    /// <remarks>
    /// There is no way to get a Secure String from an existing String for security purposes.
    /// <see cref="http://msdn.microsoft.com/en-us/library/system.security.securestring.aspx"/>
    /// </remarks>
    public static unsafe SecureString ConvertToSecureString(this string src)
    {
        // Pins src so its characters can be copied straight into the SecureString without an
        // intermediate array.
        if (src == null)
            throw new ArgumentNullException("src");

        fixed (char* pSrc = src)
        {
        var secureString = new SecureString(pSrc, src.Length);
        // Callers can read or dispose the result but cannot append to it or clear it.
        secureString.MakeReadOnly();
        return secureString;
        }
    }
    #endregion

    #region "enum extensions"

    /// <summary>
    /// Converts a string to an enumeration value of a given type,
    /// taking into account the XmlEnumAttribute values.
    /// </summary>
    /// <typeparam name="T">Enumeration type</typeparam>
    /// <param name="value">Enumeration string value to transform</param>
    /// <param name="defaultValue">If nothing matches return default value</param>
    /// <param name="ignoreCase"></param>
    /// <returns></returns>
    public static T ToEnumValue<T>(this string value, T defaultValue = default(T), bool ignoreCase = false)
    {
        
        bool success = false;
        Type t = typeof(T);

        // Null, empty or whitespace input returns defaultValue without parsing.
        if (string.IsNullOrWhiteSpace(value))
            return defaultValue;

        T res = defaultValue;
        try
        {
            // Enum.Parse accepts member names and numeric text, so "5" parses even when no member
            // has that value. Other unknown text throws ArgumentException, which is caught here.
            res = (T)Enum.Parse(t, value, ignoreCase);
            success = true;
        }
        catch (ArgumentException) { }

        if (!success)
        {
            // check for a matching XmlEnum attribute value 
            FieldInfo[] fields = t.GetFields();
            // Fallback scan over the enum's public fields, comparing each XmlEnumAttribute name
            // while ignoring case regardless of ignoreCase. The first match wins, and no match
            // leaves defaultValue. Example: a member marked [XmlEnum("in-progress")] is found from
            // "IN-PROGRESS".
            foreach (FieldInfo field in fields)
            {
                XmlEnumAttribute[] attr = (XmlEnumAttribute[])field.GetCustomAttributes(typeof (XmlEnumAttribute), false);

                if (attr.Length > 0)
                {
                    string xmlName = attr[0].Name;

                    if (xmlName.IsEqualTo(value))
                    {
                        // The fields are static, so the argument passed to GetValue is not used.
                        res = (T) field.GetValue(t);
                        break;
                    }
                }
            }
        }

        return res;
    }
    
    /// <summary>
    /// Return the string representation for an enum value that takes into account XmlAttributes
    /// </summary>
    /// <param name="enum"></param>
    /// <returns></returns>
    public static string ToStringValue(this Enum @enum)
    {
        // Looks up the member named by the value's text. Combined flag values and undefined
        // numbers have no such member and fall back to ToString.
        var mi = @enum.GetType().GetMember(@enum.ToString());
        if (mi.Length > 0)
        {
            var attrs = mi[0].GetCustomAttributes(typeof (XmlEnumAttribute), false);

            // Returns the declared XmlEnumAttribute name, which ToEnumValue can parse back.
            if (attrs.Length > 0)
                return ((XmlEnumAttribute) attrs[0]).Name;
        }

        return @enum.ToString();
    }

    #endregion

    /// <summary>
    /// Accepts groups of four Base64 characters, with an optional last group ending in "==" or "=".
    /// "abcd" and "ab==" match, but "abc" does not.
    /// </summary>
    static readonly Regex _base64RegEx = new Regex(@"^(?:[A-Za-z0-9+/]{4})*(?:[A-Za-z0-9+/]{2}==|[A-Za-z0-9+/]{3}=|[A-Za-z0-9+/]{4})?$");

        /// <summary>
        /// Determines if we have a valid base64 string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsBase64(this string value)
        {
            // Only outer whitespace is trimmed, so inner spaces or line breaks fail the match; a
            // null value throws.
            return _base64RegEx.IsMatch(value.Trim());
        }

        /// <summary>
        /// Truncates a string if it exceeds a certain length optionally adding
        /// a suffix such as ellipses.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="maxLength"></param>
        /// <param name="suffixIfTruncated"></param>
        /// <returns></returns>
        public static string TruncateTo(this string s, int maxLength, string suffixIfTruncated = "")
        {
            // A null suffix is rejected even when no truncation would happen.
            if (suffixIfTruncated == null)
                throw new ArgumentNullException(nameof(suffixIfTruncated));
            if (maxLength < 0)
                throw new ArgumentOutOfRangeException(nameof(maxLength), "maxLength must not be negative");

            if (s == null) return null;
            if (s.Length > maxLength)
            {
                // The suffix counts toward maxLength: "Hello World" with 8 and "..." gives
                // "Hello...", exactly 8 characters. When maxLength is shorter than the suffix, as
                // with 2, the text is cut to "He" with no suffix.
                if (maxLength >= suffixIfTruncated.Length)
                {
                    return s.Substring(0, maxLength - suffixIfTruncated.Length) + suffixIfTruncated;
                }
                else
                {
                    return s.Substring(0, maxLength);
                }
            }
            return s;
        }

        /// <summary>
        /// Un-encodes a Unicode encoded string that uses 
        /// the \u#### (4 hex digits) format.
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string FromUnicodeEncodedString(this string src)
        {
            var parts = new string[src.Length / 6];
            int offset = 0;
            int index = 0;
            while (offset < src.Length)
            {
                int codePoint = int.Parse(
                    src.Substring(offset + 2, 4), // \ u # # # #
                    System.Globalization.NumberStyles.HexNumber);
                parts[index] = char.ConvertFromUtf32(codePoint);
                offset += 6;
                index++;
            }
            return string.Join(string.Empty, parts);
        }

        /// <summary>
        /// Splits a source string into matched and non-matched segments. This function
        /// can be used to separate matched sections (groups) from unmatched results at any level
        /// based on a supplied group prefix and suffix.
        /// 
        /// This function allows for:
        /// - Multi-level splits
        /// - Non-matched grouping (optional)
        /// - Removal of empty entries from the result (optional)
        /// 
        /// For example, the following code:
        /// 
        /// var result = "this has a {subgroup} test".SplitGroups('{','}');
        /// 
        /// Returns a list of 
        /// 
        /// - "subgroup" (Group - True, Level 0)
        /// 
        /// You can include non-matched entries like this:
        /// 
        /// var result = "this has a {subgroup} test".SplitGroups('{','}', StringSplitGroupOptions.IncludeNonMatches);
        /// 
        /// And now you include non-matches:
        /// 
        /// - "this has a " (Group - False, L0)
        /// - "subgroup" (Group - True, L0)
        /// - " test" (Group - False, L0)
        /// 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="prefix">The starting point for a group. For example, this could be the { in {group} or the [ in [group]</param>
        /// <param name="suffix">The end point for a group. For example, when using {group} that would be the }.</param>
        /// <param name="options">Indicate whether you want to include the non-matches in the results or remove empty strings</param>
        /// <remarks>
        /// It's because sometimes you also need the non-grouped data or empty groups.
        /// </remarks>
        public static IList<SplitGroupMatch> SplitGroups(this string source, char prefix, char suffix, StringSplitGroupOptions options = StringSplitGroupOptions.None)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            List<SplitGroupMatch> parts = new List<SplitGroupMatch>();			
            // Holds the index of every prefix still open, so the innermost group is always closed
            // first.
            Stack<int> stack = new Stack<int>();
            // When prefix and suffix are the same character, it opens a group only while none is
            // open and otherwise closes one, so "|a|" yields "a".
            bool isActualSuffix = prefix == suffix;

            int start = 0;
            // With IncludeNonMatches, "x{a}y{b}" gives "x", the group "a", "y" and the group "b".
            // Nothing trailing is added because the string ends on a suffix.
            bool isIncludeNonMatches = options.HasFlag(StringSplitGroupOptions.IncludeNonMatches);
            bool isRemoveEmpties = options.HasFlag(StringSplitGroupOptions.RemoveEmptyEntries);
            bool isExcludeNested = options.HasFlag(StringSplitGroupOptions.ExcludeNestedItems);

            for (int i = 0; i < source.Length; i++)
            {
                char currentChar = source[i];
                if (currentChar == prefix && 
                    (!isActualSuffix || stack.Count == 0))  // Optional suffix
                {                    
                    if (isIncludeNonMatches)
                    {
                        // Text since the last closed group is captured as a non-match before each
                        // new prefix; a prefix at index 0 has no leading text to capture.
                        if ((i > 0 && parts.Count == 0) || (i != start))
                        {
                            var match = source.Substring(start, i - start);
                            if (!string.IsNullOrEmpty(match) || !isRemoveEmpties) // skip empty                            
                                parts.Add(new SplitGroupMatch(match, false, stack.Count)); // Capture leading                            
                        }
                    }                    
                    stack.Push(i);
                }
                else if (currentChar == suffix && stack.Count > 0)
                {
                    // Groups are added when they close, at the depth left after the pop. In
                    // "{a{b}}" the inner "b" comes first at level 1, then "a{b}" at level 0.
                    int groupBegin = stack.Pop() + 1;
                    int groupEnd = i;
                    var match = source.Substring(groupBegin, groupEnd - groupBegin);
                    // ExcludeNestedItems keeps only the groups that close at level 0.
                    if ((!string.IsNullOrEmpty(match) || !isRemoveEmpties) && (!isExcludeNested || stack.Count == 0)) // skip empty and nested
                        parts.Add(new SplitGroupMatch(match, true, stack.Count));	// Capture the matched group
                    // Only a closing suffix moves start, so non-match text always begins right
                    // after the last closed group.
                    start = i + 1;  // Reset the starting point
                }
            }
            // Adds the text after the last closed group, or the whole string when no group closed.
            // Its level counts the prefixes left unclosed.
            if (isIncludeNonMatches && start != source.Length)
            {
                // Capture any trailing
                var match = source.Substring(start, source.Length - start);
                if (!string.IsNullOrEmpty(match) || !isRemoveEmpties) // skip empty
                    parts.Add(new SplitGroupMatch(match, false, stack.Count));
            }

            return parts;
        }

        /// <summary>
        /// Options for the SplitGroups function
        /// </summary>
        [Flags]
        public enum StringSplitGroupOptions
        {
            /// <summary>
            /// Flags combine with |, for example IncludeNonMatches | RemoveEmptyEntries.
            /// </summary>
            None = 0,

            /// <summary>
            /// Return non-matching strings with Group=False
            /// </summary>
            IncludeNonMatches = 0x01,

            /// <summary>
            /// Remove strings with 0 length
            /// </summary>
            RemoveEmptyEntries = 0x02,

            /// <summary>
            /// Return only the outermost groups, not the groups nested inside them
            /// </summary>
            ExcludeNestedItems = 0x04
        }

        /// <summary>
        /// Breaks a multi-line string into lines and produces
        /// an enumerator that you can use with foreach.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static IEnumerable<string> EnumLines(this string s)
        {
            // A null string yields an empty sequence instead of throwing; the check runs when
            // enumeration starts.
            if (s == null)
                yield break;

            // ReadLine splits on CR, LF or CRLF, and a final line break adds no empty entry, so
            // "a", CRLF, "b", LF gives "a" and "b". Lines are read lazily as the caller iterates.
            using (var reader = new StringReader(s))
            {
                bool eos = false;
                while (!eos)
                {
                    var line = reader.ReadLine();
                    eos = (line == null);
                    if (!eos) yield return line;
                }
            }
        }

        /// <summary>
        /// Replaces one or more key/value pairs with a mask value.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="keys">A list of key values you want to mask. Sample: Password, Pwd</param>
        /// <param name="mask"></param>
        /// <returns></returns>
        /// <remarks>
        /// Parses a string looking for specific key= values and replaces the value of the key
        /// with a mask value. To replace multiple keys, pass multiple key values.
        /// 
        /// Example: Password=PWD;User=fred;Pwd=PWD
        /// 
        /// Call:
        /// result = StringExt.MaskKeyValueString(result, new string[] { "Password", "Pwd" },"******");
        /// 
        /// Result:
        /// result = "Password=******;User=fred;Pwd=******";
        /// </remarks>
        public static string MaskKeyValueString(string text, IList<string> keys, string mask = "******")
        {
            // The keys are joined into one alternation and placed in the pattern as written. The
            // captured value is everything after '=' up to whitespace or ';'. Matching is
            // case-sensitive and not tied to the start of a word, so the key "Pwd" also masks
            // "MyPwd=x".
            string expr = "(?:" + string.Join("|", keys) + ")+=([^\\s\\;]+)";

            var res = new StringBuilder(text);
            var regEx = new Regex(expr);
            var matches = regEx.Matches(text);

            // Works from the last match backwards so that earlier match indexes stay valid when
            // the mask and the value differ in length.
            for (var x = matches.Count - 1; x > -1; x--)
            {
                var match = matches[x];
                if (match.Groups.Count == 2)
                {
                    var group = match.Groups[1];
                    res.Remove(group.Index, group.Length);
                    res.Insert(group.Index, mask);
                }
            }

            return res.ToString();
        }
    }

    /// <summary>
    /// Returns a StringWriter that overrrides the default encoding
    /// </summary>
    /// <remarks>
    /// By default StringWriter uses UTF-16 for output which can cause
    /// issues with XML generation especially. This encoding allows you
    /// to specify any text writer encoding.
    /// </remarks>
    [DebuggerStepThrough]
    public class StringWriterWithEncoding : StringWriter
    {
        /// <summary>
        /// Only the reported Encoding changes; the text is still held as UTF-16 characters. An
        /// XmlWriter or XmlSerializer writing here names the reported encoding in its declaration.
        /// </summary>
        public StringWriterWithEncoding(Encoding encoding)
        {
            Encoding = encoding;
        }

        public StringWriterWithEncoding(StringBuilder sb, Encoding encoding)
            : base(sb)
        {
            Encoding = encoding;
        }

        public override Encoding Encoding { get; }
    }

}
