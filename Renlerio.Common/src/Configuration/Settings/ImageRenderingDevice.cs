namespace Renlerio.Common.Configuration.Settings
{
	public enum ImageRenderingDevice
	{
		/// <summary>
		/// Default (0) is distinct from both Gdi and Wic.
		/// </summary>
		Default = 0,
		Gdi = 1,
		Wic = 2,
		/// <summary>
		/// The renderer's name for Default: no device is configured, so it chooses one itself.
		/// </summary>
		Auto = Default
	}
}
