using System;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// A single column in a ViewModel data view.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("PickerColumn - {InternalName}: {DataType}")]
    public sealed class PickerColumn
    {
        #region Constructors

        /// <summary>
        /// Create a new PickerColumn object for a column whose format
        /// comes from the master Property definitions (e.g. standard options
        /// pickers).
        /// </summary>
        /// <param name="columnInfo"></param>
        /// <param name="displayFormat"></param>
        /// <param name="displaySettings"></param>
        /// <param name="property"></param>
        public PickerColumn(PickerColumnInfo columnInfo, string displayFormat,
            PickerColumnDisplaySettings displaySettings, MasterProperty property)
        {
            // Column bound to a master property. The override format is resolved only when both a
            // display format and a property are present, otherwise it stays null.
            this.ColumnInfo = columnInfo;
            this.DisplayFormat = displayFormat;
            this.DisplaySettings = displaySettings;
            this.OverrideFormat = (!string.IsNullOrEmpty(displayFormat) && (property != null))
                ? MasterProperty.GetFormatWithResolution(property.DataType, displayFormat)
                : null;
            this.Property = property;
        }

        /// <summary>
        /// Create a new PickerColumn object for non-master property columns
        /// (Objects, Query Pickers, QuoteSummary).
        /// </summary>
        /// <param name="columnInfo"></param>
        /// <param name="displayFormat"></param>
        /// <param name="displaySettings"></param>
        /// <param name="cultureName"></param>
        public PickerColumn(PickerColumnInfo columnInfo, string displayFormat,
            PickerColumnDisplaySettings displaySettings, string cultureName)
        {
            // Column with no master property. It always ends with a non-null OverrideFormat
            // carrying the given culture, unless a "prop:" format is found.
            this.ColumnInfo = columnInfo;
            this.DisplayFormat = getDisplayFormat(displayFormat
                , columnInfo.DisplayDataType);
            this.DisplaySettings = displaySettings;
            DataType = StringExt.ToEnumValue(columnInfo.DataType, PropertyDataType.Text);
            // A display format of "prop:<id>" borrows the formatting of that master property,
            // matched case-insensitively.
            string propId = this.DisplayFormat.StartsWith("prop:", StringComparison.CurrentCultureIgnoreCase)
                ? this.DisplayFormat.Substring("prop:".Length) : null;
            if (!string.IsNullOrEmpty(propId))
            {
                // Format should be defined by a master property, do not raise exception because even if one property is wrong, whole config will not work
                try
                {
                    // Failures are logged and ignored, so one misconfigured property cannot stop
                    // the whole picker configuration from loading.
                    MasterProperty columnProperty = UserState.Util.GetEngineDirect(null).CategoryOptionInfo.GetProperty(propId);
                    if (columnProperty.HasFormat)
                    {
                        //Get the clone of the format so that the properties like IsCompressed can work as expected as well as not give ambiguous results.
                        this.OverrideFormat = columnProperty.InternalFormat;
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "Unable to resolve property '" + propId + "' for picker.");
                }
            }
            if (OverrideFormat == null)
            {
                // Allows overriding format in requests going to the server via
                // 'DisplayFormat="{FormatString or DataType}"'.
                this.OverrideFormat = (DataType == PropertyDataType.Boolean && StringExt.AreEqual("Graphical", this.DisplayFormat)
                    ? new BooleanGraphicalPropertyFormat() : MasterProperty.GetFormatWithResolution(DataType, this.DisplayFormat)
                    );
                // The culture is set only on a format built here. A format borrowed through
                // "prop:" keeps its own culture.
                OverrideFormat.Culture = cultureName;
            }

            this.Property = null;
        }
        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Falls back to "DateTime" for date columns with no format and to an empty string
        /// otherwise. It never returns null, which keeps the StartsWith call safe.
        /// </summary>
        static string getDisplayFormat(string displayFormat, string displayDataType) =>
                !string.IsNullOrEmpty(displayFormat) ? displayFormat
                    : (!string.IsNullOrEmpty(displayDataType) && displayDataType == "DateTime"
                    ? displayDataType : (string.Empty));

        /// <summary>
        /// Data type of this column (from client's perspective).
        /// </summary>
        public PropertyDataType DataType { get; private set; }
        /// <summary>
        /// This is the sort order well assumed by the client.
        /// </summary>
        public int FinalSortOrder { set; get; }
        /// <summary>
        /// We Internally Ensure, The First Column of the Picker, IS the Identifier Column, using the
        /// naming convention, ID[N] for that first (or sometimes more) column name.
        /// </summary>
        public bool IsIdColumn { set; get; }

        public PickerColumnDisplaySettings DisplaySettings { get; }
        public PickerColumnInfo ColumnInfo { get; }
        /// <summary>
        /// Internal column name (e.g. a property ID needed for named reference).
        /// </summary>
        public string InternalName => ColumnInfo.Name;
        /// <summary>
        /// Column's specified display format, or NULL if column has no specified format.
        /// </summary>
        public string DisplayFormat { get; }
        /// <summary>
        /// User-defined format (may be NULL).
        /// </summary>
        public PropertyFormatBase OverrideFormat { get; }
        /// <summary>
        /// If this column is associated with a master Property, this holds its ref.
        /// </summary>
        public MasterProperty Property { get; }
        #endregion //Properties
    }
}
