using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Polly;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// WebApiClient defaults
	/// </summary>
	public static class Defaults
	{
		/// <summary>
		/// Pass-through resiliency policy.
		/// </summary>
		public static readonly IAsyncPolicy<HttpResponseMessage> Policy = Polly.Policy.NoOpAsync<HttpResponseMessage>();

		/// <summary>
		/// The length of time a nat/dns entry given by a dns appliance.
		/// </summary>
		public static readonly TimeSpan TcpConnectionLeaseTimeout = TimeSpan.FromMinutes(5.0);

		/// <summary>
		/// Internal resource clean up duration.
		/// </summary>
		public static readonly TimeSpan HttpClientExpiration = TimeSpan.FromMinutes(5.0);

		// Null filling isn't as benign here as in the request message because the host/server may respond to these codes
		// explicitly now and in the future.
		public static readonly HttpStatusCode[] AcceptableHttpResponseCodes =
		{
			HttpStatusCode.OK,
			HttpStatusCode.Created,
			HttpStatusCode.Accepted,
			HttpStatusCode.NoContent,
			HttpStatusCode.NotModified
		};

		/// <summary>
		/// This is a mutable static array, so a change here affects every batch plan created
		/// afterwards.
		/// </summary>
		public static HttpStatusCode[] ContentLadenHttpResponseCodes = {HttpStatusCode.OK};

		/// <summary>
		/// The msgtype=response parameter is what lets an application/http part be parsed as a
		/// response rather than as a request.
		/// </summary>
		public static NameValueHeaderValue HttpMultipartContentHeader = new NameValueHeaderValue(name: "msgtype", value: "response");
	}
}
