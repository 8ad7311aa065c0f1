/*
 * Two logical operators, And and Or, convertible from their names by the enum converter.
 */
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(EnumConverter))]
    public enum LogicalOperator
    {
        And, 
        Or,
    }
}
