using System;

namespace Renlerio.Salesforce.Core.Contracts
{
	/// <summary>The identity service's answer for the signed-in user (the "id" URL of the token).</summary>
	public class SalesforceUserInfo
	{
		public String user_id { get; set; }

		public String organization_id { get; set; }

		public String username { get; set; }

		/// <summary>IANA time-zone name, e.g. "America/Chicago".</summary>
		public String timezone { get; set; }
	}
}
