using Newtonsoft.Json;

namespace Renlerio.MPC.Common.Controls
{
    /// <summary>
    /// A category's display settings, stored as JSON with the category (Author Studio's paging
    /// editor writes it). Either part may be missing, and then its feature is off.
    /// </summary>
    public sealed class CategoryDisplaySettings
    {
        /// <summary>
        /// Used for categories without stored settings: no paging, no option reordering.
        /// </summary>
        public static readonly CategoryDisplaySettings None = new CategoryDisplaySettings();

        public CategoryPaging Paging { get; set; }

        public CategorySorting Sorting { get; set; }

        [JsonIgnore]
        public bool UsesPaging => Paging?.Enabled == true;

        [JsonIgnore]
        public bool AllowOptionReordering => Sorting?.AllowOptionReordering == true;
    }

    /// <summary>
    /// Paging of a category's options.
    /// </summary>
    public sealed class CategoryPaging
    {
        /// <summary>
        /// A page size of zero or less means Auto, which pages by this many options.
        /// </summary>
        public const int AutoPageSize = 10;

        public bool Enabled { get; set; }

        /// <summary>
        /// Options a page; 0 is Auto.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Only meaningful with a page size of 1.
        /// </summary>
        public bool ShowOptionChooser { get; set; }

        public CatPagingMechanism Mechanism { get; set; } = CatPagingMechanism.Ribbons;

        public CatPagingLocation Location { get; set; } = CatPagingLocation.BottomRight;

        [JsonIgnore]
        public int EffectivePageSize => PageSize > 0 ? PageSize : AutoPageSize;

        /// <summary>
        /// True for null and for settings that equal a new instance's, which need not be stored.
        /// </summary>
        public static bool IsDefault(CategoryPaging paging)
        {
            var d = new CategoryPaging();
            return paging == null
                || (paging.Enabled == d.Enabled && paging.PageSize == d.PageSize && paging.ShowOptionChooser == d.ShowOptionChooser
                    && paging.Mechanism == d.Mechanism && paging.Location == d.Location);
        }
    }

    /// <summary>
    /// Lets the user reorder the options of a multi-select category.
    /// </summary>
    public sealed class CategorySorting
    {
        /// <summary>
        /// Where the reordering menu is placed.
        /// </summary>
        public enum ReorderingMenuPlacement
        {
            OnReorder,
            Left,
            ActionMenu
        }

        public bool AllowOptionReordering { get; set; }

        public ReorderingMenuPlacement ReorderMenuPlacement { get; set; } = ReorderingMenuPlacement.OnReorder;

        /// <summary>
        /// True for null and for settings that equal a new instance's.
        /// </summary>
        public static bool IsDefault(CategorySorting sorting)
        {
            return sorting == null || (!sorting.AllowOptionReordering && sorting.ReorderMenuPlacement == ReorderingMenuPlacement.OnReorder);
        }
    }
}
