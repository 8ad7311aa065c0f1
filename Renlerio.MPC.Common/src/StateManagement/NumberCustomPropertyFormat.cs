namespace Renlerio.MPC.Common.StateManagement
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    /// <summary>
    /// Custom numeric format using a .NET custom pattern, "#,##0" by default, with banker's
    /// rounding.
    /// </summary>
    [DataContract]
    public class NumberCustomPropertyFormat : NumberPropertyFormatBase, IMidpointRounding
    {
        public NumberCustomPropertyFormat()
        {
            this.FormatString = "#,##0";
            this.Rounding = MidpointRounding.ToEven;
        }

        /// <summary>
        /// Gets a valid number format, must never be <see langword="null"/>.
        /// This item is not used in Agent or Museum since the custom format does not store decimal point info in the DE nor onto the item.
        /// It should only be used in ETR, where users have specified the decimal point info in the artwork.
        /// <seealso href="https://docs.microsoft.com/en-us/dotnet/standard/base-types/formatting-types"/>
        /// </summary>
        public static NumberCustomPropertyFormat DefaultNumberFormat { get; } = new NumberCustomPropertyFormat() { FormatString = "0.########" };

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedNumberFormat.Custom.ToStringValue();

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            jw.WriteProperty("f", this.FormatString ?? this.DefaultFormatString);
            if (this.Rounding != MidpointRounding.AwayFromZero)
            {
                jw.WriteProperty("r", (int)this.Rounding);
            }
        }

        /// <summary>
        /// Used only when FormatString is null; the constructor always sets FormatString.
        /// </summary>
        [IgnoreDataMember]
        public override string DefaultFormatString => "N";

        [DataMember(Name = "rounding", EmitDefaultValue = false)]
        public MidpointRounding Rounding { get; set; }

        /// <summary>
        /// Gets the number of decimal places needed to support the custom format
        /// </summary>
        /// <param name="formatCulture">Not used: '.' marks the decimal point of a custom pattern in every culture</param>
        public int GetRoundingDecimalPlaces(CultureInfo formatCulture = null)
        {
            var decimalPlaces = 0;

            // A null pattern means nothing to round to, so zero places.
            if (this.FormatString == null)
            {
                return decimalPlaces;
            }

            // In a custom pattern '.' always marks the decimal point, whatever the culture.
            var indexOfDecimal = this.FormatString.IndexOf('.');

            if (indexOfDecimal > -1)
            {
                // Counts only the unbroken run of '0' and '#' after the separator; e.g.
                // "#,##0.00#" gives 3, and "0.00%" gives 2.
                decimalPlaces = this.FormatString.Substring(indexOfDecimal + 1).TakeWhile(c => c == '0' || c == '#').Count();
            }

            return decimalPlaces;
        }
    }
}
