/*
 * Holds OData JSON annotation names such as @odata.nextLink, which mark the context, count, paging
 * link and type entries.
 */
namespace Renlerio.MPC.Common.Network.WebClients.OData
{
    internal static class Constants
    {
        internal const string ODataContext = "@odata.context";
        internal const string ODataCount = "@odata.count";
        internal const string ODataNextLink = "@odata.nextLink";
        internal const string ODataType = "@odata.type";
    }
}
