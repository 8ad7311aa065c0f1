/*
 * Contract for the integration steps: list assembly items, create BOMs and routes for given items,
 * and save the configuration under process flags.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MSAx.Core.Entities;

namespace Renlerio.MSAx.Core
{
    public interface IMSAxIntegrator
    {
        List<CreateBomInfo> GetAssemblyItems();

        CreateBomsResponse[] CreateBomRoutes(IEnumerable<CreateBomInfo> lineItems);
        IEnumerable<ExpAxProcessedRecordResult> SaveAxConfiguration(SaveProcessFlags processFlags);
    }
}
