using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    public interface IProductionOrderCommentServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Returns the production order comments based on the supplied filter parameters.
        /// </summary>
        /// <param name="filters">Parameter is Dynamics NAV FilterWebServiceDto[] type. NAV Finalize System will convert to the FilterWebServiceDto[].</param>
        /// <param name="bookmarkKey"></param>
        /// <param name="setSize"></param>
        /// <returns></returns>
        DynamicProxyObject[] ReadMultiple(object[] filters, string bookmarkKey, int setSize);

        /// <summary>
        /// The array comes back by ref with the keys NAV assigned.
        /// </summary>
        void CreateMultiple(ref DynamicProxyObject[] commentLineObjects);
    }
}
