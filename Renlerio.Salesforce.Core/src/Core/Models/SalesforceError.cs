using System;

namespace Renlerio.Salesforce.Core.Models
{
	/// <summary>One entry of a REST error body: [{"message": …, "errorCode": …, "fields": […]}].</summary>
	public class SalesforceError
	{
		public String message { get; set; }

		public String errorCode { get; set; }
	}

	/// <summary>The body of an OAuth error: {"error": …, "error_description": …}.</summary>
	public class OAuthError
	{
		public String error { get; set; }

		public String error_description { get; set; }
	}

	/// <summary>The answer to a record create: {"id": …, "success": …, "errors": […]}.</summary>
	public class SalesforceSaveResult
	{
		public String id { get; set; }

		public Boolean success { get; set; }

		public SalesforceError[] errors { get; set; }
	}
}
