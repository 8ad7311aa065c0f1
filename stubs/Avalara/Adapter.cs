// Stands for the Avalara.AvaTax.Adapter namespace of the AvaTax adapter: the service base class with
// its configuration and profile, result codes, messages and the ping result.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace Avalara.AvaTax.Adapter
{
    public enum SeverityLevel { Success, Warning, Error, Exception }

    public class Message
    {
        public string Name { get; set; }
        public string Summary { get; set; }
        public SeverityLevel Severity { get; set; }

        public Message() { }
        public Message(string name, string summary, SeverityLevel severity)
        {
            Name = name;
            Summary = summary;
            Severity = severity;
        }
    }

    public class Messages : List<Message> { }

    public abstract class BaseResult
    {
        public SeverityLevel ResultCode { get; set; } = SeverityLevel.Success;
        public Messages Messages { get; set; } = new Messages();
        public string Version { get; set; } = typeof(BaseResult).Assembly.GetName().Version.ToString();

        /// <summary>Adds a message and lowers the result code to its severity.</summary>
        internal void Fail(string name, string summary, SeverityLevel severity)
        {
            Messages.Add(new Message(name, summary, severity));
            if (severity > ResultCode) ResultCode = severity;
        }
    }

    public class PingResult : BaseResult { }

    public class Security
    {
        public string Account { get; set; }
        public string License { get; set; }
    }

    public class ATConfiguration
    {
        /// <summary>Where the rate table is read from: a file: URL or an http(s) URL.</summary>
        public string Url { get; set; }
        /// <summary>Seconds to wait for the rate table.</summary>
        public int RequestTimeout { get; set; } = 300;
        public Security Security { get; } = new Security();
    }

    public class Profile
    {
        public string Client { get; set; }
    }

    /// <summary>
    /// Base of the services: checks the credentials and reads the rate table. Each line of the table is
    /// "key = rate" with key "country:XX", "region:XX" or "postal:NNNNN" and the rate a fraction (0.065);
    /// '#' starts a comment. The rate of an address is the sum of the rates of its country, region and
    /// postal code.
    /// </summary>
    public abstract class BaseSvc : IDisposable
    {
        public ATConfiguration Configuration { get; } = new ATConfiguration();
        public Profile Profile { get; } = new Profile();

        public PingResult Ping(string message)
        {
            var result = new PingResult();
            loadRates(result);
            return result;
        }

        /// <summary>Null when the credentials are missing or the table can't be read; the reason is in the result.</summary>
        internal Dictionary<string, decimal> loadRates(BaseResult result)
        {
            if (string.IsNullOrWhiteSpace(Configuration.Security.Account) || string.IsNullOrWhiteSpace(Configuration.Security.License))
            {
                result.Fail("AuthenticationException", "The user or account could not be authenticated.", SeverityLevel.Error);
                return null;
            }
            try
            {
                return parseRates(readTable(new Uri(Configuration.Url)));
            }
            catch (Exception ex) when (ex is IOException || ex is WebException || ex is UriFormatException || ex is FormatException || ex is ArgumentNullException)
            {
                result.Fail(ex.GetType().Name, "The rate table could not be read: " + ex.Message, SeverityLevel.Exception);
                return null;
            }
        }

        private string readTable(Uri url)
        {
            if (url.IsFile) return File.ReadAllText(url.LocalPath);
            var request = WebRequest.Create(url);
            request.Timeout = Configuration.RequestTimeout * 1000;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        private static Dictionary<string, decimal> parseRates(string text)
        {
            var rates = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                int eq = line.IndexOf('=');
                if (eq < 0) throw new FormatException("Rate line without '=': " + line);
                rates[line.Substring(0, eq).Trim()] = decimal.Parse(line.Substring(eq + 1).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture);
            }
            return rates;
        }

        public void Dispose() { }
    }
}
