/*
 * Proxy for released production orders that passes its service name and a detail line type name to
 * the mutable production order base. The detail line type name depends on whether the NAV
 * identifier is Business Central online.
 */
using MPCCI = Renlerio.MPC.Common.Integration.MSNav;
using MSNG = Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using SDKPI = Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    internal sealed class MSNavReleasedProductionOrderProxy : MSNavMutableProductionOrderProxyBase
    {
        private const string WebServiceName = "RenlerioReleasedProdOrder";
        private const string DetailsTypeName_Legacy = "Exp_Released_Prod_Order_Lines";
        private const string DetailsTypeName_D365BCOnline = "Renlerio_Released_PO_Lines";

        /// <summary>
        /// Instance form for code that runs after construction, when Identifier is available.
        /// </summary>
        private string getDetailsTypeName() { return getDetailsTypeName(Identifier); }

        /// <summary>
        /// The static form is needed in the constructor initializer, where instance members such as
        /// Identifier cannot be used, so it reads navContext.NavIdentifier directly.
        /// </summary>
        private static string getDetailsTypeName(MPCCI.NavIdentifier identifier)
        {
            if (identifier.IsD365BusinessCentralOnline())
            {
                return DetailsTypeName_D365BCOnline;

            }

            return DetailsTypeName_Legacy;
        }

        internal MSNavReleasedProductionOrderProxy(NavContext navContext, System.Net.NetworkCredential credentialOverride = null)
            : base(navContext, credentialOverride, WebServiceName, getDetailsTypeName(navContext.NavIdentifier))
        {
        }

        protected override string ClientTypeName { get { return "RenlerioReleasedProdOrder_PortClient"; } }

        protected override string MSNavServiceName { get { return WebServiceName; } }
        
        public override MPCCI.MSNavEntityType EntityType
        {
            get {return MPCCI.MSNavEntityType.ReleasedProdOrder;}
        }

    }
}
