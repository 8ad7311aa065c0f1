namespace Renlerio.Common.Configuration.Settings
{
	public enum SiteOperatingMode
	{
		/// <summary>
		/// On is 0, so an unset value means On, not Off.
		/// </summary>
		On = 0,
		ReadOnly = 1,
		Trial = 2,
		Off = 3,
		/// <summary>
		/// A live production site: it runs as On does, and the diagnostics panels are closed on it.
		/// </summary>
		Production = 4
	}
}
