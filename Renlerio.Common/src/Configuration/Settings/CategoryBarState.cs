/*
 * Category bar states; Expanded is zero and so the default.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum CategoryBarState
	{
		Expanded = 0,
		Collapsed = 1,
		CollapsedWithFirstExpanded = 2
	}
}
