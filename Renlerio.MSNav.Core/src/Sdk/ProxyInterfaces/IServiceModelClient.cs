using System.ServiceModel;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Base for every WCF proxy here, giving access to the channel so callers can close or abort
    /// it.
    /// </summary>
    public interface IServiceModelClient
    {
        /// <summary>
        /// Gets the underlying <see cref="System.ServiceModel.IClientChannel"/> object being
        /// used by the proxy.
        /// </summary>
        /// <returns>An underlying <see cref="System.ServiceModel.IClientChannel"/> object.</returns>
        IClientChannel GetInnerChannel();
    }
}
