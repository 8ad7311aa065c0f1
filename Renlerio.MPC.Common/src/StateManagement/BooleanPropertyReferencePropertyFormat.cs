namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    /// <summary>
    /// Takes its labels from another property named by PropRef.
    /// </summary>
    [DataContract]
    public class BooleanPropertyReferencePropertyFormat : BooleanPropertyFormatBase, IPropertyReferenceFormat
    {
        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedBooleanFormat.PropertyReference.ToStringValue();

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            // Only the reference is sent, not the true and false labels.
            jw.WriteProperty("propRef", this.PropRef);
        }

        /// <summary>
        /// Gets a value indicating which property provided the format string for this format.
        /// </summary>
        [DataMember(Name = "propRef", EmitDefaultValue = false)]
        public string PropRef { get; set; }
    }
}
