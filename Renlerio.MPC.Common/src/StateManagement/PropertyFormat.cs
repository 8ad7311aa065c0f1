/*
 * Defines the format descriptor envelope and the data-contract hierarchy of property formats that
 * MasterProperty reads and applies. PropertyFormatDescriptor carries the category, culture and the
 * serialized concrete format, and each concrete class names its category, its default format
 * string and the compact JSON it sends to the client. The KnownType lists let data-contract
 * serialization round-trip derived format types through their base types.
 */
using Renlerio.Core.Utility;
using System;
using System.Runtime.Serialization;
using Renlerio.MPC.Common.Documents;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// The data member holds the JSON of the concrete format class; the culture is left out of the
    /// output when it is null.
    /// </summary>
    [DataContract]
    public class PropertyFormatDescriptor
    {
        [DataMember(Name="category")]
        public string Category { get; set; }

        [DataMember(Name="culture", EmitDefaultValue=false)]
        public string Culture { get; set; }

        [DataMember(Name="data")]
        public string Data { get; set; }
    }

    internal static class PropertyFormatUtil
    {
        /// <summary>
        /// Also false for a null format, since the 'as' cast yields null.
        /// </summary>
        public static bool IsPropRefFormat(this PropertyFormatBase formatInfo)
        {
            return formatInfo as IPropertyReferenceFormat != null;
        }
    }

    [KnownType(typeof(NumberPropertyFormatBase))]
    [KnownType(typeof(TextPropertyFormatBase))]
    [KnownType(typeof(BooleanPropertyFormatBase))]
    [DataContract]
    public class PropertyFormatBase
    {
        /// <summary>
        /// The constructor is protected, so only derived formats can be created, and each must
        /// override Category, DefaultFormatString and AppendReducedJson.
        /// </summary>
        protected PropertyFormatBase()
        {
            Culture = null;
        }

        public virtual string Category
        {
            get { throw new NotImplementedException("A derived type must override the Category property."); }
        }

        /// <summary>
        /// Not a data member, so it is not serialized with the format data; MasterProperty fills it
        /// from the descriptor or the caller instead.
        /// </summary>
        public string Culture { get; set; }

        [DataMember(Name="format", Order=1, EmitDefaultValue=false)]
        public string FormatString { get; set; }

        public virtual string DefaultFormatString
        {
            get { throw new NotImplementedException("A derived type must override the DefaultFormatString property."); }
        }

        public virtual bool IsHtmlFormat
        {
            get { return false; }
        }

        [DataMember(Name="emitRawText",EmitDefaultValue=false)]
        public virtual bool EmitRawText { get; set; }

        /// <summary>
        /// Writes the first letter of the runtime type name as "type", then "cat", then the fields
        /// added by the derived class; a default NumberNumberPropertyFormat gives type 'N', f "N2",
        /// p "0.00" and r 0.
        /// </summary>
        public string GetReducedJson()
        {
            using (var jw = new JsonWriter()) {
                jw.WriteProperty("type", GetType().Name[0]);
                jw.WriteProperty("cat", Category);
                AppendReducedJson(jw);
                return jw.ToString();
            }
        }

        protected virtual void AppendReducedJson(JsonWriter jw)
        {
            throw new NotImplementedException("A derived type must override the AppendReducedJson() method.");
        }
    }

    [KnownType(typeof(NumberGeneralPropertyFormat))]
    [KnownType(typeof(NumberNumberPropertyFormat))]
    [KnownType(typeof(NumberMoneyPropertyFormat))]
    [KnownType(typeof(NumberDateTimePropertyFormat))]
    [KnownType(typeof(NumberWholeNumberPropertyFormat))]
    [KnownType(typeof(NumberPercentagePropertyFormat))]
    [KnownType(typeof(NumberScientificPropertyFormat))]
    [KnownType(typeof(NumberFractionPropertyFormat))]
    [KnownType(typeof(NumberTelephoneNumberPropertyFormat))]
    [KnownType(typeof(NumberPropertyReferencePropertyFormat))]
    [KnownType(typeof(NumberCustomPropertyFormat))]
    [DataContract]
    public class NumberPropertyFormatBase : PropertyFormatBase
    {
        /// <summary>
        /// AppendReducedJson writes "r" only when a format's rounding differs from this value.
        /// </summary>
        protected const MidpointRounding DefaultRounding = MidpointRounding.AwayFromZero;

        protected NumberPropertyFormatBase()
        { }
    }

    [DataContract]
    public class NumberGeneralPropertyFormat : NumberPropertyFormatBase
    {
        public override string Category { get { return NamedNumberFormat.General.ToStringValue(); } }

        public override string DefaultFormatString { get { return "G"; } }

        /// <summary>
        /// General formats send only the type and category.
        /// </summary>
        protected override void AppendReducedJson(JsonWriter jw)
        {
        }
    }

    [DataContract]
    public class NumberNumberPropertyFormat : NumberPropertyFormatBase, IFloatingPointNumberFormat, IMidpointRounding, IGeneralNumberFormat
    {
        public NumberNumberPropertyFormat()
        {
            MinDecimalPlaces = 2;
            MaxDecimalPlaces = 2;
            Precision = 2;
            ThousandsSeparator = false;
            // ToEven differs from DefaultRounding, so a default instance always writes "r" in its
            // reduced JSON.
            Rounding = MidpointRounding.ToEven;
        }
        public override string Category { get { return NamedNumberFormat.Number.ToStringValue(); } }

        public override string DefaultFormatString { get { return "N2"; } }

        protected override void AppendReducedJson(JsonWriter jw)
        {
            jw.WriteProperty("f", FormatString ?? DefaultFormatString);
            // Precision 3 gives the pattern "0.000"; zero or a negative value gives "0".
            jw.WriteProperty("p", Precision <= 0 ? "0" : "0." + new string('0', Precision));
            if (Rounding != DefaultRounding)
                jw.WriteProperty("r", (int)Rounding);
        }

        [DataMember(Name="minDec")]
        public int MinDecimalPlaces { get; set; }

        [DataMember(Name="maxDec")]
        public int MaxDecimalPlaces { get; set; }

        [DataMember(Name="precision")]
        public int Precision { get; set; }

        [DataMember(Name="sep")]
        public bool ThousandsSeparator { get; set; }

        [DataMember(Name="rounding", EmitDefaultValue=false)]
        public MidpointRounding Rounding { get; set; }
        /// <summary>
        /// The culture is ignored; the maximum decimal places are always the rounding places.
        /// </summary>
        public int GetRoundingDecimalPlaces(System.Globalization.CultureInfo culture)
        {
            return MaxDecimalPlaces;
        }
    }
}
