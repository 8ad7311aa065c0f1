/*
 * Reads inbound text that is either a literal or a reference beginning with "[MPC." to a context
 * variable. TryResolvePropertyReference matches the reference pattern and looks the property id up
 * in the user's configuration context. ResolveToDecimal and ResolveToBoolean try that first. They
 * then parse the resolved value, or the input itself when it is no resolvable reference, and fall
 * back to the caller's default.
 */
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Utility
{
    public static class InboundPropUtil
    {
        public static bool TryResolvePropertyReference(string input, out bool isProperty, out (string propertyId, string value) result, StateManagement.UserState userState = null)
        {
            // Only text with this prefix is tried against the property regex; anything else is
            // reported as not a property.
            if (StringExt.StartsWith(input, "[MPC."))
            {
                var reference = new RegexLib.WebConfig.RegProperty();
                var matchProperty = reference.Match(input);
                if (matchProperty.Success)
                {
                    // isProperty is true once the pattern matches, even if the variable is then
                    // not found, so callers can tell an unknown reference from plain text.
                    isProperty = true;
                    var propId = matchProperty.Groups["PROPID"].Value;
                    // Without a userState argument, the current one is fetched through
                    // UserState.Get(true).
                    if ((userState ?? StateManagement.UserState.Get(true)).ConfigContext.TryGetContextVariable(propId, out result))
                    {
                        return true;
                    }
                    else
                    {
                        result = (propertyId: propId, value: null);
                        return false;
                    }
                }
            }

            result = (null, null);
            isProperty = false;
            return false;
        }

        public static decimal? ResolveToDecimal(string input, decimal? defaultValue, StateManagement.UserState userState = null)
        {
            static decimal? tryParse(string s, ref decimal? defaultValue)
            {
                if (string.IsNullOrWhiteSpace(s))
                    return defaultValue;

                // A null provider means the current culture, so under en-US "1,234.5" parses as
                // 1234.5, while exponents or currency symbols fall back to the default.
                if (decimal.TryParse(s, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowThousands, null, out var decVal))
                    return decVal;

                return defaultValue;
            }

            if (string.IsNullOrWhiteSpace(input))
                return defaultValue;

            // A matched reference whose variable is missing returns false here. Its raw text,
            // starting with "[", then cannot parse below and yields the default.
            if (TryResolvePropertyReference(input, out var _, out var result, userState))
            {
                return tryParse(result.value, ref defaultValue);
            }
            return tryParse(input, ref defaultValue);
        }

        public static bool? ResolveToBoolean(string input, bool? defaultValue, StateManagement.UserState userState = null)
        {
            static bool? tryParse(string s, ref bool? defaultValue)
            {
                if (string.IsNullOrWhiteSpace(s))
                    return defaultValue;

                // bool.TryParse accepts "true" or "false" in any letter case with surrounding
                // whitespace, so " FALSE " gives false rather than the default.
                if (bool.TryParse(s, out bool boolValue) || s.AreEqual("true"))
                    return boolValue;

                return defaultValue;
            }

            if (string.IsNullOrWhiteSpace(input))
                return defaultValue;

            if (TryResolvePropertyReference(input, out var _, out var result, userState))
            {
                return tryParse(result.value, ref defaultValue);
            }
            return tryParse(input, ref defaultValue);
        }
    }
}
