namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// The row flags as the pickers test a property's function; the same bits as
	/// <see cref="PropSheetFlag"/>.
	/// </summary>
	internal static class PropFuncFlags
	{
		public const long BoundRange = PropSheetFlag.SrcRange;	// a range source: values are bounded by its Min and Max
	}
}
