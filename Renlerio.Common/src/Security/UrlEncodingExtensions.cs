/*
 * Converts bytes to and from URL-safe Base64. The '+' and '/' characters become '-' and '_' and
 * the padding is dropped, then all of this is reversed on decode.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Renlerio.Common.Security
{
    public static class UrlEncodingExtensions
    {
        [SuppressMessage("Renlerio_CodeAnalysis","MIDATIA001:AvoidStringReturningPropertiesForNonStringClasses", Justification = "This is a hash and is mean to be returned as a string.")]
        public static string EncodeSafeBase64(this byte[] nonceValue)
        {
            if (nonceValue == null) throw new ArgumentNullException(nameof(nonceValue));
            // For example, 16 bytes give 24 Base64 characters ending in ==, which shrink to 22.
            return Convert.ToBase64String(nonceValue).Replace("=", "").Replace("/", "_").Replace("+", "-");
        }

        public static byte[] DecodeSafeBase64(this string nonceValue)
        {
            // Empty or whitespace text also throws ArgumentNullException, not only null.
            if (string.IsNullOrWhiteSpace(nonceValue)) throw new ArgumentNullException("nonceValue");

            // Pads the text to a multiple of four: 22 characters get (4 - 2) % 4 = 2 '=' signs,
            // and 24 characters get none.
            string urlDecodedString = nonceValue.PadRight(nonceValue.Length + (4 - nonceValue.Length % 4) % 4, '=').Replace("_", "/").Replace("-", "+");
            return Convert.FromBase64String(urlDecodedString);
        }
    }
}
