/*
 * Custom text format whose one setting is a text case string, null by default; its reduced JSON
 * carries only that value.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class TextCustomPropertyFormat : TextPropertyFormatBase
    {
        public TextCustomPropertyFormat()
        {
            this.Case = null;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedTextFormat.Custom.ToStringValue();

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            // The reduced key is textCase while the data member is named case, and no f key is
            // written here.
            jw.WriteProperty("textCase", this.Case);
        }

        [DataMember(Name = "case", EmitDefaultValue = false)]
        public string Case { get; set; }
    }
}
