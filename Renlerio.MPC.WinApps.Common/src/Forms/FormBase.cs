/*
 * Records how the form is being closed by watching window messages before WinForms handles them: a
 * title-bar or system-menu close, another WM_CLOSE, or a session ending.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.ComponentModel;

namespace Renlerio.MPC.WinApps.Common.Forms {
	public class FormBase : Form {

		private const int WM_CLOSE = 0x0010;
		private const int WM_SYSCOMMAND = 0x0112;
		private const int WM_ENDSESSION = 0x0016;
		private const int WM_QUERYENDSESSION = 0x0011;
		private const int SC_CLOSE = 0xF060;

		private bool _closeButton;

		protected FormBaseUnloadMode unloadMode;

		/// <summary>
		/// The mode resets to None after base.OnClosing, so only Closing handlers see it.
		/// </summary>
		protected override void OnClosing( CancelEventArgs e ) {
			_closeButton = false;
			base.OnClosing( e );
			unloadMode = FormBaseUnloadMode.None;
		}

		[SecurityPermission( SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode )]
		protected override void WndProc( ref Message m ) {
			switch ( m.Msg ) {
				case WM_CLOSE:
					// SC_CLOSE comes first and sets _closeButton, so the WM_CLOSE it causes keeps
					// FormControlMenu.
					if ( !_closeButton ) unloadMode = FormBaseUnloadMode.Code;
					break;
				case WM_SYSCOMMAND:
					if ( m.WParam.ToInt32() == SC_CLOSE ) {
						_closeButton = true;
						unloadMode = FormBaseUnloadMode.FormControlMenu;
					}
					break;
				case WM_QUERYENDSESSION:
				case WM_ENDSESSION:
					unloadMode = FormBaseUnloadMode.OperatingSystemShutDown;
					break;
			}
			base.WndProc( ref m );
		}

		protected enum FormBaseUnloadMode {
			None,
			FormControlMenu,
			Code,
			OperatingSystemShutDown
		}

	}// end FormBase class

}// end Renlerio.MPC.WinApps.Common.Forms namespace.
