/*
 * Lets JSON.NET deserialize the metadata interface: the converter creates a concrete
 * ConfigurationEntryMetadata for IConfigurationEntryMetadata, and Storage, typed as an interface,
 * uses its own converter.
 */
using Renlerio.Common.Configurator;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    internal class ConfigurationEntryMetadataConverter : CustomCreationConverter<IConfigurationEntryMetadata>
    {
        public override IConfigurationEntryMetadata Create(System.Type objectType) => new ConfigurationEntryMetadata();
    }

	public sealed class ConfigurationEntryMetadata : IConfigurationEntryMetadata
    {
        public int Revision { get; set; }
        public string ForwardState { get; set; }
        [JsonConverter(typeof(StorageMetadataConverter))]
        public IConfigurationStorageMetadata Storage { get; set; }
    }
}
