/*
 * Builds small HTML fragments from strings and normalizes phone numbers. FormatHtmlElement and
 * FormatCompositeImage assemble markup in a StringBuilder through addAttrToMarkup, which
 * HTML-encodes each value. FormatHtmlElement puts the input either in a chosen value attribute
 * (src, href or onclick) or into the encoded element contents. The phone helpers share one regex
 * built by getPhoneNumberMatch: extractDigits collects its DIGIT captures, getFormat picks a
 * pattern by digit count, and applyFormat fills that pattern's '@' slots in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Utility {
    public static class StringFormatter {
        public enum HtmlElement_IMG_ValueAttr {
            src,
            onclick
        }

        public enum HtmlElement_A_ValueAttr {
            href,
            onclick
        }


        /// <summary>
        /// NotSpecified, CropToArea and CropToElement are aliases with the same values as None,
        /// CropArea and CropElementName, so each pair compares equal.
        /// </summary>
        public enum CompositeImage_ValueOverrideProperty {
            None,
            CompositionName,
            CropArea,
            CropElementName,
            SmartCrop,
            SmartCropThreshold,
            Style,
            NotSpecified = None,
            CropToArea = CropArea,
            CropToElement = CropElementName
        }
        public const string HtmlElementTag_Img  = "img";
        public const string HtmlElementTag_A    = "a";
        public const string HtmlElementTag_P    = "p";
        public const string HtmlElementTag_Span = "span";
        public const string HtmlElementTag_Div  = "div";

        /// <summary>
        /// Tag names that FormatHtmlElement accepts, compared case-insensitively; any other
        /// non-empty tag makes it throw.
        /// </summary>
        public static readonly string[] ValidHtmlElementTags = new string[] {
            HtmlElementTag_Img, HtmlElementTag_A, HtmlElementTag_P, HtmlElementTag_Span, HtmlElementTag_Div
        };

        public const string HtmlElementAttrib_Class     = "class";
        public const string HtmlElementAttrib_Style     = "style";
        public const string HtmlElementAttrib_Width     = "width";
        public const string HtmlElementAttrib_Height    = "height";
        public const string HtmlElementAttrib_Target    = "target";
        public const string HtmlElementAttrib_Src       = "src";
        public const string HtmlElementAttrib_OnClick   = "onclick";
        public const string HtmlElementAttrib_Contents = "contents";
        public const string HtmlElementAttrib_ValueAttribute = "valueAttribute";
        public const string HtmlElementAttrib_IsFormat = "isFormat";
        /// <summary>
        /// Keys that FormatHtmlElement reads as instructions and never writes out as attributes.
        /// </summary>
        public static readonly string[] NonAttributes = new string[] {
            HtmlElementAttrib_Contents, HtmlElementAttrib_ValueAttribute
        };

        public static string FormatCompositeImage(this string input, string compositionName, string queryString, string style) {
            // The t value is the current tick count, so each call yields a different URL;
            // queryString is inserted as given and is only HTML-encoded along with the rest of the
            // URL when it is written.
            string url = string.Format("/renlerio/configurator/handlers/Imaging.ashx?{0}&t={1}", queryString, DateTime.Now.Ticks);

            StringBuilder sb = new StringBuilder();
            // Starts with a bare ci attribute; each following attribute is added only when its
            // value is not null, empty or whitespace, so a blank style or alt is left out.
            sb.Append("<img ci");

            addAttrToMarkupConditional(sb, "composition", compositionName);
            addAttrToMarkupConditional(sb, HtmlElementAttrib_Src, url);
            addAttrToMarkupConditional(sb, "alt", input);
            addAttrToMarkupConditional(sb, HtmlElementAttrib_Style, style);

            sb.Append(" />");
            return sb.ToString();
        }

        public static string FormatHtmlElement(this string input, string tagName = null, Dictionary<string, object> attributes = null, bool fromDesigner = false) {
            // With no tag, the input is returned exactly as given, without encoding.
            if (string.IsNullOrEmpty(tagName)) {
                return input;
            }
            if (!ValidHtmlElementTags.Contains(tagName, StringComparer.InvariantCultureIgnoreCase)) {
                throw new ArgumentException(string.Format(@"Invalid HTML Element: ""{0}""", tagName));
            }
            // Unless fromDesigner is set, the output always carries an empty isFormat attribute;
            // when a dictionary is passed, the key is added to the caller's own dictionary.
            if (!fromDesigner) {
                if (attributes == null) {
                    attributes = new Dictionary<string, object>() {
                        { HtmlElementAttrib_IsFormat, string.Empty }
                    };
                } else if (!attributes.ContainsKey(HtmlElementAttrib_IsFormat)) {
                    attributes.Add(HtmlElementAttrib_IsFormat, string.Empty);
                }
            }

            // Copied on each call because the img and a branches add the chosen value attribute
            // (and target, for onclick anchors) to the excluded names, so a dictionary entry
            // cannot write that attribute a second time.
            List<string> nonAttrs = new List<string>(NonAttributes);
            bool selfClosing = false;
            object valueAttr;
            string valueAttrName = null;
            string contents = input;
            // Example: input "x.png" with tag img and no valueAttribute gives <img src="x.png"
            // isFormat="" />. Tags p, span and div set no value attribute, so the input becomes
            // the encoded contents.
            switch (tagName.ToLowerInvariant()) {
                case HtmlElementTag_Img:
                    selfClosing = true;
                    
                    valueAttr = getAttr(attributes, HtmlElementAttrib_ValueAttribute) ?? HtmlElement_IMG_ValueAttr.src;
                    // A valueAttribute of onclick, given as the enum or as its text, puts the
                    // input in onclick; any other value, with src passed as the default, puts it
                    // in src.
                    valueAttrName = valueAttr.ToString().ToEnumValue<HtmlElement_IMG_ValueAttr>(HtmlElement_IMG_ValueAttr.src) == HtmlElement_IMG_ValueAttr.onclick ? HtmlElementAttrib_OnClick : HtmlElementAttrib_Src;
                    nonAttrs.Add(valueAttrName);
                    break;
                case HtmlElementTag_A:
                    valueAttr = getAttr(attributes, HtmlElementAttrib_ValueAttribute) ?? HtmlElement_A_ValueAttr.href;
                    // For onclick, href is set to an empty string, which allowEmptyValue lets
                    // through as href=""; if fromDesigner is set and no dictionary was given,
                    // setAttr does nothing and no href is written.
                    if (valueAttr.ToString().ToEnumValue<HtmlElement_A_ValueAttr>(HtmlElement_A_ValueAttr.href) == HtmlElement_A_ValueAttr.onclick) {
                        valueAttrName = HtmlElementAttrib_OnClick;
                        
                        // an onclick anchor must NOT have an href
                        setAttr(attributes, "href", string.Empty);

                        nonAttrs.Add(HtmlElementAttrib_Target);
                    } else {
                        valueAttrName = "href";
                    }
                    nonAttrs.Add(valueAttrName);

                    // Link text comes from the contents attribute when that is non-empty;
                    // otherwise it comes from the input, which then also fills href or onclick.
                    contents = (string)getAttr(attributes, HtmlElementAttrib_Contents);
                    if (string.IsNullOrEmpty(contents)) {
                        contents = input;
                    }
                    break;
                default:
                    break;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<");
            sb.Append(tagName);
            // The value attribute is written first, even when the input is empty.
            if (valueAttrName != null) {
                addAttrToMarkup(sb, valueAttrName, input);
            }
            if (attributes != null) {
                foreach (var kvp in attributes) {
                    // Excluded names are matched case-sensitively, unlike the tag check.
                    if (!nonAttrs.Contains(kvp.Key)) {
                        object value = kvp.Value;
                        // Empty values (see IsEmptyHtmlAttributeValue) are dropped except for href
                        // and isFormat; all other values are written through ToString and encoded.
                        if (allowEmptyValue(kvp.Key) || !IsEmptyHtmlAttributeValue(value)) {
                            addAttrToMarkup(sb, kvp.Key, value.ToString());
                        }
                    }
                }
            }
            // Only img is self-closing; other tags get encoded contents and a closing tag spelled
            // with the caller's casing.
            if (selfClosing) {
                sb.Append(" />");
            } else {
                sb.Append(">");
                sb.Append(HttpUtility.HtmlEncode(contents));
                sb.Append("</");
                sb.Append(tagName);
                sb.Append(">");
            }
            return sb.ToString();
        }

        public static string UnformatHtmlElement(string input) {
            return input;
        }
        
        /// <summary>
        /// Returns null both for a missing key and for a null dictionary, so callers can fall back
        /// with ??.
        /// </summary>
        private static object getAttr(Dictionary<string, object> attributes, string attrName) {
            object result;
            if ((attributes == null) || ! attributes.TryGetValue(attrName, out result)) {
                return null;
            }
            return result;
        }
        
        private static void setAttr(Dictionary<string, object> attributes, string attrName, object value) {
            if (attributes != null) {
                attributes[attrName] = value;
            }
        }
        private static bool allowEmptyValue(string attrName) {
            return attrName == "href"
                || attrName == HtmlElementAttrib_IsFormat
                ;
        }

        private static void addAttrToMarkupConditional(StringBuilder sb, string attrName, string value, bool encodeValue = true) {
            if (string.IsNullOrWhiteSpace(value)) {
                return;
            }
            addAttrToMarkup(sb, attrName, value, encodeValue);
        }

        private static void addAttrToMarkup(StringBuilder sb, string attrName, string value, bool encodeValue = true) {
            sb.Append(" ");
            sb.Append(attrName);
            sb.Append("=\"");
            sb.Append(encodeValue ? HttpUtility.HtmlEncode(value) : value);
            sb.Append("\"");
        }

        /// <summary>
        /// Counts null, an empty string and an empty Unit as empty; a whitespace-only string is not
        /// empty here, though addAttrToMarkupConditional treats it as blank.
        /// </summary>
        public static bool IsEmptyHtmlAttributeValue(object value) {
            if (value == null) {
                return true;
            }
            if (value is string
                    && string.IsNullOrEmpty((string)value)) {
                return true;
            }
            if (value is System.Web.UI.WebControls.Unit) {
                if (((System.Web.UI.WebControls.Unit)value).IsEmpty) {
                    return true;
                }
            }
            return false;
        }
        
        #region PHONE NUMBER FORMATTING
        /// <summary>
        /// Accepted separators, matched ordinally; the empty string joins the digit groups with
        /// nothing between them.
        /// </summary>
        private static readonly string[] _validSeparators = new string[] { "-", ".", " ", string.Empty };
        public static string FormatPhoneNumber(this string input, bool allowAlpha = false, string separator = null) {
            Match m = getPhoneNumberMatch(input, allowAlpha);
            if (m == null || ! m.Success) {
                return input;
            }

            // The separator is checked only after a match, so text that is not a phone number
            // comes back unchanged even with an invalid separator.
            if ((separator != null) && ! _validSeparators.Contains(separator, StringComparer.Ordinal)) {
                throw new ArgumentException(string.Format(@"Invalid separator: ""{0}""", separator));
            }

            string digits = extractDigits(m);
            // Example: "555.123.4567" gives digits 5551234567, which formats as "(555) 123-4567"
            // with no separator, or as "555 123 4567" with " ".
            string formatted = formatDigits(digits, separator);
            return formatted;
        }
        public static string UnformatPhoneNumber(string input, bool allowAlpha = false) {
            Match m = getPhoneNumberMatch(input, allowAlpha);
            if (m == null || ! m.Success) {
                return input;
            }

            // NOTE: if <allowAlpha=true>, digits may include alpha characters
            string digits = extractDigits(m);
            // Returns only the captured characters, with every separator removed.
            return digits;
        }

        public static bool IsPhoneNumber(string input, bool allowAlpha = false) {
            Match m = getPhoneNumberMatch(input, allowAlpha);
            return m != null && m.Success;
        }

        private static Match getPhoneNumberMatch(string input, bool allowAlpha) {
            if (input == null) {
                return null;
            }
            string pattern;
            if (allowAlpha) {
                // The whole string must hold exactly 7, 10 or 11 digit characters: 7 are required,
                // then an optional group of 3 or 4, with any run of other characters allowed
                // before, between and after them. Input with 8, 9 or 12 digits fails because the
                // trailing part cannot consume a digit.
                pattern = @"
^
# first 7 digits:
([^a-zA-Z0-9]*(?'DIGIT'[a-zA-Z0-9])){7}

# optionally 3-4 more, for a total of 10-11 digits:
(([^a-zA-Z0-9]*(?'DIGIT'[a-zA-Z0-9])){3,4})?

[^a-zA-Z0-9]*
$";
            } else {
                pattern = @"
^
# first 7 digits:
([^0-9]*(?'DIGIT'[0-9])){7}

# optionally 3-4 more, for a total of 10-11 digits:
(([^0-9]*(?'DIGIT'[0-9])){3,4})?

[^0-9]*
$";
            }
            // ExplicitCapture leaves DIGIT as the only capturing group, and
            // IgnorePatternWhitespace makes the line breaks and # comments in the pattern inert.
            return Regex.Match(input, pattern, RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);
        }

        private static string extractDigits(Match phoneNumberMatch) {
            // The one DIGIT group, repeated across iterations, keeps one capture per character, in
            // input order.
            CaptureCollection digitCaptures = phoneNumberMatch.Groups["DIGIT"].Captures;

            char[] digits = new char[digitCaptures.Count];
            int i = 0;
            foreach (Capture cap in digitCaptures) {
                digits[i++] = cap.Value[0];
            }

            return new string(digits);
        }

        private static string formatDigits(string digits, string separator = null) {
            // The regex limits digits to 7, 10 or 11 characters, and getFormat has a pattern for
            // each of those lengths.
            string format = getFormat(digits.Length, separator);
            if (format == null) {
                return null;
            }
            return applyFormat(digits, format);
        }

        private static string getFormat(int length, string separator) {
            string format = null;
            if (separator == null) {
                switch (length) {
                case 7:
                    format = "@@@-@@@@";
                    break;
                case 10:
                    format = "(@@@) @@@-@@@@";
                    break;
                case 11:
                    format = "@ (@@@) @@@-@@@@";
                    break;
                }
            } else {
                switch (length) {
                case 7:
                    format = string.Format("@@@{0}@@@@", separator);
                    break;
                case 10:
                    format = string.Format("@@@{0}@@@{0}@@@@", separator);
                    break;
                case 11:
                    format = string.Format("@{0}@@@{0}@@@{0}@@@@", separator);
                    break;
                }
            }

            return format;
        }        

        private static string applyFormat(string digits, string format) {
            char[] chars = new char[format.Length];
            int i = 0;
            for (int j = 0; j < format.Length; j++)  {
                char c = format[j];
                char nextChar;
                if (c == '@') {
                    // Each '@' takes the next character, and the format has as many '@' as
                    // digits.Length, so i ends exactly at the end; letters allowed by allowAlpha
                    // are upper-cased.
                    char digit = digits[i++];
                    nextChar = char.ToUpperInvariant(digit);
                } else {
                    nextChar = c;
                }
                chars[j] = nextChar;
            }
            return new string(chars);
        }
        #endregion
    }
}
