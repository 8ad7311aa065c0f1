/*
 * Adds to the WebIntegrator broker an AX save call that takes SaveProcessFlags and returns
 * processed-record results.
 */
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Integration.MSAx.Broker
{
    public interface IAxIntegratorBroker : IWebIntegratorBroker
    {
        IEnumerable<ExpAxProcessedRecordResult> SaveAxConfiguration( SaveProcessFlags processFlags );
    }
}
