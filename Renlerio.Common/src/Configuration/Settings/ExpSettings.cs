/*
 * Keeps process-wide settings loaded from one XML settings file and reloads them after the file
 * changes. Init uses the caller's file or falls back to a shared file under the app-data folder,
 * which is created from an embedded default. initConfiguration opens the chosen file into a
 * ConfigData. File watchers only set a flag, which the next read of User or IsSiteUnderMaintenance
 * acts on by rerunning the initialization. User gives each web session its own ConfigSettings and
 * rebuilds it when it is older than the loaded data. Separate helpers edit the site element's
 * maintenanceMode attribute in the file itself, opening it with retries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using Renlerio.Common.IO;
using Renlerio.Common.Properties;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.Core.Utility.Diagnostics;
using Timer = System.Timers.Timer;

namespace Renlerio.Common.Configuration.Settings
{
	//
	// ExpSettings
	//

	public static class ExpSettings
    {
        #region CONSTANTS

        /// <summary>
        /// Number of tries initConfiguration makes when an IOException wrapped in a
        /// ConfigurationErrorsException blocks the read. It sleeps 50 ms between tries.
        /// </summary>
        const int ReadAttemptCount = 3;

        #endregion

        #region STATIC METHODS

        /// <summary>
        /// An existing shared file is left untouched. Only a missing one is written, from the
        /// embedded default text. Every failure is swallowed and reported as false.
        /// </summary>
        public static bool VerifySharedAppSettingsFileExists()
        {
            bool sharedAppSettingsFileExists = false;

            if (SharedAppSettingsFileExists == false)
            {
                try
                {
                    // The folder is created first, because WriteAllText does not create missing
                    // directories.
                    if (verifyDirectoryExists(GlobalSettingsPath))
                    {
                        File.WriteAllText(GlobalSettingsPath, Resources.deploy_RenlerioSettings);
                        sharedAppSettingsFileExists = true;
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }
            else
            {
                sharedAppSettingsFileExists = true;
            }

            return sharedAppSettingsFileExists;

            // LOCAL FUNCTIONS

            bool verifyDirectoryExists(string path)
            {
                // Returns true when the folder already exists or was just created, and false on
                // any exception.
                bool exists = false;
                try
                {
                    var dir = Path.GetDirectoryName(path);
                    if (Directory.Exists(dir) == false)
                    {
                        Directory.CreateDirectory(dir);
                    }
                    exists = true;
                }
                catch (Exception)
                {
                    // ignore
                }
                return exists;

            }

        }

        public static bool Init(
            bool monitorChanges)
        {
            // No preferred file is passed, so initImpl goes straight to the shared file. Inside a
            // web request it throws instead.
            return initImpl<GlobalSettingsBase>(null, null, monitorChanges);
        }
        public static bool Init<T>(
            Func<T> fnGetGlobals,
            string settingsFile,
            bool monitorChanges)
            where T : GlobalSettingsBase
        {
            // fnGetGlobals runs only after the configuration has loaded, and its result becomes
            // Globals.
            return initImpl(fnGetGlobals, settingsFile, monitorChanges);
        }

        /// <summary>
        /// Blank input returns false with an empty warning list. Input that cannot be parsed
        /// returns false with no warning entry. Each validation event, warning or error, sets the
        /// result to false and adds its message.
        /// </summary>
        public static bool IsValidSettingsConfigXml(
            string xml,
            out List<string> validationWarnings)
        {
            bool allValid = true;
            List<string> warnings = new List<string>();

            if (string.IsNullOrWhiteSpace(xml))
            {
                allValid = false;
            }
            else
            {
                allValid = true;

                string xsd = Resources.SettingsConfigXsd;

                var schema = new XmlSchemaSet();
                XmlSchema xmlSchema;
                using (XmlReader settingsXsdReader = XmlReader.Create(new StringReader(xsd)))
                {
                    // Problems with the embedded schema itself are ignored by this empty handler.
                    xmlSchema = XmlSchema.Read(settingsXsdReader, (o, e) => { });
                }
                schema.Add(xmlSchema);

                try
                {
                    // XmlResolver is null, so the loader does not fetch external references in the
                    // XML.
                    XDocument doc = XDocument.Load(new XmlTextReader(new StringReader(xml)) { XmlResolver = null });
                    doc.Validate(schema, (o, e) =>
                    {
                        allValid = false;
                        warnings.Add(e.Message);
                    });
                }
                catch (Exception)
                {
                    allValid = false;
                }
            }

            validationWarnings = warnings;

            return allValid;
        }

        #endregion

        #region STATIC PROPERTIES

        public static bool Initialized
        {
            // Only non-null ConfigData objects are assigned to _configData, so once this is true
            // it stays true.
            get { return _configData != null; }
        }

        public static bool IsSiteUnderMaintenance
        {
            get
            {
                // The refresh runs first, so an edit to the file is seen before the mode is
                // tested. Every mode other than Normal counts as maintenance.
                refreshIfNeeded();
                return _maintenanceMode != SiteMaintenanceMode.Normal;
            }
        }

        public static SiteMaintenanceMode SiteMaintenanceMode
        {
            // Returns the cached mode without a refresh. initImpl changes it only inside a web
            // request.
            get { return _maintenanceMode; }
        }
        
        #endregion

        #region SITE MAINTENANCE MODE

        /// <summary>
        /// Reads the file directly and bypasses the cached settings. A missing site element, a
        /// missing attribute, or an unparsable value gives Normal. Errors from opening or parsing
        /// the file propagate.
        /// </summary>
        public static SiteMaintenanceMode GetSiteMaintenanceModeDirect(
            string settingsFile)
        {
            XDocument doc = loadSettingsFile(settingsFile);
            XElement siteNode = doc.XPathSelectElement("/configuration/site");
            XAttribute maintenanceModeNode = siteNode?.Attributes("maintenanceMode").FirstOrDefault();
            SiteMaintenanceMode mode = maintenanceModeNode?.Value.ToEnumValue(SiteMaintenanceMode.Normal) ?? SiteMaintenanceMode.Normal;

            return mode;
        }
        /// <summary>
        /// Succeeds only from an absent attribute or the value Normal, and writes Publishing. Any
        /// other value is logged as a failure, and result carries that value. If the site element
        /// is missing, result is the enum default.
        /// </summary>
        public static bool TryEnterMaintenanceMode(
            string settingsFile,
            out SiteMaintenanceMode result)
        {
            XAttribute maintenanceModeNode = null;
            try
            {
                XDocument doc = loadSettingsFile(settingsFile);
                XElement siteNode = doc.XPathSelectElement("/configuration/site");
                if (siteNode == null)
                {
                    throw new Exception("Missing element in settings file (" + settingsFile + "): <site />");
                }
                maintenanceModeNode = siteNode.Attributes("maintenanceMode").FirstOrDefault();
                if (maintenanceModeNode == null)
                {
                    siteNode.Add(new XAttribute(
                        "maintenanceMode",
                        SiteMaintenanceMode.Publishing.ToString()));
                }
                else
                {
                    if (maintenanceModeNode.Value != SiteMaintenanceMode.Normal.ToString())
                    {
                        result = maintenanceModeNode.Value.ToEnumValue(SiteMaintenanceMode.Unknown);
                        throw new Exception("Site is already under maintenance.");
                    }
                    maintenanceModeNode.Value = SiteMaintenanceMode.Publishing.ToString();
                }

                // When the file is monitored, this write fires the change watcher, which expires
                // the cached settings.
                updateSettingsFile(doc, settingsFile);

                result = SiteMaintenanceMode.Publishing;
                return true;
            }
            catch (Exception ex)
            {
                Utility.Log.WriteException(ex, "Unable to enter maintenance mode.");
                result = maintenanceModeNode?.Value.ToEnumValue(SiteMaintenanceMode.Unknown) ?? default(SiteMaintenanceMode);
                return false;
            }
        }
        /// <summary>
        /// Removes an attribute that reads Publishing or Normal, which leaves the site at Normal.
        /// An absent attribute succeeds without writing the file. Any other value fails, and result
        /// reports that value.
        /// </summary>
        public static bool TryExitMaintenanceMode(
            string settingsFile,
            out SiteMaintenanceMode result)
        {
            XAttribute maintenanceModeNode = null;
            try
            {
                XDocument doc = loadSettingsFile(settingsFile);
                XElement siteNode = doc.XPathSelectElement("/configuration/site");
                if (siteNode == null)
                {
                    throw new Exception("Missing element in settings file (" + settingsFile + "): <site />");
                }
                maintenanceModeNode = siteNode.Attributes("maintenanceMode").FirstOrDefault();
                if (maintenanceModeNode != null)
                {
                    if (maintenanceModeNode.Value == SiteMaintenanceMode.Publishing.ToString()
                    ||  maintenanceModeNode.Value == SiteMaintenanceMode.Normal.ToString())
                    {
                        maintenanceModeNode.Remove();
                        updateSettingsFile(doc, settingsFile);
                    }
                    else
                    {
                        throw new Exception("Site is under administrative maintenance.");
                    }
                }


                result = SiteMaintenanceMode.Normal;
                return true;
            }
            catch (Exception ex)
            {
                Utility.Log.WriteException(ex, "Unable to exit maintenance mode.");
                result = maintenanceModeNode?.Value.ToEnumValue(SiteMaintenanceMode.Unknown) ?? default(SiteMaintenanceMode);
                return false;
            }
        }

        static void updateSettingsFile(
            XDocument doc,
            string settingsFile)
        {
            // Rewrites the whole file in one call, without the retries that reads get. A sharing
            // conflict therefore reaches the Try caller, which logs it and returns false.
            string xml = doc.GetFormattedXml();
            File.WriteAllText(settingsFile, xml);
        }

        // Retries with a delay to handle potential filesystem/sharing conflicts.
        private static XDocument loadSettingsFile(
            string settingsFile)
        {
            // The stream is disposed as soon as the document has loaded, so the file is not held
            // open.
            using (FileStream stream = openSettingsFile(settingsFile, FileAccess.Read))
            {
                return XDocument.Load(stream);
            }
        }
        /// <summary>
        /// Each open attempt runs on a one-shot timer callback while the caller blocks on the
        /// event. With the defaults, the first try comes after 100 ms. A file still locked after 50
        /// tries fails after about 5 seconds. A file that opens on the third try returns after
        /// about 300 ms.
        /// </summary>
        private static FileStream openSettingsFile(
            string settingsFile, 
            FileAccess access,
            int retryCount = 50, 
            double retryIntervalMs = 100)
        {
            int iterCount = 0;
            bool success = false;
            Exception lastException = null;

            FileStream stream = null;
            using (var mre = new ManualResetEventSlim(false))
            using (var timer = new Timer { Interval = retryIntervalMs, AutoReset = false })
            {
                // The callback runs on a pool thread. It shares iterCount, stream, success and
                // lastException with the waiting caller, which reads them only after Set.
                timer.Elapsed += (s, e) =>
                {
                    try
                    {
                        ++iterCount;

                        // FileShare.ReadWrite lets the open succeed while another process holds
                        // the file for reading or writing.
                        stream = new FileStream(settingsFile, FileMode.Open, access, FileShare.ReadWrite);
                        lastException = null;
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        if (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                        {
                            // A missing file or folder will not appear by waiting, so the counter
                            // jumps to the limit and the next check stops retrying.
                            iterCount = retryCount;
                        }
                        lastException = ex;
                        stream = null;
                    }
                    finally
                    {
                        // The timer has AutoReset false and is re-armed only here, after an
                        // attempt ends, so attempts never overlap.
                        if (success || (iterCount >= retryCount))
                        {
                            mre.Set();
                        }
                        else
                        {
                            ((Timer)s).Enabled = true;
                        }
                    }
                };
                timer.Enabled = true;
                // No timeout applies. The wait ends only on success or when the retry count is
                // used up.
                mre.Wait();
            }

            // lastException is cleared on success, so a non-null value means every attempt failed
            // and no stream is returned.
            if (lastException != null)
            {
                throw lastException;
            }

            return stream;
        }

		#endregion

		#region EVENT HANDLERS

		static void configurationFileExistenceChanged()
        {
            // Used when the watched file is created, deleted or renamed. Both watchers are
            // disposed, because the next refresh may settle on a different file and builds fresh
            // watchers for it.
            Utility.Log.Write("Configuration file existence changed; expiring settings.", LogVerbosity.SimpleHeader);

            cleanUp();
            expireConfiguration();
        }
        static void expireConfiguration()
        {
            Utility.Log.Write("Configuration file changed; expiring settings.", LogVerbosity.SimpleHeader);
            // Clearing _failed lets initConfiguration try again on the next refresh instead of
            // returning at once.
            lock(_syncObj)
            {
                _refreshSettings = true;
                _failed = false;
            }
        }

        #endregion

        #region STATIC METHODS

        static void cleanUp()
        {
            // Runs at the start of every initImpl, so watchers from an earlier initialization stop
            // raising events before new ones are made.
            lock (_syncObj)
            {
                if (_configExistMonitor != null)
                {
                    _configExistMonitor.Dispose();
                    _configExistMonitor = null;
                }
                if  (_configMonitor!= null)
                {
                    _configMonitor.Dispose();
                    _configMonitor = null;
                }
            }
        }
        static bool isWebSite
        {
            // True only on a thread that carries the current ASP.NET request.
            get { return System.Web.HttpContext.Current != null; }
        }

        static void refreshIfNeeded()
        {
            // A volatile check comes first, then a second check under the lock. Only one caller
            // reloads, and callers arriving during the reload see the cleared flag.
            if (_refreshSettings)
            {
                lock (_refreshSyncObj)
                {
                    if (_refreshSettings)
                    {
                        // Refreshes pass no globals factory, so Globals keeps its earlier value.
                        // They always monitor changes, whatever the first Init asked for.
                        initImpl<GlobalSettingsBase>(null, _preferredSettingsFile, true);
                        if (_maintenanceMode == SiteMaintenanceMode.Publishing)
                        {
                            // While publishing, the flag stays set, so each read reloads the file
                            // until the maintenance attribute is gone.
                            _refreshSettings = true;
                        }
                    }
                }
            }
        }

        static bool initImpl<T>(
            Func<T> fnGetGlobals,
            string preferredSettingsFile,
            bool monitorChanges)
            where T : GlobalSettingsBase
        {
            // Old watchers are disposed first, so a rerun does not leave their handlers raising
            // events.
            cleanUp();

            string actualSettingsFile = null;
            // A web application must name its settings file. A refresh passes the stored preferred
            // file, so the same rule holds on every reload.
            if (preferredSettingsFile == null && isWebSite)
            {
                throw new Exception("Bad configuration; settings file not specified.");
            }
            _preferredSettingsFile = preferredSettingsFile;

            // If the preferred file is missing, the shared file is used, or no file at all when
            // the shared one cannot be written. The preferred file's folder is then watched for it
            // to be created. When it appears, the settings expire, and the next read reinitializes
            // with the preferred file.
            if (preferredSettingsFile == null
            ||  preferredSettingsFile.SafeExists(false) == false)
            {
                // Try Renlerio ProgramData or AppData folder if we can't find the settings file
                if (VerifySharedAppSettingsFileExists())
                {
                    actualSettingsFile = GlobalSettingsPath;
                }

                // Try to identify new settings files
                if (preferredSettingsFile != null)
                {
                    _configExistMonitor = new FileSystemWatcher2
                    {
                        Path = Path.GetDirectoryName(preferredSettingsFile),
                        Filter = Path.GetFileName(preferredSettingsFile)
                    };
                    _configExistMonitor.Created += (sender, args) => configurationFileExistenceChanged();
                }
            }
            else
            {
                actualSettingsFile = preferredSettingsFile;
            }

            // Null here makes initConfiguration set _failed and throw the not-found error.
            _actualSettingsFile = actualSettingsFile;

            // The change watcher is built only when a file was found and the caller asked for
            // monitoring.
            if (_actualSettingsFile != null && monitorChanges)
            {
                lock (_syncObj)
                {
                    // Now, look for changes in the file
                    _configMonitor = new FileSystemWatcher2
                    {
                        Path = Path.GetDirectoryName(_actualSettingsFile),
                        Filter = Path.GetFileName(_actualSettingsFile)
                    };
                    _configMonitor.Changed += (sender, args) => expireConfiguration();
                    _configMonitor.Deleted += (sender, args) => configurationFileExistenceChanged();
                    _configMonitor.Renamed += (sender, args) => configurationFileExistenceChanged();
                }
            }
            else
            {
                // Don't monitor file changes
                _configMonitor = null;
            }

            bool success = false;
            try
            {
                initConfiguration();

                if (fnGetGlobals != null)
                {
                    Globals = fnGetGlobals();
                }

                if (isWebSite)
                {
                    // Tracked only inside a web request. An old value equal to the enum default is
                    // logged as the first initialization rather than as a change.
                    SiteMaintenanceMode oldMode = _maintenanceMode;
                    SiteMaintenanceMode newMode = _configData.Get<SiteSection>("site").MaintenanceMode;
                    if (oldMode != newMode)
                    {
                        Utility.Log.WriteDiagIf(Diag.Settings, () => 
                            oldMode == default(SiteMaintenanceMode)
                                ? $"Website maintenance mode initialized to '{newMode}'."
                                : $"Website maintenance mode changed from '{oldMode}' to '{newMode}'.");
                        _maintenanceMode = newMode;
                    }
                }

                // Reflects whether any settings are loaded. It can be true even when this pass
                // kept older settings after a read error.
                success = Initialized;
            }
            catch (Exception ex)
            {
                // Errors propagate when nothing has ever loaded or the load has been marked
                // failed. Otherwise they are logged and the earlier settings stay in use.
                if (_failed || Initialized == false)
                {
                    throw;
                }
                Utility.Log.WriteException(ex);
            }

            // If everything checks out, start monitoring configuration changes...

            if (_configExistMonitor != null)
            {
                // When the catch rethrows, these lines are never reached, and the watchers stay
                // off until the next initImpl.
                _configExistMonitor.EnableRaisingEvents = true;
            }
            if (_configMonitor != null)
            {
                _configMonitor.EnableRaisingEvents = true;
            }

            return success;
        }
        static void initConfiguration()
        {
            // After a fatal failure, nothing is read until expireConfiguration clears the flag. A
            // repeated Init then returns false without throwing, because Initialized is still
            // false.
            if (_failed)
            {
                return;
            }

            if (string.IsNullOrEmpty(_actualSettingsFile))
            {
                _failed = true;
                throw new Exception("Renlerio configuration file not found.");
            }

            Exception lastException = null;
            lock (_syncObj)
            {
                // Reads happen only while a refresh is pending or nothing has loaded. After
                // falling back to the previous settings, the remaining iterations just yield.
                for (int i = 0; i < ReadAttemptCount; ++i)
                {
                    if (_refreshSettings || _configData == null)
                    {
                        ConfigData configData = null;
                        try
                        {
                            var map = new ExeConfigurationFileMap { ExeConfigFilename = _actualSettingsFile };
                            // The two-argument overload: Mono's System.Configuration lacks the one
                            // that preloads every section, and sections load on first use anyway.
                            var cfgObj = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                            // Cleared before the object is built, so a change event during this
                            // read sets the flag again and forces one more reload.
                            _refreshSettings = false;
                            configData = new ConfigData(cfgObj);
                            lastException = null;
                        }
                        catch (ConfigurationErrorsException ex)
                        {
                            // Only attempts 0 and 1 retry. The third failure, or any failure
                            // without an inner IOException, goes to the branches below.
                            if (i < ReadAttemptCount - 1  &&  ex.InnerException is IOException)
                            {
                                // Try again
                                Thread.Sleep(50);
                                lastException = ex;
                            }
                            else if (_configData == null) // previous settings may not even have loaded, so we can't fail back ...
                            {
                                _failed = true;
                                throw;
                            }
                            else  // fail back to previous settings
                            {
                                _failed = false;
                                _refreshSettings = false;
                                lastException = ex;
                            }
                        }
                        // Only a fully built object replaces the current settings. Exceptions of
                        // other types leave the loop and reach initImpl's catch.
                        if (configData != null && configData.IsValid)
                        {
                            _configData = configData;
                            break;
                        }
                    }
                    Thread.Yield();
                }
            }
            if (lastException != null)
            {
                // lastException is cleared by a successful read, so this logs only when a failure
                // was left unresolved.
                Utility.Log.WriteException(lastException, "Error in configuration file; reverting to previous configuration settings.");
            }
        }

		#endregion

		#region STATIC FIELDS

		/// <summary>
		/// Also serves as the session key under which User stores each session's settings.
		/// </summary>
		const string settingsConfigFileName = "settings.config";

		/// <summary>
		/// Name of the shared file that all applications fall back to under the app-data folder.
		/// </summary>
		const string settingsFileName = "RenlerioSettings.config";

		static readonly object _syncObj = new object();
		/// <summary>
		/// refreshIfNeeded holds this lock while initImpl takes _syncObj inside it. Watcher
		/// callbacks take only _syncObj.
		/// </summary>
		static readonly object _refreshSyncObj = new object();
        static ConfigData _configData;

        static volatile bool _refreshSettings = true; // force read settings the first time
        /// <summary>
        /// Set when no settings could load at all. It blocks further reads until a file event
        /// clears it.
        /// </summary>
        static volatile bool _failed;

        static string _preferredSettingsFile;
        /// <summary>
        /// The file actually in use, which may be the shared path when the preferred file is
        /// missing.
        /// </summary>
        static string _actualSettingsFile;

        /// <summary>
        /// Written only by initImpl inside a web request.
        /// </summary>
        static SiteMaintenanceMode _maintenanceMode;

        /// <summary>
        /// Watches for the preferred file to be created while the shared file stands in for it.
        /// </summary>
        static FileSystemWatcher2 _configExistMonitor;
        static FileSystemWatcher2 _configMonitor;

        // The file used by all Renlerio applications if the application-specific settings file doesn't exist
        public static readonly string GlobalSettingsPath = Path.Combine(SharedAppSettingsFolderName, SharedAppSettingsFileName);
		
        public static string SettingsConfigFileName
        {
            get { return settingsConfigFileName; }
        }

        public static string SharedAppSettingsFolderName
        {
            get { return NamedPath.RenlerioAppDataPath; }
        }
        public static string SharedAppSettingsFileName
        {
            get { return settingsFileName; }
        }
		public static bool SharedAppSettingsFileExists
		{
			get { return GlobalSettingsPath.SafeExists(false); }
		}

		#endregion

        #region PROPERTIES

        public static GlobalSettingsBase Globals
        {
            // Set only when an Init overload is given a factory. Refreshes keep the existing
            // value.
            get;
            private set;
        }

        public static WebConfigGlobalSettings WebGlobals
        {
            // Null when Globals is not a WebConfigGlobalSettings.
            get { return Globals as WebConfigGlobalSettings; }
        }

        public static ConfigSettings User
        {
            get
            {
                // The refresh comes first, so a reload moves DateStamp forward before the session
                // copy is compared with it.
                refreshIfNeeded();

                ConfigSettings settings = null;

                var ctx = System.Web.HttpContext.Current;
                var session = ctx?.Session;
                if (session != null)
                {
                    settings = session[SettingsConfigFileName] as ConfigSettings;
                    // The comparison uses <=, so equal times also rebuild. For example, a copy
                    // created at t=3 is replaced after a reload stamped t=5.
                    if (settings == null || (_configData != null && settings.CreateTime <= _configData.DateStamp))
                    {
                        // Either settings have expired or the current settings were created before the
                        // underlying settings were refreshed; reset the settings
                        settings = new ConfigSettings(true, _configData);
                        session[SettingsConfigFileName] = settings;
                    }
                }

                // Outside a session, every caller gets the shared baseline settings of the loaded
                // ConfigData.
                return settings ?? _configData.BaselineSettings;
            }
        }

        /// <summary>
        /// Drops the session's own settings object, so the next read of User rebuilds it.
        /// </summary>
        public static void InvalidateUserConfiguration()
        {
            // Does nothing outside a request or when the request has no session.
            System.Web.HttpContext.Current?.Session?.Remove(SettingsConfigFileName);
        }

        public static SiteSettings Site
        {
            // Read through User, so it gets the same refresh and per-session copy.
            get { return User.Site; }
        }
        public static DiagnosticsSettings Diagnostics
        {
            get { return User.Diagnostics; }
        }
        /// <summary>
        /// While the first load builds its settings, the log section's defaults: a section error
        /// is logged with them, as a reload logs it with the previous settings.
        /// </summary>
        public static LogSettings Log
        {
            // Before the first load, the flag is set, so this goes through User and triggers the
            // load. During that load the flag has already been cleared and nothing is loaded yet,
            // so section errors are logged with defaults instead of re-entering the load.
            get { return Initialized || _refreshSettings ? User.Log : new LogSection().CreateSettings(false); }
        }

        #endregion
    }
}
