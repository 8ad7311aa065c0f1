namespace Renlerio.MPC.Common.StateManagement
{
    public enum WebConfiguratorInteractionMode
    {
        /// <summary>
        /// Decides whether the next session is started by the service or by an API call.
        /// </summary>
        Standard, // service begins creation of next session
        WebService, // next session is created by api call
        Redirection, // the host redirects to the configurator, which retrieves the configuration itself
    }
}
