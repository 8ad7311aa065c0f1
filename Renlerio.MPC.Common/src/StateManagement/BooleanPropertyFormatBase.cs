/*
 * Shared base for boolean formats: it holds the strings shown for true and false, sets their
 * defaults and writes both into the reduced JSON, while subclasses set the category and may
 * replace the defaults.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    /// <summary>
    /// The known types let the data contract serializer rebuild these subclasses where a member is
    /// typed as this base.
    /// </summary>
    [DataContract]
    [KnownType(typeof(BooleanGeneralPropertyFormat))]
    [KnownType(typeof(BooleanGraphicalPropertyFormat))]
    [KnownType(typeof(BooleanPropertyReferencePropertyFormat))]
    [KnownType(typeof(BooleanCustomPropertyFormat))]
    public class BooleanPropertyFormatBase : PropertyFormatBase
    {
        /// <summary>
        /// Runs before any subclass constructor, so subclass assignments such as Yes and No replace
        /// these values.
        /// </summary>
        protected BooleanPropertyFormatBase()
        {
            this.TrueValue = "True";
            this.FalseValue = "False";
        }

        [DataMember(Name = "t")]
        public string TrueValue { get; set; }

        [DataMember(Name = "f")]
        public string FalseValue { get; set; }

        [IgnoreDataMember]
        public override string DefaultFormatString => null;

        protected override void AppendReducedJson(JsonWriter jw)
        {
            jw.WriteProperty("t", this.TrueValue);
            jw.WriteProperty("f", this.FalseValue);
        }
    }
}
