/*
 * Holds how one picker column is shown: its position, names, data type, width, alignment,
 * visibility, wrapping and source attribute. Only code in the same assembly can create it or
 * change its settable properties, and the index, names, data type and width stay fixed after
 * construction.
 */
using Renlerio.MPC.Common.CustomFunctions;

namespace Renlerio.MPC.Common.Picker
{
    public class PickerColumnDisplaySettings
    {
        /// <summary>
        /// The optional arguments default to not visual, display index 0, no word wrap and
        /// SourceAttribute.None.
        /// </summary>
        internal PickerColumnDisplaySettings(int columnIndex, string name, string displayName, string displayDataType,
            bool isTimeZoneIndependent, string displayWidth, string alignment, bool? isVisible, bool isVisual = false, int displayIndex = 0, bool wordWrap = false,
            SourceAttribute sourceAttribute = SourceAttribute.None)
        {
            InternalName = name;
            ColumnIndex = columnIndex;
            DisplayName = displayName;
            DisplayDataType = displayDataType;
            IsTimeZoneIndependent = isTimeZoneIndependent;
            DisplayWidth = displayWidth;
            Alignment = alignment;
            WordWrap = wordWrap;
            IsVisible = isVisible;
            IsVisual = isVisual;
            DisplayIndex = displayIndex;
            SourceAttribute = sourceAttribute;
        }

        public int ColumnIndex { get; private set; }
        public string InternalName { get; private set; }
        public string DisplayName { get; private set; }
        public string DisplayDataType { get; private set; }
        public string DisplayWidth { get; private set; }
        /// <summary>
        /// The constructor does not set this, so it is null until assembly code assigns it;
        /// TargetProperty and IsIdColumn likewise keep their defaults until set.
        /// </summary>
        public string ColumnFilter { get; internal set; }
        public string Alignment { get; internal set; }
        public bool IsTimeZoneIndependent { get; }
        public bool WordWrap { get; internal set; }
        /// <summary>
        /// Nullable, so a column can be left with no visibility value at all.
        /// </summary>
        public bool? IsVisible { get; internal set; }
        public bool IsVisual { get; internal set; }

        public string TargetProperty { get; internal set; }

        public int DisplayIndex { get; internal set; }

        public bool IsIdColumn { get; internal set; }

        public SourceAttribute SourceAttribute { get; internal set; }
    }

}
