/*
 * Runs Ax2012 entity operations through a dynamic WCF proxy, adding Ax2012 settings and a set of
 * entity proxy definitions on top of AxDynamicProxy. Each operation follows the same path. It
 * resolves the proxy definition for the entity type, creates a fresh GUID message id, and times
 * the call with DiagTiming. It then gets a client by the definition's ClientTypeName, makes one
 * service call that passes the company name and the message id, and disposes that client. Results
 * are turned back into MSAxEntity through the definition and DynamicProxyAssembly, with two
 * exceptions: the create methods wrap the raw service result, and EntityExists returns the
 * service's bool directly.
 */
using Renlerio.Common.Diagnostics;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    /// <summary>
    /// Ax2012 dynamic proxy that reaches RenlerioServices over WCF. The OData members are not
    /// supported and throw.
    /// </summary>
    public class Ax2012DynamicProxy : AxDynamicProxy<IAx2012ExtensionProxy>
    {
        public const string ProxyAssemblyNameValue = "DynamicAx2012";
        public const string ProxyIdentifierValue = "DynamicAx2012Proxy";
        /// <summary>
        /// Both identifiers come from the public constants. DynamicProxyAssemblyName below reuses
        /// ProxyAssemblyName, so all of them stay in step.
        /// </summary>
        public override string ProxyAssemblyName
        {
            get
            {
                return Ax2012DynamicProxy.ProxyAssemblyNameValue;
            }
        }
        public override string ProxyIdentifier
        {
            get
            {
                return Ax2012DynamicProxy.ProxyIdentifierValue;
            }
        }
        protected override String DynamicProxyAssemblyName
        {
            get
            {
                return ProxyAssemblyName;
            }
        }
        protected override string ODataQueryString
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        protected override string ODataAuthorizationHeader
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        protected override string ServiceName
        {
            get
            {
                return "RenlerioServices";
            }
        }
        protected override DynamicServiceType ServiceType
        {
            get
            {
                return DynamicServiceType.WCF;
            }
        }

        /// <summary>
        /// Adds the executing assembly's location to the include list and registers 16 entity proxy
        /// definitions, which the type lookup in every operation depends on.
        /// </summary>
        public Ax2012DynamicProxy(AxIdentifier identifier, NetworkCredential credential, DynamicProxyBindingType bindingType)
            : base(identifier, credential, bindingType)
        {
            _includeAssemblies.Add(Assembly.GetExecutingAssembly().Location);

            _proxyInfos.Add(new SalesQuotationProxyDef());
            _proxyInfos.Add(new SalesOrderProxyDef());

            _proxyInfos.Add(new ProductProxyDef());
            _proxyInfos.Add(new ReleasedProductProxyDef());
            
            _proxyInfos.Add(new ProductMasterProxyDef());
            _proxyInfos.Add(new ReleasedProductMasterProxyDef());

            _proxyInfos.Add(new InventDimCombinationProxyDef());

            _proxyInfos.Add(new MasterDimensionConfigProxyDef());
            _proxyInfos.Add(new MasterDimensionColorProxyDef());
            _proxyInfos.Add(new MasterDimensionSizeProxyDef());
            _proxyInfos.Add(new MasterDimensionStyleProxyDef());
            _proxyInfos.Add(new ProductVariantProxyDef());

            _proxyInfos.Add(new BomProxyDef());
            _proxyInfos.Add(new RouteProxyDef());
            _proxyInfos.Add(new LeanScheduleItemEntryGroupProxyDef());
            _proxyInfos.Add(new LeanScheduleItemEntrySingleProxyDef());

            // Proxy generation runs only when the base constructor has left both the assembly
            // bytes and the endpoint non-null; otherwise this constructor returns without
            // generating.
            if (_assemblyBytes != null && _assemblyEndpoint != null)
                GenerateProxy();
        }
        /// <summary>
        /// Hands prebuilt assembly bytes and the endpoint to the base. The body registers no
        /// include assembly and no proxy definitions.
        /// </summary>
        public Ax2012DynamicProxy(AxIdentifier identifier, NetworkCredential credential, byte[] assemblyBytes, EndpointAddress assembyEndpoint, DynamicProxyBindingType bindingType) : base(identifier, credential, assemblyBytes, assembyEndpoint, bindingType)
        {
        }

        /// <summary>
        /// searchParams[0] is read for the timing message, so an empty array throws
        /// IndexOutOfRangeException before the service is called. The response is mapped after the
        /// client is disposed, and only its first entity is returned.
        /// </summary>
        public override MSAxEntity GetEntity(string[] searchParams, MSAxConfigurableType entityType)
        {
            Object entityResult = null;
            AxDynamicProxyDef proxyDef = GetProxyByType(entityType);
            var messageId = getNewGuidString();
            using (new DiagTiming(_log, $"Ax2012DynamicProxy::GetEntity(entityId:{searchParams[0]}, type:{entityType}) ServiceType: {proxyDef.ClientTypeName} MessageId: {messageId}"))
            {
                using (var proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    entityResult = proxy.GetEntity(searchParams, _axIdentifier.Company.Name, messageId);
                }
            }
            return proxyDef.GetFirstEntityFromResponse(entityResult, DynamicProxyAssembly);
        }
        /// <summary>
        /// keyEntity is rebuilt as an object of its ConcreteType before the call, because the
        /// client takes the native type. Every entity in the response is mapped back.
        /// </summary>
        public override IEnumerable<MSAxEntity> GetEntitiesByEntityKey(MSAxEntity keyEntity, MSAxConfigurableType entityType)
        {
            Object entityResult = null;
            AxDynamicProxyDef proxyDef = GetProxyByType(entityType);
            var messageId = getNewGuidString();
            using (new DiagTiming(_log, $"Ax2012DynamicProxy::GetEntities(type:{entityType}) ServiceType: {proxyDef.ClientTypeName} MessageId: {messageId}"))
            {
                //transform keyEntity back to the native type so that we can use it
                // with client invocation
                Object entity = DynamicEntityUtil.CreateObjectFromDynamicEntity(keyEntity, keyEntity.ConcreteType);
                using (var proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    entityResult = proxy.GetEntitiesByEntityKey(entity, _axIdentifier.Company.Name, messageId);
                }
            }
            return proxyDef.GetEntitiesFromResponse(entityResult, DynamicProxyAssembly);
        }
        /// <summary>
        /// The proxy definition is chosen from entity.ObjectType, and the entity is converted to
        /// its native form before the call. Nothing is returned from the service.
        /// </summary>
        public override void UpdateEntity(MSAxEntity entity)
        {
            AxDynamicProxyDef proxyDef = GetProxyByType(entity.ObjectType);
            var messageId = getNewGuidString();
            using (new DiagTiming(_log, $"Ax2012DynamicProxy::UpdateEntity(type:{entity.ObjectType}) ServiceType: {proxyDef.ClientTypeName} MessageId: {messageId}"))
            {
                Object nativeEntity = proxyDef.GetEntityAsNativeObject(entity, DynamicProxyAssembly);
                using (var proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    proxy.UpdateEntity(nativeEntity, _axIdentifier.Company.Name, messageId);
                }
            }
        }
        /// <summary>
        /// The service result is wrapped as MSAxConfigurableType.Unknown rather than mapped through
        /// the proxy definition, so callers receive the raw service object inside the wrapper.
        /// </summary>
        public override MSAxEntity CreateEntity(MSAxEntity entity)
        {
            AxDynamicProxyDef proxyDef = GetProxyByType(entity.ObjectType);
            var messageId = getNewGuidString();
            using (new DiagTiming(_log, $"Ax2012DynamicProxy::CreateEntity(type:{entity.ObjectType}) ServiceType: {proxyDef.ClientTypeName} MessageId: {messageId}"))
            {
                Object nativeEntity = proxyDef.GetEntityAsNativeObject(entity, DynamicProxyAssembly);
                using (var proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    Object newEntity = proxy.CreateEntity(nativeEntity, _axIdentifier.Company.Name, messageId);
                    return new MSAxEntity(MSAxConfigurableType.Unknown, newEntity);
                }
            }
        }
        /// <summary>
        /// The company name from the identifier scopes the existence check.
        /// </summary>
        public override bool EntityExists(string entityId, MSAxConfigurableType entityType)
        {
            AxDynamicProxyDef proxyDef = GetProxyByType(entityType);
            var messageId = getNewGuidString();
            using (new DiagTiming(_log, $"Ax2012DynamicProxy::EntityExists(entityId:{entityId}, type:{entityType}) ServiceType: {proxyDef.ClientTypeName}  MessageId: {messageId}"))
            {
                using (var proxy = GetProxy(proxyDef.ClientTypeName))
                {
                    var result = proxy.EntityExists(entityId, _axIdentifier.Company.Name, messageId);
                    return result;
                }
            }
        }

        /// <summary>
        /// The first entity's type selects the definition for the whole batch, and all entities are
        /// sent in one CreateEntity call. An empty sequence returns null without contacting the
        /// service.
        /// </summary>
        public override MSAxEntity CreateEntities(IEnumerable<MSAxEntity> entities)
        {
            var entityList = entities.ToList();
            if (entityList.Count > 0)
            {
                AxDynamicProxyDef proxyDef = GetProxyByType(entityList[0].ObjectType);
                var messageId = getNewGuidString();
                using (new DiagTiming(_log, $"Ax2012DynamicProxy::CreateEntities(type:{entityList[0].ObjectType}) ServiceType:{proxyDef.ClientTypeName}, MessageId: {messageId}"))
                {
                    Object nativeEntities = proxyDef.GetEntitiesAsNativeObject(entities, DynamicProxyAssembly);
                    using (var proxy = GetProxy(proxyDef.ClientTypeName))
                    {
                        Object newEntity = proxy.CreateEntity(nativeEntities, _axIdentifier.Company.Name, messageId);
                        return new MSAxEntity(MSAxConfigurableType.Unknown, newEntity);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A new id is made per operation so that the timing log line and the service request carry
        /// the same value and can be matched.
        /// </summary>
        private string getNewGuidString()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
