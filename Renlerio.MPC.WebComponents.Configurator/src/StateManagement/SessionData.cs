using Renlerio.MPC.Common.Utility;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WebComponents.Configurator.StateManagement
{
	/// <summary>
	/// Contains session data collected from the Request object of the current session.
	/// </summary>
	internal sealed class SessionData 
	{
		#region Properties

        /// <summary>
        /// Gets or sets the option related to quick view configuration in a hosted scenario, such that
        /// options such as catalog code/alt code, features, and other base configuration info can be
        /// populated ahead of configurator view/demand.
        /// </summary>
        internal string QuickViewConfiguration { get; set; }

		#endregion
	}
}
