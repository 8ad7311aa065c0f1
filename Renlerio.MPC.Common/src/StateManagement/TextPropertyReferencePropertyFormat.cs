namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    /// <summary>
    /// Takes its format from another property named by PropRef.
    /// </summary>
    [DataContract]
    public class TextPropertyReferencePropertyFormat : TextPropertyFormatBase, IPropertyReferenceFormat
    {
        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedTextFormat.PropertyReference.ToStringValue();

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            jw.WriteProperty("propRef", this.PropRef);
        }

        /// <summary>
        /// Gets a value indicating which property provided the format string for this format.
        /// </summary>
        [DataMember(Name = "propRef", EmitDefaultValue = false)]
        public string PropRef { get; set; }
    }
}
