/*
 * Tooltip encodings; AutoDetect is zero and so the default.
 */
namespace Renlerio.Common.Configuration
{
	public enum CustomTooltipEncoding
	{
		AutoDetect,
		
		Base64,
		
		None
	}
}
