namespace Renlerio.Common.Configuration.Settings
{
	public enum SaveButtonBehavior
	{
		/// <summary>
		/// Default is 0, the value when unset.
		/// </summary>
		Default = 0,
		Home = 1,
		Close = 2
	}
}
