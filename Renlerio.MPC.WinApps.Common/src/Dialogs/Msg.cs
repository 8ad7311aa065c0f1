using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    /// <summary>
    /// Provides methods for displaying message boxes and dialogs.
    /// </summary>
    public static class Msg
    {
        #region Extended MessageBox.Show methods and overloads.

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, icon, and default button.
        /// </summary>
        public static DialogResult Show(string text, string caption = null, MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(null, text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Displays a message box with specified owner, text, caption, buttons, icon, and default button.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(owner, text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Extracts just the message result from a MsgResult value by masking off the two highest bits. Use this
        /// method when you want to test if something equals a certain MsgResult without appended bits throwing off
        /// the comparison.
        /// </summary>
        public static MsgResult GetPureMessageResult(MsgResult value)
        {
            // The mask 0x3FFFFFFF keeps the low 30 bits and clears bits 30 and 31. For example, a
            // result with 0x40000000 added comes back as the bare button value.
            return (MsgResult)((int)value & 0x3FFFFFFF);
        }

        #endregion

        #region Custom Msg.Show methods.

        /// <summary>
        /// Displays a message box using the specified MsgInfo object.
        /// </summary>
        public static MsgResult Show(MsgInfo info)
        {
            return MsgDialog.ShowImpl(info);
        }

        /// <summary>
        /// Displays an "information" message box. The icon will be a blue circle with a lowercase "i".
        /// </summary>
        public static MsgResult ShowInfo(string text, string caption = null, MsgButtons buttons = MsgButtons.OK,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(null, text, caption, buttons, MsgIcon.Asterisk, defaultButton);
        }

        /// <summary>
        /// Displays an "information" message box. The icon will be a blue circle with a lowercase "i".
        /// </summary>
        public static MsgResult ShowInfo(IWin32Window owner, string text, string caption = null, MsgButtons buttons = MsgButtons.OK,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(owner, text, caption, buttons, MsgIcon.Asterisk, defaultButton);
        }

        /// <summary>
        /// Displays an "error" message box. The icon will be an X over a red circle.
        /// </summary>
        public static MsgResult ShowError(string text, string caption = null, MsgButtons buttons = MsgButtons.OK,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(null, text, caption, buttons, MsgIcon.Error, defaultButton);
        }

        /// <summary>
        /// Displays an "error" message box. The icon will be an X over a red circle.
        /// </summary>
        public static MsgResult ShowError(IWin32Window owner, string text, string caption = null,
            MsgButtons buttons = MsgButtons.OK, MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(owner, text, caption, buttons, MsgIcon.Error, defaultButton);
        }

        /// <summary>
        /// Displays an "error" message box for the given exception. The icon will be an X over a red circle.
        /// </summary>
        public static MsgResult ShowError(Exception er, string caption = null, MsgButtons buttons = MsgButtons.OK,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            // The null owner passed here resolves to the (IWin32Window, Exception, ...) overload
            // because a named overload exists for exactly that shape.
            return ShowError(null, er, caption, buttons, defaultButton);
        }

        /// <summary>
        /// Displays an "error" message box for the given exception. The icon will be an X over a red circle.
        /// </summary>
        public static MsgResult ShowError(IWin32Window owner, Exception er, string caption = null, MsgButtons buttons = MsgButtons.OK,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            // The exception's Message becomes the body text, and the whole exception is also
            // passed along. CenterOnOwner, Resizable and the do-not-show-again option are
            // explicitly turned off for error boxes.
            MsgInfo mi = new MsgInfo
            {
                Owner = owner,
                Text = er.Message,
                Caption = caption,
                Buttons = buttons,
                DefaultButton = defaultButton,
                Icon = MsgIcon.Error,
                CenterOnOwner = false,
                Resizable = false,
                HeadingText = null,
                IncludeDoNotShowAgain = false,
                Exception = er
            };
            return MsgDialog.ShowImpl(mi);
        }

        /// <summary>
        /// Displays an "error" message box with the given text for the given exception. The icon will be an X over
        /// a red circle.
        /// </summary>
        public static MsgResult ShowError(IWin32Window owner, Exception er, string text, string caption, MsgButtons buttons = MsgButtons.OK,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            // Same settings as the overload above, except the body text is supplied by the caller
            // instead of taken from the exception's Message, so er may be used only for the
            // attached details.
            MsgInfo mi = new MsgInfo
            {
                Owner = owner,
                Text = text,
                Caption = caption,
                Buttons = buttons,
                DefaultButton = defaultButton,
                Icon = MsgIcon.Error,
                CenterOnOwner = false,
                Resizable = false,
                HeadingText = null,
                IncludeDoNotShowAgain = false,
                Exception = er
            };
            return MsgDialog.ShowImpl(mi);
        }

        /// <summary>
        /// Displays an "question" message box. The icon will be a speech bubble with a question mark.
        /// </summary>
        public static MsgResult ShowPrompt(string text, string caption = null, MsgButtons buttons = MsgButtons.YesNo,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(null, text, caption, buttons, MsgIcon.Question, defaultButton);
        }

        /// <summary>
        /// Displays an "question" message box. The icon will be a speech bubble with a question mark.
        /// </summary>
        public static MsgResult ShowPrompt(IWin32Window owner, string text, string caption = null, MsgButtons buttons = MsgButtons.YesNo,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(owner, text, caption, buttons, MsgIcon.Question, defaultButton);
        }

        /// <summary>
        /// Displays an "warning" message box. The icon will be a yellow triangle with an exclamation mark.
        /// </summary>
        public static MsgResult ShowWarning(string text, string caption = null, MsgButtons buttons = MsgButtons.OK,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(null, text, caption, buttons, MsgIcon.Exclamation, defaultButton);
        }

        /// <summary>
        /// Displays an "warning" message box. The icon will be a yellow triangle with an exclamation mark.
        /// </summary>
        public static MsgResult ShowWarning(IWin32Window owner, string text, string caption = null, MsgButtons buttons = MsgButtons.OK,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            return MsgDialog.ShowImpl(owner, text, caption, buttons, MsgIcon.Exclamation, defaultButton);
        }

        /// <summary>
        /// Displays an "information" message box with additional details.
        /// </summary>
        public static MsgResult ShowWithDetails(MsgDetailsBase details, string text, string headingText = null,
            string caption = null, MsgButtons buttons = MsgButtons.OK,
            MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            return ShowWithDetails(null, details, text, headingText, caption, buttons, defaultButton);
        }

        /// <summary>
        /// Displays an "information" message box with additional details.
        /// </summary>
        public static MsgResult ShowWithDetails(IWin32Window owner, MsgDetailsBase details, string text,
            string headingText = null, string caption = null, MsgButtons buttons = MsgButtons.OK, MsgDefaultButton defaultButton = MsgDefaultButton.Button1)
        {
            // The details are always shown with the information icon. To use another icon, callers
            // must build their own MsgInfo.
            MsgInfo mi = new MsgInfo
            {
                Owner = owner,
                Text = text,
                Caption = caption,
                Buttons = buttons,
                DefaultButton = defaultButton,
                Icon = MsgIcon.Asterisk,
                CenterOnOwner = false,
                Resizable = false,
                HeadingText = headingText,
                IncludeDoNotShowAgain = false,
                MessageDetails = details
            };
            return MsgDialog.ShowImpl(mi);
        }

        #endregion

    }
}
