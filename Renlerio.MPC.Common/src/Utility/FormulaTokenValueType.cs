namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// The date kinds of a value, as bits of a property's flags: the values are those of
    /// PropSheetFlag.DateOnly, TimeOnly and DateTime, so a property's flags can be tested
    /// against them directly.
    /// </summary>
    public enum FormulaTokenValueType : long
    {
        Date = PropSheetFlag.DateOnly,
        Time = PropSheetFlag.TimeOnly,
        DateTime = PropSheetFlag.DateTime,
    }
}
