using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Identity;
using Renlerio.Common.Messaging;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using Renlerio.Common.Web;
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace Renlerio.MPC.WebComponents.Configurator
{
    /// <summary>
    /// Provides access to the ASP.NET Request and Session objects of the current request
    /// </summary>
    public static class Globals
    {
        #region Fields (and friends)

        /// <summary>
        /// Double-checked with the lock in initialize so the popup cleanup runs once per app
        /// domain; the flag is not volatile, and the lock is what makes the second check reliable.
        /// </summary>
        static bool _isFirstLoad = true;
        static readonly object _firstLoadSyncObj = new object();

        /// <summary>
        /// Database version required to execute this version of the Renlerio CPQ runtime components.
        /// </summary>
        /// <remarks>
        /// The database version is incremented on any DDL diff during db upgrade.
        /// 
        /// NOTE: When bumping the required database version, make sure to update
        /// the following wxs installer file in the previous release branch:
        /// Renlerio.MPC.Installer\Configurator\Source\Include\EXP_COMMON_VARIABLES.wxi
        /// </remarks>
        public const string RequiredDbVersion = "08.00.0053";

        static TimeZoneMapper _timeZoneMapper;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the timezone mapper instance for use during the session.
        /// </summary>
        public static TimeZoneMapper TimeZoneMapper
        {
            get
            {
                if (_timeZoneMapper == null)
                    throw new ArgumentException("TimeZoneMapper has not been initialized.");
                return _timeZoneMapper;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the time zone mapper from the WindowsTimeZones.xml file location derived
        /// via deployment settings.
        /// </summary>
        public static void InitializeTimeZoneMapper()
        {
            string path = WebPath.GetPath(WebPathEntry.DataPath, "WindowsTimeZones.xml", WebPathType.ConfiguratorDefaultContent);
            _timeZoneMapper = new TimeZoneMapper(path);
        }

        /// <summary>
        /// Returns true if the version of the connected database is compatible with 
        /// this version of the Renlerio CPQ runtime components.
        /// </summary>
        public static bool IsDatabaseCompatible(out string currVersion)
        {
            currVersion = DataUtil.GetDatabaseVersion();

            // NOTE: Do not consume CLR version revision in the comparison.
            return (currVersion == Globals.RequiredDbVersion);
        }

        /// <summary>
        /// Returns true if the engine is loaded.
        /// </summary>
        public static bool IsCompatibilityEngineInitialized()
        {
            // The result is false when there is no user state, no graph or no engine;
            // null-conditional access means none of these cases throws.
            return (UserState.Get()?.CompatEngineGraph?.CompatEngine != null);
        }

        /// <summary>
        /// Initializes the compatibility engine hierarchy for the current session.
        /// </summary>
        /// <returns>Starts a new Renlerio CPQ configuration session based on the information currently available via the global host context.</returns>
        [Obsolete("InitializeCompatibilityEngine() is obsolete and will be removed in a future version.", false)]
        public static bool InitializeCompatibilityEngine()
        {
            return InitializeCompatibilityEngine(null);
        }

        /// <summary>
        /// Initializes the compatibility engine hierarchy for the current session.
        /// </summary>
        /// <param name="initSettings">Contains configurator/integrator related initialization settings, most specifically the initial configuration selection screen mode</param>
        /// <returns>Starts a new Renlerio CPQ configuration session based on the information currently available via the global host context.</returns>
        public static bool InitializeCompatibilityEngine(WebConfiguratorInitSettings initSettings)
        {
            var siteSettings = ExpSettings.Site;

            switch (siteSettings.OperatingMode)
            {
                case SiteOperatingMode.Off:
                    // The site/sessionproxy is offline; do not initialize.
                    return false;
                default:
                    // Do not startup configurator experience if site is under maintenance.
                    if (ExpSettings.IsSiteUnderMaintenance)
                        return false;
                    break;
            }

            // This creates user state when none exists, so every later step can assume a non-null
            // instance.
            var userState = UserState.Get(true);

            if (initSettings == null)
            {
                initSettings = new WebConfiguratorInitSettings();
            }

            // The settings are stored before the mode is adjusted below, but they are the same
            // object, so the stored copy sees that change.
            userState.InitSettings = initSettings;

            switch (siteSettings.OperatingMode)
            {
                case SiteOperatingMode.ReadOnly:
                    // A read-only site always forces read-only. A full-access site still respects
                    // a read-only request from the caller.
                    initSettings.Mode = ConfiguratorMode.ReadOnly;
                    break;
                case SiteOperatingMode.On:
                case SiteOperatingMode.Production:
                    if (initSettings.Mode != ConfiguratorMode.ReadOnly)
                        initSettings.Mode = ConfiguratorMode.FullAccess;
                    break;
            }

            // Clear existing configuration.
            clearSessionArtifacts(userState);

            var success = false;
            var context = new WebConfiguratorContext(initSettings.InteractionMode)
            {
                HostXmlContext = initSettings.ContextProperties,
                UserAccess = new UserAccess(AccessLevel.FullAccess, null),
                Constraints = initSettings.Constraints ?? new SeriesModelConstraints()
            };

            var proxy = WebIntegratorProxyFactory.GetProxyDirect();
            // proxy.Dispose in the finally runs even when the version or data checks in initialize
            // throw.
            try
            {
                // Always perform full web configurator/ and web integration assets/state checks/reloads upon initialize.
                initialize();

                LoadResult connectResult;

                // Supplied configuration XML, or an unauthenticated connect, skips the integrator
                // Load call. Unauthenticated connects with no XML therefore get a successful
                // result carrying a null configuration.
                if (!string.IsNullOrEmpty(initSettings.Configuration)
                    ||
                    initSettings.ConnectParameters is UnauthenticatedConnectParameters)
                {
                    // Create a "mock" connect result (load success) even though the Load() call wasn't used to retrieve the xml.
                    connectResult = FullXmlLoadResult.Success(new WebIntegratorContext(), initSettings.Configuration);
                }
                else
                {
                    connectResult = proxy.Load(context, initSettings.ConnectParameters);
                }

                var connectResultWithXml = connectResult as FullXmlLoadResult;

                // Setup time zone info.
                if (ExpSettings.Site.UserInterface.UserTimeZoneDeviceOverride && initSettings.UserTimeZoneInfo != null)
                {
                    context.UserTimeZone = initSettings.UserTimeZoneInfo;
                }

                // Store configurator context.
                userState.SetConfiguratorContext(context, connectResultWithXml);

                // An invalid license only logs a warning; initialization continues.
                validateLicense(context.License);

                emitConfiguratorContext(context);

                var screenMode = ConfigurationSelectionScreenMode.Default;
                if (userState.Snapshots.Any())
                {
                    screenMode = ConfigurationSelectionScreenMode.AddArtifact;
                    // Existing snapshots force the add-artifact screen. A LineItemId of -1 then
                    // fails the IsValidLineItemId check, so the root configuration path below is
                    // taken.
                    initSettings.LineItemId = -1;
                }

                // Initialize compatibility engine.
                if (connectResult != null && connectResult.IsSuccessful)
                {
                    var isConfiguratorXml = !string.IsNullOrWhiteSpace(connectResultWithXml?.ConfigurationXml);

                    if (isConfiguratorXml &&
                        ConfigurationMgr.IsValidLineItemId(initSettings.LineItemId, userState))
                    {
                        ConfigurationMgr.Begin(initSettings.LineItemId, false, userState);
                    }
                    else
                    {
                        userState.CompatEngineGraph.InitRootConfiguration(isConfiguratorXml, -1, screenMode == ConfigurationSelectionScreenMode.AddArtifact);
                    }

                    userState.CompatEngineGraph.ConfigurationSelectionScreen = screenMode;

                    // Indicate success if we have a valid step.
                    var step = userState.GetCurrentStep();
                    success = step != ConfigStep.Invalid;
                }
                
                // Catch/recover from an invalid configurator xml scenario
                // (i.e. InitRootConfiguration will not throw with a null or empty xml param so we have to double check)
                if (!success)
                {
                    clearSessionArtifacts(userState);
                    userState.CompatEngineGraph.InitRootConfiguration(false, -1, false);
                    
                    // Indicate success if we have a valid step.
                    var step = userState.GetCurrentStep();
                    success = step != ConfigStep.Invalid;
                }
            }
            finally
            {
                proxy.Dispose();
            }

            return success;
        }

        /// <summary>
        /// Retrieves the configuration from the integrator from the current host context
        /// without loading the engine.
        /// </summary>
        internal static string RetrieveConfiguration()
        {
            // Clear existing configuration.
            clearSessionArtifacts();

            WebConfiguratorContext context = new WebConfiguratorContext(WebConfiguratorInteractionMode.Redirection)
            {
                HostXmlContext = null,
                UserAccess = new UserAccess(AccessLevel.FullAccess, null),
                Constraints = new SeriesModelConstraints()
            };

            // Make sure the configurator principal is up to date.
            var principal = HttpContext.Current.User;
            // When the current user is not already a ConfiguratorPrincipal, this loads one, so the
            // securables reflect the configurator identity.
            ConfiguratorPrincipal configPrincipal =
                principal as ConfiguratorPrincipal ??
                ConfiguratorAuthenticationModule.LoadAndRetrieveConfiguratorPrincipal();

            context.MergeSecurables(configPrincipal.EnumIdentitySecurables());

            // Open the proxy
            var proxy = WebIntegratorProxyFactory.GetProxyDirect();
            try
            {
                FullXmlLoadResult result = proxy.Load(context, null) as FullXmlLoadResult;
                if (result != null && result.IsSuccessful)
                {
                    return result.ConfigurationXml;
                }
            }
            finally
            {
                proxy.Dispose();
            }

            // The result is null both when the load fails and when the result is not a
            // FullXmlLoadResult.
            return null;
        }
        
        /// <summary>
        /// Throws if no database is specified or if Renlerio CPQ is configured to use a configurator database (Renlerio_CONFIG).
        /// </summary>
        public static void CheckDatabaseSpecification()
        {

            if (string.IsNullOrWhiteSpace(DataConfigSettings.DatabaseName))
            {
                throw new ArgumentException("Invalid database specification; database name must be specified.");
            }

            if (Data.IsConfigDatabase(DataConfigSettings.DatabaseName))
            {
                throw new ArgumentException("Invalid database specification; Renlerio_CONFIG is no longer supported in the configurator.  A configurator database must be specified.");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Clears artifacts that may be present in session state from possible prior
        /// configurator sessions.
        /// </summary>
        private static void clearSessionArtifacts(UserState userState = null)
        {
            // Clearing is best effort; a failure is logged so that a fresh session can still
            // start.
            try
            {
                userState = userState ?? UserState.Get(true);
                userState.CompatEngineGraph?.Clear();
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unexpected error clearing session artifacts.");
            }
        }

        /// <summary>
        /// Performs the necessary code to start/setup sessions. 
        /// </summary>
        private static void initialize()
        {
            // Verify that the database version is compatible with this version of the Renlerio CPQ runtime components.
            string currVersion;
            // An empty detected version usually means the app pool account cannot read the
            // version, which is why that message carries permission hints.
            if (!IsDatabaseCompatible(out currVersion))
            {
                if (string.IsNullOrEmpty(currVersion))
                {
                    // Unable to detect version.  Provide some tips in the error message to the user.
                    string error = string.Format(
                        CultureInfo.CurrentCulture,
                        "Invalid database version." + Environment.NewLine + Environment.NewLine +

                        "Required: {0}" + Environment.NewLine +
                        "Detected: UNDETERMINED" + Environment.NewLine +
                        "Server:   {1}" + Environment.NewLine +
                        "Database: {2}" + Environment.NewLine + Environment.NewLine +

                        "The application was unable to detect the database version." + Environment.NewLine +
                        "Please verify that the IIS application pool user account has RenlerioWebUser rights in the database.",

                        RequiredDbVersion,
                        DataConfigSettings.ServerName,
                        DataConfigSettings.DatabaseName);
                    throw new ArgumentException(error);
                }
                else
                {
                    string error = string.Format(
                        CultureInfo.CurrentCulture,
                        "Invalid database version." + Environment.NewLine + Environment.NewLine +

                        "Required: {0}" + Environment.NewLine +
                        "Detected: {1}" + Environment.NewLine +
                        "Server:   {2}" + Environment.NewLine +
                        "Database: {3}",

                        RequiredDbVersion,
                        currVersion,
                        DataConfigSettings.ServerName,
                        DataConfigSettings.DatabaseName);
                    throw new ArgumentException(error);
                }
            }

            // Verify that there is a Published Dataset in the database.  A dataset must be 
            // Published before the Renlerio CPQ engine can run against it.
            int count = Data.GetValue<int>("SELECT COUNT(*) FROM dbo.CT_PublishSet", 0);
            // The engine needs at least one published dataset, so an empty CT_PublishSet stops the
            // session early with a readable message.
            if (count == 0)
            {
                throw new ArgumentException("Unable to initialize the Renlerio CPQ application; there is currently no data published.");
            }

            // Ensure the cache is initialized to normal defaults
            // Note: typically called by Global.Application_Start, but needs to be called
            // prior to session initialization, which most commonly calls this config/init
            // method.
            CompatEngineCache.Initialize(null);

            // If this is the first Session to load within the Application...
            if (_isFirstLoad)
            {
                lock (_firstLoadSyncObj)
                {
                    if (_isFirstLoad)
                    {
                        clearPopupState();
                        _isFirstLoad = false;
                    }
                }
            }
        }

        /// <summary>
        /// Removes/cleans up existing popup state leaked by previous configurator
        /// sessions.
        /// </summary>
        private static void clearPopupState()
        {
            // Cleanup failure is logged and ignored; _isFirstLoad is still cleared afterwards, so
            // there is no retry.
            using (new DiagTiming(new DiagLog(DiagLevel.Two), "Pre-run cleanup."))
            {
                try
                {
                    const string storedProc = "CP_CleanUpSessions";
                    DataCommand command = new DataCommand(storedProc, CommandType.StoredProcedure);
                    Data.Execute(command);
                }
                catch (Exception e)
                {
                    Log.WriteException(e, "Unable to clear popup state from database.");
                }
            }
        }

        private static void validateLicense(LicenseData license)
        {
            // These cases mean no license at all. They return early so the user-count message
            // below never prints meaningless numbers.
            if (license == null || license.IsUnlicensedOrgName || LicenseData.Unlicensed == license)
            {
                Log.WriteWarning("Renlerio CPQ license violation detected; product is not licensed or no license detected.");
                return;
            }

            if (!license.IsLicensed)
            {
                Log.WriteWarning(string.Format("{0}; license valid for {1} users, {2} users detected.", "Renlerio CPQ license violation detected", license.MaxRegisteredUserCount, license.HostSystemRegisteredUserCount));
            }
        }

        private static void emitConfiguratorContext(WebConfiguratorContext context)
        {
            // This method builds the string only at diagnostic level one or higher, so normal
            // requests skip it.
            if (!ExpSettings.Diagnostics.IsLevelOne())
                return;

            StringBuilder info = new StringBuilder();
            string indent = string.Empty;

            info.AppendLine("CPQ Initialization Context:");

            info.AppendLine(indent + "---------------------");
            info.AppendFormat(indent + "User Access:   {0}{1}\r\n", context.UserAccess.Level, string.IsNullOrEmpty(context.UserAccess.Reason) ? string.Empty : " (" + context.UserAccess.Reason + ")");
            info.AppendFormat(indent + "User TimeZone: {0}\r\n", context.UserTimeZone?.Id ?? "Unspecified");
            info.AppendLine(indent + "---------------------");

            info.AppendLine(indent + "Integrator Securables:");
            foreach (var securable in context.EnumSecurables())
            {
                info.AppendFormat(indent + " - ({0}) {1}: {2}\r\n", securable.TypeId, securable.ObjectId, securable.ObjectName);
            }

            info.AppendLine(indent + "ConfiguratorPrincipal Securables:");
            var principal = HttpContext.Current.User;
            ConfiguratorPrincipal configPrincipal =
                principal as ConfiguratorPrincipal ??
                ConfiguratorAuthenticationModule.LoadAndRetrieveConfiguratorPrincipal();
            foreach (var securable in configPrincipal.EnumIdentitySecurables(true))
            {
                info.AppendFormat(indent + " - ({0}) {1}: {2}\r\n", securable.TypeId, securable.ObjectId, securable.ObjectName);
            }

            info.AppendLine(indent + "---------------------");
            info.AppendLine(indent + "Inbound Properties:");
            foreach (var property in context.EnumContextVariables())
            {
                info.AppendFormat(indent + " - mpc.{0}: {1}\r\n", property.Item1, property.Item2 ?? "[NULL]");
            }

            info.AppendLine(indent + "---------------------");
            info.AppendLine(indent + "Integrator Functions:");
            // Functions from the builder take precedence; the CustomFunctions list is used only
            // when the builder has none.
            var functionNames = context.CustomFunctionBuilder?.HasFunctions == true ?
                context.CustomFunctionBuilder.FunctionNames() :
                context.CustomFunctions?.Select(x => x.Name);
            if (functionNames != null)
            {
                foreach (var function in functionNames)
                    info.AppendFormat(indent + " - {0}\r\n", function);
            }

            var channel = MessageHelper.GetDiagOutputChannel();
            // The text goes both to the diagnostic message channel and to the log.
            channel.Send(() => info.ToString(), MessageType.Information);

            Log.WriteDiag(info.ToString());
        }

        #endregion Private Methods
    }
}
