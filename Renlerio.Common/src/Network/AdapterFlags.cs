using System;

namespace Renlerio.Common.Network
{
	/// <summary>
	/// Represents the various flags that a network adapter can have.
	/// </summary>
	[Flags]
	public enum AdapterFlags
	{
		/// <summary> Adapter is DNS-enabled. </summary>
		DnsEnabled = 1,

		/// <summary> Register adapter suffix should be enabled; may not be honored, though. </summary> 
		RegisterAdapterSuffix = 2,

		/// <summary> Dynamic Host Control Protocol is enabled. </summary>
		DhcpEnabled = 4,

		/// <summary> Adapter operates in receive-only mode. </summary>
		ReceiveOnly = 8,

		/// <summary> Adapter does not support multicast. </summary>
		NoMulticast = 16,

        /// <summary> Adapter IPv6 configuration is stateful.  </summary>
        Ipv6OtherStatefulConfig = 32
	}
}
