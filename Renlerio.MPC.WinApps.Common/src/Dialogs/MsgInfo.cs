using System;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    /// <summary>
    /// Describes one message box for Msg.Show(MsgInfo): text, caption, buttons, icon and the optional heading,
    /// "do not show again" check box, exception and details.
    /// </summary>
    public class MsgInfo
    {
        public IWin32Window Owner { get; set; }
        public string Text { get; set; }
        public string Caption { get; set; }
        public string HeadingText { get; set; }
        public MsgButtons Buttons { get; set; } = MsgButtons.OK;
        public MsgIcon Icon { get; set; } = MsgIcon.None;
        public MsgDefaultButton DefaultButton { get; set; } = MsgDefaultButton.Button1;
        public bool CenterOnOwner { get; set; } = true;
        public bool Resizable { get; set; }
        public bool IncludeDoNotShowAgain { get; set; }
        public Exception Exception { get; set; }
        public MsgDetailsBase MessageDetails { get; set; }
    }
}
