/*
 * Keeps a registry of feature implementations, each tagged with a CoreIntegratorFeatures value,
 * and answers queries on it by feature, by interface type and by what each implementation exports
 * on an outbound channel. Registering an implementation hands it a delegate back to this manager
 * and syncs the manager's inbound channels into its channel engine. Imports the manager receives
 * are passed on to the implementations registered so far, and disposing the manager disposes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.Common.AbstractDataTypes.DynamicInterfacing;
using Renlerio.Common.AbstractDataTypes.Hashing;

namespace Renlerio.MPC.Common.Integration.Features {
    /// <summary>
    /// Pairs one feature value with the implementation that provides it; these pairs are what the
    /// manager keeps in its set.
    /// </summary>
    internal class WebIntegratorFeatureImplementation<TFeature>
        where TFeature : struct {
        internal TFeature Feature;
        internal IFeatureImplementation Implementation;
        private readonly int _hashCode;
        public WebIntegratorFeatureImplementation(TFeature feature, IFeatureImplementation implementation) {
            this.Feature = feature;
            this.Implementation = implementation ?? throw new ArgumentNullException(nameof(implementation));
            // The hash is computed once here, so later writes to the internal fields do not change
            // it.
            _hashCode = HashCalculators.FNV1a(this.Feature, implementation);
        }
        /// <summary>
        /// nameof drops the generic argument, so the text reads
        /// WebIntegratorFeatureImplementation&lt;full type name&gt;('feature', 'implementation').
        /// </summary>
        public string ToStringValue() => $"{nameof(WebIntegratorFeatureImplementation<CoreIntegratorFeatures>)}<{typeof(TFeature)}>('{Feature}', '{Implementation}')";
        public override int GetHashCode() => _hashCode;
    }

    public sealed class WebIntegratorFeatureManager
        : IOutboundChannel<CoreIntegratorFeatures>, IInboundChannel<FeatureNeeds>, IDisposable {

        /// <summary>
        /// Inbound Logger and WebIntegrator plus outbound ConfigStorage are the channels the
        /// members at the end of the class report and route through.
        /// </summary>
        private readonly ChannelManager<WebIntegratorFeatureManager> _channelManager
            = new ChannelManager<WebIntegratorFeatureManager>()
                .AllocateInboundChannel(FeatureNeeds.Logger)
                .AllocateInboundChannel(FeatureNeeds.WebIntegrator)
                .AllocateOutboundChannel(CoreIntegratorFeatures.ConfigStorage);
        bool _disposedValue = false;
        HashSet<WebIntegratorFeatureImplementation<CoreIntegratorFeatures>> _featureImplementations;

        /// <summary>
        /// With includeDefaults false, entries whose export or selection failed are dropped first;
        /// with it true they stay and are still compared by whatever their selection returns, using
        /// the default comparer.
        /// </summary>
        public IEnumerable<IFeatureImplementation> GetFeaturesWithMatch<TOutboundChannel, TExpression>(
                CoreIntegratorFeatures feature,
                TOutboundChannel outboundChannel,
                TExpression matchExpression,
                bool includeDefaults = true)
            where TOutboundChannel : struct =>
            from map in ExportFromFeatureImplementations(feature, outboundChannel)
            where includeDefaults || map.Item1.Success
            let selection = map.Item1.TrySelect<TExpression>()
            where includeDefaults || selection.Item1
            where EqualityComparer<TExpression>.Default.Equals(selection.Item2, matchExpression)
            select map.Item2;

        /// <summary>
        /// Every implementer of the feature yields one pair; one that is not an outbound channel of
        /// TChannelIdentity, or whose TryExport gives null, is paired with ChannelExport.Empty
        /// instead of being skipped.
        /// </summary>
        public IEnumerable<(ChannelExport export, IFeatureImplementation)> ExportFromFeatureImplementations<TChannelIdentity>(CoreIntegratorFeatures feature, TChannelIdentity channel)
            where TChannelIdentity : struct =>
            from implementer in GetFeatureImplementers<IFeatureImplementation>(feature)
            let exportChannel = implementer as IOutboundChannel<TChannelIdentity>
            let exportOrDefault = exportChannel?.TryExport(channel) ?? ChannelExport.Empty
            select (exportOrDefault, implementer);

        /// <summary>
        /// After Dispose sets the field to null, the next access creates a fresh empty set.
        /// </summary>
        private HashSet<WebIntegratorFeatureImplementation<CoreIntegratorFeatures>> FeatureImplementations =>
            _featureImplementations ?? (_featureImplementations = new HashSet<WebIntegratorFeatureImplementation<CoreIntegratorFeatures>>());

        /// <summary>
        /// A null implementation throws in the pair constructor before anything is added. The
        /// FeatureCatalog import gives the implementation GetSelf so it can reach this manager.
        /// </summary>
        public void RegisterFeatureImplementation(CoreIntegratorFeatures feature, IFeatureImplementation implementation) {
            FeatureImplementations.Add(new WebIntegratorFeatureImplementation<CoreIntegratorFeatures>(feature, implementation));
            implementation.Import(
                channel: FeatureNeeds.FeatureCatalog,
                expressionDelegate: GetSelf);

            this._channelManager.SyncInboundTo<FeatureNeeds>(implementation.GetChannelEngine());
        }
        /// <summary>
        /// Deferred: the set is read when enumeration starts, so implementations registered after
        /// the call but before iterating are included.
        /// </summary>
        public IEnumerable<TFeature> GetFeatureImplementers<TFeature>(CoreIntegratorFeatures feature) where TFeature : class, IFeatureImplementation {
            var implementers = from implementation in FeatureImplementations
                    where implementation.Feature == feature
                    let implementer = implementation.Implementation
                    let interfaced = implementer as TFeature
                    where interfaced != null
                    select interfaced
                    ;

            foreach (var implementer in implementers) {
                yield return implementer;
            }
        }

        public bool HasFeatureImplementers(CoreIntegratorFeatures feature) =>
            FeatureImplementations.Any(implementation => implementation.Feature == feature);

        public WebIntegratorFeatureManager GetSelf() => this;

        /// <summary>
        /// Runs once; later calls see _disposedValue and return. Null entries and null
        /// implementations are skipped.
        /// </summary>
        private void Dispose(bool disposing) {
            if (_disposedValue == false) {
                if (disposing && _featureImplementations != null) {
                    foreach (var featureImplementation in _featureImplementations) {
                        if (featureImplementation == null) { continue; }

                        featureImplementation.Implementation?.Dispose();
                    }
                }

                _featureImplementations = null;
                _disposedValue = true;
            }
        }

        public void Dispose() {
            Dispose(true);
        }

        public bool HasChannels() => _channelManager.HasChannels();
        public bool HasChannels<TChannelIdentity>() where TChannelIdentity : struct => _channelManager.HasChannels<TChannelIdentity>();
        public IEnumerable<TChannelIdentity> GetAllChannels<TChannelIdentity>() where TChannelIdentity : struct => _channelManager.GetAllChannels<TChannelIdentity>();
        public IEnumerable<(TChannelIdentity channel, ICollection<Type> contractTypes)> GetFilledChannels<TChannelIdentity>() where TChannelIdentity : struct => _channelManager.GetFilledChannels<TChannelIdentity>();
        public ChannelEngine GetChannelEngine() => _channelManager;
        public ChannelExport Export(CoreIntegratorFeatures channel) => _channelManager.Export(ChannelVector.Hard, channel);
        /// <summary>
        /// Until the first registration the set is null and only the manager takes the import.
        /// </summary>
        public void Import<TExpression>(FeatureNeeds channel, Func<TExpression> expressionDelegate) {
            _channelManager.Import(ChannelVector.Soft, channel, expressionDelegate);
            _featureImplementations?.ForEach(featureImplementation => featureImplementation.Implementation.Import(channel, expressionDelegate));
        }
    }
}
