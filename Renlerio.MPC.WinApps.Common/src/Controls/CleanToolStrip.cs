using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// A flat tool strip: no gradient, no rounded corners, and only the border lines BorderStyle names.
	/// </summary>
	public class CleanToolStrip : ToolStrip
	{
		private CleanToolStripBorderStyle _borderStyle = CleanToolStripBorderStyle.Bottom;

		public CleanToolStrip()
		{
			Renderer = new CleanRenderer(this);
		}

		[DefaultValue(CleanToolStripBorderStyle.Bottom)]
		public CleanToolStripBorderStyle BorderStyle
		{
			get { return _borderStyle; }
			set { _borderStyle = value; Invalidate(); }
		}

		private sealed class CleanRenderer : ToolStripProfessionalRenderer
		{
			private readonly CleanToolStrip _owner;

			public CleanRenderer(CleanToolStrip owner)
			{
				_owner = owner;
				RoundedEdges = false;
			}

			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				if (e.ToolStrip == _owner)
					using (var b = new SolidBrush(_owner.BackColor))
						e.Graphics.FillRectangle(b, e.AffectedBounds);
				else
					base.OnRenderToolStripBackground(e);
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				if (e.ToolStrip != _owner)
				{
					base.OnRenderToolStripBorder(e);
					return;
				}

				Rectangle r = new Rectangle(Point.Empty, _owner.Size);
				CleanToolStripBorderStyle s = _owner.BorderStyle;
				using (var pen = new Pen(SystemColors.ControlDark))
				{
					if ((s & CleanToolStripBorderStyle.Top) != 0) e.Graphics.DrawLine(pen, r.Left, r.Top, r.Right - 1, r.Top);
					if ((s & CleanToolStripBorderStyle.Left) != 0) e.Graphics.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom - 1);
					if ((s & CleanToolStripBorderStyle.Right) != 0) e.Graphics.DrawLine(pen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
					if ((s & CleanToolStripBorderStyle.Bottom) != 0) e.Graphics.DrawLine(pen, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
				}
			}
		}
	}

	/// <summary>
	/// A tool strip button that toggles on each click and shows a check box before its text when it has no image.
	/// </summary>
	public class CleanToolStripCheckButton : ToolStripButton
	{
		public CleanToolStripCheckButton()
		{
			CheckOnClick = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (Image == null)
			{
				Size glyph = CheckBoxRenderer.GetGlyphSize(e.Graphics, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
				var at = new Point(2, (Height - glyph.Height) / 2);
				CheckBoxRenderer.DrawCheckBox(e.Graphics, at, Checked
					? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal
					: System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
			}
		}
	}

	/// <summary>
	/// A menu item that behaves as one of a group of radio buttons: checking it unchecks the other radio items
	/// of its menu, and clicking the checked item leaves it checked.
	/// </summary>
	public class CleanToolStripMenuRadioItem : ToolStripMenuItem
	{
		protected override void OnClick(System.EventArgs e)
		{
			if (CheckOnClick && Checked)
			{
				CheckOnClick = false;
				base.OnClick(e);
				CheckOnClick = true;
			}
			else
			{
				base.OnClick(e);
			}
		}

		protected override void OnCheckedChanged(System.EventArgs e)
		{
			base.OnCheckedChanged(e);

			ToolStrip menu = Owner ?? Parent;
			if (!Checked || menu == null)
				return;

			foreach (ToolStripItem item in menu.Items)
				if (item != this && item is CleanToolStripMenuRadioItem radio && radio.Checked)
					radio.Checked = false;
		}
	}
}
