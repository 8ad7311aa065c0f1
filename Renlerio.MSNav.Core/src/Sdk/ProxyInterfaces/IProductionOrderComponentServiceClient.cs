using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    public interface IProductionOrderComponentServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Returns the ProdOrderComponentLine objects based on the supplied filter parameters.
        /// </summary>
        /// <param name="filters">Parameter is Dynamics NAV FilterWebServiceDto[] type. NAV Finalize System will convert to the FilterWebServiceDto[].</param>
        /// <param name="bookmarkKey"></param>
        /// <param name="setSize"></param>
        /// <returns></returns>
        DynamicProxyObject[] ReadMultiple(object[] filters, string bookmarkKey, int setSize);

        /// <summary>
        /// Components should name an existing order and line through the Prod_Order fields.
        /// </summary>
        void CreateMultiple(ref DynamicProxyObject[] componentObjects);

        /// <summary>
        /// Single-item form of CreateMultiple, also updated in place by ref.
        /// </summary>
        void Create(ref DynamicProxyObject componentObject);
    }
}
