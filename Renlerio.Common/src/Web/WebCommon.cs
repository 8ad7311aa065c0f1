namespace Renlerio.Common.Web
{
    using Renlerio.Common.Utility;
    using Renlerio.Common.Xml;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;

    /// <summary>
    /// Provides utility methods for encoding, manipulating, and transmitting web resources.
    /// </summary>
    public static class WebCommon
    {
        private static readonly
            Regex _regFindStartHtmlTag = new Regex(@"\<[a-z]+?(?:.*?)\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Each match is an optional tag followed by the text that runs up to the next "&lt;" that
        /// begins something tag-like. Only the VALUE text gets encoded. A "&lt;" that has no
        /// closing "&gt;" after it counts as text.
        /// </summary>
        private static readonly Regex _regNonHtmlMarkup = new Regex(
            @"(</?\w+((\s+\w+(\s*=\s*("".*?""|'.*?'|[^'"">\s]+))?)+\s*|\s*)/?>)?(?'VALUE'([^\<]|\<(?![^\<]+[\>]))*)",
            RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);

        /// <summary>
        /// Indicates whether a string contains an HTML markup tag.
        /// </summary>
        /// <param name="value">The string to test.</param>
        /// <returns>True if the string contains markup, false if otherwise.</returns>
        public static bool ContainsHtmlMarkup(this string value)
        {
            return _regFindStartHtmlTag.IsMatch(value);
        }

        /// <summary>
        /// Encodes a string value only where it is not an HTML or XML tag.
        /// </summary>
        /// <param name="value">The string to encode.</param>
        /// <param name="encodingType">The encoding type to apply.</param>
        /// <returns>The encoded value.</returns>
        public static string EncodeNonMarkup(this string value, EncodingType encodingType = EncodingType.Html)
        {
            // Any encoding type other than Html uses XML encoding.
            MatchEvaluator enc = encodingType == EncodingType.Html
                ? htmlEncodeNonMarkup
                : (MatchEvaluator)xmlEncodeNonMarkup;

            return _regNonHtmlMarkup.Replace(value, enc);
        }

        private static string htmlEncodeNonMarkup(Match match)
        {
            // HTML encoding requires an active HttpContext, because it goes through Server.
            return replaceNonMarkup(match, HttpContext.Current.Server.HtmlEncode);
        }

        private static string xmlEncodeNonMarkup(Match match)
        {
            return replaceNonMarkup(match, XmlCommon.XmlEncode);
        }

        /// <summary>
        /// Decodes a string value only for encoded values which are not HTML or XML tags.
        /// </summary>
        /// <param name="value">The string to decode.</param>
        /// <param name="encodingType">The encoding type to apply.</param>
        /// <returns>The decoded value.</returns>
        public static string DecodeNonMarkup(string value, EncodingType encodingType)
        {
            MatchEvaluator enc = encodingType == EncodingType.Html
                ? htmlDecodeNonMarkup
                : (MatchEvaluator)xmlDecodeNonMarkup;

            return _regNonHtmlMarkup.Replace(value, enc);
        }

        private static string htmlDecodeNonMarkup(Match match)
        {
            return replaceNonMarkup(match, HttpContext.Current.Server.HtmlDecode);
        }

        private static string xmlDecodeNonMarkup(Match match)
        {
            return replaceNonMarkup(match, XmlCommon.XmlDecode);
        }

        private static string replaceNonMarkup(Match match, Func<string, string> enc)
        {
            // The regex can match empty strings between positions, and these produce nothing.
            string result = match.Value;
            int resultLength = result.Length;
            if (resultLength == 0)
            {
                return string.Empty;
            }

            int lengthOffset = 0;

            var sb = new StringBuilder();
            Group g = match.Groups["VALUE"];
            foreach (Capture capture in g.Captures)
            {
                if (capture.Length == 0)
                {
                    continue;
                }

                // Capture indexes are absolute positions in the input, so they are rebased onto
                // the match. The tag text between captures is copied through unchanged.
                int position = capture.Index - match.Index;
                if (position > lengthOffset)
                {
                    sb.Append(result.Substring(lengthOffset, position - lengthOffset));
                }

                sb.Append(enc(capture.Value));
                lengthOffset = position + capture.Length;
            }

            if (lengthOffset < resultLength)
            {
                sb.Append(result.Substring(lengthOffset));
            }

            return sb.ToString();
        }

        /// <summary> Indicates whether the current call is within a web context. </summary>
        /// <returns>True if within a web context; otherwise false.</returns>
        public static bool IsWebContext()
        {
            return HttpContext.Current != null;
        }

        /// <summary> Gets the current session ID. </summary>
        /// <param name="defaultValue"> The value to return if a session does not exist. </param>
        /// <returns> The current session ID. </returns>
        public static string GetSessionId(string defaultValue = "")
        {
            if (HttpContext.Current == null || HttpContext.Current.Session == null)
            {
                return defaultValue;
            }

            return HttpContext.Current.Session.SessionID;
        }

        /// <summary>
        /// Encodes a series of StringPair objects into a querystring value.
        /// </summary>
        /// <param name="qsItems">The items to encode.</param>
        /// <param name="includeQuestionMark"> Indicates whether to include a ? in the returned string. </param>
        /// <returns>A query string value.</returns>
        public static string BuildQueryString(IEnumerable<StringPair> qsItems, bool includeQuestionMark = true)
        {
            // Pairs are joined without a trailing "&". Empty input gives "?" on its own, or ""
            // when no question mark is wanted.
            string qsValue = string.Join(
                "&",
                qsItems.Select(qsItem => string.Format("{0}={1}", UrlEncode(qsItem.First), UrlEncode(qsItem.Second))).
                    ToArray());

            if (!includeQuestionMark)
            {
                return qsValue;
            }

            return "?" + qsValue;
        }

        /// <summary>
        /// Converts a string to its URL encoded version, escaping any odd characters.
        /// </summary>
        /// <param name="value">The input string.</param>
        /// <returns>A URL encoded value.</returns>
        public static string UrlEncode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // A literal "+" is first turned into "%2B", and UrlEncode then encodes that "%" as
            // "%25". For example, "a+b" becomes "a%252Bb". UrlDecode reverses the two steps.
            return HttpUtility.UrlEncode(value.Replace("+", "%2B"));
        }

        /// <summary>
        /// Decodes a string that has been URL encoded using UrlEncode().
        /// </summary>
        /// <param name="value">The input string.</param>
        /// <returns>A decoded value.</returns>
        public static string UrlDecode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // After the outer decode, "%252B" has become "%2B", which is then turned back into
            // "+". Any literal "%2B" in the original text also comes back as "+".
            return HttpUtility.UrlDecode(value).Replace("%2B", "+");
        }

        /// <summary>
        /// Encodes a string value so that it can be used as a URL path, using <see cref="HttpUtility.UrlPathEncode"/>.
        /// </summary>
        /// <param name="value">The input string.</param>
        /// <returns>The URL encoded string.</returns>
        public static string UrlPathEncode(string value)
        {
            return HttpUtility.UrlPathEncode(value);
        }

        /// <summary> Retrieves a value from the query string. </summary>
        /// <param name="name"> The name of the query string parameter. </param>
        /// <param name="defaultValue"> The default value to return if the parameter does not exist. </param>
        /// <returns> The value of the query string parameter. </returns>
        public static string GetQueryStringValue(string name, string defaultValue = null)
        {
            try
            {
                // A missing HttpContext is caught and logged, and the default value is returned.
                return GetQueryStringValue(HttpContext.Current.Request.QueryString, name, defaultValue);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, string.Format("Unable to retrieve QueryString value \"{0}\"", name));
                return defaultValue;
            }
        }

        /// <summary> Retrieves a value from a collection of query string name/value pairs. </summary>
        /// <param name="queryString"> Name/value pairs. </param>
        /// <param name="name"> The name of the query string parameter. </param>
        /// <param name="defaultValue"> The default value to return if the parameter does not exist. </param>
        /// <returns> The value of the query string parameter. </returns>
        public static string GetQueryStringValue(this NameValueCollection queryString, string name, string defaultValue = null)
        {
            string val = queryString.Get(name);

            if (val == null)
            {
                return defaultValue;
            }

            // Values are decoded again, even though ASP.NET has already decoded the query string.
            // This matches the double encoding that UrlEncode produces.
            return UrlDecode(val);
        }

        /// <summary>
        /// Gets an integer value from the query string using a given range of values.
        /// </summary>
        /// <param name="queryString">Name/value query string pairs.</param>
        /// <param name="name">The name of the query string parameter.</param>
        /// <param name="defaultValue">The default value to return if the parameter does not exist.</param>
        /// <param name="minValue">The minimum value allowed.</param>
        /// <param name="maxValue">The maximum value allowed.</param>
        /// <returns>The value of the query string parameter.</returns>
        public static int GetQueryStringValueInt(
            this NameValueCollection queryString, string name, int defaultValue, int minValue, int maxValue)
        {
            string value = GetQueryStringValue(queryString, name, string.Empty);
            int result;
            if (!int.TryParse(value, out result))
            {
                return defaultValue;
            }

            // An out-of-range number is clamped to the range rather than replaced by the default.
            // For example, 500 with a range of 1 to 100 gives 100.
            return result.ToRange(minValue, maxValue);
        }

        /// <summary> Gets a Boolean value from query string. </summary>
        /// <param name="queryString"> Name/value query string pairs. </param>
        /// <param name="name"> The name of the query string parameter. </param>
        /// <param name="defaultValue"> The default value to return if the parameter does not exist. </param>
        /// <returns> The value of the query string parameter. </returns>
        public static bool GetQueryStringValueBool(NameValueCollection queryString, string name, bool defaultValue)
        {
            // Only the integer 1 is true. "true" falls back to the default, and any other integer,
            // such as 2, gives false.
            string value = GetQueryStringValue(queryString, name, defaultValue ? "1" : "0");
            int tmpVal;
            if (!int.TryParse(value, out tmpVal))
            {
                return defaultValue;
            }

            return 1 == tmpVal;
        }

        /// <summary>
        /// Combines a string and many relative paths into a single URI.
        /// </summary>
        /// <param name="baseUri">The base URI to combine with relative paths.</param>
        /// <param name="relativePaths">The relative paths to combine with the base URI.</param>
        /// <returns>A Uri object containing the full path of the combined paths.</returns>
        public static string UriCombine(string baseUri, params string[] relativePaths)
        {
            var uri = new Uri(baseUri, UriKind.RelativeOrAbsolute);
            return UriCombine(uri, relativePaths);
        }

        /// <summary>
        /// Combines a <see cref="Uri"/> and many relative paths into a single URI.
        /// </summary>
        /// <param name="baseUri">The base URI to combine with relative paths.</param>
        /// <param name="relativePaths">The relative paths to combine with the base URI.</param>
        /// <returns>A Uri object containing the full path of the combined paths.</returns>
        public static string UriCombine(Uri baseUri, params string[] relativePaths)
        {
            Uri result = baseUri;
            if (relativePaths != null)
            {
                // Each path is joined with exactly one slash; for example, "a/" plus "/b" gives
                // "a/b". Null paths are skipped.
                string baseString = result.IsAbsoluteUri ? result.AbsoluteUri : result.OriginalString;
                result = new Uri(
                    relativePaths.Aggregate(
                        baseString,
                        (current, path) =>
                        (path != null)
                            ? string.Format(
                                "{0}/{1}", current.TrimEnd(new[] { '/' }), path.TrimStart(new[] { '/' }))
                            : current),
                    UriKind.RelativeOrAbsolute);
            }

            if (!result.IsAbsoluteUri)
            {
                return result.OriginalString;
            }

            return result.AbsoluteUri;
        }

        /// <summary> Get the Key's value from the Request context.  </summary>
        /// <param name="key"> The Key to find. </param>
        /// <param name="defaultValue"> The default value to return if the Key is not found. </param>
        /// <returns> The value for the requested key. </returns>
        public static string GetRequestValue(string key, string defaultValue = null)
        {
            try
            {
                return HttpContext.Current.Request[key] ?? defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts an HttpRequest's QueryString object into a Dictionary structure with all String comparisons case-insensitive.
        /// </summary>
        /// <param name="queryString">The NameValueCollection to convert into a case-insensitive dictionary.</param>
        /// <returns>A Dictionary of the query string.</returns>
        public static Dictionary<string, string> ToDictionary(this NameValueCollection queryString)
        {
            return ToDictionary(queryString, null);
        }

        /// <summary>
        /// As ToDictionary, with the given key comparer; null keeps the case-insensitive one.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this NameValueCollection queryString, IEqualityComparer<string> comparer)
        {
            // Later keys that differ only in case overwrite earlier ones. Entries with null keys,
            // from values that have no "=", are dropped.
            var dict = new Dictionary<string, string>(comparer ?? StringComparer.InvariantCultureIgnoreCase);

            foreach (string key in queryString.AllKeys)
            {
                if (key == null)
                {
                    continue;
                }

                string val = queryString[key];
                dict[key] = val;
            }

            return dict;
        }

        /// <summary>
        /// Replaces all newline, Linefeed, and Carriage Return characters with an HTML BR.
        /// </summary>
        /// <param name="value">The string to make replacements in.</param>
        /// <returns>The modified string.</returns>
        public static string ReplaceLineBreaksWithBR(this string value)
        {
            bool replaced;
            return ReplaceLineBreaksWithBR(value, out replaced);
        }

        /// <summary>
        /// Replaces all newline, Linefeed, and Carriage Return characters with an HTML BR.
        /// </summary>
        /// <param name="value">The string to make replacements in.</param>
        /// <param name="replaced">This out parameter is set to true if line break substitutions were made.</param>
        /// <returns>The modified string.</returns>
        public static string ReplaceLineBreaksWithBR(this string value, out bool replaced)
        {
            replaced = false;

            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder();

            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];
                if (ch == '\r')
                {
                    builder.Append("<br/>");
                    replaced = true;
                    // An \r\n pair produces a single <br/>, while a lone \r or \n each produce
                    // one.
                    if ((i + 1) < value.Length && value[i + 1] == '\n')
                    {
                        i++; // If an \r\n combination is found then advance past
                    }
                }
                else if (ch == '\n')
                {
                    builder.Append("<br/>");
                    replaced = true;
                }
                else
                {
                    builder.Append(ch);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Replaces all string occurences for <b>Space Space</b> with <b>Space &amp;nbsp;</b>.
        /// </summary>
        /// <param name="str"> The string to modify. </param>
        /// <returns> The string with substitutions made. </returns>
        public static string PreserveSpaces(string str)
        {
            // Only the second space of each pair is replaced. For example, four spaces give "
            // &nbsp; &nbsp;".
            return str == null ? null : str.Replace("  ", " &nbsp;");
        }

        /// <summary>
        /// Gets the MIME type for a given extension (with preceding '.') or 'application/octet-stream' if not a known extension.
        /// </summary>
        /// <param name="extension">Extension (with preceding '.') for a given type or 'application/octet-stream' if not known.</param>
        /// <returns>Returns the applicable MIME type.</returns>
        public static string GetKnownMimeType(string extension)
        {
            // A null extension throws. Matching ignores case, and the leading dot is required.
            switch (extension.ToLowerInvariant())
            {
                case ".doc":
                case ".dot":
                    return "application/msword";
                case ".docx":
                    return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case ".dotx":
                    return "application/vnd.openxmlformats-officedocument.wordprocessingml.template";
                case ".html":
                    return "text/html";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".mdb":
                    return "application/vnd.ms-access";
                case ".pdf":
                    return "application/pdf";
                case ".ppt":
                case ".pot":
                    return "application/vnd.ms-powerpoint";
                case ".potx":
                    return "application/vnd.openxmlformats-officedocument.presentationml.template";
                case ".pptx":
                    return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                case ".txt":
                    return "text/plain";
                case ".xls":
                case ".xlt":
                    return "application/vnd.ms-excel";
                case ".xlsx":
                    return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case ".xltx":
                    return "application/vnd.openxmlformats-officedocument.spreadsheetml.template";
                case ".xml":
                    return "text/xml";
                case ".zip":
                    return "application/zip";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
