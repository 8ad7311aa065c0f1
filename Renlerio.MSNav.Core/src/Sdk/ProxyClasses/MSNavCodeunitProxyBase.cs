/*
 * Base for codeunit proxies: it adds the codeunit kind and a generic Call entry to MSNavProxyBase,
 * and the predefined codeunit path invokes them through IMSNavCodeunitProxy.
 */
using System.Net;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.CodeunitModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    public abstract class MSNavCodeunitProxyBase<TProxyInterface> : MSNavProxyBase<TProxyInterface>, IMSNavCodeunitProxy
        where TProxyInterface : IServiceModelClient
    {

        public abstract PreDefinedCodeunitType CodeunitType { get; }

        /// <summary>
        /// Subclasses unpack the arguments by position; the AfterSave proxy casts the first two to
        /// string.
        /// </summary>
        public abstract object Call(params object[] parameters);

        protected MSNavCodeunitProxyBase(NavContext navContext, NetworkCredential credentialOverride) :
            base(navContext, credentialOverride)
        {
        }
    }
}
