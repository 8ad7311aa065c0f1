using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Client for units of measure per item; Item_No together with Code forms the key.
    /// </summary>
    public interface IItemUnitOfMeasureServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Returns the Item UOM based on the supplied filter parameters.
        /// </summary>
        /// <param name="filters">Parameter is Dynamics NAV FilterWebServiceDto[] type. NAV Finalize System will convert to the FilterWebServiceDto[].</param>
        /// <param name="bookmarkKey"></param>
        /// <param name="setSize"></param>
        /// <returns></returns>
        DynamicProxyObject[] ReadMultiple(object[] filters, string bookmarkKey, int setSize);

        /// <summary>
        /// Creates new ItemUnitOfMeasure objects in the database.
        /// </summary>
        /// <param name="itemUnitOfMeasureObjects"></param>
        void CreateMultiple(ref DynamicProxyObject[] itemUnitOfMeasureObjects);
    }
}
