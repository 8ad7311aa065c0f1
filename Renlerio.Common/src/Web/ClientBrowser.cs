namespace Renlerio.Common.Web
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Web;

    /// <summary> Identifies the client browsers that can be detected by the system. </summary>
    [Flags]
    public enum BrowserType
    {
        /// <summary> Not specified. </summary>
        None = 0,

        /// <summary> Not known: the same as <see cref="None"/>. </summary>
        Unknown = None,

        /// <summary> Internet Explorer. </summary>
        IE = 1 << 0,

        /// <summary> Internet Explorer 7. </summary>
        IE7 = 1 << 1 | IE,

        /// <summary> Internet Explorer 8. </summary>
        IE8 = 1 << 2 | IE,

        /// <summary> Internet Explorer 9. </summary>
        IE9 = 1 << 3 | IE,

        /// <summary> Internet Explorer 10. </summary>
        IE10 = 1 << 4 | IE,

        /// <summary> Internet Explorer 11. </summary>
        IE11 = 1 << 5 | IE,

        /// <summary> Firefox Browser. </summary>
        FireFox = 1 << 6,

        /// <summary> Chrome Browser. Version 14.0 and higher supported. </summary>
        Chrome = 1 << 7,

        /// <summary> Safari Browser. </summary>
        Safari = 1 << 8,

        /// <summary> Microsoft Edge Browser. </summary>
        Edge = 1 << 11,

        /// <summary> An unsupported browser. </summary>
        Unsupported = 1 << 9,

        /// <summary> CRM Mobile Client. </summary>
        CrmMobileClient = 1 << 10,

        /// <summary> Outlook Online. </summary>
        OutlookOnline = 1 << 12
    }

    /// <summary> Provides utility methods for detecting client browser information. </summary>
    public static class ClientBrowser
    {
        /// <summary>
        /// These constants must match the BROWSER group names in the user-agent regex exactly,
        /// because the detection compares them to captured text with ordinal string equality.
        /// </summary>
        private const string USERAGENT_IE = "MSIE";
        private const string USERAGENT_FF = "Firefox";
        private const string USERAGENT_CH = "Chrome";
        private const string USERAGENT_SF = "Safari";
        private const string USERAGENT_EDGE = "Edge";

        private const string ExpSourceParamName = "expSource";

        private const string OutlookOnlineSource = "OutlookOnline";

        /// <summary>
        /// The BROWSER and VER groups are each defined twice, once for the classic browsers and
        /// once for Edge. Trident is captured separately so that IE11, which omits MSIE, can still
        /// be recognised.
        /// </summary>
        private const string baseUserAgentRegex =
            @"((?'BROWSER'MSIE|Chrome|Firefox|Safari)[ /](?'VER'\d+(\.\d+)*))|(Trident/(?'TRIDENTVER'\d+(\.\d+)))|((?'BROWSER'Edge)[/](?'VER'\d+(\.\d+)*))";

        private const string msWebServicesUserAgent = "MS Web Services Client Protocol";

        private static readonly Regex _regexUserAgent = new Regex(baseUserAgentRegex, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);

        /// <summary>
        /// Default culture nam of en-US.
        /// </summary>
        public const string DefaultLanguageCultureName = "en-US";

        /// <summary>
        /// Default CultureInfo corresponding to <see cref="DefaultLanguageCultureName"/>.
        /// </summary>
        public static readonly CultureInfo DefaultLanguageCulture = CultureInfo.GetCultureInfo(DefaultLanguageCultureName);

        /// <summary> Indicates whether the browser is Internet Explorer. </summary>
        /// <param name="browserType"> The browser type to test. </param>
        /// <returns> True if the browser is Internet Explorer, false if otherwise. </returns>
        public static bool IsIE(BrowserType browserType)
        {
            // The IE-specific version values all carry the IE bit, so this is true for every IE
            // version and not only for the plain IE value.
            return (browserType & BrowserType.IE) > 0;
        }

        /// <summary> Indicates whether the browser is Microsoft Edge. </summary>
        /// <param name="browserType"> The browser type to test. </param>
        /// <returns> True if the browser is Microsoft Edge, false if otherwise. </returns>
        public static bool IsEdge(BrowserType browserType)
        {
            return (browserType & BrowserType.Edge) > 0;
        }

        /// <summary>
        /// Indicates whether the request is for a CRM Mobile Client.
        /// CRM Mobile sets 2 possibly user agents strings
        /// </summary>
        /// <param name="browserType"> The browser type to test. </param>
        /// <returns> True if the user agent is MSAppHost or MSAuthHost. </returns>
        public static bool IsCrmMobileClient(BrowserType browserType)
        {
            // A value that is exactly None or Unsupported never counts, even if the caller passes
            // the flag combined elsewhere.
            if (browserType == BrowserType.Unsupported || browserType == BrowserType.None)
            {
                return false;
            }

            return (browserType & BrowserType.CrmMobileClient) == BrowserType.CrmMobileClient;
        }

        /// <summary>
        /// Indicates whether the request is for Outlook Online ("OutlookOnline").
        /// </summary>
        /// <param name="browserType"> The browser type to test. </param>
        /// <returns> True if the user agent is Outlook Online. </returns>
        public static bool IsOutlookOnlineClient(BrowserType browserType)
        {
            if (browserType == BrowserType.Unsupported || browserType == BrowserType.None)
            {
                return false;
            }

            return (browserType & BrowserType.OutlookOnline) == BrowserType.OutlookOnline;
        }

        /// <summary>
        /// Returns a value indicating whether the client browser supports the configurator.
        /// </summary>
        /// <returns> True if the browser is supported, false if otherwise. </returns>
        public static bool IsCurrentRequestBrowserSupported()
        {
            string userAgent;
            return IsCurrentRequestBrowserSupported(out userAgent);
        }

        /// <summary> Returns a value indicating whether the client browser supports the configurator.  </summary>
        /// <param name="userAgent"> The result value of the user-agent, which may be null if <see cref="GetCurrentRequestBrowser()"/> returns <see cref="BrowserType.None"/>.</param>
        /// <returns> True if the browser is supported, false if otherwise. </returns>
        public static bool IsCurrentRequestBrowserSupported(out string userAgent)
        {
            BrowserType browserType = GetCurrentRequestBrowser(out userAgent);
            return browserType != BrowserType.None && BrowserType.Unsupported != browserType;
        }

        /// <summary> Returns the <see cref="BrowserType"/> for the current request. </summary>
        /// <returns> The <b>BrowserType</b> for the current request. </returns>
        public static BrowserType GetCurrentRequestBrowser()
        {
            string userAgent;
            return GetCurrentRequestBrowser(out userAgent);
        }

        /// <summary> Returns the <see cref="BrowserType"/> for the current request. </summary>
        /// <param name="userAgent">This method out parameter containing the user agent of the request. If no user agent was present in the request then null is returned.</param>
        /// <returns> The <b>BrowserType</b> for the current request. </returns>
        public static BrowserType GetCurrentRequestBrowser(out string userAgent)
        {
            BrowserType browserType = BrowserType.None;
            userAgent = null;
            var context = HttpContext.Current;
            if (context == null || context.Handler == null)
            {
                return browserType;
            }

            HttpRequest request = context.Request;
            userAgent = request.UserAgent;
            if (userAgent == null)
            {
                return browserType;
            }

            // Calls from web service client proxies are not treated as browsers and report None.
            // This keeps them from being classed as Unsupported.
            if (userAgent.Contains(msWebServicesUserAgent))
            {
                return BrowserType.None;
            }

            string agentString = null;
            string version = null;
            string tridentVersion = null;
            // A user agent usually holds several tokens, such as Chrome and Safari together. The
            // last successful match wins for each group, so a later token overrides an earlier
            // one; for example, Chrome followed by Edge is reported as Edge. A Safari token after
            // another browser token is only a compatibility marker and does not override it.
            for (Match match = _regexUserAgent.Match(userAgent); match.Success; match = match.NextMatch())
            {
                string agent = match.Groups["BROWSER"].Value;
                if (agent == USERAGENT_SF && agentString != null)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(agent))
                {
                    agentString = agent;
                }

                string agentVersion = match.Groups["VER"].Value;
                if (!string.IsNullOrEmpty(agentVersion))
                {
                    version = agentVersion;
                }

                string tridentVer = match.Groups["TRIDENTVER"].Value;
                if (!string.IsNullOrEmpty(tridentVer))
                {
                    tridentVersion = tridentVer;
                }
            }

            // No browser token was found. A Trident token alone still identifies IE, and Trident
            // 7.0 means IE11.
            if (agentString == null || version == null)
            {
                if (tridentVersion == null)
                {
                    return BrowserType.Unsupported;
                }

                agentString = USERAGENT_IE;

                if (tridentVersion == "7.0")
                {
                    browserType = BrowserType.IE11;

                    if (request[ExpSourceParamName] == OutlookOnlineSource)
                    {
                        // XOR adds the flag here because IE11 never already contains the
                        // OutlookOnline bit.
                        browserType ^= BrowserType.OutlookOnline;
                    }

                    return browserType;
                }
            }

            browserType = BrowserType.Unsupported;

            if (USERAGENT_IE == agentString && version != null)
            {
                // Version throws on a single component such as "9", which the regex for MSIE
                // allows, so a bare number is given a minor part before parsing.
                var uaVersion = new Version(version.IndexOf('.') < 0 ? version + ".0" : version);
                var minVersion = new Version(7, 0);
                // Versions below 7.0 leave the type as Unsupported.
                if (uaVersion.CompareTo(minVersion) >= 0)
                {
                    switch (uaVersion.Major)
                    {
                        case 7:
                            browserType = BrowserType.IE7;
                            break;
                        case 8:
                            browserType = BrowserType.IE8;
                            break;
                        case 9:
                            browserType = BrowserType.IE9;
                            break;
                        case 10:
                            browserType = BrowserType.IE10;
                            break;
                        // MSIE 11 or higher, or any major version not listed, falls back to the
                        // generic IE value rather than Unsupported.
                        default:
                            browserType = BrowserType.IE;
                            break;
                    }
                }

                // IE in compatibility view reports MSIE 8 or lower. The Trident engine version
                // reveals the real version: 5.0 means 9, 6.0 means 10, and 7.0 means 11.
                if (BrowserType.IE8 == browserType || BrowserType.IE7 == browserType)
                {
                    if (tridentVersion == "5.0")
                    {
                        browserType = BrowserType.IE9;
                    }
                    else if (tridentVersion == "6.0")
                    {
                        browserType = BrowserType.IE10;
                    }
                    else if (tridentVersion == "7.0")
                    {
                        browserType = BrowserType.IE11;
                    }
                }
            }
            else if (USERAGENT_FF == agentString)
            {
                browserType = BrowserType.FireFox;
            }
            else if (USERAGENT_CH == agentString)
            {
                browserType = BrowserType.Chrome;
            }
            else if (USERAGENT_SF == agentString)
            {
                browserType = BrowserType.Safari;
            }
            else if (USERAGENT_EDGE == agentString)
            {
                browserType = BrowserType.Edge;
            }

            if (userAgent.IndexOf("MSAppHost", StringComparison.OrdinalIgnoreCase) != -1 || userAgent.IndexOf("MSAuthHost", StringComparison.OrdinalIgnoreCase) != -1)
            {
                // XOR toggles the flag, so it is added on top of whatever browser was detected,
                // including Unsupported. IsCrmMobileClient returns false only when the value is
                // exactly Unsupported.
                browserType ^= BrowserType.CrmMobileClient;
            }

            // The expSource value is read through request[], which searches the query string,
            // form, cookies and server variables, not only the query string.
            if (request[ExpSourceParamName] == OutlookOnlineSource)
            {
                browserType ^= BrowserType.OutlookOnline;
            }

            return browserType;
        }

        /// <summary>
        /// Gets the CultureInfo from the raw user http languages header
        /// </summary>
        /// <param name="defaultCultureCode">Optional defaultcode to request culture if the
        /// culture info from the request is garbled. Null sets EN-US as the default</param>
        /// <returns>CultureInfo from the http headers's languages or default culture if they fail</returns>
        public static CultureInfo GetRequestCulture(string defaultCultureCode = null)
        {
            HttpRequest request = HttpContext.Current.Request;
            var languages = request.UserLanguages;
            // Only the first language is used, and any quality suffix such as ";q=0.8" is kept. A
            // value like "fr;q=0.8" then fails to parse and the installed UI culture is returned
            // instead.
            string cultureName = languages != null && languages.Length > 0
                ? languages[0]
                : defaultCultureCode ?? DefaultLanguageCultureName;

            try
            {
                return cultureName == null
                    ? CultureInfo.GetCultureInfo(defaultCultureCode ?? DefaultLanguageCultureName)
                    : CultureInfo.GetCultureInfo(cultureName);
            }
            catch (Exception)
            {
                // Any lookup failure, including an invalid defaultCultureCode, falls back to the
                // machine UI culture rather than en-US.
                return CultureInfo.InstalledUICulture;
            }
        }
    }
}
