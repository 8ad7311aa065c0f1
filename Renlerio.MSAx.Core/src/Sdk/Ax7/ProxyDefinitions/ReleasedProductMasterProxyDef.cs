using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System.Collections.Generic;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    /// <summary>
    /// Reuses the released product mapping and conversion. ReleasedProductMaster resolves to
    /// ExpEcoResReleasedProduct through the base class.
    /// </summary>
    internal class ReleasedProductMasterProxyDef : ReleasedProductProxyDef
    {
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";

        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType>() { MSAxConfigurableType.ReleasedProductMaster };

        /// <summary>
        /// Left empty because the base class would append a second copy of the same members to the
        /// shared Resources class.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            //do nothing
        }
    }
}
