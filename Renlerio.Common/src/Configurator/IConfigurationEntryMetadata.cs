/*
 * JSON-mapped metadata for one configuration entry; storage is omitted from the JSON when it is
 * null.
 */
using Newtonsoft.Json;

namespace Renlerio.Common.Configurator
{
	public interface IConfigurationEntryMetadata
	{
		[JsonProperty("revision")]
		int Revision { get; }

		[JsonProperty("forwardState")]
		string ForwardState { get; }

		[JsonProperty("storage", NullValueHandling = NullValueHandling.Ignore)]
		IConfigurationStorageMetadata Storage { get; }
	}

}
