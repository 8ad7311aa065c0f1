/*
 * Decides where site resource files belong in a publish, and checks which files may be uploaded or
 * deleted. It also builds reference URLs and search patterns, and wraps each operation of a remote
 * publisher service in one method. Each service method opens a PublishClient through
 * createServiceClient, fills in a request, makes a single call and disposes the client before
 * returning. Most requests also carry the host system account name and password, encrypted with
 * StringEncryptor. createServiceClient picks a basic-auth or context binding from the credentials,
 * and it can replace the process-wide default web proxy, so this state is shared by every client
 * built later.
 */
namespace Renlerio.MPC.Utilities.Publish.Support
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text.RegularExpressions;
    using Renlerio.Common.Configuration;
    using Renlerio.Common.Network;
    using Renlerio.Common.Utility;
    using Renlerio.Common.Web;
    using Renlerio.MPC.Common.Integration;
    using Renlerio.MPC.Common.Picker;
    using Renlerio.MPC.WinApps.Common.Services;
    using Renlerio.MPC.Utilities.Publish.Support;
    using Renlerio.MPC.Common.Utility;
    using Renlerio.Core.Utility;

    /// <summary>
    /// Stateless helpers. The path methods work only on file names, and the service methods take a
    /// PublisherServiceCredentials, which CredsFromTargetSite can build from a TargetSite.
    /// </summary>
    public static class PubServiceUtil
    {
        /// <summary>
        /// Bit flags that EnumFilePatterns tests one by one, each bit turning on one group of
        /// search patterns. The combined values are bitwise ORs: AllStrings = 1 | 1024 = 1025,
        /// AllUserFiles = 1 + 2 + … + 512 = 1023, and All = 1023 | 1024 | 2048 = 4095.
        /// </summary>
        [Flags]
        public enum IncludeFilePattern
        {
            None = 0,
            UserStrings = 1,
            UserConfig = 2,
            UserImages = 4,
            UserStyles = 8,
            UserTransforms = 16,
            UserScripts = 32,
            UserDocuments = 64,
            UserPages = 128,
            UserHandlers = 256,
            UserControls = 512,
            ServerStrings = 1024,
            SettingsConfig = 2048,
            AllStrings = UserStrings | ServerStrings,
            AllUserFiles = UserStrings | UserConfig | UserImages | UserStyles | UserTransforms | UserScripts | UserDocuments | UserPages | UserHandlers | UserControls,
            All = AllUserFiles | ServerStrings | SettingsConfig,
        }

        /// <summary>
        /// Extensions IsValidForUpload accepts on extension alone; they are the same extensions
        /// GetTargetFileFolder and GetReferenceUrl map to resource subfolders. ".config" is left
        /// out on purpose, because config files are accepted only by the name rules in
        /// IsValidForUpload.
        /// </summary>
        private static readonly string[] _allowedFileUploadExtensions = new[]
        {
            ".gif", ".png", ".jpg", ".jpeg", ".svg",
            ".css",
            ".xsl", ".xslt",
            ".pdf",
            ".js",
            ".aspx", ".html",
            ".ashx",
            ".ascx",
        };

        public const string RenlerioHostSuffix = ".hosted.example";

        /// <summary>
        /// Determines appropriate subfolder to publish file to.
        /// </summary>
        public static string GetTargetFileFolder(string fileName)
        {
            // Stays null for a blank name, an unlisted extension, or a ".config" file that matches
            // none of the three config rules, so callers must handle null.
            string result = null;
            if (!String.IsNullOrWhiteSpace(fileName))
            {
                fileName = Path.GetFileName(fileName);  // strip any folder name from the filepath - only interested in the actual filename
                string fileBaseName = Path.GetFileNameWithoutExtension(fileName);
                string extension = Path.GetExtension(fileName);
                // Config files are sorted by name, not by extension, into three places: settings
                // at the publish root, base string tables under configurator\serverfiles, and user
                // string tables or picker configs under site\resources.
                if (extension.IsEqualTo(".config"))
                {
                    // Compares the base name, so "settings.config" maps to the bare file name and
                    // is published at the root with no subfolder.
                    if (fileBaseName.IsEqualTo("settings"))
                    {
                        result = fileName;
                    }
                    else if (StringExt.StartsWith(fileName, "strings.base."))
                    {
                        result = Path.Combine("configurator", "serverfiles", fileName);
                    }
                    else if (StringExt.StartsWith(fileBaseName, "strings.") || PickerConfigUtil.EnumKnownConfigFileNames().Any(x => x.IsEqualTo(fileName)))  // user's string table and/or picker config file??
                    {
                        result = Path.Combine("site", "resources", fileName);
                    }
                }
                else if (extension.IsEqualTo(".gif") || extension.IsEqualTo(".png") || extension.IsEqualTo(".jpg") || extension.IsEqualTo(".jpeg") || extension.IsEqualTo(".svg"))
                {
                    // Every branch from here on keeps the bare file name, so "C:\work\logo.png"
                    // becomes site\resources\images\logo.png, with Path.Combine's platform
                    // separator.
                    result = Path.Combine("site", "resources", "images", fileName);
                }
                else if (extension.IsEqualTo(".css"))
                {
                    result = Path.Combine("site", "resources", "styles", fileName);
                }
                else if (extension.IsEqualTo(".xsl") || extension.IsEqualTo(".xslt"))
                {
                    result = Path.Combine("site", "resources", "transforms", fileName);
                }
                else if (extension.IsEqualTo(".pdf"))
                {
                    result = Path.Combine("site", "resources", "documents", fileName);
                }
                else if (extension.IsEqualTo(".js"))
                {
                    result = Path.Combine("site", "resources", "scripts", fileName);
                }
                else if (extension.IsEqualTo(".aspx") || extension.IsEqualTo(".html"))
                {
                    result = Path.Combine("site", "resources", "pages", fileName);
                }
                else if (extension.IsEqualTo(".ashx"))
                {
                    result = Path.Combine("site", "resources", "handlers", fileName);
                }
                else if (extension.IsEqualTo(".ascx"))
                {
                    result = Path.Combine("site", "resources", "controls", fileName);
                }
            }
            return result;
        }

        /// <summary>
        /// Checks only a literal backslash-separated prefix. A path built with forward slashes, and
        /// the root settings.config or configurator\serverfiles paths that GetTargetFileFolder can
        /// return, all give false.
        /// </summary>
        public static bool IsValidForDelete(string fileName)
        {
            return StringExt.StartsWith(fileName, @"site\resources\");  // only files in sub-folders of site\resources are retrievable
        }

        public static bool IsValidForUpload(string fileName)
        {
            // Accepted if any one rule holds: an allowed extension, a known picker config name,
            // settings.config, or a user string table. The regexes are unanchored and ignore case,
            // so "strings.fr.config" passes while "strings.base.fr.config" is refused by the
            // second pattern.
            return Path.GetExtension(fileName).IsEqualToAny(_allowedFileUploadExtensions)
                || fileName.IsEqualToAny(PickerConfigUtil.EnumKnownConfigFileNames())
                || fileName.IsEqualTo("settings.config")
                || (Regex.IsMatch(fileName, @"strings\..*\.config", RegexOptions.IgnoreCase | RegexOptions.Singleline) && !Regex.IsMatch(fileName, @"strings\.base\..*config", RegexOptions.IgnoreCase | RegexOptions.Singleline));
        }

        public static string GetReferenceUrl(string fileName)
        {
            // Null for a blank name or any extension with no mapping, which includes every
            // ".config" file, since those have no reference URL.
            string result = null;
            if (!String.IsNullOrWhiteSpace(fileName))
            {
                string name = Path.GetFileName(fileName);   // strip any folder name from the filepath - only interested in the actual filename
                string extension = Path.GetExtension(fileName);
                // The extension is taken from the full path but only the bare file name is
                // URL-encoded into the reference, e.g. "img\a b.png" gives
                // "/renlerio/site/resources/images/a%20b.png".
                if (extension.IsEqualToAny(new[] { ".gif", ".png", ".jpg", ".jpeg", ".svg" }))
                {
                    result = "/renlerio/site/resources/images/" + WebCommon.UrlPathEncode(name);
                }
                else if (extension.IsEqualTo(".css"))
                {
                    result = "/renlerio/site/resources/styles/" + WebCommon.UrlPathEncode(name);
                }
                else if (extension.IsEqualTo(".js"))
                {
                    result = "/renlerio/site/resources/scripts/" + WebCommon.UrlPathEncode(name);
                }
                else if (extension.IsEqualToAny(new[] { ".xsl", ".xslt" }))
                {
                    result = "/renlerio/site/resources/transforms/" + WebCommon.UrlPathEncode(name);
                }
                else if (extension.IsEqualTo(".pdf"))
                {
                    result = "/renlerio/site/resources/documents/" + WebCommon.UrlPathEncode(name);
                }
                else if (extension.IsEqualToAny(new[] { ".aspx", ".html" }))
                {
                    result = "/renlerio/site/resources/pages/" + WebCommon.UrlPathEncode(name);
                }
                else if (extension.IsEqualTo(".ashx"))
                {
                    result = "/renlerio/site/resources/handlers/" + WebCommon.UrlPathEncode(name);
                }
                else if (extension.IsEqualTo(".ascx"))
                {
                    result = "/renlerio/site/resources/controls/" + WebCommon.UrlPathEncode(name);
                }
            }
            return result;
        }

        /// <summary>
        /// A lazy iterator: nothing runs, including the picker config lookup, until the caller
        /// enumerates. None yields nothing, and the default All yields every pattern, settings
        /// first and then server strings, then user files in the order below.
        /// </summary>
        public static IEnumerable<string> EnumFilePatterns(IncludeFilePattern include = IncludeFilePattern.All)
        {
            if (include.HasFlag(IncludeFilePattern.SettingsConfig))
            {
                yield return "settings.config";
            }
            if (include.HasFlag(IncludeFilePattern.ServerStrings))
            {
                // Yields a wildcard path relative to the site root. It matches the folder
                // GetTargetFileFolder uses for base string tables, so files found by these
                // patterns go back to the same place.
                yield return Path.Combine("configurator", "serverfiles", "strings.*.config");
            }

            // Everything below is relative to site\resources, the same root GetTargetFileFolder
            // and IsValidForDelete use for user files.
            var rootPath = Path.Combine("site", "resources");
            if (include.HasFlag(IncludeFilePattern.UserStrings))
            {
                yield return Path.Combine(rootPath, "strings.*.config");
            }
            if (include.HasFlag(IncludeFilePattern.UserConfig))
            {
                // Picker configs are exact names, not wildcards, so this group yields one entry
                // per known config file name.
                foreach (string fileName in PickerConfigUtil.EnumKnownConfigFileNames())
                {
                    yield return Path.Combine(rootPath, fileName);
                }
            }
            if (include.HasFlag(IncludeFilePattern.UserImages))
            {
                yield return Path.Combine(rootPath, "images", "*.gif");
                yield return Path.Combine(rootPath, "images", "*.png");
                yield return Path.Combine(rootPath, "images", "*.jpg");
                yield return Path.Combine(rootPath, "images", "*.jpeg");
                yield return Path.Combine(rootPath, "images", "*.svg");
            }
            if (include.HasFlag(IncludeFilePattern.UserStyles))
            {
                yield return Path.Combine(rootPath, "styles", "*.css");
            }
            if (include.HasFlag(IncludeFilePattern.UserTransforms))
            {
                yield return Path.Combine(rootPath, "transforms", "*.xsl");
                yield return Path.Combine(rootPath, "transforms", "*.xslt");
            }
            if (include.HasFlag(IncludeFilePattern.UserDocuments))
            {
                yield return Path.Combine(rootPath, "documents", "*.pdf");
            }
            if (include.HasFlag(IncludeFilePattern.UserScripts))
            {
                yield return Path.Combine(rootPath, "scripts", "*.js");
            }
            if (include.HasFlag(IncludeFilePattern.UserPages))
            {
                yield return Path.Combine(rootPath, "pages", "*.aspx");
                yield return Path.Combine(rootPath, "pages", "*.html");
            }
            if (include.HasFlag(IncludeFilePattern.UserHandlers))
            {
                yield return Path.Combine(rootPath, "handlers", "*.ashx");
            }
            if (include.HasFlag(IncludeFilePattern.UserControls))
            {
                yield return Path.Combine(rootPath, "controls", "*.ascx");
            }
        }

        /// <summary>
        /// Service credentials are built only when the site uses basic auth, and are otherwise
        /// null. The host system credential comes from the integration's ServiceCredential when the
        /// integration is one of the four types tested. Any other integration, or a null one,
        /// leaves it null.
        /// </summary>
        public static PublisherServiceCredentials CredsFromTargetSite(TargetSite targetSite)
        {
            // The auth type passed to the constructor below is chosen by the same flag, so Basic
            // always goes with non-null service credentials and Anonymous with null ones.
            NetworkCredential serviceCreds = targetSite.PubServiceUsesBasicAuth ? NetworkHelper.BuildCredentials(targetSite.PubServiceBasicAuthUserName, targetSite.PubServiceBasicAuthPassword) : null;
            NetworkCredential hostSystemCreds = null;
            var crmIntegration = targetSite.Integration as Renlerio.MPC.Common.Integration.MSCrm.MSCrmIntegration;
            if (crmIntegration != null)
            {
                hostSystemCreds = crmIntegration.ServiceCredential;
            }
            var netSuiteIntegration = targetSite.Integration as Renlerio.MPC.Common.Integration.NetSuite.NetSuiteIntegration;
            if (netSuiteIntegration != null)
            {
                hostSystemCreds = netSuiteIntegration.ServiceCredential;
            }
            var msAxIntegration = targetSite.Integration as Renlerio.MPC.Common.Integration.MSAx.MSAxIntegration;
            if (msAxIntegration != null)
            {
                hostSystemCreds = msAxIntegration.ServiceCredential;
            }
            var salesforceIntegration = targetSite.Integration as Renlerio.MPC.Common.Integration.Salesforce.SalesforceIntegration;
            if (salesforceIntegration != null)
            {
                hostSystemCreds = salesforceIntegration.ServiceCredential;
            }

            return new PublisherServiceCredentials(targetSite.PublisherServiceUrl, targetSite.PubServiceUsesBasicAuth ? PublisherServiceAuthType.Basic : PublisherServiceAuthType.Anonymous, serviceCreds, hostSystemCreds, targetSite.ProxyCredential);
        }

        public static string BuildServiceUrl(string baseUrl, string protocol)
        {
            return protocol + "://" + baseUrl + @"/renlerio.services/publisher";
        }

        /// <summary>
        /// The only call here that sends no host system credentials. It returns an identifier
        /// object whose type depends on the integration the service reports, so callers must check
        /// the type before using it.
        /// </summary>
        public static object RetrieveIdentifier(PublisherServiceCredentials pubService)
        {
            object jid = null;
            using (PublishClient client = createServiceClient(pubService))
            {
                GetIntegrationInfoResults results = client.GetIntegrationInfo();
                // An IntegrationType string that matches none of the five cases falls through the
                // switch, and the method returns null.
                switch (results.IntegrationType.ToEnumValue<HostIntegrationType>(default(HostIntegrationType), false))
                {
                    case HostIntegrationType.MSCRM: jid = results.ToCrmIdentifier(); break;
                    case HostIntegrationType.NetSuite: jid = results.ToNetSuiteIdentifier(); break;
                    case HostIntegrationType.MSAx: jid = results.ToMSAxIdentifier(); break;
                    case HostIntegrationType.MSNav: jid = results.ToMSNavIdentifier(); break;
                    case HostIntegrationType.Salesforce: jid = results.ToSalesforceIdentifier(); break;
                }
            }
            return jid;
        }

        public static void RetrievePublishedInfo(PublisherServiceCredentials pubService, out PublishSetInfo[] publishSets, out string dbName, out string dbVersion, out PublishedLicenseInfo licenseInfo)
        {
            using (PublishClient client = createServiceClient(pubService))
            {
                // The host account name and password are encrypted here for each request; the same
                // three fields are repeated in every request built below.
                GetPublishedInfoParameters request = new GetPublishedInfoParameters
                {
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                GetPublishedInfoResults publishedInfo = client.GetPublishedInfo(request);

                // Each published data entry from the service is converted into a PublishSetInfo,
                // keeping the service's order.
                publishSets = publishedInfo.PublishedData.Select(p => p.ToPublishSetInfo()).ToArray();
                dbName = publishedInfo.DatabaseName;
                dbVersion = publishedInfo.DatabaseVersion;
                var serviceLicenseInfo = publishedInfo.LicenseInfo;
                // When the service sends no license block, a placeholder is returned instead of
                // null: "Unknown…" as the licensee, 0 users and a null key. Callers therefore
                // always get an object.
                licenseInfo = serviceLicenseInfo != null ? new PublishedLicenseInfo(serviceLicenseInfo.LicensedTo, serviceLicenseInfo.UserCount, serviceLicenseInfo.LicenseKey) : new PublishedLicenseInfo("Unknown; license information not retrieved.", 0, null);
            }
        }

        /// <summary>
        /// Makes the same GetPublishedInfo call as RetrievePublishedInfo but keeps only the license
        /// part, with the same placeholder when none is returned.
        /// </summary>
        public static PublishedLicenseInfo RetrievePublishedLicenseInfo(PublisherServiceCredentials pubService)
        {
            using (PublishClient client = createServiceClient(pubService))
            {
                GetPublishedInfoParameters request = new GetPublishedInfoParameters
                {
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                GetPublishedInfoResults publishedInfo = client.GetPublishedInfo(request);
                var serviceLicenseInfo = publishedInfo.LicenseInfo;
                return serviceLicenseInfo != null ? new PublishedLicenseInfo(serviceLicenseInfo.LicensedTo, serviceLicenseInfo.UserCount, serviceLicenseInfo.LicenseKey) : new PublishedLicenseInfo("Unknown; license information not retrieved.", 0, null);
            }
        }

        /// <summary>
        /// Builds the credentials from the TargetSite itself, then returns the Message of the
        /// service's verification result unchanged.
        /// </summary>
        public static string ValidateTargetSite(TargetSite targetSite)
        {
            PublisherServiceCredentials pubService = PubServiceUtil.CredsFromTargetSite(targetSite);
            string result = null;
            using (PublishClient client = createServiceClient(pubService))
            {
                VerifyTargetSiteParameters request = new VerifyTargetSiteParameters
                {
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                var serviceResult = client.VerifyTargetSite(request);
                result = serviceResult.Message;
            }
            return result;
        }

        public static PublisherServiceOperationStatus UploadPublishArchive(PublisherServiceCredentials pubService, string archiveFilePath, string[] notificationRecipients, bool purgeAll)
        {
            // The archive is opened for read before the client is created, so a missing file
            // throws before any connection is made. Other readers may open it meanwhile, but
            // writers may not.
            using (FileStream archiveStream = new FileStream(archiveFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The file stream is placed in the request and read while the Publish call runs,
                // so both using blocks must enclose that call.
                using (PublishClient client = createServiceClient(pubService))
                {
                    PublishParameters request = new PublishParameters
                    {
                        PublishArchive = archiveStream,
                        PurgeAll = purgeAll,
                        NotificationRecipients = notificationRecipients,
                        UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                        ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                        ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                    };
                    // The service's response is turned into a PublisherServiceOperationStatus. The
                    // synchronous variant below returns the PublishResult unchanged instead.
                    return client.Publish(request).ToPublisherServiceOperationStatus();
                }
            }
        }

        /// <summary>
        /// Same request as UploadPublishArchive, but it calls PublishSynchronous and hands back
        /// that call's PublishResult.
        /// </summary>
        public static PublishResult UploadPublishArchiveSynchronous(PublisherServiceCredentials pubService, string archiveFilePath, string[] notificationRecipients, bool purgeAll)
        {
            using (FileStream archiveStream = new FileStream(archiveFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (PublishClient client = createServiceClient(pubService))
                {
                    PublishParameters request = new PublishParameters
                    {
                        PublishArchive = archiveStream,
                        PurgeAll = purgeAll,
                        NotificationRecipients = notificationRecipients,
                        UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                        ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                        ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                    };
                    return client.PublishSynchronous(request);
                }
            }
        }

        /// <summary>
        /// Asks the service to remove the publish set given by its Guid, passing purgeAll and the
        /// recipients through unchanged. The response is converted into a
        /// PublisherServiceOperationStatus.
        /// </summary>
        public static PublisherServiceOperationStatus Unpublish(PublisherServiceCredentials pubService, Guid publishSetGuid, string[] notificationRecipients, bool purgeAll)
        {
            using (PublishClient client = createServiceClient(pubService))
            {
                UnpublishParameters request = new UnpublishParameters
                {
                    PublishSetId = publishSetGuid,
                    PurgeAll = purgeAll,
                    NotificationRecipients = notificationRecipients,
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                return client.Unpublish(request).ToPublisherServiceOperationStatus();
            }
        }

        /// <summary>
        /// Same request as Unpublish, but it calls UnpublishSynchronous and returns its
        /// PublishResult unconverted.
        /// </summary>
        public static PublishResult UnpublishSynchronous(PublisherServiceCredentials pubService, Guid publishSetGuid, string[] notificationRecipients, bool purgeAll)
        {
            using (PublishClient client = createServiceClient(pubService))
            {
                UnpublishParameters request = new UnpublishParameters
                {
                    PublishSetId = publishSetGuid,
                    PurgeAll = purgeAll,
                    NotificationRecipients = notificationRecipients,
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                return client.UnpublishSynchronous(request);
            }
        }

        /// <summary>
        /// Returns null when the service reports a zero length or no log files. Otherwise it saves
        /// the returned stream as a new zip under SharedSettings.LogPath and returns that path.
        /// </summary>
        public static string GetLogs(PublisherServiceCredentials pubService)
        {
            using (PublishClient client = createServiceClient(pubService))
            {
                LogParameters parameters = new LogParameters
                {
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                GetLogsResults logs = client.GetLogs(parameters);
                if (logs.Length == 0 || logs.LogFileCount == 0)
                {
                    return null;
                }
                string logPath = getLogFileName(SharedSettings.LogPath);

                // The copy happens inside the using block because the stream belongs to the
                // service response, and the client is disposed once the block ends.
                copyStreamToFile(logs.Logs, logPath);
                return logPath;
            }
        }

        /// <summary>
        /// Same empty checks as GetLogs, but the stream is wrapped in a ZipArchive with no file
        /// written. The caller owns the returned archive and disposes it.
        /// </summary>
        public static ZipArchive GetLogsArchive(PublisherServiceCredentials pubService)
        {
            using (PublishClient client = createServiceClient(pubService))
            {
                LogParameters parameters = new LogParameters
                {
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                GetLogsResults logs = client.GetLogs(parameters);
                if (logs.Length == 0 || logs.LogFileCount == 0)
                {
                    return null;
                }
                return new ZipArchive(logs.Logs);
            }
        }

        /// <summary>
        /// Sends the same credential-only parameters as GetLogs and returns nothing, so a call that
        /// completes without throwing is the only sign it worked.
        /// </summary>
        public static void ClearLogs(PublisherServiceCredentials pubService)
        {
            using (PublishClient client = createServiceClient(pubService))
            {
                LogParameters parameters = new LogParameters
                {
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                client.ClearLogs(parameters);
            }
        }

        /// <summary>
        /// Passes the compile and optimize switches for one publish set straight to the service and
        /// returns the converted status.
        /// </summary>
        public static PublisherServiceOperationStatus DataMaint(PublisherServiceCredentials pubService, Guid publishSetGuid, string[] notificationRecipients, bool compile, bool optimize)
        {
            using (PublishClient client = createServiceClient(pubService))
            {
                DataMaintParameters request = new DataMaintParameters
                {
                    PublishSetId = publishSetGuid,
                    Compile = compile,
                    Optimize = optimize,
                    NotificationRecipients = notificationRecipients,
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                return client.DataMaint(request).ToPublisherServiceOperationStatus();
            }
        }

        /// <summary>
        /// Turns each file entry from the service into a (Name, SubPath) tuple, keeping the
        /// service's order. requestingDelete is forwarded so the service can limit the list to
        /// files that may be deleted.
        /// </summary>
        public static IList<Tuple<string, string>> AvailableFiles(PublisherServiceCredentials pubService, bool requestingDelete = false)
        {
            using (PublishClient client = createServiceClient(pubService))
            {
                GetAvailableFilesParameters request = new GetAvailableFilesParameters
                {
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                    RequestingDelete = requestingDelete,
                };

                GetAvailableFilesResults results = client.GetAvailableFiles(request);
                List<Tuple<string, string>> files = new List<Tuple<string,string>>();
                foreach (var fileInfo in results.Files)
                {
                    files.Add(new Tuple<string, string>(fileInfo.Name, fileInfo.SubPath));
                }
                return files;
            }
        }

        public static DownloadFilesResults DownloadFiles(PublisherServiceCredentials pubService, List<String> fileNames)
        {
            // A null or empty list returns null without contacting the service, so callers must
            // check for null before reading results.
            if (fileNames == null || fileNames.Count == 0)
            {
                return null;
            }
            using (PublishClient client = createServiceClient(pubService))
            {
                DownloadFilesParameters request = new DownloadFilesParameters
                {
                    Files = fileNames.ToArray(),
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                return client.DownloadFiles(request);
            }
        }

        public static void DeleteFiles(PublisherServiceCredentials pubService, List<String> fileNames)
        {
            // A null or empty list returns at once and no client is created.
            if (fileNames == null || fileNames.Count == 0)
            {
                return;
            }
            using (PublishClient client = createServiceClient(pubService))
            {
                DeleteFilesParameters request = new DeleteFilesParameters
                {
                    Files = fileNames.ToArray(),
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                client.DeleteFiles(request);
            }
        }

        public static void UploadFiles(PublisherServiceCredentials pubService, List<NewFileInfo> fileList)
        {
            // A null or empty list is ignored. Otherwise the whole list goes to the service as an
            // array in one request.
            if (fileList == null || fileList.Count == 0)
            {
                return;
            }
            using (PublishClient client = createServiceClient(pubService))
            {
                UploadFilesParameters request = new UploadFilesParameters
                {
                    UseIntegratedCredentials = pubService.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(pubService.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(pubService.HostSystemPassword),
                };
                // Setting FileInfos after the initializer has the same effect as setting it inside
                // it.
                request.FileInfos = fileList.ToArray();
                client.UploadFiles(request);
            }
        }

        /// <summary>
        /// Builds a new, unopened client for each call. The binding depends only on
        /// PubServiceUsesBasicAuth, and the URL's scheme sets the transport security mode. Both
        /// bindings use MTOM, one-hour send and receive timeouts, and the largest message size and
        /// reader quotas, so large archives and log streams fit.
        /// </summary>
        private static PublishClient createServiceClient(PublisherServiceCredentials pubService)
        {
            var url = pubService.FullPubServiceUrl;

            Binding binding;
            if (!pubService.PubServiceUsesBasicAuth)
            {
                // Without basic auth the binding comes from a separate method, keeping
                // WSHttpContextBinding out of this method, as the summary on createContextBinding
                // explains.
                binding = createContextBinding(url);
            }
            else
            {
                BasicHttpBinding httpBinding = new BasicHttpBinding();
                httpBinding.MessageEncoding = WSMessageEncoding.Mtom;
                httpBinding.ReceiveTimeout = new TimeSpan(1, 0, 0);   //  timeout in (tested now working) hours
                httpBinding.SendTimeout = new TimeSpan(1, 0, 0);      //  timeout in (tested now working) hours
                httpBinding.MaxReceivedMessageSize = System.Int32.MaxValue;
                // With https, basic credentials travel over TLS (Transport). With plain http,
                // TransportCredentialOnly still sends the basic auth header, but without
                // encryption.
                httpBinding.Security.Mode = (url.StartsWith("https", StringComparison.InvariantCultureIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly);
                httpBinding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.Basic;
                httpBinding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                httpBinding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                // Makes the binding use WebRequest.DefaultWebProxy, which the proxy step below may
                // replace.
                httpBinding.UseDefaultWebProxy = true;

                binding = httpBinding;
            }

            EndpointAddress remoteAddress = new EndpointAddress(url);
            PublishClient client = new PublishClient(binding, remoteAddress);
            if (pubService.HasProxyCredentials)
            {
                // Replaces the process-wide default proxy for every later default-proxy request,
                // not just this client. If a later call has no proxy credentials, the earlier
                // proxy stays in place.
                System.Net.WebRequest.DefaultWebProxy = NetworkHelper.GetProxyServer(NetworkHelper.BuildCredentials(pubService.ProxyAccountUserName, pubService.ProxyAccountPassword));
            }
            if (pubService.PubServiceUsesBasicAuth)
            {
                // Sets the user name and password that BasicHttpBinding sends in the basic auth
                // header.
                client.ClientCredentials.UserName.UserName = pubService.PubServiceUserName;
                client.ClientCredentials.UserName.Password = pubService.PubServicePassword;
            }
            return client;
        }

        /// <summary>
        /// The binding for a service without basic auth; kept in a method of its own so that a runtime
        /// lacking WSHttpContextBinding (Mono) can still build the basic-auth binding.
        /// </summary>
        private static Binding createContextBinding(string url)
        {
            // security mode is possibly configed to 'TransportCredentialOnly' on the service
            WSHttpContextBinding wsBinding = new WSHttpContextBinding();
            wsBinding.MessageEncoding = WSMessageEncoding.Mtom;
            wsBinding.ReceiveTimeout = new TimeSpan(1, 0, 0);   //  timeout in (tested now working) hours
            wsBinding.SendTimeout = new TimeSpan(1, 0, 0);      //  timeout in (tested now working) hours
            wsBinding.MaxReceivedMessageSize = System.Int32.MaxValue;
            // https gives transport security, and any other scheme gives no security at all. The
            // two credential types below are both None, so no client identity is sent.
            wsBinding.Security.Mode = (url.StartsWith("https", StringComparison.InvariantCultureIgnoreCase) ? SecurityMode.Transport : SecurityMode.None);
            wsBinding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.None;
            wsBinding.Security.Message.ClientCredentialType = MessageCredentialType.None;
            wsBinding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            wsBinding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            wsBinding.UseDefaultWebProxy = true;

            return wsBinding;
        }

        /// <summary>
        /// Names take the form yyyy-MM-dd plus a three-digit counter plus ".zip", with today's
        /// date, and counters 000 to 998 are tried in turn. If every one of them exists, the loop
        /// ends after 998 and returns that existing name, which copyStreamToFile then overwrites.
        /// </summary>
        private static string getLogFileName(string rootPath)
        {
            int index = 0;
            string fileName;
            do
            {
                // index++ is a post-increment, so the first name tried ends in 000 and index is
                // already 1 when the while test runs.
                fileName = Path.Combine(rootPath, String.Format("{0:yyyy-MM-dd}{1:000}.zip", DateTime.Today, index++));
            }
            while (File.Exists(fileName) && index < 999);
            return fileName;
        }

        /// <summary>
        /// Copies the source to the end in 256-byte chunks, stopping when Read returns 0.
        /// FileMode.Create overwrites an existing file, and the source stream is left open for its
        /// owner to close.
        /// </summary>
        private static void copyStreamToFile(Stream src, string targetFileName)
        {
            byte[] buffer = new byte[256];
            using (FileStream fileStream = new FileStream(targetFileName, FileMode.Create, FileAccess.Write))
            {
                int size = src.Read(buffer, 0, 256);

                while (size > 0)
                {
                    fileStream.Write(buffer, 0, size);
                    size = src.Read(buffer, 0, 256);
                }
                fileStream.Close();
            }
        }
    }
}
