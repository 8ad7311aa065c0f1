/*
 * Helpers for query parameter input: flattening a Hashtable into a string map, decrypting an AES
 * payload with errors worded as authentication failures, and forwarding token JSON to
 * PassthroughTokenData.
 */
using Renlerio.Common.Identity;
using System;
using System.Linq;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Renlerio.Common.Utility
{
    public static class EncryptedQueryParameterUtil
    {
        /// <summary>
        /// GetParameterMapFromHashtable
        /// </summary>
        public static Dictionary<string, string> GetParameterMapFromHashtable(Hashtable Hash)
        {
            // Keys and values are turned into strings with ToString, so a null value throws
            // NullReferenceException, and two keys with the same text, such as 1 and "1", make
            // ToDictionary throw ArgumentException.
            return Hash.Cast<DictionaryEntry>()
                       .ToDictionary(d => d.Key.ToString(),
                                     d => d.Value.ToString());
        }

        public static PassthroughTokenData GetPassthroughTokenData(PassthroughIntegration integration, string Json) { return PassthroughTokenData.GetPassthroughTokenData(integration, Json); }

        public static string DecryptPayload(string key, string payload)
        {
            string payloadString = String.Empty;
            if (String.IsNullOrEmpty(payload)) throw new Exception("Payload could not be authenticated. Payload object is empty.");
            // Any decryption failure is logged in full and then thrown again as a generic
            // exception that keeps the original as InnerException.
            try
            {
                payloadString = CryptoUtil.DecryptAes(payload, key, PaddingMode.None);
            }
            catch (Exception e)
            {
                Log.WriteException(e);
                throw new Exception("Payload could not be authenticated. Detailed exception written to log.", e);
            }
            if (String.IsNullOrEmpty(payloadString)) throw new Exception("Payload could not be authenticated. Decrypted string was empty.");
            return payloadString;
        }
    }
}
