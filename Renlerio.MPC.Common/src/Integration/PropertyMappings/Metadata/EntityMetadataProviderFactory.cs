using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility.Collections;
using JetBrains.Annotations;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Metadata {
	/// <summary>
	/// Metadata provider factory for managing host providers, <see cref="IHostMetadataProvider" />
	/// </summary>
	public static class EntityMetadataProviderFactory {
		/// <summary>
		/// This is process-wide static state. Names compare case-insensitively, so "Foo" and "foo"
		/// are one registration.
		/// </summary>
		private static readonly CaseInsensitiveDictionary<Type> _providerTypes = new CaseInsensitiveDictionary<Type>();

        /// <summary>
        /// Registers a new Utility metadata provider type with the factory. These types are expected to inherit from <see cref="IHostMetadataProvider"/>.
        /// If a provider with the name already exists, it is replaced only when <paramref name="overrideExisting"/> is true.
        /// </summary>
        /// <param name="providerName">Registration name for the provider</param>
        /// <param name="providerType">Custom type of <see cref="IHostMetadataProvider"/> to be registered with the factory.</param>
        /// <param name="overrideExisting">Replace an existing registration with the same name.</param>
        public static void RegisterProvider([NotNull] string providerName, Type providerType, bool overrideExisting = false)
        {
            if (providerName == null) {
                throw new ArgumentException("providerName cannot be null.");
            }

            if (providerType == null) {
                throw new ArgumentException("providerType cannot be null.");
            }

            // GetInterfaces also lists interfaces implemented through base types, so a derived
            // type qualifies.
            if (!providerType.GetInterfaces().Contains(typeof(IHostMetadataProvider))) {
                throw new ArgumentException("Type " + providerType.Name + " does not implement the IHostMetadataProvider interface and cannot be registered.");
            }
            // Without overrideExisting, a duplicate name keeps the first registration and returns
            // without error.
            if (!_providerTypes.ContainsKey(providerName)) {
                _providerTypes.Add(providerName, providerType);
            } else if (overrideExisting && _providerTypes.ContainsKey(providerName)) {
                _providerTypes[providerName] = providerType;
            }
        }



		/// <summary>
		/// Enumerates all registered custom provider types that are instances of <see cref="IHostMetadataProvider"/>
		/// </summary>
		/// <returns>Enumerates collection of Utility metadata provider types that have been registered with the factory. </returns>
		[NotNull]
        public static IEnumerable<string> GetAvailableProviderNames() {
            // This returns a copy, so later registrations do not change a list already handed out.
            return _providerTypes.Keys.ToList();
        }

        /// <summary>
        /// Create an instance of the utility metadata provider without being initialized.
        /// </summary>
        [NotNull]
		public static IHostMetadataProvider GetProvider([NotNull] string integrationType) {
			// The instance is returned without Initialize being called.
			IHostMetadataProvider provider = getEmptyProviderInstance(integrationType);
			return provider;
		}

		/// <summary>
		/// Invokes <see cref="IHostMetadataProvider.Initialize" />
		/// </summary>
		/// <param name="integrationType">Utility series identifier which binds the Utility metadata provider to a Utility Series. For cXML Purchase Orders this might be 2054. For CustomerInfo, this would be 8</param>
		/// <param name="initParameters">Configuration parameters for the provider being invoked.</param>
		/// <returns>An instance of the Utility metadata provider invoked using <see cref="IHostMetadataProvider.Initialize"/></returns>
		[NotNull]
		public static IHostMetadataProvider GetProvider([NotNull] string integrationType, IEnumerable<InitializationParameter> initParameters) {
			IHostMetadataProvider provider;
			// A null initParameters gives an uninitialized provider, while an empty collection
			// still calls Initialize.
			if (initParameters == null) return GetProvider(integrationType);
			provider = getEmptyProviderInstance(integrationType);
			provider.Initialize(initParameters);
			return provider;
		}

		private static IHostMetadataProvider getEmptyProviderInstance([NotNull] string integrationType) {
			// An unregistered name throws rather than returning null.
			if (!_providerTypes.ContainsKey(integrationType)) {
				throw new ArgumentException(string.Format("Provider for specified type '{0}' was not found. Please ensure that the type has been registered.", integrationType));
			}
			Type providerType;
			_providerTypes.TryGetValue(integrationType, out providerType);
			if (providerType != null) {
                // Activator.CreateInstance requires a public parameterless constructor and throws
                // if the type has none.
                return Activator.CreateInstance(providerType) as IHostMetadataProvider;
			}	
			return null;
		}

		[NotNull]
		public static IEnumerable<InitializationParameter> GetProviderInitializationParams([NotNull] string integrationType) {
			// A fresh, uninitialized instance is created only to report its parameters.
			IHostMetadataProvider provider = getEmptyProviderInstance(integrationType);
			return provider.GetInitializationParameters();
		}
	}
}
