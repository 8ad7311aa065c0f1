namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Named diagnostics levels for the Log/DiagLog "If" methods. An entry is written when the
    /// configured level (0 to 3) is at least the entry's level.
    /// </summary>
    public static class DiagLevel
    {
        public const int Min = 1;
        public const int One = 1;
        /// <summary> Top-level events worth noting whenever diagnostics are on. </summary>
        public const int Surface = 1;
        public const int Two = 2;
        public const int Debug = 3;
        public const int Max = 3;
    }

    /// <summary> Diagnostics levels by kind of entry. </summary>
    public static class DiagMask
    {
        /// <summary> Warnings are written from the first diagnostics level on. </summary>
        public const int Warning = 1;
    }

    /// <summary> Diagnostics levels by amount of detail. </summary>
    public static class DiagnosticVerbosity
    {
        public const int Normal = DiagLevel.Two;
        public const int Maximum = DiagLevel.Max;
    }

    /// <summary> Diagnostics levels by severity. </summary>
    public static class LogLevelEnum
    {
        /// <summary> Errors are written from the first diagnostics level on. </summary>
        public const int Errors = DiagLevel.Min;
    }

    /// <summary> Diagnostics levels by how much detail the entry adds. </summary>
    public enum VerbosityLevel
    {
        /// <summary> Everyday changes such as options added and removed. </summary>
        NORMAL = DiagLevel.Two
    }

    /// <summary> Diagnostics levels by the area that writes the entry. </summary>
    public static class DiagSwitches
    {
        /// <summary> Property sheet cell conversions that fail and fall back to a default. </summary>
        public const int PropSheet = DiagLevel.Debug;
    }
}
