/*
 * Turns text fields describing a property into a typed item for a selector. The constructor parses
 * the data type and source strings into enums, and either one throws ArgumentException when
 * unrecognised. It then builds a bracketed formula token from the category and id.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;

namespace Renlerio.MPC.WinApps.Common.Controls
{
    public class PropertySelectorItem
    {
        public string Id { get; }
        public PropertyDataType DataType { get; }
        public ConfigPropertySourceType Source { get; }
        public string Label { get; }
        public int SeqNo { get; }
        public string Token { get; }
        public ItemCategory Category { get; }
        public bool IsStatic { get; }
        public bool IsModelInbound { get; }

        public string DisplayName => Label ?? Id;

        public PropertySelectorItem(
            string source,
            string propertyDataType,
            string format,
            string propertyId,
            string propertyLabel,
            int propertySeqNo,
            bool isStatic,
            bool isModelInbound,
            ItemCategory category = null)
        {
            // Parsing comes first, so an unrecognised data type throws before any property is
            // assigned.
            DataType = getPropertyDataType(propertyDataType, format);
            Source = getPropertySourceType(source);
            Id = propertyId;
            Label = propertyLabel;
            SeqNo = propertySeqNo;
            IsStatic = isStatic;
            IsModelInbound = isModelInbound;
            Category = category;
            // Token is computed last because getToken reads Category and Id, which must already be
            // assigned.
            Token = getToken();
        }
        /// <summary>
        /// Returns the id with an empty category part, e.g. Id Qty gives [.Qty].
        /// </summary>
        public string GetTokenAsRelative()
        {
            return "[." + Id + "]";
        }

        private string getToken()
        {
            if (Category != null)
            {
                // With category HDR and id Qty the token is [HDR.Qty].
                return "[" + Category.Id + "." + Id + "]";
            }
            return GetTokenAsRelative();
        }

        /// <summary>
        /// Matching is exact and case-sensitive; Number becomes DateTime or Number depending on
        /// NumberFormatter.IsDateTimeFormat(format).
        /// </summary>
        private PropertyDataType getPropertyDataType(string dataTypeText, string format)
        {
            switch (dataTypeText)
            {
                case "Text":
                    return PropertyDataType.Text;
                case "Number":
                    return NumberFormatter.IsDateTimeFormat(format) ? PropertyDataType.DateTime : PropertyDataType.Number;
                case "Boolean":
                    return PropertyDataType.Boolean;
                default:
                    // Any other text, including null, ends up here and aborts the whole
                    // construction.
                    throw new System.ArgumentException($"Cannot convert Design Center data type string " +
                        $"to PropertyDataType: {dataTypeText} (format: {format})");
            }
        }

        private ConfigPropertySourceType getPropertySourceType(string sourceText)
        {
            // A null, empty or blank source maps to None without error.
            if (string.IsNullOrWhiteSpace(sourceText))
            {
                return ConfigPropertySourceType.None;
            }

            var sourceType = sourceText.ToEnumValue(ConfigPropertySourceType.None, true);

            // None doubles as the parse fallback, so spelling out the None name here throws
            // just like unparsable text.
            if (sourceType == ConfigPropertySourceType.None)
            {
                throw new System.ArgumentException($"Cannot convert Design Center source type string " +
                    $"to ConfigPropertySourceType: {sourceText}");
            }

            return sourceType;
        }
    }
}
