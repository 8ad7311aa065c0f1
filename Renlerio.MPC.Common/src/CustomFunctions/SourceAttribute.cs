/*
 * Names which attribute of a source item to use; None displays as empty text, and the others show
 * their attribute names.
 */
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
    public enum SourceAttribute
    {
        [EnumDisplay("")]
        None = 0,
        [EnumDisplay("ID")]
        Id,
        [EnumDisplay("LogicalName")]
        LogicalName,
        [EnumDisplay("Name")]
        Name,
        [EnumDisplay("RefName")]
        RefName,
        [EnumDisplay("Value")]
        Value,
    }
}
