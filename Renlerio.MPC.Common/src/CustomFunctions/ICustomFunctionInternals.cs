/*
 * Gives custom functions the price-list model, the dynamic query text and metadata for each
 * formula id, and saved connections looked up by GUID.
 */
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Common.CustomFunctions
{
    public interface ICustomFunctionInternals
    {
        PriceListModelIdentifier Model { get; }
        string GetDynamicQuery(string formulaId);
        string GetDynamicQueryMetadata(string formulaId);
        bool TryGetConnection(System.Guid cnId, out SavedConnection result);
    }
}
