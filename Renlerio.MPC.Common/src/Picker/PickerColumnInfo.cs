using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// A single column in a ViewModel data view.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Name}: {DataType}")]
    public class PickerColumnInfo
    {
        /// <summary>
        /// The raw format given at construction. RawFormat and DisplayDataType both read it.
        /// </summary>
        readonly string _format;

        public PickerColumnInfo(string name, string displayName, string dataType, string format,
        string[] filterList = null, ClientListDefn filterListDefn = null, string preFilter = null,
            bool isVisual = false, bool isHidden = false, float? width = null, string targetProperty = null,
            bool enableMapping = true, int displayIndex = 0, bool isTimeZoneIndependent = false, bool wordWrap = false,
            SourceAttribute sourceAttribute = SourceAttribute.None)
        {
            this.Name = name;
            this.DisplayName = displayName;
            this.DataType = dataType;

            this.IsVisual = isVisual;
            this.IsHidden = isHidden;
            this.Width = width;
            this.WordWrap = wordWrap;
            this.SourceAttribute = sourceAttribute;

            _format = format;
            this.FilterList = filterList;
            this.FilterListDefn = filterListDefn;
            this.TargetProperty = targetProperty;
            this.EnableMapping = enableMapping;
            this.PreFilter = preFilter;
            this.DisplayIndex = displayIndex;
            this.IsTimeZoneIndependent = isTimeZoneIndependent;
            // DateTime columns always count as having both date and time parts.
            if ("DateTime" == dataType)
            {
                this.HasDateFormat = true;
                this.HasTimeFormat = true;
            }
            else if ("Number" == dataType)
            {
                // Check formatting:
                if (NumberFormatter.IsDateTimeFormat(format, out bool hasDateFormat, out bool hasTimeFormat))
                {
                    this.HasDateFormat = hasDateFormat;
                    this.HasTimeFormat = hasTimeFormat;
                }
            }
        }

        /// <summary>
        /// Basic name of this column or it's source from which it is
        /// generated.
        /// </summary>
        public string Name
        { get; }
        /// <summary>
        /// Pretty name for display at the client end.
        /// </summary>
        public string DisplayName
        { get; }
        /// <summary>
        /// Data type of this column. The data type of the column. Must be one
        /// of: Boolean, DateTime, Guid,
        /// List, Number, or Text.
        /// </summary>
        public string DataType
        { get; }
        /// <summary>
        /// This is used to know that the type corresponding to DateTime should be applied and known as a non-SQL datetime types it also requires format for example short DateTime.
        /// This Value is applicable only for the DataType Number specified above. DateTime when set sets it to HasDateFormat and HasTimeFormat true.
        /// </summary>
        public bool HasDateFormat { get; }
        /// <summary>
        /// This is used to know that the type corresponding to DateTime should be applied and known as a non-SQL datetime types (long datetime types).
        /// This Value is applicable only for the DataType Number specified above. DateTime when set sets it to HasDateFormat and HasTimeFormat true.
        /// </summary>
        public bool HasTimeFormat { get; }
        /// <summary>
        /// Specifies that the formatting is independent of the user's time zone setting.
        /// </summary>
        public bool IsTimeZoneIndependent { get; }
        /// <summary>
        /// True for DateTime columns and for Number columns with a date/time format. This flag
        /// drives time-zone conversion and alignment.
        /// </summary>
        public bool IsDateTime => this.HasDateFormat || this.HasTimeFormat;
        /// <summary>
        /// Indicates the datatype of the column is boolean
        /// </summary>
        public bool IsBoolean => "Boolean" == this.DataType;
        public bool IsNumeric => "Number" == this.DataType;
        public bool IsGuid => "Guid" == this.DataType;
        /// <summary>
        /// Indicates the datatype of the column is text
        /// </summary>
        public bool IsText => "Text" == this.DataType;
        /// <summary>
        /// Should the data be displayed in the grid.  If set to true then filtering will not be available etc.
        /// </summary>
        public bool IsVisual { get; }
        /// <summary>
        /// If set to true then the column will always be hidden and exclued from the Filter Dialog Information
        /// </summary>
        public bool IsHidden { get; }
        /// <summary>
        /// indicates columns must have automatic word wrapping.
        /// </summary>
        public bool WordWrap { get; }
        /// <summary>
        /// If set to true then the column will always always query the imported data to return a particular value, this form is good for instances where
        /// the entire grid isn't known on the client
        /// </summary>
        public SourceAttribute SourceAttribute { get; }
        /// <summary>
        /// Width of this column in the resulting grid or Nothing to autoformat.  Use 35 for columns that hold just a button or small image.
        /// </summary>
        public float? Width { get; }

        /// <summary>
        /// Indicates if this column is a category-extension property.
        /// </summary>
        public virtual bool IsCategoryExtensionColumn => false;

        /// <summary>
        /// Format specified for this column. If Nothing, no format is specified.
        /// </summary>
        public string RawFormat { get { return _format; } }

        /// <summary>
        /// Any filter options for this column, as the list of options to display.
        /// </summary>
        public virtual string[] FilterList { get; }

        /// <summary>
        /// If this is not null, then the filter on this column must be a dropdown and gets
        /// it options from the client-side list defined by this object.
        /// </summary>
        public ClientListDefn FilterListDefn { get; protected set; }

        /// <summary>
        /// If this property identifier is set, and this column is visible as a
        /// hyperlink, then if the user clicks this link, the client should
        /// insert an -hv with this property's value which will cause that
        /// property to be set on the client.
        /// </summary>
        public string TargetProperty { get; }
        /// <summary>
        /// Whether to build the mapping that is used to insert this column into the cart.
        /// </summary>
        public bool EnableMapping { get; }
        /// <summary>
        /// A local filter that will be persisted in the category-extension session
        /// used to decide if this option is shown or not.
        /// </summary>
        public string PreFilter { get; protected set; }
        /// <summary>
        /// In a multi-column environment if you would like to shuffle the order on the column picker you can do so.
        /// </summary>
        public int DisplayIndex { get; internal set; }
        /// <summary>
        /// Whether or not this column is an ID column (one of first column names)
        /// </summary>
        public bool IsIdColumn { get; internal set; }
        /// <summary>
        /// The Filter List ID for a runtime category.
        /// </summary>
        public string RuntimeFilterListId { get; internal set; }

        /// <summary>
        /// For date/time columns the raw format is exposed as the display data type, so the client
        /// sees the date pattern. Other columns report the plain data type.
        /// </summary>
        internal string DisplayDataType
        {
            get
            {
                if (!IsDateTime)
                {
                    return DataType;
                }

                return _format ?? DataType;
            }
        }
    }
}
