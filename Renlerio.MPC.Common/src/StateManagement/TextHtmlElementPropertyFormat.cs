namespace Renlerio.MPC.Common.StateManagement
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using Renlerio.Common.Utility;
    using Renlerio.Core.Utility;
    using Renlerio.Core.Utility.Collections;

    /// <summary>
    /// Wraps a text value in an HTML element with the given tag and attributes.
    /// </summary>
    [DataContract]
    public class TextHtmlElementPropertyFormat : TextPropertyFormatBase, IConditionalFormat
    {
        public TextHtmlElementPropertyFormat()
        {
            this.TagName = null;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedTextFormat.HtmlElement.ToStringValue();

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            jw.WriteProperty("tag", this.TagName);
            // The attribute block is only written when there is at least one attribute.
            if (this.Attributes != null && this.Attributes.Count > 0)
            {
                var dict = new CaseInsensitiveDictionary<string>();

                foreach (var attr in this.Attributes)
                {
                    // Keys listed in NonAttributes become top-level JSON properties; all others go
                    // inside "attr". A null value is written as null, and keys that differ only by
                    // case throw in the case-insensitive dictionary.
                    if (StringFormatter.NonAttributes.Contains(attr.Key))
                        jw.WriteProperty(attr.Key, attr.Value?.ToString());
                    else
                        dict.Add(attr.Key, attr.Value?.ToString());
                }

                jw.WriteProperty("attr", Serializer.ToJson(dict));
            }
        }

        /// <summary>
        /// Gets or sets the name of the HTML tag.
        /// </summary>
        /// <remarks>To represent e.g. an HTML break: br</remarks>
        [DataMember(Name = "tag")]
        public string TagName { get; set; }

        [DataMember(Name = "attr")]
        public Dictionary<string, object> Attributes { get; set; }

        [DataMember(Name = "validOnReports", EmitDefaultValue = false)]
        public bool IsValidOnReports { get; set; }

        [IgnoreDataMember]
        public override bool IsHtmlFormat => true;
    }
}
