namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Byte-backed, so only values 0 to 255 fit.
    /// </summary>
    internal enum CellContentType : byte
    {
        Formula = 0,

        Literal = 1,

        /// <summary>A cell written with its value and no formula (same byte as Literal).</summary>
        ValueOnly = Literal,
    }
}
