/*
 * Export utility panel: the user picks a target file through a save dialog, and Execute writes the
 * host's currently selected connections into a new saved connection set at that path. The Select
 * All and Deselect All buttons only raise events, so any change to the selection is up to the host
 * that subscribes to them.
 */
using System;
using System.Windows.Forms;
using Renlerio.Common;
using Renlerio.Common.DataAccess;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    public partial class DataSourceConnectionUtil_Export : DataSourceConnectionControlUtilBase
    {
        public DataSourceConnectionUtil_Export(IDataSourceConnectionControlHost host)
            : base(host)
        {
            InitializeComponent();
            Title = "Export Connections";
        }

        public event EventHandler<EventArgs> SelectAll;
        public event EventHandler<EventArgs> DeselectAll;

        /// <summary>
        /// Trimmed so spaces typed around a path are not passed to CreateNew.
        /// </summary>
        public string FileName { get { return txtExportFile.Text.Trim(); } }

        public override void Execute()
        {
            var items = Host.GetSelectedConnections();
            // The set is created for the chosen path, filled with each selected connection, then
            // written once by Save.
            var exportSet = SavedConnectionSet.CreateNew(this.FileName);

            foreach (var item in items)
                exportSet.Set(item);

            exportSet.Save();
        }

        private void txtExportFile_Browse(object sender, EventArgs e)
        {
            using (var opendialog = new SaveFileDialog())
            {
                opendialog.Filter = "Connection Files (*.cxn)|*.cxn|XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
                opendialog.Title = "Export Connections to File";
                opendialog.InitialDirectory = NamedPath.RenlerioDocPath;
                opendialog.CheckPathExists = true;
                opendialog.AddExtension = true;
                opendialog.OverwritePrompt = true;

                // A cancelled dialog leaves the typed path untouched.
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
