using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Client for the routing operations of a production order.
    /// </summary>
    public interface IProductionOrderRoutingServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Returns the production order routing lines based on the supplied filter parameters.
        /// </summary>
        /// <param name="filters">Parameter is Dynamics NAV FilterWebServiceDto[] type. NAV Finalize System will convert to the FilterWebServiceDto[].</param>
        /// <param name="bookmarkKey"></param>
        /// <param name="setSize"></param>
        /// <returns></returns>
        DynamicProxyObject[] ReadMultiple(object[] filters, string bookmarkKey, int setSize);

        /// <summary>
        /// The array is passed by ref and comes back with the assigned keys.
        /// </summary>
        void CreateMultiple(ref DynamicProxyObject[] routingLineObjects);
    }
}
