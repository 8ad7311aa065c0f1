namespace Renlerio.Common.Configuration.Settings
{
	public enum CategoryBarClickBehavior
	{
		/// <summary>
		/// Default is 0, so an unset value maps to Default.
		/// </summary>
		Default = 0,
		ShowPicker = 1
	}
}
