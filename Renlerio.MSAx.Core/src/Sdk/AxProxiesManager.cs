/*
 * Static entry point for working with entities through proxies built at runtime. Each operation
 * resolves an IAxProxy for a configurable type by asking the context's AxDataBridge through
 * AxProxyFactory, then hands the call to that proxy. No proxy is held here between calls.
 * LoadFromDatabase and the GenerateProxy overloads create a proxy only for that effect, optionally
 * seeding it with preloaded assembly bytes and an endpoint in a PreCachedProxyInfo.
 */
using Renlerio.Common.Diagnostics;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web;

namespace Renlerio.MSAx.Core.Sdk
{
    public static class AxProxiesManager
    {
        /// <summary>
        /// Settable process-wide; the static constructor starts it at
        /// CredentialCache.DefaultNetworkCredentials, the credentials of the current security
        /// context.
        /// </summary>
        public static NetworkCredential DefaultNetworkCredential { get; set; }

        static AxProxiesManager()
        {
            DefaultNetworkCredential = CredentialCache.DefaultNetworkCredentials;
        }

        //Get the proxy that was generated at runtime that matches the appropriate version
        private static IAxProxy getProxy(IDynamicServiceContext context, MSAxConfigurableType objectType, PreCachedProxyInfo proxyInfo = null)
        {
            // Each call asks the bridge again, so whether a proxy is reused depends on the bridge.
            IAxProxy proxy = AxProxyFactory.CreateProxy(context, objectType, proxyInfo);
            return proxy;
        }

        public static void GenerateProxy(IDynamicServiceContext context, MSAxConfigurableType entityType)
        {
            // The proxy is discarded; the call exists only to create it.
            getProxy(context, entityType);
        }

        public static void GenerateProxy(IDynamicServiceContext context, MSAxConfigurableType entityType, PreCachedProxyInfo proxyInfo)
        {
            getProxy(context, entityType, proxyInfo);
        }

        public static Assembly GetProxyAssembly(IDynamicServiceContext context, PreCachedProxyInfo proxyInfo, MSAxConfigurableType objectType)
        {
            var assembly = AxProxyFactory.GetDynamicProxyAssembly(context, proxyInfo, objectType);

            return assembly;
        }

        public static ProxyGenerationResults GetProxyGenerationResults(IDynamicServiceContext context)
        {
            // Results are always requested for the Extension configurable type, whichever type the
            // caller works with.
            return AxProxyFactory.GetProxyGenerationResults(context, MSAxConfigurableType.Extension);
        }

        public static void ClearCache()
        {
            // A static call on the generator, not tied to any context.
            DynamicProxyGenerator.ClearProxyDataCache();
        }

        //Get the specific type of entity for the current version and type.
        //should be used every time you need to create an entity ovbject of a specific type.
        
        public static Type GetEntityType(IDynamicServiceContext context, MSAxConfigurableType entityType)
        {
            // Resolves a proxy only to ask it for the native type of the entity.
            var proxy = getProxy(context, entityType);

            return proxy.GetEntityType(entityType);
        }

        //This will find specific entity objects based on their entity type and an Id.
        public static MSAxEntity GetEntity(IDynamicServiceContext context, MSAxConfigurableType entityType, string objectId)
        {
            // Wraps the id as the single search parameter.
            return GetEntity(context, entityType, new[] { objectId });
        }

        public static MSAxEntity GetEntity(IDynamicServiceContext context, MSAxConfigurableType entityType, params string[] searchParams)
        {
            var proxy = getProxy(context, entityType);
            // The search parameters are passed on unchanged; how they are used is up to the proxy.
            return proxy.GetEntity(searchParams, entityType);
        }

        public static IEnumerable<MSAxEntity> GetEntitiesByEntityKey(IDynamicServiceContext context, MSAxConfigurableType entityType, MSAxEntity keyEntity)
        {
            var proxy = getProxy(context, entityType);
            return proxy.GetEntitiesByEntityKey(keyEntity, entityType);
        }

        public static bool EntityExists(IDynamicServiceContext context, MSAxConfigurableType entityType, string objectId)
        {
            var proxy = getProxy(context, entityType);

            // The id is URL-encoded before it reaches the proxy, so a value such as "A B" arrives
            // as "A+B".
            return proxy.EntityExists(HttpUtility.UrlEncode(objectId), entityType);
        }

        public static MSAxEntity GetDefaultEntityInstance(IDynamicServiceContext context, MSAxConfigurableType entityType)
        {
            var proxy = getProxy(context, entityType);

            var msaxEntity = proxy.GetDefaultEntityInstance(entityType);
            return msaxEntity;
        }

