using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;
using Microsoft.OData.Client;
using Renlerio.Common;

namespace Renlerio.MPC.Utilities.DynamicServiceProxy
{
    /// <summary>
    /// Base of a service proxy whose client classes are generated at run time from the service's
    /// metadata (WSDL for WCF, $metadata for OData), or loaded from a stored assembly. GetProxy
    /// hands out one client of the generated assembly as TProxyInterface; for WCF the interface is
    /// added to every client class named in ClientTypeNames before compilation, an OData
    /// definition adds it in its own snippet. Generated assemblies are shared per service root,
    /// service name and proxy identifier.
    /// </summary>
    public abstract class DynamicProxyBase<TProxyInterface>
    {
        protected readonly IServiceIdentifier _identifier;
        protected readonly NetworkCredential _credential;
        protected readonly DynamicProxyBindingType _bindingType;
        protected readonly List<string> _includeAssemblies = new List<string>();
        protected readonly List<string> _usedEntitySets = new List<string>();
        private ProxyGenerationResults _results;
        private static readonly ConcurrentDictionary<string, object> _generationLocks = new ConcurrentDictionary<string, object>();

        protected DynamicProxyBase(IServiceIdentifier identifier, NetworkCredential credential, DynamicProxyBindingType bindingType)
        {
            _identifier = identifier;
            _credential = credential;
            _bindingType = bindingType;
        }

        public virtual string ProxyIdentifier => GetType().Name;

        protected abstract List<string> ClientTypeNames { get; }

        protected abstract string DynamicProxyAssemblyName { get; }

        protected abstract string ServiceName { get; }

        protected abstract DynamicServiceType ServiceType { get; }

        /// <summary>
        /// Appended to the $metadata address of an OData service.
        /// </summary>
        protected virtual string ODataQueryString => string.Empty;

        /// <summary>
        /// The Authorization header value sent with OData requests, scheme included.
        /// </summary>
        protected virtual string ODataAuthorizationHeader => null;

        /// <summary>
        /// A stored proxy assembly; when it and GetAssemblyEndpoint give something, no metadata is read.
        /// </summary>
        protected virtual byte[] GetAssemblyBytes() => null;

        protected virtual EndpointAddress GetAssemblyEndpoint() => null;

        /// <summary>
        /// The compiled proxy assembly, generated on first use.
        /// </summary>
        public Assembly DynamicProxyAssembly
        {
            get
            {
                GenerateProxy();
                return _results.ProxyAssembly;
            }
        }

        public ProxyGenerationResults GetProxyGenerationResults()
        {
            GenerateProxy();
            return _results;
        }

        public static bool IsProxyCached(IServiceIdentifier identifier, string serviceName, string proxyIdentifier)
        {
            return DynamicProxyGenerator.IsCached(cacheKey(identifier, serviceName, proxyIdentifier));
        }

        private static string cacheKey(IServiceIdentifier identifier, string serviceName, string proxyIdentifier)
        {
            return $"{identifier?.GetRootWebServiceUrl()}|{serviceName}|{proxyIdentifier}";
        }

        /// <summary>
        /// Loads the stored assembly, or takes one generated before for the same service, or
        /// generates it from the service's metadata.
        /// </summary>
        protected void GenerateProxy()
        {
            if (_results != null)
                return;

            var key = cacheKey(_identifier, ServiceName, ProxyIdentifier);
            // One generation per key: parallel tasks wait here and share the cached assembly.
            lock (_generationLocks.GetOrAdd(key, k => new object()))
            {
                var results = DynamicProxyGenerator.GetCached(key);
                if (results == null)
                {
                    var bytes = GetAssemblyBytes();
                    var endpoint = GetAssemblyEndpoint();
                    if (bytes != null && endpoint != null)
                    {
                        results = DynamicProxyGenerator.LoadProxy(bytes, endpoint, createBinding(null, endpoint.Uri));
                    }
                    else
                    {
                        var generator = new DynamicProxyGenerator();
                        generator.IncludeAssemblies.AddRange(_includeAssemblies);
                        generator.BeforeCodeCompilation += OnBeforeCodeCompilation;
                        var serviceUrl = _identifier.GetWebServiceUrl(ServiceName);
                        if (ServiceType == DynamicServiceType.Odata)
                        {
                            results = generator.GenerateODataProxy(new Uri(serviceUrl), ODataQueryString, _credential, ODataAuthorizationHeader, _usedEntitySets,
                                new[] { typeof(DataServiceContext).Assembly.Location });
                        }
                        else
                        {
                            results = generator.GenerateProxy(new Uri(serviceUrl + "?wsdl"), _credential, null,
                                _bindingType == DynamicProxyBindingType.NetTcp ? "net.tcp" : null);
                            if (results.ChannelEndpoint != null)
                                results.ChannelBinding = createBinding(results.ChannelBinding, results.ChannelEndpoint.Uri);
                        }
                    }
                    DynamicProxyGenerator.AddToCache(key, results);
                }
                _results = results;
            }
        }

