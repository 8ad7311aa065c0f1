namespace Renlerio.Common.Web
{
	/// <summary>
	/// Specifies the encoding formation to use when encoding a string.
	/// </summary>
	public enum EncodingType
	{
		/// <summary>
		/// Html is 0, the default when no encoding is named.
		/// </summary>
		Html,
		
		Xml
	}

}
