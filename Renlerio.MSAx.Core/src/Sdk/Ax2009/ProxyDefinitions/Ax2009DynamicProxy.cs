/*
 * Runs the AX 2009 entity operations (get, get by key, create, bulk create, update, exists)
 * through a client class that the base proxy generates at runtime. It calls that class through
 * IAx2009ExtensionProxy, using the methods a proxy definition such as BomProxyDef injects into it.
 * Each operation looks up the definition for the entity type and creates a new GUID message id.
 * Inside a DiagTiming scope it opens a fresh proxy for the definition's client type, calls it with
 * the company name from the identifier, and disposes it. The definition then converts entities to
 * native objects before the call and converts responses back to MSAxEntity afterwards.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Renlerio.Common.Diagnostics;
using Renlerio.Core.Network.Security;
using Renlerio.MSAx.Core;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

using Ax2009 = Renlerio.MSAx.Core.Sdk.Ax2009;

namespace Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions
{
    public class Ax2009DynamicProxy : AxDynamicProxy<IAx2009ExtensionProxy>
    {
        public const string ProxyAssemblyNameValue = "DynamicAx2009";
        public const string ProxyIdentifierValue = "DynamicAx2009Proxy";

        /// <summary>
        /// The definition this proxy was built for. ServiceName reads from it, so it must be set
        /// before the base asks for the service name.
        /// </summary>
        AxDynamicProxyDef _proxyDef = null;

        public override string ProxyAssemblyName
        {
            get { return ProxyAssemblyNameValue; }
        }
        public override string ProxyIdentifier
        {
            get { return ProxyIdentifierValue; }
        }

        protected override string DynamicProxyAssemblyName
        {
            get { return ProxyAssemblyName; }
        }
        /// <summary>
        /// This proxy only uses WCF, as ServiceType states, so reading either OData member always
        /// throws NotSupportedException.
        /// </summary>
        protected override string ODataQueryString
        {
            get { throw new NotSupportedException(); }
        }
        protected override string ODataAuthorizationHeader
        {
            get { throw new NotSupportedException(); }
        }

        protected override string ServiceName
        {
            get { return this._proxyDef.ServiceName; }
        }
        protected override DynamicServiceType ServiceType
        {
            get { return DynamicServiceType.WCF; }
        }

        /// <summary>
        /// Adds this assembly's file location to the base's include list and registers the
        /// definition in the base's _proxyInfos list.
        /// </summary>
        public Ax2009DynamicProxy(AxIdentifier identifier, System.Net.NetworkCredential credential, DynamicProxyBindingType bindingType, AxDynamicProxyDef proxyDef)
            : base(identifier, credential, bindingType)
        {
            this._includeAssemblies.Add(Assembly.GetExecutingAssembly().Location);

            this._proxyDef = proxyDef;
            this._proxyInfos.Add(proxyDef);

            // Proxy generation runs here only if the base constructor already left both assembly
            // bytes and an endpoint; otherwise no generation happens in this constructor.
            if (_assemblyBytes != null && _assemblyEndpoint != null)
            {
                GenerateProxy();
            }
        }

        /// <summary>
        /// Takes prebuilt assembly bytes and an endpoint. This overload neither adds this assembly
        /// to the include list nor calls GenerateProxy itself.
        /// </summary>
        public Ax2009DynamicProxy(AxIdentifier identifier, System.Net.NetworkCredential credential, byte[] assemblyBytes, EndpointAddress assembyEndpoint, DynamicProxyBindingType bindingType, AxDynamicProxyDef proxyDef)
            : base(identifier, credential, assemblyBytes, assembyEndpoint, bindingType)
        {
            this._proxyDef = proxyDef;
            this._proxyInfos.Add(proxyDef);
        }

        public override MSAxEntity GetEntity(string[] searchParams, MSAxConfigurableType entityType)
        {
            object entityResult = null;

            AxDynamicProxyDef proxyDef = GetProxyByType(entityType);

            string messageId = getNewGuidString();

            // searchParams[0] is read while the log text is built, so a null or empty array throws
            // before any service call. The BOM definition's generated GetEntity also uses only
            // that first element.
            using (new DiagTiming(this._log, string.Format("Ax2009DynamicProxy::GetEntity(entityId:{0}, type:{1}) ServiceType: {2} MessageId: {3}", searchParams[0], entityType, proxyDef.ClientTypeName, messageId)))
            {
                using (IAx2009ExtensionProxy proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    entityResult = proxy.GetEntity(searchParams, _axIdentifier.Company.Name, messageId);
                }
            }

            // The response is converted after the proxy has been disposed and outside the timing
            // scope, so the logged time covers only proxy creation and the service call.
            return proxyDef.GetFirstEntityFromResponse(entityResult, DynamicProxyAssembly);
        }

        public override IEnumerable<MSAxEntity> GetEntitiesByEntityKey(MSAxEntity keyEntity, MSAxConfigurableType entityType)
        {
            object entityResult = null;

            AxDynamicProxyDef proxyDef = GetProxyByType(entityType);

            string messageId = getNewGuidString();

            using (new DiagTiming(this._log, string.Format("Ax2009DynamicProxy::GetEntities(type:{0}) ServiceType: {1} MessageId: {2}", entityType, proxyDef.ClientTypeName, messageId)))
            {
                // The key entity is turned into an instance of its own concrete type. For BOM, the
                // generated method casts this to an Array of EntityKey, so keyEntity must convert
                // to such an array.
                object arrayArgument = DynamicEntityUtil.CreateObjectFromDynamicEntity(keyEntity, keyEntity.ConcreteType);

                using (IAx2009ExtensionProxy proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    entityResult = proxy.GetEntitiesByEntityKey(arrayArgument, _axIdentifier.Company.Name, messageId);
                }
            }

            return proxyDef.GetEntitiesFromResponse(entityResult, DynamicProxyAssembly);
        }
        public override void UpdateEntity(MSAxEntity entity)
        {
            // Get the current type service
            AxDynamicProxyDef proxyDef = GetProxyByType(entity.ObjectType);

            string messageId = getNewGuidString();

            using (new DiagTiming(this._log, string.Format("Ax2009DynamicProxy::UpdateEntity(type:{0}) ServiceType: {1} MessageId: {2}", entity.ObjectType, proxyDef.ClientTypeName, messageId)))
            {
                // For BOM, the single entity is wrapped in a one-element AxdBillsOfMaterials
                // document.
                object genericObject = proxyDef.GetEntityAsNativeObject(entity, DynamicProxyAssembly);

                using (IAx2009ExtensionProxy proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    proxy.UpdateEntity(genericObject, _axIdentifier.Company.Name, messageId);
                }
            }
        }
        public override MSAxEntity CreateEntity(MSAxEntity entity)
        {
            // Get the current type service
            AxDynamicProxyDef proxyDef = GetProxyByType(entity.ObjectType);

            string messageId = getNewGuidString();

            using (new DiagTiming(this._log, string.Format("Ax2009DynamicProxy::CreateEntity(type:{0}) ServiceType: {1} MessageId: {2}", entity.ObjectType, proxyDef.ClientTypeName, messageId)))
            {
                object genericObject = proxyDef.GetEntityAsNativeObject(entity, DynamicProxyAssembly);

                using (IAx2009ExtensionProxy proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    object result = proxy.CreateEntity(genericObject, _axIdentifier.Company.Name, messageId);
                    // The raw service result is wrapped with type UNDEFINED, so callers must
                    // interpret its contents themselves.
                    return new MSAxEntity(MSAxConfigurableType.UNDEFINED, result);
                }
            }
        }
        public override bool EntityExists(string entityId, MSAxConfigurableType entityType)
        {
            // Get the current type service
            AxDynamicProxyDef proxyDef = GetProxyByType(entityType);

            string messageId = getNewGuidString();

            using (new DiagTiming(this._log, string.Format("Ax2009DynamicProxy::EntityExists(entityId:{0}, type:{1}) ServiceType: {2}  MessageId: {3}", entityId, entityType, proxyDef.ClientTypeName, messageId)))
            {
                using (IAx2009ExtensionProxy proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    bool result = proxy.EntityExists(entityId, _axIdentifier.Company.Name, messageId);
                    return result;
                }
            }
        }

        public override MSAxEntity CreateEntities(IEnumerable<MSAxEntity> entities)
        {
            // The sequence is copied to a list so the count and the first element can be checked.
            // An empty input returns null without contacting the service.
            List<MSAxEntity> list = entities.ToList();

            if (list.Count > 0)
            {
                // Get the current type service
                AxDynamicProxyDef proxyDef = GetProxyByType(list[0].ObjectType);

                string messageId = getNewGuidString();

                using (new DiagTiming(this._log, string.Format("Ax2009DynamicProxy::CreateEntities(type:{0}) ServiceType:{1}, MessageId: {2}", list[0].ObjectType, proxyDef.ClientTypeName, messageId)))
                {
                    object genericObject = proxyDef.GetEntitiesAsNativeObject(entities, DynamicProxyAssembly);

                    using (IAx2009ExtensionProxy proxy = GetProxy(proxyDef.ClientTypeName))
                    {
                        // The batch goes through the same CreateEntity operation as a single
                        // create, carried as one native document that holds every entity.
                        object result = proxy.CreateEntity(genericObject, _axIdentifier.Company.Name, messageId);
                        return new MSAxEntity(MSAxConfigurableType.UNDEFINED, result);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a new GUID string for each operation, so every timing log line and service call
        /// gets its own message id.
        /// </summary>
        string getNewGuidString()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
