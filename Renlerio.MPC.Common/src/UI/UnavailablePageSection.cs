using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.UI
{
    /// <summary>
    /// Represents the Unavailable page section of the <see cref="UIDefn"/>.
    /// </summary>
    public sealed class UnavailablePageSection : UIDefnPageSectionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnavailablePageSection"/> class.
        /// </summary>
        /// <param name="uiDefn">The <see cref="UIDefn"/>.</param>
        public UnavailablePageSection(UIDefn uiDefn)
            : base(uiDefn, SeriesIdentifier.Unspecified)
        {
        }
    }
}
