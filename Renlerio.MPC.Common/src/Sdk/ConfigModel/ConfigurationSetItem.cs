/*
 * Represents one configuration of a configuration set in one of three forms: XML text whose line
 * item attributes are read by regular expression when the item is built, an in-memory
 * Configuration that is turned into text only when ConfigRaw is read, and a bare id pointer whose
 * other metadata throws. Every form keeps the owning set, which the XML form hands to parsed
 * configurations and the object form uses to pick its output spec. The two Newtonsoft converters
 * let interface-typed metadata properties deserialize into the concrete metadata classes at the
 * end of the file.
 */
using System;
using System.Text.RegularExpressions;
using Renlerio.Common.Configurator;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Sdk.ConfigModel.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    public abstract class ConfigurationSetItem
    {
        protected ConfigurationSetItem(ConfigurationSet owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Returns the raw configuration string (this could be the XML SWF/IDLE representation or JSON).
        /// </summary>
        public abstract string ConfigRaw { get; }

        /// <summary>
        /// Lazily parses the raw configuration into a rich object.
        /// </summary>
        public abstract Configuration ConfigObj { get; }

        /// <summary>
        /// Returns this configuration's ID.
        /// </summary>
        public abstract int Id { get; }

        /// <summary>
        /// Returns this configuration's revision.
        /// </summary>
        public abstract int Revision { get; }

        /// <summary>
        /// Returns this configuration's series ID.
        /// </summary>
        public abstract string SeriesId { get; }

        /// <summary>
        /// Returns this configuration's model ID.
        /// </summary>
        public abstract string ModelId { get; }

        /// <summary>
        /// Returns this configuration's "draft" state.
        /// </summary>
        public abstract bool IsDraft { get; }

        /// <summary>
        /// Returns the configuration's forward state.
        /// </summary>
        public abstract string ForwardState { get; }

        /// <summary>
        /// Returns the configuration set that owns this item.
        /// </summary>
        public ConfigurationSet Owner { get; }
    }

    public sealed class ConfigurationSetItemXml : ConfigurationSetItem
    {
        internal ConfigurationSetItemXml(ConfigurationSet owner, string configuration) : base(owner)
        {
            // Whitespace-only text is rejected here too, so the attribute readers below never run
            // on empty input.
            if (String.IsNullOrWhiteSpace(configuration))
                throw new ArgumentException("Configuration cannot be EMPTY or NULL", nameof(configuration));
            ConfigRaw = configuration;

            // Each attribute is read once, here, from the first matching lineitem tag; a missing
            // or non-integer id falls back to Configuration.NewConfigId.
            Id = readAttribute("id", Configuration.NewConfigId);
            Revision = readAttribute("revision", Configuration.NoRevision);
            SeriesId = readAttribute("seriesid");
            ModelId = readAttribute("modelid");
            // Accepts "true"/"false" or an integer, so "1" gives true, "0" gives false and "yes"
            // gives the default false.
            IsDraft = readAttribute("isdraft", false);
            // A missing forward state becomes an empty string, while a missing series or model id
            // stays null.
            ForwardState = readAttribute("forwardstate", "");
        }

        public override string ConfigRaw { get; }

        public override Configuration ConfigObj
        {
            get
            {
                // Nothing is cached here: each get parses ConfigRaw again and sets the owner on
                // the result.
                var config = ConfigurationReaderFactory.Read(ConfigRaw, false, ReadConfigurationFlags.None);
                config.Owner = Owner;
                return config;
            }
        }

        public override int Id { get; }

        public override int Revision { get; }

        public override string SeriesId { get; }

        public override string ModelId { get; }

        public override bool IsDraft { get; }

        public override string ForwardState { get; }

        private Match readAttr(string attributeName)
        {
            // The \b before the name keeps "id" from matching inside "seriesid=". The [^/]*? part
            // cannot cross a '/', so the search ends at the first slash after "<lineitem". An
            // empty value fails the match, because the value needs at least one non-quote
            // character.
            var pattern = @"<lineitem[^/]*?\b" + attributeName + @"=[""'](?'VALUE'[^""']+)[""']";
            // Only the first match counts, and the search is case-sensitive for both the tag and
            // the attribute name.
            return Regex.Match(ConfigRaw, pattern, RegexOptions.ExplicitCapture);
        }

        private bool readAttribute(string attributeName, bool defaultValue)
        {
            var match = readAttr(attributeName);
            // The text is tried as a Boolean first and then as an integer, where any value above
            // zero means true.
            return match.Success && Boolean.TryParse(match.Groups["VALUE"].Value, out var result)
                ? result
                : match.Success && Int32.TryParse(match.Groups["VALUE"].Value, out var intResult)
                    ? intResult > 0
                    : defaultValue;
        }

        private int readAttribute(string attributeName, int defaultValue)
        {
            var match = readAttr(attributeName);
            return match.Success && Int32.TryParse(match.Groups["VALUE"].Value, out var result) ? result : defaultValue;
        }

        private string readAttribute(string attributeName, string defaultValue = null)
        {
            var match = readAttr(attributeName);
            return match.Success ? match.Groups["VALUE"].Value : defaultValue;
        }
    }

    public sealed class ConfigurationSetItemObj : ConfigurationSetItem
    {
        internal ConfigurationSetItemObj(ConfigurationSet owner, Configuration configuration) : base(owner)
        {
            // A null configuration raises ArgumentException, not ArgumentNullException.
            ConfigObj = configuration ?? throw new ArgumentException("Configuration cannot be NULL", nameof(configuration));
        }

        /// <summary>
        /// Serializes on every read, using the owner's spec, or ConfigurationSpec.Auto when there
        /// is no owner.
        /// </summary>
        public override string ConfigRaw => ConfigurationWriterFactory.Write(ConfigObj, Owner?.Spec ?? ConfigurationSpec.Auto, WriteConfigurationFlags.None);

        public override Configuration ConfigObj { get; }

        /// <summary>
        /// The metadata is read live from ConfigObj, so changes made to that object show up here.
        /// </summary>
        public override int Id => ConfigObj.Id;

        public override int Revision => ConfigObj.Revision;

        public override string SeriesId => ConfigObj.SeriesId;

        public override string ModelId => ConfigObj.ModelId;

        public override bool IsDraft => ConfigObj.IsDraft;

        public override string ForwardState => ConfigObj.ForwardState;
    }

    public sealed class ConfigurationSetItemPtr : ConfigurationSetItem
    {
        public ConfigurationSetItemPtr(ConfigurationSet owner, int configId) : base(owner)
        {
            Id = configId;
        }

        public override string ConfigRaw => null;

        /// <summary>
        /// Each read returns a new Configuration that carries only the id.
        /// </summary>
        public override Configuration ConfigObj => new Configuration { Id = Id };

        public override int Id { get; }

        /// <summary>
        /// Only the id is known for a pointer, so every other metadata property throws.
        /// </summary>
        public override int Revision => throw new InvalidOperationException("The configuration set item is a pointer reference only.");

        public override string SeriesId => throw new InvalidOperationException("The configuration set item is a pointer reference only.");

        public override string ModelId => throw new InvalidOperationException("The configuration set item is a pointer reference only.");

        public override bool IsDraft => throw new InvalidOperationException("The configuration set item is a pointer reference only.");

        public override string ForwardState => throw new InvalidOperationException("The configuration set item is a pointer reference only.");
    }


    /// <summary>
    /// Lets Json.NET fill a property typed as IConfigurationStorageMetadata by creating a
    /// ConfigurationStorageMetadata for it.
    /// </summary>
    internal class StorageMetadataConverter : CustomCreationConverter<IConfigurationStorageMetadata>
    {
        public override IConfigurationStorageMetadata Create(Type objectType) => new ConfigurationStorageMetadata();
    }

    /// <summary>
    /// Does the same for IConfigurationSetMetadata, creating a ConfigurationSetMetadata wherever
    /// this converter is applied.
    /// </summary>
    internal class ConfigurationSetMetadataConverter : CustomCreationConverter<IConfigurationSetMetadata>
    {
        public override IConfigurationSetMetadata Create(Type objectType) => new ConfigurationSetMetadata();
    }

    public sealed class ConfigurationStorageMetadata : IConfigurationStorageMetadata
    {
        /// <summary>
        /// Compression is inferred from the length alone: a CompressedLength of 0 means
        /// uncompressed, whatever UncompressedLength holds.
        /// </summary>
        public bool IsCompressed => CompressedLength > 0;

        public long CompressedLength { get; set; }

        public long UncompressedLength { get; set; }

        public int PartitionCount { get; set; }
    }

    public sealed class ConfigurationSetMetadata : IConfigurationSetMetadata
    {
        public int Revision { get; set; }

        public string Scheme { get; set; }

        [JsonConverter(typeof(StorageMetadataConverter))]
        public IConfigurationStorageMetadata Storage { get; set; }
    }
}
