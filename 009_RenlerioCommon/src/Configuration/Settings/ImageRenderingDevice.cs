namespace Renlerio.Common.Configuration.Settings
{
	public enum ImageRenderingDevice
	{
		/// <summary>
		/// Default (0) is distinct from both Gdi and Wic.
		/// </summary>
		Default = 0,
		Gdi = 1,
		Wic = 2
	}
}
