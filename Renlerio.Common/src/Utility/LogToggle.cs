namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Named kinds of optional diagnostics for the Log.Write…If methods; each is the diagnostics
    /// level from which it is written (see ExpSettings' diagnostics level).
    /// </summary>
    public enum LogToggle
    {
        /// <summary>Warnings about values handed over in an unexpected form.</summary>
        MessageWarnings = 1,
        /// <summary>Warnings that point at a modeling problem in the product data.</summary>
        Modeling = 2,
    }
}
