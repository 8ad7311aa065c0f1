/*
 * Checks the library's message boxes, settings editors and small settings forms by really showing
 * them and working their named controls. Modal calls such as Msg.Show only return once a button
 * has been pressed. So before each modal call the test hands over a lambda that fills in fields
 * and presses a button, then asserts on the returned result or on values the lambda captured.
 * Setting editors are reached the way a property grid reaches them. EditSetting looks up the
 * editor through TypeDescriptor and passes it a minimal editor service, and the editor then opens
 * its own form modally.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.MPC.WinApps.Common.Dialogs;
using Renlerio.MPC.WinApps.Common.Editors.CategoryDisplaySettings;
using Renlerio.MPC.WinApps.Common.Editors.PropertyDisplaySettings;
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
            // The lambda records the dialog's title and presses btnNo. So ShowPrompt returns No,
            // and the second argument, "Designer", shows up as the caption.
            Ui.WhenShown(f => { caption = f.Text; Ui.Find<Button>(f, "btnNo").PerformClick(); });
            Assert.Equal(MsgResult.No, Msg.ShowPrompt("Save the changes?", "Designer"));
            Assert.Equal("Designer", caption);
        }

        [Fact]
        public void DoNotShowAgainIsOredOntoTheResult()
        {
            Ui.WhenShown(f =>
            {
                // Ticking chkDoNotShowAgain before accepting makes Msg.Show OR the
                // DoNotShowAgainIsChecked flag onto OK. GetPureMessageResult then strips the flag
                // and leaves OK.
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
            // The form's CancelButton is the button Escape activates, and this MessageBoxButtons
            // overload returns DialogResult.Cancel when it is pressed.
            Ui.WhenShown(f => ((Button)f.CancelButton).PerformClick());
            Assert.Equal(DialogResult.Cancel, Msg.Show("Overwrite?", "Export", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning));
        }

        [Fact]
        public void ErrorBoxShowsTheExceptionMessage()
        {
            string text = null;
            // The text is read from lblText before the box is closed; it should be exactly the
            // exception's message.
            Ui.WhenShown(f => { text = Ui.Find<Label>(f, "lblText").Text; ((Button)f.AcceptButton).PerformClick(); });
            Msg.ShowError(new System.InvalidOperationException("Server not found."));
            Assert.Equal("Server not found.", text);
        }

        [Fact]
        public void VerbosityEditorKeepsANamedLevel()
        {
            // The named level "Minimal" survives the OK button and comes back as the string Log
            // gives for LogVerbosity.Minimal.
            using (var form = new VerbosityForm { Value = "Minimal" })
            {
                Ui.WhenShown(f => Ui.Find<Button>(f, "btnOk").PerformClick());
                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.Equal(Log.GetLogVerbosityString(LogVerbosity.Minimal), form.Value);
            }
        }

        [Fact]
        public void VerbosityEditorKeepsAnExceptionTraceWithoutAHeader()
        {
            // This value holds only an exception-trace level and no named level. The form is shown
            // modelessly and OK is pressed directly, and the value must still come back unchanged.
            using (var form = new VerbosityForm { Value = "OneLevelExceptionTrace" })
            {
                form.Show();
                Ui.Find<Button>(form, "btnOk").PerformClick();
                Assert.Equal(Log.GetLogVerbosityString(LogVerbosity.OneLevelExceptionTrace), form.Value);
            }
        }

        [Fact]
        public void RangeDisplaySettingsTakeTheDefaultStepWhenTheStepIsCleared()
        {
            // The form is built for the Range source type. After the step box is cleared, the JSON
            // value it produces carries the step 1.
            using (var form = new PropertyDisplaySettingsForm(Renlerio.MPC.Common.StateManagement.PropertySourceType.Range))
            {
                form.Show();
                Ui.Find<TextBox>(form, "txtStep").Text = "";
                Assert.Equal(1m, Serializer.FromJsonString<Renlerio.MPC.Common.Controls.PropertyDisplaySettings>(form.Value).RangeSettings.Step);
            }
        }

        [Fact]
        public void SettingsEditorsNamedBySettingsEditTheirValuesThroughTheirForms()
        {
            // The verbosity editor opens with Minimal in the named box. Picking entry 4 of the
            // exception-trace box is expected to add FullExceptionTrace, so the result is Minimal
            // | FullExceptionTrace.
            object verbosity = EditSetting(typeof(LogSection), "Verbosity", LogVerbosity.Minimal, f =>
            {
                Assert.Equal("Minimal", Ui.Find<ComboBox>(f, "cboNamedGroup").Text);
                Ui.Find<ComboBox>(f, "cboExceptionTrace").SelectedIndex = 4;
                Ui.Find<Button>(f, "btnOk").PerformClick();
            });
            Assert.Equal(LogVerbosity.Minimal | LogVerbosity.FullExceptionTrace, verbosity);

            // Starting from Errors | Timing, the Timing box comes up checked. Ticking Args adds
            // that flag and keeps the other two.
            object traceLevel = EditSetting(typeof(DiagnosticsSection.WebElement), "FunctionTraceLevel", FunctionTraceLevel.Errors | FunctionTraceLevel.Timing, f =>
            {
                Assert.True(Ui.Find<CheckBox>(f, "chkTiming").Checked);
                Ui.Find<CheckBox>(f, "chkArgs").Checked = true;
                Ui.Find<Button>(f, "btnOK").PerformClick();
            });
            Assert.Equal(FunctionTraceLevel.Errors | FunctionTraceLevel.Args | FunctionTraceLevel.Timing, traceLevel);

            // The existing "SeqNo DESC" is kept. Adding OptionId appends "OptionId ASC" after a
            // comma and a space.
            object sortOrder = EditSetting(typeof(SiteSection.CPQElement), "DefaultOptionSortOrder", "SeqNo DESC", f =>
            {
                Ui.Find<ListBox>(f, "lstAvailable").SelectedItem = "OptionId";
                Ui.Find<Button>(f, "btnAdd").PerformClick();
                Ui.Find<Button>(f, "btnOK").PerformClick();
            });
            Assert.Equal("SeqNo DESC, OptionId ASC", sortOrder);
        }

        /// <summary>Edits the value as a property grid does: the setting's EditorAttribute names the editor, which shows its form modally.</summary>
        private static object EditSetting(Type section, string setting, object value, Action<Form> onForm)
        {
            // The setting's EditorAttribute decides which editor GetEditor builds. The test
            // requires it to be a modal-style editor, because the service below supports only
            // dialogs.
            var editor = (UITypeEditor)TypeDescriptor.GetProperties(section)[setting].GetEditor(typeof(UITypeEditor));
            Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));
            Ui.WhenShown(onForm);
            // The context is null. The editor gets its service through GetService and opens its
            // form through ShowDialog, which is when the lambda acts.
            return editor.EditValue(null, new EditorService(), value);
        }

        /// <summary>
        /// The minimal service a modal UITypeEditor needs. Drop-down editing is not supported and
        /// throws.
        /// </summary>
        private sealed class EditorService : IServiceProvider, IWindowsFormsEditorService
        {
            /// <summary>
            /// Returns itself only when asked for IWindowsFormsEditorService, and null for any
            /// other service type.
            /// </summary>
            public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            public DialogResult ShowDialog(Form dialog) => dialog.ShowDialog();
            public void DropDownControl(Control control) => throw new NotSupportedException();
            public void CloseDropDown() => throw new NotSupportedException();
        }

        [Fact]
        public void CategoryPagingSettingsRoundTripAsJson()
        {
            string json;
            using (var form = new CategoryPagingForm())
            {
                form.Show();
                // A new form has no value until something is set. Ticking paging on is enough to
                // produce JSON.
                Assert.Null(form.Value);
                Ui.Find<CheckBox>(form, "chkPagingEnabled").Checked = true;
                json = form.Value;
            }
            Assert.NotNull(json);

            using (var form = new CategoryPagingForm())
            {
                form.Show();
                // Loading the saved JSON into a fresh form turns paging on, leaves option
                // reordering off, and must give back the same JSON text.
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
                // Captures whether the button for the logged-on user's credentials is offered in
                // ActiveDirectory mode.
                loggedOnOffered = Ui.Find<Button>(f, "btnUseLoggedOnUserCreds").Visible;
                Ui.Find<TextBox>(f, "txtUserName").Text = @"contoso\jane";
                Ui.Find<TextBox>(f, "txtPassword").Text = "pw";
                Ui.Find<Button>(f, "btnOk").PerformClick();
            });
            // The typed "contoso\jane" is split at the backslash. The domain comes back
            // upper-cased as "CONTOSO" and the user as "jane".
            System.Net.NetworkCredential c = Renlerio.MPC.WinApps.Common.Forms.CredentialsForm.PromptMSCrm(null,
                Renlerio.MPC.Common.Integration.MSCrm.MSCrmAuthMode.ActiveDirectory, Renlerio.MPC.Common.Integration.MSCrm.MSCrmOnlineAuthType.None, "contoso\\jane");
            Assert.True(loggedOnOffered);
            Assert.Equal(("CONTOSO", "jane", "pw"), (c.Domain, c.UserName, c.Password));
        }
    }
}
