using System;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// Specifies the borders drawn by the clean tool strip
	/// </summary>
	[Flags]
	public enum CleanToolStripBorderStyle
	{
		/// <summary>
		/// The panel has no border.
		/// </summary>
		None = 0,

		/// <summary>
		/// The panel has a top border.
		/// </summary>
		Top = 1,

		/// <summary>
		/// The panel has a left border.
		/// </summary>
		Left = 2,

		/// <summary>
		/// The panel has a right border.
		/// </summary>
		Right = 4,

		/// <summary>
		/// The panel has a bottom border.
		/// </summary>
		Bottom = 8,

		/// <summary>
		/// The panel has borders on all sides.
		/// </summary>
		All = 15
	}
}
