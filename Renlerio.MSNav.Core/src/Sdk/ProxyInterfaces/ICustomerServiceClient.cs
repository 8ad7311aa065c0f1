using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Read-only customer access through the customer endpoint.
    /// </summary>
    public interface ICustomerServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Gets a Customer with the number specified by the passed in objectId parameter.
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        DynamicProxyObject GetCustomer(string objectId);

        /// <summary>
        /// Returns the Customers based on the supplied filter parameters.
        /// </summary>
        /// <param name="filters">Parameter is Dynamics NAV FilterWebServiceDto[] type. NAV Finalize System will convert to the FilterWebServiceDto[].</param>
        /// <param name="bookmarkKey"></param>
        /// <param name="setSize"></param>
        /// <returns></returns>
        DynamicProxyObject[] ReadMultiple(object[] filters, string bookmarkKey, int setSize);
    }
}
