/*
 * JSON-mapped metadata for a configuration set; storage is omitted from the JSON when it is null.
 */
using Newtonsoft.Json;

namespace Renlerio.Common.Configurator
{
	public interface IConfigurationSetMetadata
	{

		[JsonProperty("revision")]
		int Revision { get; }

		[JsonProperty("scheme")]
		string Scheme { get; }

		[JsonProperty("storage", NullValueHandling = NullValueHandling.Ignore)]
		IConfigurationStorageMetadata Storage { get; }
	}
}
