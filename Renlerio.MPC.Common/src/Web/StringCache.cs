using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using Renlerio.Common.Configuration;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.RegexLib.WebConfig;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Integration;
using JetBrains.Annotations;
using Log = Renlerio.Common.Utility.Log;

namespace Renlerio.MPC.Common.Web
{
    public static class StringCache
    {
        #region Public Methods

        public static StringCacheEntry GetStrings(UserState userState = null, Cache cacheSource = null)
        {
            // The null default lets request code pick up the current user's culture without
            // passing it in; a request without a session (a service call) has no user and gets the default culture.
            var culture = (userState ?? UserState.Get())?.UILanguageCulture ?? DefaultCulture; //Note: Accessing UILanguageCulture in the UserState will create an instance of UserState if there wasn't already one in existence.
            var cache = cacheSource ?? HttpRuntime.Cache;

            return GetStrings(culture, cache);
        }

        public static string GetString(string key, UserState userState = null)
        {
            return GetStrings(userState)[key];
        }

        public static string ResolveString([CanBeNull] string token, UserState userState = null)
        {
            // A lone ":" has length 1 and is returned as is, not looked up; ":Save" looks up
            // "Save".
            return (token?.Length > 1 && token[0] == ':')
                    ? GetStrings(userState)[token.Substring(1)]
                    : token;
        }

        /// <summary>
        /// Generic only so that GetStrings(null) and GetStrings(null, null) pick the current user's
        /// strings above instead of being ambiguous; any CultureInfo argument binds here.
        /// </summary>
        public static StringCacheEntry GetStrings<TCulture>(TCulture culture, Cache cacheSource = null) where TCulture : CultureInfo
        {
            StringCacheEntry cacheEntry = null;
            var cache = cacheSource ?? HttpRuntime.Cache;

            try
            {
                // A failure for the requested culture is logged and then falls through to the
                // default culture below.
                cacheEntry = retrieveStringsFromCache(cache, culture);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unable to retrieve strings for desired culture: " + culture.Name);
            }

            //Return the cacheEntry for the user's culture, if we were able to (re)load it.            
            //Otherwise, get & return the cacheEntry for the DefaultCulture on behalf of the caller.
            return cacheEntry ??
                retrieveStringsFromCache(cache, DefaultCulture);
        }

        #endregion


        #region Private Methods

        static StringCacheEntry retrieveStringsFromCache(System.Web.Caching.Cache cache, CultureInfo culture)
        {
            string key = getCacheKey(culture.Name);

            object cacheEntry = cache[key];
            // Cache miss: entries expire on a sliding timeout or when any watched file changes, so
            // this branch runs again after either.
            if (cacheEntry == null)
            {
                // Look for a language-specific strings file related to the user's chosen culture (vs. default).
                // If none exists for a culture other than the default one, the strings of the default culture are used instead.

                var preferredFilesPaths = StringCache.GetStringsFilePaths(culture).ToArray();
                // Lazy, so Any() only probes as far as the first file that exists.
                var foundFiles = preferredFilesPaths.Where(x => x.SafeExists());

                // The default culture is always built and cached, even with no files at all, which
                // ends the recursion below.
                if (foundFiles.Any() || DefaultCultureName == culture.Name)
                {
                    cacheEntry = new StringCacheEntry(culture);

                    // The dependency watches every candidate path, existing or not, so adding a
                    // missing override file later also evicts the entry.
                    CacheDependency dependency = new CacheDependency(preferredFilesPaths);
                    // The setting is read as minutes: a value of 20 gives a 20-minute sliding
                    // window.
                    TimeSpan slidingTimeout = new TimeSpan(0, 0, WebConfiguratorSettings.StringCacheSlidingTimeout, 0);

                    cache.Add(key, cacheEntry, dependency, Cache.NoAbsoluteExpiration, slidingTimeout, CacheItemPriority.Normal, onRemoveCallback: null);
                }
                else
                {                    
                    // A culture with no files of its own is not cached under its own key; each
                    // miss for it comes back here and is served the default entry.
                    return retrieveStringsFromCache(cache, DefaultCulture);
                }
            }

            return cacheEntry as StringCacheEntry;
        }

        // NOTE: internal to support unit test
        internal static IEnumerable<string> GetStringsFilePaths(CultureInfo culture)
        {
            // Order matters: files later in the list overwrite keys from earlier ones, so site
            // resources win over the base files, and the full culture name wins over the language.
            // For en-GB the order is base, base.en, base.en-GB, then the site's en and en-GB
            // files. The paths are physical: the files are tested, read and watched on disk.
            yield return WebPath.GetPath(WebPathEntry.ConfigServerFilesFolder, "Strings.base.config", WebPathType.Physical);
            yield return WebPath.GetPath(WebPathEntry.ConfigServerFilesFolder, "Strings.base." + culture.TwoLetterISOLanguageName + ".config", WebPathType.Physical);
            // Neutral cultures such as "fr" have no region-specific name, so the language file is
            // the last one tried for them.
            if (!culture.IsNeutralCulture)
                yield return WebPath.GetPath(WebPathEntry.ConfigServerFilesFolder, "Strings.base." + culture.Name + ".config", WebPathType.Physical);
            yield return WebPath.GetPath(WebPathEntry.SiteResourcesFolder, "Strings." + culture.TwoLetterISOLanguageName + ".config", WebPathType.Physical);
            if (!culture.IsNeutralCulture)
                yield return WebPath.GetPath(WebPathEntry.SiteResourcesFolder, "Strings." + culture.Name + ".config", WebPathType.Physical);
        }        

