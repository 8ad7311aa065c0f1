namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Named diagnostics levels for the Log.Write*If and DiagLog.WriteIf calls: an entry is written when
    /// the configured diagnostics level (0 = off … 3) is at least the level given.
    /// </summary>
    public static class DiagLevel
    {
        /// <summary> The lowest level that writes anything: on as soon as diagnostics are on. </summary>
        public const int Min = 1;
        public const int Surface = 1;
        public const int One = 1;
        public const int Two = 2;
        public const int Debug = 3;
        /// <summary> The highest configurable level, for the most detailed entries. </summary>
        public const int Max = 3;
    }
}
