/*
 * Supplies publish-target information through the publisher service, using credentials built from
 * the target site in the constructor. Load fetches the publish sets, target database name, version
 * and license info in one call; until it runs, the getters return null.
 */
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.WinApps.Common.Utility;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class ServicePublishedInfoProvider : IPublishedInfoProvider
    {
        readonly PublisherServiceCredentials _pubService;
        PublishSetInfo[] _pubSetInfos;
        PublishedLicenseInfo _pubLicInfo;

        public ServicePublishedInfoProvider(TargetSite targetSite)
        {
            _pubService = PubServiceUtil.CredsFromTargetSite(targetSite);
        }

        public string LoadingText { get { return "Connecting to publisher service..."; } }
        /// <summary>
        /// Reports true, whereas the direct database provider reports false.
        /// </summary>
        public bool RequiresIntegrationCredentials { get { return true; } }

        public void Load()
        {
             string targetDbName;
             string targetDbVersion;

            // The publish sets and license info go straight into the fields; name and version pass
            // through locals because properties cannot be out arguments.
            PubServiceUtil.RetrievePublishedInfo(_pubService, out _pubSetInfos, out targetDbName, out targetDbVersion,
                out _pubLicInfo);

            TargetDbName = targetDbName;
            TargetDbVersion = targetDbVersion;
        }

        public PublishSetInfo[] GetPublishSets()
        {
            return _pubSetInfos;
        }

        public PublishedLicenseInfo LicenseInfo
        {
            get { return _pubLicInfo; }
        }

        public string TargetDbName { get; private set; }
        public string TargetDbVersion { get; private set; }
    }
}
