/*
 * Base for WCF proxies that are compiled at runtime. The compiled assembly and its endpoint come
 * from constructor arguments or, failing those, from the dbo.CT_DotNetAssembly row for
 * ProxyAssemblyName. Subclasses fill _proxyInfos with AxDynamicProxyDef entries. Each def names a
 * client type and the configurable types it serves, adds extension methods before compilation, and
 * maps entity types and responses. Lookups by configurable type go through GetProxyByType, which
 * picks the first matching def; the entity operations are left for subclasses to override.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;

namespace Renlerio.MSAx.Core.Sdk
{
    public abstract class AxDynamicProxy<TProxyInterface> : DynamicProxyBase<TProxyInterface>, IAxProxy
    {
        protected readonly AxIdentifier _axIdentifier;
        /// <summary>
        /// When the second constructor sets these, they take precedence over the database lookups
        /// in GetAssemblyBytes and GetAssemblyEndpoint.
        /// </summary>
        protected readonly byte[] _assemblyBytes;
        protected readonly EndpointAddress _assemblyEndpoint;
        protected DiagLog _log;

        public abstract string ProxyAssemblyName { get; }

        /// <summary>
        /// Filled by subclasses. Its order decides which def wins in GetProxyByType when two defs
        /// list the same configurable type, and ClientTypeNames is derived from it.
        /// </summary>
        protected List<AxDynamicProxyDef> _proxyInfos = new();
        public override string ProxyIdentifier => "AxDynamicProxy";

        /// <summary>
        /// Distinct, so two defs that share a client type yield a single name.
        /// </summary>
        protected override List<string> ClientTypeNames => _proxyInfos.Select(pi => pi.ClientTypeName).Distinct().ToList();

        protected override string DynamicProxyAssemblyName => ProxyAssemblyName;

        /// <summary>
        /// The static IsProxyCached passes the same literal, so cache checks and generation name
        /// the service alike.
        /// </summary>
        protected override string ServiceName => "RenlerioServices";
        protected override DynamicServiceType ServiceType => DynamicServiceType.WCF;

        public AxDynamicProxy(AxIdentifier identifier, NetworkCredential credential, DynamicProxyBindingType bindingType) : base(identifier, credential, bindingType)
        {
             _log = new DiagLog();
            _axIdentifier = identifier;
            // Adds this assembly's file path to the base's include list used for the dynamic
            // compilation.
            _includeAssemblies.Add(Assembly.GetExecutingAssembly().Location);
        }
        /// <summary>
        /// Chains to the first constructor, so the log, identifier and include path are set before
        /// the preloaded bytes and endpoint are stored.
        /// </summary>
        public AxDynamicProxy(AxIdentifier identifier, NetworkCredential credential, byte[] assemblyBytes, EndpointAddress assembyEndpoint, DynamicProxyBindingType bindingType) : this(identifier, credential, bindingType)
        {
            _assemblyBytes = assemblyBytes;
            _assemblyEndpoint = assembyEndpoint;
        }

        /// <summary>
        /// Every def adds its extension methods to the compilation inputs before the base handler
        /// continues the compilation step.
        /// </summary>
        protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {

            foreach (AxDynamicProxyDef pi in _proxyInfos)
            {
                pi.AddExtensionMethods(e);
            }

            base.OnBeforeCodeCompilation(sender, e);
        }

        private string getSelectAssemblyBytesSql()
        {
            // The assembly name is embedded as an N-prefixed literal, with each single quote
            // doubled.
            return $"SELECT Content FROM dbo.CT_DotNetAssembly WHERE AssemblyName = N'{ProxyAssemblyName?.Replace("'", "''")}'";
        }
        private string getSelectAssemblyMetadataSql()
        {
            return $"SELECT Metadata FROM dbo.CT_DotNetAssembly WHERE AssemblyName = N'{ProxyAssemblyName?.Replace("'", "''")}'";
        }

        /// <summary>
        /// Can be overridden to provide another way of accessing stored assembly bytes
        /// </summary>
        protected override byte[] GetAssemblyBytes()
        {
            // Preloaded bytes are used first, and the database is read only when a DataContext is
            // set; otherwise the result is null.
            if (_assemblyBytes != null)
                return _assemblyBytes;

            if (!Renlerio.Common.DataAccess.DataContext.IsSet)
                return null;

            string sql = getSelectAssemblyBytesSql();

            try
            {
                using (DataCommand cmd = new DataCommand(sql))
                {
                    cmd.Credentials = Renlerio.Common.DataAccess.DataContext.Current.GetCredentials();

                    using (SqlDataReader reader = Data.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            // GetBytes with a null buffer returns the field's length, which sizes
                            // the array before the second call copies the whole value.
                            var size = (int)reader.GetBytes(0, 0, null, 0, 0);
                            byte[] assemblyBytes = new byte[size];
                            reader.GetBytes(0, 0, assemblyBytes, 0, size);

                            // Only the first row is used; when there are no rows the loop ends and
                            // the method yields null.
                            return assemblyBytes;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers get null rather than an exception.
                Renlerio.Common.Utility.Log.WriteException(ex, "Error loading assembly for proxy.");
            }

            return null;
        }

        protected override EndpointAddress GetAssemblyEndpoint()
        {
            // Here default is null, since EndpointAddress is a reference type.
            if (_assemblyEndpoint != default)
                return _assemblyEndpoint;

            if (!Renlerio.Common.DataAccess.DataContext.IsSet)
                return null;

            string sql = getSelectAssemblyMetadataSql();

            try
            {
                using (DataCommand cmd = new DataCommand(sql))
                {
                    cmd.Credentials = Renlerio.Common.DataAccess.DataContext.Current.GetCredentials();

                    using (SqlDataReader reader = Data.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            string metadataXml = reader.GetString(0);

                            // The Metadata column holds XML for an EndpointAddressAugust2004,
                            // which is then converted to an EndpointAddress.
                            var proxyMetadata = Serializer.FromXml<EndpointAddressAugust2004>(metadataXml);

                            return proxyMetadata.ToEndpointAddress();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.WriteException(ex, "Error loading assembly endpoint for proxy.");
            }

            return null;
        }
        /// <summary>
        /// The entity operations in this base throw NotImplementedException; subclasses override
        /// the ones they support.
        /// </summary>
        public virtual MSAxEntity GetEntity(string[] searchParams, MSAxConfigurableType entityType)
        {
            throw new NotImplementedException();
        }

        public virtual IEnumerable<MSAxEntity> GetEntitiesByEntityKey(MSAxEntity keyEntity, MSAxConfigurableType entityType)
        {
            throw new NotImplementedException();
        }

        protected AxDynamicProxyDef GetProxyByType(MSAxConfigurableType type)
        {
            foreach (AxDynamicProxyDef pi in _proxyInfos)
            {
                // The first match wins; the result is null when no def serves the type.
                if (pi.MSAxConfigurableTypes.Contains(type))
                    return pi;
            }

            return null;
        }

        public virtual void UpdateEntities(IEnumerable<MSAxEntity> entities)
        {
            throw new NotImplementedException();
        }

        public Type GetEntityType(MSAxConfigurableType type)
        {
            AxDynamicProxyDef pi = GetProxyByType(type);

            // Returns null when no def serves the type.
            if (pi != null)
                return pi.GetEntityType(type, DynamicProxyAssembly);

            return null;
        }

        public MSAxEntity GetDefaultEntityInstance(MSAxConfigurableType entityType)
        {
            var pi = GetProxyByType(entityType);
            var entityNativeType = pi.GetEntityType(entityType, DynamicProxyAssembly);
            // Wraps an instance of the native type, built by its public parameterless constructor,
            // in an MSAxEntity tagged with the requested type.
            var entity = new MSAxEntity(entityType, Activator.CreateInstance(entityNativeType));

            return entity;
        }

        public virtual void UpdateEntity(MSAxEntity entity)
        {
            throw new NotImplementedException();
        }

        public virtual IEnumerable<MSAxEntity> GetEntities(MSAxConfigurableType entityType, string[] searchParams)
        {
            throw new NotImplementedException();
        }

        public virtual void TestConnection()
        {
            throw new NotImplementedException();
        }

        internal static bool IsProxyCached(AxIdentifier identifier)
        {
            // Uses the same service name and the identifier's AxVersion text as the cache key
            // parts.
            return IsProxyCached(identifier, "RenlerioServices", identifier.AxVersion.ToString());
        }

        public virtual MSAxEntity CreateEntity(MSAxEntity entity)
        {
            throw new NotImplementedException();
        }

        public virtual bool EntityExists(string entityId, MSAxConfigurableType entityType)
        {
            throw new NotImplementedException();
        }

        public virtual MSAxEntity CreateEntities(IEnumerable<MSAxEntity> entities)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Describes one generated client within the proxy: the configurable types it serves and how
    /// entities map to and from its native types.
    /// </summary>
    public abstract class AxDynamicProxyDef
    {
        /// <summary>
        /// Unless overridden, this getter returns null.
        /// </summary>
        public virtual string ServiceName { get; }

        public abstract string ClientTypeName { get; }

        public abstract IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes { get; }

        public abstract void AddExtensionMethods(BeforeCodeCompilationEventArgs e);

        public abstract Type GetEntityType(MSAxConfigurableType type, Assembly dynamicProxyAssembly);

        /// <summary>
        /// The entity's own source object filled from its properties, or a new object of the
        /// definition's entity type when it has none.
        /// </summary>
        public virtual object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            if (entity.SourceObject != null)
                return DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            // The native type is looked up from the entity's own ObjectType, not from the
            // definition's first configurable type.
            return DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, GetEntityType(entity.ObjectType, dynamicProxyAssembly));
        }

        /// <summary>
        /// Returns a List&lt;object&gt; with one native object per entity, in input order.
        /// </summary>
        public virtual object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            return entities.Select(entity => GetEntityAsNativeObject(entity, dynamicProxyAssembly)).ToList();
        }

        /// <summary>
        /// Null when the response yields no entity.
        /// </summary>
        public virtual MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            return GetEntitiesFromResponse(responseObject, dynamicProxyAssembly).FirstOrDefault();
        }

        /// <summary>
        /// A response that is a list gives one entity per element; a document gives the elements of
        /// its array of the definition's entity type (none when that array is empty), and any other
        /// response one entity. Entities take the definition's first configurable type.
        /// </summary>
        public virtual IEnumerable<MSAxEntity> GetEntitiesFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // First throws when the definition lists no configurable types, so every def needs at
            // least one.
            var type = MSAxConfigurableTypes.First();
            // This starting value covers a single response object and also a null response, which
            // the final filter drops.
            IEnumerable<object> objects = new[] { responseObject };
            // Strings are excluded because they are enumerable as characters.
            if (responseObject is System.Collections.IEnumerable list && !(responseObject is string))
            {
                objects = list.Cast<object>();
            }
            else if (responseObject != null)
            {
                var entityType = GetEntityType(type, dynamicProxyAssembly);
                // Picks the first public property whose type is an array with exactly the entity
                // type as its element type.
                var entityArray = responseObject.GetType().GetProperties().FirstOrDefault(p => p.PropertyType.IsArray && p.PropertyType.GetElementType() == entityType);
                if (entityArray != null)
                    objects = ((System.Collections.IEnumerable)entityArray.GetValue(responseObject, null))?.Cast<object>() ?? Enumerable.Empty<object>();
            }
            // Example: a document whose matching array holds three elements, one of them null,
            // gives two entities, both tagged with the first configurable type.
            return objects.Where(o => o != null).Select(o => new MSAxEntity(type, o)).ToList();
        }
    }
}
