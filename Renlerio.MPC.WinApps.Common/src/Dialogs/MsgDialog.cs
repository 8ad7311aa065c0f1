/*
 * Builds a message box form in code from a MsgInfo, shows it modally and returns what was pressed
 * as a MsgResult. The constructor lays out an icon column and a text column above a right-to-left
 * button row, then chooses the accept and cancel buttons. Each result button's click stores its
 * result and closes the form. The Result property adds the do-not-show-again flag when the box is
 * ticked, and ShowImpl reads it after ShowDialog returns but before the form is disposed. The
 * MessageBox-typed overload casts its arguments to the Msg types and passes the result through
 * Msg.GetPureMessageResult before casting it back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    /// <summary>
    /// The form behind Msg: icon, optional heading, text, buttons, the "do not show again" check box and a
    /// Details button for an exception or MsgDetailsBase.
    /// </summary>
    internal sealed class MsgDialog : Form
    {
        private readonly MsgInfo _info;
        private readonly CheckBox _chkDoNotShowAgain;
        /// <summary>
        /// Stays at the enum's default value unless a cancel button preset it or a button was
        /// clicked.
        /// </summary>
        private MsgResult _result;

        private MsgDialog(MsgInfo info)
        {
            _info = info;

            Text = info.Caption ?? string.Empty;
            Font = SystemFonts.MessageBoxFont;
            // An owned dialog stays off the taskbar; one with no owner shows there.
            ShowInTaskbar = info.Owner == null;
            MinimizeBox = MaximizeBox = false;
            FormBorderStyle = info.Resizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;
            // CenterOnOwner counts only when there is an owner; otherwise the dialog centers on
            // the screen.
            StartPosition = info.Owner != null && info.CenterOnOwner ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            // The form sizes itself to its content, whose text width is capped by the 420-pixel
            // label limit.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            // MsgIcon values with no matching system icon give null, and then no picture is added,
            // leaving the first cell empty.
            Icon icon = getSystemIcon(info.Icon);
            if (icon != null)
                layout.Controls.Add(new PictureBox { Name = "picIcon", Image = icon.ToBitmap(), Size = icon.Size, Margin = new Padding(0, 0, 12, 0) }, 0, 0);

            var text = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            if (!string.IsNullOrEmpty(info.HeadingText))
                text.Controls.Add(new Label { Name = "lblHeading", Text = info.HeadingText, AutoSize = true, MaximumSize = new Size(420, 0),
                    Font = new Font(Font.FontFamily, Font.Size * 1.4f), ForeColor = Color.FromArgb(0, 51, 153), Margin = new Padding(0, 0, 0, 8) });
            text.Controls.Add(new Label { Name = "lblText", Text = info.Text ?? string.Empty, AutoSize = true, MaximumSize = new Size(420, 0) });
            if (info.IncludeDoNotShowAgain)
            {
                _chkDoNotShowAgain = new CheckBox { Name = "chkDoNotShowAgain", Text = "Do not show this message again", AutoSize = true, Margin = new Padding(0, 12, 0, 0) };
                text.Controls.Add(_chkDoNotShowAgain);
            }
            layout.Controls.Add(text, 1, 0);

            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, Margin = new Padding(0, 12, 0, 0) };
            var results = getButtonResults(info.Buttons);
            var created = new List<Button>();
            // Added last to first because the panel flows right to left, so the first result ends
            // up leftmost; e.g. YesNoCancel adds Cancel, No, Yes and shows Yes No Cancel, while
            // Insert(0) keeps created as Yes, No, Cancel.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                MsgResult r = results[i];
                var b = new Button { Name = "btn" + r, Text = getButtonText(r), Tag = r, MinimumSize = new Size(75, 23), AutoSize = true };
                // r is a fresh variable on each pass, so every handler closes with its own
                // button's result.
                b.Click += (s, e) => close(r);
                buttons.Controls.Add(b);
                created.Insert(0, b);
            }
            if (info.Exception != null || info.MessageDetails != null)
            {
                // Added after the result buttons, so the right-to-left flow places it leftmost,
                // and its wide right margin sets it apart from them.
                var details = new Button { Name = "btnDetails", Text = "&Details...", MinimumSize = new Size(75, 23), AutoSize = true, Margin = new Padding(3, 3, 24, 3) };
                details.Click += (s, e) => showDetails();
                buttons.Controls.Add(details);
            }
            layout.Controls.Add(buttons, 0, 1);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);

            // MsgDefaultButton values step by 0x100, so shifting right by 8 gives a button index,
            // clamped to the last button; e.g. the third-button value 0x200 gives index 2, which
            // becomes 1 when only Yes and No exist.
            int def = Math.Min(((int)info.DefaultButton) >> 8, created.Count - 1);
            AcceptButton = created[def];
            ActiveControl = created[def];
            // Escape (and the close box) gives Cancel, or OK when that is the only button, as MessageBox does.
            Button cancel = created.Find(b => (MsgResult)b.Tag == MsgResult.Cancel) ?? (created.Count == 1 ? created[0] : null);
            if (cancel != null)
            {
                CancelButton = cancel;
                // Presets the result so that Escape or the close box, which bypass close, still
                // report this button.
                _result = (MsgResult)cancel.Tag;
            }
        }

        private void close(MsgResult result)
        {
            _result = result;
            // Casts MsgResult directly to DialogResult, relying on the two sharing codes.
            DialogResult = (DialogResult)(int)result;
            Close();
        }

        /// <summary>
        /// The button pressed, with DoNotShowAgainIsChecked ORed on when the check box is ticked.
        /// </summary>
        private MsgResult Result
        {
            get
            {
                MsgResult r = _result;
                // The flag is added on read, so every outcome, including the preset cancel result,
                // carries it when the box is ticked.
                if (_chkDoNotShowAgain != null && _chkDoNotShowAgain.Checked)
                    r |= MsgResult.DoNotShowAgainIsChecked;
                return r;
            }
        }

        private void showDetails()
        {
            // Falls back to "Details" when there are no MessageDetails or they give no title.
            string title = _info.MessageDetails?.DialogTitle ?? "Details";

            // A custom details form replaces the built-in viewer entirely and is disposed once it
            // closes.
            if (_info.MessageDetails is MsgDetailsCustom custom)
            {
                using (Form f = custom.FnGetDialog())
                    f.ShowDialog(this);
                return;
            }

            Control content;
            // Grid details show as a read-only table; any other case shows the exception text,
            // which is empty when there is no exception.
            if (_info.MessageDetails is MsgDetailsGrid grid)
                content = new DataGridView { DataSource = grid.GetDataSource(), ReadOnly = true, AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
            else
                content = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = _info.Exception?.ToString() };
            content.Dock = DockStyle.Fill;

            using (var f = new Form { Text = title, Size = new Size(640, 400), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false })
            {
                f.Controls.Add(content);
                f.ShowDialog(this);
            }
        }

        private static MsgResult[] getButtonResults(MsgButtons buttons)
        {
            switch (buttons)
            {
                case MsgButtons.OKCancel: return new[] { MsgResult.OK, MsgResult.Cancel };
                case MsgButtons.AbortRetryIgnore: return new[] { MsgResult.Abort, MsgResult.Retry, MsgResult.Ignore };
                case MsgButtons.YesNoCancel: return new[] { MsgResult.Yes, MsgResult.No, MsgResult.Cancel };
                case MsgButtons.YesNo: return new[] { MsgResult.Yes, MsgResult.No };
                case MsgButtons.RetryCancel: return new[] { MsgResult.Retry, MsgResult.Cancel };
                default: return new[] { MsgResult.OK };
            }
        }

        private static string getButtonText(MsgResult r)
        {
            // OK keeps its plain text; other results get an ampersand so their first letter
            // becomes the access key, e.g. Retry shows as "&Retry".
            return r == MsgResult.OK ? "OK" : "&" + r;
        }

        private static Icon getSystemIcon(MsgIcon icon)
        {
            switch (icon)
            {
                case MsgIcon.Error: return SystemIcons.Error;
                case MsgIcon.Question: return SystemIcons.Question;
                case MsgIcon.Exclamation: return SystemIcons.Warning;
                case MsgIcon.Asterisk: return SystemIcons.Information;
                // Other values show no icon.
                default: return null;
            }
        }

        internal static MsgResult ShowImpl(MsgInfo info)
        {
            // A new form is built and disposed on each call, so Result must be read inside the
            // using block.
            using (var dlg = new MsgDialog(info))
            {
                dlg.ShowDialog(info.Owner);
                return dlg.Result;
            }
        }

        internal static MsgResult ShowImpl(IWin32Window owner, string text, string caption, MsgButtons buttons, MsgIcon icon,
            MsgDefaultButton defaultButton)
        {
            return ShowImpl(new MsgInfo { Owner = owner, Text = text, Caption = caption, Buttons = buttons, Icon = icon, DefaultButton = defaultButton });
        }

        /// <summary>
        /// The MessageBox-shaped overload: the Win32 codes of MessageBoxButtons/Icon/DefaultButton and of
        /// DialogResult are those of MsgButtons/MsgIcon/MsgDefaultButton and MsgResult.
        /// </summary>
        internal static DialogResult ShowImpl(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
            MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            MsgResult r = ShowImpl(owner, text, caption, (MsgButtons)buttons, (MsgIcon)icon, (MsgDefaultButton)defaultButton);
            return (DialogResult)(int)Msg.GetPureMessageResult(r);
        }
    }
}
