/*
 * An extender component that adds a SupportTracking property to TrackLabel controls, giving them
 * hover, focus and selection styling. Turning the property on creates a LabelTrackImpl, attaches
 * it and stores it in a dictionary keyed by label. The impl handles mouse events, the label's
 * FocusedChanged and SelectedChanged events, and Paint. It changes colours, invalidates the label,
 * and draws the hover border and focus rectangle when painting. Turning the property off detaches
 * the handlers and removes the entry.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Renlerio.MPC.WinApps.Common.Controls
{
  [ProvideProperty("SupportTracking", typeof(TrackLabel))]
  public sealed class TrackLabelExtension : Component, IExtenderProvider
  {
    private readonly Dictionary<TrackLabel, LabelTrackImpl> _list = new Dictionary<TrackLabel, LabelTrackImpl>();

    /// <summary>
    /// Accepts any Label, while ProvideProperty declares the property only for TrackLabel.
    /// </summary>
    public bool CanExtend(object extendee)
    {
      return extendee is System.Windows.Forms.Label;
    }

    public bool GetSupportTracking(TrackLabel control)
    {
      return _list.ContainsKey(control);
    }

    /// <summary>
    /// Setting the current value again does nothing, so one label never gets handlers attached
    /// twice.
    /// </summary>
    public void SetSupportTracking(TrackLabel control, bool value)
    {
      bool supportTracking = GetSupportTracking(control);

      if (value == true)
      {
        if (supportTracking == false)
        {
          LabelTrackImpl impl = new LabelTrackImpl(control);
          impl.AttachEvents();

          _list.Add(control, impl);
        }
      }
      else
      {
        if (supportTracking == true)
        {
          // Unsubscribing with new delegate instances works because delegates compare equal by
          // target and method.
          _list[control].DetachEvents();
          _list.Remove(control);
        }
      }
    }

    /// <summary>
    /// These colours are shared by all tracked labels.
    /// </summary>
    private static readonly Color SelectedBackColor = SystemColors.ControlDarkDark;
    private static readonly Color SelectedForeColor = SystemColors.HighlightText;

    private sealed class LabelTrackImpl
    {
      private readonly TrackLabel _label;
      private readonly Color _origBackColor;
      private bool _mouseDown;
      private bool _mouseOver;
      private bool _focused;
      private bool _selected;

      public LabelTrackImpl(TrackLabel label)
      {
        _label = label;
        // The back colour is captured once here. Colour changes made to the label after tracking
        // starts are replaced by this value when the pointer leaves.
        _origBackColor = _label.BackColor;
      }

      public void AttachEvents()
      {
        _label.MouseEnter += new EventHandler(onMouseEnter);
        _label.MouseLeave += new EventHandler(onMouseLeave);
        _label.MouseDown += new MouseEventHandler(onMouseDown);
        _label.MouseUp += new MouseEventHandler(onMouseUp);
        _label.MouseMove += new MouseEventHandler(onMouseMove);
        _label.FocusedChanged += new EventHandler(focusedChanged);
        _label.SelectedChanged += new EventHandler(selectedChanged);
        _label.Paint += new PaintEventHandler(onPaint);
      }

      public void DetachEvents()
      {
        _label.MouseEnter -= new EventHandler(onMouseEnter);
        _label.MouseLeave -= new EventHandler(onMouseLeave);
        _label.MouseDown -= new MouseEventHandler(onMouseDown);
        _label.MouseUp -= new MouseEventHandler(onMouseUp);
        _label.MouseMove -= new MouseEventHandler(onMouseMove);
        _label.FocusedChanged -= new EventHandler(focusedChanged);
        _label.SelectedChanged -= new EventHandler(selectedChanged);
        _label.Paint -= new PaintEventHandler(onPaint);
      }

      void onMouseEnter(object sender, EventArgs e)
      {
        track();
      }

      void onMouseLeave(object sender, EventArgs e)
      {
        untrack();
      }

      void onMouseDown(object sender, MouseEventArgs e)
      {
        setMouseDownFlag(true);
      }

      void onMouseUp(object sender, MouseEventArgs e)
      {
        setMouseDownFlag(false);
      }

      void setMouseDownFlag(bool mouseDown)
      {
        _mouseDown = mouseDown;
        _label.Invalidate();
      }

      void onMouseMove(object sender, MouseEventArgs e)
      {
        // Any pointer movement clears the pressed flag, so it lasts only while the mouse stays
        // still.
        if (_mouseDown == true)
        {
          _mouseDown = false;
          _label.Invalidate();
        }
      }

      void focusedChanged(object sender, EventArgs e)
      {
        setFocused(((TrackLabel)sender).UserFocused);
      }

      void setFocused(bool focused)
      {
        _focused = focused;
        _label.Invalidate();
      }

      void selectedChanged(object sender, EventArgs e)
      {
        setSelected(((TrackLabel)sender).Selected);
      }

      void setSelected(bool selected)
      {
        _selected = selected;

        _label.ForeColor = (selected == true) ? SelectedForeColor : SystemColors.ControlText;

        // When selection is cleared, the hover colour comes back if the pointer is still over the
        // label, and the captured original colour otherwise.
        _label.BackColor = (selected == true) ? SelectedBackColor : ((_mouseOver == true) ? SystemColors.ControlLight : _origBackColor);

        _label.Invalidate();
      }

      void onPaint(object sender, PaintEventArgs e)
      {
        // The hover border is a Window-coloured outer line with a ControlDark line one pixel
        // inside it.
        if (_mouseOver == true)
        {
          Rectangle rect = _label.ClientRectangle;
          ControlPaint.DrawBorder(e.Graphics, rect, SystemColors.Window, ButtonBorderStyle.Solid);
          rect.Inflate(-1, -1);
          ControlPaint.DrawBorder(e.Graphics, rect, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }

        // The focus rectangle needs both the parent control's focus and the label's UserFocused
        // flag, so Parent must be set whenever the label paints. The rectangle is inset one pixel,
        // inside the outer border line.
        if (_label.Parent.Focused == true && _focused == true)
        {
          Rectangle rect = new Rectangle(_label.ClientRectangle.X + 1, _label.ClientRectangle.Y + 1, _label.ClientRectangle.Width - 2, _label.ClientRectangle.Height - 2);
          ControlPaint.DrawFocusRectangle(e.Graphics, rect);
        }
      }

      private void untrack()
      {
        _mouseOver = false;

        // Selection colours take priority over the plain colours when the pointer leaves.
        _label.BackColor = (_selected == true) ? SelectedBackColor : _origBackColor;
        _label.ForeColor = (_selected == true) ? SelectedForeColor : SystemColors.ControlText;

        _label.Invalidate();
      }

      private void track()
      {
        _mouseOver = true;

        // Selection colours also take priority over the hover colours, so a selected label keeps
        // its look under the pointer.
        _label.BackColor = (_selected == true) ? SelectedBackColor : SystemColors.ControlLight;
        _label.ForeColor = (_selected == true) ? SelectedForeColor : SystemColors.ControlDarkDark;

        _label.Invalidate();
      }
    }
  }
}
