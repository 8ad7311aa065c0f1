namespace Renlerio.MPC.Common.Picker
{
    using System.Linq;
    using System.Xml.Serialization;
    using System.Xml.Schema;

    /// <summary>
    /// The names and values do not line up: MultiSelect holds "singopt". Code uses the constant
    /// names, so the string values are what is sent to the client.
    /// </summary>
    internal static class ClientSelMode
    {
        internal const string MultiOption = "multopt",
            MultiSelect = "singopt",
            SingleSelect = "solo";
    }

    /// <summary>
    /// None is -1 so that SqlStatement is 0.
    /// </summary>
    public enum DynamicQueryType
    {
        None = -1,
        SqlStatement,
        CrmWebService,
        SqlQuery = SqlStatement,
        CrmFetchQuery = CrmWebService
    }

    public interface IPickerStateData
    {
        PickerStateDataView GetDataView();
    }

    public enum IncompatibleOptionPickerBehavior
    {
        /// <summary>
        /// The default behavior specified by the picker type will be applied.
        /// </summary>
        Default,

        /// <summary>
        /// Incompatible options will be excluded from the options available to select.
        /// </summary>
        Exclude,

        /// <summary>
        /// Incompatible options will be included in the options available to select, but may not be currently selected. Hovering over them will lead to the IncompatConfigPicker.
        /// </summary>
        Include
    }

    /// <summary>
    /// BottomOfAll has no doc comment; its behavior is not described here.
    /// </summary>
    public enum IncompatibleOptionPickerPosition
    {
        /// <summary>
        /// Incompatible options will be grouped on the page in reverse hierarchical order.
        /// </summary>
        Interspersed,

        /// <summary>
        /// Incompatible options will be placed on the bottom of the page, grouped by categories in hierarchical order.
        /// </summary>
        BottomOfPage,

        BottomOfAll
    }

    /// <summary>
    /// Or is 0 here, but MatchBehavior puts And at 0, so do not cast between the two.
    /// </summary>
    public enum LogicalOp
    {
        Or,
        And
    }

    public enum MatchBehavior
    {
        And,
        Or
    }

    /// <summary>
    /// Explicit values suggest they are stored or passed as numbers; keep them.
    /// </summary>
    public enum PickerCacheInitAction
    {
        FullInitialization = 0,
        InitializeWithStatePreserved = 1,
        GetExisting = 2,
        InitializeRequired = FullInitialization
    }

    public enum PickerMappingBehavior
    {
        None,
        Default,
        ByName,
        Explicit
    }

    /// <summary>
    /// Member order fixes the numbers; add new types only at the end.
    /// </summary>
    public enum PickerType
    {
        List_Property,
        List_RuntimeCategory,
        Option_Global,
        Option_SingleCategory,
        Option_NamedSet,
        Option_Subset,
        InputHelper,
        ModelVariant,
        OptionQuery,
        ConfigPicker
    }

    public enum PickerUsage
    {
        Picker,
        CategorySearch
    }

    public enum SelectionDisplayOrder
    {
        /// <summary>
        /// Selections are displayed in the order in which they are listed in the category
        /// </summary>
        None,

        /// <summary>
        /// Options are displayed in the order in which they were selected
        /// </summary>
        Default,

        /// <summary>
        /// Selections are displayed in the reverse order of their selection
        /// </summary>
        Reverse,
        Hide,
        KeepOriginal = None,
        FilterOrder = None,
        SelectionOrderBeforeFiltering = Default
    }
}
