/*
 * Maps the site configuration section onto a tree of System.Configuration elements, then turns
 * that tree into a matching SiteSettings object. A call to SiteSection.CreateSettings walks the
 * tree depth-first. Each element builds its own settings object and calls CreateSettings on its
 * children, passing the same factorOverrides flag down. Elements derived from
 * OverridableElementBase route each value through GetProperty, giving it the attribute name and a
 * lambda that reads the configured value. Plain ConfigurationElement types copy their properties
 * directly and never use the flag. Several branches force the flag to false, and the
 * user-interface branch also consults integrator globals and the current request's browser while
 * resolving the theme.
 */
#region

using System;
using System.Configuration;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;

#endregion

namespace Renlerio.Common.Configuration.Settings {
    /// <summary>
    /// Root of the site configuration section. Each element's CreateSettings copies the parsed
    /// config values into a SiteSettings object. When factorOverrides is true, only the members
    /// read through GetProperty with that flag can take a per-site override.
    /// </summary>
    public sealed class SiteSection : OverridableSectionBase, IConfigSettings<SiteSettings> {
        #region Constants

        /// <summary>
        /// Each name is both the XML attribute read by the configuration system and the key handed
        /// to GetProperty. Renaming one changes the config file format and the override lookup
        /// together.
        /// </summary>
        private const string SETTING_DEPLOYMENTMODE = "deploymentMode";
        private const string SETTING_OPERATINGMODE = "operatingMode";
        private const string SETTING_MAINTENANCEMODE = "maintenanceMode";
        private const string SETTING_DOCUMENTVERSION = "documentVersion";
        private const string SETTING_ENVIRONMENTNAME = "environmentName";
        private const string SETTING_KEEPALIVEINTERVAL = "keepAliveInterval";
        /// <summary>
        /// These are the names of the child elements nested directly under the section. Each maps
        /// to one of the nested element types below and to one child CreateSettings call.
        /// </summary>
        private const string SECTION_CPQ = "cpq";
        private const string SECTION_IMAGING = "imaging";
        private const string SECTION_USERINTERFACE = "userInterface";
        private const string SECTION_SERVICES = "services";

        /// <summary>
        /// The maintenance attribute name is exposed internally so other code can find this
        /// attribute by name without repeating the literal.
        /// </summary>
        internal const string MaintenanceAttributeName = SETTING_MAINTENANCEMODE;

        /// <summary>
        /// The defaults are constants because attribute arguments such as DefaultValue must be
        /// compile-time constants. The same value then appears in the attribute and in any getter
        /// that needs a fallback.
        /// </summary>
        public const SiteDeploymentMode DefaultDeploymentMode = SiteDeploymentMode.OnPrem;
        public const SiteOperatingMode DefaultOperatingMode = SiteOperatingMode.On;
        public const SiteMaintenanceMode DefaultMaintenanceMode = SiteMaintenanceMode.Normal;
        /// <summary>
        /// This value is used when the documentVersion attribute is absent. It is passed on as a
        /// string, and nothing in this section parses it.
        /// </summary>
        public const string DefaultDocumentVersion = "0.0.0.0";
        public const string DefaultEnvironmentName = "";
        /// <summary>
        /// 300 seconds is 5 minutes. The value must stay between MinKeepAliveInterval and
        /// MaxKeepAliveInterval, or the IntegerValidator on KeepAliveInterval rejects the config.
        /// </summary>
        public const int DefaultKeepAliveInterval = 300; // 5 minutes (in seconds)
        /// <summary>
        /// This is the lower bound for the IntegerValidator on KeepAliveInterval. The check is
        /// inclusive, so 30 itself loads and 29 is rejected when the configuration is read.
        /// </summary>
        public const int MinKeepAliveInterval = 30;
        /// <summary>
        /// 1080 seconds is 18 minutes. Together with the 30-second minimum, this is the range the
        /// validator accepts for the keep-alive interval.
        /// </summary>
        public const int MaxKeepAliveInterval = 1080; // 18 minutes (in seconds)        

        #endregion Constants

        #region Methods

