/*
 * Data-contract types passed between the picker's server code and its client: a result envelope
 * with columns, rows, categories and sort state, plus search-box and runtime-list results. Only
 * fields marked DataMember are serialized, so unmarked fields such as PickerClientRow.Columns or
 * PickerDisplayProperty.PropId stay on the server. Fields with EmitDefaultValue = false are left
 * out whenever they hold their default (null, false or 0), which keeps the payload small.
 * PickerColumnDataType supplies data-type names as string constants and maps text or CLR types
 * onto them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.Common.Picker {
    #region Result and Support Objects

    /// <summary>
    /// Holds everything the client gets for one picker response: column definitions, rows,
    /// categories, sort columns and status text.
    /// </summary>
    [DataContract]
    public sealed class PickerClientResult {
        [DataMember] public string PickerType;
        [DataMember] public string Source;
        [DataMember] public string InitialValue;
        [DataMember] public int KeyColumnIndex;
        [DataMember] public int ValueColumnIndex;
        [DataMember] public PickerClientCategory[] Categories;
        [DataMember] public PickerClientColumn[] Columns;
        [DataMember] public PickerClientRow[] Rows;
        [DataMember] public bool SingleResult;
        [DataMember] public LogicalOp LogicalOperatorStyle;
        [DataMember] public bool ShowActiveFilter;
        [DataMember] public PickerClientSortColumn[] SortColumns;
        [DataMember] public string StatusBar;
        [DataMember] public string QuickBarItem;
        [DataMember] public bool QuickBarItemActive;
        [DataMember] public bool IsFiltered;
        [DataMember] public string ErrorMessage;
        [DataMember] public bool AutoFocusInput;
        // List Attribute collections
        [DataMember] public PickerKnownPropertyIndex[] KnownProperties;
        [DataMember] public string CurrentSelection;
        [DataMember] public bool UseLongDescriptionToolTip;
    }

    [DebuggerDisplay("{Text}, {DataType}, {Width}")]
    [DataContract]
    public sealed class PickerClientColumn {
        [DataMember] public string InternalName;
        [DataMember] public string Text;
        [DataMember] public string DataType;
        [DataMember] public string Width;
        [DataMember] public bool WordWrap;
        [DataMember] public string Filter;
        [DataMember] public string Alignment;
        [DataMember] public bool IsVisible;
        [DataMember] public bool IsVisual;
        [DataMember] public string[] FilterList;
        [DataMember] public ClientListDefn FilterListDefn;
        [DataMember] public int DisplayIndex;
        [DataMember] public bool IsIdColumn;
        [DataMember] public string RuntimeFilterListId;
    }

    [DebuggerDisplay("{Text}, {PropClientId}, {ColumnIndex}")]
    [DataContract]
    public sealed class PickerKnownPropertyIndex {
        [DataMember] public string Text;
        [DataMember] public string PropClientId;
        [DataMember] public int ColumnIndex;
    }

    [DebuggerDisplay("{ColumnIndex}, {SortOrder}")]
    [DataContract]
    public sealed class PickerClientSortColumn {
        [DataMember] public int ColumnIndex;
        [DataMember] public string SortOrder;
    }

    /// <summary>
    /// ConfigObjectPickerCache.GetRowsForClient gives Id and UniqueId the same paging id and takes
    /// ClientId from column 3. It sizes Data to the column count and indexes it by each column's
    /// FinalSortOrder. Slots whose formatted value is empty stay null.
    /// </summary>
    [DebuggerDisplay("{Id}")]
    [DataContract]
    public sealed class PickerClientRow {
        [DataMember] public int RowCount;
        [DataMember] public long RowId;
        [DataMember] public string Id;
        [DataMember] public int CatIdx;
        [DataMember] public string[] Data;
        /// <summary>
        /// A null value in these fields is left out of the serialized row, so the client sees no
        /// ClientId, UniqueId or Tooltip at all.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public string ClientId;
        [DataMember(EmitDefaultValue = false)] public string UniqueId;
        [DataMember(EmitDefaultValue = false)] public string Tooltip;

        /// <summary>
        /// IsRequired is always written, even when false. The exclusion flags and SelectedCount
        /// below are dropped when they are false or 0.
        /// </summary>
        [DataMember] public bool IsRequired;
        [DataMember(EmitDefaultValue = false)] public bool IsExcluded;
        [DataMember(EmitDefaultValue = false)] public bool IsExcludedDisabled;
        [DataMember(EmitDefaultValue = false)] public bool IsExcludedAllowed;
        [DataMember(EmitDefaultValue = false)] public int SelectedCount;

        // No DataMember: these stay server-side, for readers of the row such as the web config
        // service's state graph. OptionId is the option's id where Id holds its client id.
        public string OptionId;
        public ClientDisplayState DisplayState;
        public bool IsStandard;
        public bool Error;
        public List<PickerRowColumn> Columns;
    }

    /// <summary>
    /// One cell of a server-side picker row, with the column it belongs to.
    /// </summary>
    [DebuggerDisplay("{InternalName}: {OriginalValue}")]
    public sealed class PickerRowColumn {
        public string InternalName;
        public string OriginalDisplayName;
        public string DisplayValue;
        public string OriginalValue;
        public bool Hidden;
        public bool IsKeyColumn;
        public bool IsImageColumn;
    }

    [DataContract]
    public sealed class PickerClientCategory {
        [DataMember] public int Index;
        [DataMember] public string Id;
        [DataMember] public string SelMode;
        [DataMember] public int SelOptDispCol;
        [DataMember] public bool OptionsPresent;
        [DataMember] public PickerDisplayProperty[] DisplayProperties;
    }

    /// <summary>
    /// PropId and AssignLevel have no DataMember, so they stay on the server. ListSource and
    /// Defaults are left out when null.
    /// </summary>
    [DataContract]
    public class PickerDisplayProperty {
        public string PropId;
        public char AssignLevel;

        [DataMember] public string ClientId;
        [DataMember] public string Caption;
        [DataMember] public string DataType;
        [DataMember(EmitDefaultValue = false)] public string ListSource;
        [DataMember(EmitDefaultValue = false)] public PickerDisplayPropertyValue Defaults;
    }

    [DataContract]
    public class PickerDisplayPropertyValue {
        /// <summary>
        /// Nullable, so a missing bound serializes as null. Both are always written because they
        /// lack EmitDefaultValue = false.
        /// </summary>
        [DataMember] public double? Min;
        [DataMember] public double? Max;
        [DataMember] public string Value;
        [DataMember] public bool IsCalcDefault;
    }

    [DataContract]
    public class TooltipClientData {
        [DataMember]
        public string InnerHtml;
    }

    /// <summary>
    /// HasMoreData and PageNumber carry the paging position of the search results. ErrorMessage is
    /// left out unless it is set.
    /// </summary>
    [DataContract]
    public sealed class SearchBoxClientResult {
        [DataMember] public SearchBoxClientRow[] Rows;
        [DataMember(EmitDefaultValue = false)] public string ErrorMessage;
        [DataMember] public bool HasMoreData;
        [DataMember] public int PageNumber;
    }

    [DebuggerDisplay("{Id}")]
    [DataContract]
    public sealed class SearchBoxClientRow {
        [DataMember] public string CatId;
        [DataMember] public string Id;
        [DataMember(EmitDefaultValue = false)] public string ClientId;
        [DataMember] public SearchBoxClientRowData Data;
        [DataMember] public bool IsRequired;
        [DataMember] public bool IsExcluded;
        [DataMember] public int SelectedCount;
        [DataMember(EmitDefaultValue = false)] public bool IsExcludedAllowed;
    }

    [DataContract]
    public sealed class SearchBoxClientRowData {
        /// <summary>
        /// Four of the text fields each pair with a Has…Match flag, which marks whether ID,
        /// Description, HostOptionID or Display matched.
        /// </summary>
        [DataMember] public string ID;
        [DataMember] public bool HasIDMatch;

        [DataMember] public string Description;
        [DataMember] public bool HasDescriptionMatch;

        [DataMember] public string HostOptionID;
        [DataMember] public bool HasHostOptionIDMatch;

        [DataMember] public string Display;
        [DataMember] public bool HasDisplayMatch;

        [DataMember] public string RowType; // Only used for ConfiguratorObjects picker, so that groups can be excluded from phase values.

        [DataMember] public string ClientID; // Only used for ConfiguratorObjects picker, data can cross referenced to data in the underlying work with the materials list.
    }

    [DataContract]
    public sealed class RuntimeListResult {
        [DataMember] public string[] ListValues;
    }
    #endregion

    #region Client Data Classes

    /// <summary>
    /// Data-type names are string constants, not an enum, so they can be assigned directly to
    /// string fields such as PickerClientColumn.DataType.
    /// </summary>
    public class PickerColumnDataType {
        public const string Text = "Text";
        public const string Number = "Number";
        public const string Boolean = "Boolean";
        public const string DateTime = "DateTime";
        public const string Guid = "Guid";
        
        /// <summary>
        /// Maps a name to the matching constant through AreEqual and falls back to Text for
        /// anything unmatched. "Number" gives Number; an unknown name such as "Currency" gives
        /// Text.
        /// </summary>
        public static string Resolve(string dataType) {
            if (Text.AreEqual(dataType))
                return Text;
            if (Number.AreEqual(dataType))
                return Number;
            if (Boolean.AreEqual(dataType))
                return Boolean;
            if (DateTime.AreEqual(dataType))
                return DateTime;
            if (Guid.AreEqual(dataType))
                return Guid;

            return Text;
        }

        /// <summary>
        /// Switches on the lowercased Type.Name, so typeof(byte[]) ("Byte[]") maps to Text and
        /// typeof(int) ("Int32") to Number. A nullable type such as int? is named "Nullable`1" and
        /// falls to the default, Text. DateTime, DateTimeOffset and TimeSpan map to Number, so this
        /// method never returns DateTime. A null columnType throws.
        /// </summary>
        public static string ResolveFromSqlFieldType(Type columnType) {
            switch (columnType.Name.ToLowerInvariant()) {
                case "boolean":
                    return Boolean;
                case "byte":
                case "int16":
                case "int32":
                case "int64":
                case "decimal":
                case "double":
                    return Number;
                case "datetime":
                case "datetimeoffset":
                case "timespan":
                    return Number;
                case "byte[]":
                case "object":
                case "sqlhierarchyid":
                    return Text;
                case "guid":
                case "string":
                    return Text;
                default:
                    // Debug.Print is compiled only into debug builds, so in release builds an
                    // unknown type falls to Text and nothing is printed.
                    System.Diagnostics.Debug.Print("DataType: " + columnType.Name.ToLowerInvariant());
                    return Text;
            }
        }
    }

    #endregion
}
