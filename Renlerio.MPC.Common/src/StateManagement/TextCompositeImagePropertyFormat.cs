/*
 * Composite image format for text values: it holds an imaging query, a style and a choice of which
 * query setting a text value overrides. The reduced JSON writes the override name, the query as
 * JSON text and the style, each only when set. GetValueOverriddenFormat builds a new format for
 * each value, copies the query into it and applies the value to the chosen setting, leaving this
 * format unchanged.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using Renlerio.Common.Utility;
    using Renlerio.Core.Utility;
    using Renlerio.Imaging.Lib.Core;
    using Renlerio.MPC.Common.Imaging;

    [DataContract]
    public class TextCompositeImagePropertyFormat : TextPropertyFormatBase, IConditionalFormat
    {
        public TextCompositeImagePropertyFormat()
        {
            // A query exists from construction, so the reduced JSON includes it unless a caller
            // sets Query to null.
            this.Query = new ImagingQuery();
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedTextFormat.CompositeImage.ToStringValue();

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            if (this.ValueOverride != StringFormatter.CompositeImage_ValueOverrideProperty.NotSpecified)
            {
                jw.WriteProperty("valueOverride", this.ValueOverride.ToString());
            }

            if (this.Query != null)
            {
                // The query is serialized separately and written as a string value, not as a
                // nested object.
                jw.WriteProperty("query", Serializer.ToJson(this.Query));
            }

            if (this.Style != null)
            {
                jw.WriteProperty("style", this.Style);
            }
        }

        /// <summary>
        /// Creates a copy of this format with the overridden setting taken from the value.
        /// </summary>
        /// <param name="value"> The value. </param>
        public TextCompositeImagePropertyFormat GetValueOverriddenFormat(string value)
        {
            var format = new TextCompositeImagePropertyFormat();

            // Building a new query from this one's query string gives the copy its own object, so
            // the edits below do not reach this format's query.
            if (this.Query != null)
            {
                format.Query = new ImagingQuery(this.Query.ToQueryString());
                format.Query.InitializeDefault();
                format.Style = this.Style;

                if (this.ValueOverride != StringFormatter.CompositeImage_ValueOverrideProperty.NotSpecified)
                {
                    // First throws when the copied query has no composition or no render query, so
                    // an override needs at least one of each.
                    var compositionQuery = format.Query.CompositionQueries.First();
                    var renderQuery = compositionQuery.RenderQueries.First();

                    switch (this.ValueOverride)
                    {
                        case StringFormatter.CompositeImage_ValueOverrideProperty.CompositionName:
                            compositionQuery.CompositionName = value;
                            break;
                        case StringFormatter.CompositeImage_ValueOverrideProperty.CropToArea:
                            // For the parsed settings, a value that fails to parse leaves the
                            // copied setting as it was and raises no error.
                            if (Area.TryParse(value, out var valueCropToArea))
                            {
                                renderQuery.CropToArea = valueCropToArea;
                            }
                            break;
                        case StringFormatter.CompositeImage_ValueOverrideProperty.CropToElement:
                            renderQuery.CropToElementName = value;
                            break;
                        case StringFormatter.CompositeImage_ValueOverrideProperty.SmartCrop:
                            if (bool.TryParse(value, out var valueSmartCrop))
                            {
                                renderQuery.SmartCrop = valueSmartCrop;
                            }
                            break;
                        case StringFormatter.CompositeImage_ValueOverrideProperty.SmartCropThreshold:
                            // This overload parses with the current culture, so under a culture
                            // whose decimal separator is a comma, "0.5" reads as 5.
                            if (double.TryParse(value, out var valueSmartCropThreshold))
                            {
                                renderQuery.SmartCropThreshold = valueSmartCropThreshold;
                            }
                            break;
                        case StringFormatter.CompositeImage_ValueOverrideProperty.Style:
                            format.Style = value;
                            break;
                    }
                }
            }
            else
            {
                // With no source query, the copy keeps the query its own constructor made, and
                // neither the style nor the override is applied.
                format.Query.InitializeDefault();
            }

            return format;
        }

        /// <summary>
        /// NotSpecified turns overriding off; the reduced JSON then leaves the key out and the copy
        /// keeps the query's own settings.
        /// </summary>
        [DataMember(Name = "valueOverride")]
        public StringFormatter.CompositeImage_ValueOverrideProperty ValueOverride { get; set; }

        [DataMember(Name = "style")]
        public string Style { get; set; }

        [DataMember(Name = "query")]
        public ImagingQuery Query { get; set; }

        [DataMember(Name = "validOnReports", EmitDefaultValue = false)]
        public bool IsValidOnReports { get; set; }
    }
}
