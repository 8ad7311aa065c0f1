/*
 * Six comparison operators, convertible to and from their names through the standard enum type
 * converter.
 */
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(EnumConverter))]
    public enum ConditionOperator
    {
        Equal,
        LessThanEqual,
        GreaterThanEqual,
        NotEqual,
        LessThan,
        GreaterThan,
    }
}
