/*
 * Binds XML configuration to typed settings objects. The static Providers and TestProp properties
 * read from a lazily loaded STSAuthenticationProvidersImpl, which is fetched once from the
 * "Renlerio/stsAuthenticationProviders" section through ConfigurationManager, and the nested
 * Handler names that type as the one the section deserializes into. WebApiClientSettings pairs
 * XML-facing proxy properties with public fields marked XmlIgnore. The proxy setters clamp or
 * parse the raw values into those fields, and the getters read them back for serialization.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Configuration
{
    public sealed class STSAuthenticationProviders
    {
        private STSAuthenticationProviders() { }

        /// <summary>
        /// Both static properties resolve Instance on every read, so only the nested provider's
        /// field caches the loaded section.
        /// </summary>
        public static List<STSAuthenticationSettings> Providers => STSAuthenticationProvidersImpl.Instance.Providers;
        public static string TestProp => STSAuthenticationProvidersImpl.Instance.TestProp;

        private sealed class Handler : ConfigSectionHandlerBase
        {
            protected override System.Type DeserializedType => typeof(STSAuthenticationProvidersImpl);
        }

        [XmlRoot("stsAuthenticationProviders")]
        public sealed class STSAuthenticationProvidersImpl
        {
            /// <summary>
            /// When the section lookup produced null, each access builds a new empty instance whose
            /// Providers and TestProp are null, so callers of Providers must handle null.
            /// </summary>
            internal static STSAuthenticationProvidersImpl Instance => ImplProvider.Instance ?? new STSAuthenticationProvidersImpl();

            private class ImplProvider
            {
                /// <summary>
                /// The explicit static constructor stops the type being marked beforefieldinit, so
                /// the section is read on first use of Instance rather than at an earlier point the
                /// runtime picks.
                /// </summary>
                static ImplProvider() { }

                /// <summary>
                /// The as cast gives null when the section is missing or deserializes to another
                /// type, and that null stays cached for the life of the AppDomain.
                /// </summary>
                internal static readonly STSAuthenticationProvidersImpl Instance = ConfigurationManager.GetSection("Renlerio/stsAuthenticationProviders") as STSAuthenticationProvidersImpl;
            }

            [XmlElement("stsAuthenticationSettings")]
            public List<STSAuthenticationSettings> Providers { get; set; }

            [XmlElement("testProp")]
            public string TestProp { get; set; }
        }
    }


    public sealed class STSAuthenticationSettings
    {
        [XmlElement("authenticationProvider")]
        public string AuthenticationProviderValue { get; set; }

        [XmlElement("Authority")]
        public string Authority { get; set; }

        [XmlElement("Resource")]
        public string Resource { get; set; }

        [XmlElement("ClientId")]
        public string ClientId { get; set; }

        [XmlElement("Secret")]
        public string Secret { get; set; }

        [XmlElement("PolicyId")]
        public string PolicyId { get; set; }

        [XmlElement("FailOnSilentTokenError")]
        public bool FailOnSilentTokenError { get; set; }

        [XmlElement("CustomErrorPage")]
        public string CustomErrorPage { get; set; }

        /// <summary>
        /// Null or empty text maps straight to Unknown, and any other text goes to ToEnumValue with
        /// Unknown passed as its fallback.
        /// </summary>
        public AuthenticationProvider AuthenticationProvider
        {
            get
            {
                if (!string.IsNullOrEmpty(AuthenticationProviderValue))
                    return AuthenticationProviderValue.ToEnumValue<AuthenticationProvider>(AuthenticationProvider.Unknown, true);

                return AuthenticationProvider.Unknown;
            }
        }
    }
    [XmlRoot("webApiClientSettings")]
    public sealed class WebApiClientSettings 
    {
        /// <summary>
        /// The sampling window and duration minimums are in milliseconds: 5 seconds * 1000 gives
        /// 5000.
        /// </summary>
        public const int MinimumRetryDelayScale = 50;
        public const int MinimumServiceDownDurationSeconds = 5;
        public const int MinimumServiceDownSamplingWindowSeconds = 5;
        public const int MinimumServiceDownThroughput = 5;
        public const int MinimumServiceDownSamplingWindow = MinimumServiceDownSamplingWindowSeconds * 1000;
        public const int MinimumServiceDownDuration = MinimumServiceDownDurationSeconds * 1000;
        public const double MinimumServiceDownThreshold = 0.2;
        public const double MaximumServiceDownThreshold = 0.8;

        [XmlElement("apiUri"), Obsolete("The apiUri has been deprecated in favor of implicit URI discovery patterns")]
        public string ApiUriXml { get { return  null; } set { value = null; } }

        [XmlElement("concurrencyLimit")]
        public int ConcurrencyLimitXml
        {
            get { return ConcurrencyLimit; }
            // Negative limits are floored at zero, so -3 stores 0 and 7 stores 7.
            set
            {
                if (value < 0)
                {
                    ConcurrencyLimit = 0;
                    return;
                }
                ConcurrencyLimit = value;
            }
        }

        [XmlElement("retryLimit")]
        public int RetryLimitXml
        {
            get { return RetryLimit; }
            // As with the concurrency limit, negative values store 0.
            set
            {
                if (value < 0)
                {
                    RetryLimit = 0;
                    return;
                }
                RetryLimit = value;
            }
        }

        [XmlElement("retryDelayScale")]
        public int RetryDelayScaleXml
        {
            get { return RetryDelayScale; }
            // Values under 50 are raised to the minimum, so 20 stores 50.
            set
            {
                if (value < MinimumRetryDelayScale)
                {
                    RetryDelayScale = MinimumRetryDelayScale;
                    return;
                }
                RetryDelayScale = value;
            }
        }

        [XmlElement("retryStatusCodes")]
        public string RetryStatusCodesXml
        {
            // Codes are written in numeric "D" format, so a set holding ServiceUnavailable and
            // GatewayTimeout yields "503,504", in HashSet enumeration order; a null set yields an
            // empty string.
            get { return String.Join(",", RetryStatusCodes?.Select(statusCode => statusCode.ToString("D")) ?? Enumerable.Empty<string>()); }
            set
            {
                // Null or empty input leaves any existing set unchanged.
                if (String.IsNullOrEmpty(value)) return;
                // Enum.Parse accepts names or numbers, so "503, GatewayTimeout" parses after
                // trimming, while an unrecognised name throws and stops the deserialization.
                IEnumerable<HttpStatusCode> trimmedValues = value.Split(',').Select(statusCode => (HttpStatusCode)Enum.Parse(typeof(HttpStatusCode), statusCode.Trim()));
                // The HashSet collapses duplicates, so "503,503" keeps a single entry.
                RetryStatusCodes = new HashSet<HttpStatusCode>(trimmedValues);
            }
        }

        [XmlElement("serviceDownThreshold")]
        public double ServiceDownThresholdXml
        {
            get { return ServiceDownThreshold; }
            // The threshold is clamped into [0.2, 0.8], so 0.95 stores 0.8 and 0.1 stores 0.2.
            set
            {
                if(value > MaximumServiceDownThreshold)
                {
                    ServiceDownThreshold = MaximumServiceDownThreshold;
                    return;
                }
                if(value < MinimumServiceDownThreshold)
                {
                    ServiceDownThreshold = MinimumServiceDownThreshold;
                    return;
                }
                ServiceDownThreshold = value;
            }
        }

        [XmlElement("serviceDownSamplingWindow")]
        public double ServiceDownSamplingWindowXml
        {
            get { return ServiceDownSamplingWindow.TotalMilliseconds; }
            // The XML value is in milliseconds and is raised to at least 5000, so 2000 gives a 5
            // second window; the getter converts back with TotalMilliseconds.
            set
            {
                if(value < MinimumServiceDownSamplingWindow)
                {
                    ServiceDownSamplingWindow = TimeSpan.FromMilliseconds(MinimumServiceDownSamplingWindow);
                    return;
                }
                ServiceDownSamplingWindow = TimeSpan.FromMilliseconds(value);
            }
        }

        [XmlElement("serviceDownDuration")]
        public double ServiceDownDurationXml
        {
            get { return ServiceDownDuration.TotalMilliseconds; }
            // Same millisecond handling as the sampling window: values under 5000 become 5
            // seconds, and larger values convert unchanged.
            set
            {
                if(value < MinimumServiceDownDuration)
                {
                    ServiceDownDuration = TimeSpan.FromMilliseconds(MinimumServiceDownDuration);
                    return;
                }
                ServiceDownDuration = TimeSpan.FromMilliseconds(value);
            }
        }

        [XmlElement("serviceDownThroughput")]
        public int ServiceDownThroughputXml
        {
            get { return ServiceDownThroughput; }
            // Throughput below 5 is raised to 5, so 3 stores 5 and 10 stores 10.
            set
            {
                if(value < MinimumServiceDownThroughput)
                {
                    ServiceDownThroughput = MinimumServiceDownThroughput;
                    return;
                }
                ServiceDownThroughput = value;
            }
        }

        [XmlElement("clientId")]
        public string ClientId = "00000000-0000-0000-0000-000000000000";


        [XmlElement("consistencyModel")]
        public ConsistencyModel ConsistencyModel;

        /// <summary>
        /// These fields are set only through the Xml proxies. When an element is absent, its field
        /// keeps the type default (0, null or TimeSpan.Zero), because the minimums are applied only
        /// inside the setters.
        /// </summary>
        [XmlIgnore]
        public int ConcurrencyLimit;

        [XmlIgnore]
        public int RetryLimit;

        [XmlIgnore]
        public int RetryDelayScale;

        [XmlIgnore]
        public HashSet<HttpStatusCode> RetryStatusCodes;

        [XmlIgnore]
        public double ServiceDownThreshold;

        [XmlIgnore]
        public TimeSpan ServiceDownSamplingWindow;

        [XmlIgnore]
        public TimeSpan ServiceDownDuration;

        [XmlIgnore]
        public int ServiceDownThroughput;
    }
}
