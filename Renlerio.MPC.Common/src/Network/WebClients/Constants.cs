/*
 * Holds the media types and MIME header names the multipart plans use to build and recognise batch
 * parts, plus two reserved context key names.
 */
using System.Net.Http;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// Reserved key names and schema constants
	/// </summary>
	public static class Constants
	{
		public const string AuthStrategyContext = "@@AuthStrategy";
		public const string ExecutionPlanContext = "@@ExecutionPlan";

		internal const string JsonContentType = "application/json";

		internal const string MultipartType = "multipart/mixed";
		internal const string MultipartSubtype = "mixed";
		internal const string MultipartHeaderContentTransferEncoding = "Content-Transfer-Encoding";
		internal const string BinaryContentTransferEncoding = "binary";
		internal const string MultipartHeaderContentId = "Content-ID";

		internal const string HttpContentType = "application/http";

		/// <summary>
		/// Each read creates a new HttpMethod; comparisons still work because HttpMethod equality
		/// compares the method name.
		/// </summary>
		public static HttpMethod HttpMethodPatch => new HttpMethod("PATCH");
	}
}
