/*
 * Swaps a control's cursor, by default to the wait cursor, and puts the previous cursor back on
 * Dispose, typically within a using block.
 */
using System;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Forms
{
	[System.Diagnostics.DebuggerStepThrough]
    public sealed class Hourglass : IDisposable
	{
		private readonly Control _owner;
		private readonly Cursor  _prevCursor;

		public Hourglass(Control owner) : this(owner, Cursors.WaitCursor)
		{
		}

		public Hourglass(Control owner, Cursor newCursor)
		{
			_owner = owner;

			if(isValidOwner(_owner))
			{
				_prevCursor = owner.Cursor;
				_owner.Cursor = newCursor;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			if(isValidOwner(_owner))
				_owner.Cursor = _prevCursor;
		}

		#endregion

		private bool isValidOwner(Control owner)
		{
			// Owners that are null or have a zero handle are left untouched on both swap and
			// restore.
			return (null != owner) && (owner.Handle != IntPtr.Zero);
		}
	}
}
