/*
 * A label that paints its own background and text, which can be rotated to read bottom-up or
 * top-down. OnPaint fills a solid or gradient background, rotates the Graphics for the vertical
 * modes, then places the text from the horizontal part of TextAlign. The setters for draw mode,
 * text and gradient flag each call Invalidate, so a change repaints at once.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
  public sealed class RotatableLabel : Label
  {
    private DrawMode _drawMode = DrawMode.LeftToRight;
    private string _labelText;
    private bool _useGradientBackground;

    public RotatableLabel()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The default size is narrow and tall, 24 by 100 pixels.
    /// </summary>
    [DebuggerStepThrough]
    private void InitializeComponent()
    {
      Size = new Size(24, 100);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      var labelWidth = Size.Width;
      var labelHeight = Size.Height;
      var gradientMode = LinearGradientMode.Vertical;

      // Vertical modes shade across the width instead of the height. The fill happens before the
      // rotation, so the gradient itself is not turned.
      if (TextDrawMode == DrawMode.BottomUp || TextDrawMode == DrawMode.TopBottom)
      {
        gradientMode = LinearGradientMode.Horizontal;
      }

      var backColor = BackColor;
      var blackPen = new Pen(backColor, 0);
      var orangePen = new Pen(Color.FromArgb(242, 149, 54), 0);
      var backgroundBrush = new SolidBrush(backColor);
      var backgroundGradientBrush = new LinearGradientBrush(ClientRectangle, Color.FromArgb(253, 247, 235), Color.FromArgb(242, 196, 104), gradientMode);
      var textBrush = new SolidBrush(ForeColor);

      // Base painting runs first, and the rectangle and fill below then paint over it.
      base.OnPaint(e);
      e.Graphics.DrawRectangle(blackPen, 0, 0, labelWidth, labelHeight);

      if (UseGradientBackground)
      {
        e.Graphics.FillRectangle(backgroundGradientBrush, 0, 0, labelWidth, labelHeight);
        // Gradient mode adds an orange line along the bottom and right edges, one pixel inside the
        // client area.
        e.Graphics.DrawLine(orangePen, new Point(0, Size.Height - 1), new Point(Size.Width, Size.Height - 1));
        e.Graphics.DrawLine(orangePen, new Point(Size.Width - 1, Size.Height - 1), new Point(Size.Width - 1, 0));
      }
      else
      {
        e.Graphics.FillRectangle(backgroundBrush, 0, 0, labelWidth, labelHeight);
      }
      e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

      var x = 0f;
      var y = 0f;
      var textSize = e.Graphics.MeasureString(Text, Font);

      if (TextDrawMode == DrawMode.BottomUp)
      {
        // The origin moves to the bottom-left corner and the view turns 270 degrees, so x runs
        // upward and the text reads bottom to top.
        e.Graphics.TranslateTransform(0f, labelHeight);
        e.Graphics.RotateTransform(270);
      }
      else if (TextDrawMode == DrawMode.TopBottom)
      {
        // The origin moves to the top-right corner and the view turns 90 degrees, so x runs
        // downward.
        e.Graphics.TranslateTransform(labelWidth, 0f);
        e.Graphics.RotateTransform(90);
      }

      // Only the horizontal part of TextAlign counts, and the text is always centred on the other
      // axis. After rotation the axes swap, so the vertical branches use Height where the flat
      // ones use Width.
      if (TextAlign == ContentAlignment.TopLeft || TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.BottomLeft)
      {
        if (TextDrawMode == DrawMode.BottomUp || TextDrawMode == DrawMode.TopBottom)
        {
          // Example: width 24 and text height 14 give y = 5.
          y = (Size.Width - textSize.Height) / 2;
        }
        else
        {
          y = (Size.Height - textSize.Height) / 2;
        }
        // TextPaddingPixels is applied only in this left-aligned branch.
        x = TextPaddingPixels;
      }
      else if (TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.BottomCenter)
      {
        if (TextDrawMode == DrawMode.BottomUp || TextDrawMode == DrawMode.TopBottom)
        {
          // Example: height 100 and text width 60 give x = 20 along the rotated axis.
          x = (Size.Height - textSize.Width) / 2;
          y = (Size.Width - textSize.Height) / 2;
        }
        else
        {
          x = (Size.Width - textSize.Width) / 2;
          y = (Size.Height - textSize.Height) / 2;
        }
      }
      else
      {
        if (TextDrawMode == DrawMode.BottomUp || TextDrawMode == DrawMode.TopBottom)
        {
          // Right alignment puts the end of the text flush with the far edge, with no padding.
          // Text longer than the label gives a negative x.
          x = Size.Height - textSize.Width;
          y = (Size.Width - textSize.Height) / 2;
        }
        else
        {
          x = Size.Width - textSize.Width;
          y = (Size.Height - textSize.Height) / 2;
        }
      }

      e.Graphics.DrawString(_labelText, Font, textBrush, x, y);
    }

    [Browsable(true)]
    [Category("Layout")]
    [Description("The direction the text will be drawn.")]
    public DrawMode TextDrawMode
    {
      get
      {
        return _drawMode;
      }
      set
      {
        _drawMode = value;
        Invalidate();
      }
    }

    public override string Text
    {
      get
      {
        // Never null, as Control.Text promises (Mono's X11 window creation throws on null text).
        return _labelText ?? string.Empty;
      }
      set
      {
        // A null value is stored as given, and the getter turns it into an empty string.
        _labelText = value;
        Invalidate();
      }
    }

    [Category("Appearance")]
    [Description("The number of pixels the text should be indented. Only applicable when left aligned.")]
    public int TextPaddingPixels { get; set; }

    [Browsable(true)]
    [Category("Appearance")]
    [Description("Changes the background to a gradient.")]
    public bool UseGradientBackground
    {
      get
      {
        return _useGradientBackground;
      }
      set
      {
        _useGradientBackground = value;
        Invalidate();
      }
    }

    /// <summary>
    /// LeftToRight is the starting mode, set by the field initializer.
    /// </summary>
    public enum DrawMode
    {
      BottomUp,
      TopBottom,
      LeftToRight
    }
  }
}
