/*
 * Describes a Microsoft AX target site, deriving its root URL, auth identifier and OAuth client id
 * from the AxIdentifier it holds.
 */
using System;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSAx;
using JetBrains.Annotations;

namespace Renlerio.MPC.Common.TargetSite
{
	public sealed class MSAxIntegrationInfo : TargetSiteIntegrationInfoBase
	{
		public override string IntegrationTypeName => nameof(Integration.MSAx.MSAxIntegration);
		public override string FriendlyName => "Microsoft AX";
		/// <summary>
		/// Gives Guid.Empty, not null, when there is no identifier or its credentials are not an
		/// interactive Azure public client.
		/// </summary>
		public override Guid? OAuthClientId => (AxIdentifier?.AuthCredentials as AzurePublicClientInteractiveCredential)?.ClientId.GetGuid() ?? Guid.Empty;
		public AxIdentifier AxIdentifier { get; internal set; }

		public override string RootUrl => AxIdentifier?.RootUrl;
		[NotNull] public override IAuthServiceIdentifier AuthIdentifier => AxIdentifier;

		internal MSAxIntegrationInfo([NotNull] AxIdentifier axIdentifier)
		{
			AxIdentifier = axIdentifier;
		}
	}
}
