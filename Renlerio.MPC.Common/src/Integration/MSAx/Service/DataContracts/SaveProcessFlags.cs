/*
 * Defines save-process options as single bits, so any mix of them fits in one value; None (0)
 * selects no option.
 */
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
        UpdateSalesEntity = 0x8,
        SkipPricing = 0x10,
        Simulate = 0x20,
        BomVersionFlag = 0x40,
        RouteVersionFlag = 0x80,
        ConfigureRoute = 0x100,
        /// <summary>
        /// Evaluates to 0x300, so HasFlag(ConfigureRoute) is true for it, and removing
        /// ConfigureRoute leaves 0x200, which has no name of its own.
        /// </summary>
        ConfigureBomAndRoute = 0x200 | ConfigureRoute
    };
}
