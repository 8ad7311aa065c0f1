using Renlerio.Common.Utility;
using Renlerio.Salesforce.Core.MemoryCache;

namespace Renlerio.Salesforce.Core.Sdk.Util
{
	/// <summary>
	/// Thin wrapper over RequestQueue so callers can clear queued requests without referencing the
	/// cache namespace directly.
	/// </summary>
	public static class RequestQueueHelper
	{
		/// <summary>
		/// Clears all request queues for all sessions on the server.
		/// </summary>
		public static void ClearAllRequestQueues()
		{
			RequestQueue.ClearAll();
		}

		/// <summary>
		/// Clears the request queues for the specified session only.
		/// </summary>
		/// <param name="sessionId">The session id.</param>
		public static void ClearRequestQueue(string sessionId)
		{
			RequestQueue.CleanupSession(sessionId);
		}
	}
}
