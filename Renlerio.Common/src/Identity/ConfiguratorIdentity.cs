/*
 * Wraps an incoming IIdentity so its name, authentication type and authenticated flag pass
 * straight through. It adds an OAuth user id read from session state and a lazily built sequence
 * of securable ids for the user. That sequence joins a custom-user id for Forms sign-ins with the
 * Windows user SID and group SIDs whenever a Windows token can be reached, including one kept in a
 * private field of a CRM wrapper identity.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using Renlerio.Common.Configurator;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Identity
{
    public sealed class ConfiguratorIdentity : IIdentity
    {
        private readonly IIdentity _identity;
        public ConfiguratorIdentity(IIdentity identity)
        {
            _identity = identity;
        }

        #region Implementation of IIdentity
        public string Name => _identity.Name;

        public string AuthenticationType => _identity.AuthenticationType;

        public bool IsAuthenticated => _identity.IsAuthenticated;
        #endregion

        public IIdentity InnerIdentity => _identity;

        /// <summary>
        /// The id of the user signed in through OAuth in the current session (null when none is), so it
        /// follows the session when a sign-in replaces that user.
        /// </summary>
        public string UserId => HttpContext.Current?.Session?["oauthuserid"] as string;

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated, and each
        /// enumeration reads the identity again. A Forms identity and a Windows token can both
        /// contribute, so the custom user comes first, then the Windows user, then one entry per
        /// group.
        /// </summary>
        internal IEnumerable<TypedSecurableId> EnumIdentitySecurables(bool resolveSids = false)
        {
            if (StringExt.AreEqual(AuthenticationType, "Forms"))
            {
                yield return new TypedSecurableId(SecurableTypeId.CustomUser, Name, null);
            }

            WindowsIdentity windowsIdentity = _identity as WindowsIdentity;
            Type type = _identity.GetType();

            // The CRM identity type keeps its WindowsIdentity in a private instance field, so
            // reflection reads that field and its value replaces the result of the direct cast.
            if (StringExt.AreEqual(type.FullName, "Microsoft.Crm.Authentication.CrmWindowsIdentity"))
            {
                FieldInfo innerIdentityField = type.GetField("_innerIdentity", BindingFlags.NonPublic | BindingFlags.Instance);
                windowsIdentity = (WindowsIdentity)innerIdentityField.GetValue(_identity);
            }
            // Anonymous tokens contribute no Windows user or group entries.
            if (windowsIdentity != null && windowsIdentity.ImpersonationLevel != TokenImpersonationLevel.Anonymous)
            {
                yield return new TypedSecurableId(SecurableTypeId.WindowsUser, windowsIdentity.User.Value, null);

                foreach (IdentityReference groupRef in windowsIdentity.Groups)
                {
                    // With resolveSids the third value comes from IdentityUtil.Translate, which
                    // gives the account name or the raw SID text when translation fails; without
                    // it the value is null.
                    yield return new TypedSecurableId(SecurableTypeId.WindowsGroup, groupRef.Value, resolveSids ? groupRef.Translate() : null);
                }
            }
        }
    }
}
