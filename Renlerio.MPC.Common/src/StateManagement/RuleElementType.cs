namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Values are stored as explicit numbers rather than a sequence, so never renumber them.
    /// </summary>
    public enum RuleElementType
    {
        /// <summary>
        /// Defines that the element is an Option
        /// </summary>
        Option = 83,
        /// <summary>
        /// Defines that the element is a Category
        /// </summary>
        Category = 67,
        /// <summary>
        /// Defines that the element is a Formula
        /// </summary>
        Formula = 70,
        /// <summary>
        /// Defines that the element is a RuleFlag
        /// </summary>
        RuleFlag = 82,
        /// <summary>
        /// Defines that the element is a Definition
        /// </summary>
        Definition = 68
    }
}
