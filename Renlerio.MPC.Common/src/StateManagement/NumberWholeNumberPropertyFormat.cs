/*
 * Whole-number format that rounds to no decimal places: the reduced JSON always carries precision
 * 0, and it carries the rounding mode only when that is not AwayFromZero.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class NumberWholeNumberPropertyFormat : NumberPropertyFormatBase, IMidpointRounding
    {
        public NumberWholeNumberPropertyFormat()
        {
            this.Digits = 1;
            this.Rounding = MidpointRounding.ToEven;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedNumberFormat.WholeNumber.ToStringValue();

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string DefaultFormatString => "0";

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            jw.WriteProperty("f", this.FormatString ?? this.DefaultFormatString);
            // A fixed precision of 0 matches GetRoundingDecimalPlaces below, which also returns 0.
            jw.WriteProperty("p", "0");
            // ToEven, the constructor default, has the numeric value 0 and is written as r: 0;
            // AwayFromZero (1) leaves r out.
            if (this.Rounding != MidpointRounding.AwayFromZero)
            {
                jw.WriteProperty("r", (int)this.Rounding);
            }
        }

        /// <summary>
        /// Gets or sets the number of digits.
        /// </summary>
        [DataMember(Name = "digits")]
        public int Digits { get; set; }

        /// <summary>
        /// EmitDefaultValue drops ToEven here because it is the enum's zero value, so the data
        /// contract and the reduced JSON omit different modes.
        /// </summary>
        [DataMember(Name = "rounding", EmitDefaultValue = false)]
        public MidpointRounding Rounding { get; set; }

        /// <inheritdoc/>
        public int GetRoundingDecimalPlaces(CultureInfo culture)
        {
            // The culture is not read; the answer is always zero places.
            return 0;
        }
    }
}
