/*
 * Whether a URL is Relative (0) or Absolute (1).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum UrlType
	{
		Relative = 0,
		Absolute = 1
	}
}
