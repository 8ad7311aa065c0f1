/*
 * Drives shared WinForms controls one at a time, with no host application. Each test builds its
 * control in code and works it through properties, clicks or named child text boxes. It then
 * checks the resulting state, selection, connection string or drawn pixels. The image-list test
 * writes a real bitmap into a temporary folder made for that run, and its finally block deletes
 * the folder even when an assertion fails.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.WinApps.Common.Controls;
using Renlerio.MPC.WinApps.Common.Data;
using Renlerio.MPC.WinApps.Common.Forms;
using Renlerio.MPC.WinApps.Common.Forms.DataSource;
using Xunit;

namespace Renlerio.MPC.WinApps.Common.Tests
{
    public class ControlTests
    {
        [Fact]
        public void RadioMenuItemsKeepOneChecked()
        {
            var menu = new ToolStripDropDownButton();
            var items = new[] { new CleanToolStripMenuRadioItem { Text = "Default", CheckOnClick = true },
                                new CleanToolStripMenuRadioItem { Text = "Test", CheckOnClick = true } };
            // Both items go into the same drop-down, so they are siblings; the test expects
            // checking one to clear the other.
            menu.DropDownItems.AddRange(items);

            items[0].PerformClick();
            items[1].PerformClick();
            Assert.Equal(new[] { false, true }, new[] { items[0].Checked, items[1].Checked });
            // A plain CheckOnClick item would toggle off when clicked again, but this one stays
            // checked, so a radio item cannot clear the only checked entry.
            items[1].PerformClick();
            Assert.True(items[1].Checked);
        }

        [Fact]
        public void CredentialControlFillsTheSavedPasswordOfTheUserTyped()
        {
            using (var creds = new NetworkCredentialControl())
            {
                int changes = 0;
                creds.CredentialsChanged += (s, e) => changes++;
                // The first credential has a domain, and the user name box shows it as
                // "SALES\jane", with the domain and the user joined by a backslash.
                creds.Initialize(new[] { new System.Net.NetworkCredential("jane", "pw1", "SALES"), new System.Net.NetworkCredential("bob", "pw2") });
                Assert.Equal("SALES\\jane", creds.UserNameText);
                Assert.True(creds.HasCredentials);

                // "BOB" differs in case from the saved "bob" yet still brings back pw2, so the
                // lookup ignores case, while the returned UserName keeps the typed text.
                Ui.Find<TextBox>(creds, "txtUserName").Text = "BOB";
                System.Net.NetworkCredential c = creds.GetCredentials();
                Assert.Equal(("BOB", "pw2"), (c.UserName, c.Password));

                // An empty password counts as no credentials. By now the edits have raised
                // CredentialsChanged at least once.
                Ui.Find<TextBox>(creds, "txtPassword").Text = "";
                Assert.False(creds.HasCredentials);
                Assert.True(changes > 0);
            }
        }

        [Fact]
        public void BuiltInImagesAreStoredByPurposeAndName()
        {
            // A fresh GUID in the folder name keeps each run's files apart.
            string dir = Path.Combine(Path.GetTempPath(), "img-" + Guid.NewGuid().ToString("N"));
            // The subfolder is named like the list's ImagePurpose, and the list finds the saved
            // file under that folder.
            Directory.CreateDirectory(Path.Combine(dir, "ToolbarLink"));
            try
            {
                using (var bmp = new Bitmap(8, 8))
                    bmp.Save(Path.Combine(dir, "ToolbarLink", "forward.png"), ImageFormat.Png);
                using (var list = new BuiltInImageListView { ImagePurpose = ImagePurpose.ToolbarLink, SmallImageList = new ImageList() })
                {
                    list.InitFileList(dir);
                    // Keys have the form ":Purpose:name", with the name lacking its extension.
                    // "back" has no file, so the call returns false; the mixed-case key that
                    // matches shows that purpose and name are compared without regard to case.
                    Assert.False(list.SelectFile(":ToolbarLink:back"));
                    Assert.True(list.SelectFile(":toolbarlink:FORWARD"));
                    Assert.Equal(Path.Combine(dir, "ToolbarLink", "forward.png"), list.GetSelectedItem().FilePath);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void StatusProgressBarDrawsItsFill()
        {
            using (var bar = new StatusProgressBar { Size = new Size(200, 20), Min = 0, Max = 10, Value = 5 })
            using (var bmp = new Bitmap(200, 20))
            {
                bar.DrawToBitmap(bmp, new Rectangle(0, 0, 200, 20));
                // Value 5 in the range 0..10 fills half the 200-pixel width. So x=20 lies inside
                // the fill and x=195 lies outside it, and their colours must differ.
                Assert.NotEqual(bmp.GetPixel(195, 10), bmp.GetPixel(20, 10));
            }
        }

        [Fact]
        public void StatusProgressBarFillsFromItsMinimum()
        {
            // With Min 10 and Max 20, Value 15 is halfway, so measured from Min the fill ends near
            // x=100. That puts x=50 inside the fill and x=150 outside it.
            using (var bar = new StatusProgressBar { Size = new Size(200, 20), Max = 20, Min = 10, Value = 15 })
            using (var bmp = new Bitmap(200, 20))
            {
                bar.DrawToBitmap(bmp, new Rectangle(0, 0, 200, 20));
                Assert.NotEqual(bmp.GetPixel(150, 10), bmp.GetPixel(50, 10));
            }
        }

        [Fact]
        public void ConfigDatabasesGetSmallerDefaults()
        {
            // Only the file-size part of the two defaults is compared.
            Assert.True(DatabaseSize.GetDefaultDbSize(DatabaseType.MpcConfig).DbFileSize < DatabaseSize.GetDefaultDbSize(DatabaseType.DesignCenter).DbFileSize);
        }

        [Fact]
        public void OdbcEditorRoundTripsASystemDsnAndTracksEdits()
        {
            // (Explicit driver strings fill a bound grid row by row, which Mono's DataGridView does not survive.)
            using (var form = new Form())
            using (var editor = new DataSourceConnection_Odbc(null, false) { Dock = DockStyle.Fill })
            {
                // The editor sits on a form that is shown before Init, so its child controls are
                // live when the connection is loaded.
                form.Controls.Add(editor);
                form.Show();

                // Loading the saved "DSN=Parts" connection fills the editor without counting as a
                // change.
                editor.Init(new SavedConnection(Guid.NewGuid(), "Parts", "DSN=Parts", SavedConnectionType.Odbc), "");
                Assert.Equal("DSN=Parts", editor.GetConnectionString(false));
                Assert.False(editor.Changed);

                // Typing a new system DSN sets Changed and rebuilds the string as "DSN=" followed
                // by the text typed.
                Ui.Find<TextBox>(editor, "txtSystemDsn").Text = "PartsTest";
                Assert.True(editor.Changed);
                SavedConnection saved = editor.ConnectionInfo;
                Assert.Equal(SavedConnectionType.Odbc, saved.ConnectionType);
                Assert.Equal("DSN=PartsTest", editor.GetConnectionString(false));
            }
        }
    }
}
