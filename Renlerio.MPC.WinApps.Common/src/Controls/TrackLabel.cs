/*
 * A Label with two flags, UserFocused and Selected. Each setter raises its own event on every
 * assignment, even when the value is unchanged. TrackLabelExtension listens to these events to
 * restyle and repaint the label.
 */
using System;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
  public class TrackLabel : Label
  {
    public event EventHandler SelectedChanged;
    public event EventHandler FocusedChanged;

    private bool _focused;
    public bool UserFocused
    {
      get
      {
        return _focused;
      }

      set
      {
        _focused = value;
        raise(FocusedChanged);
      }
    }

    private bool _selected;
    public bool Selected
    {
      get
      {
        return _selected;
      }

      set
      {
        _selected = value;
        raise(SelectedChanged);
      }
    }

    void raise(EventHandler eventHandler)
    {
      if (eventHandler != null)
      {
        eventHandler(this, new EventArgs());
      }
    }
  }
}
