/*
 * Stacks CommandLineSwitchControl children top to bottom in a scrolling panel and owns the three
 * fonts they draw with. Each added child is sized from CalcHeight and docked to the top. The
 * running total _nextTop then sets AutoScrollMinSize so the panel scrolls over the whole stack. A
 * resize changes the wrap width, so every child is measured and repainted again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Renlerio.MPC.WinApps.Common.Forms {
    public sealed class CommandLineSwitchListControl : Panel {
        internal Font SwitchFont;
        internal Font DescFont;
        internal Font ItalicFont;

        /// <summary>
        /// Running bottom of the stacked children, which drives the scroll height.
        /// </summary>
        int _nextTop = 3;

        public CommandLineSwitchListControl() {
            base.AutoScroll = true;

            this.SwitchFont = new Font("Segoe UI", 9.0f, FontStyle.Bold, GraphicsUnit.Point);
            this.DescFont = new Font("Segoe UI", 9.0f, FontStyle.Regular, GraphicsUnit.Point);
            this.ItalicFont = new Font("Segoe UI", 9.0f, FontStyle.Italic, GraphicsUnit.Point);
        }

        /// <summary>
        /// base.Dispose runs first and disposes the children that read these fonts; nulling the
        /// fields makes a second call skip them.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if (disposing) {
                if (this.SwitchFont != null) {
                    this.SwitchFont.Dispose();
                    this.SwitchFont = null;
                }

                if (this.DescFont != null) {
                    this.DescFont.Dispose();
                    this.DescFont = null;
                }
                
                if (this.ItalicFont != null) {
                    this.ItalicFont.Dispose();
                    this.ItalicFont = null;
                }
            }
        }

        protected override void OnControlAdded(ControlEventArgs e) {
            base.OnControlAdded(e);

            CommandLineSwitchControl clsc = e.Control as CommandLineSwitchControl;
            if (null != clsc) {
                this.positionControl(clsc);
                // Docked controls are laid out from the back of the z-order, so bringing the new
                // child to the front places it below those added earlier.
                clsc.Dock = DockStyle.Top;
                clsc.BringToFront();
            }
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);

            if (this.Controls.Count > 0) {
                // The last entry in Controls is the earliest-added child, at the top, so its Top
                // restarts the total before every height is added again; with Top 3 and heights 54
                // and 40 the total ends at 97.
                _nextTop = this.Controls[this.Controls.Count - 1].Top;
            }

            foreach (CommandLineSwitchControl cci in this.Controls) {
                this.positionControl(cci);
                cci.Invalidate();
            }
        }

        private void positionControl(CommandLineSwitchControl control) {
            control.Height = control.CalcHeight();

            _nextTop += control.Height;
            
            // A zero width asks only for vertical scrolling.
            this.AutoScrollMinSize = new Size(0, _nextTop);

        }
    }
}
