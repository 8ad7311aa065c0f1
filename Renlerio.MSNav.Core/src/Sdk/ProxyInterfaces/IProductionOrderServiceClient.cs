using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Read and delete access common to every production order status endpoint.
    /// </summary>
    public interface IProductionOrderServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Gets a Production Order with the number specified by the passed in objectId parameter. 
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        DynamicProxyObject GetProductionOrder(string objectId);

        /// <summary>
        /// Takes the record key string, not the order number.
        /// </summary>
        bool DeleteProductionOrder(string prodOrderKey);

        /// <summary>
        /// Returns the Production Orders based on the supplied filter parameters.
        /// </summary>
        /// <param name="filters">Parameter is Dynamics NAV FilterWebServiceDto[] type. NAV Finalize System will convert to the FilterWebServiceDto[].</param>
        /// <param name="bookmarkKey"></param>
        /// <param name="setSize"></param>
        /// <returns></returns>
        DynamicProxyObject[] ReadMultipleProductionOrders(object[] filters, string bookmarkKey, int setSize);
    }
}
