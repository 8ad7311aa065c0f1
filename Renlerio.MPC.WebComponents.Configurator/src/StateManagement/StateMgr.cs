using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.Utility;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.StateManagement
{
    /// <summary>
    /// Stores and retrieves Renlerio specific state variables
    /// </summary>
    public static class StateMgr
    {
        #region Properties

        /// <summary>
        /// Gets or sets the string that contains the quick view configuration. For more information, see 
        /// <see cref="SessionData.QuickViewConfiguration"/>.
        /// </summary>
        /// <value>The quick view configuration.</value>
        public static string QuickViewConfiguration
        {
            // Each access goes through session state, so this throws InvalidOperationException
            // outside a request or when session state is off.
            get { return StateMgrHelper.GetSessionData().QuickViewConfiguration; }
            // Setting the value creates the session data on first use.
            set { StateMgrHelper.GetSessionData().QuickViewConfiguration = value; }
        }

        #endregion
    }
}
