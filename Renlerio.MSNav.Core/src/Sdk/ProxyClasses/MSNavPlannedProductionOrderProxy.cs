/*
 * Configures the production-order proxy for planned orders. It picks the lines (details) type name
 * by whether the NAV identifier is Business Central Online, then passes that name and the web
 * service name to the mutable production-order base class.
 */
using Renlerio.MPC.Common.Integration.MSNav;
using System.Net;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    internal sealed class MSNavPlannedProductionOrderProxy : MSNavMutableProductionOrderProxyBase
    {
        private const string WebServiceName = @"RenlerioPlannedProdOrder";
        private const string DetailsTypeName_Legacy = @"Exp_Planned_Prod_Order_Lines";
        private const string DetailsTypeName_D365BCOnline = @"Renlerio_Planned_PO_Lines";

        private string getDetailsTypeName()
        {
            return getDetailsTypeName(Identifier);
        }

        /// <summary>
        /// This is static because it is called in the constructor's base-argument list, where
        /// instance members such as Identifier cannot be used. Any identifier that is not Online
        /// gets the legacy name.
        /// </summary>
        private static string getDetailsTypeName(NavIdentifier identifier)
        {
            return !identifier.IsD365BusinessCentralOnline()
                       ? DetailsTypeName_Legacy
                       : DetailsTypeName_D365BCOnline;
        }

        internal MSNavPlannedProductionOrderProxy(NavContext navContext, NetworkCredential credentialOverride = null)
            : base(navContext, credentialOverride, WebServiceName, getDetailsTypeName(navContext.NavIdentifier))
        {
        }

        protected override string ClientTypeName => @"RenlerioPlannedProdOrder_PortClient";

        protected override string MSNavServiceName => WebServiceName;

        public override MSNavEntityType EntityType => MSNavEntityType.PLANNED_PRODUCTION_ORDER;

    }
}
