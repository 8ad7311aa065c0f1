using System;
using System.Linq;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Tests
{
    /// <summary>
    /// Drives modal forms under Xvfb: once the next form is shown, runs the action on it (on the UI thread).
    /// </summary>
    internal static class Ui
    {
        public static void WhenShown(Action<Form> act)
        {
            var timer = new Timer { Interval = 50 };
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (form == null && ++ticks < 100)
                    return;
                timer.Stop();
                timer.Dispose();
                if (form == null)
                    throw new InvalidOperationException("no modal form was shown");
                act(form);
            };
            timer.Start();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }
    }
}
