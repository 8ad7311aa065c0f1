/*
 * Encrypts and decrypts strings with AES in CBC mode, using either a key the caller supplies or a
 * rolling key derived from the current UTC time. The rolling key is a count of elapsed time slices
 * since 1970, written as 16 decimal digits so that its UTF-8 bytes form a 128-bit key. Output is
 * the Base64 IV followed by the Base64 cipher, and decryption splits the two at character 24.
 * Rolling-key decryption also tries the neighbouring slices, so the two sides must agree on
 * TimeWindowSeconds and on the clock to within about one slice.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Renlerio.Common.Utility {

    public static class CryptoUtil {

        public const int DefaultTimeWindowSeconds = 300;

        // 5 minute window for rolling keys
        public static int TimeWindowSeconds = 60*5;

        /// <summary>
        /// Base for the key counter. DateTime subtraction compares raw ticks whatever the Kind, so
        /// subtracting this from DateTime.UtcNow gives the time elapsed since 1970 UTC.
        /// </summary>
        private static readonly DateTime clientStartDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public static string EncryptWithRollingKey(string plainText) {
            byte[] iv;
            // The 16-character key string becomes 16 key bytes, which selects AES-128. A fresh
            // random IV comes back through the out parameter.
            byte[] cipher = encryptStringToBytes(plainText, Encoding.UTF8.GetBytes(getCryptoKey()), out iv);

            // A 16-byte IV always encodes to exactly 24 Base64 characters, which is what lets the
            // decrypt methods split the two parts without a separator.
            return Convert.ToBase64String(iv) + Convert.ToBase64String(cipher);
        }

        public static string DecryptWithRollingKey(string cipherText) {
            // Throws if the text is shorter than 24 characters or is not valid Base64. Only key
            // mismatches are turned into a null result below.
            byte[] iv = Convert.FromBase64String(cipherText.Substring(0, 24));
            byte[] cipher = Convert.FromBase64String(cipherText.Substring(24, cipherText.Length - 24));

            string plainText;
            // Tries the current slice first, then the previous one, then the next one, so a
            // message encrypted in an adjacent slice still decrypts. With TimeWindowSeconds at 300
            // a slice is 99 s. Returns null when all three keys fail.
            if (tryDecryptStringFromBytes(cipher, Encoding.UTF8.GetBytes(getCryptoKey()), iv, out plainText)) {
                return plainText;
            }
            if (tryDecryptStringFromBytes(cipher, Encoding.UTF8.GetBytes(getLastCryptoKey()), iv, out plainText)) {
                return plainText;
            }
            if (tryDecryptStringFromBytes(cipher, Encoding.UTF8.GetBytes(getNextCryptoKey()), iv, out plainText)) {
                return plainText;
            }

            return null;
        }

        /// <summary>
        /// Decrypts text made of the Base64 IV (24 characters) followed by the Base64 AES-CBC
        /// cipher, with the UTF-8 bytes of the key (16, 24 or 32 of them). With PaddingMode.None
        /// the cipher is a whole number of blocks and trailing NUL fill is dropped.
        /// </summary>
        public static string DecryptAes(string cipherText, string key, PaddingMode padding) {
            byte[] iv = Convert.FromBase64String(cipherText.Substring(0, 24));
            byte[] cipher = Convert.FromBase64String(cipherText.Substring(24));

            string plainText = decryptStringFromBytes(cipher, Encoding.UTF8.GetBytes(key), iv, padding);
            return padding == PaddingMode.None ? plainText.TrimEnd('\0') : plainText;
        }

        private static string getLastCryptoKey() {
            return (getCryptoKeyCode() - 1).ToString().PadLeft(16, '0');
        }

        private static string getNextCryptoKey() {
            return (getCryptoKeyCode() + 1).ToString().PadLeft(16, '0');
        }

        private static string getCryptoKey() {
            return getCryptoKeyCode().ToString().PadLeft(16, '0');
        }

        private static long getCryptoKeyCode() {
            TimeSpan timeSpan = DateTime.UtcNow.Subtract(clientStartDate);

            // Slice length in milliseconds is 1000 × TimeWindowSeconds × 0.33. With 300 that is
            // 99000 ms, so the counter goes up by one every 99 seconds, and the cast truncates to
            // the current slice.
            return (long)(timeSpan.TotalMilliseconds / (1000.0 * (TimeWindowSeconds * 0.33)));
        }

        private static byte[] encryptStringToBytes(string plainText, byte[] key, out byte[] iv) {
            // Empty text throws ArgumentNullException just as null does, so EncryptWithRollingKey
            // cannot encrypt an empty string.
            if (plainText == null || plainText.Length <= 0) {
                throw new ArgumentNullException("plainText");
            }
            if (key == null || key.Length == 0) {
                throw new ArgumentNullException("key");
            }

            byte[] encrypted;

            using (var rijAlg = new RijndaelManaged()) {

                rijAlg.Mode = CipherMode.CBC;
                // PKCS7 matches the default padding in decryptStringFromBytes. A wrong key usually
                // fails the padding check on decryption and throws, and tryDecryptStringFromBytes
                // turns that into false.
                rijAlg.Padding = PaddingMode.PKCS7;
                rijAlg.Key = key;

                rijAlg.GenerateIV();
                iv = rijAlg.IV;

                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream()) {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt)) {
                        swEncrypt.Write(plainText);
                    }
                    // Read only after the writer and crypto stream are disposed, because disposing
                    // them flushes the final padded block into msEncrypt.
                    encrypted = msEncrypt.ToArray();
                }
            }

            return encrypted;
        }

        private static bool tryDecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv, out string plainText) {
            try {
                plainText = decryptStringFromBytes(cipherText, key, iv);
                return true;

            } catch (Exception) {
                plainText = null;
                return false;

            }
        }

        private static string decryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv, PaddingMode padding = PaddingMode.PKCS7) {
            if (cipherText == null || cipherText.Length == 0) {
                throw new ArgumentNullException("cipherText");
            }
            if (key == null || key.Length == 0) {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length == 0) {
                throw new ArgumentNullException("key");
            }

            string plaintext = null;

            using (var rijAlg = new RijndaelManaged()) {

                rijAlg.Mode = CipherMode.CBC;
                // PKCS7 unless DecryptAes passes another mode. With None nothing is stripped, and
                // trailing fill bytes reach the text.
                rijAlg.Padding = padding;
                rijAlg.Key = key;
                rijAlg.IV = iv;

                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText)) {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt)) {
                        // StreamReader decodes the plaintext bytes, by default as UTF-8, which
                        // matches the StreamWriter used when encrypting.
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }

            }

            return plaintext;
        }

    }

}
