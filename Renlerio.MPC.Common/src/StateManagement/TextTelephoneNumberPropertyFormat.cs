/*
 * Telephone number format for text values with a separator, a flag that allows letters and a
 * sticky flag; the reduced JSON always writes all three and no format string.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class TextTelephoneNumberPropertyFormat : TextPropertyFormatBase
    {
        public TextTelephoneNumberPropertyFormat()
        {
            this.Separator = null;
            this.AllowAlpha = false;
            // Sticky starts true here, but the data contract serializer does not run constructors,
            // and with EmitDefaultValue off a false value is left out of the data, so it reads
            // back as false.
            this.StickyFormat = true;
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedTextFormat.TelephoneNumber.ToStringValue();

        /// <inheritdoc/>
        protected override void AppendReducedJson(JsonWriter jw)
        {
            // A null separator is written as null.
            jw.WriteProperty("sep", this.Separator);
            jw.WriteProperty("alpha", this.AllowAlpha);
            jw.WriteProperty("sticky", this.StickyFormat);
        }

        [DataMember(Name = "sep")]
        public string Separator { get; set; }

        [DataMember(Name = "alpha", EmitDefaultValue = false)]
        public bool AllowAlpha { get; set; }

        /// <summary>
        /// A value which indicates that unformatted text will be formatted immediately with these settings.
        /// </summary>
        [DataMember(Name = "sticky", EmitDefaultValue = false)]
        public bool StickyFormat { get; set; }
    }
}
