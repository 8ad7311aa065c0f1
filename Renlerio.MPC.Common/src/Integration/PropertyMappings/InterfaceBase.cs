/*
 * Defines mapping-direction enums. In the plain form None is -1 and Inbound is 0; in the [Flags]
 * form All is 3.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
    using BuiltIn;
    using Metadata;
    using Objects;
    using System;

    internal enum AggregateType
    {
        Line,
        /// <summary>
        /// Alias of Line, so both names are 0.
        /// </summary>
        LineAggregate = Line,
        Configuration
    }

    public enum MappingDirection
    {
        None = -1,
        Inbound,
        Outbound
    }

    [Flags]
    public enum MappingDirectionFlags
    {
        None = 0,
        Outbound = 1,
        Inbound = 2,
        All = Outbound | Inbound
    }
}
