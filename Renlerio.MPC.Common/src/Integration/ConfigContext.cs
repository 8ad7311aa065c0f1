/*
 * Wraps a configuration, its optional set and the web configurator context, and answers whether
 * the host session or a given configuration is locked.
 */
using System;
using Renlerio.MPC.Common.Sdk.ConfigModel;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Integration {
	/// <summary>
	/// Merge on integration context
	/// </summary>
	public sealed class ConfigContext {
		private readonly WebConfiguratorContext _webConfigContext;

		/// <summary>
		/// The web context and the configuration are required and throw ArgumentNullException when
		/// null; the configuration set may be null.
		/// </summary>
		internal ConfigContext(WebConfiguratorContext webConfigContext, Configuration config, ConfigurationSet configSet) {
			_webConfigContext = webConfigContext ?? throw new ArgumentNullException(nameof(webConfigContext));
			Config = config ?? throw new ArgumentNullException(nameof(config));
			ConfigSet = configSet;
		}

		public bool IsHostUserLocked() => _webConfigContext.HostConfigState.IsLocked;

		/// <summary>
		/// The state is fetched through the shared ConfigStateMgr instance on each call rather than
		/// held by this object.
		/// </summary>
		public bool IsConfigUserLocked(int configId) => ConfigStateMgr.Instance.GetConfigState(_webConfigContext, configId).IsLocked;


		public Configuration Config { get; }

		public ConfigurationSet ConfigSet { get; }
	}
}
