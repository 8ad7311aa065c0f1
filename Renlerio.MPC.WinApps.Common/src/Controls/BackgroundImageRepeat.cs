namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// Tiling mode for a background image. RepeatFill is the zero value and so the default.
	/// </summary>
	public enum BackgroundImageRepeat
	{
		/// <summary>
		/// Repeat both horizontally and vertically.
		/// </summary>
		RepeatFill,

		/// <summary>
		/// Repeat only horizontally.
		/// </summary>
		RepeatX,

		/// <summary>
		/// Repeat only vertically.
		/// </summary>
		RepeatY,

		/// <summary>
		/// Do not repeat
		/// </summary>
		NoRepeat,
	}
}