        //Apply changes to an existing entity in dynamics
        public static void UpdateEntity(IDynamicServiceContext context, MSAxEntity entity)
        {
            // The proxy is chosen by the entity's own ObjectType.
            var proxy = getProxy(context, entity.ObjectType);

            proxy.UpdateEntity(entity);
        }

        public static void UpdateEntities(IDynamicServiceContext context, IEnumerable<MSAxEntity> entities)
        {
            // Null or empty input does nothing.
            if (entities != null && entities.Any())
            {
                // The whole batch goes to the proxy chosen for the first entity's type.
                var proxy = getProxy(context, entities.FirstOrDefault().ObjectType);

                proxy.UpdateEntities(entities);
            }
        }

        public static void TestConnection(IDynamicServiceContext context, MSAxConfigurableType type)
        {
            IAxProxy proxy = getProxy(context, type);

            proxy.TestConnection();
        }

        public static void TestConnection(IDynamicServiceContext context)
        {
            // Without a type, the connection is tested through the proxy that serves
            // SsrsAsyncReport.
            TestConnection(context, MSAxConfigurableType.SsrsAsyncReport);
        }

        public static bool IsProxyCached(IDynamicServiceContext context, MSAxConfigurableType configurableType)
        {
            return AxProxyFactory.IsProxyCached(context, configurableType);
        }

        public static MSAxEntity CreateEntity(IDynamicServiceContext context, MSAxEntity entity)
        {
            var proxy = getProxy(context, entity.ObjectType);

            return proxy.CreateEntity(entity);
        }

        public static MSAxEntity CreateEntities(IDynamicServiceContext context, List<MSAxEntity> entities)
        {
            // An empty list returns null without resolving a proxy.
            if (entities.Count > 0)
            {
                var proxy = getProxy(context, entities[0].ObjectType);
                return proxy.CreateEntities(entities);
            }

            return null;
        }

        public static IEnumerable<MSAxEntity> GetEntities(IDynamicServiceContext context, MSAxConfigurableType entityType)
        {
            // null means no search filter.
            return GetEntities(context, entityType, null);
        }

        public static IEnumerable<MSAxEntity> GetEntities(IDynamicServiceContext context, MSAxConfigurableType entityType,
            string[] searchParams)
        {
            // A null searchParams, as the shorter overload passes, goes straight to the proxy as
            // the absence of a filter.
            var proxy = getProxy(context, entityType);

            return proxy.GetEntities(entityType, searchParams);
        }

        public static void LoadFromDatabase(MSAxVersion version, IDynamicServiceContext context, MSAxConfigurableType configurableType, string dbConnectionString)
        {

            // Bytes and endpoint are read separately for the given version; a proxy is generated
            // only when both are found, and otherwise nothing happens.
            var Bytes = CachedProxyHelper.GetAssemblyBytes(dbConnectionString, version);
            var endpoint = CachedProxyHelper.GetAssemblyEndpoint(dbConnectionString, version);

            if ((Bytes != null) && (endpoint != default(System.ServiceModel.EndpointAddress)))
            {
                PreCachedProxyInfo proxyInfo = new PreCachedProxyInfo()
                {
                    AssemblyBytes = Bytes,
                    AssemblyEndpointAddress = endpoint
                };

               // Takes the same path as the public overload and discards the proxy.
               GenerateProxy(context, configurableType, proxyInfo);
            }
        }
    }

    /// <summary>
    /// Carries a preloaded proxy assembly and endpoint through to the bridge so a proxy can be
    /// built from them.
    /// </summary>
    public class PreCachedProxyInfo
    {
        public byte[] AssemblyBytes { get; set; }
        public System.ServiceModel.EndpointAddress AssemblyEndpointAddress { get; set; }
    }

    /// <summary>
    /// A thin pass-through in which each method forwards to the context's AxDataBridge.
    /// </summary>
    internal static class AxProxyFactory
    {
        public static bool IsProxyCached(IDynamicServiceContext context, MSAxConfigurableType objectType)
        {
            return context.AxDataBridge.IsProxyCached(objectType);
        }

        public static Assembly GetDynamicProxyAssembly(IDynamicServiceContext context, PreCachedProxyInfo proxyInfo, MSAxConfigurableType objectType)
        { 
            return context.AxDataBridge.GetDynamicProxyAssembly(proxyInfo, objectType);
        }
        public static ProxyGenerationResults GetProxyGenerationResults(IDynamicServiceContext context, MSAxConfigurableType objectType)
        {
            return context.AxDataBridge.GetProxyGenerationResults(objectType);
        }

        public static IAxProxy CreateProxy(IDynamicServiceContext context, MSAxConfigurableType objectType, PreCachedProxyInfo proxyInfo)
        {
            return context.AxDataBridge.CreateIAxProxy(objectType, proxyInfo);
        }
    }
}
