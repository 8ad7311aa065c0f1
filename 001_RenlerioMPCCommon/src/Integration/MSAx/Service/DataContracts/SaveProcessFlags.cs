namespace Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts
{
    /// <summary>
    /// Combine with |; for example CreateBoms | CreateRoutes is 0x6.
    /// </summary>
    [System.Flags]
    public enum SaveProcessFlags
    {
        None = 0x0,
        CreateProducts = 0x1,
        CreateBoms = 0x2,
        CreateRoutes = 0x4,
        UpdateSalesEntity = 0x8
    };
}
