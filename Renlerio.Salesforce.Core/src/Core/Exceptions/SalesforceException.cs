using System;
using System.Net;

namespace Renlerio.Salesforce.Core.Exceptions
{
	/// <summary>A Salesforce REST call that failed: the HTTP status and Salesforce's error code.</summary>
	[Serializable]
	public class SalesforceException : Exception
	{
		public SalesforceException(String message, HttpStatusCode statusCode, String errorCode, Exception innerException = null)
			: base(message, innerException)
		{
			StatusCode = statusCode;
			ErrorCode = errorCode;
		}

		public HttpStatusCode StatusCode { get; }

		/// <summary>e.g. "NOT_FOUND", "INVALID_FIELD", "invalid_grant".</summary>
		public String ErrorCode { get; }
	}

	/// <summary>The integration is not set up to make the call, e.g. no identifier was given.</summary>
	[Serializable]
	public class IntegrationException : Exception
	{
		public IntegrationException(String message)
			: base(message)
		{
		}
	}
}
