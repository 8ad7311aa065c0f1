/*
 * Connection editor for a .NET assembly held in a connections source. The user picks an assembly
 * through AssemblyManagerForm; its id is stored in txtAsmName.Tag and its full name in the text,
 * and GetConnectionString joins the two as "Assembly;id;full name". PopulateControls reverses this
 * by splitting on semicolons. While the connection name is blank or still equals the derived
 * assembly name, it follows edits to the assembly name. OnTestConnection only checks that the id
 * exists in a database source.
 */
using System;
using System.Windows.Forms;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.RuntimeExtensibility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    public partial class DataSourceConnection_Assembly : DataSourceConnectionControlCxnBase
    {
        private readonly DataSourceConnectionInfo _info;
        private bool _prevNamesMatch;
        /// <summary>
        /// {0:B} writes the Guid in braced form, which the Guid constructor in PopulateControls and
        /// OnTestConnection parses back.
        /// </summary>
        private const string ConnectionStringFormat = "Assembly;{0:B};{1}";

        private DataSourceConnection_Assembly(IDataSourceConnectionControlHost host, bool initializeForDefault)
            : base(host)
        {
            InitializeComponent();
            Title = "Microsoft .NET Assembly";

            // A new connection gets a fresh Guid, no name and an empty connection string. _info is
            // assigned only after this constructor, including Init, has returned.
            if (initializeForDefault)
                Init(new SavedConnection(Guid.NewGuid(), null, (string)null, SavedConnectionType.Assembly), "");
        }

        public DataSourceConnection_Assembly(IDataSourceConnectionControlHost host, DataSourceConnectionInfo info, bool initializeForDefault)
            : this(host, initializeForDefault)
        {
            _info = info;
        }

        protected override DataSourceConnectionEnvironmentFlags InitEnvFlags { get { return DataSourceConnectionEnvironmentFlags.None; } }

        protected override SavedConnectionType ConnectionType { get { return SavedConnectionType.Assembly; } }

        #region Common Methods

        protected override void PopulateControls(string cnStr)
        {
            if (cnStr != null)
            {
                var segments = parseConnectionString(cnStr);
                // Index 0 is the "Assembly" prefix, 1 the id and 2 the full name; the commas
                // inside a full assembly name do not split it.
                txtAsmName.Tag = new Guid(segments[1]);
                txtAsmName.Text = segments[2];
            }
            else
            {
                // A null string resets both the displayed name and the stored id.
                txtAsmName.Clear();
                txtAsmName.Tag = null;
            }
        }

        protected override void OnTestConnection()
        {
            // Existence can be checked only against a database source; any other source type fails
            // the test by throwing.
            if (SavedConnectionsSourceType.Database == this._info.ConnectionsSourceType)
            {
                var segments = parseConnectionString(ConnectionString);

                var assemblyId = new Guid(segments[1]);

                if (!AssemblyManagerForm.CheckIfAssemblyExists(this._info.ConnectionsSource, assemblyId)) 
                {
                    throw new Exception("Target assembly does not exist.");
                }
            }
            else
            {
                throw new Exception("Invalid connection source; unable to validate connection.");
            }
        }
        #endregion



        #region Get Connection String Methods

        public override string GetConnectionString(bool maskSensitiveData)
        {
            // required values are:
            //  * asmName

            string fullAsmName = fullAssemblyName();

            // Blank or whitespace-only text yields null, so there is no connection string until an
            // assembly is chosen; otherwise Tag must hold the id Guid.
            return string.IsNullOrEmpty(fullAsmName) ? null : string.Format(ConnectionStringFormat, (Guid) txtAsmName.Tag, fullAsmName);
        }

        #endregion

        #region Event Handlers

        #region Assembly Name

        private void txtAsmName_Browse(object sender, EventArgs e)
        {
            var assemblyId = (Guid?) txtAsmName.Tag ?? Guid.Empty;

            using (var dlg = new AssemblyManagerForm(this._info.ConnectionsSource, assemblyId, true))
            {
                DialogResult result = dlg.ShowDialog(this);
                if (DialogResult.OK == result)
                {
                    DotNetAssemblyInfo selectedAssembly = dlg.SelectedAssembly;
                    if (selectedAssembly != null)
                    {
                        // Choosing the assembly already held changes nothing. Setting Text first
                        // raises TextChanged, which calls Change and may sync the connection name
                        // before Tag gets the new id; Change is then called once more.
                        if (txtAsmName.Tag == null || selectedAssembly.AssemblyId != (Guid) txtAsmName.Tag)
                        {
                            txtAsmName.Text = selectedAssembly.FullName;

                            txtAsmName.Tag = selectedAssembly.AssemblyId;

                            Change();
                        }
                    }
                    else
                    {
                        // OK with no selection clears the field; Clear raises TextChanged, so
                        // Change still runs.
                        txtAsmName.Clear();
                        txtAsmName.Tag = null;
                    }
                }
            }
        }

        private void txtAsmName_Enter(object sender, EventArgs e)
        {
            string connectionName = ConnectionName;
            // Records, on entry, whether the connection name is blank or matches the name derived
            // from the current assembly text, using AreEqual for the comparison.
            _prevNamesMatch = connectionName.Length == 0 || connectionName.AreEqual(getAssemblyName());
        }

        private void txtAsmName_TextChanged(object sender, EventArgs e)
        {
            Change();
            processAssemblyName();
        }
        #endregion

        #region Connection Name

        private void txtConnectionName_TextChanged(object sender, EventArgs e)
        {
            Change();
        }
        #endregion

        #endregion

        #region Helper Methods

        private static string[] parseConnectionString(string connectionString)
        {
            return connectionString.Split(';');
        }

        private void processAssemblyName()
        {
            // Only a visible connection name box that was still tracking the assembly name is
            // overwritten.
            if (_prevNamesMatch && txtConnectionName.Visible)
            {
                txtConnectionName.Text = getAssemblyName();
            }
        }
        #endregion

        #region Helpers

        private string fullAssemblyName()
        {
            return txtAsmName.Text.Trim();
        }

        /// <summary>
        /// Generates a name suitable for the name of the assembly.  This can be used 
        /// to generate an appropriate connection or assembly name from the SelectedConnection property.
        /// </summary>
        /// <returns>A assembly name suitable for logical display</returns>
        private string getAssemblyName()
        {
            // initialize assembly name
            string assemblyname;
            try
            {
                // begin by assuming the connection string contains a fully-qualified assembly name
                var oRegex = new System.Text.RegularExpressions.Regex(@"^(?'NAME'[^,]+), Version=(?'VERSION'[^,]+)",
                    System.Text.RegularExpressions.RegexOptions.Singleline |
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                string value = fullAssemblyName();
                System.Text.RegularExpressions.Match oMatch = oRegex.Match(value);
                if (oMatch.Success)
                {
                    // get the final name
                    assemblyname = oMatch.Groups["NAME"].Value + "  ( v" + oMatch.Groups["VERSION"].Value + " )";
                }
                else if (value.Length > 0)
                {
                    // parse to assembly name portion only
                    int iComma = value.IndexOf(',');
                    // Without a Version part, "MyLib, Culture=neutral" gives "MyLib"; a comma at
                    // index 0, or no comma at all, keeps the whole text.
                    assemblyname = iComma > 0 ? value.Substring(0, iComma) : value;
                }
                else
                {
                    // assembly name not available
                    assemblyname = value;
                }
            }
            catch (Exception)
            {
                // default to null value
                assemblyname = null;
            }
            return assemblyname;
        }
        #endregion
    }
}
