/*
 * Enums shared by configuration state management. They include flag sets for categories,
 * properties, overrides and auto-fix, and plain choice lists for pin and pop-out UI states,
 * formats, list types and creation results. Flag enums use one bit per member, with a few named
 * combinations. Several plain enums give one value more than one name; Enum.ToString then returns
 * only one of those names, so compare by value, not by name.
 */
using System;
using System.ComponentModel;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// All is 7; each mode is on when its bit is set, for example Live | Edit = 5.
    /// </summary>
    [Flags]
    public enum AutoFixBehavior
    {
        None = 0,
        Live = 1 << 0,
        Create = 1 << 1,
        Edit = 1 << 2,
        All = Live | Create | Edit
    }

    /// <summary>
    /// Eighteen single bits, 1 &lt;&lt; 0 through 1 &lt;&lt; 17, all within an int.
    /// </summary>
    [Flags]
    public enum CategoryFlags
    {
        None = 0,
        IsAlwaysRequired = 1 << 0,
        IsGlobalPopup = 1 << 1,
        IsConfigurable = 1 << 2,
        IsInRule = 1 << 3,
        IsMultiSelect = 1 << 4,
        IsMultiOption = 1 << 5,
        IsPrintable = 1 << 6,
        HideOptions = 1 << 7,
        HideHeading = 1 << 8,
        JoinPrevious = 1 << 9,
        UsesDirectPricing = 1 << 10,
        HasCalcDefaults = 1 << 11,
        HasMDefaults = 1 << 12,
        HasUploadDefinition = 1 << 13,
        AddReqdEvenIfExcl = 1 << 14,
        HasParentRef = 1 << 15,
        HasChildRef = 1 << 16,
        HasDynamicMinMaxRange = 1 << 17
    }

    /// <summary>
    /// Empty, None and Undefined all equal 0; the remaining values are explicit and non-sequential,
    /// so stored numbers must match them exactly and cannot be renumbered.
    /// </summary>
    public enum CategoryUsage
    {
        Empty = 0,
        None = 0,
        Undefined = 0,
        LineItem = 76,
        Material = 77,
        Assembly = 65,
        Operation = 79
    }

    public enum ChildConfigAutoCreateResult
    {
        Success = 0,
        AlreadyExists = 1,
        TooManySeriesModels = 2,
        ExcessiveDepth = 3,
        InvalidBehaviorFlag = 4,
        Error = 5
    }

    [Flags]
    public enum ChildConfigBehavior
    {
        None = 0,
        AllowUserCreate = 1 << 0,
        AutoCreateOnSelect = 1 << 1,
        /// <summary>
        /// Default is the same value as AllowUserCreate (1), so AutoCreateOnSelect is off unless
        /// its bit is added.
        /// </summary>
        Default = AllowUserCreate
    }

    public enum ConfigRestartBehavior
    {
        StartOver = 0,
        PreserveChanges = 1,
        RefreshState = 2,
        RefreshStateWithUserModelSelection = 3
    }

    [Flags]
    public enum ConfigState
    {
        None = 0,
        UserLocked = 1 << 0,
        /// <summary>
        /// All equals UserLocked, the only flag.
        /// </summary>
        All = UserLocked
    }

    public enum ConfigStep
    {
        Invalid = 0,
        SelectLineItem = 1,
        SelectSeries = 2,
        SelectModel = 3,
        Configure = 4
    }

    public enum ConfigurationSelectionScreenMode
    {
        Default = 0,
        Force = 1,
        NavToHome = 2,
        AddArtifact = 3,
        Reopen = 4
    }

    public enum DiagCacheKey
    {
        Rules = 0,
        Formulas = 1
    }

    public enum DynamicQueryType
    {
        RuntimeList = 0,
        Query = 1
    }

    public enum ExpMidpointRounding
    {
        /// <summary>
        /// EnumDisplay supplies the display text; the numbers follow System.MidpointRounding, where
        /// ToEven is 0 and AwayFromZero is 1.
        /// </summary>
        [EnumDisplay("To Even", 0)]
        ToEven = 0,
        [EnumDisplay("Away From Zero", 0)]
        AwayFromZero = 1
    }

    public enum GenericMasterObject
    {
        CustomAssemblyContext = 0,
        TooltipCache = 1,
        SavedConnectionCache = 2,
        RuntimeQueryCache = 3,
        ObjectLinkCache = 4,
        InboundPropDefaultsCache = 5,
        PriceListInfoCache = 6
    }

    public enum GlobalCacheKey
    {
        Formats = 0,
        PublishSets = 1,
        DatabaseCollation = 2,
        ConfigurableEntities = 3
    }

    public enum GraphClearOption
    {
        EntireTree = 0,
        ChildConfigurations = 1,
        Current = 2
    }

    /// <summary>
    /// Hide is 0, so HasFlag(Hide) is true for every value; Allow is 3, which includes Show's bit,
    /// so HasFlag(Show) is also true for Allow. Use equality when the exact behavior matters.
    /// </summary>
    [Flags]
    public enum IncompatOptionBehavior
    {
        Hide = 0,
        Show = 1,
        Allow = 3
    }

    /// <summary>
    /// Value 1 is a category that starts collapsed.
    /// </summary>
    public enum InitialPinState
    {
        Normal = 0,
        Collapsed = 1,
        PinnedTop = 2,
        PinnedBottom = 3,
        /// <summary> Pinned in the category bar, closed at first (listed before the others). </summary>
        PinClosed = 4,
        /// <summary> Pinned in the category bar, open at first. </summary>
        PinOpen = 5
    }

    public enum InitialPopOutState
    {
        Normal = 0,
        Hidden = 1,
        AutoShow = 2,
        Never = 3
    }

    /// <summary>
    /// None, Disabled, Standard and Ungrouped all share 0, so only Append and Merge are distinct
    /// from the default.
    /// </summary>
    public enum JoinBehavior
    {
        None = 0,
        Append = 1,
        Merge = 2,
        Disabled = None,
        Standard = None,
        Ungrouped = None
    }

    public enum ListInfoContentStructure
    {
        None = 0,
        SingleDimensional = 1,
        MultiDimensional = 2,
        Jagged = 3
    }

    public enum ListType
    {
        Standard = 0,
        Dependent = 1,
        Runtime = 2,
        External = 3,
        Internal = 4,
        Unknown = 5
    }

    public enum NamedBooleanFormat
    {
        General = 0,
        Graphical = 1,
        PropertyReference = 2,
        Custom = 3
    }

    public enum NamedNumberFormat
    {
        General = 0,
        Number = 1,
        Money = 2,
        DateTime = 3,
        WholeNumber = 4,
        Percentage = 5,
        Scientific = 6,
        Fraction = 7,
        TelephoneNumber = 8,
        PropertyReference = 9,
        Custom = 10
    }

    public enum NamedTextFormat
    {
        General = 0,
        TelephoneNumber = 1,
        HtmlElement = 2,
        PropertyReference = 3,
        CompositeImage = 4,
        Custom = 5
    }

    /// <summary>
    /// AsList (3) contains Overridable's bit, and InputSyncDependent (24) is InputSync's 8 plus 16,
    /// so testing for Overridable or InputSync also matches those combined values; List is another
    /// name for AsList.
    /// </summary>
    [Flags]
    public enum OverrideFlags
    {
        None = 0,
        Overridable = 1,
        AsList = 3,
        DisallowResetByRevert = 4,
        InputSync = 8,
        InputSyncDependent = 24,
        InputSyncConditional = 32,
        List = AsList
    }

    public enum PercentPattern
    {
        Space = 0,
        NoSpace = 1
    }

    public enum PinOption
    {
        Disallow = 0,
        Allow = 1,
        Always = 2
    }

    public enum PinState
    {
        Pinned = 0,
        Unpinned = 1
    }

    public enum PopOutOption
    {
        Disallow = 0,
        Allow = 1,
        Always = 2
    }

    public enum PopOutState
    {
        Docked = 0,
        Popped = 1,
        Hidden = 2
    }

    /// <summary>
    /// ConfigReadOnly is both lock bits together, value 3.
    /// </summary>
    [Flags]
    public enum PreferredConfigState
    {
        Default = 0,
        ConfigLock = 1 << 0,
        GlobalLock = 1 << 1,
        ConfigReadOnly = ConfigLock | GlobalLock
    }

    /// <summary>
    /// Explicit non-sequential values, with Description attributes giving display text; Pricelist
    /// is a second name for PriceList.
    /// </summary>
    public enum PropertyAssignLevel
    {
        [Description("Category")]
        Category = 67,
        [Description("Sales Code")]
        SalesCode = 83,
        [Description("Model / Sales Code")]
        ModelSalesCode = 77,
        [Description("Price-List")]
        PriceList = 80,
        Pricelist = PriceList
    }

    /// <summary>
    /// String is another name for Text (0), and DateTime is 3 even though it is declared after
    /// String.
    /// </summary>
    public enum PropertyDataType
    {
        Text = 0,
        Number = 1,
        Boolean = 2,
        String = Text,
        DateTime = 3
    }

    /// <summary>
    /// Fifteen single-bit flags, 1 &lt;&lt; 0 through 1 &lt;&lt; 14, with None as 0.
    /// </summary>
    [Flags]
    public enum PropertyFlags
    {
        None = 0,
        IsRequired = 1 << 0,
        IsAlwaysHidden = 1 << 1,
        IsStatic = 1 << 2,
        IsPreviewable = 1 << 3,
        IsPrintable = 1 << 4,
        IsCalculated = 1 << 5,
        IsOverridable = 1 << 6,
        IsPriceListSpecific = 1 << 7,
        IsEditable = 1 << 8,
        PromptOnChange = 1 << 9,
        HasDisplayStateFormula = 1 << 10,
        IsConstant = 1 << 11,
        InputSync = 1 << 12,
        InputSyncCondition = 1 << 13,
        TextTemplate = 1 << 14
    }
}
