/*
 * Update response of type "newPage" that also reports, as text, the current configuration step
 * read from the user state at construction.
 */
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class NewPageConfiguratorResponse : UpdateConfiguratorResponse
    {
        public NewPageConfiguratorResponse() 
            : base("newPage")
        {
            var userState = UserState.Get(true);
            var step = userState?.GetCurrentStep(null);
            ConfigStep = step.ToString();
        }

        #region Properties

        [JsonProperty("configStep")]
        public string ConfigStep { get; set; }

        #endregion
    }
}
