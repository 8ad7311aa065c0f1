using System;

namespace Renlerio.Salesforce.Core.Contracts
{
	/// <summary>The OAuth token endpoint's answer. <see cref="Empty"/> stands for "no token".</summary>
	public class TokenResponse
	{
		public static readonly TokenResponse Empty = new TokenResponse();

		public String access_token { get; set; }

		public String instance_url { get; set; }

		/// <summary>The identity URL of the signed-in user.</summary>
		public String id { get; set; }
	}
}
