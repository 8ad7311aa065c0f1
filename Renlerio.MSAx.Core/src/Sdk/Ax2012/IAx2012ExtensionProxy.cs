/*
 * Declares the AX2012 proxy as a WCF communication object that is also disposable, so callers can
 * open, close or abort it and must dispose it; each entity call carries the company and a message
 * id.
 */
using System;
using System.ServiceModel;

namespace Renlerio.MSAx.Core.Sdk.Ax2012
{
    public interface IAx2012ExtensionProxy : ICommunicationObject, IDisposable
    {
        #region Generic Methods
        object GetEntity(string[] searchParams, string company, string messageId);

        object GetEntitiesByEntityKey(object recordIds, string company, string messageId);

        void UpdateEntity(object entityObject, string company, string messageId);

        object CreateEntity(object entityObject, string company, string messageId);

        bool EntityExists(string entityId, string company, string messageId);

        void TestConnection();
        #endregion
    }
}
