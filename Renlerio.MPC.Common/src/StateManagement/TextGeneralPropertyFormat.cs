/*
 * General text format that only sets its category, so it uses the base reduced JSON: f, null when
 * unset.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Renlerio.Core.Utility;

    [DataContract]
    public class TextGeneralPropertyFormat : TextPropertyFormatBase
    {
        /// <inheritdoc/>
        [IgnoreDataMember]
        public override string Category => NamedTextFormat.General.ToStringValue();
    }
}
