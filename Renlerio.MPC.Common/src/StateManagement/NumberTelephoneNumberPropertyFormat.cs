/*
 * Telephone number format for numeric values whose only setting is a separator string, null by
 * default, which is the sole key of its reduced JSON.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class NumberTelephoneNumberPropertyFormat : NumberPropertyFormatBase
    {
        public NumberTelephoneNumberPropertyFormat()
        {
            this.Separator = null;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedNumberFormat.TelephoneNumber.ToStringValue();

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string DefaultFormatString => null;

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            // The key is written even when Separator is null, and no format string is written for
            // this format.
            jw.WriteProperty("sep", this.Separator);
        }

        [DataMember(Name = "sep")]
        public string Separator { get; set; }
    }
}
