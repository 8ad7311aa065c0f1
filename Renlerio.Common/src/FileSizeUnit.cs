namespace Renlerio.Common
{
	/// <summary>
	/// Different types of scale measurements for sizes of bytes.
	/// </summary>
	public enum FileSizeUnit : int
	{
		/// <summary>
		/// The values are implicit, running from Bytes 0 to TB 4 in ascending scale.
		/// </summary>
		Bytes, KB, MB, GB, TB
	}

}
