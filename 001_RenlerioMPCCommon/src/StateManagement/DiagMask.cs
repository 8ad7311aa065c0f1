namespace Renlerio.Common.Utility
{
    /// <summary> Diagnostics levels by kind of entry (see DiagLevel for the level names). </summary>
    public static class DiagMask
    {
        /// <summary> Warnings are written from the first diagnostics level on. </summary>
        public const int Warning = 1;
    }
}
