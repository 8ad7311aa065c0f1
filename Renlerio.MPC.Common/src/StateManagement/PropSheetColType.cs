namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// The fixed columns of a prop sheet row, numbered as PropSheet's ColPropId, ColFlags,
    /// ColInfo and ColVal.
    /// </summary>
    public enum PropSheetColType
    {
        PropId = 0,
        Flags = 1,
        Info = 2,
        Value = 3
    }
}