        /// <summary>
        /// Makes each generated client class named in ClientTypeNames implement TProxyInterface,
        /// whose members the definitions' extension methods supply.
        /// </summary>
        protected virtual void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            if (ServiceType != DynamicServiceType.WCF)
                return;

            foreach (var clientTypeName in ClientTypeNames)
            {
                var type = CodeUnitUtil.FindType(e.CodeCompileUnit, clientTypeName);
                if (type != null)
                    type.BaseTypes.Add(new CodeTypeReference(typeof(TProxyInterface)));
            }
        }

        /// <summary>
        /// A new client of the generated class: WCF clients get the endpoint, binding and
        /// credentials; OData contexts the service root, credentials and authorization header.
        /// </summary>
        public TProxyInterface GetProxy(string clientTypeName)
        {
            var type = DynamicEntityUtil.FindType(DynamicProxyAssembly, clientTypeName)
                ?? throw new InvalidOperationException($"The proxy {DynamicProxyAssemblyName} has no client {clientTypeName}.");

            object client;
            if (typeof(DataServiceContext).IsAssignableFrom(type))
            {
                var context = (DataServiceContext)Activator.CreateInstance(type, _results.ServiceRoot ?? new Uri(_identifier.GetWebServiceUrl(ServiceName)));
                if (_credential != null)
                    context.Credentials = _credential;
                var header = ODataAuthorizationHeader;
                if (!string.IsNullOrEmpty(header))
                    context.BuildingRequest += (s, args) => args.Headers["Authorization"] = header;
                client = context;
            }
            else
            {
                client = Activator.CreateInstance(type, _results.ChannelBinding, _results.ChannelEndpoint);
                var credentials = (ClientCredentials)type.GetProperty("ClientCredentials").GetValue(client, null);
                if (_credential != null)
                {
                    credentials.Windows.ClientCredential = _credential;
                    credentials.UserName.UserName = string.IsNullOrEmpty(_credential.Domain) ? _credential.UserName : _credential.Domain + "\\" + _credential.UserName;
                    credentials.UserName.Password = _credential.Password;
                }
            }

            if (!(client is TProxyInterface))
                throw new InvalidOperationException($"{clientTypeName} does not implement {typeof(TProxyInterface).Name}.");
            return (TProxyInterface)client;
        }

        /// <summary>
        /// The binding the binding type asks for, sized for large documents; Http keeps the one
        /// from the metadata (a basic binding when there is none).
        /// </summary>
        private Binding createBinding(Binding imported, Uri address)
        {
            var secure = address != null && address.Scheme == Uri.UriSchemeHttps;
            Binding binding;
            switch (_bindingType)
            {
                case DynamicProxyBindingType.WsHttp:
                    binding = new WSHttpBinding(secure ? SecurityMode.Transport : SecurityMode.Message) { MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
                    break;
                case DynamicProxyBindingType.NetTcp:
                    binding = new NetTcpBinding(SecurityMode.Transport) { MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
                    break;
                case DynamicProxyBindingType.BasicHttp:
                    binding = new BasicHttpBinding(secure ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None) { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
                    break;
                default:
                    binding = imported ?? new BasicHttpBinding(secure ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None) { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
                    break;
            }
            binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromMinutes(15);
            return binding;
        }
    }
}