        /// <summary>
        /// DeploymentMode, DocumentVersion and EnvironmentName are copied as configured and never
        /// take an override. Only OperatingMode and KeepAliveInterval pass factorOverrides at this
        /// level. MaintenanceMode is not copied into SiteSettings here.
        /// </summary>
        public SiteSettings CreateSettings(bool factorOverrides) {
            // Object initializer assignments run in the order written, so the scalar values are
            // resolved first and the child trees are built in the order CPQ, Imaging,
            // UserInterface, Services. Each child receives the caller's flag unchanged, and
            // whether the flag has any effect is decided inside that child's CreateSettings.
            return new SiteSettings {
                DeploymentMode = DeploymentMode,
                OperatingMode = GetProperty(SETTING_OPERATINGMODE, factorOverrides, () => OperatingMode),
                DocumentVersion = DocumentVersion,
                EnvironmentName = EnvironmentName,
                KeepAliveInterval = GetProperty(SETTING_KEEPALIVEINTERVAL, factorOverrides, () => KeepAliveInterval),
                CPQ = CPQ.CreateSettings(factorOverrides),
                Imaging = Imaging.CreateSettings(factorOverrides),
                UserInterface = UserInterface.CreateSettings(factorOverrides),
                Services = Services.CreateSettings(factorOverrides),
            };
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Read with a direct cast rather than GetValid, so the value is whatever the configuration
        /// system parsed or its DefaultValue.
        /// </summary>
        [ConfigurationProperty(SETTING_DEPLOYMENTMODE, DefaultValue = DefaultDeploymentMode, IsRequired = false)]
        [SettingsEditorInfo("Deployment Mode", "Determines the deployment mode of Renlerio CPQ.")]
        public SiteDeploymentMode DeploymentMode { get { return (SiteDeploymentMode)base[SETTING_DEPLOYMENTMODE]; } set { base[SETTING_DEPLOYMENTMODE] = value; } }

        /// <summary>
        /// This is the only mode at this level that CreateSettings lets an override replace.
        /// </summary>
        [ConfigurationProperty(SETTING_OPERATINGMODE, DefaultValue = DefaultOperatingMode, IsRequired = false)]
        [SettingsEditorInfo("Operating Mode", "Determines the current operating mode of Renlerio CPQ.")]
        public SiteOperatingMode OperatingMode { get { return (SiteOperatingMode)base[SETTING_OPERATINGMODE]; } set { base[SETTING_OPERATINGMODE] = value; } }

        /// <summary>
        /// Gets or sets the setting describing the current maintenance mode.
        /// </summary>
        /// <remarks>
        /// Changes to this property trigger a maintenance web.config change event.
        /// </remarks>
        [MaintenanceModeOnChange]
        [ConfigurationProperty(SETTING_MAINTENANCEMODE, DefaultValue = DefaultMaintenanceMode, IsRequired = false)]
        [SettingsEditorInfo("Maintenance Mode", "Determines the current maintenance mode of Renlerio CPQ.  This is usually dictated by the publisher, but may be influenced by an administrator.")]
        [EnumList(SiteMaintenanceMode.Unknown, Behavior = EnumListBehavior.Exclude)]
        public SiteMaintenanceMode MaintenanceMode { get { return (SiteMaintenanceMode)base[MaintenanceAttributeName]; } set { base[MaintenanceAttributeName] = value; } }

        /// <summary>
        /// Defaults to an empty string, so code reading it must treat an empty name as "not set".
        /// </summary>
        [ConfigurationProperty(SETTING_ENVIRONMENTNAME, DefaultValue = DefaultEnvironmentName, IsRequired = false)]
        [SettingsEditorInfo("Environment Name", "Determines the name that identifies the site to Renlerio CPQ (i.e. for site-specific mappings, rules, and data source connections).")]
        public string EnvironmentName { get { return (string)base[SETTING_ENVIRONMENTNAME]; } set { base[SETTING_ENVIRONMENTNAME] = value; } }

        /// <summary>
        /// The validator bounds the value to 30–1080 seconds. For example, 20 or 1200 fails
        /// validation instead of being clamped.
        /// </summary>
        [ConfigurationProperty(SETTING_KEEPALIVEINTERVAL, DefaultValue = DefaultKeepAliveInterval, IsRequired = false)]
        [IntegerValidator(MinValue = SiteSection.MinKeepAliveInterval, MaxValue = SiteSection.MaxKeepAliveInterval)]
        [SettingsEditorInfo("Keep-Alive Interval", "Specifies the frequency, in seconds, that a connected configurator client will issue a keep-alive request to the server to ensure the session does not time out.")]
        public int KeepAliveInterval { get { return (int)base[SETTING_KEEPALIVEINTERVAL]; } set { base[SETTING_KEEPALIVEINTERVAL] = value; } }

        /// <summary>
        /// Marked read-only for the settings editor. CreateSettings copies it without an override
        /// lookup.
        /// </summary>
        [ConfigurationProperty(SETTING_DOCUMENTVERSION, DefaultValue = DefaultDocumentVersion, IsRequired = false)]
        [SettingsEditorInfo("Document Version", "Determines the version string used to identify the version of the configuration file; this setting is read-only.", IsReadOnly = true)]
        public string DocumentVersion { get { return (string)base[SETTING_DOCUMENTVERSION]; } set { base[SETTING_DOCUMENTVERSION] = value; } }

        /// <summary>
        /// Child sections are not required. The cast assumes the configuration system supplies an
        /// element even when the section is absent from the config, since CreateSettings
        /// dereferences it without a null check.
        /// </summary>
        [ConfigurationProperty(SECTION_CPQ, IsRequired = false)]
        [SettingsEditorInfo("CPQ", "Settings that pertain to the Renlerio CPQ website.")]
        public CPQElement CPQ { get { return (CPQElement)base[SECTION_CPQ]; } set { base[SECTION_CPQ] = value; } }

        /// <summary>
        /// Like CPQ, this child is cast from the base indexer and dereferenced by CreateSettings
        /// without a null check. ImagingElement is a plain ConfigurationElement, so the flag it is
        /// given never changes its values.
        /// </summary>
        [ConfigurationProperty(SECTION_IMAGING, IsRequired = false)]
        [SettingsEditorInfo("Imaging", "Settings that pertain to the dynamic image rendering.")]
        public ImagingElement Imaging { get { return (ImagingElement)base[SECTION_IMAGING]; } set { base[SECTION_IMAGING] = value; } }

        /// <summary>
        /// Of the four children, UserInterfaceElement is the one whose CreateSettings depends on
        /// more than configuration. It also reads integrator globals and the current request's
        /// browser when it resolves the theme.
        /// </summary>
        [ConfigurationProperty(SECTION_USERINTERFACE, IsRequired = false)]
        [SettingsEditorInfo("User Interface", "Settings that pertain to the user interface within the Renlerio CPQ website.")]
        public UserInterfaceElement UserInterface { get { return (UserInterfaceElement)base[SECTION_USERINTERFACE]; } set { base[SECTION_USERINTERFACE] = value; } }

        /// <summary>
        /// ServicesElement passes the flag on to WebConfigurator and Publisher. Both of those copy
        /// their configured values directly.
        /// </summary>
        [ConfigurationProperty(SECTION_SERVICES, IsRequired = false)]
        [SettingsEditorInfo("Services", "Settings that pertain to services hosted within the Renlerio CPQ website.")]
        public ServicesElement Services { get { return (ServicesElement)base[SECTION_SERVICES]; } set { base[SECTION_SERVICES] = value; } }

        #endregion Properties

        #region Nested Elements

        /// <summary>
        /// CPQ website settings. Several members are read with factorOverrides forced to false, so
        /// a per-site override never applies to them, whatever the caller asks.
        /// </summary>
        public sealed class CPQElement : OverridableElementBase, IConfigSettings<SiteSettings.CPQSettings> {
            #region Constants

            /// <summary>
            /// This is the element name under which FunctionsElement stores its tax-service child.
            /// Unlike the other names in this block, it is public.
            /// </summary>
            public const string SECTION_AVALARA = "avalara";

            /// <summary>
            /// These are the attribute names on the CPQ element. As at section level, each one is
            /// also the GetProperty key for its member in CreateSettings.
            /// </summary>
            private const string SETTING_MULTICONFIG = "multipleConfigurations";
            private const string SETTING_RETAINCONFIGSTATEONCLOSE = "retainConfigStateOnClose";

            private const string SETTING_FORCEMODELSELECTION = "forceModelSelection";
            private const string SETTING_INCLUDEEMPTYSERIES = "includeEmptySeries";
            private const string SETTING_USECUSTOMMODELSELECTOR = "useCustomModelSelector";
            private const string SETTING_PREFERREDPUBLISHSET = "preferredPublishSet";
            private const string SETTING_PREFERREDPUBLISHSETTITLE = "preferredPublishSetTitle";
            private const string SETTING_DEBUGIDS = "debugIds";
            private const string SETTING_DEFAULTOPTIONSORTORDER = "defaultOptionSortOrder";
            private const string SETTING_IGNORESTARTENDDATES = "ignoreStartEndDates";
            private const string SETTING_SAVELEGACYCONFIGDATA = "saveLegacyConfigurationData";
            private const string SETTING_MAXCONFIGDEPTH = "maxConfigDepth";
            private const string SETTING_RECALCMAXITERATIONS = "recalcMaxIterations";
            private const string SETTING_BATCHOPTION = "batchOption";
            private const string SETTING_AUTODRAFTMODE = "autoDraftMode";
            private const string SETTING_ALLOWCONFIGLOCK = "allowConfigLock";
            private const string SETTING_MAXUNDOHISTORYSIZE = "maxUndoHistorySize";
            private const string SETTING_NESTEDCONFIGRECALCMETHODOLOGY = "nestedConfigRecalcMethodology";
            /// <summary>
            /// styleSheets and scripts name the collection elements, while styleSheet and script
            /// are the per-entry names used as AddItemName on the collection attributes below.
            /// </summary>
            private const string SECTION_STYLESHEETS = "styleSheets";
            private const string SECTION_STYLESHEET = "styleSheet";
            private const string SECTION_SCRIPTS = "scripts";
            private const string SECTION_SCRIPT = "script";
            private const string SECTION_FUNCTIONS = "functions";
            /// <summary>
            /// The integration forwarding name is used both as the child property's name and as its
            /// AddItemName.
            /// </summary>
            private const string SECTION_CONFIGFORWARDING = "integrationConfigForwarding";
            private const string SETTING_ENABLECONFIGIMPORT = "enableConfigImport";
            private const string SETTING_ENABLECONFIGIMPORTINITIALLYIGNOREINVALIDCONFIGS = "enableConfigImportInitiallyIgnoreInvalidConfigs";
            /// <summary>
            /// CreateSettings reads both concurrent-lock settings with factorOverrides false, so
            /// neither goes through the override path whatever the caller passes.
            /// </summary>
            private const string SETTING_CONCURRENTCONFIGLOCKTIMEOUT = "concurrentConfigLockTimeout";
            private const string SETTING_CONCURRENTCONFIGLOCKMODE = "concurrentConfigLockMode";
            /// <summary>
            /// When false, configuration ids start at 1. CreateSettings reads this flag with
            /// factorOverrides false.
            /// </summary>
            private const string SETTING_ZEROBASEDCONFIG = "zeroBasedConfig";
            private const string SETTING_SNAPSHOTMODE = "snapshotMode";
            private const string SETTING_DEFAULTMODELCHANGEBEHAVIOR = "defaultModelChangeBehavior";
            private const string SETTING_READONLYLOADBEHAVIOR = "readOnlyLoadBehavior";

            /// <summary>
            /// Each boolean default is repeated in the DefaultValue of its attribute. For members
            /// read through GetValid, it is also that call's fallback.
            /// </summary>
            public const bool DefaultMultipleConfigurations = true;
            public const bool DefaultRetainConfigStateOnClose = false;

            public const bool DefaultForceModelSelection = false;
            public const bool DefaultIncludeEmptySeries = true;
            public const bool DefaultUseCustomModelSelector = false;
            public const bool DefaultSaveLegacyConfigurationData = false;
            public const bool DefaultAutoDraftMode = false;
            public const bool DefaultEnableConfigImport = false;
            public const bool DefaultEnableConfigImportInitiallyIgnoreInvalidConfigs = false;
            public const bool DefaultZeroBasedConfig = false;
            /// <summary>
            /// Seconds a concurrent-configuration lock lasts without a keep-alive; 0 turns the
            /// timeout off.
            /// </summary>
            public const int DefaultConcurrentConfigLockTimeout = 0;
            /// <summary>
            /// This default locks the entire configuration. ConcurrentConfigLockMode is read
            /// through GetValid with this same value as its fallback.
            /// </summary>
            public const ConcurrentConfigLockMode DefaultConcurrentConfigLockMode = ConcurrentConfigLockMode.EntireConfiguration;
            /// <summary>
            /// Depth 0 is the top-most configuration, so the default of 2 allows two levels of
            /// nesting beneath it. The range 0–999 is enforced by the validator.
            /// </summary>
            public const int DefaultMaxConfigDepth = 2;
            /// <summary>
            /// These are the inclusive IntegerValidator bounds for MaxConfigDepth. The getter is a
            /// direct cast, so it does no clamping of its own, and a value that passes validation
            /// is what GetProperty reads.
            /// </summary>
            public const int MinMaxConfigDepth = 0;
            public const int MaxMaxConfigDepth = 999;
            /// <summary>
            /// 0 does not mean "no iterations". Per the editor description it selects the system
            /// default of 32,767, which is also the largest value allowed here.
            /// </summary>
            public const int DefaultRecalcMaxIterations = 0;
            /// <summary>
            /// These are the inclusive bounds for the recalculation validator. For example, a
            /// configured 40000 fails validation rather than being capped at 32767.
            /// </summary>
            public const int MinRecalcMaxIterations = 0;
            public const int MaxRecalcMaxIterations = 32767;
            /// <summary>
            /// 0 disables undo history. At most 20 changes can be recorded.
            /// </summary>
            public const int DefaultMaxUndoHistorySize = 0;
            /// <summary>
            /// These are the inclusive bounds for undo history. 20 is the largest accepted value,
            /// and 21 fails validation when the configuration loads.
            /// </summary>
            public const int MinMaxUndoHistorySize = 0;
            public const int MaxMaxUndoHistorySize = 20;
            /// <summary>
            /// Empty strings here mean "not configured". The preferred publish set, its title and
            /// the option sort order all start empty.
            /// </summary>
            public const string DefaultPreferredPublishSet = "";
            public const string DefaultPreferredPublishSetTitle = "";
            public const string DefaultDefaultOptionSortOrder = "";

            /// <summary>
            /// Each enum default must be a constant member of its enum so that it can appear as an
            /// attribute DefaultValue. Several getters also use it as their GetValid fallback.
            /// </summary>
            public const DebugIdInclusion DefaultDebugIds = DebugIdInclusion.None;
            public const AllowConfigLock DefaultAllowConfigLock = AllowConfigLock.No;
            public const IgnoreStartEndDates DefaultIgnoreStartEndDates = IgnoreStartEndDates.None;
            public const BatchOption DefaultBatchOption = BatchOption.RecalcOnEnd;
            /// <summary>
            /// Snapshot generation is off by default. SnapshotMode is read through GetValid and,
            /// unlike the lock settings, takes the caller's flag.
            /// </summary>
            public const ConfigSnapshotMode DefaultConfigSnapshotMode = ConfigSnapshotMode.Off;
            /// <summary>
            /// The doubled prefix follows the Default-plus-property naming used throughout this
            /// block, applied to a property already named DefaultModelChangeBehavior.
            /// DefaultDefaultOptionSortOrder follows the same pattern.
            /// </summary>
            public const ModelChangeBehavior DefaultDefaultModelChangeBehavior = ModelChangeBehavior.Default;
            public const ReadOnlyLoadBehavior DefaultReadOnlyLoadBehavior = ReadOnlyLoadBehavior.Default;

            #endregion Constants

            #region Methods

            /// <summary>
            /// Members passed false are system-only: SaveLegacyConfigurationData,
            /// RecalcMaxIterations, BatchOption and NestedConfigRecalcMethodology. Functions is
            /// also built with false, so nothing under it can be overridden even when
            /// factorOverrides is true.
            /// </summary>
            public SiteSettings.CPQSettings CreateSettings(bool factorOverrides) {
                // Every GetProperty call gets the attribute name, a flag, and a lambda that reads
                // the configured value, so the getter is handed to GetProperty instead of being
                // evaluated at the call site. DefaultOptionSortOrder is resolved as a plain string
                // first and only then wrapped in OptionSortOrderSettings, so an override replaces
                // the raw text before it is parsed. The stylesheet and script collections receive
                // the caller's flag but copy their own AutoLoadAll directly.
                return new SiteSettings.CPQSettings {
                    MultipleConfigurations = GetProperty(SETTING_MULTICONFIG, factorOverrides, () => MultipleConfigurations),
                    RetainConfigStateOnClose = GetProperty(SETTING_RETAINCONFIGSTATEONCLOSE, factorOverrides, () => RetainConfigStateOnClose),
                    ForceModelSelection = GetProperty(SETTING_FORCEMODELSELECTION, factorOverrides, () => ForceModelSelection),
                    IncludeEmptySeries = GetProperty(SETTING_INCLUDEEMPTYSERIES, factorOverrides, () => IncludeEmptySeries),
                    UseCustomModelSelector = GetProperty(SETTING_USECUSTOMMODELSELECTOR, factorOverrides, () => UseCustomModelSelector),
                    PreferredPublishSet = GetProperty(SETTING_PREFERREDPUBLISHSET, factorOverrides, () => PreferredPublishSet),
                    PreferredPublishSetTitle = GetProperty(SETTING_PREFERREDPUBLISHSETTITLE, factorOverrides, () => PreferredPublishSetTitle),
                    DebugIds = GetProperty(SETTING_DEBUGIDS, factorOverrides, () => DebugIds),
                    DefaultOptionSortOrder = new SiteSettings.CPQSettings.OptionSortOrderSettings(GetProperty(SETTING_DEFAULTOPTIONSORTORDER, factorOverrides, () => DefaultOptionSortOrder)),
                    IgnoreStartEndDates = GetProperty(SETTING_IGNORESTARTENDDATES, factorOverrides, () => IgnoreStartEndDates),
                    SaveLegacyConfigurationData = GetProperty(SETTING_SAVELEGACYCONFIGDATA, false /*System=only*/, () => SaveLegacyConfigurationData),
                    MaxConfigDepth = GetProperty(SETTING_MAXCONFIGDEPTH, factorOverrides, () => MaxConfigDepth),
                    RecalcMaxIterations = GetProperty(SETTING_RECALCMAXITERATIONS, false /*System=only*/, () => RecalcMaxIterations),
                    BatchOption = GetProperty(SETTING_BATCHOPTION, false /*System=only*/, () => BatchOption),
                    AutoDraftMode = GetProperty(SETTING_AUTODRAFTMODE, factorOverrides, () => AutoDraftMode),
                    AllowConfigLock = GetProperty(SETTING_ALLOWCONFIGLOCK, factorOverrides, () => AllowConfigLock),
                    MaxUndoHistorySize = GetProperty(SETTING_MAXUNDOHISTORYSIZE, factorOverrides, () => MaxUndoHistorySize),
                    NestedConfigRecalcMethodology = GetProperty(SETTING_NESTEDCONFIGRECALCMETHODOLOGY, false /*System=only*/, () => NestedConfigRecalcMethodology),
                    EnableConfigImport = GetProperty(SETTING_ENABLECONFIGIMPORT, factorOverrides, () => EnableConfigImport),
                    EnableConfigImportInitiallyIgnoreInvalidConfigs = GetProperty(SETTING_ENABLECONFIGIMPORTINITIALLYIGNOREINVALIDCONFIGS, factorOverrides, () => EnableConfigImportInitiallyIgnoreInvalidConfigs),
                    ConcurrentConfigLockTimeout = GetProperty(SETTING_CONCURRENTCONFIGLOCKTIMEOUT, false /*System=only*/, () => ConcurrentConfigLockTimeout),
                    ConcurrentConfigLockMode = GetProperty(SETTING_CONCURRENTCONFIGLOCKMODE, false /*System=only*/, () => ConcurrentConfigLockMode),
                    ZeroBasedConfig = GetProperty(SETTING_ZEROBASEDCONFIG, false /*System=only*/, () => ZeroBasedConfig),
                    SnapshotMode = GetProperty(SETTING_SNAPSHOTMODE, factorOverrides, () => SnapshotMode),
                    DefaultModelChangeBehavior = GetProperty(SETTING_DEFAULTMODELCHANGEBEHAVIOR, factorOverrides, () => DefaultModelChangeBehavior),

                    ConfigurationForwarding = ConfigurationForwarding.CreateSettings(factorOverrides),
                    Stylesheets = Stylesheets.CreateSettings(factorOverrides),
                    Scripts = Scripts.CreateSettings(factorOverrides),
                    ReadOnlyLoadBehavior = GetProperty(SETTING_READONLYLOADBEHAVIOR, factorOverrides, () => ReadOnlyLoadBehavior),

                    Functions = Functions.CreateSettings(false)
                };
            }

            #endregion Methods

            #region Properties

            /// <summary>
            /// This and the other CPQ settings fall back to the attribute's DefaultValue when the
            /// attribute is absent.
            /// </summary>
            [ConfigurationProperty(SETTING_MULTICONFIG, DefaultValue = DefaultMultipleConfigurations, IsRequired = false)]
            [SettingsEditorInfo("Multiple Configurations", "Determines whether multiple configurations are allowed to be saved as part of a single configuration document.")]
            public bool MultipleConfigurations { get { return (bool)base[SETTING_MULTICONFIG]; } set { base[SETTING_MULTICONFIG] = value; } }

            /// <summary>
            /// The getter is a direct cast, so the value is whatever the configuration system
            /// parsed, or false when the attribute is absent. CreateSettings lets this member take
            /// an override.
            /// </summary>
            [ConfigurationProperty(SETTING_RETAINCONFIGSTATEONCLOSE, DefaultValue = DefaultRetainConfigStateOnClose, IsRequired = false)]
            [SettingsEditorInfo("Retain Configuration State on Close", "Determines whether the user's configuration state is kept in the session when the configurator is saved and closed.")]
            public bool RetainConfigStateOnClose { get { return (bool)base[SETTING_RETAINCONFIGSTATEONCLOSE]; } set { base[SETTING_RETAINCONFIGSTATEONCLOSE] = value; } }

            /// <summary>
            /// This is a direct-cast boolean that CreateSettings reads with the caller's flag. With
            /// the default false, a series with a single model does not make the user pick it.
            /// </summary>
            [ConfigurationProperty(SETTING_FORCEMODELSELECTION, DefaultValue = DefaultForceModelSelection, IsRequired = false)]
            [SettingsEditorInfo("Force Model Selection", "Determines whether the user is required to make a selection of a model in the event only one model exists for a given series.")]
            public bool ForceModelSelection { get { return (bool)base[SETTING_FORCEMODELSELECTION]; } set { base[SETTING_FORCEMODELSELECTION] = value; } }

            /// <summary>
            /// Unlike most booleans in this element, this one defaults to true. Series with no
            /// models are shown unless the attribute is set to false.
            /// </summary>
            [ConfigurationProperty(SETTING_INCLUDEEMPTYSERIES, DefaultValue = DefaultIncludeEmptySeries, IsRequired = false)]
            [SettingsEditorInfo("Include Empty Series", "Determines whether series that have no assigned models will be shown on the series selection screen.")]
            public bool IncludeEmptySeries { get { return (bool)base[SETTING_INCLUDEEMPTYSERIES]; } set { base[SETTING_INCLUDEEMPTYSERIES] = value; } }

            /// <summary>
            /// This is a direct-cast boolean that takes the caller's flag. With the default false,
            /// the standard series and model screens are used.
            /// </summary>
            [ConfigurationProperty(SETTING_USECUSTOMMODELSELECTOR, DefaultValue = DefaultUseCustomModelSelector, IsRequired = false)]
            [SettingsEditorInfo("Use Custom Model Selector", "Determines whether a custom model selector is displayed rather than the standard series and model screens.")]
            public bool UseCustomModelSelector { get { return (bool)base[SETTING_USECUSTOMMODELSELECTOR]; } set { base[SETTING_USECUSTOMMODELSELECTOR] = value; } }

            /// <summary>
            /// Read through GetValid with the empty-string default, so an empty result means no
            /// preferred publish set is configured.
            /// </summary>
            [ConfigurationProperty(SETTING_PREFERREDPUBLISHSET, DefaultValue = DefaultPreferredPublishSet, IsRequired = false)]
            [SettingsEditorInfo("Preferred Publish Set", "When set, series from all published publish sets will be merged on the series selection screen instead of being separated.\r\nTemplates from the preferred publish set will be used for the rendering of all selections.\r\nThis value must match the Friendly Name of the publish set as specified in the Design Center.")]
            public string PreferredPublishSet { get { return this.GetValid<string>(SETTING_PREFERREDPUBLISHSET, DefaultPreferredPublishSet); } set { base[SETTING_PREFERREDPUBLISHSET] = value; } }

            /// <summary>
            /// The title is read through GetValid with an empty fallback. Per its editor text, it
            /// is shown when series are merged because PreferredPublishSet is set.
            /// </summary>
            [ConfigurationProperty(SETTING_PREFERREDPUBLISHSETTITLE, DefaultValue = DefaultPreferredPublishSetTitle, IsRequired = false)]
            [SettingsEditorInfo("Preferred Publish Set Title", "Determines the title to present on the screen when series are merged via 'preferredPublishSet'.")]
            public string PreferredPublishSetTitle { get { return this.GetValid<string>(SETTING_PREFERREDPUBLISHSETTITLE, DefaultPreferredPublishSetTitle); } set { base[SETTING_PREFERREDPUBLISHSETTITLE] = value; } }

            /// <summary>
            /// DebugIds is read through GetValid with None as the fallback. CreateSettings reads it
            /// with the caller's flag.
            /// </summary>
            [ConfigurationProperty(SETTING_DEBUGIDS, DefaultValue = DefaultDebugIds, IsRequired = false)]
            [SettingsEditorInfo("Debug IDs", "Determines whether debug IDs are included in the page markup; these may be used for debugging and automation or may be used to provided targeted CSS to an object.")]
            public DebugIdInclusion DebugIds { get { return this.GetValid<DebugIdInclusion>(SETTING_DEBUGIDS, DefaultDebugIds); } set { base[SETTING_DEBUGIDS] = value; } }

            /// <summary>
            /// This is read through GetValid with its Default member as the fallback.
            /// CreateSettings assigns it after the child collections, which does not affect its
            /// value because each member reads only its own attribute.
            /// </summary>
            [ConfigurationProperty(SETTING_READONLYLOADBEHAVIOR, DefaultValue = DefaultReadOnlyLoadBehavior, IsRequired = false)]
            [SettingsEditorInfo("Read-Only Configuration Load Behavior", "Determines the behavior when loading a configuration in a read-only state. Default will not evaluate rules and formulas.")]
            public ReadOnlyLoadBehavior ReadOnlyLoadBehavior { get { return this.GetValid<ReadOnlyLoadBehavior>(SETTING_READONLYLOADBEHAVIOR, DefaultReadOnlyLoadBehavior); } set { base[SETTING_READONLYLOADBEHAVIOR] = value; } }

            /// <summary>
            /// The raw string is wrapped in OptionSortOrderSettings by CreateSettings. An empty
            /// default leaves parsing of "no sort order" to that type.
            /// </summary>
            [ConfigurationProperty(SETTING_DEFAULTOPTIONSORTORDER, DefaultValue = DefaultDefaultOptionSortOrder, IsRequired = false)]
            [SettingsEditorInfo("Default Option Sort Order", "Determines the default sort order of options; categories that explicitly set their option sort order will override this default.  This sort, if not overridden by category, will also be used when saving a configuration.")]
            [Editor("Renlerio.MPC.WinApps.Common.Editors.OptionSortOrder.Editor, Renlerio.MPC.WinApps.Common", typeof(UITypeEditor))]
            public string DefaultOptionSortOrder { get { return (string)base[SETTING_DEFAULTOPTIONSORTORDER]; } set { base[SETTING_DEFAULTOPTIONSORTORDER] = value; } }

            /// <summary>
            /// This is an enum rather than a boolean, so one setting can say which record types
            /// ignore dates. It defaults to None and is read through GetValid.
            /// </summary>
            [ConfigurationProperty(SETTING_IGNORESTARTENDDATES, DefaultValue = DefaultIgnoreStartEndDates, IsRequired = false)]
            [SettingsEditorInfo("Ignore Start / End Dates", "Determines whether start and end dates are ignored when loading records of the respective object type.")]
            public IgnoreStartEndDates IgnoreStartEndDates { get { return this.GetValid<IgnoreStartEndDates>(SETTING_IGNORESTARTENDDATES, DefaultIgnoreStartEndDates); } set { base[SETTING_IGNORESTARTENDDATES] = value; } }

            /// <summary>
            /// The editor text marks this setting as not overridable, and CreateSettings matches
            /// that by always passing false.
            /// </summary>
            [ConfigurationProperty(SETTING_SAVELEGACYCONFIGDATA, DefaultValue = DefaultSaveLegacyConfigurationData, IsRequired = false)]
            [SettingsEditorInfo("Save Legacy Configuration Data", "(NOT OVERRIDABLE) Determines whether legacy configuration XML elements are written when saving the configuration XML.\r\nThese include the @label attribute on <property /> elements as well as @hide on <category />\r\nOlder Quick View transforms may have dependencies on these attributes.")]
            public bool SaveLegacyConfigurationData { get { return (bool)base[SETTING_SAVELEGACYCONFIGDATA]; } set { base[SETTING_SAVELEGACYCONFIGDATA] = value; } }

            /// <summary>
            /// The upper bound of 999 is large enough to be practically unlimited, while still
            /// rejecting negative depths.
            /// </summary>
            [ConfigurationProperty(SETTING_MAXCONFIGDEPTH, DefaultValue = DefaultMaxConfigDepth, IsRequired = false)]
            [IntegerValidator(MinValue = MinMaxConfigDepth, MaxValue = MaxMaxConfigDepth)]
            [SettingsEditorInfo("Maximum Config Depth", "Determines the maximum depth for nested configurations; the top-most configuration is considered depth 0.")]
            public int MaxConfigDepth { get { return (int)base[SETTING_MAXCONFIGDEPTH]; } set { base[SETTING_MAXCONFIGDEPTH] = value; } }

            /// <summary>
            /// Any value from 0 to 32767 is accepted. 0 selects the system default rather than zero
            /// recalculations.
            /// </summary>
            [ConfigurationProperty(SETTING_RECALCMAXITERATIONS, DefaultValue = DefaultRecalcMaxIterations, IsRequired = false)]
            [IntegerValidator(MinValue = MinRecalcMaxIterations, MaxValue = MaxRecalcMaxIterations)]
            [SettingsEditorInfo("Circular References: Maximum Iteration Count", "Specifies the maximum iteration count to allow recalculations to occur for circular references.\r\nThe default value of 0 will use the system provided default 32,767.")]
            public int RecalcMaxIterations { get { return (int)base[SETTING_RECALCMAXITERATIONS]; } set { base[SETTING_RECALCMAXITERATIONS] = value; } }

            /// <summary>
            /// This is a direct cast with no GetValid fallback, and CreateSettings reads it as
            /// system-only.
            /// </summary>
            [ConfigurationProperty(SETTING_BATCHOPTION, DefaultValue = DefaultBatchOption, IsRequired = false)]
            [SettingsEditorInfo("Import Batch Recalculations", "Specifies when to recalculate during batch operations in the Renlerio CPQ website.")]
            public BatchOption BatchOption { get { return (BatchOption)base[SETTING_BATCHOPTION]; } set { base[SETTING_BATCHOPTION] = value; } }

            /// <summary>
            /// This is a direct-cast boolean that takes the caller's flag. With the default false,
            /// invalid imported configurations report their errors as they are first loaded.
            /// </summary>
            [ConfigurationProperty(SETTING_ENABLECONFIGIMPORTINITIALLYIGNOREINVALIDCONFIGS, DefaultValue = DefaultEnableConfigImportInitiallyIgnoreInvalidConfigs, IsRequired = false)]
            [SettingsEditorInfo("Configuration Import: Initially Ignore Invalid Configurations", "Determines whether imported configurations that are invalid are first loaded without reporting their errors.")]
            public bool EnableConfigImportInitiallyIgnoreInvalidConfigs { get { return (bool)base[SETTING_ENABLECONFIGIMPORTINITIALLYIGNOREINVALIDCONFIGS]; } set { base[SETTING_ENABLECONFIGIMPORTINITIALLYIGNOREINVALIDCONFIGS] = value; } }

            /// <summary>
            /// There is no IntegerValidator on this attribute. The value is read by direct cast,
            /// and CreateSettings reads it with factorOverrides false.
            /// </summary>
            [ConfigurationProperty(SETTING_CONCURRENTCONFIGLOCKTIMEOUT, DefaultValue = DefaultConcurrentConfigLockTimeout, IsRequired = false)]
            [SettingsEditorInfo("Concurrent Configuration Lock Timeout", "Specifies the seconds a configuration stays locked to its user without a keep-alive.\r\nThe value 0 turns the timeout off.")]
            public int ConcurrentConfigLockTimeout { get { return (int)base[SETTING_CONCURRENTCONFIGLOCKTIMEOUT]; } set { base[SETTING_CONCURRENTCONFIGLOCKTIMEOUT] = value; } }

            /// <summary>
            /// This is a direct-cast boolean read with factorOverrides false. With the default
            /// false, configuration ids begin at 1.
            /// </summary>
            [ConfigurationProperty(SETTING_ZEROBASEDCONFIG, DefaultValue = DefaultZeroBasedConfig, IsRequired = false)]
            [SettingsEditorInfo("Zero-Based Configuration Ids", "Determines whether configuration ids start at 0 instead of 1.")]
            public bool ZeroBasedConfig { get { return (bool)base[SETTING_ZEROBASEDCONFIG]; } set { base[SETTING_ZEROBASEDCONFIG] = value; } }

            /// <summary>
            /// This is read through GetValid with EntireConfiguration as the fallback.
            /// CreateSettings passes false for it, so the lock scope is never overridden.
            /// </summary>
            [ConfigurationProperty(SETTING_CONCURRENTCONFIGLOCKMODE, DefaultValue = DefaultConcurrentConfigLockMode, IsRequired = false)]
            [SettingsEditorInfo("Concurrent Configuration Lock Mode", "Determines whether concurrent edits lock the entire configuration or follow the integrator's feature set.")]
            public ConcurrentConfigLockMode ConcurrentConfigLockMode { get { return this.GetValid<ConcurrentConfigLockMode>(SETTING_CONCURRENTCONFIGLOCKMODE, DefaultConcurrentConfigLockMode); } set { base[SETTING_CONCURRENTCONFIGLOCKMODE] = value; } }

            /// <summary>
            /// This is a direct-cast boolean that takes the caller's flag. By default a new
            /// configuration is not put into draft mode.
            /// </summary>
            [ConfigurationProperty(SETTING_AUTODRAFTMODE, DefaultValue = DefaultAutoDraftMode, IsRequired = false)]
            [SettingsEditorInfo("Auto Draft Mode", "Determines whether a new configuration is automatically put into draft mode on creation.")]
            public bool AutoDraftMode { get { return (bool)base[SETTING_AUTODRAFTMODE]; } set { base[SETTING_AUTODRAFTMODE] = value; } }

            /// <summary>
            /// This is read through GetValid with the No member as the fallback, and it takes the
            /// caller's flag.
            /// </summary>
            [ConfigurationProperty(SETTING_ALLOWCONFIGLOCK, DefaultValue = DefaultAllowConfigLock, IsRequired = false)]
            [SettingsEditorInfo("Allow Configuration Locking", "Determines the behavior for setting a configuration into a state where further edits cannot be made.")]
            public AllowConfigLock AllowConfigLock { get { return this.GetValid<AllowConfigLock>(SETTING_ALLOWCONFIGLOCK, DefaultAllowConfigLock); } set { base[SETTING_ALLOWCONFIGLOCK] = value; } }

            /// <summary>
            /// For example, 5 keeps the last five changes available for rollback, and 0 turns
            /// history off.
            /// </summary>
            [ConfigurationProperty(SETTING_MAXUNDOHISTORYSIZE, DefaultValue = DefaultMaxUndoHistorySize, IsRequired = false)]
            [IntegerValidator(MinValue = MinMaxUndoHistorySize, MaxValue = MaxMaxUndoHistorySize)]
            [SettingsEditorInfo("Maximum Undo History Size", "Determines the maximum number of discrete configuration changes (add option, remove option, set property, etc.) that are recorded in order to allowing the user to rollback.  A value of 0 disables history.")]
            public int MaxUndoHistorySize { get { return (int)base[SETTING_MAXUNDOHISTORYSIZE]; } set { base[SETTING_MAXUNDOHISTORYSIZE] = value; } }

            /// <summary>
            /// Forwarding settings are all system-only. See
            /// ConfigurationForwardingElement.CreateSettings.
            /// </summary>
            [ConfigurationProperty(SECTION_CONFIGFORWARDING, IsRequired = false, IsDefaultCollection = false)]
            [ConfigurationCollection(typeof(ConfigurationForwardingElement), AddItemName = SECTION_CONFIGFORWARDING)]
            [SettingsEditorInfo("Configuration Forwarding", "Settings pertaining to how configurations are forwarded to integrations.")]
            public ConfigurationForwardingElement ConfigurationForwarding { get { return (ConfigurationForwardingElement)base[SECTION_CONFIGFORWARDING]; } set { base[SECTION_CONFIGFORWARDING] = value; } }

            /// <summary>
            /// Entries are added with the "styleSheet" element name and keyed by URL.
            /// </summary>
            [ConfigurationProperty(SECTION_STYLESHEETS, IsRequired = false, IsDefaultCollection = false)]
            [ConfigurationCollection(typeof(UrlResourceElement), AddItemName = SECTION_STYLESHEET)]
            [SettingsEditorInfo("Stylesheets", "Settings pertaining to custom stylesheets in the Renlerio CPQ website.")]
            public StylesheetsElementCollection Stylesheets { get { return (StylesheetsElementCollection)base[SECTION_STYLESHEETS]; } set { base[SECTION_STYLESHEETS] = value; } }

            /// <summary>
            /// Entries are added with the "script" element name and keyed by URL.
            /// </summary>
            [ConfigurationProperty(SECTION_SCRIPTS, IsRequired = false, IsDefaultCollection = false)]
            [ConfigurationCollection(typeof(UrlResourceElement), AddItemName = SECTION_SCRIPT)]
            [SettingsEditorInfo("Scripts", "Settings pertaining to custom JavaScripts in the Renlerio CPQ website.")]
            public ScriptsElementCollection Scripts { get { return (ScriptsElementCollection)base[SECTION_SCRIPTS]; } set { base[SECTION_SCRIPTS] = value; } }

            /// <summary>
            /// Built with factorOverrides false, so the tax-service settings beneath it never take
            /// a site override.
            /// </summary>
            [ConfigurationProperty(SECTION_FUNCTIONS, IsRequired = false, IsDefaultCollection = false)]
            [ConfigurationCollection(typeof(UrlResourceElement), AddItemName = SECTION_FUNCTIONS)]
            [SettingsEditorInfo("Functions", "Settings pertaining to functions in the Renlerio CPQ website.")]
            public FunctionsElement Functions { get { return (FunctionsElement)base[SECTION_FUNCTIONS]; } set { base[SECTION_FUNCTIONS] = value; } }

            /// <summary>
            /// The editor text marks this setting as not overridable, and CreateSettings always
            /// passes false for it.
            /// </summary>
            [ConfigurationProperty(SETTING_NESTEDCONFIGRECALCMETHODOLOGY, DefaultValue = NestedConfigRecalcMethodology.Default, IsRequired = false)]
            [SettingsEditorInfo("Nested Config Recalc Methodology", "(NOT OVERRIDABLE) Determines which nested config recalculation methodology to use during runtime configuration.")]
            public NestedConfigRecalcMethodology NestedConfigRecalcMethodology { get { return this.GetValid<NestedConfigRecalcMethodology>(SETTING_NESTEDCONFIGRECALCMETHODOLOGY, NestedConfigRecalcMethodology.Default); } set { base[SETTING_NESTEDCONFIGRECALCMETHODOLOGY] = value; } }

            /// <summary>
            /// This flag is read through GetValid, while its companion
            /// EnableConfigImportInitiallyIgnoreInvalidConfigs is a direct cast. CreateSettings
            /// reads the two independently, so the companion can be true while import itself is
            /// off.
            /// </summary>
            [ConfigurationProperty(SETTING_ENABLECONFIGIMPORT, DefaultValue = DefaultEnableConfigImport, IsRequired = false)]
            [SettingsEditorInfo("Enable Import Configuration", "Determines whether the Import Configuration action is available during Configuration Selection or Series Selection, if supported by the Integrator.")]
            public bool EnableConfigImport { get { return this.GetValid<bool>(SETTING_ENABLECONFIGIMPORT, DefaultEnableConfigImport); } set { base[SETTING_ENABLECONFIGIMPORT] = value; } }

            /// <summary>
            /// This is read through GetValid with Off as the fallback. It takes the caller's flag.
            /// </summary>
            [ConfigurationProperty(SETTING_SNAPSHOTMODE, DefaultValue = DefaultConfigSnapshotMode, IsRequired = false)]
            [SettingsEditorInfo("Snapshot Mode", "Determines the mode of generating configuration snapshots.")]
            public ConfigSnapshotMode SnapshotMode { get { return this.GetValid<ConfigSnapshotMode>(SETTING_SNAPSHOTMODE, DefaultConfigSnapshotMode); } set { base[SETTING_SNAPSHOTMODE] = value; } }

            /// <summary>
            /// This is read through GetValid with the Default member as the fallback. It takes the
            /// caller's flag, so a site can change what the back button does.
            /// </summary>
            [ConfigurationProperty(SETTING_DEFAULTMODELCHANGEBEHAVIOR, DefaultValue = DefaultDefaultModelChangeBehavior, IsRequired = false)]
            [SettingsEditorInfo("Default Model Change Behavior", "Determines the default model change behavior when pressing the back button in a configuration.")]
            public ModelChangeBehavior DefaultModelChangeBehavior { get { return this.GetValid<ModelChangeBehavior>(SETTING_DEFAULTMODELCHANGEBEHAVIOR, DefaultDefaultModelChangeBehavior); } set { base[SETTING_DEFAULTMODELCHANGEBEHAVIOR] = value; } }

            #endregion Properties

            #region Nested Elements

            /// <summary>
            /// Every forwarding setting is read with factorOverrides false, so the policy, X,
            /// condition and supplemental behaviour always come from the base configuration.
            /// </summary>
            public sealed class ConfigurationForwardingElement : OverridableElementBase, IConfigSettings<SiteSettings.CPQSettings.ConfigurationForwardingSettings> {

                #region Constants

                /// <summary>
                /// X must be at least 1. There is no upper bound, so any positive int is accepted.
                /// </summary>
                public const int MinPolicyX = 1;

                /// <summary>
                /// The default equals MinPolicyX, so an absent policyX attribute yields the lowest
                /// value the validator accepts.
                /// </summary>
                public const int DefaultPolicyX = 1;

                /// <summary>
                /// Each enum default is used both as the attribute's DefaultValue and as the
                /// GetValid fallback in the matching getter.
                /// </summary>
                public const ForwardingPolicy DefaultPolicy = ForwardingPolicy.NoPolicy;

                public const PolicyCondition DefaultCondition = PolicyCondition.Always;

                public const SupplementalConfigurationBehavior DefaultSupplementalConfigurationBehavior = SupplementalConfigurationBehavior.Forward;

                /// <summary>
                /// These are attribute names on the forwarding element. CreateSettings also uses
                /// them as GetProperty keys, always with false.
                /// </summary>
                private const string SETTING_FORWARDPOLICY = "forwardPolicy";
                private const string SETTING_POLICYX = "policyX";
                private const string SETTING_POLICYCONDITION = "policyCondition";
                private const string SETTING_SUPPCONFIGBEHAVIOR = "supplementalConfigBehavior";

                #endregion Constants

                #region Methods

                /// <summary>
                /// The factorOverrides argument is ignored here on purpose. All four members are
                /// system-only.
                /// </summary>
                public SiteSettings.CPQSettings.ConfigurationForwardingSettings CreateSettings(bool factorOverrides) {
                    // The element still derives from OverridableElementBase, so GetProperty is
                    // available. Every call here passes a literal false, so the caller's flag
                    // never reaches the lookup.
                    return new SiteSettings.CPQSettings.ConfigurationForwardingSettings {
                        Policy = GetProperty(SETTING_FORWARDPOLICY, false /*System=only*/, () => Policy),
                        X = GetProperty(SETTING_POLICYX, false /*System=only*/, () => X),
                        Condition = GetProperty(SETTING_POLICYCONDITION, false /*System=only*/, () => Condition),
                        SupplementalConfigurationBehavior = GetProperty(SETTING_SUPPCONFIGBEHAVIOR, false /*System=only*/, () => SupplementalConfigurationBehavior),
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// GetValid is called without an explicit type argument, so the compiler infers
                /// ForwardingPolicy from the type of DefaultPolicy.
                /// </summary>
                [ConfigurationProperty(SETTING_FORWARDPOLICY, DefaultValue = DefaultPolicy, IsRequired = false)]
                [SettingsEditorInfo("Forwarding Policy", "Optionally defines a policy which allows configurations to be conditionally sent to, or withheld from, the integrated host.  By default, no policy is applied, and all configurations are implicitly forwarded.")]
                public ForwardingPolicy Policy { get { return this.GetValid(SETTING_FORWARDPOLICY, DefaultPolicy); } set { base[SETTING_FORWARDPOLICY] = value; } }

                /// <summary>
                /// X only has meaning for policies whose name contains "X". For other policies it
                /// is read but has no stated use.
                /// </summary>
                [ConfigurationProperty(SETTING_POLICYX, DefaultValue = DefaultPolicyX, IsRequired = false)]
                [IntegerValidator(MinValue = MinPolicyX)]
                [SettingsEditorInfo("Value of X", "The value to use for policies with a configurable, integer-based constraint.  Compatible policies will have \"X\" in their name.")]
                public int X { get { return this.GetValid<int>(SETTING_POLICYX, DefaultPolicyX); } set { base[SETTING_POLICYX] = value; } }

                /// <summary>
                /// This is read through GetValid with Always as the fallback, and it is never
                /// overridden because CreateSettings passes false.
                /// </summary>
                [ConfigurationProperty(SETTING_POLICYCONDITION, DefaultValue = DefaultCondition, IsRequired = false)]
                [SettingsEditorInfo("Policy Condition", "Defines when a policy's behavior is applicable to any configuration.")]
                public PolicyCondition Condition { get { return this.GetValid<PolicyCondition>(SETTING_POLICYCONDITION, DefaultCondition); } set { base[SETTING_POLICYCONDITION] = value; } }

                /// <summary>
                /// This is read through GetValid with Forward as the fallback. Per its editor text,
                /// it applies only once the forwarding policy has been applied and satisfied.
                /// </summary>
                [ConfigurationProperty(SETTING_SUPPCONFIGBEHAVIOR, DefaultValue = DefaultSupplementalConfigurationBehavior, IsRequired = false)]
                [SettingsEditorInfo("Supplemental Configuration Forwarding Behavior", "Defines how newly-attached configurations are treated, once the applied forwarding-policy has been satisfied.  If neither a forward-policy's application nor its satisfaction (meeting its constraints) have been achieved, this behavior is not applied.  The policy is primarily responsible for determining how configurations are treated.")]
                public SupplementalConfigurationBehavior SupplementalConfigurationBehavior { get { return this.GetValid<SupplementalConfigurationBehavior>(SETTING_SUPPCONFIGBEHAVIOR, DefaultSupplementalConfigurationBehavior); } set { base[SETTING_SUPPCONFIGBEHAVIOR] = value; } }

                #endregion Properties

            }

            /// <summary>
            /// Tax-function settings. CreateSettings passes false down, so the whole subtree
            /// ignores overrides.
            /// </summary>
            public sealed class FunctionsElement : OverridableElementBase, IConfigSettings<SiteSettings.CPQSettings.FunctionSettings> {

                #region Methods

                /// <summary>
                /// CPQElement already calls this with false. The explicit false arguments inside
                /// keep the tax child and the cache duration off the override path even if another
                /// caller passes true.
                /// </summary>
                public SiteSettings.CPQSettings.FunctionSettings CreateSettings(bool factorOverrides) {
                    return new SiteSettings.CPQSettings.FunctionSettings {
                        Avalara = Avalara.CreateSettings(false),
                        GlobalCacheDuration = GetProperty(SETTING_GLOBALCACHEDURATION, false /*System=only*/, () => GlobalCacheDuration),
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// This constant sits with the properties rather than the constants. It serves as
                /// both the attribute name and the GetProperty key for the cache duration.
                /// </summary>
                private const string SETTING_GLOBALCACHEDURATION = "globalCacheDuration";

                /// <summary> Minutes a globally cached function result is kept; 0 keeps it without expiry. </summary>
                [ConfigurationProperty(SETTING_GLOBALCACHEDURATION, DefaultValue = 0f, IsRequired = false)]
                [SettingsEditorInfo("Global Cache Duration", "Specifies the minutes that function results cached for all users are kept.\r\nThe value 0 keeps them without expiry.")]
                public float GlobalCacheDuration { get { return (float)base[SETTING_GLOBALCACHEDURATION]; } set { base[SETTING_GLOBALCACHEDURATION] = value; } }

                /// <summary>
                /// The tax-service child is stored under the public SECTION_AVALARA name. It is
                /// cast from the base indexer and built by CreateSettings with factorOverrides
                /// false.
                /// </summary>
                [ConfigurationProperty(SECTION_AVALARA, IsRequired = false)]
                [SettingsEditorInfo("Avalara", "Settings that pertain to the Avalara AvaTax Service.")]
                public AvalaraElement Avalara { get { return (AvalaraElement)base[SECTION_AVALARA]; } set { base[SECTION_AVALARA] = value; } }

                #endregion Properties

                #region Nested Classes

                /// <summary>
                /// Tax-service connection settings. Every member is read with overrides off, so
                /// connection details and origin address come only from the base configuration.
                /// </summary>
                public sealed class AvalaraElement : OverridableElementBase, IConfigSettings<SiteSettings.CPQSettings.FunctionSettings.AvalaraSettings> {

                    /// <summary>
                    /// These are attribute names on the tax-service element. Each is also the
                    /// GetProperty key that CreateSettings passes with false.
                    /// </summary>
                    private const string SETTING_ENABLETAXCALC = "enableTaxCalc";
                    private const string SETTING_DISABLEDOCCOMMIT = "disableDocCommit";
                    private const string SETTING_ACCOUNTNO = "accountNo";
                    private const string SETTING_LICENSEKEY = "licenseKey";
                    private const string SETTING_SERVICEURL = "serviceUrl";
                    private const string SETTING_COMPANYCODE = "companyCode";
                    /// <summary>
                    /// The three address lines, together with city, region, postal code and
                    /// country, make up the default origin address. Each is read independently and
                    /// may be left empty.
                    /// </summary>
                    private const string SETTING_ORIGINADDRESS1 = "originAddress1";
                    private const string SETTING_ORIGINADDRESS2 = "originAddress2";
                    private const string SETTING_ORIGINADDRESS3 = "originAddress3";
                    private const string SETTING_ORIGINCITY = "originCity";
                    private const string SETTING_ORIGINREGION = "originRegion";
                    private const string SETTING_ORIGINPOSTALCODE = "originPostalCode";
                    private const string SETTING_ORIGINCOUNTRY = "originCountry";

                    /// <summary>
                    /// Tax calculation is on by default, while document commit is disabled by
                    /// default.
                    /// </summary>
                    public const bool DefaultEnableTaxCalc = true;
                    public const bool DefaultDisableDocCommit = true;
                    /// <summary>
                    /// This empty value is the shared default for the string settings below. Most
                    /// of their getters also pass it to GetValid as the fallback.
                    /// </summary>
                    public const string DefaultSettingValue = "";
                    /// <summary>
                    /// This is the DefaultValue of the serviceUrl attribute. It is also the first
                    /// choice in the fixed list on ServiceUrl.
                    /// </summary>
                    public const string DefaultServiceUrl = "https://development.avalara.net";

                    /// <summary>
                    /// The factorOverrides parameter is unused. Each property passes false
                    /// explicitly.
                    /// </summary>
                    public SiteSettings.CPQSettings.FunctionSettings.AvalaraSettings CreateSettings(bool factorOverrides) {
                        // Every member is read with a literal false, so the flag parameter never
                        // reaches any of the thirteen GetProperty calls. The boolean getters call
                        // GetValid without type arguments and let the compiler infer bool from the
                        // default constants.
                        return new SiteSettings.CPQSettings.FunctionSettings.AvalaraSettings {
                            EnableTaxCalculation = GetProperty(SETTING_ENABLETAXCALC, false, () => EnableTaxCalculation),
                            DisableDocCommit = GetProperty(SETTING_DISABLEDOCCOMMIT, false, () => DisableDocCommit),
                            AccountNo = GetProperty(SETTING_ACCOUNTNO, false, () => AccountNo),
                            LicenseKey = GetProperty(SETTING_LICENSEKEY, false, () => LicenseKey),
                            ServiceUrl = GetProperty(SETTING_SERVICEURL, false, () => ServiceUrl),
                            CompanyCode = GetProperty(SETTING_COMPANYCODE, false, () => CompanyCode),
                            OriginAddress1 = GetProperty(SETTING_ORIGINADDRESS1, false, () => OriginAddress1),
                            OriginAddress2 = GetProperty(SETTING_ORIGINADDRESS2, false, () => OriginAddress2),
                            OriginAddress3 = GetProperty(SETTING_ORIGINADDRESS3, false, () => OriginAddress3),
                            OriginCity = GetProperty(SETTING_ORIGINCITY, false, () => OriginCity),
                            OriginRegion = GetProperty(SETTING_ORIGINREGION, false, () => OriginRegion),
                            OriginPostalCode = GetProperty(SETTING_ORIGINPOSTALCODE, false, () => OriginPostalCode),
                            OriginCountry = GetProperty(SETTING_ORIGINCOUNTRY, false, () => OriginCountry),
                        };
                    }

                    /// <summary>
                    /// This is read through GetValid with true as the fallback, so tax calculation
                    /// is on unless the attribute is set to false.
                    /// </summary>
                    [ConfigurationProperty(SETTING_ENABLETAXCALC, DefaultValue = DefaultEnableTaxCalc, IsRequired = false)]
                    [SettingsEditorInfo("Enable Tax Calculation", "Enables or disables the tax calculation service")]
                    public bool EnableTaxCalculation { get { return this.GetValid(SETTING_ENABLETAXCALC, DefaultEnableTaxCalc); } set { base[SETTING_ENABLETAXCALC] = value; } }

                    /// <summary>
                    /// This is read through GetValid. Its default true means document commit is off
                    /// unless the attribute says otherwise.
                    /// </summary>
                    [ConfigurationProperty(SETTING_DISABLEDOCCOMMIT, DefaultValue = DefaultDisableDocCommit, IsRequired = false)]
                    [SettingsEditorInfo("Disable Document Commit", "Disables the ability to commit documents through the Avalara AvaTax service.")]
                    public bool DisableDocCommit { get { return this.GetValid(SETTING_DISABLEDOCCOMMIT, DefaultDisableDocCommit); } set { base[SETTING_DISABLEDOCCOMMIT] = value; } }

                    /// <summary>
                    /// The account number and license key both default to empty. An empty value
                    /// reaches AvalaraSettings unchanged, since nothing here checks it.
                    /// </summary>
                    [ConfigurationProperty(SETTING_ACCOUNTNO, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("Account No", "The account number to use for service connections to Avalara AvaTax.")]
                    public string AccountNo { get { return this.GetValid(SETTING_ACCOUNTNO, DefaultSettingValue); } set { base[SETTING_ACCOUNTNO] = value; } }

                    [ConfigurationProperty(SETTING_LICENSEKEY, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("License Key", "The license key to use for service connections to Avalara AvaTax.")]
                    public string LicenseKey { get { return this.GetValid(SETTING_LICENSEKEY, DefaultSettingValue); } set { base[SETTING_LICENSEKEY] = value; } }

                    /// <summary>
                    /// The editor offers two endpoint choices but stays editable, so any other URL
                    /// string can also be entered.
                    /// </summary>
                    [ConfigurationProperty(SETTING_SERVICEURL, DefaultValue = DefaultServiceUrl, IsRequired = false)]
                    [SettingsEditorInfo("Service URL", "The endpoint URL to use for service connections to Avalara AvaTax.")]
                    [SimpleFixedList("https://development.avalara.net", "https://avatax.avalara.net", AllowBlank = false, Editable = true)]
                    public string ServiceUrl { get { return this.GetValid(SETTING_SERVICEURL, DefaultSettingValue); } set { base[SETTING_SERVICEURL] = value; } }

                    /// <summary>
                    /// This is read through GetValid with the shared empty fallback. Per its editor
                    /// text, it is the default company code for requests.
                    /// </summary>
                    [ConfigurationProperty(SETTING_COMPANYCODE, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("Company Code", "The default company code to use for requests to Avalara AvaTax.")]
                    public string CompanyCode { get { return this.GetValid(SETTING_COMPANYCODE, DefaultSettingValue); } set { base[SETTING_COMPANYCODE] = value; } }

                    [ConfigurationProperty(SETTING_ORIGINADDRESS1, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("Origin Address 1", "The default origin address line 1 to use for requests to Avalara AvaTax.")]
                    public string OriginAddress1 { get { return this.GetValid(SETTING_ORIGINADDRESS1, DefaultSettingValue); } set { base[SETTING_ORIGINADDRESS1] = value; } }

                    [ConfigurationProperty(SETTING_ORIGINADDRESS2, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("Origin Address 2", "The default origin address line 2 to use for requests to Avalara AvaTax.")]
                    public string OriginAddress2 { get { return this.GetValid(SETTING_ORIGINADDRESS2, DefaultSettingValue); } set { base[SETTING_ORIGINADDRESS2] = value; } }

                    [ConfigurationProperty(SETTING_ORIGINADDRESS3, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("Origin Address 3", "The default origin address line 3 to use for requests to Avalara AvaTax.")]
                    public string OriginAddress3 { get { return this.GetValid(SETTING_ORIGINADDRESS3, DefaultSettingValue); } set { base[SETTING_ORIGINADDRESS3] = value; } }

                    /// <summary>
                    /// City, region, postal code and country follow the same pattern: an optional
                    /// attribute, read through GetValid, defaulting to empty.
                    /// </summary>
                    [ConfigurationProperty(SETTING_ORIGINCITY, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("Origin City", "The default origin city to use for requests to Avalara AvaTax.")]
                    public string OriginCity { get { return this.GetValid(SETTING_ORIGINCITY, DefaultSettingValue); } set { base[SETTING_ORIGINCITY] = value; } }

                    [ConfigurationProperty(SETTING_ORIGINREGION, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("Origin Region", "The default origin region (state/province) to use for requests to Avalara AvaTax.")]
                    public string OriginRegion { get { return this.GetValid(SETTING_ORIGINREGION, DefaultSettingValue); } set { base[SETTING_ORIGINREGION] = value; } }

                    [ConfigurationProperty(SETTING_ORIGINPOSTALCODE, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("Origin Postal Code", "The default origin postal code to use for requests to Avalara AvaTax.")]
                    public string OriginPostalCode { get { return this.GetValid(SETTING_ORIGINPOSTALCODE, DefaultSettingValue); } set { base[SETTING_ORIGINPOSTALCODE] = value; } }

                    [ConfigurationProperty(SETTING_ORIGINCOUNTRY, DefaultValue = DefaultSettingValue, IsRequired = false)]
                    [SettingsEditorInfo("Origin Country", "The default origin country to use for requests to Avalara AvaTax.")]
                    public string OriginCountry { get { return this.GetValid(SETTING_ORIGINCOUNTRY, DefaultSettingValue); } set { base[SETTING_ORIGINCOUNTRY] = value; } }

                }

                #endregion Nested Classes

            }

            /// <summary>
            /// Resources are keyed by their URL, so two entries with the same URL share one key in
            /// the collection.
            /// </summary>
            public class UrlResourceElementCollection : ConfigElementCollection<UrlResourceElement> {

                #region Methods

                /// <summary>
                /// The key comes from the Url property, which reads the required url attribute
                /// through GetValid. The entry's UrlType plays no part in the key, so two entries
                /// with the same url and different urlType values get the same key.
                /// </summary>
                protected override string GetKey(UrlResourceElement element) {
                    return element.Url;
                }

                #endregion Methods

            }

            /// <summary>
            /// This is a single url/urlType entry used by both the stylesheet and script
            /// collections. Its IConfigElement members go straight to the base indexer, so a read
            /// returns the parsed value or the attribute's DefaultValue.
            /// </summary>
            public sealed class UrlResourceElement : ConfigurationElement, IConfigElement {

                #region Constants

                /// <summary>
                /// url is required on every entry, while urlType is optional and falls back to
                /// Relative.
                /// </summary>
                private const string SETTING_URL = "url";
                private const string SETTING_URL_TYPE = "urlType";

                /// <summary>
                /// A URL is treated as relative unless the entry sets urlType.
                /// </summary>
                public const UrlType DefaultUrlType = UrlType.Relative;

                #endregion Constants

                #region Methods

                /// <summary>
                /// The supplied default is ignored. The value comes straight from the configuration
                /// system, which already applies the attribute's DefaultValue.
                /// </summary>
                T IConfigElement.GetPropertyValue<T>(string propertyName, T defaultValue) {
                    // The cast to T is unchecked until run time. For example, asking for an int
                    // from the url attribute, which holds a string, throws InvalidCastException
                    // instead of returning defaultValue.
                    return (T)base[propertyName];
                }

                void IConfigElement.SetPropertyValue<T>(string propertyName, T value) {
                    // This writes through the base indexer. System.Configuration throws when the
                    // element is read-only, so this only succeeds on an element that can be
                    // modified.
                    base[propertyName] = value;
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// URL is required on every resource entry. An entry without it fails when the
                /// config is parsed.
                /// </summary>
                [ConfigurationProperty(SETTING_URL, IsRequired = true)]
                [SettingsEditorInfo("URL", null)]
                public string Url { get { return this.GetValid<string>(SETTING_URL, null); } set { base[SETTING_URL] = value; } }

                /// <summary>
                /// This is read through GetValid with Relative as the fallback. The collection
                /// CreateSettings methods pass it on together with the url when they build each
                /// UrlResource.
                /// </summary>
                [ConfigurationProperty(SETTING_URL_TYPE, DefaultValue = DefaultUrlType, IsRequired = false)]
                [SettingsEditorInfo("URL Type", null)]
                public UrlType UrlType { get { return this.GetValid<UrlType>(SETTING_URL_TYPE, DefaultUrlType); } set { base[SETTING_URL_TYPE] = value; } }

                #endregion Properties

            }

            /// <summary>
            /// Stylesheet list plus the auto-load flag. Neither takes an override, because
            /// CreateSettings reads both directly.
            /// </summary>
            public sealed class StylesheetsElementCollection : UrlResourceElementCollection, IConfigSettings<SiteSettings.CPQSettings.StylesheetsSettings> {

                #region Constants

                /// <summary>
                /// autoLoadAll is an attribute on the collection element itself, next to its
                /// entries.
                /// </summary>
                private const string SETTING_AUTOLOADALL = "autoLoadAll";

                /// <summary>
                /// By default, only the listed stylesheets are used and the styles folder is not
                /// loaded automatically.
                /// </summary>
                public const bool DefaultAutoLoadAll = false;

                #endregion Constants

                #region Methods

                /// <summary>
                /// Entries with an empty URL are dropped, and the remaining ones keep their
                /// configuration order. For example, entries "a.css", "" and "b.css" yield two
                /// resources.
                /// </summary>
                public SiteSettings.CPQSettings.StylesheetsSettings CreateSettings(bool factorOverrides) {
                    // Entries are enumerated in configuration order and the Length check drops
                    // empty URLs. ToArray gives the settings object its own array, so an empty
                    // collection yields an empty array rather than null.
                    return new SiteSettings.CPQSettings.StylesheetsSettings {
                        AutoLoadAll = AutoLoadAll,
                        Stylesheets = EnumElements().Where(ss => ss.Url.Length > 0).Select(ss => new SiteSettings.CPQSettings.UrlResource(ss.Url, ss.UrlType)).ToArray()
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// The editor text marks this setting as not overridable, and CreateSettings copies
                /// it without a GetProperty lookup.
                /// </summary>
                [ConfigurationProperty(SETTING_AUTOLOADALL, DefaultValue = DefaultAutoLoadAll, IsRequired = false)]
                [SettingsEditorInfo("Auto-Load All Stylesheets", "(NOT OVERRIDABLE) Determines whether all stylesheet files in the \\renlerio\\site\\resources\\styles folder should be automatically loaded.\r\nStylesheets will be loaded alphabetically.")]
                public bool AutoLoadAll { get { return (bool)base[SETTING_AUTOLOADALL]; } set { base[SETTING_AUTOLOADALL] = value; } }

                #endregion Properties

            }

            /// <summary>
            /// Script list plus the auto-load flag, built the same way as the stylesheet
            /// collection.
            /// </summary>
            public sealed class ScriptsElementCollection : UrlResourceElementCollection, IConfigSettings<SiteSettings.CPQSettings.ScriptsSettings> {

                #region Constants

                /// <summary>
                /// This has the same name as the stylesheet collection's attribute. Each collection
                /// declares its own private constant, so the two do not clash.
                /// </summary>
                private const string SETTING_AUTOLOADALL = "autoLoadAll";

                public const bool DefaultAutoLoadAll = false;

                #endregion Constants

                #region Methods

                /// <summary>
                /// As with stylesheets, empty-URL entries are skipped and configuration order is
                /// kept.
                /// </summary>
                public SiteSettings.CPQSettings.ScriptsSettings CreateSettings(bool factorOverrides) {
                    // This uses the same filtering as the stylesheets. For example, entries
                    // "a.js", "" and "b.js" give an array of two resources, "a.js" then "b.js",
                    // each with its own UrlType.
                    return new SiteSettings.CPQSettings.ScriptsSettings {
                        AutoLoadAll = AutoLoadAll,
                        Scripts = EnumElements().Where(ss => ss.Url.Length > 0).Select(ss => new SiteSettings.CPQSettings.UrlResource(ss.Url, ss.UrlType)).ToArray()
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// CreateSettings copies this directly, with no GetProperty lookup, so the flag
                /// never reaches it.
                /// </summary>
                [ConfigurationProperty(SETTING_AUTOLOADALL, DefaultValue = DefaultAutoLoadAll, IsRequired = false)]
                [SettingsEditorInfo("Auto-Load All Scripts", "(NOT OVERRIDABLE) Determines whether all script files in the \\renlerio\\site\\resources\\scripts folder should be automatically loaded.\r\nScripts will be loaded alphabetically.")]
                public bool AutoLoadAll { get { return (bool)base[SETTING_AUTOLOADALL]; } set { base[SETTING_AUTOLOADALL] = value; } }

                #endregion Properties

            }

            #endregion Nested Elements

        }

        /// <summary>
        /// User-interface settings. The theme is resolved in two steps before being stored: first
        /// the "Default" substitution, then the mobile-client override.
        /// </summary>
        public sealed class UserInterfaceElement : OverridableElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings> {

            #region Constants

            /// <summary>
            /// These are the attribute names on the user-interface element. Each is also the
            /// GetProperty key used in CreateSettings.
            /// </summary>
            private const string SETTING_THEME = "theme";
            private const string SETTING_ALLOWMOBILECLIENTTHEME = "allowMobileClientTheme";
            private const string SETTING_SELECTCONFIGURATIONXSLT = "selectConfigurationXslt";
            private const string SETTING_RECALCULATEXSLT = "recalculateXslt";
            private const string SETTING_SHOWPAGETITLE = "showPageTitle";
            private const string SETTING_AUTOFOCUS = "autoFocus";
            private const string SETTING_USERTIMEZONEDEVICEOVERRIDE = "userTimeZoneDeviceOverride";
            private const string SETTING_AUTODISPLAYLISTS = "autoDisplayLists";
            private const string SETTING_AUTOSORTPOPUPOPTIONS = "autoSortPopupOptions";
            private const string SETTING_EMPTYPOPUPCATEGORYDISPLAYMODE = "emptyPopupCategoryDisplayMode";
            /// <summary>
            /// pinRegions and popoutCategories name child elements even though they use the
            /// SETTING_ prefix. They are used only in ConfigurationProperty attributes, never as
            /// GetProperty keys.
            /// </summary>
            private const string SETTING_PINREGIONS = "pinRegions";
            private const string SETTING_POPOUTCATEGORIES = "popoutCategories";
            private const string SECTION_DIALOGS = "dialogs";
            private const string SECTION_TRANSITION = "transition";
            private const string SECTION_STATUSBAR = "statusBar";
            private const string SECTION_TOOLBAR = "toolBar";
            private const string SECTION_CATEGORYBAR = "categoryBar";
            private const string SECTION_ACTIONPANELS = "actionPanels";

            /// <summary>
            /// This is also the first entry in the Theme fixed list and the value CreateSettings
            /// tests for. Changing it changes both the default and the placeholder that triggers
            /// substitution.
            /// </summary>
            public const string DefaultTheme = "Default";
            public const string DefaultSelectConfigurationXslt = "";
            /// <summary>
            /// With the defaults, the select-configuration page uses the UI templates because its
            /// transform is empty, while the recalculate page has a transform file name.
            /// </summary>
            public const string DefaultRecalculateXslt = "Recalculate.xsl";
            /// <summary>
            /// This theme is forced on detected CRM mobile clients. It also appears in the Theme
            /// fixed list, so it can be chosen outright.
            /// </summary>
            public const string Theme_CrmMobile = "MSCRMMobile";
            /// <summary>
            /// The default is true, so browser detection runs on every CreateSettings call unless
            /// the flag is turned off.
            /// </summary>
            public const bool DefaultAllowMobileClientTheme = true;
            public const bool DefaultShowPageTitle = false;
            public const bool DefaultAutoFocus = true;
            public const bool DefaultUserTimeZoneDeviceOverride = false;
            /// <summary>
            /// The singular name is the default for the plural AutoDisplayLists property.
            /// </summary>
            public const bool DefaultAutoDisplayList = true;
            public const bool DefaultAutoSortPopupOptions = true;
            /// <summary>
            /// Hide is the default display mode for a popup category that has no selections.
            /// </summary>
            public const EmptyPopupCategoryDisplayMode DefaultEmptyPopupCategoryDisplayMode = EmptyPopupCategoryDisplayMode.Hide;

            #endregion Constants

            #region Methods

            /// <summary>
            /// The order matters. The configured or overridden theme is resolved first, and only
            /// afterwards can a detected CRM mobile client replace it entirely.
            /// </summary>
            public SiteSettings.UserInterfaceSettings CreateSettings(bool factorOverrides) {
                string theme;
                // This stays false unless detection runs and ClientBrowser reports a CRM mobile
                // client.
                var crmMobileClient = false;

                // The theme is read with the caller's flag, so an override may itself hold the
                // placeholder value and still be substituted just below.
                theme = GetProperty(SETTING_THEME, factorOverrides, () => Theme);
                // "Default" is a placeholder rather than a real theme. It is replaced by the
                // integrator's default theme, or by "Dynamics365" when no integrator default is
                // available.
                if (theme.AreEqual(DefaultTheme)) {
                    // If WebGlobals is null, or its DefaultTheme is null, the null-conditional and
                    // coalescing operators fall back to the literal. For example, a placeholder
                    // with WebGlobals present and DefaultTheme set to a name T yields T.
                    theme = ExpSettings.WebGlobals?.DefaultTheme ?? "Dynamics365"; //Use Dynamics365 if no integrator-specific default theme is set
                }

                // The mobile check reads the current request's browser. It only runs when the flag
                // is on, so turning the flag off skips browser detection altogether.
                var allowMobileClientTheme = GetProperty(SETTING_ALLOWMOBILECLIENTTHEME, factorOverrides, () => AllowMobileClientTheme);
                // This tests the resolved flag, which may come from an override, and the same
                // value is stored in the settings below.
                if (allowMobileClientTheme) {
                    // Detection happens on each call, so the resulting settings reflect whichever
                    // request was current when CreateSettings ran.
                    var browserType = ClientBrowser.GetCurrentRequestBrowser();
                    if (ClientBrowser.IsCrmMobileClient(browserType)) {
                        crmMobileClient = true;
                    }
                }

                // A detected CRM mobile client always gets Theme_CrmMobile, regardless of the
                // configured theme.
                return new SiteSettings.UserInterfaceSettings {
                    Theme = crmMobileClient ? Theme_CrmMobile : theme,
                    AllowMobileClientTheme = allowMobileClientTheme,
                    SelectConfigurationXslt = GetProperty(SETTING_SELECTCONFIGURATIONXSLT, factorOverrides, () => SelectConfigurationXslt),
                    RecalculateXslt = GetProperty(SETTING_RECALCULATEXSLT, factorOverrides, () => RecalculateXslt),
                    ShowPageTitle = GetProperty(SETTING_SHOWPAGETITLE, factorOverrides, () => ShowPageTitle),
                    AutoFocus = GetProperty(SETTING_AUTOFOCUS, factorOverrides, () => AutoFocus),
                    UserTimeZoneDeviceOverride = GetProperty(SETTING_USERTIMEZONEDEVICEOVERRIDE, factorOverrides, () => UserTimeZoneDeviceOverride),
                    AutoDisplayLists = GetProperty(SETTING_AUTODISPLAYLISTS, factorOverrides, () => AutoDisplayLists),
                    AutoSortPopupOptions = GetProperty(SETTING_AUTOSORTPOPUPOPTIONS, factorOverrides, () => AutoSortPopupOptions),
                    EmptyPopupCategoryDisplayMode = GetProperty(SETTING_EMPTYPOPUPCATEGORYDISPLAYMODE, factorOverrides, () => EmptyPopupCategoryDisplayMode),
                    PinRegions = PinRegions.CreateSettings(factorOverrides),
                    PopoutCategories = PopoutCategories.CreateSettings(factorOverrides),
                    Dialogs = Dialogs.CreateSettings(factorOverrides),
                    Transition = Transition.CreateSettings(factorOverrides),
                    StatusBar = StatusBar.CreateSettings(factorOverrides),
                    ToolBar = ToolBar.CreateSettings(factorOverrides),
                    CategoryBar = CategoryBar.CreateSettings(factorOverrides),
                    ActionPanels = ActionPanels.CreateSettings(factorOverrides),
                };
            }

            #endregion Methods

            #region Properties

            /// <summary>
            /// The fixed list does not allow a blank value. It includes "Default" so the
            /// integrator-specific theme can be selected.
            /// </summary>
            [ConfigurationProperty(SETTING_THEME, DefaultValue = DefaultTheme, IsRequired = false)]
            [SettingsEditorInfo("Theme", "Determines the name of the defined theme (i.e. UI Style) to use in Renlerio CPQ.  If the integration library supports it, a value of 'Default' indicates to use the integrator-specific override.")]
            [SimpleFixedList(DefaultTheme, "Dynamics365", "MSAX", "MSAX7", "MSCRM40", "MSCRM50", "MSCRM60", "MSCRM60-Borders", Theme_CrmMobile, "MSNAV2013", "MSNAV2013R2", "NetSuite2015", "SalesforceClassic", "SalesforceLightning", "Sana", AllowBlank = false)]
            public string Theme { get { return this.GetValid<string>(SETTING_THEME, DefaultTheme); } set { base[SETTING_THEME] = value; } }

            /// <summary>
            /// This is read through GetValid with true as the fallback. CreateSettings reads it
            /// once and uses that value both to gate detection and as the stored flag.
            /// </summary>
            [ConfigurationProperty(SETTING_ALLOWMOBILECLIENTTHEME, DefaultValue = DefaultAllowMobileClientTheme, IsRequired = false)]
            [SettingsEditorInfo("Allow Mobile Client Theme", "Determines whether to override the theme if a user is on a mobile client such as a phone or tablet.")]
            public bool AllowMobileClientTheme { get { return this.GetValid<bool>(SETTING_ALLOWMOBILECLIENTTHEME, DefaultAllowMobileClientTheme); } set { base[SETTING_ALLOWMOBILECLIENTTHEME] = value; } }

            /// <summary>
            /// An empty value means the Select Configuration page is not transformed and the UI
            /// templates are used instead.
            /// </summary>
            [ConfigurationProperty(SETTING_SELECTCONFIGURATIONXSLT, DefaultValue = DefaultSelectConfigurationXslt, IsRequired = false)]
            [SettingsEditorInfo("Select Configuration Screen XSLT", "Determines the name of the XSL file used to transform the XML for the Select Configuration (a.k.a. Line Item Selection) screen.\r\nThe file must be in the /renlerio/site/resources/transforms folder.\r\nIf blank, the Select Configuration page will not be transformed and the UI templates will be used.")]
            public string SelectConfigurationXslt { get { return this.GetValid<string>(SETTING_SELECTCONFIGURATIONXSLT, DefaultSelectConfigurationXslt); } set { base[SETTING_SELECTCONFIGURATIONXSLT] = value; } }

            /// <summary>
            /// This is read through GetValid, with the default transform file name as the fallback.
            /// It takes the caller's flag.
            /// </summary>
            [ConfigurationProperty(SETTING_RECALCULATEXSLT, DefaultValue = DefaultRecalculateXslt, IsRequired = false)]
            [SettingsEditorInfo("Recalculate Screen XSLT", "Determines the name of the XSL file used to transform the XML for the Recalculate page.\r\nThe file must be in the /renlerio/site/resources/transforms folder.")]
            public string RecalculateXslt { get { return this.GetValid<string>(SETTING_RECALCULATEXSLT, DefaultRecalculateXslt); } set { base[SETTING_RECALCULATEXSLT] = value; } }

            /// <summary>
            /// This is read through GetValid, defaulting to false, so the page title is hidden
            /// unless the attribute is set.
            /// </summary>
            [ConfigurationProperty(SETTING_SHOWPAGETITLE, DefaultValue = DefaultShowPageTitle, IsRequired = false)]
            [SettingsEditorInfo("Show Page Title", "Determines whether the page title should appear atop the configurator page contents.")]
            public bool ShowPageTitle { get { return this.GetValid<bool>(SETTING_SHOWPAGETITLE, DefaultShowPageTitle); } set { base[SETTING_SHOWPAGETITLE] = value; } }

            /// <summary>
            /// This is read through GetValid with true as the fallback, so focus goes to the first
            /// control by default.
            /// </summary>
            [ConfigurationProperty(SETTING_AUTOFOCUS, DefaultValue = DefaultAutoFocus, IsRequired = false)]
            [SettingsEditorInfo("Auto-Focus", "Determines whether to automatically set focus to the first control in Renlerio CPQ (i.e. an option selector, property, etc.).")]
            public bool AutoFocus { get { return this.GetValid<bool>(SETTING_AUTOFOCUS, DefaultAutoFocus); } set { base[SETTING_AUTOFOCUS] = value; } }

            /// <summary>
            /// This is read through GetValid, defaulting to false. The time zone the host gives for
            /// the user is kept unless the attribute is set.
            /// </summary>
            [ConfigurationProperty(SETTING_USERTIMEZONEDEVICEOVERRIDE, DefaultValue = DefaultUserTimeZoneDeviceOverride, IsRequired = false)]
            [SettingsEditorInfo("User Time Zone from Device", "Determines whether the time zone of the user's device overrides the time zone the host gives for the user.")]
            public bool UserTimeZoneDeviceOverride { get { return this.GetValid<bool>(SETTING_USERTIMEZONEDEVICEOVERRIDE, DefaultUserTimeZoneDeviceOverride); } set { base[SETTING_USERTIMEZONEDEVICEOVERRIDE] = value; } }

            /// <summary>
            /// This is read through GetValid with true as the fallback. It takes the caller's flag
            /// like the other booleans here.
            /// </summary>
            [ConfigurationProperty(SETTING_AUTODISPLAYLISTS, DefaultValue = DefaultAutoDisplayList, IsRequired = false)]
            [SettingsEditorInfo("Auto-Display Lists", "Determines whether lists are automatically displayed when a user clicks anywhere on a ComboBox/List control rather than the dropdown button.")]
            public bool AutoDisplayLists { get { return this.GetValid<bool>(SETTING_AUTODISPLAYLISTS, DefaultAutoDisplayList); } set { base[SETTING_AUTODISPLAYLISTS] = value; } }

            /// <summary>
            /// This is read through GetValid with true as the fallback, so popup options are
            /// reordered when a sort property changes.
            /// </summary>
            [ConfigurationProperty(SETTING_AUTOSORTPOPUPOPTIONS, DefaultValue = DefaultAutoSortPopupOptions, IsRequired = false)]
            [SettingsEditorInfo("Auto-Sort Popup Options", "Determines whether options in a Popup category are automatically ordered when a sort property changes.")]
            public bool AutoSortPopupOptions { get { return this.GetValid<bool>(SETTING_AUTOSORTPOPUPOPTIONS, DefaultAutoSortPopupOptions); } set { base[SETTING_AUTOSORTPOPUPOPTIONS] = value; } }

            /// <summary>
            /// This is read through GetValid with Hide as the fallback. It takes the caller's flag.
            /// </summary>
            [ConfigurationProperty(SETTING_EMPTYPOPUPCATEGORYDISPLAYMODE, DefaultValue = DefaultEmptyPopupCategoryDisplayMode, IsRequired = false)]
            [SettingsEditorInfo("Empty Popup Category Display Mode", "Determines the display mode for a Popup category that has no selections.")]
            public EmptyPopupCategoryDisplayMode EmptyPopupCategoryDisplayMode { get { return this.GetValid<EmptyPopupCategoryDisplayMode>(SETTING_EMPTYPOPUPCATEGORYDISPLAYMODE, DefaultEmptyPopupCategoryDisplayMode); } set { base[SETTING_EMPTYPOPUPCATEGORYDISPLAYMODE] = value; } }

            /// <summary>
            /// This is cast from the base indexer. The dialogs element builds one settings object
            /// per dialog from its own children.
            /// </summary>
            [ConfigurationProperty(SECTION_DIALOGS, IsRequired = false)]
            [SettingsEditorInfo("Dialogs", "Settings that pertain to pop up dialogs.")]
            public DialogsElement Dialogs { get { return (DialogsElement)base[SECTION_DIALOGS]; } set { base[SECTION_DIALOGS] = value; } }

            /// <summary>
            /// Pin region sizes are percentages of the available space. See PinRegionElementBase.
            /// </summary>
            [ConfigurationProperty(SETTING_PINREGIONS, IsRequired = false)]
            [SettingsEditorInfo("Pin Regions", "Settings that pertain to pinnable category regions.")]
            public PinRegionsElement PinRegions { get { return (PinRegionsElement)base[SETTING_PINREGIONS]; } set { base[SETTING_PINREGIONS] = value; } }

            /// <summary>
            /// PopoutCategoriesElement is a plain ConfigurationElement, so the flag passed to it
            /// has no effect on its values.
            /// </summary>
            [ConfigurationProperty(SETTING_POPOUTCATEGORIES, IsRequired = false)]
            [SettingsEditorInfo("Pop-Out Categories", "Settings that pertain to pop-out category dialogs.")]
            public PopoutCategoriesElement PopoutCategories { get { return (PopoutCategoriesElement)base[SETTING_POPOUTCATEGORIES]; } set { base[SETTING_POPOUTCATEGORIES] = value; } }

            /// <summary>
            /// The status bar child is cast from the base indexer and given the caller's flag.
            /// </summary>
            [ConfigurationProperty(SECTION_STATUSBAR, IsRequired = false)]
            [SettingsEditorInfo("Status Bar", "Settings that pertain to the status bar.")]
            public StatusBarElement StatusBar { get { return (StatusBarElement)base[SECTION_STATUSBAR]; } set { base[SECTION_STATUSBAR] = value; } }

            /// <summary>
            /// The toolbar child is cast from the base indexer. All of its members take the
            /// caller's flag.
            /// </summary>
            [ConfigurationProperty(SECTION_TOOLBAR, IsRequired = false)]
            [SettingsEditorInfo("Toolbar", "Settings that pertain to the toolbar.")]
            public ToolBarElement ToolBar { get { return (ToolBarElement)base[SECTION_TOOLBAR]; } set { base[SECTION_TOOLBAR] = value; } }

            /// <summary>
            /// The category bar child is cast from the base indexer and given the caller's flag.
            /// </summary>
            [ConfigurationProperty(SECTION_CATEGORYBAR, IsRequired = false)]
            [SettingsEditorInfo("Category Bar", "Settings that pertain to the category bar.")]
            public CategoryBarElement CategoryBar { get { return (CategoryBarElement)base[SECTION_CATEGORYBAR]; } set { base[SECTION_CATEGORYBAR] = value; } }

            /// <summary>
            /// The action panel child holds the layout values and the two panel elements.
            /// </summary>
            [ConfigurationProperty(SECTION_ACTIONPANELS, IsRequired = false)]
            [SettingsEditorInfo("Action Panels", "Settings that pertain to the action panel.")]
            public ActionPanelsElement ActionPanels { get { return (ActionPanelsElement)base[SECTION_ACTIONPANELS]; } set { base[SECTION_ACTIONPANELS] = value; } }

            /// <summary>
            /// An unset transition type is turned into Bar by TransitionElement.CreateSettings.
            /// </summary>
            [ConfigurationProperty(SECTION_TRANSITION, IsRequired = false)]
            [SettingsEditorInfo("Transition", "Settings that pertain to transition dialogs.")]
            public TransitionElement Transition { get { return (TransitionElement)base[SECTION_TRANSITION]; } set { base[SECTION_TRANSITION] = value; } }

            #endregion Properties

            #region Nested Elements

            /// <summary>
            /// Action panel layout plus the per-panel settings. Each panel adds its enabled flag
            /// and sequence number through PanelElementBase.
            /// </summary>
            public sealed class ActionPanelsElement : OverridableElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.ActionPanelsSettings> {

                #region Constants

                /// <summary>
                /// The first two are attributes on the action-panels element. The last two name its
                /// child panel elements.
                /// </summary>
                private const string SETTING_INITIALSTATE = "initialState";
                private const string SETTING_INITIALLOCATION = "initialLocation";
                private const string SECTION_ACTIONPANEL_SEARCH = "actionPanelSearch";
                private const string SECTION_ACTIONPANEL_MESSAGES = "actionPanelMessages";

                /// <summary>
                /// By default the panels start minimized and sit on the right.
                /// </summary>
                public const ActionPanelState DefaultInitialState = ActionPanelState.Minimized;
                public const ActionPanelLocation DefaultInitialLocation = ActionPanelLocation.Right;

                #endregion Constants

                #region Methods

                /// <summary>
                /// The layout values take the caller's flag. Each child panel builds its own
                /// specific values and then adds Enabled and SeqNo through
                /// PanelElementBase.PopulateSettings.
                /// </summary>
                public SiteSettings.UserInterfaceSettings.ActionPanelsSettings CreateSettings(bool factorOverrides) {
                    return new SiteSettings.UserInterfaceSettings.ActionPanelsSettings {
                        InitialState = GetProperty(SETTING_INITIALSTATE, factorOverrides, () => InitialState),
                        InitialLocation = GetProperty(SETTING_INITIALLOCATION, factorOverrides, () => InitialLocation),
                        Search = Search.CreateSettings(factorOverrides),
                        Messages = Messages.CreateSettings(factorOverrides),
                    };
                }

                #endregion Methods

                #region Properties

                [ConfigurationProperty(SETTING_INITIALSTATE, DefaultValue = DefaultInitialState, IsRequired = false)]
                [SettingsEditorInfo("Initial State", "Determines the initial state for the set of action panels.")]
                public ActionPanelState InitialState { get { return this.GetValid<ActionPanelState>(SETTING_INITIALSTATE, DefaultInitialState); } set { base[SETTING_INITIALSTATE] = value; } }

                [ConfigurationProperty(SETTING_INITIALLOCATION, DefaultValue = DefaultInitialLocation, IsRequired = false)]
                [SettingsEditorInfo("Initial Location", "Determines the initial location for the set of action panels.")]
                public ActionPanelLocation InitialLocation { get { return this.GetValid<ActionPanelLocation>(SETTING_INITIALLOCATION, DefaultInitialLocation); } set { base[SETTING_INITIALLOCATION] = value; } }

                /// <summary>
                /// No IsRequired is given, and ConfigurationPropertyAttribute defaults it to false.
                /// An absent search element still yields an instance that carries the attribute
                /// defaults.
                /// </summary>
                [ConfigurationProperty(SECTION_ACTIONPANEL_SEARCH)]
                [SettingsEditorInfo("Search", "Settings that pertain to the Search action panel.")]
                public SearchActionPanelElement Search { get { return (SearchActionPanelElement)base[SECTION_ACTIONPANEL_SEARCH]; } set { base[SECTION_ACTIONPANEL_SEARCH] = value; } }

                /// <summary>
                /// As with Search, the attribute gives no IsRequired, so the messages panel element
                /// can be omitted from the configuration.
                /// </summary>
                [ConfigurationProperty(SECTION_ACTIONPANEL_MESSAGES)]
                [SettingsEditorInfo("Messages", "Settings that pertain to the Messages action panel.")]
                public MessagesActionPanelElement Messages { get { return (MessagesActionPanelElement)base[SECTION_ACTIONPANEL_MESSAGES]; } set { base[SECTION_ACTIONPANEL_MESSAGES] = value; } }

                #endregion Properties

                #region Nested Elements

                /// <summary>
                /// Message panel settings. The panel-specific flags are set first, then
                /// PopulateSettings adds the shared enabled flag and sequence number.
                /// </summary>
                public sealed class MessagesActionPanelElement : PanelElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.ActionPanelsSettings.MessagesActionPanelSettings> {

                    #region Constants

                    /// <summary>
                    /// These are attribute names for the messages panel, used as GetProperty keys
                    /// with the caller's flag.
                    /// </summary>
                    private const string SETTING_AUTOOPEN = "autoOpen";
                    private const string SETTING_AUTOCLOSE = "autoClose";

                    /// <summary>
                    /// Both default to true, so the panel opens when messages appear and closes
                    /// when none remain.
                    /// </summary>
                    public const bool DefaultAutoOpen = true;
                    public const bool DefaultAutoClose = true;

                    #endregion Constants

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.ActionPanelsSettings.MessagesActionPanelSettings CreateSettings(bool factorOverrides) {
                        // The panel-specific values go in first. The same instance is then passed
                        // to PopulateSettings, which writes Enabled and SeqNo onto it before it is
                        // returned.
                        var settings = new SiteSettings.UserInterfaceSettings.ActionPanelsSettings.MessagesActionPanelSettings {
                            AutoOpen = GetProperty(SETTING_AUTOOPEN, factorOverrides, () => AutoOpen),
                            AutoClose = GetProperty(SETTING_AUTOCLOSE, factorOverrides, () => AutoClose),
                        };

                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This is read through GetValid with true as the fallback. It takes the
                    /// caller's flag.
                    /// </summary>
                    [ConfigurationProperty(SETTING_AUTOOPEN, DefaultValue = DefaultAutoOpen, IsRequired = false)]
                    [SettingsEditorInfo("Auto Open", "Determines whether to automatically open and show the action panel when there are configuration messages.")]
                    public bool AutoOpen { get { return this.GetValid<bool>(SETTING_AUTOOPEN, DefaultAutoOpen); } set { base[SETTING_AUTOOPEN] = value; } }

                    /// <summary>
                    /// This is read through GetValid with true as the fallback, and it is
                    /// independent of AutoOpen.
                    /// </summary>
                    [ConfigurationProperty(SETTING_AUTOCLOSE, DefaultValue = DefaultAutoClose, IsRequired = false)]
                    [SettingsEditorInfo("Auto Close", "Determines whether to automatically close the action panel when there are no configuration messages.")]
                    public bool AutoClose { get { return this.GetValid<bool>(SETTING_AUTOCLOSE, DefaultAutoClose); } set { base[SETTING_AUTOCLOSE] = value; } }

                    #endregion Properties

                }

                /// <summary>
                /// Search panel settings, built in the same two steps as the message panel.
                /// </summary>
                public sealed class SearchActionPanelElement : PanelElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.ActionPanelsSettings.SearchActionPanelSettings> {

                    #region Constants

                    /// <summary>
                    /// This is the attribute name and GetProperty key for the search panel's one
                    /// specific setting.
                    /// </summary>
                    private const string SETTING_ACTIVESEARCH = "activeSearch";

                    public const bool DefaultActiveSearch = true;

                    #endregion Constants

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.ActionPanelsSettings.SearchActionPanelSettings CreateSettings(bool factorOverrides) {
                        // ActiveSearch is set first, and PopulateSettings then adds the shared
                        // enabled flag and sequence number to the same object.
                        var settings = new SiteSettings.UserInterfaceSettings.ActionPanelsSettings.SearchActionPanelSettings {
                            ActiveSearch = GetProperty(SETTING_ACTIVESEARCH, factorOverrides, () => ActiveSearch),
                        };

                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This is read through GetValid with true as the fallback, so searching
                    /// happens as the user types by default.
                    /// </summary>
                    [ConfigurationProperty(SETTING_ACTIVESEARCH, DefaultValue = DefaultActiveSearch, IsRequired = false)]
                    [SettingsEditorInfo("Active Search", "Determines whether searching occurs actively as the user types.")]
                    public bool ActiveSearch { get { return this.GetValid<bool>(SETTING_ACTIVESEARCH, DefaultActiveSearch); } set { base[SETTING_ACTIVESEARCH] = value; } }

                    #endregion Properties

                }

                /// <summary>
                /// Shared enabled flag and ordering for action panels. Every panel defaults to
                /// seqNo 10, so panels left at the default share the same sequence number.
                /// </summary>
                public abstract class PanelElementBase : OverridableElementBase {

                    #region Constants

                    /// <summary>
                    /// Both panel subclasses read these attribute names from their own element, so
                    /// each panel has its own enabled and seqNo attributes.
                    /// </summary>
                    private const string SETTING_ENABLED = "enabled";
                    private const string SETTING_SEQNO = "seqNo";

                    public const bool DefaultEnabled = true;
                    public const int DefaultSeqNo = 10;

                    #endregion Constants

                    #region Methods

                    /// <summary>
                    /// Subclasses must call this after building their own settings object.
                    /// Otherwise Enabled and SeqNo keep that type's own defaults instead of the
                    /// configured values.
                    /// </summary>
                    protected void PopulateSettings(SiteSettings.UserInterfaceSettings.ActionPanelSettingsBase settings, bool factorOverrides) {
                        // The reads go through the subclass instance, so each panel's own
                        // attributes are consulted. The assignments replace whatever the settings
                        // constructor set.
                        settings.Enabled = GetProperty(SETTING_ENABLED, factorOverrides, () => Enabled);
                        settings.SeqNo = GetProperty(SETTING_SEQNO, factorOverrides, () => SeqNo);
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This is read through GetValid with true as the fallback. Per its editor
                    /// text, a disabled panel does not render.
                    /// </summary>
                    [ConfigurationProperty(SETTING_ENABLED, DefaultValue = DefaultEnabled, IsRequired = false)]
                    [SettingsEditorInfo("Enabled", "Determines whether the specified panel is enabled or disabled; a disabled panel does not render in the browser.")]
                    public bool Enabled { get { return this.GetValid<bool>(SETTING_ENABLED, DefaultEnabled); } set { base[SETTING_ENABLED] = value; } }

                    /// <summary>
                    /// Lower numbers appear higher in the list. For example, 5 sorts above the
                    /// default of 10.
                    /// </summary>
                    [ConfigurationProperty(SETTING_SEQNO, DefaultValue = DefaultSeqNo, IsRequired = false)]
                    [SettingsEditorInfo("Seq #", "The sequence number of the panel to control its ordering among the other panels; the lower the number, the higher it appears in the list.")]
                    public int SeqNo { get { return this.GetValid<int>(SETTING_SEQNO, DefaultSeqNo); } set { base[SETTING_SEQNO] = value; } }

                    #endregion Properties

                }

                #endregion Nested Elements

            }

            /// <summary>
            /// Transition settings. Default is not passed through as a value.
            /// </summary>
            public class TransitionElement : OverridableElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.TransitionSettings> {

                #region Constants

                private const string SETTING_TYPE = "type";

                /// <summary>
                /// Default is an enum member that can be stored in the configuration.
                /// CreateSettings maps it to Bar.
                /// </summary>
                public const TransitionType DefaultType = TransitionType.Default;

                #endregion Constants

                #region Methods

                public SiteSettings.UserInterfaceSettings.TransitionSettings CreateSettings(bool factorOverrides) {
                    // An override may also return Default. The check below runs after GetProperty,
                    // so the mapping applies to overridden values as well.
                    var type = GetProperty(SETTING_TYPE, factorOverrides, () => Type);
                    // Default is mapped to Bar here, so consumers of TransitionSettings never
                    // receive Default.
                    if (type == TransitionType.Default) {
                        type = TransitionType.Bar; //Set Bar default if blank
                    }

                    return new SiteSettings.UserInterfaceSettings.TransitionSettings {
                        Type = type,
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// This is read through GetValid with Default as the fallback.
                /// </summary>
                [ConfigurationProperty(SETTING_TYPE, DefaultValue = DefaultType, IsRequired = false)]
                [SettingsEditorInfo("Type", "Determines the type of the transition to display when navigating between screens in the configurator page.")]
                public TransitionType Type { get { return this.GetValid<TransitionType>(SETTING_TYPE, DefaultType); } set { base[SETTING_TYPE] = value; } }

                #endregion Properties

            }

            /// <summary>
            /// Three pin regions, each with its own size mode and its own size limits.
            /// </summary>
            public class PinRegionsElement : OverridableElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.PinRegionsSettings> {

                #region Constants

                /// <summary>
                /// The first four are attribute names that PinRegionElementBase uses on every
                /// region as both attribute and GetProperty key. The last three name the region
                /// child elements.
                /// </summary>
                private const string SECTION_SIZEMODE = "sizeMode";
                private const string SECTION_MINSIZE = "minSize";
                private const string SECTION_MAXSIZE = "maxSize";
                private const string SECTION_DEFAULTSIZE = "defaultSize";
                private const string SECTION_TOPPINREGION = "topPinRegion";
                private const string SECTION_USERPINPREGION = "userPinRegion";
                private const string SECTION_BOTTOMPINREGION = "bottomPinRegion";

                #endregion Constants

                #region Methods

                public SiteSettings.UserInterfaceSettings.PinRegionsSettings CreateSettings(bool factorOverrides) {
                    // The regions are built in the order top, user, bottom. Each returns its own
                    // settings type, filled by the shared PopulateSettings.
                    return new SiteSettings.UserInterfaceSettings.PinRegionsSettings {
                        TopPinRegion = TopPinRegion.CreateSettings(factorOverrides),
                        UserPinRegion = UserPinRegion.CreateSettings(factorOverrides),
                        BottomPinRegion = BottomPinRegion.CreateSettings(factorOverrides),
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// No IsRequired is given, so it defaults to false. An absent topPinRegion element
                /// still yields an instance that carries the base-class defaults.
                /// </summary>
                [ConfigurationProperty(SECTION_TOPPINREGION)]
                [SettingsEditorInfo("Top", "Settings that pertain to the top category pin region.")]
                public TopPinRegionElement TopPinRegion { get { return (TopPinRegionElement)base[SECTION_TOPPINREGION]; } set { base[SECTION_TOPPINREGION] = value; } }

                /// <summary>
                /// The user region follows the same pattern, with the same four size attributes.
                /// </summary>
                [ConfigurationProperty(SECTION_USERPINPREGION)]
                [SettingsEditorInfo("User", "Settings that pertain to the user category pin region.")]
                public UserPinRegionElement UserPinRegion { get { return (UserPinRegionElement)base[SECTION_USERPINPREGION]; } set { base[SECTION_USERPINPREGION] = value; } }

                /// <summary>
                /// The bottom region follows the same pattern, with the same four size attributes.
                /// </summary>
                [ConfigurationProperty(SECTION_BOTTOMPINREGION)]
                [SettingsEditorInfo("Bottom", "Settings that pertain to the bottom category pin region.")]
                public BottomPinRegionElement BottomPinRegion { get { return (BottomPinRegionElement)base[SECTION_BOTTOMPINREGION]; } set { base[SECTION_BOTTOMPINREGION] = value; } }

                #endregion Properties

                #region Nested Element

                /// <summary>
                /// This type exists so that the top region produces TopPinRegionSettings. It adds
                /// no attributes of its own.
                /// </summary>
                public class TopPinRegionElement : PinRegionElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.TopPinRegionSettings> {

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.TopPinRegionSettings CreateSettings(bool factorOverrides) {
                        // A new settings object is created on each call, and the base class then
                        // fills in all four size values.
                        var settings = new SiteSettings.UserInterfaceSettings.TopPinRegionSettings();
                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                }

                /// <summary>
                /// This produces UserPinRegionSettings. Every value comes from the shared
                /// PopulateSettings.
                /// </summary>
                public class UserPinRegionElement : PinRegionElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.UserPinRegionSettings> {

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.UserPinRegionSettings CreateSettings(bool factorOverrides) {
                        var settings = new SiteSettings.UserInterfaceSettings.UserPinRegionSettings();
                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                }

                /// <summary>
                /// This produces BottomPinRegionSettings. Every value comes from the shared
                /// PopulateSettings.
                /// </summary>
                public class BottomPinRegionElement : PinRegionElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.BottomPinRegionSettings> {

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.BottomPinRegionSettings CreateSettings(bool factorOverrides) {
                        var settings = new SiteSettings.UserInterfaceSettings.BottomPinRegionSettings();
                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                }

                /// <summary>
                /// Size settings shared by the top, user and bottom pin regions. They are read by
                /// direct cast, with no validator.
                /// </summary>
                public abstract class PinRegionElementBase : OverridableElementBase {

                    #region Constants

                    /// <summary>
                    /// The constant is private, but the attribute below can still use it because
                    /// the attribute sits inside the same class.
                    /// </summary>
                    private const PinRegionSizeMode DefaultSizeMode = PinRegionSizeMode.Resizable;
                    /// <summary>
                    /// The values are percentages: 0 minimum, 100 maximum, 20 default. Nothing here
                    /// enforces min ≤ default ≤ max, so a config such as min 30 with default 20 is
                    /// passed on unchanged.
                    /// </summary>
                    public const float DefaultMinSize = 0F;
                    public const float DefaultMaxSize = 100F;
                    public const float DefaultDefaultSize = 20F;

                    #endregion Constants

                    #region Methods

                    /// <summary>
                    /// The size attributes are looked up under the same names as the properties, so
                    /// an override keyed on, for example, "minSize" replaces that value.
                    /// </summary>
                    protected void PopulateSettings(SiteSettings.UserInterfaceSettings.PinRegionSettingsBase settings, bool factorOverrides) {
                        // Each value is read on its own through GetProperty. A region whose mode
                        // is not resizable still carries all three sizes.
                        settings.SizeMode = GetProperty(SECTION_SIZEMODE, factorOverrides, () => SizeMode);
                        settings.MinSize = GetProperty(SECTION_MINSIZE, factorOverrides, () => MinSize);
                        settings.MaxSize = GetProperty(SECTION_MAXSIZE, factorOverrides, () => MaxSize);
                        settings.DefaultSize = GetProperty(SECTION_DEFAULTSIZE, factorOverrides, () => DefaultSize);
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// The getter is a direct cast with Resizable as the attribute default. It
                    /// takes the caller's flag.
                    /// </summary>
                    [ConfigurationProperty(SECTION_SIZEMODE, DefaultValue = DefaultSizeMode, IsRequired = false)]
                    [SettingsEditorInfo("Size Mode", "Determines whether the user can resize the region, if it has a fixed size, or if the region automatically resizes to fit its content.")]
                    public PinRegionSizeMode SizeMode { get { return (PinRegionSizeMode)base[SECTION_SIZEMODE]; } set { base[SECTION_SIZEMODE] = value; } }

                    /// <summary>
                    /// The property type is float, so a fractional percentage such as 33.5 parses.
                    /// There is no validator on this attribute.
                    /// </summary>
                    [ConfigurationProperty(SECTION_MINSIZE, DefaultValue = DefaultMinSize, IsRequired = false)]
                    [SettingsEditorInfo("Min Size", "Determines the minimum size of the region in percentage of overall available space.")]
                    public float MinSize { get { return (float)base[SECTION_MINSIZE]; } set { base[SECTION_MINSIZE] = value; } }

                    /// <summary>
                    /// This is a direct-cast float percentage with a default of 100 and no
                    /// validator.
                    /// </summary>
                    [ConfigurationProperty(SECTION_MAXSIZE, DefaultValue = DefaultMaxSize, IsRequired = false)]
                    [SettingsEditorInfo("Max Size", "Determines the maximum size of the region in percentage of overall available space.")]
                    public float MaxSize { get { return (float)base[SECTION_MAXSIZE]; } set { base[SECTION_MAXSIZE] = value; } }

                    /// <summary>
                    /// This is a direct-cast float percentage with a default of 20. It is read
                    /// independently of MinSize and MaxSize.
                    /// </summary>
                    [ConfigurationProperty(SECTION_DEFAULTSIZE, DefaultValue = DefaultDefaultSize, IsRequired = false)]
                    [SettingsEditorInfo("Default Size", "Determines the default size of the region in percentage of overall available space.")]
                    public float DefaultSize { get { return (float)base[SECTION_DEFAULTSIZE]; } set { base[SECTION_DEFAULTSIZE] = value; } }

                    #endregion Properties

                }

                #endregion Nested Element

            }

            /// <summary>
            /// Category bar settings. Some members are read by direct cast and others through
            /// GetValid; all of them can take an override.
            /// </summary>
            public class CategoryBarElement : OverridableElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.CategoryBarSettings> {

                #region Constants

                /// <summary>
                /// These are attribute names on the category bar, each also used as a GetProperty
                /// key with the caller's flag.
                /// </summary>
                private const string SETTING_STYLE = "style";
                private const string SETTING_DISPLAYMODE = "displayMode";
                private const string SETTING_INITIALSTATE = "initialState";
                private const string SETTING_INDICATESELECTIONS = "indicateSelections";
                private const string SETTING_CLICKBEHAVIOR = "clickBehavior";
                private const string SETTING_SHOWBRANDING = "showBranding";
                private const string SETTING_ALLOWFILTER = "allowFilter";
                private const string SETTING_AUTOCOLLAPSEPREVIOUSGROUP = "autoCollapsePreviousGroup";

                /// <summary>
                /// Hierarchical items start collapsed, selections are indicated and filtering is
                /// allowed, while branding is hidden and earlier groups stay open.
                /// </summary>
                public const CategoryBarStyle DefaultStyle = CategoryBarStyle.Default;
                public const CategoryBarDisplayMode DefaultDisplayMode = CategoryBarDisplayMode.Default;
                public const CategoryBarState DefaultInitialState = CategoryBarState.Collapsed;
                public const bool DefaultIndicateSelections = true;
                public const bool DefaultShowBranding = false;
                public const bool DefaultAllowFilter = true;
                public const bool DefaultAutoCollapsePreviousGroup = false;
                public const CategoryBarClickBehavior DefaultClickBehavior = CategoryBarClickBehavior.Default;

                #endregion Constants

                #region Methods

                /// <summary>
                /// Every member goes through GetProperty with the caller's flag. Whether a getter
                /// is a direct cast or uses GetValid only changes how the configured value is read.
                /// </summary>
                public SiteSettings.UserInterfaceSettings.CategoryBarSettings CreateSettings(bool factorOverrides) {
                    return new SiteSettings.UserInterfaceSettings.CategoryBarSettings {
                        Style = GetProperty(SETTING_STYLE, factorOverrides, () => Style),
                        DisplayMode = GetProperty(SETTING_DISPLAYMODE, factorOverrides, () => DisplayMode),
                        InitialState = GetProperty(SETTING_INITIALSTATE, factorOverrides, () => InitialState),
                        IndicateSelections = GetProperty(SETTING_INDICATESELECTIONS, factorOverrides, () => IndicateSelections),
                        ClickBehavior = GetProperty(SETTING_CLICKBEHAVIOR, factorOverrides, () => ClickBehavior),
                        ShowBranding = GetProperty(SETTING_SHOWBRANDING, factorOverrides, () => ShowBranding),
                        AllowFilter = GetProperty(SETTING_ALLOWFILTER, factorOverrides, () => AllowFilter),
                        AutoCollapsePreviousGroup = GetProperty(SETTING_AUTOCOLLAPSEPREVIOUSGROUP, factorOverrides, () => AutoCollapsePreviousGroup),
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// This is read through GetValid with Default as the fallback.
                /// </summary>
                [ConfigurationProperty(SETTING_STYLE, DefaultValue = DefaultStyle, IsRequired = false)]
                [SettingsEditorInfo("Style", "Determines the presentation style of the categories in the category bar.")]
                public CategoryBarStyle Style { get { return this.GetValid<CategoryBarStyle>(SETTING_STYLE, DefaultStyle); } set { base[SETTING_STYLE] = value; } }

                /// <summary>
                /// This is read through GetValid with Default as the fallback.
                /// </summary>
                [ConfigurationProperty(SETTING_DISPLAYMODE, DefaultValue = DefaultDisplayMode, IsRequired = false)]
                [SettingsEditorInfo("Display Mode", "Determines how the category bar is presented on the screen.")]
                public CategoryBarDisplayMode DisplayMode { get { return this.GetValid<CategoryBarDisplayMode>(SETTING_DISPLAYMODE, DefaultDisplayMode); } set { base[SETTING_DISPLAYMODE] = value; } }

                /// <summary>
                /// This is read through GetValid with Collapsed as the fallback. Per its editor
                /// text, it matters for bars with hierarchical items.
                /// </summary>
                [ConfigurationProperty(SETTING_INITIALSTATE, DefaultValue = DefaultInitialState, IsRequired = false)]
                [SettingsEditorInfo("Initial State", "Determines the initial display state of a category bar with hierarchical items.")]
                public CategoryBarState InitialState { get { return this.GetValid<CategoryBarState>(SETTING_INITIALSTATE, DefaultInitialState); } set { base[SETTING_INITIALSTATE] = value; } }

                /// <summary>
                /// This is a direct cast with a default of true.
                /// </summary>
                [ConfigurationProperty(SETTING_INDICATESELECTIONS, DefaultValue = DefaultIndicateSelections, IsRequired = false)]
                [SettingsEditorInfo("Indicate Selections", "Determines whether categories with selections are visually indicated in the category bar.")]
                public bool IndicateSelections { get { return (bool)base[SETTING_INDICATESELECTIONS]; } set { base[SETTING_INDICATESELECTIONS] = value; } }

                /// <summary>
                /// This is read through GetValid with Default as the fallback.
                /// </summary>
                [ConfigurationProperty(SETTING_CLICKBEHAVIOR, DefaultValue = DefaultClickBehavior, IsRequired = false)]
                [SettingsEditorInfo("Click Behavior", "Determines the behavior that occurs when a user clicks a category in the category bar.")]
                public CategoryBarClickBehavior ClickBehavior { get { return this.GetValid<CategoryBarClickBehavior>(SETTING_CLICKBEHAVIOR, DefaultClickBehavior); } set { base[SETTING_CLICKBEHAVIOR] = value; } }

                /// <summary>
                /// This is a direct cast with a default of false. The toolbar has its own
                /// showBranding attribute, read separately.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWBRANDING, DefaultValue = DefaultShowBranding, IsRequired = false)]
                [SettingsEditorInfo("Show Branding", "Determines whether the logo branding is displayed in the category bar.")]
                public bool ShowBranding { get { return (bool)base[SETTING_SHOWBRANDING]; } set { base[SETTING_SHOWBRANDING] = value; } }

                /// <summary>
                /// This is a direct cast with a default of true, so users can filter categories
                /// unless the attribute says false.
                /// </summary>
                [ConfigurationProperty(SETTING_ALLOWFILTER, DefaultValue = DefaultAllowFilter, IsRequired = false)]
                [SettingsEditorInfo("Allow Filter", "Determines whether categories may be filtered by a user.")]
                public bool AllowFilter { get { return (bool)base[SETTING_ALLOWFILTER]; } set { base[SETTING_ALLOWFILTER] = value; } }

                /// <summary>
                /// This is a direct cast with a default of false, so opening a group leaves the
                /// others open by default.
                /// </summary>
                [ConfigurationProperty(SETTING_AUTOCOLLAPSEPREVIOUSGROUP, DefaultValue = DefaultAutoCollapsePreviousGroup, IsRequired = false)]
                [SettingsEditorInfo("Auto-Collapse Previous Group", "Auto-collapse previous group (and all groups) whenever a different group is clicked.")]
                public bool AutoCollapsePreviousGroup { get { return (bool)base[SETTING_AUTOCOLLAPSEPREVIOUSGROUP]; } set { base[SETTING_AUTOCOLLAPSEPREVIOUSGROUP] = value; } }

                #endregion Properties

            }

            /// <summary>
            /// The dialog-wide display mode and placement, plus one element per dialog. Each dialog
            /// element carries its own copy of those two attributes.
            /// </summary>
            public class DialogsElement : OverridableElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.DialogsSettings> {

                #region Constants

                /// <summary>
                /// The first two attribute names are also used by the nested DialogElementBase. A
                /// nested type can use the private constants of its enclosing class.
                /// </summary>
                private const string SETTING_DISPLAYMODE = "displayMode";
                private const string SETTING_PLACEMENT = "placement";
                private const string SECTION_DIALOG_OPTIONPICKER = "dialogOptionPicker";
                private const string SECTION_DIALOG_LISTPICKER = "dialogListPicker";
                private const string SECTION_DIALOG_MESSAGE = "dialogMessage";
                private const string SECTION_DIALOG_QUICKVIEW = "dialogQuickView";
                private const string SECTION_DIALOG_COMPARISON = "dialogComparison";
                private const string SECTION_DIALOG_UPLOADER = "dialogUploader";
                private const string SECTION_DIALOG_CONFIGHIERARCHY = "dialogConfigHierarchy";

                /// <summary>
                /// Dialog-wide display mode. Each dialog element has its own attribute with this
                /// same default.
                /// </summary>
                public const DialogDisplayMode DefaultDisplayMode = DialogDisplayMode.Default;
                /// <summary>
                /// The literal "Default" tells the client to use the built-in placement for the
                /// dialog. It is not a CSS string.
                /// </summary>
                public const string DefaultPlacement = "Default";

                #endregion Constants

                #region Methods

                /// <summary>
                /// This builds the dialog-wide pair and then one settings object for each of the
                /// seven dialogs, passing every one of them the caller's flag.
                /// </summary>
                public SiteSettings.UserInterfaceSettings.DialogsSettings CreateSettings(bool factorOverrides) {
                    return new SiteSettings.UserInterfaceSettings.DialogsSettings {
                        DisplayMode = GetProperty(SETTING_DISPLAYMODE, factorOverrides, () => DisplayMode),
                        Placement = GetProperty(SETTING_PLACEMENT, factorOverrides, () => Placement),
                        OptionPickerDialog = OptionPickerDialog.CreateSettings(factorOverrides),
                        ListPickerDialog = ListPickerDialog.CreateSettings(factorOverrides),
                        MessageDialog = MessageDialog.CreateSettings(factorOverrides),
                        QuickViewDialog = QuickViewDialog.CreateSettings(factorOverrides),
                        ComparisonDialog = ComparisonDialog.CreateSettings(factorOverrides),
                        UploaderDialog = UploaderDialog.CreateSettings(factorOverrides),
                        ConfigHierarchyDialog = ConfigHierarchyDialog.CreateSettings(factorOverrides),
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// This is read through GetValid with Default as the fallback.
                /// </summary>
                [ConfigurationProperty(SETTING_DISPLAYMODE, DefaultValue = DefaultDisplayMode, IsRequired = false)]
                [SettingsEditorInfo("Display Mode", "Determines how the dialog window is displayed to the user.\r\nIMPORTANT: The value of 'Dialog' is no longer supported and will be removed in an upcoming version.")]
                public DialogDisplayMode DisplayMode { get { return this.GetValid<DialogDisplayMode>(SETTING_DISPLAYMODE, DefaultDisplayMode); } set { base[SETTING_DISPLAYMODE] = value; } }

                /// <summary>
                /// This is read through GetValid with the literal Default as the fallback.
                /// </summary>
                [ConfigurationProperty(SETTING_PLACEMENT, DefaultValue = DefaultPlacement, IsRequired = false)]
                [SettingsEditorInfo("Placement", "Determines the positioning logic for the dialog window.\r\nIn Overlay mode, this string should position the dialog relative to the containing window (i.e. use Left/Top/Right/Bottom and Width/Height values)\r\nIn Dialog mode, this string should position the dialog relative to the screen (i.e. use Left/Top and Width/Height values).\r\nA value of 'Default' will instruct Renlerio CPQ to use the system-provided default settings for the dialog in question.")]
                public string Placement { get { return this.GetValid<string>(SETTING_PLACEMENT, DefaultPlacement); } set { base[SETTING_PLACEMENT] = value; } }

                /// <summary>
                /// No IsRequired is given, so it defaults to false. An absent option picker element
                /// still yields an instance with the dialog defaults.
                /// </summary>
                [ConfigurationProperty(SECTION_DIALOG_OPTIONPICKER)]
                [SettingsEditorInfo("Option Picker", "Settings that pertain to the Option Picker dialog.")]
                public OptionPickerDialogElement OptionPickerDialog { get { return (OptionPickerDialogElement)base[SECTION_DIALOG_OPTIONPICKER]; } set { base[SECTION_DIALOG_OPTIONPICKER] = value; } }

                /// <summary>
                /// The list picker follows the same pattern. Its settings carry only the shared
                /// pair.
                /// </summary>
                [ConfigurationProperty(SECTION_DIALOG_LISTPICKER)]
                [SettingsEditorInfo("List Picker", "Settings that pertain to the List Picker dialog.")]
                public ListPickerDialogElement ListPickerDialog { get { return (ListPickerDialogElement)base[SECTION_DIALOG_LISTPICKER]; } set { base[SECTION_DIALOG_LISTPICKER] = value; } }

                /// <summary>
                /// The message dialog adds id-display and ordering settings to the shared pair.
                /// </summary>
                [ConfigurationProperty(SECTION_DIALOG_MESSAGE)]
                [SettingsEditorInfo("Message", "Settings that pertain to the Configuration Message dialog.")]
                public MessageDialogElement MessageDialog { get { return (MessageDialogElement)base[SECTION_DIALOG_MESSAGE]; } set { base[SECTION_DIALOG_MESSAGE] = value; } }

                /// <summary>
                /// The quick view dialog adds two transform file names.
                /// </summary>
                [ConfigurationProperty(SECTION_DIALOG_QUICKVIEW)]
                [SettingsEditorInfo("Quick View", "Settings that pertain to the Quick View dialog.")]
                public QuickViewDialogElement QuickViewDialog { get { return (QuickViewDialogElement)base[SECTION_DIALOG_QUICKVIEW]; } set { base[SECTION_DIALOG_QUICKVIEW] = value; } }

                /// <summary>
                /// The comparison dialog adds a summary transform, an ordering flag and a custom
                /// page name.
                /// </summary>
                [ConfigurationProperty(SECTION_DIALOG_COMPARISON)]
                [SettingsEditorInfo("Comparison", "Settings that pertain to the Configuration Comparison dialog.")]
                public ComparisonDialogElement ComparisonDialog { get { return (ComparisonDialogElement)base[SECTION_DIALOG_COMPARISON]; } set { base[SECTION_DIALOG_COMPARISON] = value; } }

                /// <summary>
                /// The uploader dialog adds two flags for handling invalid list values.
                /// </summary>
                [ConfigurationProperty(SECTION_DIALOG_UPLOADER)]
                [SettingsEditorInfo("Uploader", "Settings pertain to the Uploader dialog.")]
                public UploaderDialogElement UploaderDialog { get { return (UploaderDialogElement)base[SECTION_DIALOG_UPLOADER]; } set { base[SECTION_DIALOG_UPLOADER] = value; } }

                /// <summary>
                /// The configuration hierarchy dialog carries only the shared pair.
                /// </summary>
                [ConfigurationProperty(SECTION_DIALOG_CONFIGHIERARCHY)]
                [SettingsEditorInfo("Configuration Hierarchy", "Settings that pertain to the Configuration Hierarchy dialog.")]
                public ConfigHierarchyDialogElement ConfigHierarchyDialog { get { return (ConfigHierarchyDialogElement)base[SECTION_DIALOG_CONFIGHIERARCHY]; } set { base[SECTION_DIALOG_CONFIGHIERARCHY] = value; } }

                #endregion Properties

                #region Nested Elements

                /// <summary>
                /// Each dialog reads its own displayMode and placement attributes, using the same
                /// names and defaults as the enclosing DialogsElement. The code shown does not fall
                /// back to the enclosing element's values.
                /// </summary>
                public abstract class DialogElementBase : OverridableElementBase {

                    #region Methods

                    /// <summary>
                    /// Called by every dialog's CreateSettings after its specific members are set.
                    /// </summary>
                    protected void PopulateSettings(SiteSettings.UserInterfaceSettings.DialogSettingsBase settings, bool factorOverrides) {
                        // This uses the outer class's attribute names, so each dialog element has
                        // its own displayMode and placement attributes.
                        settings.DisplayMode = GetProperty(SETTING_DISPLAYMODE, factorOverrides, () => DisplayMode);
                        settings.Placement = GetProperty(SETTING_PLACEMENT, factorOverrides, () => Placement);
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This getter is a direct cast, while the enclosing DialogsElement reads the
                    /// same attribute name through GetValid.
                    /// </summary>
                    [ConfigurationProperty(SETTING_DISPLAYMODE, DefaultValue = DefaultDisplayMode, IsRequired = false)]
                    [SettingsEditorInfo("Display Mode", "Determines how the dialog window is displayed to the user.\r\nIMPORTANT: The value of 'Dialog' is no longer supported and will be removed in an upcoming version.")]
                    public DialogDisplayMode DisplayMode { get { return (DialogDisplayMode)base[SETTING_DISPLAYMODE]; } set { base[SETTING_DISPLAYMODE] = value; } }

                    /// <summary>
                    /// This is a direct-cast string whose default is the literal Default.
                    /// </summary>
                    [ConfigurationProperty(SETTING_PLACEMENT, DefaultValue = DefaultPlacement, IsRequired = false)]
                    [SettingsEditorInfo("Placement", "Determines the positioning logic for the dialog window.\r\nIn Overlay mode, this string should position the dialog relative to the containing window (i.e. use Left/Top/Right/Bottom and Width/Height values)\r\nIn Dialog mode, this string should position the dialog relative to the screen (i.e. use Left/Top and Width/Height values).\r\nA value of 'Default' will instruct Renlerio CPQ to use the system-provided default settings for the dialog in question.")]
                    public string Placement { get { return (string)base[SETTING_PLACEMENT]; } set { base[SETTING_PLACEMENT] = value; } }

                    #endregion Properties

                }

                /// <summary>
                /// This adds no attributes, so its settings hold only what PopulateSettings sets.
                /// </summary>
                public class OptionPickerDialogElement : DialogElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.OptionPickerDialogSettings> {

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.OptionPickerDialogSettings CreateSettings(bool factorOverrides) {
                        var settings = new SiteSettings.UserInterfaceSettings.OptionPickerDialogSettings();
                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                }

                /// <summary>
                /// This adds no attributes. Only the dialog display mode and placement are filled
                /// in.
                /// </summary>
                public class ListPickerDialogElement : DialogElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.ListPickerDialogSettings> {

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.ListPickerDialogSettings CreateSettings(bool factorOverrides) {
                        var settings = new SiteSettings.UserInterfaceSettings.ListPickerDialogSettings();
                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                }

                /// <summary>
                /// This adds id-display flags, an initial error filter and serialized message
                /// ordering to the shared dialog pair.
                /// </summary>
                public class MessageDialogElement : DialogElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.MessageDialogSettings> {
                    #region Constants

                    /// <summary>
                    /// Unlike most names in this file, these constants are public.
                    /// </summary>
                    public const string SETTING_SHOWOPTIONIDS = "showOptionIds";
                    public const string SETTING_SHOWRULEIDS = "showRuleIds";
                    public const string SETTING_INITIALERRORFILTER = "initialErrorFilter";
                    public const string SETTING_MESSAGESETTINGS = "messageSettings";

                    /// <summary>
                    /// By default, option and rule ids are hidden and the dialog first shows only
                    /// errors.
                    /// </summary>
                    public const bool DefaultShowOptionIds = false;
                    public const bool DefaultShowRuleIds = false;
                    public const bool DefaultInitialErrorFilter = true;
                    /// <summary>
                    /// null rather than an empty string, so an absent attribute reaches
                    /// TryDeserialize as null.
                    /// </summary>
                    public const string DefaultMessageSettings = null;

                    #endregion Constants

                    #region Methods

                    /// <summary>
                    /// MessageSettings is stored as a serialized string and is only parsed here.
                    /// Its default is null, so TryDeserialize must cope with a missing value.
                    /// </summary>
                    public SiteSettings.UserInterfaceSettings.MessageDialogSettings CreateSettings(bool factorOverrides) {
                        // The global:: qualified name is needed because, inside this class,
                        // MessageSettings refers to the string property, so the plain name would
                        // not reach the type that has TryDeserialize. The string returned by
                        // GetProperty, which may be null, is what TryDeserialize receives.
                        var settings = new SiteSettings.UserInterfaceSettings.MessageDialogSettings {
                            ShowOptionIds = GetProperty(SETTING_SHOWOPTIONIDS, factorOverrides, () => ShowOptionIds),
                            ShowRuleIds = GetProperty(SETTING_SHOWRULEIDS, factorOverrides, () => ShowRuleIds),
                            InitialErrorFilter = GetProperty(SETTING_INITIALERRORFILTER, factorOverrides, () => InitialErrorFilter),
                            MessageSettings = global::Renlerio.Common.Configuration.Settings.MessageSettings.TryDeserialize(GetProperty(SETTING_MESSAGESETTINGS, factorOverrides, () => MessageSettings))
                        };
                        // This runs after the object initializer, so DisplayMode and Placement are
                        // added to an object that already holds its message values.
                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This is read through GetValid with false as the fallback.
                    /// </summary>
                    [ConfigurationProperty(SETTING_SHOWOPTIONIDS, DefaultValue = DefaultShowOptionIds, IsRequired = false)]
                    [SettingsEditorInfo("Show Option IDs", "Determines whether the IDs of the affected options and categories are displayed in the Configuration Message dialog.")]
                    public bool ShowOptionIds { get { return this.GetValid<bool>(SETTING_SHOWOPTIONIDS, DefaultShowOptionIds); } set { base[SETTING_SHOWOPTIONIDS] = value; } }

                    /// <summary>
                    /// This is read through GetValid with false as the fallback.
                    /// </summary>
                    [ConfigurationProperty(SETTING_SHOWRULEIDS, DefaultValue = DefaultShowRuleIds, IsRequired = false)]
                    [SettingsEditorInfo("Show Rule IDs", "Determines whether the IDs of the rule messages are displayed in the Configuration Message dialog.")]
                    public bool ShowRuleIds { get { return this.GetValid<bool>(SETTING_SHOWRULEIDS, DefaultShowRuleIds); } set { base[SETTING_SHOWRULEIDS] = value; } }

                    /// <summary>
                    /// This is read through GetValid with true as the fallback. Per its editor
                    /// text, it has no effect when a rule opens the message window.
                    /// </summary>
                    [ConfigurationProperty(SETTING_INITIALERRORFILTER, DefaultValue = DefaultInitialErrorFilter, IsRequired = false)]
                    [SettingsEditorInfo("Show Only Error Messages Initially", "Determines whether only error messages are initially shown (if any) when the message dialog window is displayed by the user, despite other messages being present.\r\nThis setting has no effect when the message window is launched by a rule.")]
                    public bool InitialErrorFilter { get { return this.GetValid<bool>(SETTING_INITIALERRORFILTER, DefaultInitialErrorFilter); } set { base[SETTING_INITIALERRORFILTER] = value; } }

                    /// <summary>
                    /// The ordering is stored as one string attribute. The Editor attribute names
                    /// the designer type that edits it.
                    /// </summary>
                    [ConfigurationProperty(SETTING_MESSAGESETTINGS, DefaultValue = DefaultMessageSettings, IsRequired = false)]
                    [SettingsEditorInfo("Message Settings", "Settings that control the order and priority of configuration messages displayed in the Configuration Message dialog.")]
                    [Editor("Renlerio.MPC.WinApps.Common.Support.Editors.ConfigurationMessageOrder.Editor, Renlerio.MPC.WinApps.Common.Support", typeof(UITypeEditor))]
                    public string MessageSettings { get { return this.GetValid<string>(SETTING_MESSAGESETTINGS, DefaultMessageSettings); } set { base[SETTING_MESSAGESETTINGS] = value; } }

                    #endregion Properties
                }

                /// <summary>
                /// This adds the quick view and bill-of-materials transform names to the shared
                /// dialog pair.
                /// </summary>
                public class QuickViewDialogElement : DialogElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.QuickViewDialogSettings> {
                    #region Constants

                    /// <summary>
                    /// These are public attribute names, also used as GetProperty keys.
                    /// </summary>
                    public const string SETTING_QUICKVIEWXSLT = "quickViewXslt";
                    public const string SETTING_BOMXSLT = "bomXslt";

                    /// <summary>
                    /// These are file names in the transforms folder. The BOM transform has a
                    /// non-empty default.
                    /// </summary>
                    public const string DefaultQuickViewXslt = "renlerio_quickview.xsl";
                    public const string DefaultBomXslt = "bom_mscrm60.xsl";

                    #endregion Constants

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.QuickViewDialogSettings CreateSettings(bool factorOverrides) {
                        // Both transform names take the caller's flag. PopulateSettings then adds
                        // the shared pair.
                        var settings = new SiteSettings.UserInterfaceSettings.QuickViewDialogSettings {
                            QuickViewXslt = GetProperty(SETTING_QUICKVIEWXSLT, factorOverrides, () => QuickViewXslt),
                            BomXslt = GetProperty(SETTING_BOMXSLT, factorOverrides, () => BomXslt)
                        };
                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This is a direct-cast string. An absent attribute yields the default
                    /// transform name.
                    /// </summary>
                    [ConfigurationProperty(SETTING_QUICKVIEWXSLT, DefaultValue = DefaultQuickViewXslt, IsRequired = false)]
                    [SettingsEditorInfo("Quick View XSLT", "Determines the name of the XSL file used to transform the XML for the Quick View report.\r\nThe file must be in the /renlerio/site/resources/transforms folder.")]
                    public string QuickViewXslt { get { return (string)base[SETTING_QUICKVIEWXSLT]; } set { base[SETTING_QUICKVIEWXSLT] = value; } }

                    /// <summary>
                    /// This is a direct cast with a non-empty default. Per its editor text, the
                    /// toolbar's ShowBomViewButton only shows the button when a bomXslt is
                    /// specified.
                    /// </summary>
                    [ConfigurationProperty(SETTING_BOMXSLT, DefaultValue = DefaultBomXslt, IsRequired = false)]
                    [SettingsEditorInfo("Bill of Materials XSLT", "Determines the name of the XSL file used to transform the XML for the Bill of Materials report.\r\nThe file must be in the /renlerio/site/resources/transforms folder.")]
                    public string BomXslt { get { return (string)base[SETTING_BOMXSLT]; } set { base[SETTING_BOMXSLT] = value; } }

                    #endregion Properties

                }

                /// <summary>
                /// This adds summary and custom-page settings to the shared dialog pair.
                /// </summary>
                public class ComparisonDialogElement : DialogElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.ComparisonDialogSettings> {

                    #region Constants

                    /// <summary>
                    /// These are public attribute names, used as GetProperty keys with the caller's
                    /// flag.
                    /// </summary>
                    public const string SETTING_SUMMARYXSLT = "summaryXslt";
                    public const string SETTING_SUMMARIZEMBEFOREPRECOMPARE = "summarizeBeforePreCompare";
                    public const string SETTING_CUSTOMCOMPAREPAGE = "customComparePage";

                    /// <summary>
                    /// Empty values mean no summary transform and no custom compare page.
                    /// </summary>
                    public const string DefaultSummaryXslt = "";
                    /// <summary>
                    /// By default, the summary transform runs before any pre-compare
                    /// transformation.
                    /// </summary>
                    public const bool DefaultSummarizeBeforePreCompare = true;
                    public const string DefaultCustomComparePage = "";

                    #endregion Constants

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.ComparisonDialogSettings CreateSettings(bool factorOverrides) {
                        // All three values take the caller's flag before PopulateSettings adds the
                        // shared pair.
                        var settings = new SiteSettings.UserInterfaceSettings.ComparisonDialogSettings {
                            SummaryXslt = GetProperty(SETTING_SUMMARYXSLT, factorOverrides, () => SummaryXslt),
                            SummarizeBeforePreCompare = GetProperty(SETTING_SUMMARIZEMBEFOREPRECOMPARE, factorOverrides, () => SummarizeBeforePreCompare),
                            CustomComparePage = GetProperty(SETTING_CUSTOMCOMPAREPAGE, factorOverrides, () => CustomComparePage),
                        };

                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This is a direct-cast string with an empty default, read without GetValid.
                    /// </summary>
                    [ConfigurationProperty(SETTING_SUMMARYXSLT, DefaultValue = DefaultSummaryXslt, IsRequired = false)]
                    [SettingsEditorInfo("Summary XSLT", "Determines the name of the XSL file used to render the Summary section of the Comparison screen.\r\nThe file must be in the /renlerio/site/resources/transforms folder.")]
                    public string SummaryXslt { get { return (string)base[SETTING_SUMMARYXSLT]; } set { base[SETTING_SUMMARYXSLT] = value; } }

                    /// <summary>
                    /// This is read through GetValid with true as the fallback.
                    /// </summary>
                    [ConfigurationProperty(SETTING_SUMMARIZEMBEFOREPRECOMPARE, DefaultValue = DefaultSummarizeBeforePreCompare, IsRequired = false)]
                    [SettingsEditorInfo("Summarize Before Pre-compare", "Determines whether the summary transform occurs prior to any pre-compare transformation.")]
                    public bool SummarizeBeforePreCompare { get { return this.GetValid<bool>(SETTING_SUMMARIZEMBEFOREPRECOMPARE, DefaultSummarizeBeforePreCompare); } set { base[SETTING_SUMMARIZEMBEFOREPRECOMPARE] = value; } }

                    /// <summary>
                    /// This is read through GetValid with an empty fallback.
                    /// </summary>
                    [ConfigurationProperty(SETTING_CUSTOMCOMPAREPAGE, DefaultValue = DefaultCustomComparePage, IsRequired = false)]
                    [SettingsEditorInfo("Custom Compare Page", "Determines the ASPX page to be used in place of the default ASPX page for the Comparison screen.\r\nThe file must be in the /renlerio/site/resources/pages folder.")]
                    public string CustomComparePage { get { return this.GetValid<string>(SETTING_CUSTOMCOMPAREPAGE, DefaultCustomComparePage); } set { base[SETTING_CUSTOMCOMPAREPAGE] = value; } }

                    #endregion Properties

                }

                /// <summary>
                /// This adds two independent flags for invalid list values to the shared dialog
                /// pair.
                /// </summary>
                public class UploaderDialogElement : DialogElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.UploaderDialogSettings> {

                    #region Constants

                    /// <summary>
                    /// These two flags are read independently. CreateSettings does not reconcile
                    /// them if both are true.
                    /// </summary>
                    public const string SETTING_PREVENTUPLOADWITHINVALIDLISTVALUES = "preventUploadWithInvalidListValues";
                    public const string SETTING_IGNOREINVALIDLISTVALUES = "ignoreInvalidListValues";

                    /// <summary>
                    /// Both flags default to false.
                    /// </summary>
                    public const bool DefaultPreventUploadWithInvalidListValues = false;
                    public const bool DefaultIgnoreInvalidListValues = false;

                    #endregion Constants

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.UploaderDialogSettings CreateSettings(bool factorOverrides) {
                        // Both flags take the caller's flag and are stored as read.
                        // PopulateSettings then adds the shared pair.
                        var settings = new SiteSettings.UserInterfaceSettings.UploaderDialogSettings {
                            PreventUploadWithInvalidListValues = GetProperty(SETTING_PREVENTUPLOADWITHINVALIDLISTVALUES, factorOverrides, () => PreventUploadWithInvalidListValues),
                            IgnoreInvalidListValues = GetProperty(SETTING_IGNOREINVALIDLISTVALUES, factorOverrides, () => IgnoreInvalidListValues),
                        };

                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This is read through GetValid with false as the fallback.
                    /// </summary>
                    [ConfigurationProperty(SETTING_PREVENTUPLOADWITHINVALIDLISTVALUES, DefaultValue = DefaultPreventUploadWithInvalidListValues, IsRequired = false)]
                    [SettingsEditorInfo("Prevent Upload with Invalid List Values", "Determines whether the uploader will prevent the upload of a spreadsheet that contains invalid list values.")]
                    public bool PreventUploadWithInvalidListValues { get { return this.GetValid<bool>(SETTING_PREVENTUPLOADWITHINVALIDLISTVALUES, DefaultPreventUploadWithInvalidListValues); } set { base[SETTING_PREVENTUPLOADWITHINVALIDLISTVALUES] = value; } }

                    /// <summary>
                    /// This is read through GetValid with false as the fallback.
                    /// </summary>
                    [ConfigurationProperty(SETTING_IGNOREINVALIDLISTVALUES, DefaultValue = DefaultIgnoreInvalidListValues, IsRequired = false)]
                    [SettingsEditorInfo("Ignore Invalid List Values", "Determines whether the uploader will ignore (skip) invalid list values on upload of the spreadsheet.")]
                    public bool IgnoreInvalidListValues { get { return this.GetValid<bool>(SETTING_IGNOREINVALIDLISTVALUES, DefaultIgnoreInvalidListValues); } set { base[SETTING_IGNOREINVALIDLISTVALUES] = value; } }

                    #endregion Properties

                }

                /// <summary>
                /// This adds no attributes, so its settings carry only the shared dialog pair.
                /// </summary>
                public class ConfigHierarchyDialogElement : DialogElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.ConfigHierarchyDialogSettings> {

                    #region Methods

                    public SiteSettings.UserInterfaceSettings.ConfigHierarchyDialogSettings CreateSettings(bool factorOverrides) {
                        var settings = new SiteSettings.UserInterfaceSettings.ConfigHierarchyDialogSettings();
                        PopulateSettings(settings, factorOverrides);

                        return settings;
                    }

                    #endregion Methods

                }

                #endregion Nested Elements

            }

            /// <summary>
            /// A plain ConfigurationElement, so no member here can take an override. The
            /// factorOverrides flag is only passed on to children, which also ignore it.
            /// </summary>
            public class PopoutCategoriesElement : ConfigurationElement, IConfigSettings<SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings> {

                #region Constants

                /// <summary>
                /// The first two are attributes on the pop-out element. The last two name its child
                /// elements.
                /// </summary>
                private const string SETTING_TITLE = "title";
                private const string SETTING_SHOWSTATUSBAR = "showStatusBar";
                private const string SECTION_MODAL = "modal";
                private const string SECTION_NONMODAL = "nonmodal";

                /// <summary>
                /// An empty title means the default title appears, per the editor text.
                /// </summary>
                public const string DefaultTitle = "";
                public const bool DefaultShowStatusBar = true;

                #endregion Constants

                #region Methods

                /// <summary>
                /// Title and ShowStatusBar are copied directly. The children are then built in the
                /// order Modal, NonModal, each from the base indexer.
                /// </summary>
                public SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings CreateSettings(bool factorOverrides) {
                    return new SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings {
                        Title = Title,
                        ShowStatusBar = ShowStatusBar,
                        Modal = Modal.CreateSettings(factorOverrides),
                        NonModal = this.NonModal.CreateSettings(factorOverrides),
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// This is a direct-cast string with an empty default.
                /// </summary>
                [ConfigurationProperty(SETTING_TITLE, DefaultValue = DefaultTitle, IsRequired = false)]
                [SettingsEditorInfo("Title", "Determines the title to display in the titlebar of the popout window; if not specified, the default title will appear.")]
                public string Title { get { return (string)base[SETTING_TITLE]; } set { base[SETTING_TITLE] = value; } }

                /// <summary>
                /// This is a direct cast with a default of true.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWSTATUSBAR, DefaultValue = DefaultShowStatusBar, IsRequired = false)]
                [SettingsEditorInfo("Show Status Bar", "Show status bar in popout categories.")]
                public bool ShowStatusBar { get { return (bool)base[SETTING_SHOWSTATUSBAR]; } set { base[SETTING_SHOWSTATUSBAR] = value; } }

                /// <summary>
                /// IsHidden keeps this element out of the settings editor, but CreateSettings still
                /// builds Modal settings from it.
                /// </summary>
                [ConfigurationProperty(SECTION_MODAL, IsRequired = false)]
                [SettingsEditorInfo("Modal", "Settings that pertain to a pop-out dialog window when presented modally (i.e. in an Overlay).", IsHidden = true)]
                public ModalElement Modal { get { return (ModalElement)base[SECTION_MODAL]; } set { base[SECTION_MODAL] = value; } }

                /// <summary>
                /// This is visible in the editor. Its sizes are limited by the validators on Width
                /// and Height.
                /// </summary>
                [ConfigurationProperty(SECTION_NONMODAL, IsRequired = false)]
                [SettingsEditorInfo("Non-Modal", "Settings that pertain to a pop-out dialog window when presented non-modally (i.e. in a separate window).")]
                public NonModalElement NonModal { get { return (NonModalElement)base[SECTION_NONMODAL]; } set { base[SECTION_NONMODAL] = value; } }

                #endregion Properties

                #region Nested Elements

                /// <summary>
                /// Non-modal pop-out window sizes, as a percentage of the screen.
                /// </summary>
                public class NonModalElement : ConfigurationElement, IConfigElement, IConfigSettings<SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings.NonModalSettings> {

                    #region Constants

                    /// <summary>
                    /// These attribute names are private to the non-modal element and have no
                    /// override path.
                    /// </summary>
                    private const string SETTING_TITLE = "title";
                    private const string SETTING_MODE = "mode";
                    private const string SETTING_WIDTH = "width";
                    private const string SETTING_HEIGHT = "height";

                    public const string DefaultTitle = "";
                    /// <summary>
                    /// Centered is the default mode.
                    /// </summary>
                    public const NonModalPopOutMode DefaultMode = NonModalPopOutMode.Centered;
                    /// <summary>
                    /// Both dimensions default to 75 percent, which lies inside the validator
                    /// range.
                    /// </summary>
                    public const int DefaultWidth = 75;
                    public const int DefaultHeight = 75;
                    /// <summary>
                    /// Width and height must each be between 25 and 100 percent. For example, 75 ×
                    /// 75 fills three quarters of each dimension.
                    /// </summary>
                    public const int MinWidthHeight = 25;
                    public const int MaxWidthHeight = 100;
                    #endregion Constants

                    #region Methods

                    /// <summary>
                    /// The default argument is ignored. The configuration system's DefaultValue
                    /// applies instead.
                    /// </summary>
                    T IConfigElement.GetPropertyValue<T>(string propertyName, T defaultValue) {
                        // The default argument is ignored here too. A type mismatch between T and
                        // the stored value throws InvalidCastException.
                        return (T)base[propertyName];
                    }

                    void IConfigElement.SetPropertyValue<T>(string propertyName, T value) {
                        // This writes through the base indexer. System.Configuration throws if the
                        // element is read-only.
                        base[propertyName] = value;
                    }

                    /// <summary>
                    /// Copied directly from the configuration. No override lookup is possible on
                    /// this element.
                    /// </summary>
                    public SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings.NonModalSettings CreateSettings(bool factorOverrides) {
                        // The four values are copied directly, so Width and Height are the values
                        // the validators accepted.
                        return new SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings.NonModalSettings {
                            Title = Title,
                            Mode = Mode,
                            Width = Width,
                            Height = Height,
                        };
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This is a direct-cast string with an empty default.
                    /// </summary>
                    [ConfigurationProperty(SETTING_TITLE, DefaultValue = DefaultTitle, IsRequired = false)]
                    [SettingsEditorInfo("Title", "Determines the title to display on the pop-out window.")]
                    public string Title { get { return (string)base[SETTING_TITLE]; } set { base[SETTING_TITLE] = value; } }

                    /// <summary>
                    /// This is a direct cast. Per its editor text, Auto lets the browser position
                    /// the window and ignores width and height.
                    /// </summary>
                    [ConfigurationProperty(SETTING_MODE, DefaultValue = DefaultMode, IsRequired = false)]
                    [SettingsEditorInfo("Mode", "Determines the mode with which the pop-out window will be presented. Auto will allow the browser to size position the window, ignoring the height and width.")]
                    public NonModalPopOutMode Mode { get { return (NonModalPopOutMode)base[SETTING_MODE]; } set { base[SETTING_MODE] = value; } }

                    /// <summary>
                    /// The bounds are inclusive: 25 and 100 pass, while 24 or 101 fails when the
                    /// configuration is read.
                    /// </summary>
                    [ConfigurationProperty(SETTING_WIDTH, DefaultValue = DefaultWidth, IsRequired = false)]
                    [IntegerValidator(MinValue = MinWidthHeight, MaxValue = MaxWidthHeight)]
                    [SettingsEditorInfo("Width", "Determines the width (in percentage of overall screen resolution) that the popup window will occupy.\r\nPop-out windows will be centered on the screen specific screen coordinates for the non-modal dialog window.\r\nA value of -1 indicates that the system will determine the value.")]
                    public int Width { get { return (int)base[SETTING_WIDTH]; } set { base[SETTING_WIDTH] = value; } }

                    /// <summary>
                    /// This uses the same inclusive 25 to 100 check as Width, applied separately.
                    /// </summary>
                    [ConfigurationProperty(SETTING_HEIGHT, DefaultValue = DefaultHeight, IsRequired = false)]
                    [IntegerValidator(MinValue = MinWidthHeight, MaxValue = MaxWidthHeight)]
                    [SettingsEditorInfo("Height", "Determines the height (in percentage of overall screen resolution) that the popup window will occupy.\r\nPop-out windows will be centered on the screen specific screen coordinates for the non-modal dialog window.\r\nA value of -1 indicates that the system will determine the value.")]
                    public int Height { get { return (int)base[SETTING_HEIGHT]; } set { base[SETTING_HEIGHT] = value; } }

                    #endregion Properties

                }

                /// <summary>
                /// Modal pop-out placement is a CSS positioning string relative to the containing
                /// window. The literal "Default" selects the built-in placement.
                /// </summary>
                public class ModalElement : ConfigurationElement, IConfigSettings<SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings.ModalSettings> {

                    #region Constants

                    /// <summary>
                    /// These attribute names are private to the modal element and are copied
                    /// without any override lookup.
                    /// </summary>
                    private const string SETTING_TITLE = "title";
                    private const string SETTING_PLACEMENT = "placement";

                    public const string DefaultTitle = "";
                    /// <summary>
                    /// The literal Default selects the built-in placement. Any other string is
                    /// passed on as a positioning string.
                    /// </summary>
                    public const string DefaultPlacement = "Default";

                    #endregion Constants

                    #region Methods

                    /// <summary>
                    /// Both values are copied directly. The flag parameter is not used.
                    /// </summary>
                    public SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings.ModalSettings CreateSettings(bool factorOverrides) {
                        return new SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings.ModalSettings {
                            Title = Title,
                            Placement = Placement,
                        };
                    }

                    #endregion Methods

                    #region Properties

                    /// <summary>
                    /// This is a direct-cast string with an empty default.
                    /// </summary>
                    [ConfigurationProperty(SETTING_TITLE, DefaultValue = DefaultTitle, IsRequired = false)]
                    [SettingsEditorInfo("Title", "Determines the title to display on the pop-out window.")]
                    public string Title { get { return (string)base[SETTING_TITLE]; } set { base[SETTING_TITLE] = value; } }

                    /// <summary>
                    /// This is a direct-cast string whose default is the literal Default.
                    /// </summary>
                    [ConfigurationProperty(SETTING_PLACEMENT, DefaultValue = DefaultPlacement, IsRequired = false)]
                    [SettingsEditorInfo("Placement", "Determines the CSS positioning string that is used to position the dialog relative to the containing window (i.e. common attributes include left, top, right, bottom, width, and height).\r\nWhen presenting a Modal dialog, it is displayed as an 'Overlay' in the main configurator window.")]
                    public string Placement { get { return (string)base[SETTING_PLACEMENT]; } set { base[SETTING_PLACEMENT] = value; } }

                    #endregion Properties

                }

                #endregion Nested Elements

            }

            /// <summary>
            /// Toolbar settings. Every member can take an override.
            /// </summary>
            public class ToolBarElement : OverridableElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.ToolBarSettings> {

                #region Constants

                /// <summary>
                /// These are toolbar attribute names, each also used as a GetProperty key with the
                /// caller's flag.
                /// </summary>
                private const string SETTING_SHOWBRANDING = "showBranding";
                private const string SETTING_SHOWSERIESMODELINFO = "showSeriesModelInfo";
                private const string SETTING_SHOWBOMVIEWBUTTON = "showBomViewButton";
                private const string SETTING_SHOWPRINTBUTTON = "showPrintButton";
                private const string SETTING_SHOWFEEDBACKBUTTON = "showFeedbackButton";
                private const string SETTING_SHOWFIXERRORSBUTTON = "showFixErrorsButton";
                private const string SETTING_SHOWSAVEBUTTONONCHILDCONFIG = "showSaveButtonOnChildConfig";
                private const string SETTING_SHOWSAVEBUTTONWITHOUTINTEGRATION = "showSaveButtonWithoutIntegration";
                private const string SETTING_SHOWSAVEANDDUPLICATEBUTTON = "showSaveAndDuplicateButton";
                private const string SETTING_POSTBACKSTATUSDELAY = "postbackStatusDelay";
                private const string SETTING_SAVEBUTTONBEHAVIOR = "saveButtonBehavior";

                /// <summary>
                /// By default, branding, series and model info, and the fix-errors button are
                /// shown, while the other buttons are hidden.
                /// </summary>
                public const bool DefaultShowBranding = true;
                public const bool DefaultShowSeriesModelInfo = true;
                public const bool DefaultShowBomViewButton = false;
                public const bool DefaultShowPrintButton = false;
                public const bool DefaultShowSaveOnChildConfig = false;
                public const bool DefaultShowSaveButtonWithoutIntegration = false;
                public const bool DefaultShowSaveAndDuplicateButton = false;
                /// <summary>
                /// 0 turns the postback status notification off. Positive values are a delay in
                /// milliseconds before it shows.
                /// </summary>
                public const int DefaultPostbackStatusDelay = 0;   //Zero disables
                /// <summary>
                /// Default is the save behavior used when the attribute is absent.
                /// </summary>
                public const SaveButtonBehavior DefaultSaveButtonBehavior = SaveButtonBehavior.Default;
                public const bool DefaultShowFeedbackButton = false;
                public const bool DefaultShowFixErrorsButton = true;

                #endregion Constants

                #region Methods

                /// <summary>
                /// All eleven toolbar members take the caller's flag. None is forced to false.
                /// </summary>
                public SiteSettings.UserInterfaceSettings.ToolBarSettings CreateSettings(bool factorOverrides) {
                    return new SiteSettings.UserInterfaceSettings.ToolBarSettings {
                        ShowBranding = GetProperty(SETTING_SHOWBRANDING, factorOverrides, () => ShowBranding),
                        ShowSeriesModelInfo = GetProperty(SETTING_SHOWSERIESMODELINFO, factorOverrides, () => ShowSeriesModelInfo),
                        ShowBomViewButton = GetProperty(SETTING_SHOWBOMVIEWBUTTON, factorOverrides, () => ShowBomViewButton),
                        ShowPrintButton = GetProperty(SETTING_SHOWPRINTBUTTON, factorOverrides, () => ShowPrintButton),
                        ShowSaveButtonOnChildConfig = GetProperty(SETTING_SHOWSAVEBUTTONONCHILDCONFIG, factorOverrides, () => ShowSaveButtonOnChildConfig),
                        ShowSaveButtonWithoutIntegration = GetProperty(SETTING_SHOWSAVEBUTTONWITHOUTINTEGRATION, factorOverrides, () => ShowSaveButtonWithoutIntegration),
                        ShowSaveAndDuplicateButton = GetProperty(SETTING_SHOWSAVEANDDUPLICATEBUTTON, factorOverrides, () => ShowSaveAndDuplicateButton),
                        PostbackStatusDelay = GetProperty(SETTING_POSTBACKSTATUSDELAY, factorOverrides, () => PostbackStatusDelay),
                        SaveButtonBehavior = GetProperty(SETTING_SAVEBUTTONBEHAVIOR, factorOverrides, () => SaveButtonBehavior),
                        ShowFeedbackButton = GetProperty(SETTING_SHOWFEEDBACKBUTTON, factorOverrides, () => ShowFeedbackButton),
                        ShowFixErrorsButton = GetProperty(SETTING_SHOWFIXERRORSBUTTON, factorOverrides, () => ShowFixErrorsButton),
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// This is a direct cast with a default of true. The category bar has its own
                /// showBranding attribute.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWBRANDING, DefaultValue = DefaultShowBranding, IsRequired = false)]
                [SettingsEditorInfo("Show Branding", "Determines whether the logo branding is displayed in the toolbar / header.")]
                public bool ShowBranding { get { return (bool)base[SETTING_SHOWBRANDING]; } set { base[SETTING_SHOWBRANDING] = value; } }

                /// <summary>
                /// This is a direct cast with a default of true.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWSERIESMODELINFO, DefaultValue = DefaultShowSeriesModelInfo, IsRequired = false)]
                [SettingsEditorInfo("Show Series Model Info", "Determines whether the selected series and model information is displayed in the toolbar / header.")]
                public bool ShowSeriesModelInfo { get { return (bool)base[SETTING_SHOWSERIESMODELINFO]; } set { base[SETTING_SHOWSERIESMODELINFO] = value; } }

                /// <summary>
                /// Setting this flag alone does not show the button. A BOM XSLT must also be
                /// specified.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWBOMVIEWBUTTON, DefaultValue = DefaultShowBomViewButton, IsRequired = false)]
                [SettingsEditorInfo("Show BOM View Button", "Determines whether the BOM View button is displayed on the toolbar (the button will only appear if a bomXslt is specified).")]
                public bool ShowBomViewButton { get { return this.GetValid<bool>(SETTING_SHOWBOMVIEWBUTTON, DefaultShowBomViewButton); } set { base[SETTING_SHOWBOMVIEWBUTTON] = value; } }

                /// <summary>
                /// This is a direct cast with a default of false.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWPRINTBUTTON, DefaultValue = DefaultShowPrintButton, IsRequired = false)]
                [SettingsEditorInfo("Show Print Button", "Determines whether the Print button is displayed on the toolbar.")]
                public bool ShowPrintButton { get { return (bool)base[SETTING_SHOWPRINTBUTTON]; } set { base[SETTING_SHOWPRINTBUTTON] = value; } }

                /// <summary>
                /// This is a direct cast with a default of false.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWFEEDBACKBUTTON, DefaultValue = DefaultShowFeedbackButton, IsRequired = false)]
                [SettingsEditorInfo("Show Feedback Button", "Determines whether the Feedback button is displayed on the toolbar.")]
                public bool ShowFeedbackButton { get { return (bool)base[SETTING_SHOWFEEDBACKBUTTON]; } set { base[SETTING_SHOWFEEDBACKBUTTON] = value; } }

                /// <summary>
                /// This is a direct cast with a default of true.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWFIXERRORSBUTTON, DefaultValue = DefaultShowFixErrorsButton, IsRequired = false)]
                [SettingsEditorInfo("Show Fix Errors Button", "Determines whether the Fix Errors button is displayed on the toolbar.")]
                public bool ShowFixErrorsButton { get { return (bool)base[SETTING_SHOWFIXERRORSBUTTON]; } set { base[SETTING_SHOWFIXERRORSBUTTON] = value; } }

                /// <summary>
                /// This is a direct cast with a default of false, so child configuration windows
                /// have no Save button unless the attribute is set.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWSAVEBUTTONONCHILDCONFIG, DefaultValue = DefaultShowSaveOnChildConfig, IsRequired = false)]
                [SettingsEditorInfo("Show Save Button on Child Configuration", "Determines whether the Save button is displayed on the toolbar within a child configuration window.")]
                public bool ShowSaveButtonOnChildConfig { get { return (bool)base[SETTING_SHOWSAVEBUTTONONCHILDCONFIG]; } set { base[SETTING_SHOWSAVEBUTTONONCHILDCONFIG] = value; } }

                /// <summary>
                /// This is a direct cast with a default of false.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWSAVEBUTTONWITHOUTINTEGRATION, DefaultValue = DefaultShowSaveButtonWithoutIntegration, IsRequired = false)]
                [SettingsEditorInfo("Show Save Button without Integration", "Determines whether the save buttons are displayed on the toolbar when no integration is configured.")]
                public bool ShowSaveButtonWithoutIntegration { get { return (bool)base[SETTING_SHOWSAVEBUTTONWITHOUTINTEGRATION]; } set { base[SETTING_SHOWSAVEBUTTONWITHOUTINTEGRATION] = value; } }

                /// <summary>
                /// This is a direct cast with a default of false.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWSAVEANDDUPLICATEBUTTON, DefaultValue = DefaultShowSaveAndDuplicateButton, IsRequired = false)]
                [SettingsEditorInfo("Show Save and Duplicate Button", "Determines whether the Save and Duplicate button is displayed on the toolbar.")]
                public bool ShowSaveAndDuplicateButton { get { return (bool)base[SETTING_SHOWSAVEANDDUPLICATEBUTTON]; } set { base[SETTING_SHOWSAVEANDDUPLICATEBUTTON] = value; } }

                /// <summary>
                /// This is read through GetValid with no validator. For example, 500 waits half a
                /// second before the status shows.
                /// </summary>
                [ConfigurationProperty(SETTING_POSTBACKSTATUSDELAY, DefaultValue = DefaultPostbackStatusDelay, IsRequired = false)]
                [SettingsEditorInfo("Postback Status Delay", "The delay (in ms) before showing the postback status.  A value of 0 disables the notification in the toolbar.")]
                public int PostbackStatusDelay { get { return this.GetValid<int>(SETTING_POSTBACKSTATUSDELAY, DefaultPostbackStatusDelay); } set { base[SETTING_POSTBACKSTATUSDELAY] = value; } }

                /// <summary>
                /// This is read through GetValid with Default as the fallback.
                /// </summary>
                [ConfigurationProperty(SETTING_SAVEBUTTONBEHAVIOR, DefaultValue = DefaultSaveButtonBehavior, IsRequired = false)]
                [SettingsEditorInfo("Save Button Behavior", "Determines the behavior associated with the Save button on the toolbar.")]
                public SaveButtonBehavior SaveButtonBehavior { get { return this.GetValid<SaveButtonBehavior>(SETTING_SAVEBUTTONBEHAVIOR, DefaultSaveButtonBehavior); } set { base[SETTING_SAVEBUTTONBEHAVIOR] = value; } }

                #endregion Properties

            }

            /// <summary>
            /// Status bar settings: the version flag and whether the user's current time zone is shown.
            /// </summary>
            public class StatusBarElement : OverridableElementBase, IConfigSettings<SiteSettings.UserInterfaceSettings.StatusBarSettings> {

                #region Constants

                /// <summary>
                /// These are status bar attribute names, also used as GetProperty keys with the
                /// caller's flag.
                /// </summary>
                private const string SETTING_SHOWVERSION = "showVersion";
                private const string SETTING_SHOWCURRENTTIMEZONE = "showCurrentTimeZone";

                /// <summary>
                /// By default the version is shown and the time zone is hidden.
                /// </summary>
                public const bool DefaultShowVersion = true;
                public const bool DefaultShowCurrentTimeZone = false;

                #endregion Constants

                #region Methods

                public SiteSettings.UserInterfaceSettings.StatusBarSettings CreateSettings(bool factorOverrides) {
                    return new SiteSettings.UserInterfaceSettings.StatusBarSettings {
                        ShowVersion = GetProperty(SETTING_SHOWVERSION, factorOverrides, () => ShowVersion),
                        ShowCurrentTimeZone = GetProperty(SETTING_SHOWCURRENTTIMEZONE, factorOverrides, () => ShowCurrentTimeZone),
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// This is a direct cast with a default of true.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWVERSION, DefaultValue = DefaultShowVersion, IsRequired = false)]
                [SettingsEditorInfo("Show Version", "Determines whether the product build version is displayed in the status bar.")]
                public bool ShowVersion { get { return (bool)base[SETTING_SHOWVERSION]; } set { base[SETTING_SHOWVERSION] = value; } }

                /// <summary>
                /// This is a direct cast with a default of false.
                /// </summary>
                [ConfigurationProperty(SETTING_SHOWCURRENTTIMEZONE, DefaultValue = DefaultShowCurrentTimeZone, IsRequired = false)]
                [SettingsEditorInfo("Show Current Time Zone", "Determines whether the user's current time zone is displayed in the status bar.")]
                public bool ShowCurrentTimeZone { get { return (bool)base[SETTING_SHOWCURRENTTIMEZONE]; } set { base[SETTING_SHOWCURRENTTIMEZONE] = value; } }

                #endregion Properties

            }

            #endregion Nested Elements

        }

        /// <summary>
        /// Imaging settings come only from the base configuration. This is a plain
        /// ConfigurationElement, and CreateSettings ignores factorOverrides.
        /// </summary>
        public sealed class ImagingElement : ConfigurationElement, IConfigSettings<SiteSettings.ImagingSettings> {

            #region Constants

            /// <summary>
            /// These attribute names are private to the imaging element and are never used as
            /// override keys.
            /// </summary>
            private const string SETTING_RENDERINGSOURCE = "renderingSource";
            private const string SETTING_RENDERINGSERVICEURL = "renderingServiceUrl";
            private const string SETTING_RENDERINGDEVICE = "renderingDevice";

            /// <summary>
            /// Images render locally by default, on the Default device.
            /// </summary>
            public const ImageRenderingSource DefaultRenderingSource = ImageRenderingSource.Local;
            public const ImageRenderingDevice DefaultRenderingDevice = ImageRenderingDevice.Default;

            #endregion Constants

            #region Methods

            /// <summary>
            /// The three values are copied straight from the configuration. The flag parameter is
            /// not used.
            /// </summary>
            public SiteSettings.ImagingSettings CreateSettings(bool factorOverrides) {
                return new SiteSettings.ImagingSettings {
                    RenderingSource = RenderingSource,
                    RenderingServiceUrl = RenderingServiceUrl,
                    RenderingDevice = RenderingDevice,
                };
            }

            #endregion Methods

            #region Properties

            /// <summary>
            /// This is a direct cast with Local as the default.
            /// </summary>
            [ConfigurationProperty(SETTING_RENDERINGSOURCE, DefaultValue = DefaultRenderingSource, IsRequired = false)]
            [SettingsEditorInfo("Rendering Source", "Determines the source for rendering images.")]
            public ImageRenderingSource RenderingSource { get { return (ImageRenderingSource)base[SETTING_RENDERINGSOURCE]; } set { base[SETTING_RENDERINGSOURCE] = value; } }

            /// <summary>
            /// The default is null, so an absent attribute leaves RenderingServiceUrl null rather
            /// than empty.
            /// </summary>
            [ConfigurationProperty(SETTING_RENDERINGSERVICEURL, DefaultValue = null, IsRequired = false)]
            [SettingsEditorInfo("Rendering ServiceUrl", "Determines the URL for the service responsible for rendering images.")]
            public string RenderingServiceUrl { get { return (string)base[SETTING_RENDERINGSERVICEURL]; } set { base[SETTING_RENDERINGSERVICEURL] = value; } }

            /// <summary>
            /// This is a direct cast with Default as the default.
            /// </summary>
            [ConfigurationProperty(SETTING_RENDERINGDEVICE, DefaultValue = DefaultRenderingDevice, IsRequired = false)]
            [SettingsEditorInfo("Rendering Device", "Determines the rendering device for rendering images.")]
            public ImageRenderingDevice RenderingDevice { get { return (ImageRenderingDevice)base[SETTING_RENDERINGDEVICE]; } set { base[SETTING_RENDERINGDEVICE] = value; } }

            #endregion Properties

        }

        /// <summary>
        /// Hosted-service settings. The factorOverrides flag is passed on, but neither this element
        /// nor its child applies it.
        /// </summary>
        public sealed class ServicesElement : ConfigurationElement, IConfigSettings<SiteSettings.ServicesSettings> {

            #region Constants

            /// <summary>
            /// These name the two child service elements.
            /// </summary>
            private const string SECTION_WEBCONFIGURATOR = "webConfigurator";
            private const string SECTION_PUBLISHER = "publisher";

            #endregion Constants

            #region Methods

            /// <summary>
            /// Both children are built from the base indexer. Each ignores the flag it receives.
            /// </summary>
            public SiteSettings.ServicesSettings CreateSettings(bool factorOverrides) {
                return new SiteSettings.ServicesSettings {
                    WebConfigurator = WebConfigurator.CreateSettings(factorOverrides),
                    Publisher = Publisher.CreateSettings(factorOverrides),
                };
            }

            #endregion Methods

            #region Properties

            /// <summary>
            /// This is cast from the base indexer. An absent element yields an instance that
            /// carries the defaults.
            /// </summary>
            [ConfigurationProperty(SECTION_WEBCONFIGURATOR, IsRequired = false)]
            [SettingsEditorInfo("Web Configurator", "Settings that pertain to the Web Configurator Service.")]
            public WebConfiguratorElement WebConfigurator { get { return (WebConfiguratorElement)base[SECTION_WEBCONFIGURATOR]; } set { base[SECTION_WEBCONFIGURATOR] = value; } }

            /// <summary>
            /// This is cast from the base indexer. An absent element yields an instance that
            /// carries the defaults.
            /// </summary>
            [ConfigurationProperty(SECTION_PUBLISHER, IsRequired = false)]
            [SettingsEditorInfo("Publisher", "Settings that pertain to the Publisher Service.")]
            public PublisherElement Publisher { get { return (PublisherElement)base[SECTION_PUBLISHER]; } set { base[SECTION_PUBLISHER] = value; } }

            #endregion Properties

            #region Nested Elements

            /// <summary>
            /// Web Configurator service access settings. These are always copied as configured,
            /// with no override path.
            /// </summary>
            public sealed class WebConfiguratorElement : ConfigurationElement, IConfigSettings<SiteSettings.ServicesSettings.WebConfiguratorSettings> {

                #region Constants

                /// <summary>
                /// These are attribute names on the web configurator element, copied directly by
                /// CreateSettings.
                /// </summary>
                private const string SETTING_ENABLED = "enabled";
                private const string SETTING_ACCEPTSUNAUTH = "acceptsUnauthenticatedConnections";
                private const string SETTING_QUERYDBAUTHMODE = "queryDbAuthMode";

                /// <summary>
                /// The service is off by default, unauthenticated connections are refused, and
                /// query access is off, so external access requires explicit configuration.
                /// </summary>
                public const bool DefaultEnabled = false;
                public const bool DefaultAcceptsUnauthenticatedConnections = false;
                public const QueryDbAuthMode DefaultQueryDbAuthMode = QueryDbAuthMode.Off;

                #endregion Constants

                #region Methods

                /// <summary>
                /// The three values are copied as read, with no override lookup.
                /// </summary>
                public SiteSettings.ServicesSettings.WebConfiguratorSettings CreateSettings(bool factorOverrides) {
                    return new SiteSettings.ServicesSettings.WebConfiguratorSettings {
                        Enabled = Enabled,
                        AcceptsUnauthenticatedConnections = AcceptsUnauthenticatedConnections,
                        QueryDbAuthMode = QueryDbAuthMode,
                    };
                }

                #endregion Methods

                #region Properties

                /// <summary>
                /// This is a direct cast with a default of false.
                /// </summary>
                [ConfigurationProperty(SETTING_ENABLED, DefaultValue = DefaultEnabled, IsRequired = false)]
                [SettingsEditorInfo("Enabled", "Determines whether the Web Configurator WCF Service is enabled for external access.")]
                public bool Enabled { get { return (bool)base[SETTING_ENABLED]; } set { base[SETTING_ENABLED] = value; } }

                /// <summary>
                /// This is a direct cast with a default of false. It is read independently of
                /// Enabled.
                /// </summary>
                [ConfigurationProperty(SETTING_ACCEPTSUNAUTH, DefaultValue = DefaultAcceptsUnauthenticatedConnections, IsRequired = false)]
                [SettingsEditorInfo("Accepts Unauthenticated Connections", "Determines whether the Web Configurator WCF Service will allows connections that are not validated against the host integration system.")]
                public bool AcceptsUnauthenticatedConnections { get { return (bool)base[SETTING_ACCEPTSUNAUTH]; } set { base[SETTING_ACCEPTSUNAUTH] = value; } }

                /// <summary>
                /// This is a direct cast with Off as the default.
                /// </summary>
                [ConfigurationProperty(SETTING_QUERYDBAUTHMODE, DefaultValue = DefaultQueryDbAuthMode, IsRequired = false)]
                [SettingsEditorInfo("Query Authentication Mode", "Determines whether the Web Configurator WCF Service will accept requests to make queries and which authentication methodology to use.")]
                public QueryDbAuthMode QueryDbAuthMode { get { return (QueryDbAuthMode)base[SETTING_QUERYDBAUTHMODE]; } set { base[SETTING_QUERYDBAUTHMODE] = value; } }

                #endregion Properties

            }

            /// <summary>
            /// Publisher service settings, copied as configured.
            /// </summary>
            public sealed class PublisherElement : ConfigurationElement, IConfigSettings<SiteSettings.ServicesSettings.PublisherSettings> {

                /// <summary>
                /// These are attribute names on the publisher element, copied directly by
                /// CreateSettings.
                /// </summary>
                private const string SETTING_PUBLISHERSERVICEURL = "publisherServiceUrl";

                private const string SETTING_PUBLISHERSERVICEREFERENCE = "publisherServiceReference";

                /// <summary>
                /// An empty URL is the default. Per the editor text, the URL is then built from the
                /// site's own address.
                /// </summary>
                public const string DefaultPublisherServiceUrl = "";
                /// <summary>
                /// This defaults to true.
                /// </summary>
                public const bool DefaultPublisherServiceReference = true;

                /// <summary>
                /// Both values are copied as read. The flag parameter is not used.
                /// </summary>
                public SiteSettings.ServicesSettings.PublisherSettings CreateSettings(bool factorOverrides) {
                    return new SiteSettings.ServicesSettings.PublisherSettings {
                        PublisherServiceUrl = PublisherServiceUrl,
                        PublisherServiceReference = PublisherServiceReference,
                    };
                }

                /// <summary>
                /// This is a direct-cast string with an empty default.
                /// </summary>
                [ConfigurationProperty(SETTING_PUBLISHERSERVICEURL, DefaultValue = DefaultPublisherServiceUrl, IsRequired = false)]
                [SettingsEditorInfo("Publisher Service URL", "The URL of the Publisher Service; when empty, it is built from the site's own address.")]
                public string PublisherServiceUrl { get { return (string)base[SETTING_PUBLISHERSERVICEURL]; } set { base[SETTING_PUBLISHERSERVICEURL] = value; } }

                /// <summary>
                /// This is a direct cast with a default of true. Per its editor text, it governs
                /// asking the publisher for the publish queue during maintenance.
                /// </summary>
                [ConfigurationProperty(SETTING_PUBLISHERSERVICEREFERENCE, DefaultValue = DefaultPublisherServiceReference, IsRequired = false)]
                [SettingsEditorInfo("Publisher Service Reference", "Determines whether the site asks the Publisher Service for the publish queue while a publish holds it in maintenance.")]
                public bool PublisherServiceReference { get { return (bool)base[SETTING_PUBLISHERSERVICEREFERENCE]; } set { base[SETTING_PUBLISHERSERVICEREFERENCE] = value; } }
            }

            #endregion Nested Elements
        }

        #endregion Nested Elements

    }

}
