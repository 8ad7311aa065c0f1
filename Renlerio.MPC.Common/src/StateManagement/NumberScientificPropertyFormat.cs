/*
 * Scientific number format that keeps a decimal place count, 6 by default, and writes a single
 * pattern to the reduced JSON.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class NumberScientificPropertyFormat : NumberPropertyFormatBase
    {
        public NumberScientificPropertyFormat()
        {
            this.DecimalPlaces = 6;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedNumberFormat.Scientific.ToStringValue();

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string DefaultFormatString => "E";

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            // A null FormatString falls back to E; DecimalPlaces travels only in the data contract
            // as dec, not in this output.
            jw.WriteProperty("f", this.FormatString ?? this.DefaultFormatString);
        }

        [DataMember(Name = "dec")]
        public int DecimalPlaces { get; set; }
    }
}
