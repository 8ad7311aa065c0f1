using System.ServiceModel;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    /// <summary>
    /// Contains methods for communicating with the MS Nav AfterSave web service.
    /// </summary>
    public interface IAfterSaveServiceClient : IServiceModelClient
    {
        /// <summary>
        /// Called once a document is saved, passing its type and number.
        /// </summary>
        string _AfterSaveFunction_(string documentType, string documentNo);
    }
}
