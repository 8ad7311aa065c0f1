/*
 * Parses a JSON token into named string fields whose names and required flags depend on the
 * integration. GetPassthroughTokenData is the only way to build one: the private constructor
 * registers the fields, JSON values go in through the private indexer, and verifyTokenData rejects
 * the token if a required field is empty. The properties then read values through safeGetValue,
 * which gives an empty string instead of failing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renlerio.Common.Identity
{
    public class PassthroughTokenData
    {
        public PassthroughIntegration Integration = PassthroughIntegration.CRM;

        /// <summary>
        /// Maps each field name valid for this integration to whether it is required; for CRM,
        /// ContactId and Nonce are optional, and for Ax2012 only Nonce is.
        /// </summary>
        private Dictionary<string, bool> fields = new Dictionary<string, bool>();
        private Dictionary<string, string> data = new Dictionary<string, string>();

        private PassthroughTokenData(PassthroughIntegration integration)
        {
            Integration = integration;
            // Any other integration registers no fields, so verification passes and every string
            // property returns an empty string.
            if (Integration == PassthroughIntegration.CRM)
            {
                fields.Add("CurrentUser", true);
                fields.Add("ContactId", false);
                fields.Add("AccountId", true);
                fields.Add("TimeStamp", true);
                fields.Add("Nonce", false);
            }
            else if (Integration == PassthroughIntegration.Ax2012)
            {
                fields.Add("QuoteId", true);
                fields.Add("TimeStamp", true);
                fields.Add("Nonce", false);
            }
        }
        private void verifyTokenData()
        {
            foreach(var kvp in fields)
            {
                if (kvp.Value)
                {
                    data.TryGetValue(kvp.Key, out var value);
                    // An absent key and an empty string both count as missing; a CRM token without
                    // AccountId throws here even if every other field is present.
                    if (String.IsNullOrEmpty(value)) throw new MissingFieldException("No value supplied for required field: " + kvp.Key);
                }
            }
        }

        /// <summary>
        /// Gets the passthrough token data.
        /// </summary>
        /// <param name="integration">The integration.</param>
        /// <param name="Json">The json.</param>
        public static PassthroughTokenData GetPassthroughTokenData(PassthroughIntegration integration, string Json)
        {
            PassthroughTokenData ptd = new PassthroughTokenData(integration);
            dynamic data = JsonConvert.DeserializeObject(Json);
            if (integration == PassthroughIntegration.CRM)
            {
                // Each read is isolated, so an exception while reading or converting one JSON
                // property just leaves that field unset; verifyTokenData then decides whether the
                // token is acceptable.
                try { ptd["CurrentUser"] = data.CurrentUser; } catch { }
                try { ptd["ContactId"] = data.ContactId; } catch { }
                try { ptd["AccountId"] = data.AccountId; } catch { }
                try { ptd["TimeStamp"] = data.TimeStamp; } catch { }
                try { ptd["Nonce"] = data.Nonce; } catch { }
            }
            else if(integration == PassthroughIntegration.Ax2012)
            {
                try { ptd["QuoteId"] = data.QuoteId; } catch { }
                try { ptd["TimeStamp"] = data.TimeStamp; } catch { }
                try { ptd["Nonce"] = data.Nonce; } catch { }
            }
            ptd.verifyTokenData();
            return ptd;
        }

        /// <summary>
        /// Parsed on every read, so a present but unparseable TimeStamp throws FormatException here
        /// rather than in GetPassthroughTokenData.
        /// </summary>
        public DateTime TimeStamp { get { return DateTime.Parse(safeGetValue("TimeStamp")); } }

        public string CurrentUser { get { return safeGetValue("CurrentUser"); } }
        public string ContactId { get { return safeGetValue("ContactId"); } }
        public string AccountId { get { return safeGetValue("AccountId"); } }
        public string QuoteId { get { return safeGetValue("QuoteId"); } }
        public string Nonce { get { return safeGetValue("Nonce"); } }

        private string safeGetValue(string field)
        {
            // A field not registered for this integration gives an empty string; QuoteId on a CRM
            // token, for example, is always empty.
            if (fields.ContainsKey(field))
            {
                data.TryGetValue(field, out var value);
                return value ?? String.Empty;
            }
            else return String.Empty;
        }

        private string this[string name]
        {
            get { return data[name]; }
            set {
                if (data.ContainsKey(name))
                    data[name] = value;
                else
                    data.Add(name, value);
            }
        }
    }
}
