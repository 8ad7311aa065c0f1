using Renlerio.Core.Network.Security;

namespace Renlerio.MPC.Common.Integration.MSNav
{

	/// <summary>
	/// Per-call connection data; defaults to no company, an empty header id and an Unknown header
	/// type.
	/// </summary>
	public sealed class NavConnectParameters : IWebIntegratorConnect
	{
		public NavConnectParameters()
		{
			Company = NavCompanyIdentifier.Unspecified;
			HeaderId = string.Empty;
			HeaderType = MSNavEntityType.Unknown;
		}

		public NavCompanyIdentifier Company { get; set; }

		public IAuthCredential AuthCredentials { get; set; }

		/// <summary> The user name and password of <see cref="AuthCredentials"/>; null for other kinds of credential. </summary>
		public System.Net.NetworkCredential Credentials => (AuthCredentials as IAuthUserNamePasswordCredential)?.ToNetworkCredential();

		public MSNavEntityType HeaderType { get; set; }

		public string HeaderId { get; set; }

		public string OAuthHeader { get; set; }

		/// <summary>
		/// Only checks for null; the credentials themselves are not validated.
		/// </summary>
		public bool HasAuthCredentialsSpecified => (AuthCredentials != null);
	}  //  end of class NavConnectParameters
}  //  end of namespace Renlerio.MPC.Common.Integration.MSNav
