/*
 * Base for integrators. It holds the execution context, a diagnostic log and a feature manager,
 * and keeps a lazily created set of registered features. The constructor gives the feature manager
 * delegates that return this instance and its log. Subclasses supply IntegrationSystem, Load and
 * Save. The virtual defaults report no setting, no connection and no header key, and support only
 * features that have been registered. Dispose disposes the feature manager.
 */
using System;
using System.Collections.Generic;
using System.Web.SessionState;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Messaging;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.Features;

namespace Renlerio.MPC.Common.Integration
{
    public abstract class WebIntegratorBase : IWebIntegratorBase
    {
        #region Properties
        public WebIntegratorFeatureManager FeatureManager { get; }

        protected WebIntegratorExecutionContext ExecContext { get; }
        protected DiagLog DiagLog { get; }
        internal DiagLog DiagLogInternal => DiagLog;
        public virtual WebIntegratorExtensionBase Extension => ExecContext.Extension;
        #endregion

        #region Construction
        protected WebIntegratorBase(WebIntegratorExecutionContext executionContext)
        {
            ExecContext = executionContext;

            DiagLog = new DiagLog();

            // NOTE: Exposes ability for other components (WorkerAssemblies) to inject logic directly into the lifespan of this IWebIntegratorBase instance

            FeatureManager = new WebIntegratorFeatureManager();
            // These imports run in the base constructor, before any subclass constructor body, so
            // subclass state is not yet set when they are registered.
            FeatureManager.Import(FeatureNeeds.WebIntegrator, getSelf);
            FeatureManager.Import(FeatureNeeds.Logger, getDiagLog);
        }
        #endregion

        #region Methods
        public void Dispose() { Dispose(true); }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Only the disposing path disposes FeatureManager; an override that skips the base call
        /// leaves it undisposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FeatureManager.Dispose();
            }
        }

        private HashSet<WebIntegratorFeature> _features;
        /// <summary>
        /// Created on first access; SupportsFeature reads the field directly, so a query alone does
        /// not create the set.
        /// </summary>
        public HashSet<WebIntegratorFeature> Features => _features ?? (_features = new HashSet<WebIntegratorFeature>());

        public virtual T GetWorkerOfType<T>(bool throwOnConversionFailure = false, bool defaultWhenNoWorker = true) where T : class
        {
            // By default the worker is this instance cast to T, so a subclass that implements T is
            // its own worker.
            T result = this as T;
            // Without defaultWhenNoWorker a missing worker throws instead of giving null.
            if ((throwOnConversionFailure || !defaultWhenNoWorker) && result == null)
                throw new InvalidOperationException(string.Format("Failed to get worker of type {0} from instance of {1}.", typeof(T), GetType()));

            return result;
        }

        public virtual bool SupportsFeature(WebIntegratorFeature feature)
        {
            // Before any RegisterFeature call the field is null, and every feature reports false.
            bool featureSupported = _features?.Contains(feature) ?? false;
            // The message is passed as a lambda, so the string is built only if WriteIf invokes
            // it.
            DiagLog.WriteIf(3, () => string.Format("WebIntegratorBase.SupportsFeature({0}) ==> {1}", feature.ToStringValue(), featureSupported));
            return featureSupported;
        }

        public virtual void RegisterFeature(WebIntegratorFeature feature)
        {
            DiagLog.WriteIf(3, "WebIntegratorBase.RegisterFeature(" + feature.ToStringValue() + ")");
            // Registering the same feature twice leaves one entry.
            if (!Features.Contains(feature)) Features.Add(feature);
        }

        public virtual bool TryGetSetting(string settingName, out object result)
        {
            DiagLog.WriteIf(3, () => "WebIntegratorBase.TryGetSetting(\"" + settingName + "\") ==> null");
            result = null;
            return false;
        }

        public virtual bool Connect(IWebIntegratorConnect parameters)
        {
            DiagLog.WriteIf(3, () => "WebIntegratorBase.Connect() ==> false");
            return false;
        }

        /// <summary>
        /// The base cannot identify a platform key from either source, so both overloads return
        /// null.
        /// </summary>
        public virtual PlatformKey IdentifyHeaderFrom(IWebIntegratorConnect hostConnectParameters) => null;
        public virtual PlatformKey IdentifyHeaderFrom(HttpSessionState sessionState, PropertyCache propertyCache) => null;
        #endregion

        #region Methods
        private WebIntegratorBase getSelf() => this;
        private DiagLog getDiagLog() => DiagLog;
        #endregion

        #region Abstractions
        public abstract string IntegrationSystem { get; }
        public abstract LoadResult Load(LoadParameters parameters);
        public abstract SaveResult Save(SaveParameters parameters);
        #endregion
    }
}
