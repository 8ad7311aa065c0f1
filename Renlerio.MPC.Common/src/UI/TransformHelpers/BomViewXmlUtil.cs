/*
 * Answers whether a category allows zero or negative quantities for a series. It resolves the
 * series to its publish set info through the caches and asks that set. The series comes either
 * from the line item XML held by the instance or from an explicit series id.
 */
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.UI.TransformHelpers
{
    public class BomViewXmlUtil
    {
        private readonly string _lineItemXml;

        public BomViewXmlUtil(string lineItemXml )
        {
            _lineItemXml = lineItemXml;
        }
        /// <summary>
        /// Re-extracts the series id from the stored XML on every call, then follows the same cache
        /// lookup as the overload that takes a series id.
        /// </summary>
        public bool AllowZeroNegQty(string catId)
        {
            var series = Configuration.ExtractSeriesId(_lineItemXml);
            PublishSetInfo pubSet = MasterCacheUtil.GetPublishSetInfo(IdentifiersUtil.GetSeriesFromCache(series, false));
            return pubSet.IsZeroNegQtyCat(catId);
           
        }
        public bool AllowZeroNegQty(string catId,string seriesId)
        {
            PublishSetInfo pubSet = MasterCacheUtil.GetPublishSetInfo(IdentifiersUtil.GetSeriesFromCache(seriesId, false));
            return pubSet.IsZeroNegQtyCat(catId);
        }
    }
}
