namespace Renlerio.MPC.Common
{
    /// <summary>
    /// The action applied to an effect target.
    /// </summary>
    public enum EffectTargetAction
    {
        /// <summary>
        /// Update is 0, so an unset value reads as Update.
        /// </summary>
        Update = 0,
        Add = 1,
        Remove = 2,
        Apply = 3,
        AddCatSel = 4,
        DeleteCatSel = 5,
        AddSel = Add,
    }
}
