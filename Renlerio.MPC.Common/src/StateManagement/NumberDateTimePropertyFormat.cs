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
    /// Date and time format; FormatString holds either a named choice ("DateTime", "DateOnly",
    /// "TimeOnly") or a literal .NET pattern.
    /// </summary>
    [DataContract]
    public class NumberDateTimePropertyFormat : NumberPropertyFormatBase
    {
        public NumberDateTimePropertyFormat()
        {
            // Set explicitly so a new instance serializes the named choice and does not depend on
            // the default.
            this.FormatString = "DateOnly";
            this.TimeZoneIndependent = false;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedNumberFormat.DateTime.ToStringValue();

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string DefaultFormatString => "DateOnly";

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            // The client receives the resolved pattern for the format's culture, not the named
            // choice.
            jw.WriteProperty("f", this.GetActualFormatString());
        }

        /// <summary>
        /// A value indicating whether or not a datetime property should be independent of global et al timezone setting
        /// </summary>
        [DataMember(Name = "timeZoneIndependent", EmitDefaultValue = false)]
        public bool TimeZoneIndependent { get; set; }

        /// <summary>
        /// A formatstring that get around .NET limitations for Date and Time with formatting
        /// DateTime is always local to the user's computer, whereas the most used user case will be DateOnly for customer in other locations.
        /// </summary>
        public string GetActualFormatString(string cultureName = null)
        {
            var format = this.FormatString ?? this.DefaultFormatString;
            // The explicit culture name wins, then this format's Culture, then "en-US"; an unknown
            // name makes the CultureInfo constructor throw.
            var culture = new CultureInfo(cultureName ?? this.Culture ?? "en-US");

            // Named choices are case-sensitive; any other string passes through unchanged as a
            // literal pattern.
            switch (format)
            {
                case "DateTime":
                    // e.g. for en-US this gives "M/d/yyyy h:mm tt".
                    format = culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern;
                    break;
                case "DateOnly":
                    format = culture.DateTimeFormat.ShortDatePattern;
                    break;
                case "TimeOnly":
                    format = culture.DateTimeFormat.ShortTimePattern;
                    break;
            }

            return format;
        }
    }
}
