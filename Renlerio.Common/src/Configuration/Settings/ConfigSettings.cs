/*
 * Defines a tree of settings objects for the site as a whole, the configurator (CPQ), the user
 * interface, imaging and services, plus a root ConfigSettings that builds its Site, Log and
 * Diagnostics groups from named sections of a ConfigData source. Most properties have internal
 * setters, so only the declaring assembly and its friends assign them and everyone else reads
 * them. A few members compute from the stored values: ConfigurationForwardingSettings folds its
 * values into a version hash, OptionSortOrderSettings parses a comma-separated sort string,
 * ActionPanelsSettings lists and filters panels for the current request's browser, and
 * DialogsSettings resolves each dialog's display mode and placement by falling back from dialog to
 * container to fixed defaults.
 */
using System;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Configuration.Settings
{
    /// <summary>
    /// Site-wide values plus four nested groups, CPQ, Imaging, UserInterface and Services. Every
    /// property here has an internal setter, and nothing in this class fills the groups, so each
    /// group stays null until it is assigned.
    /// </summary>
    public class SiteSettings : IConfigSettingsImpl
    {
        /// <summary>
        /// The primary setting that determines how the Renlerio Website will behave in a given environment.
        /// </summary>
        public SiteDeploymentMode DeploymentMode { get; internal set; }

        public SiteOperatingMode OperatingMode { get; internal set; }

        public string DocumentVersion { get; internal set; } // e.g. v1.0.0

        public string EnvironmentName { get; internal set; } // e.g. "Dev", "Test", "Prod", etc. Populated by application config or environment variable under certain conditions.

        public int KeepAliveInterval { get; internal set; } // Interval in seconds. Specifies the duration of time from last Ping to consider the user as having "abandoned" a session.

        public CPQSettings CPQ { get; internal set; }

        public ImagingSettings Imaging { get; internal set; }

        public UserInterfaceSettings UserInterface { get; internal set; }

        public ServicesSettings Services { get; internal set; }

        /// <summary>
        /// Configurator behaviour flags and limits, with nested groups for forwarding, functions,
        /// stylesheets and scripts. No setter here checks its value.
        /// </summary>
        public sealed class CPQSettings : IConfigSettingsImpl
        {
            public bool MultipleConfigurations { get; internal set; }

            public bool RetainConfigStateOnClose { get; internal set; }

            public bool ForceModelSelection { get; internal set; }

            public bool IncludeEmptySeries { get; internal set; }

            public bool UseCustomModelSelector { get; internal set; }

            public string PreferredPublishSet { get; internal set; }

            public string PreferredPublishSetTitle { get; internal set; }

            public DebugIdInclusion DebugIds { get; internal set; }

            //
            // Sets the level at which objects loaded into memory that are only meant to be "read-only" are treated.
            public ReadOnlyLoadBehavior ReadOnlyLoadBehavior { get; internal set; }

            public OptionSortOrderSettings DefaultOptionSortOrder { get; internal set; }

            public IgnoreStartEndDates IgnoreStartEndDates { get; internal set; }

            public bool SaveLegacyConfigurationData { get; internal set; }

            /// <summary>
            /// Stored as given with no range check, so zero or a negative number passes through,
            /// and so does each of the other integer limits in this class.
            /// </summary>
            public int MaxConfigDepth { get; internal set; }

            public int RecalcMaxIterations { get; internal set; }

            public int RecalcMaxDepth { get; internal set; }

            public BatchOption BatchOption { get; internal set; }

            public bool AutoDraftMode { get; internal set; }

            public AllowConfigLock AllowConfigLock { get; internal set; }

            /// <summary>
            /// Like the other limits, this is not clamped here, so a zero or negative size reaches
            /// whatever reads it.
            /// </summary>
            public int MaxUndoHistorySize { get; internal set; }

            public NestedConfigRecalcMethodology NestedConfigRecalcMethodology { get; internal set; }

            public ConfigurationForwardingSettings ConfigurationForwarding { get; internal set; }

            public FunctionSettings Functions { get; internal set; }

            public StylesheetsSettings Stylesheets { get; internal set; }

            public ScriptsSettings Scripts { get; internal set; }

            public bool EnableConfigImport { get; internal set; }

            public bool EnableConfigImportInitiallyIgnoreInvalidConfigs { get; internal set; }

            public int ConcurrentConfigLockTimeout { get; internal set; }

            public ConcurrentConfigLockMode ConcurrentConfigLockMode { get; internal set; }

            public bool ZeroBasedConfig { get; internal set; }

            public ConfigSnapshotMode SnapshotMode { get; internal set; }

            public ModelChangeBehavior DefaultModelChangeBehavior { get; internal set; }

            /// <summary>
            /// Four values that together decide configuration forwarding. GetVersion reduces them
            /// to one number so that two instances can be compared cheaply.
            /// </summary>
            public sealed class ConfigurationForwardingSettings : IConfigSettingsImpl
            {
                public ForwardingPolicy Policy { get; internal set; }

                /// <summary>
                /// Enters GetVersion as a raw int, while the other three values enter through their
                /// GetHashCode.
                /// </summary>
                public int X { get; internal set; }

                public PolicyCondition Condition { get; internal set; }

                public SupplementalConfigurationBehavior SupplementalConfigurationBehavior { get; internal set; }

                /// <summary>
                /// Starts from Policy's hash and chains the Rehash extension with X, then with the
                /// hashes of Condition and SupplementalConfigurationBehavior, and takes the final
                /// GetHashCode. Equal inputs give equal versions. Different inputs usually give
                /// different versions, but because the result is a hash it cannot promise to.
                /// </summary>
                public int GetVersion()
                {
                    return Policy.GetHashCode()
                        .Rehash(X)
                        .Rehash(Condition.GetHashCode())
                        .Rehash(SupplementalConfigurationBehavior.GetHashCode())
                        .GetHashCode();
                }
            }

            /// <summary>
            /// Settings for functions, holding the Avalara tax group and a cache duration stored as
            /// a float.
            /// </summary>
            public sealed class FunctionSettings : IConfigSettingsImpl
            {
                public AvalaraSettings Avalara { get; internal set; }

                public float GlobalCacheDuration { get; internal set; }

                /// <summary>
                /// Avalara tax service settings. Unlike most groups here, every property has a
                /// public setter, so any code can change them. Clone lets a caller change a copy
                /// without touching the shared instance.
                /// </summary>
                public sealed class AvalaraSettings : IConfigSettingsImpl
                {
                    public bool EnableTaxCalculation { get; set; }

                    public bool DisableDocCommit { get; set; }

                    public string AccountNo { get; set; }

                    public string LicenseKey { get; set; }

                    public string ServiceUrl { get; set; }

                    /// <summary>Seconds the tax service may take to answer a request.</summary>
                    public int RequestTimeout { get; set; } = 300;

                    public string CompanyCode { get; set; }

                    public string OriginAddress1 { get; set; }

                    public string OriginAddress2 { get; set; }

                    public string OriginAddress3 { get; set; }

                    public string OriginCity { get; set; }

                    public string OriginRegion { get; set; }

                    public string OriginPostalCode { get; set; }

                    public string OriginCountry { get; set; }

                    /// <summary>
                    /// MemberwiseClone copies every field. All of them are strings, bools or ints,
                    /// so assigning a property on the copy leaves the original unchanged. For
                    /// example, setting the copy's ServiceUrl does not alter the source's
                    /// ServiceUrl.
                    /// </summary>
                    public AvalaraSettings Clone()
                    {
                        return (AvalaraSettings)this.MemberwiseClone();
                    }
                }
            }

            /// <summary>
            /// An immutable pair of a URL and its UrlType, fixed by the constructor. No argument is
            /// checked, so a null Url is kept as is.
            /// </summary>
            public class UrlResource
            {
                public UrlResource(string url, UrlType urlType)
                {
                    this.Url = url;
                    this.UrlType = urlType;
                }

                public string Url { get; }

                public UrlType UrlType { get; }
            }

            /// <summary>
            /// An ordered list of option sort properties that can be enumerated directly. The
            /// string constructor leaves SortOrder null when the parser finds nothing, for example
            /// for a blank string or a string with no known property name.
            /// </summary>
            public sealed class OptionSortOrderSettings : IConfigSettingsImpl, System.Collections.Generic.IEnumerable<Configurator.OptionSortProperty>
            {
                public OptionSortOrderSettings(System.Collections.Generic.IList<Configurator.OptionSortProperty> sortProperties)
                {
                    this.SortOrder = sortProperties;
                }

                public OptionSortOrderSettings(string optionSortOrderStr)
                {
                    this.SortOrder = ParseOptionSortOrderString(optionSortOrderStr);
                }

                public System.Collections.Generic.IList<Configurator.OptionSortProperty> SortOrder { get; internal set; }

                /// <summary>
                /// Splits the text on commas and turns each fragment into one OptionSortProperty,
                /// then renumbers every SortProperty entry from 1 in ascending order of the number
                /// written after it. It returns null for blank input or when no fragment matches.
                /// Each SortProperty number may appear only once, because a repeat such as
                /// "SortProperty1,SortProperty1 DESC" makes SortedDictionary.Add throw
                /// ArgumentException.
                /// </summary>
                public static System.Collections.Generic.IList<Configurator.OptionSortProperty> ParseOptionSortOrderString(string optionSortOrderStr)
                {
                    if (string.IsNullOrWhiteSpace(optionSortOrderStr))
                        return null;
                    System.Collections.Generic.List<Configurator.OptionSortProperty> sortOrderProperties = new System.Collections.Generic.List<Configurator.OptionSortProperty>();
                    // Maps each written SortProperty number to that entry's position in
                    // sortOrderProperties. Being sorted by key, it later hands out the new indexes
                    // in numeric order.
                    System.Collections.Generic.SortedDictionary<int, int> unestablishedSortPropIndexes = new System.Collections.Generic.SortedDictionary<int, int>();

                    string[] sortFragments = optionSortOrderStr.Split(new char[] { ',' });
                    for (int i = 0; i < sortFragments.Length; i++)
                    {
                        // string.Contains is ordinal and case-sensitive, so only an upper-case
                        // "DESC" anywhere in the fragment gives Descending. "desc", "ASC" or no
                        // keyword at all gives Ascending.
                        Configurator.OptionSortDirection direction = sortFragments[i].Contains("DESC") ?
                            Configurator.OptionSortDirection.Descending : Configurator.OptionSortDirection.Ascending;

                        // Tries the enum names in declaration order and takes the first one found
                        // inside the fragment. A name that is part of another name can therefore
                        // capture a fragment meant for the longer one. A fragment that contains no
                        // name is dropped.
                        foreach (Configurator.OptionSortOrderProperty prop in Enum.GetValues(typeof(Configurator.OptionSortOrderProperty)))
                        {
                            if (sortFragments[i].Contains(prop.ToString()))
                            {
                                // SortProperty fragments carry a number, which is recovered by
                                // removing the name and both direction keywords and trimming what
                                // is left. For example, "SortProperty3 DESC" leaves "3".
                                if (prop == Configurator.OptionSortOrderProperty.SortProperty)
                                {
                                    string suffix = sortFragments[i]
                                        .Replace(Configurator.OptionSortOrderProperty.SortProperty.ToString(), string.Empty)
                                        .Replace("ASC", string.Empty)
                                        .Replace("DESC", string.Empty)
                                        .Trim();

                                    // When the remainder does not parse, the loop moves on to the
                                    // next enum name instead of breaking, so the fragment is
                                    // either matched by a later name or dropped.
                                    if (!int.TryParse(suffix, out int sortPropertyIndex))
                                        continue;

                                    // Remembers where this entry sits in the list so that the
                                    // renumbering pass can find it by its written number.
                                    unestablishedSortPropIndexes.Add(int.Parse(suffix), sortOrderProperties.Count);
                                    sortOrderProperties.Add(new Configurator.OptionSortProperty(prop, direction, sortPropertyIndex));
                                }
                                else
                                {
                                    // Properties other than SortProperty use -1 as their index,
                                    // and the renumbering pass leaves them alone.
                                    sortOrderProperties.Add(new Configurator.OptionSortProperty(prop, direction, -1));
                                }
                                // Stops at the first matching name, so a fragment adds at most one
                                // entry.
                                break;
                            }
                        }
                    }

                    //
                    // First establish sort order index for any redundant definitions of the sort properties (i.e. SortProp1, SortProp2...)
                    int establishedSortPropIndex = 1;
                    // Walks the written numbers from smallest to largest and gives each one the
                    // next index from 1, which closes any gaps. For example, "SortProperty7
                    // DESC,SortProperty3" yields entries in the written order, with indexes 2
                    // (Descending) and 1 (Ascending).
                    foreach (var unestablishedSortPropIndex in unestablishedSortPropIndexes)
                    {
                        sortOrderProperties[unestablishedSortPropIndex.Value].SortPropertyIndex = establishedSortPropIndex;
                        establishedSortPropIndex++;
                    }

                    // Returns null rather than an empty list, so callers see the same result for
                    // empty input and for input that matched nothing.
                    return sortOrderProperties.Count > 0 ? sortOrderProperties : null;
                }

                /// <summary>
                /// An iterator, so SortOrder is read only when enumeration starts, and items come
                /// out in list order.
                /// </summary>
                public System.Collections.Generic.IEnumerator<Configurator.OptionSortProperty> GetEnumerator()
                {
                    foreach (var sortOrderProp in this.SortOrder)
                    {
                        yield return sortOrderProp;
                    }
                }

                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return this.GetEnumerator();
                }
            }

            /// <summary>
            /// Stylesheet URLs plus an AutoLoadAll flag. Enumerating the object walks the
            /// Stylesheets array in order.
            /// </summary>
            public sealed class StylesheetsSettings : IConfigSettingsImpl, System.Collections.Generic.IEnumerable<UrlResource>
            {
                public bool AutoLoadAll { get; internal set; }

                public UrlResource[] Stylesheets { get; internal set; }

                public System.Collections.Generic.IEnumerator<UrlResource> GetEnumerator()
                {
                    foreach (var stylesheet in this.Stylesheets)
                    {
                        yield return stylesheet;
                    }
                }

                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }
            }

            /// <summary>
            /// Script URLs plus an AutoLoadAll flag. Enumerating the object walks the Scripts array
            /// in order, the same way StylesheetsSettings does.
            /// </summary>
            public sealed class ScriptsSettings : IConfigSettingsImpl, System.Collections.Generic.IEnumerable<UrlResource>
            {
                public bool AutoLoadAll { get; internal set; }

                public UrlResource[] Scripts { get; internal set; }

                public System.Collections.Generic.IEnumerator<UrlResource> GetEnumerator()
                {
                    foreach (var script in this.Scripts)
                    {
                        yield return script;
                    }
                }

                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }
            }
        }

        /// <summary>
        /// User interface settings. Theme and AllowMobileClientTheme have public setters, so any
        /// code can change them, while every other property here is set internally.
        /// </summary>
        public sealed class UserInterfaceSettings : IConfigSettingsImpl
        {
            public string Theme { get; set; }

            public bool AllowMobileClientTheme { get; set; }

            public string SelectConfigurationXslt { get; internal set; }

            public string RecalculateXslt { get; internal set; }

            public bool ShowPageTitle { get; internal set; }

            public bool AutoFocus { get; internal set; }

            public bool UserTimeZoneDeviceOverride { get; internal set; }

            public bool AutoDisplayLists { get; internal set; }

            public bool AutoSortPopupOptions { get; internal set; }

            public EmptyPopupCategoryDisplayMode EmptyPopupCategoryDisplayMode { get; internal set; }

            public DialogsSettings Dialogs { get; internal set; }

            public PinRegionsSettings PinRegions { get; internal set; }

            public PopoutCategoriesSettings PopoutCategories { get; internal set; }

            public TransitionSettings Transition { get; internal set; }

            public StatusBarSettings StatusBar { get; internal set; }

            public ToolBarSettings ToolBar { get; internal set; }

            public CategoryBarSettings CategoryBar { get; internal set; }

            public ActionPanelsSettings ActionPanels { get; internal set; }

            /// <summary>
            /// The initial state and location shared by the action panels, plus one settings object
            /// per panel.
            /// </summary>
            public sealed class ActionPanelsSettings : IConfigSettingsImpl
            {
                public ActionPanelState InitialState { get; internal set; }

                public ActionPanelLocation InitialLocation { get; internal set; }

                public SearchActionPanelSettings Search { get; internal set; }

                public MessagesActionPanelSettings Messages { get; internal set; }

                /// <summary>
                /// Always yields Search first and Messages second, including a panel that is null.
                /// The position in this sequence is the index that GetPanelByIndex uses.
                /// </summary>
                public System.Collections.Generic.IEnumerable<ActionPanelSettingsBase> EnumPanels()
                {
                    yield return Search;
                    yield return Messages;
                }

                /// <summary>
                /// A negative index gives null without enumerating. Index 0 gives Search, 1 gives
                /// Messages, and 2 or more gives null through FirstOrDefault.
                /// </summary>
                public ActionPanelSettingsBase GetPanelByIndex(int index)
                {
                    if (index < 0) return null;
                    return EnumPanels().Skip(index).FirstOrDefault();
                }

                /// <summary>
                /// Checks the browser of the current request before the settings. An unknown
                /// browser, or any IE version below IE9 by BrowserType ordering, gives false. So
                /// does InitialState None. Otherwise the result is true when at least one listed
                /// panel is Enabled.
                /// </summary>
                public bool HasPanelsToDisplay()
                {
                    Web.BrowserType browserType = Web.ClientBrowser.GetCurrentRequestBrowser();
                    if (browserType == Web.BrowserType.Unknown) return false;
                    if ((Web.ClientBrowser.IsIE(browserType) && browserType < Web.BrowserType.IE9)) return false;
                    if (this.InitialState == ActionPanelState.None) return false;
                    return EnumPanels().Any(p => p.Enabled);
                }

                /// <summary>
                /// Messages panel settings, which add the auto-open and auto-close flags to the
                /// base fields.
                /// </summary>
                public sealed class MessagesActionPanelSettings : ActionPanelSettingsBase
                {
                    public bool AutoOpen { get; internal set; }

                    public bool AutoClose { get; internal set; }

                    /// <summary>
                    /// The anonymous object takes its member names from the property names, so
                    /// renaming a property here changes the shape of ClientSettings.
                    /// </summary>
                    public override object ClientSettings => new { ClientActionPanelName, Enabled, SeqNo, AutoOpen, AutoClose };
                }

                /// <summary>
                /// Search panel settings, which add the ActiveSearch flag to the base fields.
                /// </summary>
                public sealed class SearchActionPanelSettings : ActionPanelSettingsBase
                {
                    public bool ActiveSearch { get; internal set; }

                    public override object ClientSettings => new { ClientActionPanelName, Enabled, SeqNo, ActiveSearch };
                }
            }

            /// <summary>
            /// Base for every action panel, providing the Enabled flag, the sequence number and a
            /// client-facing name and settings object.
            /// </summary>
            public abstract class ActionPanelSettingsBase : IConfigSettingsImpl
            {
                protected ActionPanelSettingsBase() { }

                public virtual bool Enabled { get; internal set; }

                public int SeqNo { get; internal set; }

                /// <summary>
                /// Built from the runtime type, so each subclass gets its own name without
                /// overriding this property, and renaming a subclass changes the value.
                /// </summary>
                public string ClientActionPanelName
                {
                    get
                    {
                        // e.g. "SearchActionPanelSettings" to "searchActionPanelSettings"
                        return GetType().Name.First().ToString().ToLowerInvariant() + GetType().Name.Substring(1);
                    }
                }

                /// <summary>
                /// Subclasses override this to add their own fields, and they repeat the three base
                /// members themselves.
                /// </summary>
                public virtual object ClientSettings => new { ClientActionPanelName, Enabled, SeqNo };
            }

            public class TransitionSettings : IConfigSettingsImpl
            {
                public TransitionType Type { get; internal set; }
            }

            public class PinRegionsSettings : IConfigSettingsImpl
            {
                public TopPinRegionSettings TopPinRegion { get; internal set; }

                public UserPinRegionSettings UserPinRegion { get; internal set; }

                public BottomPinRegionSettings BottomPinRegion { get; internal set; }
            }

            /// <summary>
            /// Size limits for a pin region. Nothing checks that MinSize is at most DefaultSize and
            /// DefaultSize at most MaxSize.
            /// </summary>
            public abstract class PinRegionSettingsBase : IConfigSettingsImpl
            {
                protected PinRegionSettingsBase() { }

                public PinRegionSizeMode SizeMode { get; internal set; }

                public float MinSize { get; internal set; }

                public float MaxSize { get; internal set; }

                public float DefaultSize { get; internal set; }
            }

            /// <summary>
            /// The top, user and bottom regions add no members and differ from one another only by
            /// type.
            /// </summary>
            public class TopPinRegionSettings : PinRegionSettingsBase { }

            public class UserPinRegionSettings : PinRegionSettingsBase { }

            public class BottomPinRegionSettings : PinRegionSettingsBase { }

            public class CategoryBarSettings : IConfigSettingsImpl
            {
                public CategoryBarStyle Style { get; internal set; }

                public CategoryBarDisplayMode DisplayMode { get; internal set; }

                public CategoryBarState InitialState { get; internal set; }

                public bool IndicateSelections { get; internal set; }

                public CategoryBarClickBehavior ClickBehavior { get; internal set; }

                public bool ShowBranding { get; internal set; }
                public bool AllowFilter { get; internal set; }

                public bool AutoCollapsePreviousGroup { get; internal set; }
            }

            /// <summary>
            /// Container-level dialog defaults plus one settings object per dialog kind.
            /// CalcDisplayMode and CalcPlacement resolve a dialog's values against these defaults.
            /// </summary>
            public class DialogsSettings : IConfigSettingsImpl
            {
                /// <summary>
                /// The final fallback placement, giving a 50px inset on every side.
                /// </summary>
                public const string DefaultOverlayPlacementString = "top:50px; right:50px; bottom:50px; left:50px;";

                /// <summary>
                /// Ignores displayMode and returns the same constant for every mode.
                /// </summary>
                private static string getDefaultPlacement(DialogDisplayMode displayMode)
                {
                    return DefaultOverlayPlacementString;
                }

                /// <summary>
                /// Uses the dialog's own mode unless the dialog is null or its mode is None, then
                /// the container's mode unless that is None too, and finally Overlay. For example,
                /// a null dialog with a container mode of None gives Overlay.
                /// </summary>
                public DialogDisplayMode CalcDisplayMode(DialogSettingsBase dialog)
                {
                    return dialog != null && dialog.DisplayMode != DialogDisplayMode.None ? dialog.DisplayMode
                        : (this.DisplayMode != DialogDisplayMode.None ? this.DisplayMode : DialogDisplayMode.Overlay);
                }

                /// <summary>
                /// A null dialog, or a dialog whose Placement equals "Default", defers to the
                /// container. A container Placement of "Default" in turn defers to the constant. A
                /// null or empty result from either level also becomes the constant. For example, a
                /// dialog with "Default" inside a container holding "top:0;" gives "top:0;".
                /// </summary>
                public string CalcPlacement(DialogSettingsBase dialog)
                {
                    string placement = dialog == null || dialog.Placement.AreEqual("Default") ? 
                        (this.Placement.AreEqual("Default") ? getDefaultPlacement(this.CalcDisplayMode(dialog)) : this.Placement) : dialog.Placement;
                    if (string.IsNullOrEmpty(placement))
                        placement = getDefaultPlacement(this.CalcDisplayMode(dialog));
                    return placement;
                }

                public DialogDisplayMode DisplayMode { get; internal set; }

                public string Placement { get; internal set; }

                public OptionPickerDialogSettings OptionPickerDialog { get; internal set; }

                public ListPickerDialogSettings ListPickerDialog { get; internal set; }

                public MessageDialogSettings MessageDialog { get; internal set; }

                public QuickViewDialogSettings QuickViewDialog { get; internal set; }

                public ComparisonDialogSettings ComparisonDialog { get; internal set; }

                public UploaderDialogSettings UploaderDialog { get; internal set; }

                public ConfigHierarchyDialogSettings ConfigHierarchyDialog { get; internal set; }
            }

            /// <summary>
            /// Per-dialog overrides. A DisplayMode of None or a Placement of "Default" defers to
            /// DialogsSettings.
            /// </summary>
            public abstract class DialogSettingsBase : IConfigSettingsImpl
            {
                protected DialogSettingsBase() { }

                public DialogDisplayMode DisplayMode { get; internal set; }

                public string Placement { get; internal set; }
            }

            /// <summary>
            /// No members of its own, so only the base DisplayMode and Placement apply. The same
            /// holds for ListPickerDialogSettings and ConfigHierarchyDialogSettings.
            /// </summary>
            public class OptionPickerDialogSettings : DialogSettingsBase
            {
            }

            public class ListPickerDialogSettings : DialogSettingsBase
            {
            }

            /// <summary>
            /// Message dialog settings, covering ID display, the initial error filter and the
            /// nested message settings.
            /// </summary>
            public class MessageDialogSettings : DialogSettingsBase
            {
                public bool ShowOptionIds { get; internal set; }

                public bool ShowRuleIds { get; internal set; }

                public bool InitialErrorFilter { get; internal set; }

                public MessageSettings MessageSettings { get; internal set; }
            }

            public class QuickViewDialogSettings : DialogSettingsBase
            {
                public string QuickViewXslt { get; internal set; }

                public string BomXslt { get; internal set; }
            }

            /// <summary>
            /// Comparison dialog settings. Each Has property is true for any non-empty string,
            /// including one that is only whitespace.
            /// </summary>
            public class ComparisonDialogSettings : DialogSettingsBase
            {
                public string SummaryXslt { get; internal set; }

                public bool SummarizeBeforePreCompare { get; internal set; }

                public bool HasSummaryXslt => !string.IsNullOrEmpty(this.SummaryXslt);

                public string CustomComparePage { get; internal set; }

                public bool HasCustomComparePage => !string.IsNullOrEmpty(this.CustomComparePage);
            }

            public class UploaderDialogSettings : DialogSettingsBase
            {
                public bool PreventUploadWithInvalidListValues { get; internal set; }

                public bool IgnoreInvalidListValues { get; internal set; }
            }

            public class ConfigHierarchyDialogSettings : DialogSettingsBase
            {
            }

            /// <summary>
            /// Popout category settings, with separate modal and non-modal groups.
            /// </summary>
            public class PopoutCategoriesSettings : IConfigSettingsImpl
            {
                public string Title { get; internal set; }

                public bool ShowStatusBar { get; internal set; }

                public ModalSettings Modal { get; internal set; }

                public NonModalSettings NonModal { get; internal set; }

                public class ModalSettings : IConfigSettingsImpl
                {
                    public string Title { get; internal set; }
                    public string Placement { get; internal set; }
                }

                public class NonModalSettings : IConfigSettingsImpl
                {
                    public string Title { get; internal set; }

                    public NonModalPopOutMode Mode { get; internal set; }

                    public int Width { get; internal set; }

                    public int Height { get; internal set; }
                }
            }

            /// <summary>
            /// Toolbar button visibility, the save button behaviour and the postback status delay.
            /// The delay is stored without any range check.
            /// </summary>
            public class ToolBarSettings : IConfigSettingsImpl
            {
                public bool ShowBranding { get; internal set; }

                public bool ShowSeriesModelInfo { get; internal set; }

                public bool ShowBomViewButton { get; internal set; }

                public bool ShowPrintButton { get; internal set; }

                public bool ShowFeedbackButton { get; internal set; }

                public bool ShowFixErrorsButton { get; internal set; }

                public bool ShowSaveButtonOnChildConfig { get; internal set; }

                public bool ShowSaveButtonWithoutIntegration { get; internal set; }

                public bool ShowSaveAndDuplicateButton { get; internal set; }

                public int PostbackStatusDelay { get; internal set; }

                public SaveButtonBehavior SaveButtonBehavior { get; internal set; }
            }

            /// <summary>
            /// Controls whether the status bar shows the version and the current time zone.
            /// </summary>
            public class StatusBarSettings : IConfigSettingsImpl
            {
                public bool ShowVersion { get; internal set; }

                public bool ShowCurrentTimeZone { get; internal set; }
            }
        }

        /// <summary>
        /// Says where images are rendered, through which service URL and on which device.
        /// </summary>
        public sealed class ImagingSettings : IConfigSettingsImpl
        {
            public ImageRenderingSource RenderingSource { get; internal set; }

            public string RenderingServiceUrl { get; internal set; }

            public ImageRenderingDevice RenderingDevice { get; internal set; }
        }

        /// <summary>
        /// Settings for the web configurator and publisher services.
        /// </summary>
        public sealed class ServicesSettings : IConfigSettingsImpl
        {
            public WebConfiguratorSettings WebConfigurator { get; internal set; }

            public PublisherSettings Publisher { get; internal set; }

            /// <summary>
            /// Publisher Service settings.
            /// </summary>
            public class PublisherSettings : IConfigSettingsImpl
            {
                /// <summary> Empty when the URL is built from the current request. </summary>
                public string PublisherServiceUrl { get; internal set; }

                /// <summary> True when the site asks the Publisher Service for the publish queue. </summary>
                public bool PublisherServiceReference { get; internal set; }
            }

            /// <summary>
            /// Web configurator service settings, covering whether it is enabled, whether
            /// unauthenticated connections are allowed, and how it authenticates to the query
            /// database.
            /// </summary>
            public class WebConfiguratorSettings : IConfigSettingsImpl
            {
                public bool Enabled { get; internal set; }

                public bool AcceptsUnauthenticatedConnections { get; internal set; }

                public QueryDbAuthMode QueryDbAuthMode { get; internal set; }
            }
        }

    }

    /// <summary>
    /// The root settings object, built once from a ConfigData source. Its three groups are
    /// read-only afterwards.
    /// </summary>
    public class ConfigSettings
    {
        /// <summary>
        /// Each name serves both as the ConfigData lookup key in the constructor and as the
        /// attribute argument on its property, so changing a constant changes both together.
        /// </summary>
        private const string SECTION_SITE = "site";
        private const string SECTION_LOG = "log";
        private const string SECTION_DIAGNOSTICS = "diagnostics";

        /// <summary>
        /// Reads the site, log and diagnostics sections in that order and passes factorOverrides
        /// unchanged to each CreateSettings. If any lookup or build throws, the constructor fails
        /// and no instance exists.
        /// </summary>
        public ConfigSettings(bool factorOverrides, ConfigData configSource)
        {
            this.Site = configSource.Get<SiteSection>(SECTION_SITE).CreateSettings(factorOverrides);
            this.Log = configSource.Get<LogSection>(SECTION_LOG).CreateSettings(factorOverrides);
            this.Diagnostics = configSource.Get<DiagnosticsSection>(SECTION_DIAGNOSTICS).CreateSettings(factorOverrides);
            // Taken after all three groups are built, so it marks when the settings became
            // complete, in UTC.
            this.CreateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Set only in the constructor and never changed, so it can be compared to tell how old an
        /// instance is.
        /// </summary>
        public DateTime CreateTime { get; }

        /// <summary>
        /// All misc site-wide settings that pertain to this particular website.
        /// Optionally affects all contexts in which this code is used.
        /// </summary>
        [SettingsSection(typeof(SiteSection), SECTION_SITE)]
        [SettingsEditorInfo("Site", "Settings that pertain to the Renlerio Website as a whole.")]
        [WebOnlySetting(true)]
        public SiteSettings Site { get; }

        /// <summary>
        /// Settings related to how and what status of the application should be logged on various events
        /// </summary>
        [SettingsSection(typeof(LogSection), SECTION_LOG)]
        [SettingsEditorInfo("Log", "Settings that pertain to logging and reporting of errors, diagnostic information, and the like.")]
        public LogSettings Log { get; }

        /// <summary>
        /// Applicable global diagnostics settings.
        /// </summary>
        [SettingsSection(typeof(DiagnosticsSection), SECTION_DIAGNOSTICS)]
        [SettingsEditorInfo("Diagnostics", "Settings that pertain to debugging and diagnostics across all Renlerio utilities and applications.")]
        public DiagnosticsSettings Diagnostics { get; }
    }
}
