using System.Linq;
using System.ServiceModel;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Client for the standard NAV system service.
    /// </summary>
    public interface ISystemServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Method that will return the entire results from the Companies table in NAV
        /// </summary>
        /// <returns></returns>
        string[] GetCompanyNames_Internal();
    }
}
