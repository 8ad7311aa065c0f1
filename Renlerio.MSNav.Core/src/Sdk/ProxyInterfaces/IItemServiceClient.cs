using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    public interface IItemServiceClient : IServiceModelClient
    {
        /// <summary>
        /// The array is passed by ref because the service returns it with the values and keys NAV
        /// assigned.
        /// </summary>
        void CreateMultiple(ref DynamicProxyObject[] entities);

        /// <summary>
        /// Get the item with the given number. Example: GetItem("0000").
        /// </summary>
        /// <param name="itemNo"></param>
        /// <returns></returns>
        DynamicProxyObject GetItem(string itemNo);

        /// <summary>
        /// Returns the Items based on the supplied filter parameters.
        /// </summary>
        /// <param name="filters">Parameter is Dynamics NAV FilterWebServiceDto[] type. NAV Finalize System will convert to the FilterWebServiceDto[].</param>
        /// <param name="bookmarkKey"></param>
        /// <param name="setSize"></param>
        /// <returns></returns>
        DynamicProxyObject[] ReadMultiple(object[] filters, string bookmarkKey, int setSize);

        /// <summary>
        /// Each entity should carry its current key, as read, or NAV may reject the update as a
        /// concurrent change.
        /// </summary>
        void UpdateMultiple(ref DynamicProxyObject[] entities);
    }
}
