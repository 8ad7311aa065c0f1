/*
 * Encrypts and decrypts strings with AES and carries the ciphertext as Base64 text. The key and IV
 * come from the caller or, when omitted, from the built-in pair in Key and IV. Encrypt writes the
 * string through a BinaryWriter, so the ciphertext carries a length prefix that Decrypt's
 * ReadString depends on; the two methods must stay paired. The Try variants wrap both, report
 * failure as false and hand back the input unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Renlerio.Common.Utility
{
    public static class StringEncryptor
    {
        /// <summary>
        /// Decoded from Base64 on every access, so each use gets a new array.
        /// </summary>
        static byte[] Key => Convert.FromBase64String("BASE64_AES_KEY_PLACEHOLDER");
        static byte[] IV => Convert.FromBase64String("BASE64_AES_IV_PLACEHOLDER");
          
        /// <summary>
        /// Any exception, such as a key of the wrong size, gives false with result set to the
        /// unchanged input.
        /// </summary>
        public static bool TryEncrypt(this string s, out string result)
        {
            try
            {
                result = Encrypt(s);
                return true;
            }
            catch (Exception)
            {
                result = s;
                return false;
            }
        }

        public static bool TryEncrypt(this string s, byte[] key, byte[] iv, out string result)
        {
            try
            {
                result = Encrypt(s, key, iv);
                return true;
            }
            catch (Exception)
            {
                result = s;
                return false;
            }
        }

        public static string Encrypt(this string src, byte[] key = null, byte[] iv = null)
        {
            // Null and empty strings are returned without encryption, and Decrypt returns them
            // unchanged in the same way.
            if (string.IsNullOrEmpty(src)) return src;

            key = key ?? Key;
            iv = iv ?? IV;

            // Aes.Create defaults to CBC mode with PKCS7 padding. The key must be 16, 24 or 32
            // bytes and the IV 16 bytes.
            Aes csp = Aes.Create();
            byte[] encrypted;

            using (MemoryStream ms = new MemoryStream())
            using (CryptoStream cs = new CryptoStream(ms, csp.CreateEncryptor(key, iv), CryptoStreamMode.Write))
            using (BinaryWriter sw = new BinaryWriter(cs))
            {
                // BinaryWriter writes a 7-bit encoded length followed by the UTF-8 bytes. "abc"
                // becomes 4 bytes, padded to one 16-byte block, which is 24 Base64 characters.
                sw.Write(src);
                // The last padded block reaches ms only when the final block is flushed, so
                // ToArray must come after this call.
                cs.FlushFinalBlock();
                encrypted = ms.ToArray();

                sw.Close();
            }

            return Convert.ToBase64String(encrypted);

        }

        public static bool TryDecrypt(this string s, out string result)
        {
            try
            {
                result = Decrypt(s);
                return true;
            }
            catch (Exception)
            {
                result = s;
                return false;
            }
        }

        public static bool TryDecrypt(this string s, byte[] key, byte[] iv, out string result)
        {
            try
            {
                result = Decrypt(s, key, iv);
                return true;
            }
            catch (Exception)
            {
                result = s;
                return false;
            }
        }

        public static string Decrypt(this string src, byte[] key = null, byte[] iv = null)
        {
            if (string.IsNullOrEmpty(src)) return src;

            key = key ?? Key;
            iv = iv ?? IV;

            Aes csp = Aes.Create();
            string decrypted;
            // Text that is not Base64 throws FormatException here. A wrong key or IV usually fails
            // later, on the padding, with CryptographicException.
            byte[] decodedString = Convert.FromBase64String(src);

            using (MemoryStream ms = new MemoryStream(decodedString))
            using (CryptoStream cs = new CryptoStream(ms, csp.CreateDecryptor(key, iv), CryptoStreamMode.Read))
            using (BinaryReader reader = new BinaryReader(cs))
            {
                // Reads the length prefix written by Encrypt, then exactly that many UTF-8 bytes.
                decrypted = reader.ReadString();
                reader.Close();
                
            }

            return decrypted;
        }
    }
}
