/*
 * Boolean format in the graphical category that replaces the true and false display strings and
 * reports itself as an HTML format; the base class writes its reduced JSON.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class BooleanGraphicalPropertyFormat : BooleanPropertyFormatBase, IConditionalFormat
    {
        public BooleanGraphicalPropertyFormat()
        {
            this.TrueValue = "BooleanTrue01";
            this.FalseValue = "BooleanFalse01";
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedBooleanFormat.Graphical.ToStringValue();

        /// <summary>
        /// With EmitDefaultValue off, a false flag is left out of the serialized data.
        /// </summary>
        [DataMember(Name = "validOnReports", EmitDefaultValue = false)]
        public bool IsValidOnReports { get; set; }

        [IgnoreDataMember]
        public override bool IsHtmlFormat => true;
    }
}
