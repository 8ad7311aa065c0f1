/*
 * Holds one property value for an option, with the property's client control id and id taken from
 * the property sheet row given to the constructor. String values are normalised once at
 * construction: markup is detected, and plain text that is not user input gets its line breaks
 * turned into BR markup. The result of that check is kept in IsHtmlValue. The other flags are
 * fixed at construction or set internally afterwards.
 */
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.UI
{
    public sealed class OptionProp
    {
        /// <summary>
        /// Set only through the out parameter of sanitizeValue during construction.
        /// </summary>
        private readonly bool _isHtmlValue;

        /// <summary>
        /// The row indexes the property sheet for the control id, property id and, when propSource
        /// is null, the property source.
        /// </summary>
        internal OptionProp(IPropSheetCalc propSheet, int row, object value, string propSource = null, bool isPreviewable = false, bool isOverridable = false, bool isOverridden = false, PropertyRenderContext renderContext=null)
        {
            ClientId = propSheet.GetClientPropertyControlId(row);
            PropertyId = propSheet.GetPropId(row);
            Value = sanitizeValue(propSheet, row, value, isOverridable, propSource, out _isHtmlValue);
            IsPreviewable = isPreviewable;
            IsOverridden = isOverridden;
            RenderContext = renderContext;
        }

        public PropertyRenderContext RenderContext { get; }
        public string ClientId { get; }
        public string PropertyId { get; }
        public object Value { get; }
        public bool IsHtmlValue => _isHtmlValue;
        public bool IsPreviewable { get; }
        public ClientListDefn DynamicListDefn { get; internal set; }
        public bool Error { get; internal set; }
        public bool Hidden { get; internal set; }
        public bool IsReadOnly { get; internal set; }
        public bool IsOverridden { get; }

        /// <summary>
        /// Non-string values pass through untouched and are never marked as HTML.
        /// </summary>
        private static object sanitizeValue(IPropSheetCalc propSheet, int row, object value, bool isOverridable, string propSource, out bool containsHtml)
        {
            var s = value as string;
            if (s == null)
            {
                containsHtml = false;
                return value;
            }

            // Markup is detected before whitespace is stripped, so containsHtml reflects the value
            // as given.
            containsHtml = WebCommon.ContainsHtmlMarkup(s);
            if (containsHtml) s = s.StripXmlWhitespace();

            // The value is returned without line-break conversion when the property is
            // overridable, when its source is "Input", or when it holds markup. An explicit
            // propSource wins over the sheet's source for the row.
            if (isOverridable || "Input" == (propSource ?? propSheet.GetPropSource(row)) || containsHtml) return s;

            return WebCommon.ReplaceLineBreaksWithBR(s);
        }
    }
}
