/*
 * Wraps the RenlerioConfiguration web-service client to read, save and delete configuration XML by
 * object type and id. The constructor fixes the endpoint from the object type: the quotation
 * service for Quotation and the order service for every other type. Read errors are rethrown,
 * while save and delete errors are logged and reported as false. Disposing the proxy disposes the
 * client.
 */
using System;
using System.Net;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.WebService;

namespace Renlerio.MSAx.Core
{
    public class AxRenlerioConfigurationServiceProxy : IDisposable
    {
        private readonly RenlerioConfiguration _svc;

        public AxRenlerioConfigurationServiceProxy(AxIdentifier axIdentifier, NetworkCredential credentials, MSAxConfigurableType objectType)
        {
            _svc = new RenlerioConfiguration()
            {
                Url = objectType == MSAxConfigurableType.Quotation 
                    ? axIdentifier.GetWebServiceUrl("RenlerioQuotationService") 
                    : axIdentifier.GetWebServiceUrl("RenlerioOrderService"),
                Credentials = credentials
            };
        }

        /// <summary>
        /// The type passed here only goes into the request; the endpoint was already chosen from
        /// the type given to the constructor.
        /// </summary>
        public string LoadConfigurationXml(MSAxConfigurableType objectTypeId, string objectId)
        {
            string rv = null;
            try
            {
                var xmlConf = string.Empty;
                // ReadConfig fills xmlConf through the ref parameter, and the enum goes over the
                // wire as its integer value.
                _svc.ReadConfig((int)objectTypeId, objectId, ref xmlConf);
                // An empty or unfilled result leaves rv null, so callers see null both when
                // nothing is stored and when an empty string comes back.
                if (!string.IsNullOrEmpty(xmlConf))
                    rv = xmlConf;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rv;
        }

        public bool SaveConfigurationXml(MSAxConfigurableType objectTypeId, string objectId, string configurationXml)
        {
            try
            {
                _svc.SaveConfig((int)objectTypeId, objectId, configurationXml);
                return true;
            }
            catch (Exception ex)
            {
                // The log keeps the full XML, and a null document is written as "(null)" rather
                // than left blank.
                Log.WriteException(ex, string.Format("Configuration failed to save (type={0}, id={1}):\n\n{2}", (int)objectTypeId, objectId, configurationXml ?? "(null)"));
                return false;
            }
        }

        public bool DeleteConfiguration(MSAxConfigurableType objectTypeId, string objectId)
        {
            try
            {
                _svc.DeleteConfig((int) objectTypeId, objectId);
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged with type and id and turned into false, so callers must
                // check the return value.
                Log.WriteException(ex, string.Format("Failed to delete configuration (type={0}, id={1})",
                    (int) objectTypeId, objectId));
                return false;
            }
        }

        public void Dispose()
        {
            // Releases the underlying client; the proxy should not be used after this.
            _svc.Dispose();
        }
    }
}
