/*
 * Picks the forwarding policy named by ConfigurationForwardingFeature.Settings.Policy and hands
 * out the save transform that this policy builds. Policies are held in a dictionary built on first
 * use and keyed by each instance's own Satisfies value. Undefined maps to null, so no policy and
 * no transform are in force. The transform is cached in the ASP.NET session together with the
 * settings version it was built from, and is rebuilt whenever that version changes.
 */
namespace Renlerio.MPC.Common.Integration.Forwards
{
    using Renlerio.Common.Configuration.Settings;
    using Renlerio.MPC.Common.Features;
    using Renlerio.MPC.Common.Integration.Forwards.ConfigurationPolicies;
    using System;
    using System.Collections.Generic;
    using System.Web;

    /// <summary>
    /// Provides a list of ready-made forward policies and associated delegates
    /// </summary>
    public static class ConfigurationForwards
    {
#pragma warning disable CS0618
        private static readonly ExactlyX _exactlyX = new ExactlyX();
#pragma warning restore CS0618
        private static readonly Any _any = new Any();

        /// <summary>
        /// Built on first use. The initializer assigns through the indexer, so two entries with the
        /// same key would leave the later one in place instead of throwing.
        /// </summary>
        private static readonly Lazy<Dictionary<ForwardingPolicy, IConfigForwardingPolicy>> _policyDirectory = new Lazy<Dictionary<ForwardingPolicy,IConfigForwardingPolicy>>(InitializePolicyDirectory);

        private static Dictionary<ForwardingPolicy,IConfigForwardingPolicy>InitializePolicyDirectory() => new Dictionary<ForwardingPolicy, IConfigForwardingPolicy> {
            [ForwardingPolicy.Undefined] = null,
#pragma warning disable CS0618 // Type or member is obsolete
            [_exactlyX.Satisfies] = _exactlyX,
#pragma warning restore CS0618 // Type or member is obsolete
            [_any.Satisfies] = _any
        };

        const string TransformSessionKey = "ConfigurationForwardTransform";
        const string ForwardSettingsVersionKey = "ConfigurationForwardSettingsVersion";

        /// <summary>
        /// The currently selected forward policy, as set under 'CPQ Settings'
        /// </summary>
        public static IConfigForwardingPolicy CurrentPolicy => ResolveCurrentPolicy();
        
        /// <summary>
        /// The delegate that results from applying the current policy
        /// </summary>
        public static ConfigTransformDelegate CurrentSaveTransform => ResolveCurrentTransform();

        private static IConfigForwardingPolicy ResolveCurrentPolicy()
        {
            // Only values with an entry resolve: Undefined resolves to null, and any unregistered
            // value throws.
            if (!_policyDirectory.Value.ContainsKey(ConfigurationForwardingFeature.Settings.Policy)) throw new NotImplementedException($"The selected policy, {ConfigurationForwardingFeature.Settings.Policy}, is unavailable.");

            return _policyDirectory.Value[ConfigurationForwardingFeature.Settings.Policy];
        }

        private static ConfigTransformDelegate ResolveCurrentTransform()
        {
            // Without a session there is nowhere to cache the delegate, so it is built anew on
            // every call.
            if (HttpContext.Current?.Session == null) return CurrentPolicy?.GetPolicyEnforcementDelegate(ConfigurationForwardingFeature.Settings);

            var settingsVersion = ConfigurationForwardingFeature.Settings.GetVersion();

            // A cache hit needs a stored int equal to the current version; a cached null
            // transform, as under Undefined, is returned as null.
            if (HttpContext.Current.Session[ForwardSettingsVersionKey] is int sessionVersion) if (sessionVersion == settingsVersion) return HttpContext.Current.Session[TransformSessionKey] as ConfigTransformDelegate;

            var policyTransform = CurrentPolicy?.GetPolicyEnforcementDelegate(ConfigurationForwardingFeature.Settings);
            // The version and the transform are written together, so the next call compares
            // against the version this delegate was built from.
            HttpContext.Current.Session[ForwardSettingsVersionKey] = settingsVersion;
            HttpContext.Current.Session[TransformSessionKey] = policyTransform;

            return policyTransform;
        }
    }
}
