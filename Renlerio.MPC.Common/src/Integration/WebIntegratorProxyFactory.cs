using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes.Code;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Sdk.ConfigModel;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Linq;
using System.Reflection;
using System.Web;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Intended to be used from anywhere within an application or library that would need to access integrator functionality.  However, direct access to the integrator will be discouraged
    /// as integrator access would ideally be controlled through this factory type to allow for the factory to, for example, manage other sub-classes that may have been injected as
    /// instance members into, for example, the <see cref="IWebIntegratorBase"/> base class.
    /// </summary>
    /// <remarks>Integrator API methods are also exposed on this type, such that they can be accessed, without directly interacting with the Integrator directly.
    /// This provides additional opportunity for application flexibility and defensive coding.  Nevertheless, while a proxy type such as this allows for the ability to implement additional middleware
    /// layers inline with instantiated Integrators, the same affect could be achieved by for example, an Integrator consumer inheriting from the <see cref="WebIntegratorBase"/> base class and implementing
    /// a respective Integrator by overriding the <see cref="IWebIntegratorBase"/> members.  Also, of note, is that a given integrator can optionally consume an extension object which is
    /// pertinent, in this case, only to integrators that derive from <see cref="WebIntegratorBase"/>.  That inherent relationship ends up setting the precedence in a way that tightly coupling
    /// integrators to extensions is largely discouraged in favor of utilizing the integrator's exposed hooks or conventions in general to ensure software longevity.</remarks>
    public static class WebIntegratorProxyFactory
    {
        #region Methods - Integrator Instantiation

        public static IWebIntegratorBase GetIntegrator() => GetIntegrator(WebIntegrationSettings.Integrator);

        /// <summary>
        /// Errors from resolving the integrator are logged here once and then rethrown with their
        /// stack trace kept.
        /// </summary>
        public static IWebIntegratorBase GetIntegrator(string typeName)
        {
            try
            {
                var integrator = resolveIntegrator(typeName);
                return (IWebIntegratorBase)integrator;
            }
            catch (Exception x)
            {
                Log.WriteException(x);
                throw;
            }
        }

        #endregion

        #region Methods - Reusable API Surface

        /// <summary>
        /// Reads the integrator type's public static DefaultTheme without creating an instance, so
        /// no extension or context is built. Any failure, including a non-string value, gives null
        /// instead of an exception.
        /// </summary>
        public static string GetDefaultIntegratorTheme()
        {
            string theme = null;
            try
            {
                // Look for the default theme exposed by the configured integrator type
                var integrationName = WebIntegrationSettings.Integrator;
                // Uses the same "None" and empty checks as resolveIntegrator and HasIntegrator;
                // keep these three in agreement.
                if (!string.IsNullOrEmpty(integrationName) && !integrationName.AreEqual("None"))
                {
                    var integratorType = Type.GetType(integrationName);
                    if (null != integratorType)
                    {
                        // Check for static property 'DefaultTheme'
                        var defaultTheme = integratorType.GetProperty("DefaultTheme", BindingFlags.Public | BindingFlags.Static);
                        if (null != defaultTheme)
                        {
                            theme = (string)defaultTheme.GetValue(null, null);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return theme;
        }

        #endregion

        #region Methods - Helper

        /// <summary>
        /// A null extension is replaced by DummyExtension, so Extension on the context is never
        /// null.
        /// </summary>
        private static WebIntegratorExecutionContext buildExecutionContext(WebIntegratorExtensionBase extension)
        {
            var context = new WebIntegratorExecutionContext()
            {
                Extension = extension ?? new DummyExtension(),
                MessageChannels = new WebIntegratorMessageChannels("Integration"),
            };

            // When user state or its InitSettings is missing, the context falls back to Standard
            // mode and to the current request's query string. Outside a request,
            // HttpContext.Current is null and the query string passed on is null.
            var userState = UserState.Get(true);
            var initSettings = userState?.InitSettings;
            if (null == initSettings)
            {
                context.InteractionMode = WebConfiguratorInteractionMode.Standard;
                context.RequestProperties = new WebConfiguratorRequestProperties(HttpContext.Current?.Request.QueryString);
            }
            else
            {
                context.InteractionMode = initSettings.InteractionMode;
                context.RequestProperties = initSettings.RequestProperties;
            }
            return context;
        }

        /// <summary>
        /// Resolves in three steps: a (WebIntegratorExecutionContext) constructor first, then a
        /// (WebIntegratorExtensionBase) constructor, then a parameterless one. Whichever matches
        /// first decides how the integrator is built, so adding a second constructor to an
        /// integrator type changes which path it takes.
        /// </summary>
        private static object resolveIntegrator(string typeName)
        {
            object integrator;
            // An empty name or "None" never reaches Type.GetType; validateIntegrator(null) then
            // yields a DummyIntegrator, so callers always get an integrator back and never null.
            if (string.IsNullOrEmpty(typeName) || typeName.AreEqual("None"))
            {
                integrator = validateIntegrator(null);
            }
            else
            {
                var integratorType = Type.GetType(typeName);
                // An unknown type name throws rather than falling back to the dummy, which keeps a
                // mistyped setting from passing silently; GetIntegrator logs and rethrows it.
                if (null == integratorType) throw new ArgumentException(
                    string.Format("Unable to load the integrator class '{0}'.  Type not initialized.", typeName)
                );

                /* New execution context based constructor */
                var constructor = integratorType.GetConstructor(new[] { typeof(WebIntegratorExecutionContext) });
                if (null != constructor)
                {
                    var defaultExtensionType = resolveDefaultExtensionType(integratorType);
                    var extension = getExtension(defaultExtensionType);
                    // The same execution context that is passed to the constructor is passed on to
                    // validateIntegrator. This way a LegacyIntegrator wrapper shares that context
                    // instead of building a second one with a fresh extension.
                    var executionContext = buildExecutionContext(extension);
                    integrator = constructor.Invoke(new object[] { executionContext });
                    integrator = validateIntegrator(integrator, executionContext);
                }
                else
                {
                    constructor = integratorType.GetConstructor(new[] { typeof(WebIntegratorExtensionBase) });
                    if (null != constructor)
                    {
                        var defaultExtensionType = resolveDefaultExtensionType(integratorType);
                        var extension = getExtension(defaultExtensionType);
                        integrator = constructor.Invoke(new object[] { extension });
                    }
                    else
                    {
                        constructor = integratorType.GetConstructor(Type.EmptyTypes);
                        // With no matching constructor this gives null, and validateIntegrator
                        // then swaps in a DummyIntegrator rather than failing.
                        integrator = constructor?.Invoke(null);
                    }
                    // No execution context exists on these older paths, so a legacy wrapper builds
                    // one from the integrator's own Extension.
                    integrator = validateIntegrator(integrator);
                }
            }
            return integrator;
        }

        /// <summary>
        /// Always returns a WebIntegratorBase. Null becomes a DummyIntegrator, a WebIntegratorBase
        /// passes through as is, and anything else is wrapped in LegacyIntegrator.
        /// </summary>
        private static WebIntegratorBase validateIntegrator
        (
            object objIntegrator,
            WebIntegratorExecutionContext executionContext = null
        )
        {
            if (objIntegrator == null) objIntegrator = new DummyIntegrator();

            // Validate the resolved integrator and apply hooks, if necessary
            if (objIntegrator is WebIntegratorBase integrator) return integrator;
            // This hard cast throws InvalidCastException when the constructed type implements
            // neither WebIntegratorBase nor IWebIntegratorBase.
            var legacyIntegrator = (IWebIntegratorBase)objIntegrator;
            return new LegacyIntegrator(legacyIntegrator, executionContext ?? buildExecutionContext(legacyIntegrator.Extension));
        }

        /// <summary>
        /// Reads the public static ExtensionType property by name. Returns null when the integrator
        /// type does not declare it; an instance property of that name is not found either.
        /// </summary>
        private static Type resolveDefaultExtensionType(Type integratorType)
        {
            Type extensionType = null;

            // Check for static Integrator 'ExtensionType' property
            var extensionTypeField = integratorType.GetProperty(
                "ExtensionType",
                BindingFlags.Public | BindingFlags.Static
            );
            if (null != extensionTypeField)
            {
                // This cast throws if the property exists but holds something other than a Type.
                extensionType = (Type)extensionTypeField.GetValue(null, null);
            }
            return extensionType;
        }

        /// <summary>
        /// The configured Extension setting takes precedence over the integrator's default
        /// extension type. Only an empty value or "Default" uses the default, and with no default a
        /// DummyExtension is used.
        /// </summary>
        private static WebIntegratorExtensionBase getExtension(Type defaultExtensionType)
        {
            Func<Type, WebIntegratorExtensionBase> makeInstance = type =>
            {
                var extensionConstructor = type.GetConstructor(Type.EmptyTypes);

                if (null == extensionConstructor) throw new ArgumentException(
                    "Integrator extension does not support parameterless constructor."
                );

                // A type that builds fine but does not derive from WebIntegratorExtensionBase
                // becomes a DummyExtension, with no error raised. A type lacking a parameterless
                // constructor throws.
                return extensionConstructor.Invoke(null) as WebIntegratorExtensionBase ?? new DummyExtension();
            };

            try
            {
                var extensionTypeString = WebIntegrationSettings.Extension;

                if (
                    string.IsNullOrEmpty(extensionTypeString) ||
                    extensionTypeString.AreEqual("Default")
                )
                {
                    return null != defaultExtensionType ? makeInstance(defaultExtensionType) : new DummyExtension();
                }

                var extensionType = Type.GetType(extensionTypeString);
                if (null == extensionType) throw new ArgumentException(
                    string.Format("Unable to load the extension class '{0}'.  Type not initialized.", extensionTypeString)
                );

                return makeInstance(extensionType);
            }
            catch (Exception x)
            {
                Log.WriteException(x);
                throw;
            }
        }
        #endregion

        #region Methods - Managing Proxy Instantiation
        /// <summary>
        /// This checks the setting only. It stays true even when the named type cannot be loaded,
        /// in which case GetIntegrator throws.
        /// </summary>
        public static bool HasIntegrator
        {
            get
            {
                var intgrName = WebIntegrationSettings.Integrator;
                return (!string.IsNullOrEmpty(intgrName) && !intgrName.AreEqual("None"));
            }
        }

        /// <summary>
        /// A new integrator, extension and context are created on every call; nothing is cached
        /// between calls.
        /// </summary>
        private static WebIntegratorProxy getProxy()
        {
            var integrator = GetIntegrator(WebIntegrationSettings.Integrator);
            return wrapIntegrator(integrator);
        }

        /// <summary>
        /// Intended to direct access to the WebIntegratorProxy class, and instantiate outside of some other utility methods.  Note: To ensure connections are properly closed, everything should
        /// be wrapped in a using-statement block.
        /// </summary>
        public static WebIntegratorProxy GetProxyDirect() => getProxy();

        /// <summary>
        /// A non-WebIntegratorBase integrator is wrapped in LegacyIntegrator so the proxy only ever
        /// works with WebIntegratorBase. Null gives null, which callers of the public API treat as
        /// "create and own a new proxy".
        /// </summary>
        private static WebIntegratorProxy wrapIntegrator(IWebIntegratorBase integrator)
        {
            if (integrator == null) return null;
            
            // Return a proxy, which will allow for intercepting Integrator API calls
            return integrator is WebIntegratorBase wib
                ? new WebIntegratorProxy(wib)
                : new WebIntegratorProxy(new LegacyIntegrator(integrator, buildExecutionContext(integrator.Extension)));
        }

        #endregion

        #region Methods - API Surface

        #region Methods - Load

        public static LoadResult Load
        (
            WebConfiguratorContext webConfigContext,
            IWebIntegratorConnect hostConnectParameters
        ) => Load((IWebIntegratorBase)null, webConfigContext, hostConnectParameters);

        /// <summary>
        /// Loads an integrator that has a custom implementation.
        /// </summary>
        /// <param name="integrator">Custom integrator implementation instance.</param>
        /// <param name="webConfigContext">Config context.</param>
        /// <param name="hostConnectParameters">The host connection parameters.</param>
        /// <returns>A load result.</returns>
        public static LoadResult Load
        (
            IWebIntegratorBase integrator,
            WebConfiguratorContext webConfigContext,
            IWebIntegratorConnect hostConnectParameters
        )
        {
            // A null integrator becomes a null proxy, which makes the next overload create a proxy
            // itself and dispose of it.
            var proxy = null == integrator ? null : wrapIntegrator(integrator);
            return Load(proxy, webConfigContext, hostConnectParameters);
        }

        public static LoadResult Load
        (
            WebIntegratorProxy proxy,
            WebConfiguratorContext webConfigContext,
            IWebIntegratorConnect hostConnectParameters
        )
        {
            // Ownership rule: a proxy passed in by the caller is never disposed of here. Only a
            // proxy created here is disposed of, and the finally block does that even when the
            // call throws. The other API methods below follow the same rule.
            var disposeProxy = false;
            if (proxy == null)
            {
                proxy = getProxy();
                disposeProxy = true;
            }

            try
            {
                // A null result from the integrator becomes LoadResult.Failure(null), so callers
                // never see null.
                return proxy.Load(webConfigContext, hostConnectParameters) ?? LoadResult.Failure(null);
            }
            finally
            {
                if (disposeProxy) proxy.Dispose();
            }
        }

        #endregion

        #region Methods - Save

        public static SaveResult LegacySave(SaveContext saveContext, bool reloadIntegratorContext, ref string configuration)
        {
            return InternalFullSave(saveContext, reloadIntegratorContext, ref configuration);
        }

        [Obsolete("This method signature exists for legacy support purposes only.  Please consider using an alternative.")]
        public static SaveResult Save(SaveContext saveContext, bool reloadIntegratorContext, ref string configuration)
        {
            return InternalFullSave(saveContext, reloadIntegratorContext, ref configuration);
        }

        /// <summary>
        /// Internal member, made available that can be removed at some point in the future when <see cref="ConfigurationSet"/> and/or <see cref="ConfigurationSetItem"/> are no longer
        /// required for integrators.
        /// </summary>
        [Deprecated("This method signature exists for legacy support purposes only.  Please consider using an alternative.", "jdoe")]
        internal static SaveResult InternalFullSave
        (
            SaveContext saveContext,
            bool reloadIntegratorContext,
            ref string configuration
        ) => InternalFullSave((WebIntegratorProxy)null, saveContext, reloadIntegratorContext, ref configuration);

        [Obsolete("This method signature exists for legacy support purposes only.  Please consider using an alternative.")]
        public static SaveResult Save
        (
            IWebIntegratorBase integrator,
            SaveContext saveContext,
            bool reloadIntegratorContext,
            ref string configuration
        ) => InternalFullSave(integrator, saveContext, reloadIntegratorContext, ref configuration);

        /// <summary>
        /// Internal member, made available that can be removed at some point in the future when <see cref="ConfigurationSet"/> and/or <see cref="ConfigurationSetItem"/> are no longer
        /// required for integrators.
        /// </summary>
        [Deprecated("This method signature exists for legacy support purposes only.  Please consider using an alternative.", "jdoe")]
        internal static SaveResult InternalFullSave
        (
            IWebIntegratorBase integrator,
            SaveContext saveContext,
            bool reloadIntegratorContext,
            ref string configuration
        ) => InternalFullSave(wrapIntegrator(integrator), saveContext, reloadIntegratorContext, ref configuration);

        [Obsolete("This method signature exists for legacy support purposes only.  Please consider using an alternative.")]
        public static SaveResult Save
        (
            WebIntegratorProxy proxy,
            SaveContext saveContext,
            bool reloadIntegratorContext,
            ref string configuration
        ) => InternalFullSave(proxy, saveContext, reloadIntegratorContext, ref configuration);

        /// <summary>
        /// Internal member, made available that can be removed at some point in the future when <see cref="ConfigurationSet"/> and/or <see cref="ConfigurationSetItem"/> are no longer
        /// required for integrators.
        /// </summary>
        [Deprecated("This method signature exists for legacy support purposes only.  Please consider using an alternative.", "jdoe")]
        internal static SaveResult InternalFullSave
        (
            WebIntegratorProxy proxy,
            SaveContext saveContext,
            bool reloadIntegratorContext,
            ref string configuration
        )
        {
            // This is read before any proxy exists. It throws NullReferenceException when user
            // state or InitSettings is null, which differs from buildExecutionContext, where that
            // case has a fallback.
            var userState = UserState.Get(true);
            var configContext = userState.ConfigContext;
            var connectParameters = userState.InitSettings.ConnectParameters;

            var disposeProxy = false;
            if (proxy == null)
            {
                proxy = getProxy();
                disposeProxy = true;
            }

            try
            {
                // A null SaveResult becomes SaveResult.Failure. The object-model Save below has no
                // such fallback and can return null.
                return (
                    proxy.Save(
                        configContext,
                        saveContext,
                        connectParameters,
                        reloadIntegratorContext,
                        ref configuration
                    ) ?? SaveResult.Failure
                );
            }
            finally
            {
                if (disposeProxy) proxy.Dispose();
            }
        }

        /// <summary>
        /// WARN: Don't remove this method.  It is intended as a temporarily necessary method to support outdated integrator implementations that consume general signatures which have no visibility
        /// into any of the context of the configurator instance, host contract, execution context, or startup parameters.  See highly deprecated <see cref="BridgeSaveContext"/>.  At some point, let's refactor the
        /// <see cref="SaveContext"/> instance accordingly, or hide this back away.  Nevertheless, it is not recommended to use this wrapper method, anymore, as it's a highly restrictive wrapper that converts
        /// between detailed context to arguments that may not relate directly the underlying instance to any of the information pertinent to when the save operation was instantiated.
        /// </summary>
        /// <param name="integrator">If <see langword="null"/>, the <see cref="WebIntegratorProxyFactory.GetIntegrator()"/> is internally accessed and the proxy is disposed of accordingly.</param>
        [Deprecated("This method signature is used to convert between ConfigurationMgr and strings, to the object model.  Where possible, use the object-based alternative, instead.", "jdoe")]
        internal static SaveResult Save
        (
            IWebIntegratorBase integrator,
            SaveContext saveContext,
            bool reloadIntegratorContext,
            string fullConfigurationXml,
            string configurationXml
        ) => Save(
                proxy: wrapIntegrator(integrator),
                saveContext: saveContext,
                reloadIntegratorContext: reloadIntegratorContext,
                configurationSet: new ConfigurationSet(rawConfiguration: fullConfigurationXml, autoConvert: false),
                configurationEntry: new ConfigurationSetItemXml(owner: null, configuration: configurationXml), 
                configurationXml: fullConfigurationXml
            );

        public static SaveResult Save
        (
            WebIntegratorProxy proxy,
            SaveContext saveContext,
            bool reloadIntegratorContext,
            ConfigurationSet configurationSet,
            ConfigurationSetItem configurationEntry,
            string configurationXml
        )
        {
            var userState = UserState.Get(true);
            var configContext = userState.ConfigContext;
            var connectParameters = userState.InitSettings.ConnectParameters;

            var disposeProxy = false;
            if (proxy == null)
            {
                proxy = getProxy();
                disposeProxy = true;
            }

            try
            {
                return proxy.Save(
                    configContext,
                    saveContext,
                    connectParameters,
                    reloadIntegratorContext,
                    configurationEntry,
                    configurationSet,
                    configurationXml
                );
            }
            finally
            {
                if (disposeProxy) proxy.Dispose();
            }
        }

        #endregion

        #region Methods - RetrievePreferredConfigState

        /// <summary>
        /// See <see cref="IWebIntegratorBase.RetrievePreferredConfigState"/>.
        /// </summary>
        public static PreferredConfigStateResult RetrievePreferredConfigState(ConfigContext context) => 
            RetrievePreferredConfigState((WebIntegratorProxy)null, context);

        /// <summary>
        /// See <see cref="IWebIntegratorBase.RetrievePreferredConfigState"/>.
        /// </summary>
        public static PreferredConfigStateResult RetrievePreferredConfigState
        (
            IWebIntegratorBase integrator,
            ConfigContext context
        )
        {
            // Same null-to-own-proxy rule as Load.
            var proxy = integrator == null ? null : wrapIntegrator(integrator);
            return RetrievePreferredConfigState(proxy, context);
        }

        /// <summary>
        /// See <see cref="IWebIntegratorBase.RetrievePreferredConfigState"/>.
        /// </summary>
        public static PreferredConfigStateResult RetrievePreferredConfigState(WebIntegratorProxy proxy, ConfigContext context)
        {
            var disposeProxy = false;
            if (proxy == null)
            {
                proxy = getProxy();
                disposeProxy = true;
            }

            try
            {
                return proxy.RetrievePreferredConfigState(context);
            }
            finally
            {
                if (disposeProxy) proxy.Dispose();
            }
        }

        #endregion

        #region Methods - Get Setting
        public static bool TryGetSetting(string settingName, out object result)
        {
            return TryGetSetting((WebIntegratorProxy)null, settingName, out result);
        }

        public static bool TryGetSetting(WebIntegratorProxy proxy, string settingName, out object result)
        {
            var disposeProxy = false;
            if (proxy == null)
            {
                proxy = getProxy();
                disposeProxy = true;
            }

            try
            {
                // When the proxy call throws, result is not assigned to the caller; the finally
                // block still disposes of a proxy created here.
                return proxy.TryGetSetting(settingName, out result);
            }
            finally
            {
                if (disposeProxy) proxy.Dispose();
            }
        }

        #endregion

        #region From Misc Library Utility Methods

        /// <summary>
        /// T must be a reference type; how func is bound to the integrator is up to the proxy's
        /// ExecuteAs.
        /// </summary>
        public static TResult ExecuteAs<T, TResult>(Func<T, TResult> func) where T : class
        {
            return ExecuteAs((WebIntegratorProxy)null, func);
        }

        public static TResult ExecuteAs<T, TResult>(WebIntegratorProxy proxy, Func<T, TResult> func) where T : class
        {
            var disposeProxy = false;
            if (proxy == null)
            {
                proxy = getProxy();
                disposeProxy = true;
            }

            try
            {
                return proxy.ExecuteAs(func);
            }
            finally
            {
                if (disposeProxy) proxy.Dispose();
            }
        }

        public static void ExecuteAs<T>(Action<T> action) where T : class
        {
            ExecuteAs((WebIntegratorProxy)null, action);
        }

        public static void ExecuteAs<T>(WebIntegratorProxy proxy, Action<T> action) where T : class
        {
            var disposeProxy = false;
            if (proxy == null)
            {
                proxy = getProxy();
                disposeProxy = true;
            }

            try
            {
                proxy.ExecuteAs(action);
            }
            finally
            {
                if (disposeProxy) proxy.Dispose();
            }
        }
        #endregion

        #endregion
    }
}
