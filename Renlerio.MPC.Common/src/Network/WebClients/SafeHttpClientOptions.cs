using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// Options class.  Requires base address and lease timeout as these are core nat loop protetions. 
	/// </summary>
	public class SafeHttpClientOptions
	{
		/// <summary>
		/// Naturally, whatever uri the http transmissions will use as a root.
		/// This Uri's host checks against the ip response to determine whether the lease
		/// has been exhausted.
		/// </summary>
		public readonly Uri BaseAddress;

		/// <summary>
		/// The validity time alloted to literal ip/host resolutions used by httpclient
		/// to maintain an active tcp connection with a distant host.
		/// </summary>
		public readonly TimeSpan LeaseTimeout;
		/// <summary>
		/// This is never null after construction, because a missing policy falls back to the
		/// pass-through default.
		/// </summary>
		public Polly.IAsyncPolicy<HttpResponseMessage> Policy;

		/// <summary>
		/// The amount of time it takes to signal a transmission timeout via Tcs cancellation.
		/// </summary>
		public TimeSpan Timeout = TimeSpan.FromSeconds(100);

		/// <summary>
		/// The maximum amount of bytes an HttpResponse object will read before closing the stream
		/// and preventing falther publishing from that Http response object.
		/// </summary>
		public long? MaxResponseContentBufferSize = null;

		/// <summary>
		/// Optional.  Used to declare headers that will always be declared on ever transmission that is not already targeting
		/// a conflicting header.
		/// </summary>
		public HashSet<(string, string)> DefaultRequestHeaders = new HashSet<(string, string)>();

		/// <summary>
		/// LeaseTimeout is not validated. Values below -1 ms are treated as -1, which leaves the
		/// lease unlimited.
		/// </summary>
		public SafeHttpClientOptions(Uri baseAddress, TimeSpan leaseTimeout, Polly.IAsyncPolicy<HttpResponseMessage> policy = null)
		{
			this.BaseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));
			this.LeaseTimeout = leaseTimeout;
			this.Policy = policy ?? Defaults.Policy;
		}
	}
}
