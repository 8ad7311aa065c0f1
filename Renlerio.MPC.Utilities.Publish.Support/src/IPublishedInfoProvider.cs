/*
 * Gives callers the published publish sets, target database name and version, and license details,
 * with a Load step and credential requirement.
 */
namespace Renlerio.MPC.Utilities.Publish.Support {
    public interface IPublishedInfoProvider {
        string LoadingText {get;}
        bool RequiresIntegrationCredentials { get; }
        void Load();
        PublishSetInfo[] GetPublishSets();
        string TargetDbName { get; }
        string TargetDbVersion { get; }
        PublishedLicenseInfo LicenseInfo { get; }
    }
}
