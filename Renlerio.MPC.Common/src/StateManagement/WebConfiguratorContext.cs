/*
 * Holds the per-request state of a configurator session: the user's identity and securables, host
 * header fields, and the name/value context variables that integrators and hosts pass in as XML.
 * The constructor takes the user and securables from the current HTTP principal when there is one.
 * Setting either XML context only marks the variables stale. They are parsed lazily, on the next
 * lookup or enumeration. Lookups check the XML variables first, then the model's variables, then
 * the publish set's cached defaults. Host config-state locking goes through ConfigStateMgr, and
 * the last state read is cached in HostConfigState.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Xml.XPath;
using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes.Code;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.Identity;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.Features;
using Renlerio.MPC.Common.Integration.Features.Storage;
using Renlerio.MPC.Common.Integration.PropertyMappings;
using Renlerio.Core.Utility;
using System.Linq;
using System.Security.Principal;

namespace Renlerio.MPC.Common.StateManagement
{
    public sealed class WebConfiguratorContext
    {
        private readonly List<TypedSecurableId> _secIds = new List<TypedSecurableId>();
        private string _integratorXmlContext;
        private string _hostXmlContext;
        /// <summary>
        /// Cleared by both XML setters and set by initInboundProps, so the XML is reparsed only
        /// after a change.
        /// </summary>
        private bool _inboundPropsInitialized;
        private readonly CaseInsensitiveDictionary<string> _inboundProps = new CaseInsensitiveDictionary<string>();
        /// <summary>
        /// Set by SetModelContext and searched after the XML variables. The reference is stored, so
        /// later changes to the caller's dictionary show through.
        /// </summary>
        private CaseInsensitiveDictionary<string> _modelInboundProps;

        public const string AnonymousUserId = "Anonymous";

        public UserConfigState HostConfigState { get; private set; } = UserConfigState.NotSet;

        [Deprecated("The WebIntegratorFeatures property has been deprecated and will be removed in a future version.", "jdoe")]
        public HashSet<WebIntegratorFeature> WebIntegratorFeatures { get; set; } = null;

        public WebConfiguratorContext(WebConfiguratorInteractionMode interactionMode = WebConfiguratorInteractionMode.Standard)
        {
            InteractionMode = interactionMode;

            if (HttpContext.Current != null)
            {
                var principal = HttpContext.Current.User;
                var configuratorPrincipal =
                    principal as ConfiguratorPrincipal ??
                    ConfiguratorAuthenticationModule.LoadAndRetrieveConfiguratorPrincipal();

                // The principal comes from the request's User when it is already a
                // ConfiguratorPrincipal. Otherwise it is loaded by the authentication module.
                MergeSecurables(configuratorPrincipal.EnumIdentitySecurables(false));
                UserId = configuratorPrincipal.Identity.Name;
            }
            if (string.IsNullOrEmpty(UserId))
            {
                // Without a user name, the ID becomes the constant plus the mode's enum name, such
                // as "AnonymousStandard".
                UserId = AnonymousUserId + InteractionMode;
            }
        }

        public WebConfiguratorInteractionMode InteractionMode { get; }

        public string HostHeaderType { get; private set; }

        public string HostSystem { get; private set; }
        public string HostHeaderId { get; private set; }

        public string AutoConfigHostHeaderType { get; private set; }

        internal string HostHeaderTypeFieldName { get; private set; }

        public string IntegratorXmlContext
        {
            set
            {
                _inboundPropsInitialized = false;
                // Header fields are read at once here, while the variables are parsed lazily.
                resolveHeaderInfo(value);
                _integratorXmlContext = value;
            }
        }

        public string HostXmlContext
        {
            set
            {
                _inboundPropsInitialized = false;
                _hostXmlContext = value;
            }
        }

        public void MergeSecurables(IEnumerable<TypedSecurableId> securableIds)
        {
            _secIds.AddRange(securableIds);
        }

        public IEnumerable<TypedSecurableId> EnumSecurables()
        {
            return _secIds;
        }

        /// <summary>
        /// Joins the securables in merge order using their string forms. Duplicates are kept, so
        /// merge order and repeats change the key.
        /// </summary>
        public string GetSecurablesKey() => string.Join("|", _secIds);

        public SeriesModelConstraints Constraints { get; set; }
        public ModelChangeBehavior ModelChangeBehavior { get; set; }

        private void initInboundProps()
        {
            // The integrator XML loads first into an empty set. The host XML can then add names
            // that are missing. It can replace an existing name only with override="true", and
            // never for the four header names.
            if (_inboundPropsInitialized) return;
            _inboundProps.Clear();
            try
            {
                loadXmlContext(_integratorXmlContext, p => true);
            }
            catch (Exception ex)
            {
                // Parse failures are logged and swallowed, and the flag is still set below, so
                // broken XML is not retried until a setter runs again.
                Log.WriteException(ex,
                                   "Error processing integration context XML:\r\n\r\n" + _integratorXmlContext);
            }
            try
            {
                loadXmlContext(_hostXmlContext,
                               p => p != "hostsystem" && p != "headertype" && p != "headerid" && p != "autoconfigheadertype");
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error processing host context XML:\r\n\r\n" + _hostXmlContext);
            }
            _inboundPropsInitialized = true;
        }

        public void SetModelContext(CaseInsensitiveDictionary<string> props)
        {
            _modelInboundProps = props;
        }

        public IEnumerable<(string Name, string Value)> EnumContextVariables()
        {
            // Inbound variables come first, then model variables. A name present in both is
            // yielded twice.
            initInboundProps();

            foreach (var kvp in _inboundProps)
            {
                yield return (kvp.Key, kvp.Value);
            }

            if (_modelInboundProps != null)
            {
                foreach (var kvp in _modelInboundProps)
                {
                    yield return (kvp.Key, kvp.Value);
                }
            }
        }

        public bool TryGetContextVariable(string name, out (string Name, string Value) result)
        {
            return TryGetContextVariable(name, PublishSetIdentifier.Unspecified, out result);
        }

        public bool TryGetContextVariable(string name, IPublishSetIdentifier publishSet, out (string Name, string Value) result)
        {
            initInboundProps();
            // The inbound XML variables take priority over the model variables. The cached publish
            // set defaults below are used only when neither has the name.
            if (_inboundProps.TryGetValue(name, out string value) || _modelInboundProps?.TryGetValue(name, out value) == true)
            {
                result = (name, value);
                return true;
            }

            // Defaults are consulted only for a non-null, resolved publish set.
            if (publishSet != null && !publishSet.Unresolved)
            {
                InboundPropDefaultsCache cache = MasterCache.GetInboundPropDefaultsCache(publishSet);
                if (cache.Props.TryGetValue(name, out result))
                {
                    return true;
                }
            }

            result = default;
            return false;
        }

        public bool SupportsWebIntegratorFeature(WebIntegratorFeature feature)
        {
            return WebIntegratorFeatures?.Contains(feature) ?? false;
        }

        public bool UseIndividualConcurrentConfigLock()
        {
            // False whenever multiple configurations are off. With DoNotEnforce it is false. Any
            // other mode falls through to the feature manager, and a missing manager also gives
            // false.
            if (!ExpSettings.Site.CPQ.MultipleConfigurations)
                return false;

            switch (ExpSettings.Site.CPQ.ConcurrentConfigLockMode)
            {
                case ConcurrentConfigLockMode.DoNotEnforce: 
                    return false;
                case ConcurrentConfigLockMode.UseFeatureManagerIfAvailable:
                    break;
            }

            var featureManager = IntegratorFeatureManager;
            return featureManager?.IsSeparateConfigurationSupportPrimary() ?? false;
        }

        public string UserId { get; set; }

        public UserAccess UserAccess { get; set; }

        public LicenseData License { get; set; }

        public TimeZoneInfo UserTimeZone { get; set; }

        public CultureInfo FormattingCulture { get; set; }

        /// <summary>
        /// Provides a list of custom functions by the app.
        /// </summary>
        [Deprecated("The CustomFunctions property has been deprecated and will be removed in a future version.", "jdoe")]
        public CustomFunctionBase[] CustomFunctions { get; set; }

        /// <summary>
        /// Provides a custom function builder for the app.
        /// </summary>
        public WebIntegratorFunctionBuilder CustomFunctionBuilder { get; set; }

        public bool AllowUserDateOverride { get; set; }
        public WebIntegratorFeatureManager IntegratorFeatureManager { get; internal set; }

        private void loadXmlContext(string context, Func<string, bool> fnAllowOverride)
        {
            if (string.IsNullOrEmpty(context))
                return;

            foreach (XPathNavigator child in XmlCommon.GetNavigator(context).Select("//mpccontext/*"))
            {
                // The lowercase name goes to the override filter, which compares against lowercase
                // literals. Storing under child.Name still matches it, because the dictionary
                // ignores case.
                string name = child.Name.ToLowerInvariant();
                // For example, if the integrator set &lt;price&gt;5&lt;/price&gt;, a host
                // &lt;price&gt;7&lt;/price&gt; is ignored, while &lt;price
                // override="true"&gt;7&lt;/price&gt; replaces it with 7.
                if (!_inboundProps.ContainsKey(name) ||
                    (XmlCommon.GetAttributeValue(child, "override", false) && fnAllowOverride(name)))
                {
                    // isnull="true" stores a null value, which differs from an absent name: the
                    // lookup still succeeds.
                    if (XmlCommon.GetAttributeValue(child, "isnull", false))
                    {
                        _inboundProps[child.Name] = null;
                    }
                    else
                    {
                        _inboundProps[child.Name] = child.Value;
                    }
                }
            }
        }

        private void resolveHeaderInfo(string context)
        {
            // An empty context clears only the header type and its field name. The host system,
            // header ID and auto-config header type keep their earlier values.
            if (string.IsNullOrEmpty(context))
            {
                HostHeaderType = null;
                HostHeaderTypeFieldName = null;
            }
            else
            {
                XPathNavigator nav = XmlCommon.GetNavigator(context);
                HostHeaderType = XmlCommon.GetNodeValue(nav, "//mpccontext/headertype");
                HostSystem = XmlCommon.GetNodeValue(nav, "//mpccontext/hostsystem");
                HostHeaderId = XmlCommon.GetNodeValue(nav, "//mpccontext/headerid");
                AutoConfigHostHeaderType = XmlCommon.GetNodeValue(nav, "//mpccontext/autoconfigheadertype");

                string entityName = EntityMappingsUtil.GetHostHeaderTypeEntityNameForMappings(HostHeaderType);
                // When no entity name maps, the previous field name is left in place.
                if (entityName != null)
                    HostHeaderTypeFieldName = entityName;
            }
        }

        public void SyncHostConfigState(bool refreshDataOnResync)
        {
            HostConfigState = ConfigStateMgr.Instance.GetHostConfigState(this);

            if (refreshDataOnResync)
            {
                // A lock held by this user is written back with its current state, so it is
                // refreshed. Other users' locks are only read.
                if (HostConfigState.IsLocked && HostConfigState.IsCurrentUser)
                {
                    HostConfigState = ConfigStateMgr.Instance.SetHostConfigState(this, HostConfigState.State);
                }
            }
        }

        public bool TrySetHostConfigState(ConfigState state)
        {
            HostConfigState = ConfigStateMgr.Instance.GetHostConfigState(this);
            // The set succeeds when the host is unlocked or is locked by this user. On failure,
            // HostConfigState keeps the other user's lock as just read.
            if (!HostConfigState.IsLocked || HostConfigState.IsCurrentUser)
            {
                HostConfigState = ConfigStateMgr.Instance.SetHostConfigState(this, state);
                return true;
            }

            return false;
        }
    }
}
