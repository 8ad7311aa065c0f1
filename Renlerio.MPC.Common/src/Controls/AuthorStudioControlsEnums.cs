using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Controls
{
    /// <summary>
    /// Paging location
    /// </summary>
    public enum CatPagingLocation
    {
        /// <summary>
        /// Numbers start at zero and are stored as integers; keep the order when adding values.
        /// </summary>
        None, //when we save in db we maintain the same int (min zero)
        /// <summary>
        /// Paging controls above the list.
        /// </summary>
        Top,
        /// <summary>
        /// Paging controls below the list.
        /// </summary>
        Bottom,
        /// <summary>
        /// Paging controls at both ends.
        /// </summary>
        Both,
        Header = Top,
        Footer = Bottom,
        BottomRight = Footer | 4
    }

    /// <summary>
    /// Paging mechanism
    /// </summary>
    public enum CatPagingMechanism
    {
        /// <summary>
        /// Uses the built-in paging.
        /// </summary>
        Default,
        /// <summary>
        /// Pages by a fixed item count.
        /// </summary>
        PageSize,
        NextPrevious,
        BasicNumbers,
        Ribbons,
        LoadAllStatic,
        LoadAllDynamic,
        FoliageViewOnly,
        AdsViewOnly
    }

    /// <summary>
    /// InputHelperType
    /// </summary>
    public enum InputHelperType
    {
        /// <summary>
        /// None
        /// </summary>
        [EnumDisplay("None")]
        None = 0,
        /// <summary>
        /// Picker
        /// </summary>
        [EnumDisplay("Picker", 1)]
        Picker,
        /// <summary>
        /// CustomDialog
        /// </summary>
        [EnumDisplay("Custom Dialog", 2)]
        CustomDialog,
        /// <summary>
        /// Revert
        /// </summary>
        [EnumDisplay("Revert", 3)]
        Revert,
        /// <summary>
        /// Reset
        /// </summary>
        [EnumDisplay("Reset", 4)]
        Reset,
        [EnumDisplay("JavaScript", 5)]
        JavaScript
    }

    /// <summary>
    /// Where a list's options come from; the numbers are saved, so keep the order.
    /// </summary>
    public enum OptionQuerySourceType
    {
        /// <summary>
        /// OptionQuery
        /// </summary>
        [EnumDisplay("Option Query")]
        OptionQuery = 0,
        /// <summary>
        /// Property
        /// </summary>
        [EnumDisplay("Property", 1)]
        Property
    }

    /// <summary>
    /// Property list display mode
    /// </summary>
    public enum PropertyListDisplayMode
    {
        /// <summary>
        /// Shows list values in a dropdown.
        /// </summary>
        Dropdown,
        /// <summary>
        /// Shows list values in a picker dialog.
        /// </summary>
        Picker,
        /// <summary>
        /// Shows list values on a slider.
        /// </summary>
        Slider,
        None
    }

    /// <summary>
    /// PropertyRangeDisplayMode
    /// </summary>
    public enum PropertyRangeDisplayMode
    {
        /// <summary>
        /// Typed entry within the range.
        /// </summary>
        Input,
        /// <summary>
        /// Slider across the range.
        /// </summary>
        Slider,
        None
    }

    /// <summary>
    /// PropertyRangeUpdateServer
    /// </summary>
    public enum PropertyRangeUpdateServer
    {
        /// <summary>
        /// Sends the value to the server only when the slider is released.
        /// </summary>
        [EnumDisplay("On Mouse Up")]
        OnMouseUp,
        /// <summary>
        /// Sends every change, which means more server round trips.
        /// </summary>
        [EnumDisplay("On Value Change")]
        OnValueChange,
        [EnumDisplay("On Blur")]
        OnBlur,
        [EnumDisplay("Upon Click")]
        UponClick
    }

    /// <summary>
    /// PropertyRangeValueMode
    /// </summary>
    public enum PropertyRangeValueMode
    {
        /// <summary>
        /// Visible
        /// </summary>
        Visible,
        /// <summary>
        /// Hidden
        /// </summary>
        Hidden,
        AlwaysVisible,
        Current,
    }

    /// <summary>
    /// VisualType
    /// </summary>
    public enum VisualType
    {
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// Color
        /// </summary>
        [EnumDisplay("Color")]
        Color,
        /// <summary>
        /// Image
        /// </summary>
        [EnumDisplay("Image")]
        Image
    }
}
