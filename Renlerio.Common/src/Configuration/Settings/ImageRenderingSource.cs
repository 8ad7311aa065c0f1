/*
 * Image rendering sources: Local (0) or Service (1).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum ImageRenderingSource
	{
		Local = 0,
		Service = 1
	}
}
