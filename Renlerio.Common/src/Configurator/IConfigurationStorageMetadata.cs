/*
 * JSON-mapped description of stored configuration data: a compression flag, the compressed and
 * uncompressed lengths, and the partition count.
 */
using Newtonsoft.Json;

namespace Renlerio.Common.Configurator
{
	public interface IConfigurationStorageMetadata
	{
		[JsonProperty("isCompressed")]
		bool IsCompressed { get; }

		[JsonProperty("compressedLength")]
		long CompressedLength { get; }

		[JsonProperty("uncompressedLength")]
		long UncompressedLength { get; }

		[JsonProperty("partitionCount")]
		int PartitionCount { get; }
	}

}
