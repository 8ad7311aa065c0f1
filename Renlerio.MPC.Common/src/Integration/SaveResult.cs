/*
 * Carries the outcome of a save: a success flag, the line item id, the saved XML and the
 * integrator context, plus a configurator response that callers may set afterwards. Success builds
 * a new result on each call, while Failure is one shared instance with line item id -1.
 */
using Renlerio.Common.Configurator;

namespace Renlerio.MPC.Common.Integration
{
    public class SaveResult
    {
        protected SaveResult(bool isSuccessful, int lineItemId, string configurationXml, WebIntegratorContext integratorContext)
        {
            IsSuccessful = isSuccessful;
            LineItemId = lineItemId;
            ConfigurationXml = configurationXml;
            IntegratorContext = integratorContext;
        }

        public static SaveResult Success(int lineItemId, string configurationXml = null, WebIntegratorContext integratorContext = null)
        {
            return new SaveResult(true, lineItemId, configurationXml, integratorContext);
        }

        /// <summary>
        /// This is a single shared instance, so a ConfigResponse set on it is visible to every
        /// caller that receives Failure.
        /// </summary>
        public static SaveResult Failure { get; } = new SaveResult(isSuccessful: false, lineItemId: -1, configurationXml: null, integratorContext: null);

        /// <summary>
        /// Protected setters let subclasses change success and context after construction.
        /// </summary>
        public bool IsSuccessful { get; protected set; }

        public int LineItemId { get; }

        public string ConfigurationXml { get; }

        public ConfiguratorResponseBase ConfigResponse { get; set; }

        public WebIntegratorContext IntegratorContext { get; protected set; }
    }
}
