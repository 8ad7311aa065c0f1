/*
 * Adapts an older integrator object, held as IWebIntegratorBase, to the WebIntegratorBase and
 * IWebIntegrator4 contract. Each member probes the wrapped object for the newest interface it
 * implements (IWebIntegrator4, then IWebIntegrator3, IWebIntegrator2, IWebIntegrator) and forwards
 * to it, or else falls back to base behaviour or a neutral result. Load and Save first connect
 * when the wrapped object is IWebIntegrator4, then go through the explicit IWebIntegrator3 members
 * so the same fallback chain applies. After Dispose the field is null, so later calls take the
 * fallback paths or, in AcquireContext, throw.
 */
using System;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Messaging;
using Renlerio.Common.Security;

namespace Renlerio.MPC.Common.Integration
{
    internal sealed class LegacyIntegrator : WebIntegratorBase, IWebIntegrator4
    {
        /// <summary>
        /// Wrapped integrator, owned by this instance and disposed with it.
        /// </summary>
        private IWebIntegratorBase _integrator;

        public LegacyIntegrator(IWebIntegratorBase integrator, WebIntegratorExecutionContext executionContext)
            : base(executionContext)
        {
            _integrator = integrator;
        }

        /// <summary>
        /// Interface calls to Dispose resolve to this member; nulling the field makes a second call
        /// a no-op.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_integrator != null)
            {
                _integrator.Dispose();
                _integrator = null;
            }
        }

        internal IWebIntegratorBase Integrator => _integrator;

        /// <summary>
        /// Casts the wrapped integrator, not this adapter, so callers reach the older object's own
        /// interfaces.
        /// </summary>
        public override T GetWorkerOfType<T>(bool throwOnConversionFailure = false, bool defaultWhenNoWorker = true)
        {
            var result = _integrator as T;
            // Without defaultWhenNoWorker a missing worker throws instead of giving null.
            if ((throwOnConversionFailure || !defaultWhenNoWorker) && result == null)
                throw new InvalidOperationException(string.Format("Failed to get worker of type {0} from instance of {1}.", typeof(T), GetType()));

            return result;
        }

        public override bool SupportsFeature(WebIntegratorFeature feature)
        {
            switch (feature)
            {
                case WebIntegratorFeature.Recalculate:
                    // Recalculate is reported only when the wrapped object is itself
                    // IWebIntegrator4; every other feature uses the base's registered set.
                    return _integrator is IWebIntegrator4;
                default:
                    return base.SupportsFeature(feature);
            }
        }

        /// <summary>
        /// Falls back to a new DummyExtension when the wrapped object is gone or returns null, so
        /// this never yields null.
        /// </summary>
        WebIntegratorExtensionBase IWebIntegratorBase.Extension => _integrator?.Extension ?? new DummyExtension();

        /// <summary>
        /// Reads the "integrationtarget" setting from an IWebIntegrator4; with no such interface,
        /// or a non-string value, the result is null.
        /// </summary>
        public override string IntegrationSystem => (_integrator as IWebIntegrator4)?["integrationtarget"] as string;

        public override bool TryGetSetting(string settingName, out object value)
        {
            bool result;
            var integrator = _integrator as IWebIntegrator4;
            if (integrator != null)
            {
                // A null value counts as not found, so the method returns false with value null.
                result = (value = integrator[settingName]) != null;
            }
            else
            {
                result = base.TryGetSetting(settingName, out value);
            }

            return result;
        }

        public override bool Connect(IWebIntegratorConnect parameters)
        {
            var integrator = _integrator as IWebIntegrator4;
            // Without IWebIntegrator4 the base answers false.
            return integrator != null
                    ? integrator.Connect(parameters)
                    : base.Connect(parameters);
        }

        public override LoadResult Load(LoadParameters parameters)
        {
            WebIntegratorContext acquiredContext;
            // Load always connects for IWebIntegrator4, whatever PerformAcquireContext says,
            // because the host must be reached to load the XML.
            var integrator = _integrator as IWebIntegrator4;
            if (integrator != null)
            {
                // A failed connect throws instead of returning LoadResult.Failure.
                if (!integrator.Connect(parameters.ConnectParameters))
                    throw new Exception("Unable to connect to host system via integration library.");
            }

            // When acquisition is skipped the result carries an empty WebIntegratorContext; Save
            // passes null in the same case.
            if (parameters.PerformAcquireContext)
            {
                acquiredContext = ((IWebIntegrator3)this).AcquireContext();
            }
            else
            {
                acquiredContext = new WebIntegratorContext();
            }

            // Goes through the explicit IWebIntegrator3 member so the older-interface chain
            // applies; a null configuration still gives a successful load.
            string loadedConfiguration = ((IWebIntegrator3)this).LoadConfiguration();
            return FullXmlLoadResult.Success(acquiredContext, loadedConfiguration);
        }

