namespace Renlerio.MPC.Common.StateManagement
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Renlerio.Common.Utility;
    using Renlerio.Core.Utility;
    using Renlerio.Imaging.Lib;
    using Renlerio.MPC.Common.Imaging;

    /// <summary>
    /// Money format settings; defaults to two fixed decimals, no explicit symbol, negatives in
    /// parentheses and banker's rounding.
    /// </summary>
    [DataContract]
    public class NumberMoneyPropertyFormat : NumberPropertyFormatBase, IFloatingPointNumberFormat, IMidpointRounding, IMoneyNumberFormat
    {
        public NumberMoneyPropertyFormat()
        {
            this.MinDecimalPlaces = 2;
            this.MaxDecimalPlaces = 2;
            this.Precision = 2;
            this.Symbol = null;
            this.SymbolCulture = null;
            this.PaddingSpace = false;
            this.NegativeInParentheses = true;
            this.Rounding = MidpointRounding.ToEven;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedNumberFormat.Money.ToStringValue();

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string DefaultFormatString => "C2";

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            jw.WriteProperty("f", this.FormatString ?? this.DefaultFormatString);
            // The precision becomes a mask of zeros for the client, e.g. Precision 3 gives
            // "0.000"; zero or a negative value gives "0".
            jw.WriteProperty("p", this.Precision <= 0 ? "0" : "0." + new string('0', this.Precision));
            // AwayFromZero is left out of the JSON, so the client must treat a missing "r" as
            // AwayFromZero, not as the ToEven default set here.
            if (this.Rounding != MidpointRounding.AwayFromZero)
            {
                jw.WriteProperty("r", (int)this.Rounding);
            }

            // An empty symbol is written as is, so the client can tell "no symbol" apart from
            // null, which means "use the culture's symbol".
            if (this.Symbol != null)
            {
                jw.WriteProperty("s", this.Symbol);
            }

            if (!string.IsNullOrEmpty(this.SymbolCulture))
            {
                jw.WriteProperty("c", this.SymbolCulture);
            }

            if (this.PaddingSpace)
            {
                // Written as 1 only when set; a missing "ps" means no space.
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
        /// Gets or sets the symbol, or null if not set (can be empty string "" if no symbol needed)
        /// </summary>
        [DataMember(Name = "symbol", EmitDefaultValue = false)]
        public string Symbol { get; set; }

        /// <summary>
        /// Gets or sets the culture to use when looking up the currency symbol, or the default culture if this is null.
        /// </summary>
        [DataMember(Name = "symbolCulture", EmitDefaultValue = false)]
        public string SymbolCulture { get; set; }

        /// <summary>
        /// A value indicating whether or not to pad a single space between the symbol and the whole number.
        /// </summary>
        [DataMember(Name = "space", EmitDefaultValue = false)]
        public bool PaddingSpace { get; set; }

        /// <summary>
        /// A value indicating whether or not to display negative numbers in parentheses instead of having a leading negative sign.
        /// </summary>
        [DataMember(Name = "parenNeg")]
        public bool NegativeInParentheses { get; set; }

        /// <summary>
        /// With EmitDefaultValue false the enum's zero value is not serialized, so the reader falls
        /// back to that value, not to the ToEven set in the constructor.
        /// </summary>
        [DataMember(Name = "rounding", EmitDefaultValue = false)]
        public MidpointRounding Rounding { get; set; }

        /// <inheritdoc/>
        public int GetRoundingDecimalPlaces(CultureInfo culture)
        {
            // Rounding uses the maximum decimal places, not Precision, and ignores the culture;
            // e.g. MaxDecimalPlaces 2 rounds 1.005 to two places.
            return this.MaxDecimalPlaces;
        }
    }
}
