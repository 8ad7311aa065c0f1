/*
 * Reads the diagnostics part of an application configuration file and turns it into a tree of
 * DiagnosticsSettings objects. The elements mirror that tree: DiagnosticsSection holds a web
 * element, which holds a panels element, which holds eleven panel elements that all share the
 * enabled and seqNo attributes from PanelElementBase. A caller invokes CreateSettings on the
 * section. Each element then builds its own settings object and calls CreateSettings on its
 * children, passing the same factorOverrides flag down to every leaf. Each setting's key is a
 * private constant used in both the ConfigurationProperty attribute and the GetProperty call, so
 * the two always name the same key.
 */
using System;
using System.Configuration;
using System.Drawing.Design;
using System.Linq;
using System.ComponentModel;

namespace Renlerio.Common.Configuration.Settings
{
    /// <summary>
    /// Root configuration section. Its CreateSettings is the entry point that produces the whole
    /// DiagnosticsSettings tree, and it holds the top-level level attribute and the web child
    /// element.
    /// </summary>
    public sealed class DiagnosticsSection : OverridableSectionBase,
        IConfigSettings<DiagnosticsSettings>
    {
        #region Constants
        /// <summary>
        /// Attribute name used by both the Level property declaration and the GetProperty call in
        /// CreateSettings, so renaming it changes the key expected in the configuration file.
        /// </summary>
        private const string SETTING_LEVEL = "level";

        /// <summary>
        /// These are const because attribute arguments must be compile-time constants. The
        /// IntegerValidator and ConfigurationProperty on Level read these values, and the Level
        /// getter passes the same default to GetValid.
        /// </summary>
        public const int MinDiagLevel = 0;
        public const int MaxDiagLevel = 3;
        public const int DefaultDiagLevel = 0;

        private const string SECTION_WEB = "web";
        #endregion
        #region Methods
        /// <summary>
        /// Reads Level through GetProperty and delegates the web subtree to
        /// WebElement.CreateSettings with the same flag, so one factorOverrides value governs every
        /// setting in the result. The lambda () =&gt; Level is passed rather than the value, so the
        /// Level getter runs only if GetProperty invokes it.
        /// </summary>
        public DiagnosticsSettings CreateSettings(bool factorOverrides)
        {
            return new DiagnosticsSettings()
            {
                Level = GetProperty(SETTING_LEVEL, factorOverrides, () => Level),
                Web = Web.CreateSettings(factorOverrides)
            };
        }
        #endregion

        #region Settings
        /// <summary>
        /// The IntegerValidator limits the stored value to 0..3. A level of 4, whether in the file
        /// or through the setter, is rejected by System.Configuration rather than clamped. When the
        /// attribute is absent, the DefaultValue of 0 applies.
        /// </summary>
        [ConfigurationProperty(SETTING_LEVEL, DefaultValue = DefaultDiagLevel, IsRequired = false)]
        [IntegerValidator(MinValue = MinDiagLevel, MaxValue = MaxDiagLevel)]
        [SettingsEditorInfo("Level", "Numeric value ranging from 0 (no diagnostic logging) to 3 (maximum diagnostic logging).\r\nInfluences the amount of information written both to the server log as well as to the Output diagnostic panel.")]
        [CommonFavorite]
        public int Level
        {
            // Hands GetValid the same DefaultDiagLevel constant used in the attribute, so both
            // places use one fallback. Change the constant rather than either use to keep them in
            // step.
            get { return this.GetValid(SETTING_LEVEL, DefaultDiagLevel); }
            set { this[SETTING_LEVEL] = value; }
        }

        /// <summary>
        /// Declared as a nested element rather than an attribute. System.Configuration creates an
        /// element instance for such a property even when the file omits it, so CreateSettings can
        /// call Web.CreateSettings on a file that has no web element.
        /// </summary>
        [ConfigurationProperty(SECTION_WEB, IsRequired = false)]

        [WebOnlySetting(true)]
        [SettingsEditorInfo("Web", "Settings that pertain to the Renlerio CPQ website.")]
        public WebElement Web
        {
            // The indexer returns object, so the cast must match the declared element type
            // WebElement.
            get { return (WebElement)this[SECTION_WEB]; }
            set { this[SECTION_WEB] = value; }
        }
        #endregion

        #region Child-Element Classes
        /// <summary>
        /// Holds the web-related diagnostics: error page display, function trace level, error
        /// reporting level, and the panels subtree. Its CreateSettings is called from
        /// DiagnosticsSection.CreateSettings.
        /// </summary>
        public sealed class WebElement : OverridableElementBase,
        IConfigSettings<DiagnosticsSettings.WebSettings>
        {
            #region Constants
            private const string SETTING_SHOWERRORPAGE = "showErrorPage";
            private const string SETTING_FUNCTIONTRACELEVEL = "functionTraceLevel";
            private const string SETTING_ERRORREPORTINGLEVEL = "errorReportingLevel";

            /// <summary>
            /// Enum and bool defaults are const so the ConfigurationProperty attributes below can
            /// reference them. Each getter passes the matching constant to GetValid as well.
            /// </summary>
            public const FunctionTraceLevel DefaultFunctionTraceLevel = FunctionTraceLevel.Errors;
            public const ErrorReportingLevel DefaultErrorReportingLevel = ErrorReportingLevel.None;
            public const bool DefaultShowErrorPage = true;

            /// <summary>
            /// Element name of the panels child, used by both the Panels property declaration and
            /// its indexer access.
            /// </summary>
            private const string SECTION_PANELS = "panels";
            #endregion
            #region Methods
            /// <summary>
            /// Reads the three scalar settings through GetProperty, each with a lambda over its own
            /// property, then builds the panels subtree with the same factorOverrides value. Object
            /// initializer assignments run in written order, so Panels.CreateSettings runs after
            /// the three scalar reads.
            /// </summary>
            public DiagnosticsSettings.WebSettings CreateSettings(bool factorOverrides)
            {
                return new DiagnosticsSettings.WebSettings()
                {
                    ShowErrorPage = GetProperty(SETTING_SHOWERRORPAGE, factorOverrides, () => ShowErrorPage),
                    FunctionTraceLevel = GetProperty(SETTING_FUNCTIONTRACELEVEL, factorOverrides, () => FunctionTraceLevel),
                    ErrorReportingLevel = GetProperty(SETTING_ERRORREPORTINGLEVEL, factorOverrides, () => ErrorReportingLevel),
                    Panels = Panels.CreateSettings(factorOverrides),
                };
            }
            #endregion

            #region Settings
            /// <summary>
            /// Default true, so the custom error page is used unless the file sets showErrorPage to
            /// false.
            /// </summary>
            [ConfigurationProperty(SETTING_SHOWERRORPAGE, DefaultValue = DefaultShowErrorPage, IsRequired = false)]
            [SettingsEditorInfo("Show Error Page", "Determines whether the custom error page is displayed in the event of an unhandled exception rather than the standard ASP.NET error page.")]
            [CommonFavorite]
            public bool ShowErrorPage
            {
                get { return this.GetValid(SETTING_SHOWERRORPAGE, DefaultShowErrorPage); }
                set { this[SETTING_SHOWERRORPAGE] = value; }
            }

            /// <summary>
            /// The editor type is named by a string, so it is loaded by name only when a property
            /// grid asks for it. This assembly therefore needs no compile-time reference to the
            /// assembly that defines the editor.
            /// </summary>
            [ConfigurationProperty(SETTING_FUNCTIONTRACELEVEL, DefaultValue = DefaultFunctionTraceLevel, IsRequired = false)]
            [Editor(@"Renlerio.MPC.WinApps.Common.Editors.FunctionTraceLevel.Editor, Renlerio.MPC.WinApps.Common", typeof(UITypeEditor))]
            [SettingsEditorInfo("Function Trace Level", "Determines the information that gets logged from custom functions.\r\nFunction trace output is written both to the server log as well as to the Output diagnostic panel.")]
            [CommonFavorite]
            public FunctionTraceLevel FunctionTraceLevel
            {
                get { return this.GetValid(SETTING_FUNCTIONTRACELEVEL, DefaultFunctionTraceLevel); }
                set { this[SETTING_FUNCTIONTRACELEVEL] = value; }
            }

            /// <summary>
            /// With no errorReportingLevel attribute in the file, the DefaultValue supplies
            /// ErrorReportingLevel.None.
            /// </summary>
            [ConfigurationProperty(SETTING_ERRORREPORTINGLEVEL, DefaultValue = DefaultErrorReportingLevel, IsRequired = false)]
            [SettingsEditorInfo("Error Reporting Level", "Determines the amount of information to report to the user when an error occurs on the server or within the integrator library.")]
            public ErrorReportingLevel ErrorReportingLevel
            {
                get { return this.GetValid(SETTING_ERRORREPORTINGLEVEL, DefaultErrorReportingLevel); }
                set { this[SETTING_ERRORREPORTINGLEVEL] = value; }
            }

            /// <summary>
            /// Element-typed like Web, so it carries no DefaultValue; its defaults come from the
            /// attributes declared on PanelsElement itself.
            /// </summary>
            [ConfigurationProperty(SECTION_PANELS, IsRequired = false)]
            [SettingsEditorInfo("Panels", "Settings that pertain to diagnostic panels in the Renlerio CPQ website.")]
            public PanelsElement Panels
            {
                get { return (PanelsElement)this[SECTION_PANELS]; }
                set { this[SECTION_PANELS] = value; }
            }
            #endregion
            #region Child-Element Classes
            /// <summary>
            /// Groups the settings shared by the whole panel set (initial state and auto refresh)
            /// with one child element per diagnostic panel. Its CreateSettings fans out to all
            /// eleven panel elements.
            /// </summary>
            public sealed class PanelsElement : OverridableElementBase,
            IConfigSettings<DiagnosticsSettings.WebSettings.PanelsSettings>
            {
                #region Constants
                /// <summary>
                /// Attribute names for the two panel-set settings. The panel element names below
                /// are separate keys at the same level.
                /// </summary>
                private const string SETTING_INITIALSTATE = "initialState";
                private const string SETTING_AUTOREFRESH = "autoRefresh";

                /// <summary>
                /// Used as the initialState value when the attribute is absent.
                /// </summary>
                public const PanelState DefaultInitialState = PanelState.Hidden;
                public const bool DefaultAutoRefresh = false;

                /// <summary>
                /// XML element names for the eleven panels. Each constant appears in both its
                /// property's ConfigurationProperty attribute and its indexer access, so changing
                /// one string renames that element in the file.
                /// </summary>
                private const string SECTION_PANEL_OUTPUT = "panelOutput";
                private const string SECTION_PANEL_UNDO = "panelUndo";
                private const string SECTION_PANEL_OBJECTINSPECTOR = "panelObjectInspector";
                private const string SECTION_PANEL_RULEANALYZER = "panelRuleAnalyzer";
                private const string SECTION_PANEL_FORMULAANALYZER = "panelFormulaAnalyzer";
                private const string SECTION_PANEL_QUERYANALYZER = "panelQueryAnalyzer";
                private const string SECTION_PANEL_CONFIGURATION = "panelConfiguration";
                private const string SECTION_PANEL_SERVERLOGS = "panelServerLogs";
                private const string SECTION_PANEL_STATISTICS = "panelStatistics";
                private const string SECTION_PANEL_ERRORS = "panelErrors";
                private const string SECTION_PANEL_ADMIN = "panelAdmin";
                #endregion
                #region Methods
                /// <summary>
                /// Reads the two panel-set scalars, then calls CreateSettings on every panel
                /// element in turn, passing the same factorOverrides flag. Each child allocates a
                /// new settings object, so the result holds eleven distinct panel settings,
                /// including panels marked IsHidden in the editor metadata.
                /// </summary>
                public DiagnosticsSettings.WebSettings.PanelsSettings CreateSettings(bool factorOverrides)
                {
                    return new DiagnosticsSettings.WebSettings.PanelsSettings()
                    {
                        InitialState = GetProperty(SETTING_INITIALSTATE, factorOverrides, () => InitialState),
                        AutoRefresh = GetProperty(SETTING_AUTOREFRESH, factorOverrides, () => AutoRefresh),
                        Output = Output.CreateSettings(factorOverrides),
                        Undo = Undo.CreateSettings(factorOverrides),
                        ObjectInspector = ObjectInspector.CreateSettings(factorOverrides),
                        RuleAnalyzer = RuleAnalyzer.CreateSettings(factorOverrides),
                        FormulaAnalyzer = FormulaAnalyzer.CreateSettings(factorOverrides),
                        QueryAnalyzer = QueryAnalyzer.CreateSettings(factorOverrides),
                        Configuration = Configuration.CreateSettings(factorOverrides),
                        ServerLogs = ServerLogs.CreateSettings(factorOverrides),
                        Statistics = Statistics.CreateSettings(factorOverrides),
                        Errors = Errors.CreateSettings(factorOverrides),
                        Admin = Admin.CreateSettings(factorOverrides)
                    };
                }
                #endregion

                #region Settings
                /// <summary>
                /// Defaults to Hidden through DefaultInitialState, both in the attribute and in the
                /// getter's GetValid call.
                /// </summary>
                [ConfigurationProperty(SETTING_INITIALSTATE, DefaultValue = DefaultInitialState, IsRequired = false)]
                [SettingsEditorInfo("Initial State", "Determines the initial state for the set of diagnostic panels.")]
                [CommonFavorite]
                public PanelState InitialState
                {
                    get { return this.GetValid(SETTING_INITIALSTATE, DefaultInitialState); }
                    set { this[SETTING_INITIALSTATE] = value; }
                }

                /// <summary>
                /// The DefaultValue of false applies when autoRefresh is absent.
                /// </summary>
                [ConfigurationProperty(SETTING_AUTOREFRESH, DefaultValue = DefaultAutoRefresh, IsRequired = false)]
                [SettingsEditorInfo("Auto Refresh", "Determines whether the currently displayed diagnostic panel should auto-refresh when a change is made to the configurator.")]
                public bool AutoRefresh
                {
                    // Casts the indexer value directly, with no GetValid call. The cast works on
                    // an absent attribute because the indexer then returns the declared
                    // DefaultValue, which is a bool.
                    get { return (bool)this[SETTING_AUTOREFRESH]; }
                    set { this[SETTING_AUTOREFRESH] = value; }
                }

                /// <summary>
                /// Panel element properties omit IsRequired, which defaults to false in
                /// ConfigurationPropertyAttribute, so any panel element may be left out of the
                /// file.
                /// </summary>
                [ConfigurationProperty(SECTION_PANEL_OUTPUT)]
                [SettingsEditorInfo("Output", "Settings that pertain to the Output diagnostic panel; included realtime messages from the server and configuration change notifications.")]
                public OutputPanelElement Output
                {
                    get { return (OutputPanelElement)this[SECTION_PANEL_OUTPUT]; }
                    set { this[SECTION_PANEL_OUTPUT] = value; }
                }

                [ConfigurationProperty(SECTION_PANEL_UNDO)]
                [SettingsEditorInfo("Undo", "Settings that pertain to the Undo diagnostic panel.")]
                public UndoPanelElement Undo
                {
                    get { return (UndoPanelElement)this[SECTION_PANEL_UNDO]; }
                    set { this[SECTION_PANEL_UNDO] = value; }
                }

                [ConfigurationProperty(SECTION_PANEL_OBJECTINSPECTOR)]
                [SettingsEditorInfo("Object Inspector", "Settings that pertain to the Object Inspector diagnostic panel.")]
                public ObjectInspectorPanelElement ObjectInspector
                {
                    get { return (ObjectInspectorPanelElement)this[SECTION_PANEL_OBJECTINSPECTOR]; }
                    set { this[SECTION_PANEL_OBJECTINSPECTOR] = value; }
                }

                [ConfigurationProperty(SECTION_PANEL_RULEANALYZER)]
                [SettingsEditorInfo("Rule Analyzer", "Settings that pertain to the Rule Analyzer diagnostic panel.")]
                public RuleAnalyzerPanelElement RuleAnalyzer
                {
                    get { return (RuleAnalyzerPanelElement)this[SECTION_PANEL_RULEANALYZER]; }
                    set { this[SECTION_PANEL_RULEANALYZER] = value; }
                }

                [ConfigurationProperty(SECTION_PANEL_FORMULAANALYZER)]
                [SettingsEditorInfo("Formula Analyzer", "Settings that pertain to the Formula Analyzer diagnostic panel.")]
                public FormulaAnalyzerPanelElement FormulaAnalyzer
                {
                    get { return (FormulaAnalyzerPanelElement)this[SECTION_PANEL_FORMULAANALYZER]; }
                    set { this[SECTION_PANEL_FORMULAANALYZER] = value; }
                }

                /// <summary>
                /// IsHidden is part of the SettingsEditorInfo metadata only. QueryAnalyzer is still
                /// read and built by CreateSettings like the visible panels.
                /// </summary>
                [ConfigurationProperty(SECTION_PANEL_QUERYANALYZER)]
                [SettingsEditorInfo("Query Analyzer", "Settings that pertain to the Query Analyzer diagnostic panel.", IsHidden = true)]
                public QueryAnalyzerPanelElement QueryAnalyzer
                {
                    get { return (QueryAnalyzerPanelElement)this[SECTION_PANEL_QUERYANALYZER]; }
                    set { this[SECTION_PANEL_QUERYANALYZER] = value; }
                }

                [ConfigurationProperty(SECTION_PANEL_CONFIGURATION)]
                [SettingsEditorInfo("Configuration", "Settings that pertain to the Configuration diagnostic panel.")]
                public ConfigurationPanelElement Configuration
                {
                    get { return (ConfigurationPanelElement)this[SECTION_PANEL_CONFIGURATION]; }
                    set { this[SECTION_PANEL_CONFIGURATION] = value; }
                }

                [ConfigurationProperty(SECTION_PANEL_SERVERLOGS)]
                [SettingsEditorInfo("Server Logs", "Settings that pertain to the Server Logs diagnostic panel.")]
                public ServerLogsPanelElement ServerLogs
                {
                    get { return (ServerLogsPanelElement)this[SECTION_PANEL_SERVERLOGS]; }
                    set { this[SECTION_PANEL_SERVERLOGS] = value; }
                }

                /// <summary>
                /// Also hidden in the editor, as are Errors and Admin below; all of them still take
                /// part in CreateSettings.
                /// </summary>
                [ConfigurationProperty(SECTION_PANEL_STATISTICS)]
                [SettingsEditorInfo("Statistics", "Settings that pertain to the Statistics diagnostic panel.", IsHidden = true)]
                public StatisticsPanelElement Statistics
                {
                    get { return (StatisticsPanelElement)this[SECTION_PANEL_STATISTICS]; }
                    set { this[SECTION_PANEL_STATISTICS] = value; }
                }

                [ConfigurationProperty(SECTION_PANEL_ERRORS)]
                [SettingsEditorInfo("Errors", "Settings that pertain to the Errors diagnostic panel.", IsHidden = true)]
                public ErrorsPanelElement Errors
                {
                    get { return (ErrorsPanelElement)this[SECTION_PANEL_ERRORS]; }
                    set { this[SECTION_PANEL_ERRORS] = value; }
                }

                [ConfigurationProperty(SECTION_PANEL_ADMIN)]
                [SettingsEditorInfo("Admin", "Settings that pertain to the Administraion diagnostic panel.", IsHidden = true)]
                public AdminPanelElement Admin
                {
                    get { return (AdminPanelElement)this[SECTION_PANEL_ADMIN]; }
                    set { this[SECTION_PANEL_ADMIN] = value; }
                }
                #endregion
            }
            #endregion

            #region Either Leaf Node or Intermediate Node Classes
            /// <summary>
            /// Base for every panel element. It declares the enabled and seqNo attributes and
            /// copies them into any PanelSettingsBase-derived object through PopulateSettings. It
            /// does not implement IConfigSettings itself, so each subclass supplies a
            /// CreateSettings for its own settings type.
            /// </summary>
            public abstract class PanelElementBase : OverridableElementBase
            {
                #region Constants
                private const string SETTING_ENABLED = "enabled";
                private const string SETTING_SEQNO = "seqNo";

                /// <summary>
                /// Panels are disabled unless the file enables them. Every panel shares the default
                /// sequence number 10, so panels left at the default tie on ordering.
                /// </summary>
                public const bool DefaultEnabled = false;
                public const int DefaultSeqNo = 10;
                #endregion
                #region Methods
                /// <summary>
                /// Writes the two shared values into a settings object the caller has already
                /// created and returns nothing. It dereferences settings, so a null argument throws
                /// NullReferenceException. Subclasses call it before returning their object.
                /// </summary>
                protected void PopulateSettings(DiagnosticsSettings.WebSettings.PanelSettingsBase settings, bool factorOverrides)
                {
                    // Each lambda reads a property of this element, so a subclass instance
                    // supplies its own enabled and seqNo values even though this code lives in the
                    // base class.
                    settings.Enabled = GetProperty(SETTING_ENABLED, factorOverrides, () => Enabled);
                    settings.SeqNo = GetProperty(SETTING_SEQNO, factorOverrides, () => SeqNo);
                }
                #endregion

                #region Settings
                /// <summary>
                /// Default false, so a panel element present in the file without an enabled
                /// attribute stays disabled.
                /// </summary>
                [ConfigurationProperty(SETTING_ENABLED, DefaultValue = DefaultEnabled, IsRequired = false)]
                [SettingsEditorInfo("Enabled", "Determines whether the specified panel is enabled or disabled; a disabled panel does not render in the browser.")]
                public bool Enabled
                {
                    get { return this.GetValid(SETTING_ENABLED, DefaultEnabled); }
                    set { this[SETTING_ENABLED] = value; }
                }

                /// <summary>
                /// No validator is declared, so any int is accepted. Per the editor text a lower
                /// number sorts higher; for example seqNo 5 appears ahead of a panel left at the
                /// default 10.
                /// </summary>
                [ConfigurationProperty(SETTING_SEQNO, DefaultValue = DefaultSeqNo, IsRequired = false)]
                [SettingsEditorInfo("Seq #", "The sequence number of the panel to control its ordering among the other panels; the lower the number, the higher it appears in the list.")]
                public int SeqNo
                {
                    get { return this.GetValid(SETTING_SEQNO, DefaultSeqNo); }
                    set { this[SETTING_SEQNO] = value; }
                }
                #endregion
            }
            #endregion

            #region Leaf Node Classes
            /// <summary>
            /// The output panel has only the shared enabled and seqNo settings. CreateSettings
            /// therefore just allocates the settings object and fills it through PopulateSettings.
            /// </summary>
            public sealed class OutputPanelElement : PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.OutputPanelSettings>
            {
                public DiagnosticsSettings.WebSettings.OutputPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.OutputPanelSettings settings = new DiagnosticsSettings.WebSettings.OutputPanelSettings();
                    // Without this call the returned object would carry no enabled or seqNo value
                    // taken from this element.
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
            }

            /// <summary>
            /// The undo panel adds a page size to the shared panel settings.
            /// </summary>
            public sealed class UndoPanelElement : PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.UndoPanelSettings>
            {
                #region Constants
                /// <summary>
                /// Private to this class, so the same pageSize attribute name in the other panel
                /// elements is a separate setting on each element.
                /// </summary>
                private const string SETTING_PAGESIZE = "pageSize";
                public const int DefaultPageSize = 25;
                public const int MinPageSize = 1;
                #endregion
                #region Methods
                /// <summary>
                /// Sets PageSize in the object initializer, then adds the shared fields through
                /// PopulateSettings. The two groups touch different properties, so their order does
                /// not change the result.
                /// </summary>
                public DiagnosticsSettings.WebSettings.UndoPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.UndoPanelSettings settings = new DiagnosticsSettings.WebSettings.UndoPanelSettings()
                    {
                        PageSize = GetProperty(SETTING_PAGESIZE, factorOverrides, () => PageSize)
                    };
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
                #endregion

                #region Settings
                /// <summary>
                /// MinValue 1 rejects a page size of zero or less. With no MaxValue set, the
                /// validator's upper bound is int.MaxValue.
                /// </summary>
                [ConfigurationProperty(SETTING_PAGESIZE, DefaultValue = DefaultPageSize, IsRequired = false)]
                [IntegerValidator(MinValue = MinPageSize)]
                [SettingsEditorInfo("Page Size", "Determines the default number of undo history entries to display on the screen at a time.")]
                public int PageSize
                {
                    get { return this.GetValid(SETTING_PAGESIZE, DefaultPageSize); }
                    set { this[SETTING_PAGESIZE] = value; }
                }
                #endregion
            }

            /// <summary>
            /// The object inspector panel adds one flag, advancedMode, which defaults to false.
            /// </summary>
            public sealed class ObjectInspectorPanelElement : PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.ObjectInspectorPanelSettings>
            {
                #region Constants
                private const string SETTING_ADVANCEDMODE = "advancedMode";
                public const bool DefaultAdvancedMode = false;
                #endregion
                #region Methods
                /// <summary>
                /// Follows the same build pattern as the other leaf panels: the panel-specific
                /// value goes in the initializer, and the shared values come last.
                /// </summary>
                public DiagnosticsSettings.WebSettings.ObjectInspectorPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.ObjectInspectorPanelSettings settings = new DiagnosticsSettings.WebSettings.ObjectInspectorPanelSettings()
                    {
                        AdvancedMode = GetProperty(SETTING_ADVANCEDMODE, factorOverrides, () => AdvancedMode)
                    };
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
                #endregion

                #region Settings
                [ConfigurationProperty(SETTING_ADVANCEDMODE, DefaultValue = DefaultAdvancedMode, IsRequired = false)]
                [SettingsEditorInfo("Advanced Mode", "Determines whether the Object Inspector panel is set in 'advanced mode' by default.")]
                public bool AdvancedMode
                {
                    get { return this.GetValid(SETTING_ADVANCEDMODE, DefaultAdvancedMode); }
                    set { this[SETTING_ADVANCEDMODE] = value; }
                }
                #endregion
            }

            /// <summary>
            /// The rule analyzer panel adds paging, a search delay and an inspect permission to the
            /// shared panel settings.
            /// </summary>
            public sealed class RuleAnalyzerPanelElement: PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.RuleAnalyzerPanelSettings>
            {
                #region Constants
                private const string SETTING_PAGESIZE = "pageSize";
                private const string SETTING_SEARCHDELAY = "searchDelay";
                private const string SETTING_ALLOWINSPECT = "allowInspect";
                #endregion
                #region Constants
                /// <summary>
                /// Per the editor text the search delay is in milliseconds. The validator below
                /// uses these bounds, and 350 is the default.
                /// </summary>
                public const int MinPageSize = 1;
                public const int DefaultPageSize = 25;
                public const int MinSearchDelay = 0;
                public const int MaxSearchDelay = 2000;
                public const int DefaultRuleSearchDelay = 350;
                public const bool DefaultAllowInspect = false;
                #endregion
                #region Methods
                /// <summary>
                /// Reads three panel-specific values through GetProperty, then the shared ones
                /// through PopulateSettings, all with the same factorOverrides flag.
                /// </summary>
                public DiagnosticsSettings.WebSettings.RuleAnalyzerPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.RuleAnalyzerPanelSettings settings = new DiagnosticsSettings.WebSettings.RuleAnalyzerPanelSettings()
                    {
                        PageSize = GetProperty(SETTING_PAGESIZE, factorOverrides, () => PageSize),
                        SearchDelay = GetProperty(SETTING_SEARCHDELAY, factorOverrides, () => SearchDelay),
                        AllowInspect = GetProperty(SETTING_ALLOWINSPECT, factorOverrides, () => AllowInspect)
                    };
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
                #endregion

                #region Settings
                [ConfigurationProperty(SETTING_PAGESIZE, DefaultValue = DefaultPageSize, IsRequired = false)]
                [IntegerValidator(MinValue = MinPageSize)]
                [SettingsEditorInfo("Page Size", "Determines the default number of rules to display on the screen at a time.")]
                public int PageSize
                {
                    get { return this.GetValid(SETTING_PAGESIZE, DefaultPageSize); }
                    set { this[SETTING_PAGESIZE] = value; }
                }

                /// <summary>
                /// With bounds 0..2000, a value of 350 passes and 2500 is rejected. Zero is in
                /// range and, per the editor text, switches the delayed search off so the enter key
                /// submits instead.
                /// </summary>
                [ConfigurationProperty(SETTING_SEARCHDELAY, DefaultValue = DefaultRuleSearchDelay, IsRequired = false)]
                [IntegerValidator(MinValue = MinSearchDelay, MaxValue = MaxSearchDelay)]
                [SettingsEditorInfo("Search Delay", "Determines the number of milliseconds to delay before submitting a search parameter to the server.\r\nA value of 0 turns the feature off so that the enter key is required to submit a search.")]
                public int SearchDelay
                {
                    get { return this.GetValid(SETTING_SEARCHDELAY, DefaultRuleSearchDelay); }
                    set { this[SETTING_SEARCHDELAY] = value; }
                }

                [ConfigurationProperty(SETTING_ALLOWINSPECT, DefaultValue = DefaultAllowInspect,
                IsRequired = false)]
                [SettingsEditorInfo("Allow Inspect", "Determines whether the user is allowed to use the Rule Analyzer inspect feature.")]
                public bool AllowInspect
                {
                    get { return this.GetValid(SETTING_ALLOWINSPECT, DefaultAllowInspect); }
                    set { this[SETTING_ALLOWINSPECT] = value; }
                }
                #endregion
            }

            /// <summary>
            /// The formula analyzer panel adds a page size and an inspect permission, with the same
            /// limits and defaults as the rule analyzer but no search delay.
            /// </summary>
            public sealed class FormulaAnalyzerPanelElement : PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.FormulaAnalyzerPanelSettings>
            {
                #region Constants
                private const string SETTING_PAGESIZE = "pageSize";
                private const string SETTING_ALLOWINSPECT = "allowInspect";

                public const int MinPageSize = 1;
                public const int DefaultPageSize = 25;
                public const bool DefaultAllowInspect = false;
                #endregion
                #region Methods
                public DiagnosticsSettings.WebSettings.FormulaAnalyzerPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.FormulaAnalyzerPanelSettings settings = new DiagnosticsSettings.WebSettings.FormulaAnalyzerPanelSettings()
                    {
                        PageSize = GetProperty(SETTING_PAGESIZE, factorOverrides, () => PageSize),
                        AllowInspect = GetProperty(SETTING_ALLOWINSPECT, factorOverrides, () => AllowInspect)
                    };
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
                #endregion

                #region Settings
                [ConfigurationProperty(SETTING_PAGESIZE, DefaultValue = DefaultPageSize, IsRequired = false)]
                [IntegerValidator(MinValue = MinPageSize)]
                [SettingsEditorInfo("Page Size", "Determines the default number of formulas to display on the screen at a time.")]
                public int PageSize
                {
                    get { return this.GetValid(SETTING_PAGESIZE, DefaultPageSize); }
                    set { this[SETTING_PAGESIZE] = value; }
                }

                [ConfigurationProperty(
                    SETTING_ALLOWINSPECT,
                    DefaultValue = DefaultAllowInspect, IsRequired = false)]
                [SettingsEditorInfo("Allow Inspect", "Determines whether the user is allowed to use the Formula Analyzer inspect feature.")]
                public bool AllowInspect
                {
                    get { return this.GetValid(SETTING_ALLOWINSPECT, DefaultAllowInspect); }
                    set { this[SETTING_ALLOWINSPECT] = value; }
                }
                #endregion
            }

            /// <summary>
            /// The query analyzer panel carries the same two settings, limits and defaults as the
            /// formula analyzer.
            /// </summary>
            public sealed class QueryAnalyzerPanelElement : PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.QueryAnalyzerPanelSettings>
            {
                #region Constants
                private const string SETTING_PAGESIZE = "pageSize";
                private const string SETTING_ALLOWINSPECT = "allowInspect";

                public const int MinPageSize = 1;
                public const int DefaultPageSize = 25;
                public const bool DefaultAllowInspect = false;
                #endregion
                #region Methods
                public DiagnosticsSettings.WebSettings.QueryAnalyzerPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.QueryAnalyzerPanelSettings settings = new DiagnosticsSettings.WebSettings.QueryAnalyzerPanelSettings()
                    {
                        PageSize = GetProperty(SETTING_PAGESIZE, factorOverrides, () => PageSize),
                        AllowInspect = GetProperty(SETTING_ALLOWINSPECT, factorOverrides, () => AllowInspect)
                    };
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
                #endregion

                #region Settings
                [ConfigurationProperty(SETTING_PAGESIZE, DefaultValue = DefaultPageSize, IsRequired = false)]
                [IntegerValidator(MinValue = MinPageSize)]
                [SettingsEditorInfo("Page Size", "Determines the default number of queries to display on the screen at a time.")]
                public int PageSize
                {
                    get { return this.GetValid(SETTING_PAGESIZE, DefaultPageSize); }
                    set { this[SETTING_PAGESIZE] = value; }
                }

                [ConfigurationProperty(SETTING_ALLOWINSPECT, DefaultValue = DefaultAllowInspect, IsRequired = false)]
                [SettingsEditorInfo("Allow Inspect", "Determines whether the user is allowed to use the Query Analyzer inspect feature.")]
                public bool AllowInspect
                {
                    get { return this.GetValid(SETTING_ALLOWINSPECT, DefaultAllowInspect); }
                    set { this[SETTING_ALLOWINSPECT] = value; }
                }
                #endregion
            }

            /// <summary>
            /// The configuration panel adds two optional XSLT file names and an inspect permission.
            /// </summary>
            public sealed class ConfigurationPanelElement : PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.ConfigurationPanelSettings>
            {
                #region Constants
                private const string SETTING_CFGXSLT = "cfgXslt";
                private const string SETTING_BOMXSLT = "bomXslt";
                private const string SETTING_ALLOWINSPECT = "allowInspect";

                /// <summary>
                /// With null defaults, no transform file is named unless the file sets cfgXslt or
                /// bomXslt. These are const for the same attribute-argument reason as the other
                /// defaults.
                /// </summary>
                public const string DefaultCfgXslt = null;
                public const string DefaultBomXslt = null;
                public const bool DefaultAllowInspect = false;
                #endregion
                #region Methods
                /// <summary>
                /// Copies both XSLT names and the inspect flag, then the shared values. This method
                /// does not check the names itself, so their content passes through as configured.
                /// </summary>
                public DiagnosticsSettings.WebSettings.ConfigurationPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.ConfigurationPanelSettings settings = new DiagnosticsSettings.WebSettings.ConfigurationPanelSettings()
                    {
                        CfgXslt = GetProperty(SETTING_CFGXSLT, factorOverrides, () => CfgXslt),
                        BomXslt = GetProperty(SETTING_BOMXSLT, factorOverrides, () => BomXslt),
                        AllowInspect = GetProperty(SETTING_ALLOWINSPECT, factorOverrides, () => AllowInspect)
                    };
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
                #endregion

                #region Settings
                /// <summary>
                /// Holds only a file name. Per the editor text the file lives in the site's
                /// transforms folder; nothing here resolves or opens it.
                /// </summary>
                [ConfigurationProperty(SETTING_CFGXSLT, DefaultValue = DefaultCfgXslt, IsRequired = false)]
                [SettingsEditorInfo("Configuration XSLT", "Determines the name of an XSLT file used to transform the configuration XML prior to display.\r\nThe file must be in the /renlerio/site/resources/transforms folder.")]
                public string CfgXslt
                {
                    get { return this.GetValid(SETTING_CFGXSLT, DefaultCfgXslt); }
                    set { this[SETTING_CFGXSLT] = value; }
                }

                [ConfigurationProperty(SETTING_BOMXSLT, DefaultValue = DefaultBomXslt, IsRequired = false)]
                [SettingsEditorInfo("Bill of Materials XSLT", "Determines the name of an XSLT file used to transform the BOM XML prior to display.\r\nThe file must be in the /renlerio/site/resources/transforms folder.")]
                public string BomXslt
                {
                    get { return this.GetValid(SETTING_BOMXSLT, DefaultBomXslt); }
                    set { this[SETTING_BOMXSLT] = value; }
                }

                [ConfigurationProperty(SETTING_ALLOWINSPECT, DefaultValue = DefaultAllowInspect, IsRequired = false)]
                [SettingsEditorInfo("Allow Inspect", "Determines whether the user is allowed to use the Configuration inspect feature.")]
                public bool AllowInspect
                {
                    get { return this.GetValid(SETTING_ALLOWINSPECT, DefaultAllowInspect); }
                    set { this[SETTING_ALLOWINSPECT] = value; }
                }
                #endregion
            }

            /// <summary>
            /// The server logs panel adds a page size and three permissions, all off by default:
            /// viewing all entries, clearing, and saving logs.
            /// </summary>
            public sealed class ServerLogsPanelElement : PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.ServerLogsPanelSettings>
            {
                #region Constants
                private const string SETTING_PAGESIZE = "pageSize";
                private const string SETTING_ALLOWVIEWALL = "allowViewAll";
                private const string SETTING_ALLOWCLEAR = "allowClear";
                private const string SETTING_ALLOWSAVE = "allowSave";

                public const int MinPageSize = 1;
                public const int DefaultPageSize = 25;
                public const bool DefaultAllowViewAll = false;
                public const bool DefaultAllowClear = false;
                public const bool DefaultAllowSave = false;
                #endregion
                #region Methods
                /// <summary>
                /// Reads the four panel-specific values, then the shared enabled and seqNo values
                /// through PopulateSettings.
                /// </summary>
                public DiagnosticsSettings.WebSettings.ServerLogsPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.ServerLogsPanelSettings settings = new DiagnosticsSettings.WebSettings.ServerLogsPanelSettings()
                    {
                        PageSize = GetProperty(SETTING_PAGESIZE, factorOverrides, () => PageSize),
                        AllowViewAll = GetProperty(SETTING_ALLOWVIEWALL, factorOverrides, () => AllowViewAll),
                        AllowClear = GetProperty(SETTING_ALLOWCLEAR, factorOverrides, () => AllowClear),
                        AllowSave = GetProperty(SETTING_ALLOWSAVE, factorOverrides, () => AllowSave)
                    };
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
                #endregion

                #region Settings
                [ConfigurationProperty(SETTING_PAGESIZE, DefaultValue = DefaultPageSize, IsRequired = false)]
                [IntegerValidator(MinValue = MinPageSize)]
                [SettingsEditorInfo("Page Size", "Determines the default number of log entries to display on the screen at a time.")]
                public int PageSize
                {
                    get { return this.GetValid(SETTING_PAGESIZE, DefaultPageSize); }
                    set { this[SETTING_PAGESIZE] = value; }
                }

                /// <summary>
                /// With the default of false, the editor text says the user sees only their own log
                /// entries.
                /// </summary>
                [ConfigurationProperty(SETTING_ALLOWVIEWALL, DefaultValue = DefaultAllowViewAll, IsRequired = false)]
                [SettingsEditorInfo("Allow View All", "Determines whether the user can view all log entries rather than just his own.")]
                public bool AllowViewAll
                {
                    get { return this.GetValid(SETTING_ALLOWVIEWALL, DefaultAllowViewAll); }
                    set { this[SETTING_ALLOWVIEWALL] = value; }
                }

                [ConfigurationProperty(SETTING_ALLOWCLEAR, DefaultValue = DefaultAllowClear, IsRequired = false)]
                [SettingsEditorInfo("Allow Clear", "Determines whether the user can clear logs; all logs that a user is viewing will be cleared.")]
                public bool AllowClear
                {
                    get { return this.GetValid(SETTING_ALLOWCLEAR, DefaultAllowClear); }
                    set { this[SETTING_ALLOWCLEAR] = value; }
                }

                [ConfigurationProperty(SETTING_ALLOWSAVE, DefaultValue = DefaultAllowSave, IsRequired = false)]
                [SettingsEditorInfo("Allow Save", "Determines whether the user is allowed to download log files to the client.")]
                public bool AllowSave
                {
                    get { return this.GetValid(SETTING_ALLOWSAVE, DefaultAllowSave); }
                    set { this[SETTING_ALLOWSAVE] = value; }
                }
                #endregion
            }

            /// <summary>
            /// The statistics panel has only the shared settings, built by the same
            /// allocate-then-populate pattern as the output panel.
            /// </summary>
            public sealed class StatisticsPanelElement: PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.StatisticsPanelSettings>
            {
                public DiagnosticsSettings.WebSettings.StatisticsPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.StatisticsPanelSettings settings = new DiagnosticsSettings.WebSettings.StatisticsPanelSettings();
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
            }

            /// <summary>
            /// The errors panel likewise has only the shared enabled and seqNo settings.
            /// </summary>
            public sealed class ErrorsPanelElement : PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.ErrorsPanelSettings>
            {
                public DiagnosticsSettings.WebSettings.ErrorsPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.ErrorsPanelSettings settings = new DiagnosticsSettings.WebSettings.ErrorsPanelSettings();
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
            }

            /// <summary>
            /// The admin panel likewise has only the shared settings. Its CreateSettings is the
            /// last call in PanelsElement.CreateSettings.
            /// </summary>
            public sealed class AdminPanelElement : PanelElementBase,
                IConfigSettings<DiagnosticsSettings.WebSettings.AdminPanelSettings>
            {
                public DiagnosticsSettings.WebSettings.AdminPanelSettings CreateSettings(bool factorOverrides)
                {
                    DiagnosticsSettings.WebSettings.AdminPanelSettings settings = new DiagnosticsSettings.WebSettings.AdminPanelSettings();
                    this.PopulateSettings(settings, factorOverrides);
                    return settings;
                }
            }
            #endregion
        }
        #endregion
    }
}
