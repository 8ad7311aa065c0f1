/*
 * Adds named less-than and greater-than checks to IComparable<T>; implementers supply all four
 * plus CompareTo.
 */
using System;

namespace Renlerio.MSNav.Core.ObjectVersions
{
    public interface IOpComparable<T> : IComparable<T>
    {
        bool LessThan(T other);
        bool LessThanOrEquals(T other);
        bool GreaterThan(T other);
        bool GreaterThanOrEquals(T other);
    }
}
