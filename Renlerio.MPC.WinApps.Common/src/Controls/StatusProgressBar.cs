/*
 * A borderless, non-selectable status bar control that paints its own progress fill, with an
 * optional bold title and text over it. Min, Max and Value keep Value inside the range and repaint
 * on change. BarStyle picks either a shaded solid fill in BarColor or a stretched strip from one
 * of the bundled bitmaps. OnLoad creates the bold title font and the border colour that OnPaint
 * relies on, and the border colour is recalculated whenever BackColor changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Renlerio.Common;
using Renlerio.MPC.WinApps.Common.Properties;

namespace Renlerio.MPC.WinApps.Common.Controls
{
    [Designer(typeof(BorderlessBorderDesigner))]
    public class StatusProgressBar : UserControl
    {
        /// <summary>
        /// Indexed by the numeric BarStyle value; slot 0 is null because the Default style paints a
        /// solid colour and draws no bitmap.
        /// </summary>
        private static readonly Bitmap[] _barResources = new[]
        {
            null,
            Resources.pbbCyan,
            Resources.pbbGreen, 
            Resources.pbbTan, 
            Resources.pbbOrange, 
            Resources.pbbYellow
        };

        private int _max = 100;
        private int _min;
        private int _value;
        private Color _barColor = Color.DarkSalmon;
        private Color _borderColor;
        private string _title;
        private StatusProgressBarStyle _barStyle;
        private Bitmap _barGraphic;
        private Font _titleFont;
        private IContainer components;

        public StatusProgressBar()
        {
            // BorderStyle is set to None after InitializeComponent, which had set FixedSingle, so
            // the finished control has no system border.
            this.InitializeComponent();
            this.SetStyle(ControlStyles.Selectable, false);
            this.BorderStyle = BorderStyle.None;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Derived from the current Font when the control loads; OnPaint measures and draws
            // with it, so painting assumes OnLoad has already run.
            _titleFont = new Font(Font, FontStyle.Bold);
            calcBorderColor();
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            calcBorderColor();
        }

        /// <summary>
        /// Darkens BackColor by 35 on each channel for the outline of bitmap-style bars, passing
        /// each channel through MiscUtil.ToRange with bounds 0 and 255; e.g. (240, 240, 240)
        /// becomes (205, 205, 205).
        /// </summary>
        private void calcBorderColor()
        {
            int r = MiscUtil.ToRange(BackColor.R - 35, 0, 255);
            int g = MiscUtil.ToRange(BackColor.G - 35, 0, 255);
            int b = MiscUtil.ToRange(BackColor.B - 35, 0, 255);
            _borderColor = Color.FromArgb(r, g, b);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                // The title font is created in code rather than by the designer, so it is released
                // here alongside the designer components.
                if (_titleFont != null)
                {
                    _titleFont.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Repaints only the part right of the filled width: in a 200-pixel-wide control at 25%
            // the fill is 50 wide, so a region starting at x 50 and 151 wide is invalidated.
            double percentFilled = (double)(_value - _min) / (double)(_max - _min);
            int barWidth = (int)(this.ClientRectangle.Width * percentFilled);
            this.Invalidate(new Rectangle(barWidth, 0, this.ClientSize.Width - barWidth + 1, this.ClientSize.Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle r;
            Graphics g = e.Graphics;
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            // Fill the background with BackColor.
            using (Brush background = new SolidBrush(BackColor))
            {
                g.FillRectangle(background, this.ClientRectangle);
            }

            // Draw the progress bar.
            if (_value > _min)
            {
                // The fraction is the offset of Value from Min divided by the range width.
                double percentFilled = (double)(_value - _min) / (double)(_max - _min);
                int barWidth = (int)(this.ClientRectangle.Width * percentFilled);
                if (_barStyle == StatusProgressBarStyle.Default) // Default
                {
                    // Maps the fraction into 0.5 to 1.0 to shade the bar: at half full the factor
                    // is 0.75, so a red channel of 200 becomes 150, and the bar brightens as it
                    // fills.
                    percentFilled = (percentFilled + 1.0) / 2.0;
                    Color barAdjustedColor = Color.FromArgb((int)(_barColor.R * percentFilled),
                        (int)(_barColor.G * percentFilled), (int)(_barColor.B * percentFilled));
                    r = new Rectangle(0, 0, barWidth, this.ClientSize.Height);
                    using (SolidBrush bar = new SolidBrush(barAdjustedColor))
                    {
                        g.FillRectangle(bar, r);
                    }
                    ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner);
                }
                else if (barWidth > 0)
                {
                    // Outlines the client area in the darkened border colour, sized one pixel
                    // smaller so the right and bottom edges fall inside the control.
                    r = new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
                    using (Pen outline = new Pen(_borderColor))
                    {
                        g.DrawRectangle(outline, r);
                    }
                    // Stretches the bitmap's leftmost 2-pixel-wide column, at full height, across
                    // the filled width.
                    g.DrawImage(_barGraphic, new Rectangle(0, 0, barWidth, this.ClientSize.Height),
                        0, 0, 2, _barGraphic.Height, GraphicsUnit.Pixel);
                }
            }

            // Draw the title and text.
            if (!string.IsNullOrEmpty(_title) || !string.IsNullOrEmpty(this.Text))
            {
                using (SolidBrush textBrush = new SolidBrush(this.ForeColor))
                {
                    r = this.ClientRectangle;
                    // Text starts 2 pixels in and is centred vertically using the height of a
                    // space in the title font, plus 1 pixel.
                    r.Offset(2, (this.ClientRectangle.Height - (int)g.MeasureString(" ", _titleFont).Height) / 2 + 1);
                    if (!string.IsNullOrEmpty(_title))
                    {
                        g.DrawString(_title, _titleFont, textBrush, r);
                        SizeF titleSize = g.MeasureString(_title, _titleFont);
                        // The body text begins after the title's measured width plus a 4-pixel
                        // gap.
                        int titleWidth = (int)titleSize.Width + 4;
                        r.Offset(titleWidth, 0);
                    }
                    if (!string.IsNullOrEmpty(Text))
                    {
                        g.DrawString(Text, Font, textBrush, r);
                    }
                }
            }
        }

        [DefaultValue(0)]
        public int Min
        {
            get
            {
                return _min;
            }
            set
            {
                // On a change, a Min at or above Max throws ArgumentException, and a Value below
                // the new Min is raised to it; e.g. Min 10 with Value 5 makes Value 10.
                if (_min != value)
                {
                    _min = value;
                    if (_min >= _max)
                    {
                        throw new ArgumentException("Min cannot equal or exceed Max.");
                    }
                    if (_min > _value)
                    {
                        _value = _min;
                    }
                    Invalidate();
                }
            }
        }

        [DefaultValue(100)]
        public int Max
        {
            get
            {
                return _max;
            }
            set
            {
                // Mirrors Min: a Max at or below Min throws, and a Value above the new Max is
                // lowered to it.
                if (_max != value)
                {
                    _max = value;
                    if (_max <= _min)
                    {
                        throw new ArgumentException("Max cannot equal or be lower than Min.");
                    }
                    if (_max < _value)
                    {
                        _value = _max;
                    }
                    Invalidate();
                }
            }
        }

        [DefaultValue(typeof(Color), "Salmon")]
        public Color BarColor
        {
            get
            {
                return _barColor;
            }
            set
            {
                _barColor = value;
                Invalidate();
            }
        }

        [DefaultValue(StatusProgressBarStyle.Default)]
        public StatusProgressBarStyle BarStyle
        {
            get
            {
                return _barStyle;
            }
            set
            {
                _barStyle = value;
                int index = (int)_barStyle;
                // Negative style numbers select slot 0.
                if (index < 0 || index > _barResources.Length + 1)
                {
                    _barGraphic = _barResources[0];
                }
                else
                {
                    _barGraphic = _barResources[index];
                }
                Invalidate();
            }
        }

        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_value != value)
                {
                    // Out-of-range values are clamped rather than rejected: with Min 0 and Max
                    // 100, setting 150 stores 100 and setting -5 stores 0.
                    if (value > _max)
                    {
                        value = _max;
                    }
                    else if (value < _min)
                    {
                        value = _min;
                    }
                    _value = value;
                    Invalidate();
                }
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Text and Title both repaint on set because OnPaint draws them itself.
                base.Text = value;
                Invalidate();
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Designer setup; its FixedSingle border is replaced by the constructor, and double
        /// buffering is turned on for the custom painting.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // StatusProgressBar
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.DoubleBuffered = true;
            this.Name = "StatusProgressBar";
            this.Size = new System.Drawing.Size(251, 22);
            this.ResumeLayout(false);
        }
    }
}
