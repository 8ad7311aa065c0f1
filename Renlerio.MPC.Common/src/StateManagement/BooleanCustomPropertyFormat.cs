/*
 * Boolean format in the custom category. Its constructor replaces the base True and False defaults
 * with Yes and No, and the base class supplies the reduced JSON.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class BooleanCustomPropertyFormat : BooleanPropertyFormatBase
    {
        public BooleanCustomPropertyFormat()
        {
            this.TrueValue = "Yes";
            this.FalseValue = "No";
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedBooleanFormat.Custom.ToStringValue();
    }
}
