using System;
using System.Windows.Forms;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Forms.Formatting;
using Xunit;

namespace Renlerio.MPC.WinApps.Common.Tests
{
    public class FormatEditorTests
    {
        [Fact]
        public void FractionEditorShowsAndEditsAFractionFormat()
        {
            using (var form = new Form())
            using (var editor = new NumberFractionEditor { Dock = DockStyle.Fill })
            {
                form.Controls.Add(editor);
                form.Show();

                editor.SetFormats(null, new NumberFractionPropertyFormat { Notation = "Mixed", Arg = 16 });
                Assert.Equal("As sixteenths (8/16)", Ui.Find<ListBox>(editor, "lstFormat").Text);
                Assert.Equal("2 12/16", editor.FormatValue("2.75"));
                Assert.Null(editor.DesignCenterFormat);

                Ui.Find<RadioButton>(editor, "optImproper").Checked = true;
                Ui.Find<CheckBox>(editor, "chkReduce").Checked = true;
                Ui.Find<ListBox>(editor, "lstFormat").SelectedIndex = 1;
                Assert.Equal("11/4", editor.FormatValue("2.75"));
                Assert.Equal("# ??/??", editor.DesignCenterFormat);

                var edited = (NumberFractionPropertyFormat)editor.FormatMetadata;
                Assert.Equal((ImproperFractionNotation.Improper, FractionFormatMode.GivenPrecision, 2, true),
                    ((ImproperFractionNotation)Enum.Parse(typeof(ImproperFractionNotation), edited.Notation), (FractionFormatMode)Enum.Parse(typeof(FractionFormatMode), edited.Mode), edited.Arg, edited.Reduce));
            }
        }
    }
}
