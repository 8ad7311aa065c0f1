using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;
using Renlerio.Common.Diagnostics;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    public abstract class MSNavProxyBase<TProxyInterface> : IDisposable
        where TProxyInterface : IServiceModelClient
    {
        /// <summary>
        /// Ten minutes, used for the open, close, send and receive timeouts of every generated
        /// binding.
        /// </summary>
        private static readonly TimeSpan _defaultTimeout = new TimeSpan(0, 10, 0);
        private TProxyInterface _dynamicProxy;
        protected readonly NavContext _navContext;
        /// <summary>
        /// Guards the lazy generation in Proxy so that concurrent first reads compile the client
        /// only once.
        /// </summary>
        private readonly object _proxySyncRoot = new object();

        #region Constructors

        /// <summary>
        /// Credential precedence is the override, then the identifier's explicit service
        /// credential, then the process's default network credentials; with no override and no
        /// explicit credential, the current Windows identity is used.
        /// </summary>
        protected MSNavProxyBase(NavContext navContext, NetworkCredential credentialOverride)
        {
            _navContext = navContext;
            var identifierCredential = navContext.NavIdentifier.HasExplicitServiceCredentials
                                           ? navContext.NavIdentifier.ServiceCredential
                                           : null;

            Credential = (credentialOverride ?? identifierCredential) ?? CredentialCache.DefaultNetworkCredentials;
        }

        ~MSNavProxyBase()
        {
            // Dispose(false) acts only in its disposing branch, so the finalizer closes nothing;
            // the channel is closed only by a call to Dispose().
            Dispose(false);
        }

        #endregion //ctors

        #region External

        /// <summary>
        /// Disposes the proxy and frees any associated resources
        /// </summary>
        public void Dispose()
        {
            // Suppression comes first, so the finalizer stays suppressed even if Dispose(true)
            // rethrows an unexpected close failure.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected NavIdentifier Identifier { get { return _navContext.NavIdentifier; } }
        protected NetworkCredential Credential { get; set; }
        protected TProxyInterface Proxy
        {
            get
            {
                // Double-checked: the outer test skips the lock once the proxy exists, and the
                // inner test stops a second thread that waited on the lock from generating again.
                if (_dynamicProxy == null)
                {
                    lock (_proxySyncRoot)
                    {
                        if (_dynamicProxy == null)
                            CreateProxy();
                    }
                }

                return _dynamicProxy;
            }
        }

        /// <summary>
        /// Reading Proxy here forces generation, so any use of the assembly triggers CreateProxy if
        /// no proxy exists yet.
        /// </summary>
        protected Assembly DynamicProxyAssembly { get { return Proxy.GetType().Assembly; } }

        /// <summary>
        /// Types that are flagged as configurable
        /// </summary>
        public List<string> ConfigurableTypes { get; set; }

        #endregion //External

        #region Internal

        protected abstract string ClientTypeName { get; }

        protected abstract string MSNavServiceName { get; }

        protected abstract MSNavObjectType ObjectType { get; }

        /// <summary>
        /// First throws InvalidOperationException when no declaration has that name; the comparison
        /// is case-sensitive.
        /// </summary>
        private CodeTypeDeclaration getProxyClientTypeDeclaration(CodeTypeDeclarationCollection codeTypeDeclarationCollection)
        {
            return codeTypeDeclarationCollection.Cast<CodeTypeDeclaration>().
                First(declaration => string.Compare(declaration.Name, ClientTypeName) == 0);
        }

        /// <summary>
        /// Resolves the specified dynamic proxy object type from a given entity
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="objectTypeName"></param>
        /// <returns></returns>
        protected DynamicProxyObject PopulateDynamicObject(MSNavEntity entity, string objectTypeName)
        {
            // Assembly.GetType returns null for an unknown name, and Activator.CreateInstance then
            // throws, so objectTypeName must name a generated record type.
            var dynamicObject = (DynamicProxyObject)Activator.CreateInstance(DynamicProxyAssembly.GetType(objectTypeName));
            
            // Only changed properties are copied, so unchanged ones keep the generated type's
            // defaults.
            foreach (var property in entity.Properties.Where(property => property.State != MSNavPropertyState.Unchanged))
            {
                // Enum values go through reflection: an enum target gets Enum.ToObject of the
                // value, any other target gets its text, so a source enum member Released stored
                // in a string property becomes "Released".
                if (property.Type.IsEnum)
                {
                    var prop = dynamicObject.GetType().GetProperty(property.Name);
                    var value = prop.PropertyType.IsEnum
                                    ? Enum.ToObject(prop.PropertyType, property.Value)
                                    : (property.Value).ToString();
                    prop.SetValue(dynamicObject, value, null);
                }
                else
                {
                    dynamicObject.SetPropertyValue(property.Name, property.Value);
                }
            }
            // Key is set on every record whatever its state, since the service identifies existing
            // records by it.
            dynamicObject.SetPropertyValue("Key", entity.Key);

            return dynamicObject;
        }

        /// <summary>
        /// Appends every public instance property of the record, Key included, as Unchanged without
        /// clearing what the entity already holds; callers that reuse an entity must clear its
        /// properties first.
        /// </summary>
        protected void PopulateNavEntityFromDynamicObject(MSNavEntity entity, DynamicProxyObject dynamicObject)
        {
            entity.Key = dynamicObject.GetPropertyValue<string>("Key");

            foreach (var pi in dynamicObject.GetType().GetProperties(BindingFlags.Instance |
                                                                     BindingFlags.GetProperty |
                                                                     BindingFlags.Public))
            {
                var name = pi.Name;
                var value = pi.GetValue(dynamicObject, null);

                entity.Properties.Add(new MSNavProperty(pi.PropertyType, name, value,
                                                        MSNavPropertyState.Unchanged));
            }
        }

        /// <summary>
        /// Fills each entity from the record the service wrote back at its index; the properties
        /// sent give way to that record.
        /// </summary>
        protected void RefillNavEntitiesFromDynamicObjects(IList<MSNavEntity> entities, DynamicProxyObject[] dynamicObjects)
        {
            // Records are matched by index, so dynamicObjects must hold at least entities.Count
            // items in the same order as the entities.
            for (var i = 0; i < entities.Count; i++)
            {
                entities[i].Properties.Clear();
                PopulateNavEntityFromDynamicObject(entities[i], dynamicObjects[i]);
            }
        }

        /// <summary>
        /// The parent and each detail line get the same entity type, and the detail lines come from
        /// the record array found under detailLinePropName.
        /// </summary>
        protected MSNavParentEntity CreateNavObjectFromResponse(DynamicProxyObject responseObject,
                                                                        MSNavEntityType entityType,
                                                                        string detailLinePropName = null)
        {
            var entity = new MSNavParentEntity(entityType);
            PopulateNavEntityFromDynamicObject(entity, responseObject);
            
            if (detailLinePropName != null)
            {
                foreach (var detailObject in responseObject.GetPropertyValue<DynamicProxyObject[]>(detailLinePropName))
                {
                    var detailLine = new MSNavEntity(entityType);
                    PopulateNavEntityFromDynamicObject(detailLine, detailObject);
                    entity.Details.Add(detailLine);
                }
            }

            return entity;
        }

        /// <summary>
        /// Searches only the first namespace of the compile unit and does nothing when the unit has
        /// none.
        /// </summary>
        protected void AddMethod(CodeCompileUnit codeCompileUnit, CodeMemberMethod method)
        {
            if (codeCompileUnit.Namespaces.Count > 0)
            {
                var proxyClientTypeDeclaration = getProxyClientTypeDeclaration(codeCompileUnit.Namespaces[0].Types);

                if (proxyClientTypeDeclaration != null)
                    proxyClientTypeDeclaration.Members.Add(method);
            }
        }

        /// <summary>
        /// Generates a public method that returns this.wrappedMethodName called with its own
        /// parameters in order, keeping ref; for example, a wrapper Foo with ref int x becomes a
        /// method that returns this.Bar(ref x).
        /// </summary>
        protected void AddMethodWrapper(CodeCompileUnit codeCompileUnit, string wrapperName, string wrappedMethodName,
                                               Type returnType, params CodeParameterDeclarationExpression[] parameters)
        {
            var codeMemberMethod = new CodeMemberMethod
                                       {
                                           ReturnType = new CodeTypeReference(returnType),
                                           Name = wrapperName
                                       };

            // With a null parameters array, argumentArray stays null and the wrapped method is
            // called with no arguments.
            CodeExpression[] argumentArray = null;
            if (parameters != null)
            {
                var argumentList = new List<CodeExpression>();
                foreach (var param in parameters)
                {
                    codeMemberMethod.Parameters.Add(param);
                    if (param.Direction == FieldDirection.Ref)
                    {
                        argumentList.Add(new CodeDirectionExpression(
                                             FieldDirection.Ref,
                                             new CodeArgumentReferenceExpression(param.Name)));
                    }
                    else
                    {
                        argumentList.Add(new CodeArgumentReferenceExpression(param.Name));
                    }
                }
                argumentArray = argumentList.ToArray();
            }

            codeMemberMethod.Statements.Add(
                new CodeMethodReturnStatement(
                    new CodeMethodInvokeExpression(
                        new CodeMethodReferenceExpression(
                            new CodeThisReferenceExpression(), wrappedMethodName), argumentArray)));

            codeMemberMethod.Attributes = MemberAttributes.Public;

            AddMethod(codeCompileUnit, codeMemberMethod);
        }

        protected void CreateProxy()
        {
            _navContext.CheckOnlineAuth();
            var generator = new DynamicProxyGenerator();
            generator.BeforeCodeCompilation += OnBeforeCodeCompilation;

            // System web services have their own URL; every other object type is addressed by
            // service name and object type.
            var endpointUri = ObjectType == MSNavObjectType.SystemWebService ?
                Identifier.GetSystemWebServiceUrl() :
                Identifier.GetWebServiceUrl(MSNavServiceName, ObjectType);

            _navContext.DiagLog?.WriteIf(DiagLevel.Debug,
                () => $"CreateProxy<{typeof(TProxyInterface)}>() using endpoint URI: {Diag.StringInfo(endpointUri)}");

            var results = generator.GenerateProxy(
                new EndpointAddress(endpointUri), Credential, MetadataExchangeClientMode.HttpGet, _navContext.OAuthHeaderToken);

            _navContext.DiagLog?.WriteIf(DiagLevel.Debug,
                () => $"CreateProxy<{typeof(TProxyInterface)}>() metadata exchange produced channel binding: {Diag.ObjectInfo(results.ChannelBinding)}");

            // Only BasicHttpBinding is accepted; any other binding, or none, raises an error that
            // names the binding and its type, or "(null)" when there is none.
            var binding = results.ChannelBinding as BasicHttpBinding;

            if (binding == null)
            {
                const string errorFormat =
                    "Only BasicHttpBindings are supported for communication with NAV web services. A different binding was detected ({0} of type {1}).";

                var bindingName = "(null)";
                var bindingTypeName = "(null)";

                if (results.ChannelBinding != null)
                {
                    bindingName = results.ChannelBinding.Name;
                    bindingTypeName = results.ChannelBinding.GetType().Name;
                }

                throw new InvalidOperationException(string.Format(errorFormat, bindingName, bindingTypeName));
            }

            // With OAuth, the security settings from the metadata are kept and authentication
            // travels in the header that ExecuteWithHeader adds. Otherwise, SSL or online use
            // Transport, and the rest use TransportCredentialOnly, which sends credentials over
            // plain HTTP.
            if(Identifier.OnlineAuthType != NavOnlineAuthType.OAuth)
            { 
                binding.Security.Mode = (Identifier.IsWebServiceSSLEnabled || Identifier.IsOnline())
                                            ? BasicHttpSecurityMode.Transport
                                            : BasicHttpSecurityMode.TransportCredentialOnly;
                // Online services use Basic, and on-premises services use NTLM when UseNtlmOnly is
                // set and Windows otherwise.
                binding.Security.Transport.ClientCredentialType = Identifier.IsOnline()
                                                                      ? HttpClientCredentialType.Basic
                                                                      : (Identifier.UseNtlmOnly
                                                                             ? HttpClientCredentialType.Ntlm
                                                                             : HttpClientCredentialType.Windows);
            }
            // Limits are raised to the maximum so that large result sets are not rejected by the
            // default message and reader quotas.
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            binding.OpenTimeout = _defaultTimeout;
            binding.CloseTimeout = _defaultTimeout;
            binding.SendTimeout = _defaultTimeout;
            binding.ReceiveTimeout = _defaultTimeout;

            var dynamicProxyType = results.ProxyAssembly.GetType(ClientTypeName);

            _navContext.DiagLog?.WriteIf(DiagLevel.Debug,
                () => $"CreateProxy<{typeof(TProxyInterface)}>() generated dynamic proxy type: {dynamicProxyType}\r\nwith members:\r\n{string.Join("\r\n",dynamicProxyType.GetMembers().Select(m => $"({m.DeclaringType}) {m.Name}"))}");

            TProxyInterface dynamicProxy;
            try
            {
                // Uses the generated client's constructor that takes a binding and an endpoint
                // address; any failure is wrapped in MSNavCoreException that names the interface
                // type.
                dynamicProxy =
                    (TProxyInterface)Activator.CreateInstance(dynamicProxyType, new object[] { binding, results.ChannelEndpoint });
            }
            catch (Exception ex)
            {
                throw new MSNavCoreException(string.Format("Unable to create {0} proxy.", typeof(TProxyInterface)), ex);
            }

            if (Identifier.OnlineAuthType != NavOnlineAuthType.OAuth)
            {
                // Reads the first public instance member named ClientCredentials through
                // reflection on the generated type and treats it as a property.
                var clientCredentials = (ClientCredentials)((PropertyInfo)dynamicProxyType
                                                            .GetMember("ClientCredentials",
                                                                       BindingFlags.Instance |
                                                                       BindingFlags.Public |
                                                                       BindingFlags.GetProperty)[0]).GetValue(dynamicProxy, null);

                // Online use sends a user name and password; on-premises use passes the network
                // credential for Windows authentication with NTLM allowed and impersonation.
                if (Identifier.IsOnline())
                {
                    clientCredentials.UserName.UserName = Credential.UserName;
                    clientCredentials.UserName.Password = Credential.Password;
                }
                else
                {
                    clientCredentials.Windows.ClientCredential = Credential;
                    clientCredentials.Windows.AllowNtlm = true;
                    clientCredentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;
                }
            }

            // Assigned only once it is fully configured, so a thread that reads the field outside
            // the lock never gets a half-built client.
            _dynamicProxy = dynamicProxy;
        }

        /// <summary>
        /// Adds GetInnerChannel, which ExecuteWithHeader needs for its operation scope, and makes
        /// the client class implement TProxyInterface so that the cast in CreateProxy succeeds.
        /// </summary>
        protected virtual void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            // When we generate our proxy, we need to use a more specific typed interface
            // than what's supplied by the interface type constraint on this proxy base.
            var getInnerChannelMethod = new CodeMemberMethod()
                {
                Name = "GetInnerChannel",
                ReturnType = new CodeTypeReference(typeof(IClientChannel)),
                Attributes = MemberAttributes.Public
                };
            // The C# generator writes an expression statement followed by a semicolon, so the
            // snippet leaves it off.
            getInnerChannelMethod.Statements.Add(new CodeSnippetExpression("return this.InnerChannel"));
            AddMethod(e.CodeCompileUnit, getInnerChannelMethod);

            if (e.CodeCompileUnit.Namespaces.Count > 0)
            {
                var proxyClientTypeDeclaration = getProxyClientTypeDeclaration(e.CodeCompileUnit.Namespaces[0].Types);
                proxyClientTypeDeclaration.BaseTypes.Add(typeof(TProxyInterface));

                // If we've supplied a set of configurable types, our auto-generated dynamic object
                // classes must inherit from DynamicProxy object.
                if (ConfigurableTypes != null && ConfigurableTypes.Count > 0)
                {
                    // Unlike AddMethod, this scans every namespace, so each listed record type
                    // gets DynamicProxyObject as its base, as the casts in PopulateDynamicObject
                    // need.
                    foreach (CodeNamespace codeNs in e.CodeCompileUnit.Namespaces)
                    {
                        foreach (CodeTypeDeclaration type in codeNs.Types)
                        {
                            if (ConfigurableTypes.Contains(type.Name))
                                type.BaseTypes.Add(typeof(DynamicProxyObject));
                        }
                    }
                }
            }
        }

        #region Proxy method execution with headers / authentication

        /// <summary>
        /// Execute a function against the proxy, potentially adding a custom
        /// header for authentication to the web request.
        /// </summary>
        protected TReturn ExecuteWithHeader<TReturn>(Func<TProxyInterface, TReturn> proxyFunc)
        {
            //only manipulate the request when using OAuth with a token
            if(Identifier.OnlineAuthType != NavOnlineAuthType.OAuth ||
                string.IsNullOrEmpty(_navContext.OAuthHeaderToken))
            {
                // Without OAuth or without a token, the call goes out with only the binding's own
                // authentication.
                return proxyFunc.Invoke(Proxy);
            }

            // The operation scope makes the outgoing message property apply to calls made inside
            // it. Proxy is read first, so the client is generated before the scope is opened.
            using (new OperationContextScope(Proxy.GetInnerChannel()))
            {
                var headerProp = new HttpRequestMessageProperty();
                // The token is sent as the whole Authorization header value, so it must already
                // include any scheme prefix.
                headerProp.Headers[HttpRequestHeader.Authorization] = _navContext.OAuthHeaderToken;
                OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = headerProp;
                return proxyFunc.Invoke(Proxy);
            }
        }

        /// <summary>
        /// Same as the function overload, but for calls with no return value.
        /// </summary>
        protected void ExecuteWithHeader(Action<TProxyInterface> proxyAction)
        {
            if(Identifier.OnlineAuthType != NavOnlineAuthType.OAuth ||
                string.IsNullOrEmpty(_navContext.OAuthHeaderToken))
            {
                proxyAction.Invoke(Proxy);
                return;
            }

            using (new OperationContextScope(Proxy.GetInnerChannel()))
            {
                var headerProp = new HttpRequestMessageProperty();
                headerProp.Headers[HttpRequestHeader.Authorization] = _navContext.OAuthHeaderToken;
                OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = headerProp;
                proxyAction.Invoke(Proxy);
            }
        }

        #endregion

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The field is read rather than Proxy, so disposing an unused instance does not
                // generate it.
                var clientChannel = _dynamicProxy as ICommunicationObject;

                if (clientChannel != null)
                {
                    try
                    {
                        // Close shuts the channel gracefully; communication and timeout failures
                        // fall back to Abort and are swallowed, while any other exception aborts
                        // the channel and is then rethrown.
                        clientChannel.Close();
                    }
                    catch (CommunicationException)
                    {
                        clientChannel.Abort();
                    }
                    catch (TimeoutException)
                    {
                        clientChannel.Abort();
                    }
                    catch (Exception)
                    {
                        clientChannel.Abort();
                        throw;
                    }
                }
            }
        }

        #endregion //Internal
    }
}
