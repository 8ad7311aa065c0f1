namespace Renlerio.Common.Archive
{
    /// <summary>
    /// The value is stored as a byte. GZip is 0, so an unset value means GZip.
    /// </summary>
    public enum ArchiveCompression : byte
	{
		/// <summary>
		/// GZip compression algorithm.
		/// </summary>
		GZip = 0
	}
}
