using System;
using System.Collections.Generic;

namespace Renlerio.Salesforce.Core.Contracts
{
	/// <summary>The identity service's answer for the signed-in user (the "id" URL of the token).</summary>
	public class SalesforceUserInfo
	{
		public String id { get; set; }

		public String user_id { get; set; }

		public String organization_id { get; set; }

		public String username { get; set; }

		public String display_name { get; set; }

		public String email { get; set; }

		/// <summary>IANA time-zone name, e.g. "America/Chicago".</summary>
		public String timezone { get; set; }

		public String locale { get; set; }

		public String language { get; set; }

		public Dictionary<String, String> urls { get; set; }
	}
}
