namespace Renlerio.Common.Configuration.Settings
{
	public enum CategoryBarClickBehavior
	{
		/// <summary>
		/// Default is 0, so an unset value maps to Default.
		/// </summary>
		Default = 0,
		ShowPicker = 1,
		/// <summary>
		/// A click on a category displays the categories of its next level.
		/// </summary>
		DisplayNextLevel = 2
	}
}
