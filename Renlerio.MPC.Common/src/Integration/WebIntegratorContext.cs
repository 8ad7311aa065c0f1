/*
 * Holds the settings a host hands to the web integrator: who the user is and what they may do,
 * their locale, their extension functions, model constraints and securables. The constructor fills
 * in defaults; the deprecated members stay settable but are flagged obsolete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Security;
using Renlerio.MPC.Common.CustomFunctions;

namespace Renlerio.MPC.Common.Integration;

public class WebIntegratorContext
{
    #region Construction
    /// <summary>
    /// Class constructor
    /// </summary>
    public WebIntegratorContext()
    {
        XmlContext = null;
        #pragma warning disable CS0618 // Deprecated property warning
        UserAccess = UserAccess.FullControl;
        // An empty array rather than null, so readers of the deprecated property can enumerate it
        // without a null check.
        CustomFunctions = new CustomFunctionBase[0];
        #pragma warning restore CS0618 // Deprecated property warning
        CustomFunctionBuilder = new WebIntegratorFunctionBuilder();
        // The server's local zone is used until the host supplies the user's own.
        UserTimeZone = TimeZoneInfo.Local;
        UserId = null;
        FormattingCulture = null;
        AllowUserToOverrideDate = false;
    }
    #endregion // Construction

    public string XmlContext { get; set; }

    /// <summary>
    /// Deprecated; a reference is still available to determine if the value is being set, but it will not be used to
    /// determine data context.
    /// </summary>
    [Obsolete("Support for the DataContext property has been removed; the configurator will rely solely on the settings its configuration file.", false)]
    public DataContext DataContext { get; set; }

    public string UserId { get; set; }

    public UserAccess UserAccess { get; set; }

    public LicenseInfo License { get; set; }

    [Obsolete("The CustomFunctions property has been deprecated and will be removed in a future version.  Instead of returning an array of functions, you should return a derived instance of a WebIntegratorFunctionBuilder via the CustomFunctionBuilder property.", false)]
    public CustomFunctionBase[] CustomFunctions { get; set; }

    public WebIntegratorFunctionBuilder CustomFunctionBuilder { get; set; }

    public TimeZoneInfo UserTimeZone { get; set; }

    public CultureInfo FormattingCulture { get; set; }

    private SeriesModelConstraints _constraints = null;
    public SeriesModelConstraints Constraints
    {
        // Created on first read. Setting null makes the next read create a new instance, so the
        // getter never returns null.
        get { return _constraints ?? (_constraints = new SeriesModelConstraints()); }
        set { _constraints = value; }
    }

    private readonly List<TypedSecurableId> _secIds = new List<TypedSecurableId>();
    public void AddSecurable(TypedSecurableId sec)
    {
        _secIds.Add(sec);
    }

    public IEnumerable<TypedSecurableId> EnumSecIds()
    {
        // Returns the live list: securables added later appear in enumerations not yet started,
        // and adding one during an enumeration throws.
        return _secIds;
    }

    public ModelChangeBehavior OverrideModelChangeBehavior { get; set; }

    /// <summary>
    /// Allows the User to override the configurator date using setConfiguratorDate
    /// </summary>
   public bool AllowUserToOverrideDate { get; set; }

}
