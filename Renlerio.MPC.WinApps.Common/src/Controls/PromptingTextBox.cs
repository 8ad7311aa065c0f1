using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// A text box that shows PromptText in grey while it is empty and does not have the focus.
	/// </summary>
	public class PromptingTextBox : TextBox
	{
		private const int WM_PAINT = 0x000F;
		private string _promptText = string.Empty;

		[DefaultValue("")]
		public string PromptText
		{
			get { return _promptText; }
			set { _promptText = value ?? string.Empty; Invalidate(); }
		}

		/// <summary>
		/// True while the prompt is what the box shows.
		/// </summary>
		[Browsable(false)]
		public bool IsPromptShown => TextLength == 0 && !Focused && _promptText.Length > 0;

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == WM_PAINT && IsPromptShown)
			{
				using (Graphics g = CreateGraphics())
					TextRenderer.DrawText(g, _promptText, Font, ClientRectangle, SystemColors.GrayText, BackColor,
						TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.EndEllipsis);
			}
		}

		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
	}
}
