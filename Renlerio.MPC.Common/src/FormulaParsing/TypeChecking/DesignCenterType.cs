namespace Renlerio.MPC.Common.FormulaParsing.TypeChecking
{
    /// <summary>
    /// Defines types defined in configuration formulas.
    /// </summary>
    public enum DesignCenterType
    {
        /// <summary>
        /// Void is the type of no value and Unspecific is a type not yet known; the others are
        /// concrete.
        /// </summary>
        Void,
        Boolean,
        Number,
        Text,
        Unspecific,
    }
}
