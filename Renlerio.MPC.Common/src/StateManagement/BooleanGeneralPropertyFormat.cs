/*
 * Boolean format in the general category that only sets its category, so it keeps the base True
 * and False strings and the base reduced JSON.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class BooleanGeneralPropertyFormat : BooleanPropertyFormatBase
    {
        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedBooleanFormat.General.ToStringValue();
    }
}
