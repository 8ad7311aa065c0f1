using System.Windows.Forms;
using Renlerio.Common.Utility;
using Renlerio.MPC.WinApps.Common.Dialogs;
using Renlerio.MPC.WinApps.Common.Editors.CategoryDisplaySettings;
using Renlerio.MPC.WinApps.Common.Editors.Verbosity;
using Xunit;

namespace Renlerio.MPC.WinApps.Common.Tests
{
    public class DialogTests
    {
        [Fact]
        public void PromptReturnsTheButtonPressed()
        {
            string caption = null;
            Ui.WhenShown(f => { caption = f.Text; Ui.Find<Button>(f, "btnNo").PerformClick(); });
            Assert.Equal(MsgResult.No, Msg.ShowPrompt("Save the changes?", "Designer"));
            Assert.Equal("Designer", caption);
        }

        [Fact]
        public void DoNotShowAgainIsOredOntoTheResult()
        {
            Ui.WhenShown(f =>
            {
                Ui.Find<CheckBox>(f, "chkDoNotShowAgain").Checked = true;
                ((Button)f.AcceptButton).PerformClick();
            });
            MsgResult r = Msg.Show(new MsgInfo { Text = "Done.", HeadingText = "Publish", IncludeDoNotShowAgain = true, Icon = MsgIcon.Information });
            Assert.Equal(MsgResult.OK | MsgResult.DoNotShowAgainIsChecked, r);
            Assert.Equal(MsgResult.OK, Msg.GetPureMessageResult(r));
        }

        [Fact]
        public void MessageBoxOverloadCancelsOnEscape()
        {
            Ui.WhenShown(f => ((Button)f.CancelButton).PerformClick());
            Assert.Equal(DialogResult.Cancel, Msg.Show("Overwrite?", "Export", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning));
        }

        [Fact]
        public void ErrorBoxShowsTheExceptionMessage()
        {
            string text = null;
            Ui.WhenShown(f => { text = Ui.Find<Label>(f, "lblText").Text; ((Button)f.AcceptButton).PerformClick(); });
            Msg.ShowError(new System.InvalidOperationException("Server not found."));
            Assert.Equal("Server not found.", text);
        }

        [Fact]
        public void VerbosityEditorKeepsANamedLevel()
        {
            using (var form = new VerbosityForm { Value = "Minimal" })
            {
                Ui.WhenShown(f => Ui.Find<Button>(f, "btnOk").PerformClick());
                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.Equal(Log.GetLogVerbosityString(LogVerbosity.Minimal), form.Value);
            }
        }

        [Fact]
        public void CategoryPagingSettingsRoundTripAsJson()
        {
            string json;
            using (var form = new CategoryPagingForm())
            {
                form.Show();
                Assert.Null(form.Value);
                Ui.Find<CheckBox>(form, "chkPagingEnabled").Checked = true;
                json = form.Value;
            }
            Assert.NotNull(json);

            using (var form = new CategoryPagingForm())
            {
                form.Show();
                form.Value = json;
                Assert.True(Ui.Find<CheckBox>(form, "chkPagingEnabled").Checked);
                Assert.False(Ui.Find<CheckBox>(form, "chkAllowOptionReordering").Checked);
                Assert.Equal(json, form.Value);
            }
        }

        [Fact]
        public void CrmLoginPromptReturnsTheCredentialsTyped()
        {
            bool loggedOnOffered = false;
            Ui.WhenShown(f =>
            {
                loggedOnOffered = Ui.Find<Button>(f, "btnUseLoggedOnUserCreds").Visible;
                Ui.Find<TextBox>(f, "txtUserName").Text = @"contoso\jane";
                Ui.Find<TextBox>(f, "txtPassword").Text = "pw";
                Ui.Find<Button>(f, "btnOk").PerformClick();
            });
            System.Net.NetworkCredential c = Renlerio.MPC.WinApps.Common.Forms.CredentialsForm.PromptMSCrm(null,
                Renlerio.MPC.Common.Integration.MSCrm.MSCrmAuthMode.ActiveDirectory, Renlerio.MPC.Common.Integration.MSCrm.MSCrmOnlineAuthType.None, "contoso\\jane");
            Assert.True(loggedOnOffered);
            Assert.Equal(("CONTOSO", "jane", "pw"), (c.Domain, c.UserName, c.Password));
        }
    }
}
