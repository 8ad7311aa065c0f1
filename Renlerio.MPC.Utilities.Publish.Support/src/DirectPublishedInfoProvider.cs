/*
 * Supplies publish-target information by querying the target database directly, with no publisher
 * service in between. The constructor resolves the database credentials once. Load then uses them
 * to read the published publish sets, the license info, the database name and its version. The
 * getters return what Load stored, so they yield null until Load has run.
 */
using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.Integration;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class DirectPublishedInfoProvider : IPublishedInfoProvider
    {
        readonly DatabaseCredentials _dbCreds;
        PublishSetInfo[] _pubSetInfos;
        PublishedLicenseInfo _pubLicInfo;

        public DirectPublishedInfoProvider(TargetSite targetSite)
        {
            try
            {
                // Copied first so the catch can tell whether the site's own credentials were
                // obtained before the destination lookup failed; the next line replaces them.
                _dbCreds = targetSite.CopyDatabaseCredentials();
                _dbCreds = targetSite.GetTargetSiteDestination().CopyDatabaseCredentials();
            }
            catch (System.Exception x)
            {
                throw new System.Exception(_dbCreds != null
                    ? string.Format("Successfully connected to database [{0}], but unable to identify target database:  {1}", TargetDbName, x.Message)
                    : string.Format("Unable to identify target database:  {0}", x.Message), x);
            }
        }
        /// <summary>
        /// Reads only the credentials set by the constructor, so it works before Load.
        /// </summary>
        public string LoadingText { get { return string.Format("Connecting to database [{0}]...", _dbCreds.Database); } }
        public bool RequiresIntegrationCredentials { get { return false; } }

        public void Load()
        {
            _pubSetInfos = PublishSetInfo.GetPublishedPublishSets(_dbCreds, null);
            _pubLicInfo = PublishedLicenseInfo.GetPublishedLicenseInfo(_dbCreds);
            TargetDbName = _dbCreds != null ? _dbCreds.Database : "- undetermined -";
            TargetDbVersion = DataUtil.GetDatabaseVersion(_dbCreds);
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
