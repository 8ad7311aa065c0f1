/*
 * Checks that the number-format and Boolean-format editors show a saved format, apply edits made
 * through their controls, and hand back the settings they were given. Each editor is placed on a
 * shown form before SetFormats runs. The test then reads it back through FormatMetadata,
 * FormatValue or DesignCenterFormat. Reopen compares the saved and read formats by their
 * GetReducedJson output and returns the read one, so callers can check single members as well.
 */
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

                // Mixed notation with Arg 16 selects the sixteenths entry, and 2.75 shows as 2 and
                // 12/16, left unreduced. For this format the editor gives no Design Center format.
                editor.SetFormats(null, new NumberFractionPropertyFormat { Notation = "Mixed", Arg = 16 });
                Assert.Equal("As sixteenths (8/16)", Ui.Find<ListBox>(editor, "lstFormat").Text);
                Assert.Equal("2 12/16", editor.FormatValue("2.75"));
                Assert.Null(editor.DesignCenterFormat);

                // Switching to improper notation with reduction, and picking list entry 1, turns
                // 2.75 into 11/4, and the editor now reports a Design Center format string as
                // well.
                Ui.Find<RadioButton>(editor, "optImproper").Checked = true;
                Ui.Find<CheckBox>(editor, "chkReduce").Checked = true;
                Ui.Find<ListBox>(editor, "lstFormat").SelectedIndex = 1;
                Assert.Equal("11/4", editor.FormatValue("2.75"));
                Assert.Equal("# ??/??", editor.DesignCenterFormat);

                // Notation and Mode are stored as enum names in strings, so they are parsed back
                // before comparing. List entry 1 gives GivenPrecision with Arg 2.
                var edited = (NumberFractionPropertyFormat)editor.FormatMetadata;
                Assert.Equal((ImproperFractionNotation.Improper, FractionFormatMode.GivenPrecision, 2, true),
                    ((ImproperFractionNotation)Enum.Parse(typeof(ImproperFractionNotation), edited.Notation), (FractionFormatMode)Enum.Parse(typeof(FractionFormatMode), edited.Mode), edited.Arg, edited.Reduce));
            }
        }

        [Fact]
        public void SavedNumberFormatsReadBackFromTheirEditors()
        {
            // Beyond Reopen's JSON check, only the decimal places and the parentheses choice are
            // compared member by member.
            var money = (NumberMoneyPropertyFormat)Reopen(new NumberMoneyEditor(), new NumberMoneyPropertyFormat
            {
                MinDecimalPlaces = 1, MaxDecimalPlaces = 3, Precision = 3, Symbol = "\u00a3", SymbolCulture = "en-GB", PaddingSpace = true,
                NegativeInParentheses = false, Rounding = MidpointRounding.AwayFromZero, FormatString = "\u00a3 #,##0.0##;-\u00a3 #,##0.0##"
            });
            Assert.Equal((1, 3, false), (money.MinDecimalPlaces, money.MaxDecimalPlaces, money.NegativeInParentheses));

            // These three editors are checked only through Reopen's JSON round trip.
            Reopen(new NumberNumberEditor(), new NumberNumberPropertyFormat { MinDecimalPlaces = 0, MaxDecimalPlaces = 4, Precision = 4, ThousandsSeparator = true, Rounding = MidpointRounding.AwayFromZero, FormatString = "#,##0.####" });
            Reopen(new NumberPercentageEditor(), new NumberPercentagePropertyFormat { MinDecimalPlaces = 1, MaxDecimalPlaces = 3, Precision = 3, PaddingSpace = true, Rounding = MidpointRounding.AwayFromZero, FormatString = "0.0## %" });
            Reopen(new NumberCustomEditor(), new NumberCustomPropertyFormat { Rounding = MidpointRounding.AwayFromZero, FormatString = "0.00E+00" });
        }

        [Fact]
        public void SavedBooleanImagesReadBackFromTheirEditor()
        {
            // Both image names must come back exactly as saved.
            var images = (BooleanGraphicalPropertyFormat)Reopen(new BooleanGraphicalEditor(), new BooleanGraphicalPropertyFormat { TrueValue = "BooleanTrue04", FalseValue = "BooleanFalse04" });
            Assert.Equal(("BooleanTrue04", "BooleanFalse04"), (images.TrueValue, images.FalseValue));
        }

        /// <summary>Opens the saved format in its editor on a shown form and checks that the editor gives the same format back.</summary>
        private static PropertyFormatBase Reopen(FormatEditorBase editor, PropertyFormatBase saved)
        {
            // Wrapping the editor in using means it is disposed together with the form once the
            // comparison is done.
            using (var form = new Form())
            using (editor)
            {
                form.Controls.Add(editor);
                form.Show();

                // SetFormats gets the saved format string as well as the metadata object.
                editor.SetFormats(saved.FormatString, saved);
                PropertyFormatBase read = editor.FormatMetadata;
                Assert.Equal(saved.GetReducedJson(), read.GetReducedJson());
                return read;
            }
        }
    }
}
