/*
 * Carries the saved configuration set item and the integrator context on top of the SaveResult
 * outcome.
 */
using System;
using Renlerio.MPC.Common.Sdk.ConfigModel;

namespace Renlerio.MPC.Common.Integration {
	public class ObjectModelSaveResult : SaveResult {
		public ConfigurationSetItem Configuration { get; }

		/// <summary>
		/// The base call runs before the null check and so falls back to id -1, but a null
		/// configuration still ends in ArgumentNullException.
		/// </summary>
		internal ObjectModelSaveResult(bool isSuccessful, ConfigurationSetItem configuration, WebIntegratorContext integratorContext) : base(isSuccessful, configuration?.Id ?? -1, null, integratorContext) {
			Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
			IsSuccessful = isSuccessful;
			IntegratorContext = integratorContext;
		}

		public static ObjectModelSaveResult Success(WebIntegratorContext integratorContext, ConfigurationSetItem configuration) =>
			new ObjectModelSaveResult(true, configuration, integratorContext);
	}
}
