/*
 * Import utility panel with the same file-picker layout as export: browsing opens a save-style
 * file dialog titled for import and copies the chosen path into the text box. Execute shows an
 * "Import..." message through Msg.Show and does not read that file. SelectAll and DeselectAll are
 * raised from click handlers behind a null check, so nothing happens when no one subscribes.
 */
using System;
using System.Windows.Forms;
using Renlerio.Common;
using Renlerio.MPC.WinApps.Common.Dialogs;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    public partial class DataSourceConnectionUtil_Import : DataSourceConnectionControlUtilBase
    {
        public DataSourceConnectionUtil_Import(IDataSourceConnectionControlHost host)
            : base(host)
        {
            InitializeComponent();
            Title = "Import Connections";
        }

        public event EventHandler<EventArgs> SelectAll;
        public event EventHandler<EventArgs> DeselectAll;

        public override void Execute()
        {
            Msg.Show("Import...");
        }

        private void txtExportFile_Browse(object sender, EventArgs e)
        {
            using (var opendialog = new SaveFileDialog())
            {
                opendialog.Filter = "Connection Files (*.cxn)|*.cxn|XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
                opendialog.Title = "Import Connections from File";
                opendialog.InitialDirectory = NamedPath.RenlerioDocPath;
                opendialog.CheckPathExists = true;
                opendialog.AddExtension = true;
                opendialog.OverwritePrompt = true;

                // Only an OK result replaces the text box contents; cancelling keeps the existing
                // path.
                DialogResult result = opendialog.ShowDialog(this);
                if (DialogResult.OK == result)
                {
                    txtExportFile.Text = opendialog.FileName;
                }
            }
        }

        private void btnSelectAll_Click(object sender, EventArgs e) { SelectAll?.Invoke(this, EventArgs.Empty); }

        private void btnDeselectAll_Click(object sender, EventArgs e) { DeselectAll?.Invoke(this, EventArgs.Empty); }
    }
}
