namespace Renlerio.Common.Configuration.Settings
{
	public enum SaveButtonBehavior
	{
		/// <summary>
		/// Default is 0, the value when unset.
		/// </summary>
		Default = 0,
		Home = 1,
		Close = 2,
		/// <summary> A save button that saves and stays, whatever the lock setting. </summary>
		Save = 3,
		/// <summary> No save button. </summary>
		None = 4
	}
}
