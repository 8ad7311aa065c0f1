/*
 * Lists the comparison operators a query condition can use, followed by alias names that reuse the
 * values of existing members.
 */
namespace Renlerio.MPC.Common.Integration.Query
{
    /// <summary>
    /// Members are in alphabetical order, so their numbers follow that order; inserting one
    /// renumbers the members after it.
    /// </summary>
    public enum ConditionOperator
    {
        After,

        Before,

        BeginsWith,

        Between,

        Contains,

        DateBetween,

        DateNotBetween,

        DoesNotContain,

        Equal,

        GreaterEqual,

        GreaterThan,

        LessEqual,

        LessThan,

        Like,

        NotBetween,

        NotEqual,

        NotLike,

        NotNull,

        NotOn,

        Null,

        On,

        OnOrAfter,

        OnOrBefore,

        /// <summary>
        /// Aliases add no new values, so a comparison or switch treats an alias and its primary
        /// member as the same value.
        /// </summary>
        IsNull = Null,

        IsNotNull = NotNull,

        IsLike = Like,

        IsNotLike = NotLike,

        GreaterOrEqualThan = GreaterEqual,

        LessOrEqualThan = LessEqual,

        /// <summary>
        /// IsGreaterThan equals After and IsLessThan equals Before, so these names share values
        /// with date operators and cannot be told apart from them.
        /// </summary>
        IsGreaterThan = After,

        IsLessThan = Before,

        IsLessThanOrEqual = OnOrBefore,

        IsGreaterThanAdjustedMax = OnOrAfter,

        IsBetweenAdjustedMax = On,

        IsIsNotBetweenAdjustedMax = NotOn,

        BetweenAdjustedMax = DateBetween,

        IsNotBetweenAdjustedMax = DateNotBetween,
    }
}
