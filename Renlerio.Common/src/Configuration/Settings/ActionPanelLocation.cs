/*
 * The two action panel sides; Left is the zero default.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum ActionPanelLocation
	{
		Left, 
		
		Right
	}
}
