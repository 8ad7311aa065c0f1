/*
 * A random nonce with an expiry. The sized constructor fills a byte buffer from a cryptographic
 * random generator and sets the expiry; EncodedNonce converts between those bytes and URL-safe
 * Base64 text through UrlEncodingExtensions.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using Renlerio.Common.Utility;

namespace Renlerio.Common.Security
{
    public sealed class Nonce
    {
        #region Fields

        /// <summary>
        /// Stays null after the parameterless constructor until EncodedNonce is set; reading
        /// EncodedNonce before then throws ArgumentNullException.
        /// </summary>
        private byte[] _nonceValue;

        #endregion

        #region Properties

        [SuppressMessage("Renlerio_CodeAnalysis","MIDATIA001:AvoidStringReturningPropertiesForNonStringClasses", Justification = "This is a hash and is mean to be returned as a string.")]       
        public string EncodedNonce
        {
            get { return _nonceValue.EncodeSafeBase64(); }
            set
            {
                try
                {
                    // Malformed text becomes InvalidOperationException. Null or whitespace text
                    // throws ArgumentNullException from DecodeSafeBase64, and that exception is
                    // not wrapped.
                    _nonceValue = value.DecodeSafeBase64();
                }
                catch (FormatException e)
                {
                    throw new InvalidOperationException("Unexpected error: Cannot deserialize.", e);
                }
            }
        }

        /// <summary>
        /// Defaults to the moment of creation, so a nonce made with the parameterless constructor
        /// sits at its expiry time at once.
        /// </summary>
        public DateTimeOffset Expiration { get; set; } = DateTimeOffset.UtcNow;

        #endregion

        #region Constructors

        public Nonce()
        {
        }

        public Nonce(TimeSpan expirationFromNow, int byteLength = 16)
        {
            // Lifetimes over 15 minutes and buffers under 16 bytes are refused; exactly 15 minutes
            // and exactly 16 bytes are allowed.
            if (expirationFromNow > TimeSpan.FromMinutes(15))
            {
                throw new ArgumentException("expirationFromNow must be lesser than or equal to 15 minutes.");
            }
            if (byteLength < 16)
            {
                throw new ArgumentException("byteLength must be greater than or equal to 16.");
            }

            _nonceValue = new byte[byteLength];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(_nonceValue);
            }
            // The expiry is measured from after the random bytes are generated.
            Expiration = DateTimeOffset.UtcNow + expirationFromNow;
        }

        #endregion
    }
}
