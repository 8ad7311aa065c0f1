using System;
using System.Web;
using static Renlerio.Common.Configuration.Settings.SiteSettings;
using Renlerio.Core.Network.Security;

namespace Renlerio.MPC.Common.Integration.MSCrm.Configuration
{
    /// <summary>
    /// Always is OnCreate | OnUpdate (0x1 | 0x2 = 0x3), so HasFlag(OnCreate) is true for Always.
    /// </summary>
    [Flags]
    public enum SkipPriceCalcFlags
    {
        /// <summary>
        /// Prices will be calculated during creates and updates.
        /// </summary>
        Never = 0,
        /// <summary>
        /// Prices will not be calculated during creates if the configured value is zero.
        /// </summary>
        OnCreate = 0x1,
        /// <summary>
        /// Prices will not be calculated during updates if the configured value is zero.
        /// </summary>
        OnUpdate = 0x2,
        /// <summary>
        /// Prices will not be calculated during creates and updates if the configured value is zero.
        /// </summary>
        Always = 0x3
    }

    public interface IMSCrmSettings
    {
        CrmOrganizationSettings OrganizationSettings { get; }

        bool HasCredentials { get; }

        UserOverride Auth_UserOverride { get; }

        Renlerio.Core.Network.Security.IAuthCredential GetAuthCredentials();
        string Auth_Password { get; }
    }

    /// <summary>
    /// Required is -2147483646, which is 0x80000002: the sign bit plus AllowEncrypted.
    /// HasFlag(AllowEncrypted) is therefore true for Required, and HasFlag(AllowSimple) is false.
    /// </summary>
    [Flags]
    public enum UserOverride
    {
        /// <summary>
        /// Never allow user override.
        /// </summary>
        Never = 0,

        /// <summary>
        /// Allow user override with values retrieved as a simple string.
        /// </summary>
        AllowSimple = 0x1,

        /// <summary>
        /// Allow user override with values retrieved encrypted.
        /// </summary>
        AllowEncrypted = 0x2,

        /// <summary>
        /// Required that the user provide override values.
        /// </summary>
        Required = -2147483646
    }
    /// <summary>
    /// WebApi is 0, the default.
    /// </summary>
    public enum ApiPreference
    {
        WebApi,
        Soap
    }
}