        static string getCacheKey(string desiredCulture)
        {
            return "Strings (" + desiredCulture + ")";
        }

        #endregion

        #region Private Constants

        const string DefaultCultureName = "en-US";
        public static readonly CultureInfo DefaultCulture = ClientBrowser.DefaultLanguageCulture;

        #endregion
    }
        
    public sealed class StringCacheEntry : IStringCacheEntry
    {
        #region Constructors

        public StringCacheEntry(CultureInfo culture)
        {
            // Uses the same path list as the cache dependency, so the loaded files and the watched
            // files stay in step.
            var files = StringCache.GetStringsFilePaths(culture).ToArray();

            DateTime lastModDate;
            loadFiles(files, out lastModDate);

            this.JavaScript = buildJavaScript();
            // Rebuilt from whole seconds, dropping sub-second ticks, probably so it matches
            // second-precision HTTP date comparisons. The file times are taken as local time.
            this.LastModifiedDate = new DateTime(lastModDate.Year, lastModDate.Month, lastModDate.Day, lastModDate.Hour, lastModDate.Minute, lastModDate.Second, DateTimeKind.Local).ToUniversalTime();
        }

        internal StringCacheEntry(IEnumerable<(string key, string value)> strings)
        {
            // Pairs with a null key or value are skipped; on a duplicate key the last one wins.
            foreach (var x in strings.Where(x => x.key != null && x.value != null))
                this._strings[x.key] = x.value;

            this.JavaScript = buildJavaScript();
            // MinValue marks an entry not built from files.
            this.LastModifiedDate = DateTime.MinValue;
        }

        #endregion

        // Allow this to look like a read-only dictionary
        [PublicAPI(ReviewStatus.NA)]
        public string this[string key]
        {
            [PublicAPI(ReviewStatus.NA)]
            get
            {
                // A missing key never throws; it is logged and returns a visible "#MISSING (key)"
                // marker, so gaps show up in the UI instead of breaking the page.
                if (!_strings.TryGetValue(key, out var result))
                {
                    Log.WriteError($"The specified string '{key}' was not found in the strings dictionary");
                    result = "#MISSING (" + key + ")";
                }

                return result;
            }
        }
        
        [PublicAPI(ReviewStatus.NA)]
        public string ResolveString(string token)
        {
            // Same rule as StringCache.ResolveString: the token needs a leading ':' and at least
            // one more character.
            return (token?.Length > 1 && token[0] == ':')
                    ? ResolveRawToken(token.Substring(1))
                    : token;
        }

        [PublicAPI(ReviewStatus.NA)]
        public string ResolveRawToken(string token)
        {
            return this[token];
        }

        [PublicAPI(ReviewStatus.NA)]
        public string JavaScript { get; }
        [PublicAPI(ReviewStatus.NA)]
        public DateTime LastModifiedDate { get; }

        #region loadFiles, loadFileIntoDictionary, buildJavaScript

        void loadFiles(IEnumerable<string> files, out DateTime lastModDate)
        {
            var regex = new RegStringsReader();
            var fileModDates = new List<DateTime>();                    

            // Files that do not exist are skipped; the foreach keeps list order, so later files
            // override earlier ones.
            foreach (var filePath in files.Where(x => x.SafeExists()))
            {
                try
                {                                        
                    // The date is recorded before the read, so an unreadable file still counts
                    // toward the last-modified date.
                    fileModDates.Add(File.GetLastWriteTime(filePath));
                    var contents = File.ReadAllText(filePath);
                    loadFileIntoDictionary(regex, contents);
                }
                catch (Exception ex)
                {
                    // One bad file is logged and skipped, so the rest still load.
                    Log.WriteException(ex, "Unable to read strings from " + filePath);
                }
            }

            // With no readable files the date is MinValue.
            lastModDate = fileModDates.Any() ? fileModDates.Max() 
                                             : DateTime.MinValue;
        }

        void loadFileIntoDictionary(RegStringsReader regex, string fileContents)
        {
            var matches = regex.Matches(fileContents);
            if (matches.Count > 0)
            {
                foreach (Match match in matches)
                    _strings[match.Groups["KEY"].Value] = match.Groups["VALUE"].Value;
            }
        }

        string buildJavaScript()
        {
            var jw = new JavascriptWriter();
            
            // Keys and values are escaped as JavaScript string literals.
            var kvps = _strings.Select(kvp => "\"" + HttpUtility.JavaScriptStringEncode(kvp.Key) + "\":\"" + HttpUtility.JavaScriptStringEncode(kvp.Value) + "\"");
            string varVal = "{" + DelimitedString.Build(kvps, ",") + "}";
            jw.WriteVariableAssignment("Strings", varVal, quoteValue: false);

            return jw.ToString();
        }

        #endregion

        /// <summary>
        /// Lookups ignore case, so "Save" and "save" are the same key, and the last loaded
        /// spelling's value wins.
        /// </summary>
        readonly CaseInsensitiveDictionary<string> _strings = new CaseInsensitiveDictionary<string>();
    }
}
