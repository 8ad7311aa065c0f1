/*
 * Declares a broker contract on top of IWebIntegratorBroker that creates work orders for a sales
 * order, directly or as a job, and queries job status.
 */
namespace Renlerio.MPC.Common.Integration.NetSuite.Broker
{
    using System.Collections.Generic;
    public interface INetSuiteIntegratorBroker : IWebIntegratorBroker
    {
        IEnumerable<BrokerNetSuiteResult> CreateWorkOrdersForSalesOrder(string entityId, string entityType);
        IEnumerable<BrokerNetSuiteResult> CreateWorkOrdersForSalesOrderJob(string entityId, string entityType);
        IEnumerable<BrokerNetSuiteResult> GetWorkOrdersJobStatus(string jobId);
    }
}
