/*
 * Describes the outcome of loading configuration. LoadResult holds only the success flag and the
 * integrator context. FullXmlLoadResult adds the loaded XML and optional configuration-set
 * metadata, and checks that XML lazily the first time IsValidConfigurationXml is read, caching the
 * answer.
 */
using Renlerio.Common.Configurator;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.Common.Integration
{
    public class LoadResult
    {
        protected internal LoadResult(bool isSuccessful, WebIntegratorContext integratorContext)
        {
            IsSuccessful = isSuccessful;
            IntegratorContext = integratorContext;
        }

        /// <summary>
        /// A failure may still carry a context.
        /// </summary>
        public static LoadResult Failure(WebIntegratorContext context = null)
        {
            return new LoadResult(false, context);
        }

        public bool IsSuccessful { get; }

        public WebIntegratorContext IntegratorContext { get; }
    }

    public class FullXmlLoadResult : LoadResult
    {
        /// <summary>
        /// Null or empty XML counts as valid. Otherwise the first child of the root must be named
        /// mpcconfiguration and must contain at least one lineitem carrying id, seriesid and
        /// modelid attributes. A wrong root name or unparsable XML is logged and returns false.
        /// Example: &lt;mpcconfiguration&gt;&lt;lineitem id="1" seriesid="a"
        /// modelid="b"/&gt;&lt;/mpcconfiguration&gt; passes, but the same lineitem without modelid
        /// gives a count of 0 and fails.
        /// </summary>
        private bool isValidConfiguration(string xmlConfiguration)
        {
            if (string.IsNullOrEmpty(xmlConfiguration))
                return true;

            bool validXml = false;
            try
            {
                var navigator = XmlCommon.GetNavigator(xmlConfiguration);

                navigator.MoveToRoot();
                navigator.MoveToFirstChild();

                if ("mpcconfiguration" != navigator.Name)
                    Log.WriteError(string.Format("Invalid configuration XML loaded in integrator; {0}; reinitializing.", "incorrect XML"));
                else
                {
                    var res = navigator.Select("/mpcconfiguration/lineitem[@id][@seriesid][@modelid]");
                    validXml = res.Count > 0;
                }
            }
            catch (System.Exception fail)
            {
                Log.WriteException(fail, string.Format("Invalid configuration XML loaded in integrator; {0}; reinitializing.", "invalid XML"));
            }

            return validXml;
        }

        /// <summary>
        /// Null until IsValidConfigurationXml is first read; after that it holds the cached check
        /// result.
        /// </summary>
        private System.Nullable<bool> _isValidXml;
        private FullXmlLoadResult(bool isSuccessful, WebIntegratorContext integratorContext, string configurationXml, IConfigurationSetMetadata configurationSetMetadata)
            : base(isSuccessful, integratorContext)
        {
            ConfigurationXml = configurationXml;
            LoadedSetMetadata = configurationSetMetadata;
        }

        public static FullXmlLoadResult Success(WebIntegratorContext integratorContext, string configurationXml = null)
        {
            return new FullXmlLoadResult(true, integratorContext, configurationXml, null);
        }

        public static FullXmlLoadResult Success(WebIntegratorContext integratorContext, string configurationXml, IConfigurationSetMetadata configSetMetadata)
            => new FullXmlLoadResult(true, integratorContext, configurationXml, configSetMetadata);

        /// <summary>
        /// The assignment inside ?? runs the check on the first read only; later reads return the
        /// stored value.
        /// </summary>
        public bool IsValidConfigurationXml => (_isValidXml ?? (_isValidXml = isValidConfiguration(ConfigurationXml))).Value;

        public string ConfigurationXml { get; }

        /// <summary>
        /// The internal setter lets this assembly attach metadata after construction.
        /// </summary>
        public IConfigurationSetMetadata LoadedSetMetadata { get; internal set; }
    }
}
