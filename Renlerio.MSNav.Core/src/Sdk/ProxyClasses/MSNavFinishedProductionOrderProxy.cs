/*
 * Proxy for finished production orders on the RenlerioFinishedProdOrder service. It picks the
 * detail line type name according to whether the connection targets Business Central online, and
 * it rejects Create and UpdateEntity with InvalidOperationException.
 */
using System;
using System.Net;
using Renlerio.MPC.Common.Integration.MSNav;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    internal sealed class MSNavFinishedProductionOrderProxy : 
        MSNavProductionOrderProxyBase
    {
        private const string WebServiceName = "RenlerioFinishedProdOrder";

        private const string DetailsTypeName_Legacy = "Exp_Finished_Prod_Order_Lines";

        private const string DetailsTypeName_D365BCOnline = "Renlerio_Finished_PO_Lines";

        private string getDetailsTypeName()
        {
            return getDetailsTypeName(Identifier);
        }
        /// <summary>
        /// Static so the constructor can call it in its base initializer, where instance members
        /// are not yet usable; a Business Central online identifier gets
        /// Renlerio_Finished_PO_Lines, any other gets Exp_Finished_Prod_Order_Lines.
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
        /// The child type name comes from navContext.NavIdentifier, so the detail type registered
        /// with the base depends on the target platform.
        /// </summary>
        internal MSNavFinishedProductionOrderProxy(NavContext navContext, NetworkCredential credentialOverride = null) 
            : base(navContext, credentialOverride, WebServiceName, getDetailsTypeName(navContext.NavIdentifier))
        {
        }

        protected override string ClientTypeName
        {
            get { return "RenlerioFinishedProdOrder_PortClient"; }
        }

        protected override string MSNavServiceName
        {
            get { return WebServiceName; }
        }

        public override MSNavEntityType EntityType
        {
            get { return MSNavEntityType.FinishedProductionOrder; }
        }

        public override MSNav.Core.Sdk.EntityModel.MSNavEntity Create(MSNav.Core.Sdk.EntityModel.MSNavEntity entity)
        {
            // Overrides the base so callers get an InvalidOperationException with a specific
            // message rather than NotImplementedException.
            throw new InvalidOperationException("Finished production orders cannot be created directly.");
        }
        public override EntityModel.MSNavParentEntity UpdateEntity(EntityModel.MSNavParentEntity entity)
        {
            throw new InvalidOperationException("Finished production orders may not be updated.");
        }
    }
}
