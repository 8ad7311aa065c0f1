/*
 * Proxy for firm planned production orders on the RenlerioFirmPlannedProdOrder service, built on
 * the mutable production order base. It chooses the detail line type name from whether the NAV
 * identifier targets Business Central online.
 */
using Renlerio.MPC.Common.Integration.MSNav;
using System.Net;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    internal sealed class MSNavFirmPlannedProductionOrderProxy : MSNavMutableProductionOrderProxyBase
    {
        private const string WebServiceName = "RenlerioFirmPlannedProdOrder";
        
        private const string DetailsTypeName_Legacy = "Exp_Firm_Pld_Prod_Ord_Lines";

        private const string DetailsTypeName_D365BCOnline = "Renlerio_Firm_Planned_PO_Lns";

        private string getDetailsTypeName()
        {
            return getDetailsTypeName(Identifier);
        }
        /// <summary>
        /// Static because the constructor calls it in its base initializer, before instance members
        /// such as Identifier exist; returns Renlerio_Firm_Planned_PO_Lns for Business Central
        /// online and Exp_Firm_Pld_Prod_Ord_Lines otherwise.
        /// </summary>
        private static string getDetailsTypeName(NavIdentifier identifier)
        {
            if (!(identifier.IsD365BusinessCentralOnline()))
            {
                return DetailsTypeName_Legacy;
            }

            return DetailsTypeName_D365BCOnline;
        }

        /// <summary>
        /// The detail type name is fixed at construction from navContext.NavIdentifier and handed
        /// to the base as the child entity type.
        /// </summary>
        internal MSNavFirmPlannedProductionOrderProxy(NavContext navContext, NetworkCredential credentialOverride = null) :
            base(navContext, credentialOverride, WebServiceName, getDetailsTypeName(navContext.NavIdentifier))
        {
        }
        protected override string ClientTypeName
        {
            get { return "RenlerioFirmPlannedProdOrder_PortClient"; }
        }

        protected override string MSNavServiceName
        {
            get { return WebServiceName; }
        }

        public override MSNavEntityType EntityType
        {
            get { return MSNavEntityType.FirmPlannedProductionOrder; }
        }

    }
}
