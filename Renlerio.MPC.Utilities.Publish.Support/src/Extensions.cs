/*
 * Extension methods that turn service results into this library's own types.
 * GetIntegrationInfoResults becomes a CRM, NetSuite, AX, NAV or Salesforce identifier,
 * PublishedData becomes a PublishSetInfo, and queue or publish responses become a
 * PublisherServiceOperationStatus. Each method reads only its source object and builds a new
 * instance, with no shared state.
 */
using System;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.MPC.WinApps.Common.Services;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal static partial class Extensions
    {
        internal static CrmConfiguratorIdentifier ToCrmIdentifier(this GetIntegrationInfoResults integrationInfo)
        {
            // The version text goes through ToEnumValue with MSCrmVersion.Unknown as its second
            // argument, and the organization name is wrapped in its own identifier type.
            return new CrmConfiguratorIdentifier(integrationInfo.CrmVersion.ToEnumValue(MSCrmVersion.Unknown),
                integrationInfo.CrmUrl, integrationInfo.ConfiguratorUrl, new CrmOrganizationIdentifier(integrationInfo.CrmOrgName));
        }

        internal static NetSuiteIdentifier ToNetSuiteIdentifier(this GetIntegrationInfoResults integrationInfo)
        {
            // Three constructor slots are left null, and the configurator URL is set through the
            // object initializer rather than the constructor.
            return new NetSuiteIdentifier(integrationInfo.NetSuiteVersion.ToEnumValue(NsVersion.NetSuite2008_2), integrationInfo.NetSuiteAccount, null, null,
                integrationInfo.NetSuiteIsSandbox, integrationInfo.NetSuiteIsBeta, null) { ConfiguratorRootUrl = integrationInfo.ConfiguratorUrl };
        }

        internal static AxIdentifier ToMSAxIdentifier(this GetIntegrationInfoResults integrationInfo)
        {
            var axid = AxIdentifier.FromURL(integrationInfo.MSAxVersion.ToEnumValue(MSAxVersion.AxUnknown),
                integrationInfo.MSAxUrl, integrationInfo.MSAxNetTcpPort, String.Empty, integrationInfo.OAuthClientId, integrationInfo.OAuthUri);
            // FromURL takes no configurator URL, so it is assigned on the returned instance before
            // that instance is handed back.
            axid.ConfiguratorRootUrl = integrationInfo.ConfiguratorUrl;
            return axid;
        }

        internal static NavIdentifier ToMSNavIdentifier(this GetIntegrationInfoResults integrationInfo)
        {
            // Unlike the other converters, this one parses the NAV version with
            // NavIdentifier.GetNavVersionFromString and sets no configurator root URL.
            return NavIdentifier.FromURL(NavIdentifier.GetNavVersionFromString(integrationInfo.NavVersion), integrationInfo.NavUrl,
                new NavCompanyIdentifier(integrationInfo.NavCompany));
        }
        
        internal static SalesforceIdentifier ToSalesforceIdentifier(this GetIntegrationInfoResults integrationInfo)
        {
            return new SalesforceIdentifier(integrationInfo.SalesforceVersion, null, integrationInfo.SalesforceAppId, integrationInfo.SalesforceAppSecret,
                null, integrationInfo.SalesforceIsSandbox) { ConfiguratorRootUrl = integrationInfo.ConfiguratorUrl };
        }
        
        internal static PublishSetInfo ToPublishSetInfo(this PublishedData pubData)
        {
            // Fields map by position: PublishedFrom becomes the machine name and SourceDbName the
            // source database, which the PublishSetInfo constructor also masks.
            return new PublishSetInfo(pubData.PublishSetId, pubData.Name, pubData.DatePublished, pubData.PublishedBy,
                pubData.PublishedFrom, pubData.PublishRequired, pubData.SourceDbName);
        }

        /// <summary>
        /// Creates a new instance of <see cref="PublisherServiceOperationStatus"/> from the given 
        /// <paramref name="publishResponse"/> instance.
        /// </summary>
        public static PublisherServiceOperationStatus ToPublisherServiceOperationStatus(this OperationStatus publishResponse)
        {
            var res = new PublisherServiceOperationStatus { QueuePosition = publishResponse.QueuePosition };
            // With no request in progress, PreviousQueuedDateTime keeps its default value;
            // GetStatusText only prints it when QueuePosition is above 1.
            if (publishResponse.RequestBeingProcessed != null)
                res.PreviousQueuedDateTime = publishResponse.RequestBeingProcessed.QueuedDateTime.ToLocalTime();
            return res;
        }

        /// <summary>
        /// Creates a new instance of <see cref="PublisherServiceOperationStatus"/> from the given 
        /// <paramref name="publishResponse"/> instance.
        /// </summary>
        public static PublisherServiceOperationStatus ToPublisherServiceOperationStatus(this PublishResult publishResponse)
        {
            // A PublishResult always maps to position 0, which GetStatusText reports as starting
            // immediately.
            return new PublisherServiceOperationStatus { QueuePosition = 0 };
        }
    }
}
