using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// A text box with a "..." button inside its right edge that raises Browse (also on Alt+Down or F4). With
	/// the Flyout style the button shows only while the box has the focus or the mouse.
	/// </summary>
	public class BrowseTextBox : TextBox
	{
		private readonly Button _button;
		private BrowseTextBoxStyle _style;
		private bool _buttonEnabled = true;

		public event EventHandler Browse;

		public BrowseTextBox()
		{
			_button = new Button
			{
				Text = "...",
				Dock = DockStyle.Right,
				Width = 22,
				Cursor = Cursors.Default,
				FlatStyle = FlatStyle.Flat,
				TabStop = false
			};
			_button.FlatAppearance.BorderSize = 0;
			_button.Click += (s, e) => OnBrowse(EventArgs.Empty);
			_button.MouseLeave += (s, e) => updateButton();
			Controls.Add(_button);
		}

		public BrowseTextBox(IContainer container) : this()
		{
			container?.Add(this);
		}

		[DefaultValue(BrowseTextBoxStyle.Default)]
		public BrowseTextBoxStyle Style
		{
			get { return _style; }
			set { _style = value; updateButton(); }
		}

		/// <summary>
		/// Whether the browse button can be pressed; the text box itself is left as it is (callers make it
		/// read-only on their own).
		/// </summary>
		[DefaultValue(true)]
		public bool ButtonEnabled
		{
			get { return _buttonEnabled; }
			set { _buttonEnabled = value; updateButton(); }
		}

		protected virtual void OnBrowse(EventArgs e)
		{
			if (_buttonEnabled && Enabled)
				Browse?.Invoke(this, e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled && (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down)))
			{
				e.Handled = true;
				OnBrowse(EventArgs.Empty);
			}
		}

		protected override void OnEnter(EventArgs e) { base.OnEnter(e); updateButton(); }
		protected override void OnLeave(EventArgs e) { base.OnLeave(e); updateButton(); }
		protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); updateButton(); }
		protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); updateButton(); }

		private void updateButton()
		{
			_button.Enabled = _buttonEnabled && Enabled;
			_button.Visible = _style == BrowseTextBoxStyle.Default || Focused || ClientRectangle.Contains(PointToClient(Cursor.Position));
		}
	}
}
