/*
 * Paints one command line switch entry: the switch name at the top left, an italic " - Optional"
 * tag after it when the switch has a default value, and the wrapped description indented below.
 * All three fonts come from the parent CommandLineSwitchListControl, so this control must sit
 * inside one before it paints or is measured. CalcHeight measures the same texts to give the
 * height the list assigns to it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Renlerio.MPC.WinApps.Common.Forms {
    internal sealed class CommandLineSwitchControl : UserControl {
        private CommandLineSwitchDesc _switch;

        internal CommandLineSwitchControl() {
            InitializeComponent();
            // With UserPaint, AllPaintingInWmPaint and DoubleBuffer, all drawing happens in
            // OnPaint into an off-screen buffer, which keeps repaints during resizing from
            // flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        private void InitializeComponent() {
            this.SuspendLayout();
            //
            // CommandLineSwitchControl
            //
            this.BackColor = SystemColors.Control;
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "CommandLineSwitchControl";
            this.Size = new System.Drawing.Size(357, 54);
            this.ResumeLayout(false);
        }

        private CommandLineSwitchListControl getParent() {
            return Parent as CommandLineSwitchListControl;
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            // The parent holds the shared fonts, so this needs Parent to be a
            // CommandLineSwitchListControl.
            Font font = getParent().SwitchFont;

            // get the text to be drawn
            String text = _switch.Switch;
            SizeF switchSize = e.Graphics.MeasureString(text, font);
            Rectangle switchRect = new Rectangle(Point.Empty, Size.Truncate(switchSize));
            e.Graphics.DrawString(text, font, SystemBrushes.ControlText, switchRect, StringFormat.GenericTypographic);

            if (_switch.DefaultValue != null) {
                // The tag starts 2 px past the measured switch width; a width of 60.7 gives x =
                // 62.
                Point optPoint = new Point((int)switchSize.Width + 2, 0);
                SizeF optSize = e.Graphics.MeasureString(" - Optional", getParent().ItalicFont);
                Rectangle optRect = new Rectangle(optPoint, optSize.ToSize());
                e.Graphics.DrawString(" - Optional", getParent().ItalicFont, SystemBrushes.ControlDarkDark, optRect, StringFormat.GenericTypographic);
            }

            // get the text to be drawn
            text = _switch.Description;
            font = getParent().DescFont;
            // The description wraps to the control width less 13 px, so a 357 px control wraps at
            // 344.
            SizeF descSize = e.Graphics.MeasureString(text, font, this.Width - 13);


            // The description is indented 10 px and placed 3 px below the switch line.
            Point descPoint = new Point(10, (int)switchSize.Height + 3);

            RectangleF descRect = new RectangleF(descPoint, descSize);
            e.Graphics.DrawString(text, font, SystemBrushes.ControlText, descRect, StringFormat.GenericTypographic);
        }

        internal CommandLineSwitchDesc CommandLineData {
            get { return _switch; }
            set { _switch = value; }
        }

        internal int CalcHeight() {
            using (Graphics g = this.CreateGraphics()) {
                Font font = getParent().SwitchFont;
                SizeF switchSize = g.MeasureString(_switch.Switch, font);

                font = getParent().DescFont;
                SizeF descSize = g.MeasureString(_switch.Description, font, this.Width - 10);

                // Height is the switch line plus the description plus a 3 px gap and a 5 px bottom
                // margin; heights of 15.9 and 31.9 truncate to 15 + 31 + 8 = 54.
                return (int)switchSize.Height + (int)descSize.Height + 3 + 5;
            }
        }
    }
}
