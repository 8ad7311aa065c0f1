using Renlerio.Common.Configurator;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UserSortOptionList = System.Collections.Generic.List<Renlerio.MPC.Common.UserSortOption>;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// A concrete <see cref="SortedList{TKey, TValue}"/> of <see cref="Selection"/> objects keyed by client ID.
    /// </summary>
    public sealed class SelectionCollection : SortedList<string, Selection>
    {
        internal SelectionCollection()
        { }

        /// <summary>
        /// Adds a <see cref="Selection"/> object to the collection using <see cref="Selection.ClientId"/> as the
        /// unique key.
        /// </summary>
        /// <param name="sel">A <see cref="Selection"/> object to add to the collection.</param>
        public void Add(Selection sel)
        {
            Add(sel.ClientId, sel);
        }
    }

    /// <summary>
    /// Defines the sort operations to be performed on a <see cref="SelectionCollection"/> and the order of those operations.
    /// A <see cref="CategorySortOrder"/> contains one or more <see cref="SortFieldInfo"/> objects, which define each operation
    /// and its evaluation order.
    /// </summary>
    public sealed class CategorySortOrder
    {
        // Default sort order for saved/anonymous presets based on the category (action not declared on property sheet)
        public const string DefaultCategorySaveSortOrder = "SortProperty1, " +
                                                           "SortProperty2, " +
                                                           "SortProperty3, " +
                                                           "SeqNo ASC, " +
                                                           "OptionDesc ASC";

        // Default sort order for saved/anonymous presets based on the runtime category action declared on property sheet
        public const string DefaultRuntimeCategorySaveSortOrder = "SortProperty1, " +
                                                                  "SortProperty2, " +
                                                                  "SortProperty3";
        /// <summary>
        /// Default sort order for the category if no custom sort order has been specified.
        /// </summary>
        public const string DefaultCategorySortOrder = "SubCategory, " +
                                                       "SortProperty1, " +
                                                       "SortProperty2, " +
                                                       "SortProperty3, " +
                                                       "SeqNo ASC, " +
                                                       "OptionDesc ASC";

        /// <summary>
        /// Default sort order for the category if the runtime category action is declared on the property sheet ("portal" style).
        /// </summary>
        public const string DefaultRuntimeCategorySortOrder = "SubCategory, " +
                                                              "SortProperty1, " +
                                                              "SortProperty2, " +
                                                              "SortProperty3";

        public const string DefaultUserDefinedSortOrder = "SeqNo ASC, OptionDesc ASC";

        private CategorySortOrder()
        {
        }

        /// <summary>
        /// Gets a collection of <see cref="SortFieldInfo"/> objects that define the sort order to be used.
        /// </summary>
        internal SortFieldInfo[] SortInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the <see cref="CategorySorting"/> object associated with this <see cref="CategorySortOrder"/> object, if
        /// there is one.  The <see cref="CategorySorting"/> object provides the "AllowOptionReordering" setting.
        /// </summary>
        internal CategorySorting DisplaySortInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets whether this <see cref="CategorySortOrder"/> object defines any sort fields.  If there are no
        /// sort fields, then no sorting can occur.  This property returns false for the <see cref="Null"/> instance.
        /// </summary>
        public bool HasDefinedSort
        {
            get { return SortInfo != null && SortInfo.Any(); }
        }

        public bool SupportsExplicitOptionSort
        {
            get { return DisplaySortInfo?.AllowOptionReordering ?? false; }
        }

        /// <summary>
        /// Creates a new <see cref="CategorySortOrder"/> object that reflects the sort order to use when saving the specified category,
        /// including the explicit option order when option reordering is allowed and the category has no joined merge categories.
        /// </summary>
        /// <param name="cat">A <see cref="UserCategory"/> instance for which to create a <see cref="CategorySortOrder"/> object.</param>
        /// <returns>A new <see cref="CategorySortOrder"/> object reflecting the sort order for the specified category, or the
        /// <see cref="Null"/> instance if no sorting is necessary.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="cat"/> is null.</exception>
        public static CategorySortOrder ForSave(UserCategory cat)
        {
            // Option reordering counts only when the display settings allow it and there are no
            // joined merge categories. The comparers apply the same rule again when they are
            // built.
            if (cat == null) throw new ArgumentNullException("cat", "Cannot generate category sort order for save with NULL category.");
            bool allowOptionReordering = cat.DisplaySettings?.AllowOptionReordering ?? false;
            allowOptionReordering = allowOptionReordering && cat.JoinedMergeCats.Count == 0;

            // Use the user-defined category sort order if one is defined, or use the system-defined sort order if one exists.
            // THis would usually be a portal-specific sort order being specified to interrupt the default sort.
            IList<OptionSortProperty> sortOrder = cat.Master.CandidateSortOrder ??
                                                  ExpSettings.Site.CPQ.DefaultOptionSortOrder.SortOrder;

            // The Null instance is returned only when nothing could produce an order. Unlike Init,
            // subcategories are not considered here, because the save defaults do not sort by
            // SubCategory.
            if (!allowOptionReordering && !cat.HasSortProperties && sortOrder == null)
            {
                return Null;
            }

            //check runtime with no settings either, portal should define sort order
            if (sortOrder == null || sortOrder.Count == 0)
            {
                sortOrder = cat.IsRuntimeCategory ?
                            SiteSettings.CPQSettings.OptionSortOrderSettings.ParseOptionSortOrderString(DefaultRuntimeCategorySaveSortOrder) :
                            SiteSettings.CPQSettings.OptionSortOrderSettings.ParseOptionSortOrderString(DefaultCategorySaveSortOrder);
            }

            //prepare for sort order for save
            IPropSheetCalc fps = cat.CompatEngine.Fps;
            // The option reorder flag is passed through so the "selected first" field is placed
            // ahead of all others.
            SortFieldInfo[] sortInfo = resolveSortFields(cat, sortOrder, fps, allowOptionReordering);
            
            CategorySortOrder catSortOrder = new CategorySortOrder() { SortInfo = sortInfo, DisplaySortInfo = cat.DisplaySettings?.Sorting };

            return catSortOrder;
        }

        /// <summary>
        /// Initializes a new <see cref="CategorySortOrder"/> object.
        /// </summary>
        /// <param name="cat">The category for which to initialize a <see cref="CategorySortOrder"/>.</param>
        /// <param name="fps">The active <see cref="IPropSheetCalc"/> object.</param>
        /// <returns>A new <see cref="CategorySortOrder"/> object for the specified category, or <see cref="CategorySortOrder.Null"/>
        /// if no sorting is necessary for the specified category.</returns>
        public static CategorySortOrder Init(UserCategory cat, IPropSheetCalc fps)
        {
            if (cat == null) throw new ArgumentNullException("cat", "Cannot initialize category sort order with NULL category.");
            var allowOptionReordering = cat.DisplaySettings?.AllowOptionReordering ?? false;
            allowOptionReordering = allowOptionReordering && cat.JoinedMergeCats.Count == 0;

            // Use the user-defined category sort order if one is defined, or use the system-defined sort order if one exists.
            // THis would usually be a portal-specific sort order being specified to interrupt the default sort.
            IList<OptionSortProperty> sortOrder = cat.Master.CandidateSortOrder ?? 
                                                  ExpSettings.Site.CPQ.DefaultOptionSortOrder.SortOrder;

            // Return null if there are no sortable options or sortable properties.
            if (!allowOptionReordering && !cat.HasSortProperties && sortOrder == null && !cat.HasSubCategories)
            {
                return Null;
            }

            // An empty list from settings is treated the same as null and replaced with the
            // default.
            if (sortOrder == null || sortOrder.Count == 0)
            {
                sortOrder = cat.IsRuntimeCategory ?
                            SiteSettings.CPQSettings.OptionSortOrderSettings.ParseOptionSortOrderString(DefaultRuntimeCategorySortOrder) :
                            SiteSettings.CPQSettings.OptionSortOrderSettings.ParseOptionSortOrderString(DefaultCategorySortOrder);
            }
            SortFieldInfo[] sortInfo = resolveSortFields(cat, sortOrder, fps, allowOptionReordering);
            CategorySortOrder catSortOrder = new CategorySortOrder() { SortInfo = sortInfo, DisplaySortInfo = cat.DisplaySettings?.Sorting };

            return catSortOrder;
        }

        /// <summary>
        /// This builds the field list in order. When reordering is allowed, "selected first,
        /// descending" comes first, followed by each property in sortOrder. Property-value entries
        /// that cannot be resolved are dropped without notice, so the result can be shorter than
        /// sortOrder.
        /// </summary>
        private static SortFieldInfo[] resolveSortFields(UserCategory cat, IList<OptionSortProperty> sortOrder, IPropSheetCalc fps, bool allowOptionReordering)
        {
            var masterSortFields = cat.Master.SortProperties;
            List<SortFieldInfo> catFields = new List<SortFieldInfo>();
            
            if (allowOptionReordering)
            {
                // The "selected" field is descending so that selected options, latched as true,
                // sort ahead of unselected ones.
                catFields.Add(new SortFieldInfo(new MasterSortFieldInfo(OptionSortOrderProperty.OptionSelected.ToString(),
                              OptionSortDirection.Descending, OptionSortOrderProperty.OptionSelected), true));
            }
            
            foreach (OptionSortProperty prop in sortOrder)
            {
                SortFieldInfo sortField = null;
                if (prop.Property != OptionSortOrderProperty.PropertyValue)
                {
                    sortField = new SortFieldInfo(new MasterSortFieldInfo(prop.Property.ToString(), prop.Direction, prop.Property), true);
                }
                else if (masterSortFields != null)
                {
                    // SortPropertyIndex is one-based. For example, SortProperty1 maps to
                    // masterSortFields[0], and any index outside 1..Count is ignored.
                    int j = prop.SortPropertyIndex - 1;
                    if (j > -1 && j < masterSortFields.Count)
                    {
                        MasterSortFieldInfo masterField = masterSortFields[j];
                        // The property sheet row is taken from the current engine. A row of 0
                        // makes IsPropertySort false, and the value is not latched.
                        sortField = new SortFieldInfo(masterField, false, fps.GetCellRow(cat.Id, masterField.FieldName));

                    }
                }
                if (sortField != null)
                {
                    catFields.Add(sortField);
                }
            }

            return catFields.ToArray();
        }

        /// <summary>
        /// Provides a mechanism to enable user-defined sorting of options via a command.
        /// </summary>
        /// <param name="cat">The category to create a new <see cref="CategorySortOrder"/> for.</param>
        /// <param name="prop">The property that should first be evaluated in the sort.</param>
        /// <param name="direction">The sort direction to use to evaluate the property.</param>
        /// <returns>A new <see cref="CategorySortOrder"/> object which reflects the user-defined sort.</returns>
        public static CategorySortOrder UserDefined(UserCategory cat, OptionSortOrderProperty prop, OptionSortDirection direction)
        {
            SortFieldInfo sf = new SortFieldInfo(new MasterSortFieldInfo(prop.ToString(), direction, prop), false);
            return userDefinedImpl(cat, sf);
        }

        /// <summary>
        /// Provides a mechanism to enable user-defined sorting by a specific category property of options via a command.
        /// </summary>
        /// <param name="cat">The category to create a new <see cref="CategorySortOrder"/> for.</param>
        /// <param name="prop">The category property that should be used to first be evaluated.</param>
        /// <param name="direction">The sort direction used to evaluate the category property.</param>
        /// <returns>A new <see cref="CategorySortOrder"/> object which reflects the user-defined sort.</returns>
        public static CategorySortOrder UserDefined(UserCategory cat, UserProperty prop, OptionSortDirection direction)
        {
            SortFieldInfo sf = new SortFieldInfo(
                new MasterSortFieldInfo(prop.Id, direction, OptionSortOrderProperty.PropertyValue),
                false, prop.Row);
            return userDefinedImpl(cat, sf);
        }

        /// <summary>
        /// This method returns null rather than the Null instance when there is neither a user sort
        /// nor reordering. Callers must handle a null result.
        /// </summary>
        private static CategorySortOrder userDefinedImpl(UserCategory cat, SortFieldInfo sortField)
        {
            if (cat == null) throw new ArgumentNullException("cat", "Cannot initialize user-defined category sort order with NULL category.");
            var allowOptionReordering = cat.DisplaySettings?.AllowOptionReordering ?? false;
            allowOptionReordering = allowOptionReordering && cat.JoinedMergeCats.Count == 0;

            if (!allowOptionReordering && sortField.SortDirection == OptionSortDirection.None)
            {
                return null;
            }

            List<SortFieldInfo> sortFields = new List<SortFieldInfo>();

            if (allowOptionReordering)
            {
                sortFields.Add(new SortFieldInfo(new MasterSortFieldInfo(OptionSortOrderProperty.OptionSelected.ToString(),
                              OptionSortDirection.Descending, OptionSortOrderProperty.OptionSelected), true));
            }

            // A user sort of None adds nothing beyond the reorder field. Otherwise the user's
            // field comes first, followed by SeqNo and OptionDesc as tie-breakers.
            if (sortField.SortDirection != OptionSortDirection.None)
            { 
                sortFields.Add(sortField);
                var orderProperties = SiteSettings.CPQSettings.OptionSortOrderSettings.ParseOptionSortOrderString(DefaultUserDefinedSortOrder) ??
                                      Enumerable.Empty<OptionSortProperty>();
                foreach (var prop in orderProperties)
                {
                    sortFields.Add(new SortFieldInfo(new MasterSortFieldInfo(prop.Property.ToString(),
                        prop.Direction, prop.Property), true));
                }
            }
            CategorySortOrder catSortOrder = new CategorySortOrder() { SortInfo = sortFields.ToArray(), DisplaySortInfo = cat.DisplaySettings?.Sorting };
            return catSortOrder;
        }

        /// <summary>
        /// Indicates if this <see cref="CategorySortOrder"/> has a <see cref="SortFieldInfo"/> object with the field name 
        /// as specified.
        /// </summary>
        /// <param name="fieldName">The field name to look for, as returned by <see cref="UserProperty.Id"/>.</param>
        public bool IsSortField(string fieldName)
        {
            // This matches by prefix, so a field named "P10" also matches a fieldName of "P1".
            // SortInfo is null on the Null instance, and this method throws there.
            return SortInfo.Any(x => StringExt.StartsWith(x.FieldName, fieldName));
        }

        internal SelectionSortData GetSelectionSortData()
        {
            // Categories with no sort fields share the Null instance, whose indexer always returns
            // null.
            return HasDefinedSort ? new SelectionSortData(SortInfo) : SelectionSortData.Null;
        }

        internal OptionSortData GetOptionSortData()
        {
            return HasDefinedSort ? new OptionSortData(SortInfo) : OptionSortData.Null;
        }
        
        /// <summary>
        /// Gets an instance that equates to the absence of a <see cref="CategorySortOrder"/>.
        /// </summary>
        public static CategorySortOrder Null { get; } = new CategorySortOrder();
    }

    /// <summary>
    /// Provides information about a property used to sort <see cref="SelectionCollection"/> or <see cref="OptionCollection"/> objects.
    /// </summary>
    public class SortFieldInfo
    {
        private readonly MasterSortFieldInfo _master;

        /// <summary>
        /// Gets the row index on the property sheet for this property, if it is a property sort
        /// </summary>
        internal readonly int PropSheetRowIndex;

        /// <summary>
        /// Constructs a new <see cref="SortFieldInfo"/> object.
        /// </summary>
        /// <param name="master">An object used internally to represent the master sort order from the content file metadata.</param>
        /// <param name="isAutoSort">Indicates if this SortFieldInfo was created automatically rather than from a sort requested by the user;
        /// the explicit option order field, for instance, is added automatically when option reordering is allowed.</param>
        /// <param name="propSheetRowIndex">The property sheet row of the sorted property, or 0 if this is not a property sort.</param>
        internal SortFieldInfo(MasterSortFieldInfo master, bool isAutoSort, int propSheetRowIndex = 0)
        {
            _master = master;
            PropSheetRowIndex = propSheetRowIndex;
            IsAutoSort = isAutoSort;
        }

        /// <summary>
        /// Gets the field type of this <see cref="SortFieldInfo"/> object.  If this property is set to <see cref="OptionSortOrderProperty.PropertyValue"/>,
        /// the <see cref="FieldName"/> property will hold the property ID instead of a system-defined sort order property name.
        /// Not available directly outside the library.
        /// </summary>
        internal OptionSortOrderProperty FieldType
        {
            get { return _master.FieldType; }
        }

        /// <summary>
        /// Gets the name of the field by which options should be sorted; the value of the corresponding <see cref="FieldType"/> 
        /// property indicates what kind of field this is.
        /// </summary>
        public string FieldName
        {
            get { return _master.FieldName; }
        }

        /// <summary>
        /// Gets the sort order that should be defined on the node specified by the <see cref="FieldName"/> property.
        /// </summary>
        public OptionSortDirection SortDirection
        {
            get { return _master.SortDirection; }
        }

        /// <summary>
        /// Indicates whether the field represented by this instance was added automatically rather than requested by the user.
        /// </summary>
        public bool IsAutoSort { get; internal set; }

        /// <summary>
        /// Indicates if this <see cref="SortFieldInfo"/> performs sorting by data writen to the property sheet.
        /// If this flag is set, then the values defined on the property sheet must be pinged to sort.
        /// </summary>
        public bool IsPropertySort
        {
            // Row 0 means no property sheet row, so only a non-zero row marks a property sort.
            get { return PropSheetRowIndex != 0; }
        }
    }

    /// <summary>
    /// An abstract representation of a sortable option evaluated by <see cref="OptionComparer"/>; consumers do not need to
    /// interact with this class.
    /// </summary>
    public sealed class SelectionSortData
    {
        /// <summary>
        /// A concrete singleton instance that represents the absence of sort data.
        /// </summary>
        public static readonly SelectionSortData Null = new SelectionSortData();

        // data type of a numeric property sheet row
        internal const long NumericRowDataType = 2;

        private readonly object[] _sortPropValues;
        private readonly SortFieldInfo[] _sortInfo;

        private SelectionSortData()
        { }

        /// <summary>
        /// Constructs a new <see cref="SelectionSortData"/> object.
        /// </summary>
        /// <param name="sortInfo">The collection of <see cref="SortFieldInfo"/> objects that defines all sortable statistics for this object.</param>
        internal SelectionSortData(SortFieldInfo[] sortInfo)
        {
            _sortInfo = sortInfo;
            _sortPropValues = new object[sortInfo.Length];
        }

        /// <summary>
        /// Gets a latched value to be used in creating the summary sort.
        /// </summary>
        /// <param name="index">The index of the <see cref="SortFieldInfo"/> object from which to get the latched value.</param>
        /// <returns>The latched value of the specified sort field at the current state.</returns>
        public object this[int index]
        {
            // The Null instance has no value array, so it answers null for every index instead of
            // throwing.
            get { return this != Null ? _sortPropValues[index] : null; }
        }

        /// <summary>
        /// Performs an intentionally-destructive action that latches values to all corresponding sort properties defined.
        /// </summary>
        /// <param name="sel">The current <see cref="Selection"/> being attributed to accurately ping sorted properties.</param>
        /// <param name="fps">An instance of the prop sheet to be pinged.</param>
        /// <returns>True if the sort values were modified by this action.</returns>
        public bool RefreshValues(ISelection sel, IPropSheetCalc fps)
        {
            // Every field is latched again on each call. The result reports whether any value
            // changed, so callers can skip re-sorting when nothing moved.
            bool modified = false;
            for (int i = 0; i < _sortInfo.Length; i++)
            {
                SortFieldInfo sortField = _sortInfo[i];
                if (sortField != null)
                {
                    object newSortVal = null;
                    if (_sortInfo[i].FieldType == OptionSortOrderProperty.PropertyValue)
                    {
                        int propRow = _sortInfo[i].PropSheetRowIndex;
                        if (propRow != 0)
                        {
                            // A property-value field with row 0 latches null, which sorts before
                            // any real value.
                            newSortVal = createSortValue(fps, propRow, sel.Col);
                        }
                    }
                    else
                    {
                        newSortVal = createSortValue(sel, _sortInfo[i]);
                    }
                    modified = modified || !Equals(_sortPropValues[i], newSortVal);
                    _sortPropValues[i] = newSortVal;
                }
            }
            return modified;
        }

        // creates a sort value for a property sheet cell reference
        private static object createSortValue(IPropSheetCalc propSheet, int rowIndex, int colIndex)
        {
            // The row data type decides the latched type, decimal or string. The comparer then
            // compares like with like.
            return propSheet.RowDataType(rowIndex) == NumericRowDataType ? 
                (object)propSheet.GetPropDecimalWithDateTimeCheck(rowIndex, colIndex) : 
                propSheet.GetPropTextUnformatted(rowIndex, colIndex);
        }

        // creates a sort value for an ISelection object and a specified OptionSortOrderProperty value
        private static object createSortValue(ISelection sel, SortFieldInfo fieldInfo)
        {
            switch (fieldInfo.FieldType)
            {
                case OptionSortOrderProperty.OptionId:
                    return sel.Option.Id;
                case OptionSortOrderProperty.OptionDesc:
                    return sel.Option.Description;
                case OptionSortOrderProperty.OptionPrice:
                    return sel.Option.Price;
                case OptionSortOrderProperty.OptionSelected:
                    // Every option that has a Selection counts as selected, so this latches true
                    // without checking.
                    return true;
                case OptionSortOrderProperty.OptionState:
                    return sel.Option.Excluded;
                case OptionSortOrderProperty.SeqNo:
                    return sel.Option.SeqNo;
                case OptionSortOrderProperty.SubCategory:
                    return sel.Option.SubCategory.Id;
                default:
                    // Any field type not handled here latches an empty string, so all options
                    // compare equal on it.
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// An abstract representation of a sortable option evaluated by <see cref="OptionComparer"/>; consumers do not need to
    /// interact with this class.
    /// </summary>
    public sealed class OptionSortData
    {
        /// <summary>
        /// A concrete singleton instance that represents the absence of sort data.
        /// </summary>
        public static readonly OptionSortData Null = new OptionSortData();

        private readonly object[] _sortPropValues;
        private readonly SortFieldInfo[] _sortInfo;

        private OptionSortData()
        { }

        /// <summary>
        /// Constructs a new <see cref="OptionSortData"/> object.
        /// </summary>
        /// <param name="sortInfo">The collection of <see cref="SortFieldInfo"/> objects that defines all sortable statistics for this object.</param>
        internal OptionSortData(SortFieldInfo[] sortInfo)
        {
            _sortInfo = sortInfo;
            _sortPropValues = new object[sortInfo.Length];
        }

        /// <summary>
        /// Gets a latched value to be used in creating the summary sort.
        /// </summary>
        /// <param name="index">The index of the <see cref="SortFieldInfo"/> object from which to get the latched value.</param>
        /// <returns>The latched value of the specified sort field at the current state.</returns>
        public object this[int index]
        {
            get { return this != Null ? _sortPropValues[index] : null; }
        }

        /// <summary>
        /// Performs an intentionally-destructive action that latches values to all corresponding sort properties defined.
        /// </summary>
        /// <param name="opt">The current <see cref="IUserOption"/> being attributed to accurately ping sorted properties.</param>
        /// <returns>True if the sort values were modified by this action.</returns>
        public bool RefreshValues(IUserOption opt)
        {
            bool modified = false;
            for (int i = 0; i < _sortInfo.Length; i++)
            {
                SortFieldInfo sortField = _sortInfo[i];
                if (sortField != null)
                {
                    string newSortVal = null;
                    // Property-value fields cannot be read without a selection column, so for
                    // options they always latch null.
                    if (_sortInfo[i].FieldType != OptionSortOrderProperty.PropertyValue)
                    {
                        newSortVal = createSortValue(opt, _sortInfo[i]);
                    }
                    modified = modified || !Equals(_sortPropValues[i], newSortVal);
                    _sortPropValues[i] = newSortVal;
                }
            }
            return modified;
        }

        // creates a string value for an IUserOption/IUserSelOption object and a specified OptionSortOrderProperty value
        private static string createSortValue(IUserOption opt, SortFieldInfo fieldInfo)
        {
            switch (fieldInfo.FieldType)
            {
                case OptionSortOrderProperty.OptionId:
                    return opt.Id;
                case OptionSortOrderProperty.OptionDesc:
                    return opt.Description;
                case OptionSortOrderProperty.OptionPrice:
                    // The price is padded with leading zeros to a fixed width, 10 integer digits
                    // and 4 decimals, so that the text stays ordered by value. For example, 5
                    // becomes "0000000005.0000".
                    return opt.Price.ToString("0000000000.0000");
                case OptionSortOrderProperty.OptionSelected:
                    // An option counts as selected when it has at least one selection. This is
                    // stored as "True" or "False".
                    return (opt.SelCount > 0).ToString();
                case OptionSortOrderProperty.OptionState:
                    return opt.Excluded.ToString();
                case OptionSortOrderProperty.SeqNo:
                    return opt.SeqNo.ToString();
                case OptionSortOrderProperty.SubCategory:
                    return opt.SubCategory.Id;
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// A container used to sort options by implementors of the <see cref="CategorySortOrder"/> class.
    /// </summary>
    [DebuggerDisplay("{Option.Category.Id}, {Option.Id}, SelCount: {Option.SelCount}")]
    public sealed class UserSortOption
    {
        /// <summary>
        /// Creates a new <see cref="UserSortOption"/> instance with the specified <see cref="Selection"/> object.
        /// </summary>
        /// <param name="sel">A <see cref="Selection"/> object to associate with the new instance.</param>
        public UserSortOption(ISelection sel)
        {
            Option = sel.Option;
            Selection = sel;
        }

        /// <summary>
        /// Initializes a new <see cref="UserSortOption"/> instance to be used to sort a list of <see cref="IUserOption"/> objects.
        /// </summary>
        /// <param name="opt">The <see cref="IUserOption"/> object to sort.</param>
        public UserSortOption(UserOption opt)
        {
            Option = opt;
        }

        /// <summary>
        /// Gets the <see cref="IUserOption"/> object associated with this <see cref="UserSortOption"/> object.
        /// </summary>
        public IUserOption Option { get; }

        /// <summary>
        /// Gets an instance of a <see cref="Selection"/> object associated with this instance, if one exists.  The <see cref="Selection"/> object's
        /// values are also reflected by the properties on this object.
        /// </summary>
        public ISelection Selection { get; }

        /// <summary>
        /// Gets whether this object represents a selected option.
        /// </summary>
        public bool IsSelected => Selection != null;

        /// <summary>
        /// Gets the category with which this option is associated.
        /// </summary>
        internal IUserCategory Category => Option.Category;

        /// <summary>
        /// Gets the subcategory to which this option is assigned, if any.
        /// </summary>
        internal SubCategory SubCategory => Selection?.SubCategory ?? Option.SubCategory;

        /// <summary>
        /// Gets the ID of this option.  The ID is unique within a particular <see cref="Category"/> object instance.
        /// </summary>
        internal string Id => Selection?.Id ?? Option.Id;

        /// <summary>
        /// Gets the client ID of this option.  The <see cref="ClientId"/> property exists in cases where uniqueness is required
        /// amongst different categories or within different option lists.
        /// </summary>
        internal string ClientId => Selection?.ClientId ?? Option.ClientId;

        /// <summary>
        /// Gets the description of this option.
        /// </summary>
        internal string Description => Selection?.Description ?? Option.Description;

        /// <summary>
        /// Gets the price of this option.  If the option is selected, the selection's price is used; otherwise the option's price is used.
        /// </summary>
        internal decimal Price => Selection?.GetPrice(null) ?? Option.Price;

        /// <summary>
        /// Gets the number of selections for this option.
        /// </summary>
        internal int SelCount => Option.SelCount;

        /// <summary>
        /// Gets whether this option is excluded on the white pages.
        /// </summary>
        internal bool Excluded => Option.Excluded;

        /// <summary>
        /// Gets the sequence number defined on the option.
        /// </summary>
        internal int SeqNo => Option.SeqNo;
    }

    // Concrete implementation of an option comparer, takes a category into context to create the correct comparer and uses the internal
    // UserSortOption class to evaluate the options to compare.
    internal sealed class OptionComparer : IComparer<UserSortOption>
    {
        private readonly SortFieldInfo[] _sortFieldInfo;
        private readonly bool _supportsExplicitOptionSort;
        private readonly bool _explicitSortByDraft;

        public OptionComparer(UserCategory cat, bool explicitSortByDraft = true)
        {
            // The sort fields and the SortData captured in the options must come from the same
            // ActiveSortOrder. Otherwise the indexes used in Compare would point at the wrong
            // values.
            _sortFieldInfo = cat.ActiveSortOrder.SortInfo;
            _supportsExplicitOptionSort = cat.ActiveSortOrder.SupportsExplicitOptionSort && cat.JoinedMergeCats.Count == 0;
            _explicitSortByDraft = explicitSortByDraft;
        }

        public int Compare(UserSortOption x, UserSortOption y)
        {
            if (null == x || null == y)
            {
                if (null != y) return -1;
                else if (null != x) return 1;
                else return 0;
            }

            int compare = 0;

            // The manual order applies only when both options are selected, because only
            // selections carry an explicit sort index. Comparing a selected option with an
            // unselected one falls through to the sort fields.
            if (_supportsExplicitOptionSort && x.Selection != null && y.Selection != null)
            {
                // The draft index is used by default, so a reorder shows before it is committed.
                // Pass false to compare by the committed ExplicitSortIndex instead.
                compare = _explicitSortByDraft ? 
                    Comparer<int>.Default.Compare(x.Selection.DraftExplicitSortIndex, y.Selection.DraftExplicitSortIndex) :
                    Comparer<int>.Default.Compare(x.Selection.ExplicitSortIndex, y.Selection.ExplicitSortIndex);
            }

            if (compare != 0) return compare;

            // Index i is shared between the sort fields and the SortData arrays. This works only
            // because SelectionSortData and OptionSortData are built from this same SortInfo
            // array, so the positions line up.
            for (int i = 0; i < _sortFieldInfo.Length; i++)
            {
                SortFieldInfo sortField = _sortFieldInfo[i];
                if (sortField.SortDirection == OptionSortDirection.None)
                {
                    continue;
                }
                
                // Selection sort data is used only when both sides are selections. Otherwise both
                // sides use the option's sort data, so the two values always come from the same
                // kind of source.
                if (x.Selection != null && y.Selection != null)
                {
                    compare = compareSortField(x.Selection.SortData[i], y.Selection.SortData[i], sortField);
                }
                else
                {
                    compare = compareSortField(x.Option.SortData[i], y.Option.SortData[i], sortField);
                }

                // Negating the result after comparison reverses any field marked Descending. A
                // zero result stays zero, so the next field still decides ties.
                if (sortField.SortDirection == OptionSortDirection.Descending)
                {
                    compare = -compare;
                }
                if (compare != 0)
                {
                    break;
                }
            }
            return compare;
        }

        private int compareSortField(object x, object y, SortFieldInfo fieldInfo)
        {
            // Within a field, a null sort value sorts before a non-null one. For a Descending
            // field this order is reversed by the negation in Compare.
            if (null == x || null == y)
            {
                if (null != y) return -1;
                else return null == x ? 0 : 1;
            }
            switch (fieldInfo.FieldType)
            {
                case OptionSortOrderProperty.OptionId:
                    // Option numbers compare numerically when both parse, so "9" sorts before
                    // "10". If either side is not numeric, both compare as case-insensitive text,
                    // where "10" sorts before "9".
                    float floatX, floatY;
                    if (tryConvert(x, out floatX) && tryConvert(y, out floatY))
                    {
                        return Comparer<float>.Default.Compare(floatX, floatY);
                    }
                    else
                    {
                        return StringComparer.InvariantCultureIgnoreCase.Compare(convert<string>(x), convert<string>(y));
                    }
                case OptionSortOrderProperty.OptionDesc:
                case OptionSortOrderProperty.SubCategory:
                    return StringComparer.InvariantCultureIgnoreCase.Compare(convert<string>(x), convert<string>(y));
                case OptionSortOrderProperty.OptionPrice:
                    return Comparer<decimal>.Default.Compare(convert<decimal>(x), convert<decimal>(y));
                case OptionSortOrderProperty.OptionSelected:
                case OptionSortOrderProperty.OptionState:
                    return Comparer<bool>.Default.Compare(convert<bool>(x), convert<bool>(y));
                case OptionSortOrderProperty.SeqNo:
                    return Comparer<int>.Default.Compare(convert<int>(x), convert<int>(y));
                // Values are tried in order as bool, then decimal, then text. For example, "True"
                // and "False" compare as booleans, and "2.5" and "10" compare as decimals (2.5 <
                // 10).
                case OptionSortOrderProperty.PropertyValue:
                    bool compBool1, compBool2;
                    if (tryConvert(x, out compBool1) && tryConvert(y, out compBool2))
                    {
                        return Comparer<bool>.Default.Compare(compBool1, compBool2);
                    }
                    decimal compDecimal1, compDecimal2;
                    if (tryConvert(x, out compDecimal1) && tryConvert(y, out compDecimal2))
                    {
                        return Comparer<decimal>.Default.Compare(compDecimal1, compDecimal2);
                    }
                    // The "as string" cast yields null for non-string values such as decimals. A
                    // decimal compared with a string that is not numeric therefore compares as
                    // null against text.
                    return StringComparer.InvariantCultureIgnoreCase.Compare(x as string, y as string);
            }
            // Field types not handled above, and values that cannot be compared, give 0 and leave
            // the decision to the next sort field.
            return 0;
        }

        private static T convert<T>(object value)
        {
            T outValue;
            return tryConvert(value, out outValue) ? outValue : default(T);
        }

        /// <summary>
        /// This returns the value directly when it already has type T. Otherwise it parses the
        /// value's string form, but only with the parser whose type is exactly T. A non-string
        /// value of another type, such as an int requested as decimal, is therefore converted
        /// through ToString.
        /// </summary>
        private static bool tryConvert<T>(object value, out T outValue)
        {
            if (value is T typedValue)
            {
                outValue = typedValue;
                return true;
            }
            if (value == null)
            {
                outValue = default(T);
                return false;
            }

            string strValue = value as string ?? value.ToString();
            // Each tryParseAs call succeeds only when T matches its parser type, so at most one
            // branch can succeed. The cast through object is then an identity cast.
            if (tryParseAs<bool>(bool.TryParse, out bool bValue))
            {
                outValue = (T)(object)bValue;
                return true;
            }
            else if (tryParseAs<decimal>(decimal.TryParse, out decimal decimalValue))
            {
                outValue = (T)(object)decimalValue;
                return true;
            }
            else if (tryParseAs<double>(double.TryParse, out double dValue))
            {
                outValue = (T)(object)dValue;
                return true;
            }
            else if (tryParseAs<float>(float.TryParse, out float fValue))
            {
                outValue = (T)(object)fValue;
                return true;
            }
            else if (tryParseAs<int>(int.TryParse, out int intValue))
            {
                outValue = (T)(object)intValue;
                return true;
            }
            else if (tryParseAs<long>(long.TryParse, out long longValue))
            {
                outValue = (T)(object)longValue;
                return true;
            }
            else if (tryParseAs<short>(short.TryParse, out short shortValue))
            {
                outValue = (T)(object)shortValue;
                return true;
            }

            outValue = default(T);
            return false;

            // parses the string only when the requested type matches the parser's type
            bool tryParseAs<T2>(ConvDelegate<string, T2, bool> tryParse, out T2 output)
            {
                // This guard ensures the result is cast back to T only when T2 is T, so the
                // (T)(object) casts above cannot throw.
                if (typeof(T) == typeof(T2))
                {
                    if (tryParse(strValue, out T2 output2))
                    {
                        output = output2;
                        return true;
                    }
                }
                output = default(T2);
                return false;
            }
        }

        private delegate TResult ConvDelegate<in T1, T2, out TResult>(T1 input, out T2 output);
    }

    internal sealed class SelectionComparer : IComparer<Selection>
    {
        private readonly SortFieldInfo[] _sortFieldInfo;
        private readonly IPropSheetCalc _propSheet;
        private readonly bool _supportsExplicitOptionSort;
        private readonly bool _explicitSortByDraft;

        public SelectionComparer(UserCategory cat, CategorySortOrder sortOrder = null, bool explicitSortByDraft = true)
        {
            CategorySortOrder cso = sortOrder ?? cat.ActiveSortOrder;
            _sortFieldInfo = cso.SortInfo;
            _propSheet = cat.CompatEngine.Fps;
            _supportsExplicitOptionSort = cso.SupportsExplicitOptionSort && cat.JoinedMergeCats.Count == 0;
            _explicitSortByDraft = explicitSortByDraft;
        }

        /// <summary>
        /// Unlike OptionComparer, a null Selection sorts after any non-null one here.
        /// </summary>
        public int Compare(Selection x, Selection y)
        {
            if (null == x || null == y)
            {
                if (null != y) return 1;
                else if (null != x) return -1;
                else return 0;
            }

            int compare = 0;

            // All items here are selections, so manual order always comes first when reordering is
            // supported. Sort fields only break ties between equal indexes.
            if (_supportsExplicitOptionSort)
            {
                compare = _explicitSortByDraft ? 
                    Comparer<int>.Default.Compare(x.DraftExplicitSortIndex, y.DraftExplicitSortIndex) :
                    Comparer<int>.Default.Compare(x.ExplicitSortIndex, y.ExplicitSortIndex);
            }

            if (compare != 0) return compare;

            foreach (SortFieldInfo sortField in _sortFieldInfo)
            {
                if (sortField.SortDirection == OptionSortDirection.None)
                {
                    continue;
                }

                compare = compareField(x, y, sortField);

                if (sortField.SortDirection == OptionSortDirection.Descending)
                {
                    compare = -compare;
                }
                if (compare != 0)
                {
                    break;
                }
            }
            return compare;
        }

        private int compareField(Selection selA, Selection selB, SortFieldInfo fieldInfo)
        {
            switch (fieldInfo.FieldType)
            {
                case OptionSortOrderProperty.OptionId:
                    float floatA, floatB;
                    if (float.TryParse(selA.Id, out floatA) && float.TryParse(selB.Id, out floatB))
                    {
                        return Comparer<float>.Default.Compare(floatA, floatB);
                    }
                    return StringComparer.InvariantCultureIgnoreCase.Compare(selA.Id, selB.Id);
                case OptionSortOrderProperty.OptionDesc:
                    return StringComparer.InvariantCultureIgnoreCase.Compare(selA.Description, selB.Description);
                case OptionSortOrderProperty.OptionPrice:
                    return Comparer<decimal>.Default.Compare(selA.GetPrice(_propSheet), selB.GetPrice(_propSheet));
                // Every item here is a selection, so the "selected first" field never separates
                // two of them.
                case OptionSortOrderProperty.OptionSelected:
                    return 0;
                case OptionSortOrderProperty.OptionState:
                    return Comparer<bool>.Default.Compare(selA.Option.Excluded, selB.Option.Excluded);
                case OptionSortOrderProperty.SeqNo:
                    return Comparer<int>.Default.Compare(selA.Option.SeqNo, selB.Option.SeqNo);
                case OptionSortOrderProperty.SubCategory:
                    // Subcategories sort by their sequence number, then by ID, with case ignored.
                    // The field is skipped, returning 0, when the first selection's category has
                    // no subcategories.
                    IUserCategory cat = selA.Option.Category;
                    if (cat.HasSubCategories)
                    {
                        int ssO = Comparer<int>.Default.Compare(selA.SubCategory.SeqNo, selB.SubCategory.SeqNo);
                        if (ssO == 0) ssO = StringComparer.InvariantCultureIgnoreCase.Compare(selA.SubCategory.Id, selB.SubCategory.Id);
                        return ssO;
                    }
                    break;
                case OptionSortOrderProperty.PropertyValue:
                    int propRow = fieldInfo.PropSheetRowIndex;
                    if (propRow != 0)
                    {
                        // Both selections are already known to be non-null from Compare, so the
                        // fallback returns below are not reached from that path.
                        if (null != selA && null != selB)
                        {
                            // Numeric rows compare as decimals read with a date check. All other
                            // rows compare as unformatted text with case ignored, matching how
                            // SelectionSortData latches its values.
                            if (_propSheet.RowDataType(propRow) == SelectionSortData.NumericRowDataType)
                            {
                                return Comparer<decimal>.Default.Compare(
                                    _propSheet.GetPropDecimalWithDateTimeCheck(propRow, selA.Col), 
                                    _propSheet.GetPropDecimalWithDateTimeCheck(propRow, selB.Col));
                            }
                            return StringComparer.InvariantCultureIgnoreCase.Compare(
                                _propSheet.GetPropTextUnformatted(propRow, selA.Col), 
                                _propSheet.GetPropTextUnformatted(propRow, selB.Col));
                        }
                        if (null != selA) return -1;
                        if (null != selB) return 1;
                    }
                    break;
            }
            return 0;
        }
    }

    /// <summary>
    /// An list object representation of a "UserList" node.
    /// </summary>
    public sealed class UserList : IPropSheetObject
    {
        // the concrete ListInfo object associated with this UserList
        private readonly MasterList _master;

        internal UserList(MasterList master, int row, int depRow)
        {
            _master = master;
            Row = row;
            DepRow = depRow;
        }

        /// <summary>
        /// Gets the Publish Set to which this object belongs.
        /// </summary>
        public Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier PublishSetIdentifier
        {
            get { return _master.PublishSetIdentifier; }
        }

        /// <summary>
        /// Gets the ID of the list defined in metdata.
        /// </summary>
        public string Id
        {
            get { return _master.Id; }
        }

        /// <summary>
        /// Gets the list type.
        /// </summary>
        public ListType Type
        {
            get { return _master.Type; }
        }

        /// <summary>
        /// Gets whether dependency values are stored separately per item in the dependent list.
        /// </summary>
        public bool BehaviorRetainPrevPropVal
        {
            get { return _master.BehaviorRetainPrevPropVal; }
        }

        /// <summary>
        /// Gets whether no item should be selected automatically.
        /// </summary>
        public bool BehaviorSelectNoItem
        {
            get { return _master.BehaviorSelectNoItem; }
        }

        /// <summary>
        /// Gets the metadata of the list.
        /// </summary>
        public string MetadataXml
        {
            get { return _master.MetadataXml; }
        }

        /// <summary>
        /// Gets the row on the white pages property sheet.
        /// </summary>
        public int Row { get; }

        /// <summary>
        /// Gets the dependency row on the white pages property sheet.
        /// </summary>
        public int DepRow { get; }
        
        /// <summary>
        /// Gets the list of displayed values based on the current draft state.
        /// </summary>
        /// <param name="sel">The context to use when getting the list contents.</param>
        /// <returns>A string array of available values in the list; this value may be empty if there are no available values, such
        /// as when a list dependency cannot be met.</returns>
        public string[] GetListValues(Selection sel)
        {
            switch (Type)
            {
                case ListType.Standard:
                    return getStandardList();
                case ListType.Dependent:
                    return getDependentList(sel);
                case ListType.Runtime:
                    return getRuntimeList(sel);
                default:
                    return new string[] { };
            }
        }

        private string[] getStandardList()
        {
            ListInfo list = CompatEngineCache.GetListByName(PublishSetIdentifier.PublishSetId, Id, null);
            // A standard list with no content returns an empty array.
            string[] ret = list.HasContent ? list.Content.EnumValues().ToArray() : new string[] { };
            return ret;
        }

        private string[] getDependentList(Selection sel)
        {
            IPropSheetCalc fps = sel.Category.CompatEngine.Fps;
            ListInfo depList = CompatEngineCache.GetListByName(PublishSetIdentifier.PublishSetId, Id, null);
            string depValue = sel.GetListDependencyValue(this, fps);
            // When the dependency value is not found, an empty array is returned.
            if (!depList.TryGetDependency(depValue, out var listContent) || listContent == null)
            {
                return new string[] { };
            }
            var enumValues = listContent.EnumValues().ToArray();
            return enumValues;
        }

        private string[] getRuntimeList(Selection sel)
        {
            IPropSheetCalc fps = sel.Category.CompatEngine.Fps;
            // The dynamic query cache key is stored in the property sheet cell for this list row
            // and the selection's column.
            string cacheKey = (string)fps.GetPropData(PropData.DynamicQueryCacheKey, Row, sel.Col);

            RuntimeListCacheItem listCacheItem = fps.GetCachedDynamicQueryResult<RuntimeListCacheItem>(cacheKey);

            var enumValues = listCacheItem.EnumValues().ToArray();
            return enumValues;
        }
    }
}
