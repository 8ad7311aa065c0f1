namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Defines the possible rule types.
    /// </summary>
    public enum RuleType
    {
        /// <summary>
        /// Invalid rule type. 
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// Numbers are explicit and may be persisted; add new types at the end, never reuse a
        /// value.
        /// </summary>
        Allow = 1,
        AtMostOne = 2,
        Definition = 3,
        Error = 4,
        Exclude = 5,
        Link = 6,
        Message = 7,
        SuggestRemove = 8,
        Require = 9,
        SuggestLink = 10,
        SuggestAdd = 11,
        Set = 12
    }
}
