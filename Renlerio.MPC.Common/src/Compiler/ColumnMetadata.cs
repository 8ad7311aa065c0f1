using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common.Compiler
{
    /// <summary>
    /// Display settings of one list column, read from the column element of a list's metadata XML
    /// (metadata/columnSettings/column with name, outputParamId, isVisualColumn, isHidden and width)
    /// and sent to the client as JSON with the same names.
    /// </summary>
    public sealed class ColumnMetadata
    {
        [JsonProperty("isVisualColumn")]
        public bool IsVisualColumn { get; private set; }

        [JsonProperty("isHidden")]
        public bool IsHidden { get; private set; }

        [JsonProperty("width", NullValueHandling = NullValueHandling.Ignore)]
        public float? Width { get; private set; }

        /// <summary>
        /// Builds the settings from their text forms, bool.ToString text for the flags; text that
        /// does not parse leaves the flag false and the width null.
        /// </summary>
        public static ColumnMetadata Build(string isVisualColumn, string isHidden, string width)
        {
            return new ColumnMetadata
            {
                IsVisualColumn = bool.TryParse(isVisualColumn, out bool visual) && visual,
                IsHidden = bool.TryParse(isHidden, out bool hidden) && hidden,
                Width = float.TryParse(width, NumberStyles.Float, CultureInfo.InvariantCulture, out float w) ? w : (float?)null
            };
        }

        /// <summary>
        /// The settings of the column whose name or output parameter id matches, ignoring case.
        /// Null when there is no metadata XML; a column the XML does not describe gets the
        /// defaults (not visual, not hidden, no width).
        /// </summary>
        public static ColumnMetadata Extract(string metadataXml, string columnName)
        {
            if (string.IsNullOrWhiteSpace(metadataXml)) return null;

            XElement column = XDocument.Parse(metadataXml).Descendants("column")
                .FirstOrDefault(e => string.Equals((string)e.Attribute("name"), columnName, StringComparison.OrdinalIgnoreCase)
                                  || string.Equals((string)e.Attribute("outputParamId"), columnName, StringComparison.OrdinalIgnoreCase));

            return Build((string)column?.Attribute("isVisualColumn"), (string)column?.Attribute("isHidden"), (string)column?.Attribute("width"));
        }
    }
}
