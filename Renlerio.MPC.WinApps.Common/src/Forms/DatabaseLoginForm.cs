/*
 * A Windows Forms dialog that collects a SQL Server name, a database and a sign-in mode, and turns
 * them into DatabaseCredentials once the user closes it with OK. The constructor can prefill the
 * fields from existing credentials and lock the server or database entry. The server browse button
 * hands the current server text to an instance picker. The database browse button connects with
 * the credentials typed so far and keeps only the non-system databases that contain a CT_Renlerio
 * table. Database access gets its connection string from the logical call context slot
 * "dbConnectionString", which getDatabaseList sets before each query and frees when it finishes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections;

using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.WinApps.Common.Dialogs;

namespace Renlerio.MPC.WinApps.Common.Forms
{
    /// <summary>
    /// Modal dialog that collects server, database and sign-in mode; Credentials is read after it
    /// closes.
    /// </summary>
    internal sealed class DatabaseLoginForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Button btnServerBrowse;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblUserName;
        /// <summary>
        /// Which of the two radio buttons is checked decides the shape of the credentials that
        /// buildCredentials returns, and whether the user name and password fields are enabled.
        /// </summary>
        private System.Windows.Forms.RadioButton optSqlServerSecurity;
        private System.Windows.Forms.RadioButton optIntegratedSecurity;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// An editable combo box whose Text is read as the database name, so a typed name works as
        /// well as one picked from the browsed list.
        /// </summary>
        private System.Windows.Forms.ComboBox cboDatabase;
        private System.Windows.Forms.Button btnDatabaseBrowse;

        #region Constructors

        /// <summary>
        /// This constructor checks neither radio button, so the sign-in fields stay enabled and
        /// buildCredentials takes its SQL Server security branch.
        /// </summary>
        public DatabaseLoginForm()
        {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // gotFocus acts only on TextBox senders, so the combo box keeps its caret position on
            // focus while the three text boxes select all their text.
            txtServer.GotFocus   += new EventHandler(gotFocus);
            cboDatabase.GotFocus += new EventHandler(gotFocus);
            txtUserName.GotFocus += new EventHandler(gotFocus);
            txtPassword.GotFocus += new EventHandler(gotFocus);

            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Values from defaultCredentials fill the fields; flags can lock the server or database
        /// entry, each together with its browse button.
        /// </summary>
        public DatabaseLoginForm(Renlerio.Core.Mpc.DataAccess.DatabaseCredentials defaultCredentials, DatabaseLoginFlags flags) : this()
        {
            txtServer.Text   = defaultCredentials.Server;
            cboDatabase.Text = defaultCredentials.Database;

            if(hasFlag(flags, DatabaseLoginFlags.ServerDisabled))
            {
                // The chained assignment disables both the text box and its browse button, so the
                // server cannot be changed by typing or by browsing.
                txtServer.Enabled = 
                btnServerBrowse.Enabled = false;
            }
            if(hasFlag(flags, DatabaseLoginFlags.DatabaseDisabled))
            {
                cboDatabase.Enabled = 
                    btnDatabaseBrowse.Enabled = false;
            }

            // User name and password are copied only for SQL sign-in; with integrated security
            // they stay blank.
            if(defaultCredentials.IntegratedSecurity)
            {
                // Checking the button raises CheckedChanged, so securityOptionChecked disables the
                // user name and password fields at once. The button is not focused here, so focus
                // does not move.
                optIntegratedSecurity.Checked = true;
            }
            else
            {
                optSqlServerSecurity.Checked = true;
                txtUserName.Text = defaultCredentials.UserName;
                txtPassword.Text = defaultCredentials.Password;
            }

        }

        /// <summary>
        /// True only when every bit of testFlag is set, so a zero testFlag is always true.
        /// </summary>
        private static bool hasFlag(DatabaseLoginFlags setOfFlags, DatabaseLoginFlags testFlag)
        {
            // For example, with flags set to ServerDisabled and testFlag also ServerDisabled, the
            // AND gives ServerDisabled, which equals testFlag, so the result is true.
            return (setOfFlags & testFlag) == testFlag;
        }

        #endregion Constructors

        #region Windows Forms Layout Code

        /// <summary>
        /// Designer layout code. AcceptButton makes Enter run btnOK_Click, and CancelButton, whose
        /// DialogResult is Cancel, makes Esc close the dialog without credentials.
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseLoginForm));
			this.label3 = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.btnServerBrowse = new System.Windows.Forms.Button();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.lblUserName = new System.Windows.Forms.Label();
			this.optSqlServerSecurity = new System.Windows.Forms.RadioButton();
			this.optIntegratedSecurity = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnDatabaseBrowse = new System.Windows.Forms.Button();
			this.cboDatabase = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(6, 6);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 21);
			this.label3.TabIndex = 0;
			this.label3.Text = "&Server:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(111, 6);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(201, 22);
			this.txtServer.TabIndex = 1;
			this.txtServer.Text = "";
			// 
			// btnServerBrowse
			// 
			this.btnServerBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnServerBrowse.Location = new System.Drawing.Point(315, 6);
			this.btnServerBrowse.Name = "btnServerBrowse";
			this.btnServerBrowse.Size = new System.Drawing.Size(24, 23);
			this.btnServerBrowse.TabIndex = 2;
			this.btnServerBrowse.Text = "...";
			this.btnServerBrowse.Click += new System.EventHandler(this.btnServerBrowse_Click);
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(135, 150);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(204, 22);
			this.txtPassword.TabIndex = 11;
			this.txtPassword.Text = "";
			this.txtPassword.UseSystemPasswordChar = true;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(48, 150);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(81, 21);
			this.lblPassword.TabIndex = 10;
			this.lblPassword.Text = "&Password:";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(135, 123);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(204, 22);
			this.txtUserName.TabIndex = 9;
			this.txtUserName.Text = "";
			// 
			// lblUserName
			// 
			this.lblUserName.Location = new System.Drawing.Point(48, 123);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(81, 21);
			this.lblUserName.TabIndex = 8;
			this.lblUserName.Text = "User &Name:";
			this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// optSqlServerSecurity
			// 
			this.optSqlServerSecurity.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optSqlServerSecurity.Location = new System.Drawing.Point(6, 93);
			this.optSqlServerSecurity.Name = "optSqlServerSecurity";
			this.optSqlServerSecurity.Size = new System.Drawing.Size(333, 24);
			this.optSqlServerSecurity.TabIndex = 7;
			this.optSqlServerSecurity.Text = "&Use Sql Server Security";
			this.optSqlServerSecurity.CheckedChanged += new System.EventHandler(this.securityOptionChecked);
			// 
			// optIntegratedSecurity
			// 
			this.optIntegratedSecurity.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optIntegratedSecurity.Location = new System.Drawing.Point(6, 63);
			this.optIntegratedSecurity.Name = "optIntegratedSecurity";
			this.optIntegratedSecurity.Size = new System.Drawing.Size(333, 24);
			this.optIntegratedSecurity.TabIndex = 6;
			this.optIntegratedSecurity.Text = "Use &Windows Integrated Security";
			this.optIntegratedSecurity.CheckedChanged += new System.EventHandler(this.securityOptionChecked);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 33);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 21);
			this.label1.TabIndex = 3;
			this.label1.Text = "&Database:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(186, 180);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 12;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(264, 180);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 13;
			this.btnCancel.Text = "Cancel";
			// 
			// btnDatabaseBrowse
			// 
			this.btnDatabaseBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDatabaseBrowse.Location = new System.Drawing.Point(315, 33);
			this.btnDatabaseBrowse.Name = "btnDatabaseBrowse";
			this.btnDatabaseBrowse.Size = new System.Drawing.Size(24, 23);
			this.btnDatabaseBrowse.TabIndex = 5;
			this.btnDatabaseBrowse.Text = "...";
			this.btnDatabaseBrowse.Click += new System.EventHandler(this.btnDatabaseBrowse_Click);
			// 
			// cboDatabase
			// 
			this.cboDatabase.Location = new System.Drawing.Point(111, 33);
			this.cboDatabase.Name = "cboDatabase";
			this.cboDatabase.Size = new System.Drawing.Size(201, 22);
			this.cboDatabase.TabIndex = 4;
			// 
			// DatabaseLoginForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(348, 211);
			this.Controls.Add(this.cboDatabase);
			this.Controls.Add(this.btnDatabaseBrowse);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtServer);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.txtUserName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnServerBrowse);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.lblUserName);
			this.Controls.Add(this.optIntegratedSecurity);
			this.Controls.Add(this.optSqlServerSecurity);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DatabaseLoginForm";
			this.Text = "Database Login";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        #region Business logic methods

        /// <summary>
        /// Credentials are built only when the dialog ended with OK; any other result, including
        /// Cancel or closing the window, gives DatabaseCredentials.Empty.
        /// </summary>
        public Renlerio.Core.Mpc.DataAccess.DatabaseCredentials Credentials
        {
            get
            {
                // Each read builds a new object from the current control values, so reads made
                // after the controls change give different credentials.
                return (System.Windows.Forms.DialogResult.OK == this.DialogResult) ?
                    buildCredentials() : 
                    Renlerio.Core.Mpc.DataAccess.DatabaseCredentials.Empty;
            }
        }
        /// <summary>
        /// Reads the controls as they stand, whatever the DialogResult, so getDatabaseList can use
        /// it while the dialog is still open. The last two constructor arguments are -1 on both
        /// branches.
        /// </summary>
        private Renlerio.Core.Mpc.DataAccess.DatabaseCredentials buildCredentials()
        {
            // Integrated sign-in is sent as the user name "SSPI" with a null password, and the
            // typed user name and password are ignored.
            return (optIntegratedSecurity.Checked) ? 
                new Renlerio.Core.Mpc.DataAccess.DatabaseCredentials(
                    txtServer.Text,
                    cboDatabase.Text,
                    "SSPI",
                    null, -1, -1) :
                new Renlerio.Core.Mpc.DataAccess.DatabaseCredentials(
                    txtServer.Text,
                    cboDatabase.Text,
                    txtUserName.Text,
                    txtPassword.Text, -1, -1);
        }

        #endregion Business logic methods

        #region Events

        private void gotFocus(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;

            if(tb != null)
            {
                tb.SelectAll();
            }
        }

        /// <summary>
        /// The current server text is the starting value, and it is replaced only when the instance
        /// dialog returns OK.
        /// </summary>
        private void btnServerBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                // The finally block restores the default cursor even if the instance dialog
                // throws.
                Cursor = Cursors.WaitCursor;

                string server;
                // The picker returns its DialogResult and passes the chosen server name through
                // the out parameter.
                if(System.Windows.Forms.DialogResult.OK == 
                    FormManager.ShowDatabaseInstanceForm(this, txtServer.Text, out server))
                {
                    this.txtServer.Text = server;
                    // Giving focus back to the server box fires gotFocus, which selects the new
                    // name.
                    this.txtServer.Focus();
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult on a modal form closes it.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Both radio buttons share this handler; the sign-in fields are enabled only for SQL
        /// Server security.
        /// </summary>
        private void securityOptionChecked(object sender, System.EventArgs e)
        {
            // Both radio buttons raise CheckedChanged when the choice switches, so this runs twice
            // per switch. Each run reads the same checked state, so the result is the same either
            // way.
            lblUserName.Enabled = 
            txtUserName.Enabled =
            lblPassword.Enabled =
            txtPassword.Enabled = !optIntegratedSecurity.Checked;

            // Security Option got focus
            if(optSqlServerSecurity.Focused)
            {
                // Focus moves only when the user picked the option, not when the constructor
                // checked it in code.
                txtUserName.Focus();
            }
        }

        /// <summary>
        /// Fills the database list by probing the server with the credentials currently typed. Any
        /// failure ends in a message box, and the cursor is reset in every case.
        /// </summary>
        private void btnDatabaseBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                
                // Lets the wait cursor paint before the blocking server queries.
                Application.DoEvents(); 

                // This can throw the ArgumentException for incomplete credentials, or connection
                // errors from the server-level query.
                string[] databases = getDatabaseList();

                if(0 == databases.Length)
                {
                    // DataSource must be cleared first because Items cannot be changed while a
                    // data source is bound.
                    cboDatabase.DataSource = null;
                    cboDatabase.Items.Clear();
                    MsgInfo info = new MsgInfo
                    {
                        Owner   = this,
                        Text    = string.Format("Unable to locate an Renlerio database on {0}.", txtServer.Text),
                        Caption = "Browse for Databases",
                        Buttons = MsgButtons.OK,
                        Icon    = MsgIcon.Asterisk
                    };
                    Msg.Show(info);
                }
                else
                {
                    // Binding the array replaces the earlier list in one step.
                    cboDatabase.DataSource = databases;
                }
            }
            catch(Exception ex)
            {
                // Errors, including the invalid-credentials exception from getDatabaseList, are
                // shown here and not rethrown.
                MsgInfo info = new MsgInfo
                {
                    Owner   = this,
                    Text    = string.Format("Unable to locate an Renlerio database.\n\n{0}", ex.Message),
                    Caption = "Browse for Databases",
                    Buttons = MsgButtons.OK,
                    Icon    = MsgIcon.Asterisk
                };
                Msg.Show(info);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Lists the non-system databases on the server that contain a table named CT_Renlerio, in
        /// sys.databases name order; the array is empty when none match.
        /// </summary>
        private string[] getDatabaseList()
        {
            // The probe is built once and run again against each candidate database, with the
            // table name passed as a parameter.
            DataCommand checkForRenlerioTable = new DataCommand(
                "SELECT [name] FROM sys.tables WHERE [name] = @tableName",
                System.Data.CommandType.Text);
            checkForRenlerioTable.AddParameter("@tableName", DataType.NVarChar).Value = "CT_Renlerio";
            ArrayList targetDatabases = new System.Collections.ArrayList();

            // Uses the sign-in mode the user chose, so integrated security probes as "SSPI" with a
            // null password.
            Renlerio.Core.Mpc.DataAccess.DatabaseCredentials credentials = buildCredentials();
            // Clearing Database keeps the validity check and the first connection at server level.
            credentials.Database = null;
            if(!credentials.IsValid)
            {
                throw new ArgumentException("Please provide valid database credentials.");
            }
            // The connection string is handed over through the logical call context under
            // "dbConnectionString"; the finally block frees that slot on every path.
            System.Runtime.Remoting.Messaging.CallContext.SetData("dbConnectionString", credentials.GetConnectionString());

            try
            {
                // A separate copy whose Database is overwritten for each candidate, while
                // credentials keeps its null Database.
                Renlerio.Core.Mpc.DataAccess.DatabaseCredentials tempCredentials = 
                    new Renlerio.Core.Mpc.DataAccess.DatabaseCredentials(credentials.Server, null, 
                    credentials.UserName, credentials.Password, -1, -1);

                // The reader is opened while the slot holds the server-level string; the loop then
                // points the slot at each database in turn for the table check.
                using(DataCommand getDatabases = new DataCommand(
                          "SELECT [name] FROM sys.databases ORDER BY [name]", System.Data.CommandType.Text))
                using (Microsoft.Data.SqlClient.SqlDataReader reader = Renlerio.Common.DataAccess.Data.GetDataReader(getDatabases))
                {
                    while(reader.Read())
                    {
                        string databaseName = reader.GetString(0);

                        // System databases are never probed.
                        if(!Renlerio.Common.DataAccess.DataUtil.IsSystemDatabase(databaseName))
                        {
                            // A database that cannot be opened or queried is skipped silently.
                            try
                            {
                                tempCredentials.Database = databaseName;
                                System.Runtime.Remoting.Messaging.CallContext.SetData("dbConnectionString", tempCredentials.GetConnectionString());
                                // GetValue gives null when sys.tables has no matching row. A
                                // non-null name means the database has the CT_Renlerio table.
                                if(null != Renlerio.Common.DataAccess.Data.GetValue<string>(checkForRenlerioTable, null))
                                {
                                    targetDatabases.Add(databaseName);
                                }
                            }
                            catch(Exception) {}
                        }
                    }
                }
            }
            finally
            {
                // Frees the slot whether the loop finishes or throws, so the per-database
                // connection string does not remain in the call context after this method.
                System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("dbConnectionString");
            }
            
            // When nothing matched, the empty ArrayList becomes a zero-length string array, which
            // btnDatabaseBrowse_Click treats as the "no database found" case.
            return (string[])targetDatabases.ToArray(typeof(string));
        }
        #endregion Events
    }
}
