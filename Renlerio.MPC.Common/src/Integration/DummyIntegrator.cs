/*
 * No-op integrator that grants full control and an unlimited license, loads no configuration, and
 * reports every save as successful without storing anything.
 */
using Renlerio.Common;
using Renlerio.Common.Security;

namespace Renlerio.MPC.Common.Integration
{
    public class DummyIntegrator : IWebIntegrator3, IBasicIntegration
    {
        public DummyIntegrator()
        {
            // Extension is get-only, so the DummyExtension set here is the one every caller sees.
            Extension = new DummyExtension();
        }

        public void Dispose() { }

        #region IWebIntegrator3 Implementation
        public WebIntegratorContext AcquireContext()
        {
            // UserAccess is read through the explicit IBasicIntegration member, so both interfaces
            // report the same FullControl value.
            return new WebIntegratorContext
            {
                License = LicenseInfo.Unlimited,
                UserAccess = ((IBasicIntegration)this).GetUserAccess()
            };
        }

        public string LoadConfiguration()
        {
            // Null means no stored configuration; the XML passed to SaveConfiguration is
            // discarded.
            return null;
        }

        public bool SaveConfiguration(string xmlConfiguration, SaveContext saveContext)
        {
            return true;
        }
        #endregion

        #region IWebIntegratorBase Implementation
        public WebIntegratorExtensionBase Extension { get; }
        #endregion

        #region IBasicIntegration Implementation
        /// <summary>
        /// This explicit implementation is reachable only through an IBasicIntegration reference,
        /// as AcquireContext uses it.
        /// </summary>
        UserAccess IBasicIntegration.GetUserAccess()
        {
            return UserAccess.FullControl;
        }

        string IBasicIntegration.GetConfigurationXml()
        {
            return null;
        }

        bool IBasicIntegration.SaveConfigurationXml(string xml)
        {
            return true;
        }
        #endregion
    }
}
