using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// Designer of controls that may have no border: draws a dashed outline in the designer while the control's
	/// BorderStyle is None, so it can still be seen and grabbed on the design surface.
	/// </summary>
	public class BorderlessBorderDesigner : ControlDesigner
	{
		protected override void OnPaintAdornments(PaintEventArgs pe)
		{
			base.OnPaintAdornments(pe);

			var prop = System.ComponentModel.TypeDescriptor.GetProperties(Control)["BorderStyle"];
			if (prop != null && !Equals(prop.GetValue(Control), BorderStyle.None))
				return;

			Rectangle r = Control.ClientRectangle;
			r.Width--;
			r.Height--;
			using (var pen = new Pen(SystemColors.ControlDark) { DashStyle = DashStyle.Dash })
				pe.Graphics.DrawRectangle(pen, r);
		}
	}
}
