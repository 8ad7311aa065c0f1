/*
 * Holds diagnostics settings: a numeric level with cumulative checks, plus web settings for the
 * error page, trace and reporting levels, and a set of panels. Each panel type exposes Enabled, an
 * order number and an optional anonymous ClientSettings object, and its client name comes from its
 * class name. The panel group lists its panels in one fixed order, and index lookup and the
 * "anything to show" check both build on that enumeration. Most values have internal setters, so
 * code outside this assembly can only read them; view options that end in ClientSettings stay
 * publicly settable.
 */
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.Common.Configuration.Settings
{
    public class DiagnosticsSettings : IConfigSettingsImpl
    {
        public DiagnosticsSettings()
        {
        }

        /// <summary>
        /// Levels are cumulative: Level 2 passes IsLevelOne and IsLevelTwo but not IsLevelThree,
        /// and 0 or below passes none.
        /// </summary>
        public int Level { get; internal set; }

        public bool IsLevelOne()
        {
            return this.Level >= 1;
        }

        public bool IsLevelTwo()
        {
            return this.Level >= 2;
        }

        public bool IsLevelThree()
        {
            return this.Level >= 3;
        }

        public WebSettings Web { get; internal set; }


        public sealed class WebSettings : IConfigSettingsImpl
        {
            public WebSettings()
            {
            }

            public bool ShowErrorPage { get; internal set; }
            public FunctionTraceLevel FunctionTraceLevel { get; internal set; }
            public ErrorReportingLevel ErrorReportingLevel { get; internal set; }
            public PanelsSettings Panels { get; internal set; }

            public sealed class PanelsSettings : IConfigSettingsImpl
            {
                public PanelsSettings()
                {
                }

                public PanelState InitialState { get; internal set; }
                public bool AutoRefresh { get; internal set; }

                public OutputPanelSettings Output { get; internal set; }
                public UndoPanelSettings Undo { get; internal set; }
                public ObjectInspectorPanelSettings ObjectInspector { get; internal set; }
                public RuleAnalyzerPanelSettings RuleAnalyzer { get; internal set; }
                public FormulaAnalyzerPanelSettings FormulaAnalyzer { get; internal set; }
                public QueryAnalyzerPanelSettings QueryAnalyzer { get; internal set; }
                public ConfigurationPanelSettings Configuration { get; internal set; }
                public ServerLogsPanelSettings ServerLogs { get; internal set; }
                public StatisticsPanelSettings Statistics { get; internal set; }
                public ErrorsPanelSettings Errors { get; internal set; }
                public AdminPanelSettings Admin { get; internal set; }

                /// <summary>
                /// This order defines panel indexes: 0 is Output and 10 is Admin; unset panels are
                /// yielded as null.
                /// </summary>
                public IEnumerable<PanelSettingsBase> EnumPanels()
                {
                    yield return this.Output;
                    yield return this.Undo;
                    yield return this.ObjectInspector;
                    yield return this.RuleAnalyzer;
                    yield return this.FormulaAnalyzer;
                    yield return this.QueryAnalyzer;
                    yield return this.Configuration;
                    yield return this.ServerLogs;
                    yield return this.Statistics;
                    yield return this.Errors;
                    yield return this.Admin;

                }

                public PanelSettingsBase GetPanelByIndex(int index)
                {
                    // A negative index gives null rather than throwing.
                    if (index < 0) { return null; }

                    // An index past the last panel also gives null; for example 11 skips all
                    // eleven entries.
                    return this.EnumPanels().Skip(index).FirstOrDefault();
                }

                public bool HasPanelsToDisplay()
                {
                    // A Hidden initial state turns the panels off whatever they allow; otherwise
                    // at least one panel must report Enabled.
                    return (this.InitialState != PanelState.Hidden) && this.EnumPanels().Any(p => p.Enabled);
                }
            }

            public abstract class PanelSettingsBase : IConfigSettingsImpl
            {
                protected PanelSettingsBase()
                {
                }

                /// <summary>
                /// Virtual so a panel can combine its stored value with other conditions when it is
                /// read.
                /// </summary>
                public virtual bool Enabled { get; internal set; }
                public int SeqNo { get; internal set; }

                public string ClientPanelName
                {
                    get
                    {
                        var panelName = this.GetType().Name;
                        // Strips the "PanelSettings" suffix from the class name, so
                        // OutputPanelSettings gives "JSUI.Dialogs.DiagWindowType.Output"; a class
                        // name that lacks the suffix would give a wrong name.
                        return @"JSUI.Dialogs.DiagWindowType." + panelName.Substring(0, panelName.Length - @"PanelSettings".Length);
                    }
                }

                /// <summary>
                /// Null means the panel sends no extra settings; subclasses return anonymous
                /// objects whose property names the client reads.
                /// </summary>
                public virtual object ClientSettings => null;

                public object PreviousRequests { get; set; }
            }

            public sealed class OutputPanelSettings : PanelSettingsBase
            {
                /// <summary>
                /// Starts enabled, so the panel shows unless configuration turns it off.
                /// </summary>
                private bool _enabled = true;

                public OutputPanelSettings()
                {
                }

                public override bool Enabled
                {
                    // Reads false whenever WebConfiguratorSettings.EnableSignalR is false,
                    // whatever was stored.
                    get => this._enabled && WebConfiguratorSettings.EnableSignalR;
                    internal set => this._enabled = value;
                }
            }

            public sealed class UndoPanelSettings : PanelSettingsBase
            {
                private bool _enabled = true;

                public UndoPanelSettings()
                {
                }

                public override bool Enabled
                {
                    // Reads false when the configured maximum undo history size is 0 or less.
                    get => this._enabled && ExpSettings.Site.CPQ.MaxUndoHistorySize > 0;
                    internal set => this._enabled = value;
                }

                public int PageSize { get; internal set; }
                public int PageIndex { get; set; }

                public override object ClientSettings =>
                    new
                    {
                        PageSize = this.PageSize,
                        PageIndex = this.PageIndex
                    };
            }

            public sealed class ObjectInspectorPanelSettings : PanelSettingsBase
            {
                public ObjectInspectorPanelSettings()
                {
                }

                public bool AdvancedMode { get; set; }

                public override object ClientSettings =>
                    new
                    {
                        InspectMode = this.AdvancedMode ? 1 : 0
                    };
            }

            public sealed class RuleAnalyzerPanelSettings : PanelSettingsBase
            {
                public RuleAnalyzerPanelSettings()
                {
                }

                public int PageSize { get; internal set; }
                public int SearchDelay { get; internal set; }
                public bool AllowInspect { get; internal set; }
                public string RuleFilter { get; set; }
                public bool Flatten { get; set; }
                public bool HideExtraConclusions { get; set; }
                public bool ShowValidOnly { get; set; }
                public int DisplayType { get; set; }
                public int DetailView { get; set; }

                public override object ClientSettings
                {
                    get
                    {
                        return new
                        {
                            FilterValue = this.RuleFilter,
                            FilterOptions = new[]
                            {
                                new {value = "All", desc = "All rules"},
                                new {value = "AllLastChange", desc = "All rules fired as a result of the last change"},
                                new {value = "RulesOptChange", desc = "Rules fired which caused option changes"},
                                new {value = "SearchResults", desc = "Search results..."},
                            },
                            LineDetail = this.DetailView,
                            Conclusions = this.HideExtraConclusions ? 0 : 1,
                            Delay = this.SearchDelay,
                            InspectMode = this.AllowInspect,
                            FilterValidOnly = this.ShowValidOnly,
                            FlattenTree = this.Flatten,
                            LaunchMode = (this.DisplayType <= 0) ? 4 : this.DisplayType,
                        };
                    }
                }
            }

            public sealed class FormulaAnalyzerPanelSettings : PanelSettingsBase
            {
                /// <summary>
                /// Defaults are set here so a new instance starts in list view with filters on and
                /// type "All".
                /// </summary>
                public string SelectedView { get; set; } = "list";
                public bool ApplyFilter { get; set; } = true;
                public string FormulaTypeFilter { get; set; } = "All";
                public string FormulaFilter { get; set; } = "";
                public bool ApplyUsageFilter { get; set; } = true;
                public string UsageFormulaTypeFilter { get; set; } = "All";
                public string UsageFormulaFilter { get; set; } = "";

                public FormulaAnalyzerPanelSettings()
                {
                }

                public int PageSize { get; internal set; }
                public bool AllowInspect { get; internal set; }
                public int PageIndex { get; set; }
                public int UsagePageIndex { get; set; }

                public override object ClientSettings =>
                    new
                    {
                        InspectMode = this.AllowInspect,
                        PageSize = this.PageSize,
                        PageIndex = this.PageIndex,
                        UsagePageIndex = this.UsagePageIndex,
                        SelectedView = this.SelectedView,
                        ApplyFilter = this.ApplyFilter,
                        FormulaTypeFilter = this.FormulaTypeFilter,
                        FormulaFilter = this.FormulaFilter,
                        ApplyUsageFilter = this.ApplyUsageFilter,
                        UsageFormulaTypeFilter = this.UsageFormulaTypeFilter,
                        UsageFormulaFilter = this.UsageFormulaFilter,
                    };
            }

            public sealed class QueryAnalyzerPanelSettings : PanelSettingsBase
            {
                /// <summary>
                /// Starts with filtering on, type "All" and an empty text filter.
                /// </summary>
                public bool ApplyFilter { get; set; } = true;
                public string QueryTypeFilter { get; set; } = "All";
                public string QueryFilter { get; set; } = "";

                public QueryAnalyzerPanelSettings()
                {
                }

                public int PageSize { get; internal set; }
                public bool AllowInspect { get; internal set; }
                public int PageIndex { get; set; }

                public override object ClientSettings
                {
                    get
                    {
                        return new
                        {
                            InspectMode = this.AllowInspect,
                            PageSize = this.PageSize,
                            PageIndex = this.PageIndex,
                            ApplyFilter = this.ApplyFilter,
                            QueryTypeFilter = this.QueryTypeFilter,
                            QueryFilter = this.QueryFilter
                        };
                    }
                }
            }

            public sealed class ConfigurationPanelSettings : PanelSettingsBase
            {
                public ConfigurationPanelSettings()
                {
                }

                public string CfgXslt { get; internal set; }
                public string BomXslt { get; internal set; }
                public bool AllowInspect { get; internal set; }
                public string SelectedView { get; set; }

                public override object ClientSettings =>
                    new
                    {
                        InspectMode = this.AllowInspect,
                        SelectedView = this.SelectedView
                    };
            }

            public sealed class ServerLogsPanelSettings : PanelSettingsBase
            {
                public ServerLogsPanelSettings()
                {
                    // All four log categories start visible.
                    this.ViewDiagnostics = true;
                    this.ViewErrors = true;
                    this.ViewWarnings = true;
                    this.ViewInformation = true;
                }

                public int PageSize { get; internal set; }
                public bool AllowViewAll { get; internal set; }

                private bool _viewAll;

                public bool AllowClear { get; internal set; }
                public bool AllowSave { get; internal set; }

                public bool ViewAll
                {
                    get => this._viewAll;
                    // Stored as true only while AllowViewAll is true: with AllowViewAll false,
                    // setting ViewAll to true stores false, so AllowViewAll must be set first.
                    set => this._viewAll = this.AllowViewAll && value;
                }

                public bool ViewDiagnostics { get; set; }
                public bool ViewErrors { get; set; }
                public bool ViewWarnings { get; set; }
                public bool ViewInformation { get; set; }

                public override object ClientSettings =>
                    new
                    {
                        AllowViewAll = this.AllowViewAll ? 1 : 0,
                        AllowClear = this.AllowClear ? 1 : 0,
                        AllowSave = this.AllowSave ? 1 : 0,
                        ViewAll = this.ViewAll ? 1 : 0,
                        ViewDiagnostics = this.ViewDiagnostics ? 1 : 0,
                        ViewErrors = this.ViewErrors ? 1 : 0,
                        ViewWarnings = this.ViewWarnings ? 1 : 0,
                        ViewInformation = this.ViewInformation ? 1 : 0
                    };
            }

            public sealed class StatisticsPanelSettings : PanelSettingsBase
            {
                /// <summary>
                /// Uses only the base members: Enabled, SeqNo and the client name taken from the
                /// class name.
                /// </summary>
                public StatisticsPanelSettings()
                {
                }
            }

            public sealed class ErrorsPanelSettings : PanelSettingsBase
            {
                public ErrorsPanelSettings()
                {
                }
            }

            public sealed class AdminPanelSettings : PanelSettingsBase
            {
                public AdminPanelSettings()
                {
                }
            }
        }
    }
}
