/*
 * Connects to the RenlerioSimulatedProdOrder web service for simulated production orders, and
 * inherits all shared behavior from MSNavMutableProductionOrderProxyBase. This class supplies only
 * the service name, client type name, entity type and detail-line type name.
 */
using System.Net;
using Renlerio.MPC.Common.Integration.MSNav;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses {
    #pragma warning disable IDE1006 // Naming Styles
    // ReSharper disable once InconsistentNaming
    internal sealed class MSNavSimulatedProductionOrderProxy : MSNavMutableProductionOrderProxyBase {
        #pragma warning restore IDE1006 // Naming Styles

        private const string WebServiceName = "RenlerioSimulatedProdOrder";
        /// <summary>
        /// The detail-line type name depends on the target: the Business Central online name is
        /// chosen when the identifier reports it, and the legacy one otherwise. The static form
        /// exists because the constructor initializer cannot use the instance Identifier.
        /// </summary>
        private const string DetailsTypeName_Legacy = "Exp_Simulated_Prod_Ord_Lines";
        private const string DetailsTypeName_D365BCOnline = "Renlerio_Simulated_PO_Lines";
        private string getDetailsTypeName() {
            return MSNavSimulatedProductionOrderProxy.getDetailsTypeName(Identifier);
        }

        private static string getDetailsTypeName(NavIdentifier identifier) {
            return identifier.IsD365BusinessCentralOnline() ? MSNavSimulatedProductionOrderProxy.DetailsTypeName_D365BCOnline : MSNavSimulatedProductionOrderProxy.DetailsTypeName_Legacy;
        }

        internal MSNavSimulatedProductionOrderProxy(NavContext navContext, NetworkCredential credentialOverride = null) : base(navContext, credentialOverride, "RenlerioSimulatedProdOrder", MSNavSimulatedProductionOrderProxy.getDetailsTypeName(navContext.NavIdentifier))
        {
        }

        protected override string ClientTypeName => "RenlerioSimulatedProdOrder_PortClient";
        protected override string MSNavServiceName => WebServiceName;

        public override MSNavEntityType EntityType => MSNavEntityType.SimulatedProductionOrder;
    }
}
