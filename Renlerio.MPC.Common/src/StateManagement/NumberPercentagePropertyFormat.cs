namespace Renlerio.MPC.Common.StateManagement
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    /// <summary>
    /// Percentage format with two fixed decimals and banker's rounding by default.
    /// </summary>
    [DataContract]
    public class NumberPercentagePropertyFormat : NumberPropertyFormatBase, IFloatingPointNumberFormat, IMidpointRounding
    {
        public NumberPercentagePropertyFormat()
        {
            this.MinDecimalPlaces = 2;
            this.MaxDecimalPlaces = 2;
            this.Precision = 2;
            this.PaddingSpace = false;
            this.Rounding = MidpointRounding.ToEven;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedNumberFormat.Percentage.ToStringValue();

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string DefaultFormatString => "P2";

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            jw.WriteProperty("f", this.FormatString ?? this.DefaultFormatString);
            // Same mask rule as money: Precision 2 gives "0.00", zero or less gives "0".
            jw.WriteProperty("p", this.Precision <= 0 ? "0" : "0." + new string('0', this.Precision));
            if (this.Rounding != MidpointRounding.AwayFromZero)
            {
                jw.WriteProperty("r", (int)this.Rounding);
            }

            // Only written when set; a missing "ps" means no space before the percent sign.
            if (this.PaddingSpace)
            {
                jw.WriteProperty("ps", 1);
            }
        }

        /// <summary>
        /// Gets or sets the minimum number of decimal places (if needed, zeroes will "pad" the decimal side)
        /// </summary>
        [DataMember(Name = "minDec")]
        public int MinDecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of decimal places (the decimal side will round up over this number)
        /// </summary>
        [DataMember(Name = "maxDec")]
        public int MaxDecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the number of significant digits to round the value to.
        /// </summary>
        [DataMember(Name = "precision")]
        public int Precision { get; set; }

        /// <summary>
        /// A value indicating whether or not to pad a single space between the symbol and the whole number.
        /// </summary>
        [DataMember(Name = "space", EmitDefaultValue = false)]
        public bool PaddingSpace { get; set; }

        [DataMember(Name = "rounding", EmitDefaultValue = false)]
        public MidpointRounding Rounding { get; set; }

        /// <inheritdoc/>
        public int GetRoundingDecimalPlaces(CultureInfo culture)
        {
            // Two extra places because the stored value is a fraction of one; e.g. 0.12345 with
            // MaxDecimalPlaces 2 rounds to 4 places, 0.1235, shown as 12.35%.
            return this.MaxDecimalPlaces + 2;
        }

        /// <summary>
        /// Applies the percent patterns of this format to the culture.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <returns>
        /// The <see cref="CultureInfo"/>.
        /// </returns>
        public CultureInfo UpdateCultureInfo(CultureInfo info)
        {
            // A read-only culture, such as a cached one, cannot have its patterns changed, so a
            // writable copy is made; the caller must use the returned instance.
            if (info.IsReadOnly)
            {
                info = new CultureInfo(info.Name);
            }

            // Pattern 0 puts a space between the number and the percent sign ("n %"); pattern 1
            // does not ("n%").
            info.NumberFormat.PercentPositivePattern = this.PaddingSpace ? 0 : 1;
            info.NumberFormat.PercentNegativePattern = this.PaddingSpace ? 0 : 1;
            return info;
        }
    }
}