        public override SaveResult Save(SaveParameters parameters)
        {
            var integrator = _integrator as IWebIntegrator4;
            if (integrator != null)
            {
                if (!integrator.Connect(parameters.ConnectParameters))
                    throw new Exception("Unable to connect to host system via integration library.");
            }

            // The context is acquired only after a successful save.
            bool saveResult = ((IWebIntegrator3)this).SaveConfiguration(parameters.ConfigurationXml, parameters.SaveContext);

            if (saveResult)
            {
                var acquiredContext = parameters.PerformAcquireContext ? ((IWebIntegrator3)this).AcquireContext() : null;
                // The line item id comes from the SaveContext passed in, and the XML returned is
                // the input XML, not a re-read.
                return SaveResult.Success(parameters.SaveContext.LineItemId, parameters.ConfigurationXml, acquiredContext);
            }
            else
                return SaveResult.Failure;
        }

        /// <summary>
        /// Tries IWebIntegrator3, then IWebIntegrator2, then IWebIntegrator. The two older forms
        /// build the context from an XML context plus user access; IWebIntegrator's access level is
        /// wrapped in a new UserAccess. Neither older form sets License, so it keeps its default.
        /// If none of the interfaces match, including after Dispose, this throws.
        /// </summary>
        WebIntegratorContext IWebIntegrator3.AcquireContext()
        {
            WebIntegratorContext result;

            var integrator3 = _integrator as IWebIntegrator3;
            if (integrator3 != null)
            {
                result = integrator3.AcquireContext();
            }
            else
            {
                var integrator2 = _integrator as IWebIntegrator2;
                if (integrator2 != null)
                {
                    result = new WebIntegratorContext
                    {
                        XmlContext = integrator2.AcquireXmlContext(),
                        UserAccess = integrator2.GetUserAccess()
                    };
                }
                else
                {
                    var integrator = _integrator as IWebIntegrator;
                    if (integrator != null)
                    {
                        result = new WebIntegratorContext
                        {
                            XmlContext = integrator.AcquireXmlContext(),
                            UserAccess = new UserAccess(integrator.GetAccessLevel())
                        };
                    }
                    else
                        throw new Exception("Unable to acquire context; unexpected integrator type: " + (_integrator == null ? "[NULL]" : _integrator.GetType().FullName));
                }
            }

            return result;
        }

        string IWebIntegrator3.LoadConfiguration()
        {
            var integrator3 = _integrator as IWebIntegrator3;
            if (integrator3 != null)
            {
                return integrator3.LoadConfiguration();
            }

            var integrator2 = _integrator as IWebIntegrator2;
            if (integrator2 != null)
            {
                return integrator2.LoadConfiguration();
            }

            var integrator = _integrator as IWebIntegrator;
            // With no recognised interface, or after Dispose, the result is null.
            return integrator?.LoadConfiguration();
        }

        bool IWebIntegrator3.SaveConfiguration(string xmlConfiguration, SaveContext saveContext)
        {
            var integrator3 = _integrator as IWebIntegrator3;
            if (integrator3 != null)
            {
                return integrator3.SaveConfiguration(xmlConfiguration, saveContext);
            }

            var integrator2 = _integrator as IWebIntegrator2;
            if (integrator2 != null)
            {
                return integrator2.SaveConfiguration(xmlConfiguration, saveContext);
            }

            var integrator = _integrator as IWebIntegrator;
            // With no recognised interface the save is reported as successful and nothing is done.
            return integrator != null
                    ? integrator.SaveConfiguration(xmlConfiguration, saveContext)
                    : true;
        }

        bool IWebIntegrator4.Connect(IWebIntegratorConnect connectParameters)
        {
            var integrator = _integrator as IWebIntegrator4;
            // Returns false rather than throwing when the wrapped object lacks IWebIntegrator4.
            return integrator != null && integrator.Connect(connectParameters);
        }

        /// <summary>
        /// Returns null for any key when the wrapped object lacks IWebIntegrator4.
        /// </summary>
        object IWebIntegrator4.this[string key] => (_integrator as IWebIntegrator4)?[key];
    }
}
