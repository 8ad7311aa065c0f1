/*
 * Display modes for empty popup categories; Show is zero.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum EmptyPopupCategoryDisplayMode
	{
		Show = 0,
		Hide = 1,
		Ghost = 2
	}
}
