/*
 * Signals an access attempt while the web configurator is offline.
 */
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Exceptions
{
	public sealed class ConfiguratorOfflineException : RenlerioExceptionBase
	{
		public ConfiguratorOfflineException() : base("The Renlerio Web Configurator is offline; access attempt detected.")
		{
		}

		/// <summary>
		/// A null resource name is shown as UNSPECIFIED in the message.
		/// </summary>
		public ConfiguratorOfflineException(string requestedResource) : base(
			$"The Renlerio Web Configurator is offline; access attempt detected for [{requestedResource ?? "UNSPECIFIED"}]."
		)
		{
		}
	}
}
