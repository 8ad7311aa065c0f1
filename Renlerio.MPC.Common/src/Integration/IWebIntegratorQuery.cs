using Renlerio.MPC.Common.Integration.Query;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Represents a WebIntegrator proxy instance with querying capabilities.
    /// </summary>
    public interface IWebIntegratorQuery
    {        
        int QueryResultLimit { get; }

        SimpleQueryResponse ExecuteQuery( string query );
        /// <summary>
        /// With both string and SimpleQuery overloads, ExecuteQuery(null) is ambiguous and does not
        /// compile; cast the null to pick one.
        /// </summary>
        SimpleQueryResponse ExecuteQuery( SimpleQuery query );
    }
}
