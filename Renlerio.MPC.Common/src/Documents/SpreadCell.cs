namespace Renlerio.MPC.Common.Documents
{
	/// <summary>
	/// The row flags as the configuration document reads them from a property sheet; the same bits
	/// as <see cref="PropSheetFlag"/>.
	/// </summary>
	internal static class SpreadCell
	{
		internal static class Flags
		{
			public const long TouchIndicator = PropSheetFlag.TimeZoneIndependent;	// written as isTzi
			public const long RuntimeOnly = PropSheetFlag.RuntimeOnly;
			public const long HideProperty = PropSheetFlag.Hide;
		}
	}
}
