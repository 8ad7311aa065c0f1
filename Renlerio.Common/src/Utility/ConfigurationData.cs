namespace Renlerio.Common.Utility
{
	/// <summary>
	/// The configuration XML as it is about to be saved, with the length of its stored (compressed)
	/// form and of the raw XML. A CompressedLength of 0 means the XML is stored uncompressed.
	/// </summary>
	public sealed class ConfigurationData
	{
		public ConfigurationData(int compressedLength, int uncompressedLength, string configurationXml)
		{
			CompressedLength = compressedLength;
			UncompressedLength = uncompressedLength;
			ConfigurationXml = configurationXml;
		}

		public int CompressedLength { get; }

		public int UncompressedLength { get; }

		public string ConfigurationXml { get; }
	}
}
