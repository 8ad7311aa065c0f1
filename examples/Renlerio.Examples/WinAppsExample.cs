/*
 * Shows one of the Msg dialogs from the command line and prints the result of the button pressed.
 * The flags are taken out of the argument array first, so the remaining arguments are positional:
 * text, caption and kind. With --close, a WinForms timer ticks on the UI thread while the modal
 * dialog's message loop runs. It waits until a form is visible, optionally copies that form from
 * the screen into a PNG, and then clicks its accept button so the program ends without a user.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Renlerio.MPC.WinApps.Common.Dialogs;

namespace Renlerio.Examples
{
    /// <summary>
    /// winapps msg TEXT [CAPTION] [info|error|warning|prompt] [--shot OUT.png] [--close MS]: shows 004's message
    /// box (Msg.ShowInfo/ShowError/ShowWarning/ShowPrompt) and prints the button pressed. With --close the
    /// default button is pressed after MS milliseconds (for Xvfb); --shot saves the dialog as a PNG first.
    /// </summary>
    public static class WinAppsExample
    {
        [STAThread]
        public static int Run(string[] args)
        {
            if (args.Length < 2 || args[0] != "msg")
            {
                Console.Error.WriteLine("usage: winapps msg TEXT [CAPTION] [info|error|warning|prompt] [--shot OUT.png] [--close MS]");
                return 2;
            }

            // Must run before the positional reads below. For example,
            // ["msg","Hi","--close","500","Title"] becomes ["msg","Hi","Title"] with close "500".
            string shot = option(ref args, "--shot");
            string close = option(ref args, "--close");
            string text = args[1], caption = args.Length > 2 ? args[2] : null, kind = args.Length > 3 ? args[3] : "info";

            Application.EnableVisualStyles();
            if (close != null)
            {
                // A value that is not a number, or is below 1, throws before any dialog appears.
                var timer = new Timer { Interval = int.Parse(close) };
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault();
                    // A tick can come before the dialog is shown; the timer then keeps ticking
                    // until the last open form is visible.
                    if (dialog == null || !dialog.Visible)
                        return;
                    // Stopped first so that the screenshot and the click happen only once.
                    timer.Stop();
                    if (shot != null)
                        using (var bmp = new Bitmap(dialog.Width, dialog.Height))
                        {
                            // What the X server shows of the dialog (Mono's DrawToBitmap leaves out child controls).
                            using (var g = Graphics.FromImage(bmp))
                                g.CopyFromScreen(dialog.Location, Point.Empty, dialog.Size);
                            bmp.Save(shot, ImageFormat.Png);
                            Console.WriteLine($"{shot}: {bmp.Width}x{bmp.Height} pixels");
                        }
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                timer.Start();
            }

            MsgResult result;
            // Any other kind, including a misspelled one, shows the info box.
            switch (kind)
            {
                case "error": result = Msg.ShowError(text, caption); break;
                case "warning": result = Msg.ShowWarning(text, caption); break;
                case "prompt": result = Msg.ShowPrompt(text, caption); break;
                default: result = Msg.ShowInfo(text, caption); break;
            }
            Console.WriteLine("result: " + Msg.GetPureMessageResult(result));
            return 0;
        }

        /// <summary>
        /// Returns null and leaves args unchanged when the flag is absent or is the last argument
        /// with no value after it. Otherwise it removes both the flag and its value from args.
        /// </summary>
        private static string option(ref string[] args, string name)
        {
            int i = Array.IndexOf(args, name);
            if (i < 0 || i + 1 >= args.Length)
                return null;
            string value = args[i + 1];
            args = args.Take(i).Concat(args.Skip(i + 2)).ToArray();
            return value;
        }
    }
}
