/*
 * Shows a list of strings, produced on a worker task by a caller-supplied function, and lets the
 * user pick one. Each constructor starts the load and chains a continuation on the UI thread's
 * scheduler. That continuation fills the list, or shows the error panel if the load fails. Value
 * reads the pick, and a value set before loading ends waits on the same chain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Renlerio.MPC.WinApps.Common.Drawing;

namespace Renlerio.MPC.WinApps.Common.Forms {
	public sealed partial class ItemSelectionForm : Form {

		private Task<Task<string[]>> _loadOperation;

		public ItemSelectionForm( Func<object, IEnumerable<string>> fnRetrieveData, object state ) {
			InitializeComponent();
			lbItems.Cursor = Cursors.WaitCursor;
			btnSelect.Enabled = false;
			// Captured in the constructor, so the form must be created on a thread with a
			// synchronization context, normally the UI thread.
			var ui = TaskScheduler.FromCurrentSynchronizationContext();
			_loadOperation = Task.Factory.StartNew( () => fnRetrieveData( state ).ToArray() ).ContinueWith( x => continuation( x ), ui );
		}

		public ItemSelectionForm( Func<IEnumerable<string>> fnRetrieveData ) {
			InitializeComponent();
			lbItems.Cursor = Cursors.WaitCursor;
			btnSelect.Enabled = false;
			var ui = TaskScheduler.FromCurrentSynchronizationContext();
			_loadOperation = Task.Factory.StartNew( () => fnRetrieveData().ToArray() ).ContinueWith( x => continuation( x ), ui );
		}

		/// <summary>
		/// Select and selection tracking are wired only after a successful load, so after a failure
		/// or cancellation the dialog can only be cancelled. Returning prevResult lets Value chain
		/// after the list is filled.
		/// </summary>
		private Task<string[]> continuation( Task<string[]> prevResult ) {
			if ( !prevResult.IsFaulted && !prevResult.IsCanceled ) {
				foreach ( var item in prevResult.Result ) lbItems.Items.Add( item );
				btnSelect.Click += btnSelect_Click;
				lbItems.SelectedIndexChanged += lbItems_SelectedIndexChanged;
			} else if ( prevResult.IsFaulted ) {
				lblError.Text = prevResult.Exception.InnerExceptions.First().Message;
				btnSelect.Visible = false;
				pnlError.Visible = true;
				lbItems.Enabled = false;
			} else {
				lbItems.Items.Add( "Unable to retrieve values." );
				lbItems.Enabled = false;
				btnSelect.Visible = false;
			}
			lbItems.Cursor = Cursors.Default;
			return prevResult;
		}

		protected override void OnPaint( PaintEventArgs e ) {
			base.OnPaint( e );
			e.Graphics.DrawSeparatorLine( new Point( 0, lbItems.Height ), ClientSize.Width, 1, SystemColors.ControlDark );
		}

		void lbItems_SelectedIndexChanged( object sender, EventArgs e ) {
			btnSelect.Enabled = -1 != lbItems.SelectedIndex;
		}

		private void lbItems_DoubleClick( object sender, EventArgs e ) {
			btnSelect.PerformClick();
		}

		void btnSelect_Click( object sender, EventArgs e ) {
			DialogResult = DialogResult.OK;
		}

		public string Value {
			get {
				if ( -1 == lbItems.SelectedIndex ) return string.Empty;
				return lbItems.Text;
			}
			set {
				// A value that is not in the list leaves the selection unchanged. A match fires
				// SelectedIndexChanged, which enables Select.
				Action<Task<Task<string[]>>> setValue = task =>  {
					var index = lbItems.FindStringExact( value );
					if ( index >= 0 ) lbItems.SelectedIndex = index;
				};
				if ( _loadOperation.IsCompleted ) {
					setValue( null );
				} else {
					_loadOperation.ContinueWith( setValue, TaskScheduler.FromCurrentSynchronizationContext() );
				}
			}
		}

	}// end ItemSelectionForm class

}// end Renlerio.MPC.WinApps.Common.Forms namespace.
