using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    using System.ServiceModel;

    using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

    /// <summary>
    /// Comment lines for sales documents, told apart by Document_Type.
    /// </summary>
    public interface ISalesCommentServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Returns the sales order comments based on the supplied filter parameters.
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

        /// <summary>
        /// The argument is the record key of a comment line, despite the parameter name.
        /// </summary>
        bool Delete(string prodOrderKey);
    }
}
