using System.CodeDom;
using System.Collections.Generic;
using System.Net;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses {
    #pragma warning disable IDE1006 // Naming Styles
    // ReSharper disable InconsistentNaming

    /// <summary>
    /// Proxy object for accessing MSNav's System codeunit.
    /// </summary>

    public class MSNavSystemProxy : MSNavProxyBase<ISystemServiceClient> {

    #pragma warning restore IDE1006 // Naming Styles
    // ReSharper restore InconsistentNaming

        private const string WebServiceName = "SystemService";

        public MSNavSystemProxy(NavContext navContext, NetworkCredential credentialOverride=null) : base(navContext, credentialOverride)
        {
        }

        protected override string ClientTypeName => "SystemService_PortClient";
        protected override string MSNavServiceName => WebServiceName;
        /// <summary>
        /// This proxy reports Unknown, whereas the entity proxies here use Codeunit.
        /// </summary>
        protected override MSNavObjectType ObjectType => MSNavObjectType.Unknown;

        protected override void OnBeforeCodeCompilation(
            object sender, BeforeCodeCompilationEventArgs e)
        {

            AddMethodWrapper(e.CodeCompileUnit, "GetCompanyNames_Internal", "Companies",
                             typeof(string[]));
            base.OnBeforeCodeCompilation(sender, e);
        }

        public List<string> GetCompanyNames() {
            // The list is a new copy of the array the service returns.
            return new List<string>(ExecuteWithHeader(proxy => proxy.GetCompanyNames_Internal()));
        }

        public void TestConnection() {
            _navContext.DiagLog?.WriteIf(DiagLevel.Debug, "MSNavSystemProxy testing connection");
            // The returned names are discarded, and logging is skipped when DiagLog is null.
            ExecuteWithHeader(serviceClient => serviceClient.GetCompanyNames_Internal());
        }
    }
}
