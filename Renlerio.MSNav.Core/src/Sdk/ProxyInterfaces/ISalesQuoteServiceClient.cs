using System.ServiceModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Client for the sales quote page together with its lines.
    /// </summary>
    public interface ISalesQuoteServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Gets a Quote with the id specified by the passed in objectId parameter.
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        DynamicProxyObject GetSalesQuote(string objectId);

        /// <summary>
        /// Updates - if the id exists -
        ///          - other wise creates a new record with that Id
        /// <remarks>When creating QuoteLines are processed in a certain order.  First the linenumbers supplied in the lines 
        /// are compared to the range defined by MinLindeNumber and MaxLineNumber in the Quote.  If any lines fall outside 
        /// that range, new lineNumbers are generated for all lines in the set.
        /// </remarks>
        /// </summary>
        /// <param name="salesOrderObject"></param>
        /// <returns></returns>
        DynamicProxyObject UpdateSalesQuote(ref DynamicProxyObject salesOrderObject);

        /// <summary>
        /// Takes the key of one line; the quote header remains.
        /// </summary>
        bool DeleteSalesLine(string salesItemKey);
    }
}
