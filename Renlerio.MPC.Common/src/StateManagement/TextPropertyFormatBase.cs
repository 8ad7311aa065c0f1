/*
 * Shared base for text formats with no default format string; subclasses set the category and may
 * replace the reduced JSON, which here is just the format string.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    /// <summary>
    /// Lets the data contract serializer rebuild the listed subclasses where a member is typed as
    /// this base.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TextGeneralPropertyFormat))]
    [KnownType(typeof(TextTelephoneNumberPropertyFormat))]
    [KnownType(typeof(TextHtmlElementPropertyFormat))]
    [KnownType(typeof(TextPropertyReferencePropertyFormat))]
    [KnownType(typeof(TextCustomPropertyFormat))]
    public class TextPropertyFormatBase : PropertyFormatBase
    {
        protected TextPropertyFormatBase()
        { }

        [IgnoreDataMember]
        public override string DefaultFormatString => null;

        protected override void AppendReducedJson(JsonWriter jw)
        {
            // Writes null when FormatString is unset.
            jw.WriteProperty("f", this.FormatString ?? this.DefaultFormatString);
        }
    }
}
