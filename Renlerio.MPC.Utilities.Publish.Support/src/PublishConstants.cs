using Renlerio.TableDesigner.Support.Model;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    /// <summary>
    /// Class containing constants that related to the publish process.
    /// </summary>
    public static class PublishConstants
    {
        /// <summary>
        /// These names and prefixes define the layout of the publish set archive, so changing them
        /// affects archives that are read back.
        /// </summary>
        public const string PublishManifest_FileName = "PublishManifest.xml";
        /// <summary>
        /// Default extension for the target site to publish to.
        /// </summary>
        public const string TargetSite_DefaultExt = ".targetsite";

        /// <summary>
        /// Prefix for each list table manifest file within the publish set archive file.
        /// </summary>
        public static readonly string PublishManifestListPrefix = $"({ConfigTableType.List.PublisherDisplayTableType()})_";

        /// <summary>
        /// Prefix for each lookup table manifest file within the publish set archive file.
        /// </summary>
        public static readonly string PublishManifestLookupPrefix = $"({ConfigTableType.Lookup.PublisherDisplayTableType()})_";

        /// <summary>
        /// Prefix for each localization table manifest file within the publish set archive file.
        /// </summary>
        public static readonly string PublishManifestLocalizationPrefix = $"({ConfigTableType.Localization.PublisherDisplayTableType()})_";

        /// <summary>
        /// Name of priceext manifest within publish set archive file.
        /// </summary>
        public static readonly string PublishManifestPriceExtName = "(Price)_PriceExt";

        /// <summary>
        /// Default extension for a publish set archive file.
        /// </summary>
        public const string PublishSetArchiveFile_Extension = ".publish";

        /// <summary>
        /// Value stored for license info when no valid license information is found.
        /// </summary>
        public const string UnregisteredProduct = "UNLICENSED";
        /// <summary>
        /// The default value for the number of seconds before a command terminating on queries. 0 implies no time limit.
        /// </summary>
        public const int DefaultPublishCommandTimeout = 180;
    }
}
