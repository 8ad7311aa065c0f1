using System;

namespace Renlerio.MPC.Common.TargetSite
{
    /// <summary>
    /// Flags used to control the behavior when a TargetSite is initialized via 
    /// http request site identifier query string value.
    /// </summary>
    [Flags]
    public enum TargetSiteFlag
    {
        /// <summary>
        /// The control will operate directly using the sites defined in SiteManifest.  
        /// For internal (test, qa, live, etc.) configurators leave this set as it is.
        /// </summary>
        Direct = 1,

        /// <summary>
        /// The control will operate on the site option being provided in some
        /// way from within the parent page.  This value is used for embedded use.
        /// </summary>
        PublisherService = 2,
        /// <summary>
        /// -1 has every bit set, so it matches Direct, PublisherService and any flag added later.
        /// </summary>
        All = -1
    };
}
