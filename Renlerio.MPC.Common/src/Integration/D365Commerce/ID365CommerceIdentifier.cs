/*
 * Extends the federated service identifier with a commerce base URI and an operating unit number,
 * and requires implementers to be cloneable.
 */
using Renlerio.Core.Network.Security;
using Renlerio.MPC.Common.Integration.MSAx;
using System;

namespace Renlerio.MPC.Common.Integration.D365Commerce
{
    public interface ID365CommerceIdentifier : IAuthFederatedServiceIdentifier, ICloneable
    {
        Uri CommerceEngineUri { get; }    // Base URL for commerce
        string OperatingUnitNumber { get; }
    }
}
