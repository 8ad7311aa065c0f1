namespace Renlerio.MPC.Common
{
    /// <summary>
    /// The result of a display state formula.
    /// </summary>
    public enum DisplayStateFormulaResult
    {
        /// <summary>
        /// Aliases share values: Disabled equals OptionLocked and Locked equals PropertyLocked, so
        /// ToString may return either name.
        /// </summary>
        Enabled = 0,
        Hidden = 1,
        OptionLocked = 2,
        Disabled = OptionLocked,
        PropertyLocked = 3,
        Locked = PropertyLocked,
        FullyLocked = 4,
        X = Hidden,
    }
}
