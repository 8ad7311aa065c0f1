/*
 * Declares an Ax2009 entity client that also has the WCF ICommunicationObject lifecycle and
 * IDisposable; entities pass as untyped object, and each entity call takes a company and a message
 * id.
 */
namespace Renlerio.MSAx.Core.Sdk.Ax2009 {
    using System;
    using System.ServiceModel;

    public interface IAx2009ExtensionProxy : ICommunicationObject, IDisposable {
        object GetEntity(string[] searchParams, string company, string messageId);

        object GetEntitiesByEntityKey(object recordIds, string company, string messageId);

        void UpdateEntity(object entityObject, string company, string messageId);

        object CreateEntity(object entityObject, string company, string messageId);

        bool EntityExists(string entityId, string company, string messageId);

        void TestConnection();
    }
}
