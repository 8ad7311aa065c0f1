/*
 * Keeps one user's configurator state in the ASP.NET session: init settings, the configurator
 * context, the engine graph, snapshots, cached series-model constraints and one picker cache and
 * one uploader cache. Get finds or creates the instance under a fixed session key.
 * SetConfiguratorContext then builds the context-dependent parts and expects InitSettings to be
 * set first. The culture properties derive language and formatting cultures from init settings,
 * the context or the request, and the formatting culture is cached once computed. ResetState
 * clears the engine tree, config states and volatile caches, and removes the instance from the
 * session.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;

using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Security;
using Renlerio.Common.Web;
using Renlerio.Common.Configurator;
using Renlerio.Common.Utility;

using Renlerio.Core.Utility;

using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.WebUpload;
using Renlerio.MPC.Common.Configurator;

namespace Renlerio.MPC.Common.StateManagement
{
    public class UserState
    {
        #region Constructors and Initializers
        
        public UserState()
        {
            
        }

        #endregion
        
        #region Public members
        
        /// <summary>
        /// Property to hold member InitSettings.
        /// </summary>
        public WebConfiguratorInitSettings InitSettings { get; set; }

        public ConfigRestartBehavior ConfigRestartBehavior { get; set; }

        public WebConfiguratorContext ConfigContext { get; private set; }

        public CompatEngineGraph CompatEngineGraph { get; set; }

        /// <summary>
        /// With no engine passed, the graph's current engine is used, and a null engine there
        /// yields null instead of a definition. A null categories array asks for the full
        /// definition, which the timing label records as [FULL].
        /// </summary>
        public UI.UIDefn GetUIDefn(CompatEngine engine, bool isInitialLoad = false, string[] categories = null, bool isForPopOutWindow = false, PopOutState? currentPopOutState = null, IEnumerable<string> pinnedCatIds = null, string tabId = null)
        {
            using (new DiagTiming(new DiagLog(), "Create UIDefn: " + (categories == null ? "[FULL]" : DelimitedString.Build(categories))))
            {
                if (engine == null)
                {
                    engine = CompatEngineGraph.CompatEngine;
                }

                var rv = engine?.GetUIDefn(categories, isInitialLoad, isForPopOutWindow, currentPopOutState, pinnedCatIds, tabId);
                return rv;
            }
        }

        /// <summary>
        /// Determines the configuration step the user is currently on.
        /// </summary>
        public ConfigStep GetCurrentStep(CompatEngine engine = null)
        {
            // The checks run in a fixed order. No graph means line item selection. A missing
            // engine or no view rights gives Invalid. Only after that are the selection screen and
            // multiple-configuration checks applied.
            var graph = CompatEngineGraph;
            if (graph == null)
            {
                return ConfigStep.SelectLineItem;
            }

            if (engine == null)
            {
                engine = graph.CompatEngine;
            }

            if (engine == null || !UserAccess.CanView())
            {
                return ConfigStep.Invalid;
            }

            if (graph.ConfigurationSelectionScreen != default)
            {
                return ConfigStep.SelectLineItem;
            }

            // inProgress is read before the flag is set below, so the series check further down
            // still sees the earlier value.
            bool inProgress = graph.IsConfigurationInProgress;
            // When the configuration is not yet in progress and there are several configurations
            // or any snapshot, the user picks a line item first, unless in add-only mode. For
            // example, two configurations with the multiple-configurations site setting on and
            // add-only off give SelectLineItem.
            if (!inProgress
                && ((graph.ConfigurationCount > 0 && ExpSettings.Site.CPQ.MultipleConfigurations) || graph.HasMultipleConfigurations || Snapshots.Any())
                && !graph.IsAddOnlyMode)
            {
                return ConfigStep.SelectLineItem;
            }

            // Reaching this line marks the graph as in progress as a side effect. A later call
            // therefore skips the line item check above and the import condition below.
            graph.IsConfigurationInProgress = true;

            // A missing series goes to series selection. So does an engine that can import a
            // configuration, but only on the pass that first marked the configuration as in
            // progress.
            if (engine.SeriesId == null || (engine.CanImportConfiguration && !inProgress))
            {
                return ConfigStep.SelectSeries;
            }

            // A missing model, or a model change under way, sends the user back to model
            // selection. Otherwise the user is configuring.
            return (engine.ModelId == null || engine.IsModelChangeInProgress) ? ConfigStep.SelectModel : ConfigStep.Configure;
        }

        public SnapshotMgr Snapshots { get; private set; }

        public EffectiveConfigurationDate EffectiveConfigurationDate { get; private set; }

        public CultureInfo UILanguageCulture
        {
            get
            {
                CultureInfo rv;
                // When init settings exist, their language culture wins, falling back to the
                // browser default culture. When they do not exist, the current request's culture
                // is used.
                if (InitSettings != null)
                {
                    rv = InitSettings.UILanguageCulture ?? ClientBrowser.DefaultLanguageCulture;
                }
                else 
                {
                    Log.WriteDiagIf(2, () => "WebConfiguratorInitSettings not set; default language will be used.");
                    rv = ClientBrowser.GetRequestCulture();

                    if (InitSettings != null) InitSettings.UILanguageCulture = rv;
                }

                return rv;
            }
        }

        public CultureInfo FormattingCulture
        {
            get
            {
                // This check runs before the cached value is read, so the property throws whenever
                // the graph has no engine, even if a culture was already computed.
                if (CompatEngineGraph?.CompatEngine == null)
                {
                    throw new Exception("FormattingCulture cannot be determined until the Renlerio Compatibility Engine has been initialized.");
                }

                // Once computed, the culture is reused for the life of this state object.
                if (_formattingCulture != null)
                {
                    return _formattingCulture;
                }

                // Init settings take priority over the context, and the context over the request
                // culture. Only the context source sets the script flag, because that culture may
                // not be available on the client.
                if (InitSettings?.FormattingCulture != null)
                {
                    Log.WriteDiagIf(2, "Formatting Culture retrieved from InitSettings: " + InitSettings.FormattingCulture.EnglishName);
                    _formattingCulture = InitSettings.FormattingCulture;
                }
                else if (ConfigContext?.FormattingCulture != null)
                {
                    Log.WriteDiagIf(2, "Formatting Culture retrieved from Config Context: " + ConfigContext.FormattingCulture.EnglishName);
                    _formattingCulture = ConfigContext.FormattingCulture; 

                    _isFormattingCultureScriptNeeded = true;
                }
                else
                {
                    Log.WriteDiagIf(2, () => "WebConfiguratorInitSettings is not set; default formatting culture will be used.");
                    _formattingCulture = ClientBrowser.GetRequestCulture();
                }

                return _formattingCulture;
            }
        }

        /// <summary>
        /// Establishes a formatting CultureInfo that may not be available on the client normally, if applicable.
        /// </summary>
        public bool IsFormattingCultureScriptNeeded
        {
            get
            {
                // Returns true only when the culture came from the context and its name is not in
                // ClientFormattingCultures. Once the answer is false the flag is cleared, so later
                // calls return false without checking again.
                if (_isFormattingCultureScriptNeeded && !ClientFormattingCultures.Contains(FormattingCulture.Name))
                {
                    return true;
                }
                else
                {
                    _isFormattingCultureScriptNeeded = false;
                    return false;
                }
            }
        }

        /// <summary>
        /// This property will always return the value in WebConfiguratorInitSettings, even if it has been overriden 
        /// by the optool engine.
        /// </summary>
        public CultureInfo GetInitSettingsFormattingCulture()
        {
            // Reads InitSettings directly, so InitSettings must already be assigned.
            return InitSettings.FormattingCulture;
        }

        /// <summary>
        /// Without a context, these properties fall back to unlicensed, the server's local time
        /// zone and full control.
        /// </summary>
        public LicenseData License => ConfigContext?.License ?? LicenseData.Unlicensed;

        public TimeZoneInfo TimeZone => ConfigContext?.UserTimeZone ?? TimeZoneInfo.Local;

        public UserAccess UserAccess => ConfigContext?.UserAccess ?? UserAccess.FullControl;

        internal string HostHeaderType => ConfigContext?.HostHeaderType;

        internal string AutoConfigHostHeaderType => ConfigContext?.AutoConfigHostHeaderType;

        /// <summary>
        /// The auto-config header type takes precedence when the context supplies one.
        /// </summary>
        internal string EffectiveHostHeaderType => AutoConfigHostHeaderType ?? HostHeaderType;

        internal string HostHeaderTypeFieldName => ConfigContext?.HostHeaderTypeFieldName;

        /// <summary>
        /// IsFormattingCultureScriptNeeded compares FormattingCulture.Name against the culture
        /// names held here.
        /// </summary>
        public List<string> ClientFormattingCultures { get; } = new List<string>();

        /// <summary>
        /// Keys compare case-insensitively, and storing under an existing key replaces the earlier
        /// constraints.
        /// </summary>
        public void CacheConstraints(string constraintKey, EffectiveSeriesModelConstraints constraints)
        {
            _cachedConstraints[constraintKey] = constraints;
        }

        public bool TryGetCachedConstraints(string constraintKey, out EffectiveSeriesModelConstraints constraints)
        {
            return _cachedConstraints.TryGetValue(constraintKey, out constraints);
        }
        #endregion

        #region Static/Shared/Factory

        /// <summary>
        /// These static shortcuts default to the current session's state, which Get creates if it
        /// is missing. The plain methods return null at any missing link. The Direct methods
        /// dereference every link and throw a NullReferenceException instead.
        /// </summary>
        public static class Util
        {
            public static CompatEngine GetEngine(UserState userState = null)
            {
                var state = userState ?? Get();
                return state?.CompatEngineGraph?.CompatEngine;
            }

            public static CompatEngine GetEngineDirect(UserState userState = null)
            {
                var state = userState ?? Get();
                return state.CompatEngineGraph.CompatEngine;
            }

            public static IPropSheetCalc GetPropSheet(UserState userState = null)
            {
                var state = userState ?? Get();
                return state?.CompatEngineGraph?.CompatEngine?.Fps;
            }

            public static IPropSheetCalc GetPropSheetDirect(UserState userState = null)
            {
                var state = userState ?? Get();
                return state.CompatEngineGraph.CompatEngine.Fps;
            }

            /// <summary>
            /// With no state or no graph, the invariant culture is returned and flagged as
            /// invariant.
            /// </summary>
            public static CultureInfo GetLanguageCulture(out bool isInvariantLanguage, UserState userState = null)
            {
                var graph = (userState ?? Get())?.CompatEngineGraph;
                if (graph != null)
                {
                    return graph.GetLanguageCulture(out isInvariantLanguage);
                }

                isInvariantLanguage = true;
                return CultureInfo.InvariantCulture;
            }

            /// <summary>
            /// Checks the graph's root engine, not the current engine, and any missing link gives
            /// false.
            /// </summary>
            public static bool InConfiguration(UserState userState = null)
            {
                var state = userState ?? Get();
                return state?.CompatEngineGraph?.GetRootCompatEngine()?.InConfiguration == true;
            }

            public static CultureInfo GetPropertyFormattingCulture(UserState userState = null)
            {
                if (userState == null) userState = Get(true);
                // Uses FormattingCulture only once an engine exists, because that property throws
                // before then. Otherwise the browser default culture is returned.
                return userState.CompatEngineGraph?.CompatEngine != null ? userState.FormattingCulture : ClientBrowser.DefaultLanguageCulture;
            }
        }

        /// <summary>
        /// Gets an instance of this class associated with the current session. If the instance does not exist and allocateState is true, a new state is created. Otherwise,
        /// null is returned. 
        /// </summary>
        /// <param name="allocateState"></param>
        /// <param name="refreshTransientData">Drops the state's volatile objects (picker and uploader caches), so they are
        /// rebuilt from current data when next used.</param>
        /// <param name="postAccess">Stores the state back into the session after reading it, so the session takes it as
        /// changed and saves it at the end of the request.</param>
        /// <param name="createSession">Creates the state in the session when it has none, whatever allocateState says.</param>
        /// <param name="requireUserState">When false, a missing state is not created: null is returned instead.</param>
        /// <param name="requireValid">Throws when there is no state to return (no session, or none created).</param>
        /// <returns></returns>
        public static UserState Get(bool allocateState = true, bool refreshTransientData = false, bool postAccess = false,
            bool createSession = false, bool requireUserState = true, bool requireValid = false)
        {
            // Works out whether a missing state may be created. For example, Get(true,
            // requireUserState: false) gives false and creates nothing, while Get(false,
            // createSession: true) gives true and creates one.
            allocateState = (allocateState && requireUserState) || createSession;
            UserState rv;
            // Outside a request, or when the request has no session state, there is nothing to
            // find or create, whatever the flags say.
            HttpSessionState session = HttpContext.Current?.Session;

            if (session != null)
            {
                rv = session[SessionKey] as UserState;
                if (rv == null && allocateState)
                {
                    rv = new UserState();
                    session[SessionKey] = rv;
                }
                else if (rv != null && postAccess)
                {
                    session[SessionKey] = rv;
                }
            }
            else rv = null;

            // This check runs after any allocation, so it throws only when there is no session or
            // creation was not allowed.
            if (rv == null && requireValid)
                throw new InvalidOperationException("There is no user state for the current session.");

            // The refresh applies to whatever state is returned, including one created just above.
            if (refreshTransientData)
                rv?.CleanupVolatileObjects();

            return rv;
        }

        /// <summary>
        /// Gets a value indicating whether the UserState exists for the current session.
        /// </summary>
        internal static bool Exists
        {
            get
            {
                // Any exception while reading the session is swallowed and reported as no state.
                bool rv = false;

                try
                {
                    HttpSessionState session = HttpContext.Current?.Session;
                    if (session?[SessionKey] != null)
                    {
                        rv = true;
                    }
                }
                catch (Exception)
                {
                }

                return rv;
            }
        }

        /// <summary>
        /// Represents objects in the state that may become stale due to a data change in the source, including administrator publish sets.
        /// </summary>
        [Flags]
        public enum VolatileStateObject
        {
            None = 0x0,
            PickerCache = 0x1,
            WebUploaderCache = 0x2,
            /// <summary>
            /// All combines both flags, so the default cleanup covers both caches.
            /// </summary>
            All = 0x3
        }

        /// <summary>
        /// Cleans up volatile objects, which may contain stale data such as rules from previously published admin sets.
        /// </summary>
        /// <param name="obj"></param>
        public void CleanupVolatileObjects(VolatileStateObject obj = VolatileStateObject.All)
        {
            // Each cache is disposed before its field is cleared. The next GetPickerCache or
            // GetWebUploaderCache call then builds a new one.
            if (obj.HasFlag(VolatileStateObject.PickerCache))
            {
                if (_pickerCache != null)
                {
                    _pickerCache.Dispose();
                    _pickerCache = null;
                }
            }

            if (obj.HasFlag(VolatileStateObject.WebUploaderCache))
            {
                if (_webUploaderCache != null)
                {
                    _webUploaderCache.Dispose();
                    _webUploaderCache = null;
                }
            }
        }

        /// <summary>
        /// A held cache of a different type is disposed and replaced, with no state passed on.
        /// InitializeWithStatePreserved hands the old cache's state to the factory, then disposes
        /// the old cache. InitializeRequired disposes it and passes no state. Any other action
        /// reuses a cache of the matching type. The factory runs only when no usable cache remains,
        /// and its result becomes the held cache.
        /// </summary>
        public T GetPickerCache<T>(PickerCacheInitAction action, Func<PickerCacheState, T> fnCreateNewCache) where T : PickerCacheBase
        {
            var currCache = _pickerCache;
            PickerCacheState state = null;

            if (currCache != null && currCache.GetType() != typeof(T))
            {
                // The disposed cache stays in _pickerCache until the factory's result replaces it
                // below.
                currCache.Dispose();
                currCache = null;
            }

            if (currCache != null && PickerCacheInitAction.InitializeWithStatePreserved == action)
            {
                state = currCache.State;
            }

            if (currCache != null && (PickerCacheInitAction.InitializeRequired == action || PickerCacheInitAction.InitializeWithStatePreserved == action))
            {
                currCache.Dispose();
                currCache = null;
                _pickerCache = null;
            }

            if (currCache == null)
            {
                currCache = fnCreateNewCache(state);
                _pickerCache = currCache;
            }

            return currCache as T;
        }

        /// <summary>
        /// Works like GetPickerCache, but the factory also receives the previous cache's state as
        /// the session state, even when InitializeRequired discards that cache. The session state
        /// is dropped only when the cache type differs. An option query cache without data paging
        /// is kept as it is under InitializeWithStatePreserved, because the action is switched to
        /// GetExisting.
        /// </summary>
        public T GetPickerCacheEx<T>(PickerCacheInitAction action, Func<PickerCacheState, PickerCacheState, T> fnCreateNewCache) where T : PickerCacheBase
        {
            var currCache = _pickerCache;
            PickerCacheState state = null;
            PickerCacheState sessState = currCache?.State;

            if (currCache != null && currCache.GetType() != typeof(T))
            {
                currCache.Dispose();
                currCache = null;
                sessState = null;
            }

            if (currCache != null && PickerCacheInitAction.InitializeWithStatePreserved == action)
            {
                state = currCache.State;
                var ocCache = currCache as OptionQueryPickerCache;
                if (ocCache != null && !ocCache.DataPagingEnabled) action = PickerCacheInitAction.GetExisting;
            }

            if (currCache != null && (PickerCacheInitAction.InitializeRequired == action || PickerCacheInitAction.InitializeWithStatePreserved == action))
            {
                currCache.Dispose();
                currCache = null;
                _pickerCache = null;
            }

            if (currCache == null)
            {
                currCache = fnCreateNewCache(state, sessState);
                _pickerCache = currCache;
            }

            return currCache as T;
        }

        /// <summary>
        /// Only InitializeRequired discards an existing uploader cache. Any other action reuses the
        /// held cache, or creates one when none is held.
        /// </summary>
        public WebUploaderCache GetWebUploaderCache(WebUploaderCacheAction action, Func<WebUploaderCache> fnCreateNewCache)
        {
            var currCache = _webUploaderCache;

            if (action == WebUploaderCacheAction.InitializeRequired && currCache != null)
            {
                currCache.Dispose();
                currCache = null;
                _webUploaderCache = null;
            }
            
            if (currCache == null)
            {
                currCache = fnCreateNewCache();
                _webUploaderCache = currCache;
            }

            return currCache as WebUploaderCache;
        }

        /// <summary>
        /// Clears the whole engine tree, removes the context's config states and the volatile
        /// caches, then takes the instance out of the session. This needs a current HTTP context
        /// with a session. Other fields, such as the cached constraints and formatting culture,
        /// remain on this object, and a later Get with allocation creates a fresh instance.
        /// </summary>
        public void ResetState()
        {
            CompatEngineGraph?.Clear(GraphClearOption.EntireTree);

            if (ConfigContext != null)
            {
                ConfigStateMgr.Instance.RemoveAllConfigStates(ConfigContext);
            }

            CleanupVolatileObjects();
            HttpContext.Current.Session.Remove(SessionKey);

            ExpSettings.InvalidateUserConfiguration();
        }

        /// <summary>
        /// Calls ResetState() if a state currently exists for the current session.
        /// </summary>
        public static void Reset(UserState userState = null)
        {
            // Get(false) avoids creating a state only to reset it.
            userState ??= Get(false);
            userState?.ResetState();
        }

        #endregion

        /// <summary>
        /// Stores the context, then builds new snapshots, a new effective date and a new engine
        /// graph from it, replacing any earlier ones. The host config state is marked as
        /// user-locked unless the context uses individual concurrent configuration locks.
        /// </summary>
        public void SetConfiguratorContext(WebConfiguratorContext context, FullXmlLoadResult xmlLoadResult = null)
        {
            System.Diagnostics.Debug.Assert(InitSettings != null, "UserState must have the WebConfiguratorInitSettings initialized before assigning the WebConfiguratorContext.");
            ConfigContext = context ?? throw new ArgumentNullException(nameof(context));

            if (!context.UseIndividualConcurrentConfigLock())
            {
                context.TrySetHostConfigState(ConfigState.UserLocked);
            }

            Snapshots = new SnapshotMgr(this);
            EffectiveConfigurationDate = new EffectiveConfigurationDate(this);

            // Missing init settings count as read-only mode.
            ConfiguratorMode configMode = InitSettings?.Mode ?? ConfiguratorMode.ReadOnly;

            // In read-only mode, administrators and configurators are downgraded to read-only
            // access, and the graph then gets Default mode with that reduced access. Trial mode
            // does the same for administrators with trial access. All other users keep the
            // read-only or trial mode itself.
            if (ConfiguratorMode.ReadOnly == configMode)
            {
                if (AccessLevel.Administrator == context.UserAccess.Level || AccessLevel.Configurator == context.UserAccess.Level)
                {
                    context.UserAccess = UserAccess.ReadOnly();
                    configMode = ConfiguratorMode.Default;
                }
            }
            else if (ConfiguratorMode.Trial == configMode)
            {
                if (AccessLevel.Administrator == context.UserAccess.Level)
                {
                    context.UserAccess = UserAccess.Trial;
                    configMode = ConfiguratorMode.Default;
                }
            }

            // A failed or absent XML load starts the graph without any configuration XML.
            string configurationXml = (xmlLoadResult != null && xmlLoadResult.IsSuccessful)
                                        ? xmlLoadResult.ConfigurationXml
                                        : null;

            CompatEngineGraph = new CompatEngineGraph(this, context, configurationXml, configMode);
        }

        #region Private members
        /// <summary>
        /// Only one picker cache is held at a time, whatever its type, and GetPickerCache and
        /// GetPickerCacheEx both replace it.
        /// </summary>
        private PickerCacheBase _pickerCache;
        private WebUploaderCache _webUploaderCache;
        private const string SessionKey = "EXP_USERSTATE"; // instance stored in HttpSession

        private readonly Dictionary<string, EffectiveSeriesModelConstraints> _cachedConstraints =
            new(StringComparer.InvariantCultureIgnoreCase);

        private CultureInfo _formattingCulture;
        private bool _isFormattingCultureScriptNeeded;

        #endregion
    }
}
