namespace Renlerio.MPC.Common.FormulaParsing.TypeChecking
{
    /// <summary>
    /// Metadata for a formal argument of a function signature.
    /// </summary>
    public sealed class FormalInfo
    {
        /// <summary>
        /// Each formal argument carries just the declared type it accepts.
        /// </summary>
        public DeclaredTypeInfo Type { get; set; }
    }
}
