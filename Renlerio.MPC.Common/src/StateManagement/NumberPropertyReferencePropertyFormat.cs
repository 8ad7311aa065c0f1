/*
 * Number format whose display pattern comes from another property named by PropRef; its reduced
 * JSON holds only that name, and it has no default format string.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class NumberPropertyReferencePropertyFormat : NumberPropertyFormatBase, IPropertyReferenceFormat
    {
        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedNumberFormat.PropertyReference.ToStringValue();

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            // Only propRef is written, so FormatString does not appear in this format's reduced
            // JSON.
            jw.WriteProperty("propRef", this.PropRef);
        }

        /// <summary>
        /// Gets a value indicating which property provided the format string for this format.
        /// </summary>
        [DataMember(Name = "propRef", EmitDefaultValue = false)]
        public string PropRef { get; set; }

        [IgnoreDataMember]
        public override string DefaultFormatString => null;
    }
}
