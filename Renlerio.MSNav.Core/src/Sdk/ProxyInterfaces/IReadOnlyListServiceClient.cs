using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Client for lookup lists such as units of measure and posting groups, which are read only.
    /// </summary>
    public interface IReadOnlyListServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Returns the records based on the supplied filter parameters.
        /// </summary>
        /// <param name="filters">Parameter is Dynamics NAV FilterWebServiceDto[] type. NAV Finalize System will convert to the FilterWebServiceDto[].</param>
        /// <param name="bookmarkKey"></param>
        /// <param name="setSize"></param>
        /// <returns></returns>
        DynamicProxyObject[] ReadMultiple(object[] filters, string bookmarkKey, int setSize);
    }
}
