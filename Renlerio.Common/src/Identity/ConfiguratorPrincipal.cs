/*
 * Principal that wraps any incoming identity in a ConfiguratorIdentity, exposes that wrapper as
 * Identity and forwards securable enumeration to it; role checks are not supported.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Renlerio.Common.Configurator;

namespace Renlerio.Common.Identity
{
    public sealed class ConfiguratorPrincipal : IPrincipal
    {
        private readonly ConfiguratorIdentity _identity;

        public ConfiguratorPrincipal(IIdentity identity)
        {
            _identity = new ConfiguratorIdentity(identity);
        }

        #region Implementation of IPrincipal
        public bool IsInRole(string role)
        {
            // Always throws, whatever role is asked for.
            throw new InvalidOperationException("IsInRole is not supported by ConfiguratorPrincipal.");
        }

        public IIdentity Identity => _identity;
        #endregion

        public IEnumerable<TypedSecurableId> EnumIdentitySecurables(bool resolveSids = false)
        {
            return _identity.EnumIdentitySecurables(resolveSids);
        }
    }
}
