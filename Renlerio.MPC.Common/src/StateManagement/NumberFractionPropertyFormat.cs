/*
 * Fraction format in the number category: notation and mode are stored as strings for
 * serialization, and the reduced JSON turns them back into enum numbers alongside the argument and
 * the reduce flag.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;
using Renlerio.Common.Utility;

    [DataContract]
    public class NumberFractionPropertyFormat : NumberPropertyFormatBase
    {
        public NumberFractionPropertyFormat()
        {
            // Defaults are decimal notation, halves mode with an argument of 2, and no reduction.
            this.Notation = ImproperFractionNotation.Decimal.ToStringValue();
            this.Mode = FractionFormatMode.Halves.ToStringValue();
            this.Arg = 2;
            this.Reduce = false;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedNumberFormat.Fraction.ToStringValue();

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string DefaultFormatString => null;

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            // Writes null unless FormatString is set, because this format has no default string.
            jw.WriteProperty("f", this.FormatString ?? this.DefaultFormatString);
            // The stored string is mapped back to its enum and written as an integer; Decimal
            // here, and Halves on the next line, are handed to the conversion as its default.
            jw.WriteProperty("notation", (int)this.Notation.ToEnumValue(ImproperFractionNotation.Decimal, false));
            jw.WriteProperty("mode", (int)this.Mode.ToEnumValue(FractionFormatMode.Halves, false));
            jw.WriteProperty("arg", this.Arg);
            jw.WriteProperty("reduce", this.Reduce);
        }

        [DataMember(Name = "notation")]
        public string Notation { get; set; }

        [DataMember(Name = "mode")]
        public string Mode { get; set; }

        [DataMember(Name = "arg")]
        public int Arg { get; set; }

        [DataMember(Name = "reduce")]
        public bool Reduce { get; set; }
    }
}
