/*
 * Names identity issuers with fixed display strings and maps an issuer string to the matching
 * user-identifier type.
 */
using System;

namespace Renlerio.Common.Identity
{
    public static class RenlerioIdentityProviders
    {
        public const string Unknown = "Unknown";
        public const string ADFS = "Active Directory Federated Services";
        public const string ACS_WindowsLiveID = "ACS: Windows Live ID";
        public const string ACS_MicrosoftOnlineID = "ACS: Microsoft Online ID";
        public const string Generic = "Generic";

        /// <summary>
        /// Matching is an exact string switch. Unknown, null and any unlisted string fall through
        /// to the throw, so only the ADFS, the two ACS and the Generic strings resolve.
        /// </summary>
        public static RenlerioUserIdentifierType ResolveIssuerType(string issuerType)
        {
            switch (issuerType)
            {
                case ACS_WindowsLiveID:
                    return RenlerioUserIdentifierType.WindowsLiveID;
                case ADFS:
                    return RenlerioUserIdentifierType.ActiveDirectory;
                case ACS_MicrosoftOnlineID:
                    return RenlerioUserIdentifierType.MicrosoftOnlineID;
                case Generic:
                    return RenlerioUserIdentifierType.Generic;
            }
            throw new InvalidOperationException("The Renlerio identifier came from an unknown or untrusted issuer: " + issuerType);
        }
    }
}
