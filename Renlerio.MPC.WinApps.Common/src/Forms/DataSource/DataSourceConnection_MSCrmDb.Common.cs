/*
 * Edits a saved connection to a Dynamics CRM SQL Server database. The user types or browses an
 * instance and a database, and these are formatted into a Windows-authentication connection string
 * that the test step opens with a SqlConnection. Text edits and authentication changes call the
 * base Change method. The base Init feeds a stored connection string back through
 * PopulateControls. The authentication combo only enables or disables the user name and password
 * fields; neither its choice nor those fields ever reach the connection string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.MPC.WinApps.Common.Controls;
using Renlerio.MPC.WinApps.Common.Dialogs;
using Renlerio.Core.Utility;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
	public class DataSourceConnection_MSCrmDb : DataSourceConnectionControlCxnBase, IDataSourceConnectionControl
	{
		private const string DefaultConnectionName = "Dynamics CRM Database";
		/// <summary>
		/// Slot 0 takes the instance and slot 1 the database. For example, "srv\inst" and
		/// "Org_MSCRM" give "Data Source=srv\inst; Initial Catalog=Org_MSCRM; Integrated
		/// Security=SSPI;". Security is always SSPI, so the string holds no password and
		/// maskSensitiveData changes nothing.
		/// </summary>
		private const string ConnectionStringFormat = "Data Source={0}; Initial Catalog={1}; Integrated Security=SSPI;";

		private IContainer components;
		private BrowseTextBox txtInstanceName;
		private BrowseTextBox txtDatabaseName;
		private Label lblDesc;
		private GroupBox grpTestValues;
		private Label lblNote;
		private TextBox txtPassword;
		private Label lblPassword;
		private TextBox txtUserName;
		private Label lblUserName;
		private ComboBox cboAuthType;
		private Label lblAuthType;
		private Button btnUseDefault;

		/// <summary>
		/// The EnumDisplay attributes give the text and order that BindEnum shows in the combo.
		/// </summary>
		private enum MSCrmDbAuthType
		{
			[EnumDisplay("Use the same connection as CRMSQL", 0)] 
			CrmSql,
			[EnumDisplay("Revert to IIS App Pool Identity", 1)]
			Revert,
			[EnumDisplay("Impersonate User", 2)]
			Impersonate,
			[EnumDisplay("SQL Authentication", 3)]
			Sql
		}

		public DataSourceConnection_MSCrmDb(IDataSourceConnectionControlHost host, bool initializeForDefault) : base (host)
		{
			this.InitializeComponent();
			this.Title = "Microsoft Dynamics CRM Database";

			// initialize authentication type list
			BindingHelper.BindEnum(this.cboAuthType, false, new[] { MSCrmDbAuthType.CrmSql });
			// The handler is attached after binding, so filling the list does not reach
			// updateForAuthType or Change.
			this.cboAuthType.SelectedValueChanged += this.cboAuthType_SelectedValueChanged;

			// A default start uses a new random Guid, a null name and a null connection string of
			// type CrmDb.
			if(initializeForDefault)
				this.Init(new SavedConnection(Guid.NewGuid(), null, (string)null, SavedConnectionType.CrmDb), "");
		}

		/// <summary>
		/// Gets the connection environment flags that define the context in
		/// which the control is being intialized.
		/// </summary>
		protected override DataSourceConnectionEnvironmentFlags InitEnvFlags
		{
			get	{ return DataSourceConnectionEnvironmentFlags.None; }
		}

		/// <summary>
		/// Gets the type of connection supported by this control.
		/// </summary>
		protected override SavedConnectionType ConnectionType
		{
			get { return SavedConnectionType.CrmDb; }
		}

		/// <summary>
		/// Populates the individual controls with portions of the specified
		/// connection string.
		/// </summary>
		/// <param name="cnStr">The connection string.</param>
		protected override void PopulateControls(string cnStr)
		{
			// An empty string clears both boxes. Otherwise each box gets the value of its key, or
			// empty text when that key is absent.
			if(!string.IsNullOrEmpty(cnStr))
			{
				string extractedStr;

				this.txtInstanceName.Text = SavedConnectionUtil.TryExtractFromConnectionString(cnStr, "Data Source", out extractedStr) ? extractedStr : string.Empty;
				this.txtDatabaseName.Text = SavedConnectionUtil.TryExtractFromConnectionString(cnStr, "Initial Catalog", out extractedStr) ? extractedStr : string.Empty;
			}
			else
			{
				this.txtInstanceName.Clear();
				this.txtDatabaseName.Clear();
			}

			// The connection string stores no authentication type, so each populate resets the
			// combo to CrmSql. updateForAuthType then disables the credential fields.
			this.cboAuthType.SelectedValue = MSCrmDbAuthType.CrmSql;

			this.updateForAuthType();
		}

		/// <summary>
		/// Tests the connection specified by the controls.
		/// </summary>
		protected override void OnTestConnection()
		{
			// get connection string
			string cnStr = this.ConnectionString;

			// create connection
			using (SqlConnection cn = new SqlConnection(cnStr))
			{
				// Open throws on any failure, and the exception leaves this method for the caller
				// to report.
				cn.Open();
				cn.Close();
			}
		}

		/// <summary>
		/// Gets the connection string corresponding to current control state.
		/// </summary>
		/// <param name="maskSensitiveData">Indicates whether to mask sensitive data.</param>
		/// <returns>The connection string if it could be computed; otherwise, null.</returns>
		public override string GetConnectionString(bool maskSensitiveData)
		{
			string instName = this.GetText(this.txtInstanceName);
			string dbName = this.GetText(this.txtDatabaseName);
			// Don't check Auth options, CRM Db connection does not support that aspect
			bool IsSpecified =
				!string.IsNullOrEmpty(instName) ||
				!string.IsNullOrEmpty(dbName);

			// Null comes back only when both boxes are empty. With just one filled, the other slot
			// stays blank, e.g. "Data Source=; Initial Catalog=Org_MSCRM; Integrated
			// Security=SSPI;".
			if (!IsSpecified)
				return null;

			return string.Format(ConnectionStringFormat, instName, dbName);
		}

		private void txtInstanceName_Browse(object sender, EventArgs e)
		{
			string instName;

			// The box changes only on OK, and its TextChanged then raises Change.
			if (DialogResult.OK == FormManager.ShowDatabaseInstanceForm(this, this.txtInstanceName.Text, out instName))
				this.txtInstanceName.Text = instName;
		}

		/// <summary>
		/// Enumerates databases for the specified instance.
		/// </summary>
		/// <param name="instanceName">Name of the instance.</param>
		private static IEnumerable<string> enumDatabases(object instanceName)
		{
			// attempt to retrieve a list of databases using the credentials
			IEnumerable<string> databaseList;
            // This iterator runs lazily, when the selection form enumerates it. A failure to list
            // databases ends the sequence empty and raises no exception.
            try
            {
                ServerCredentials creds = new ServerCredentials((string)instanceName, "SSPI", null);
                databaseList = DataUtil.GetDatabaseList(creds);
            }
            catch (Exception)
            {
                databaseList = null;
            }

			// check for null
			if (null == databaseList)
				yield break;

			// return the database names that end with _MSCRM
			foreach (string dbName in databaseList.Where(delegate(string dbName) { return dbName.EndsWith("_MSCRM", StringComparison.InvariantCultureIgnoreCase); }))
				yield return dbName;
		}

		private void txtDatabaseName_Browse(object sender, EventArgs e)
		{
			// get the instance name from the server name text box
			string instName = this.GetText(this.txtInstanceName);

			// ensure an instance has been specified
			if (string.IsNullOrEmpty(instName))
			{
				// Without an instance there is nothing to enumerate, so the selection form is
				// never opened.
				Msg.Show(new MsgInfo
				{
					Owner = this,
					Text = "Please specify a SQL Server instance.",
					Caption = "Instance not specified",
					Buttons = MsgButtons.OK,
					Icon = MsgIcon.Asterisk
				});

				return;
			}

			// show item selection form
			string newDbName;

			// The lambda reads the instance box again each time the form asks for items.
			if (DialogResult.OK == FormManager.ShowItemSelectionForm(this, () => enumDatabases(this.GetText(this.txtInstanceName)), "Available Databases", this.GetText(this.txtDatabaseName), out newDbName))
				this.txtDatabaseName.Text = newDbName;
		}

		private void textChanged(object sender, EventArgs e)
		{
			this.Change();
		}

		private void cboAuthType_SelectedValueChanged(object sender, EventArgs e)
		{
			this.updateForAuthType();
			this.Change();
		}

		private void updateForAuthType()
		{
			MSCrmDbAuthType authType = (MSCrmDbAuthType)this.cboAuthType.SelectedValue;

			// update the label and text box for user name/password
			bool enableUserPass = (MSCrmDbAuthType.Impersonate == authType || MSCrmDbAuthType.Sql == authType);

			// Only Impersonate and Sql enable these fields; CrmSql and Revert disable them.
			this.lblUserName.Enabled = enableUserPass;
			this.txtUserName.Enabled = enableUserPass;
			this.lblPassword.Enabled = enableUserPass;
			this.txtPassword.Enabled = enableUserPass;
		}

		private void btnUseDefault_Click(object sender, EventArgs e)
		{
			// Only the connection name changes; the instance and database boxes keep their text.
			this.ConnectionName = DefaultConnectionName;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			Label label1;
			Label label2;
			Panel pnlContent;
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DataSourceConnection_MSCrmDb));
			this.lblNote = new Label();
			this.btnUseDefault = new Button();
			this.lblDesc = new Label();
			this.lblAuthType = new Label();
			this.grpTestValues = new GroupBox();
			this.txtDatabaseName = new BrowseTextBox(this.components);
			this.txtInstanceName = new BrowseTextBox(this.components);
			this.cboAuthType = new ComboBox();
			this.txtPassword = new TextBox();
			this.lblPassword = new Label();
			this.lblUserName = new Label();
			this.txtUserName = new TextBox();
			label1 = new Label();
			label2 = new Label();
			pnlContent = new Panel();
			pnlContent.SuspendLayout();
			this.grpTestValues.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new Point(11, 23);
			label1.Name = "label1";
			label1.Size = new Size(82, 13);
			label1.TabIndex = 0;
			label1.Text = "&Instance Name";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new Point(11, 64);
			label2.Name = "label2";
			label2.Size = new Size(87, 13);
			label2.TabIndex = 2;
			label2.Text = "&Database Name";
			// 
			// pnlContent
			// 
			pnlContent.Controls.Add(this.lblNote);
			pnlContent.Controls.Add(this.btnUseDefault);
			pnlContent.Controls.Add(this.lblDesc);
			pnlContent.Controls.Add(this.lblAuthType);
			pnlContent.Controls.Add(this.grpTestValues);
			pnlContent.Controls.Add(this.cboAuthType);
			pnlContent.Controls.Add(this.txtPassword);
			pnlContent.Controls.Add(this.lblPassword);
			pnlContent.Controls.Add(this.lblUserName);
			pnlContent.Controls.Add(this.txtUserName);
			pnlContent.Dock = DockStyle.Fill;
			pnlContent.Location = new Point(0, 78);
			pnlContent.Name = "pnlContent";
			pnlContent.Size = new Size(500, 302);
			pnlContent.TabIndex = 1;
			// 
			// lblNote
			// 
			this.lblNote.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblNote.AutoSize = true;
			this.lblNote.ForeColor = Color.Maroon;
			this.lblNote.Location = new Point(3, 0);
			this.lblNote.Name = "lblNote";
			this.lblNote.Size = new Size(476, 26);
			this.lblNote.TabIndex = 0;
			this.lblNote.Text = "IMPORTANT NOTE:  This connection is resolved at runtime by the configurator. Make sure\r\nthe CRMSQL Function Settings section is populated using the Renlerio Config File Editor.";
			// 
			// btnUseDefault
			// 
			this.btnUseDefault.Location = new Point(3, 162);
			this.btnUseDefault.Name = "btnUseDefault";
			this.btnUseDefault.Size = new Size(79, 23);
			this.btnUseDefault.TabIndex = 8;
			this.btnUseDefault.Text = "Use &Default";
			this.btnUseDefault.UseVisualStyleBackColor = true;
			this.btnUseDefault.Click += new EventHandler(this.btnUseDefault_Click);
			// 
			// lblDesc
			// 
			this.lblDesc.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lblDesc.Location = new Point(4, 162);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new Size(261, 134);
			this.lblDesc.TabIndex = 7;
			this.lblDesc.Text = resources.GetString("lblDesc.Text");
			this.lblDesc.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// lblAuthType
			// 
			this.lblAuthType.AutoSize = true;
			this.lblAuthType.Location = new Point(4, 41);
			this.lblAuthType.Name = "lblAuthType";
			this.lblAuthType.Size = new Size(112, 13);
			this.lblAuthType.TabIndex = 1;
			this.lblAuthType.Text = "&Authentication Type:";
			// 
			// grpTestValues
			// 
			this.grpTestValues.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.grpTestValues.Controls.Add(this.txtDatabaseName);
			this.grpTestValues.Controls.Add(this.txtInstanceName);
			this.grpTestValues.Controls.Add(label1);
			this.grpTestValues.Controls.Add(label2);
			this.grpTestValues.Location = new Point(271, 180);
			this.grpTestValues.Name = "grpTestValues";
			this.grpTestValues.Padding = new Padding(8);
			this.grpTestValues.Size = new Size(226, 116);
			this.grpTestValues.TabIndex = 9;
			this.grpTestValues.TabStop = false;
			this.grpTestValues.Text = "Test Values";
			// 
			// txtDatabaseName
			// 
			this.txtDatabaseName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtDatabaseName.Location = new Point(11, 80);
			this.txtDatabaseName.Name = "txtDatabaseName";
			this.txtDatabaseName.Size = new Size(204, 22);
			this.txtDatabaseName.Style = BrowseTextBoxStyle.Default;
			this.txtDatabaseName.TabIndex = 3;
			this.txtDatabaseName.Browse += new EventHandler(this.txtDatabaseName_Browse);
			this.txtDatabaseName.TextChanged += new EventHandler(this.textChanged);
			// 
			// txtInstanceName
			// 
			this.txtInstanceName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtInstanceName.Location = new Point(11, 39);
			this.txtInstanceName.Name = "txtInstanceName";
			this.txtInstanceName.Size = new Size(204, 22);
			this.txtInstanceName.Style = BrowseTextBoxStyle.Default;
			this.txtInstanceName.TabIndex = 1;
			this.txtInstanceName.Browse += new EventHandler(this.txtInstanceName_Browse);
			this.txtInstanceName.TextChanged += new EventHandler(this.textChanged);
			// 
			// cboAuthType
			// 
			this.cboAuthType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboAuthType.FormattingEnabled = true;
			this.cboAuthType.Location = new Point(122, 38);
			this.cboAuthType.Margin = new Padding(3, 8, 3, 3);
			this.cboAuthType.Name = "cboAuthType";
			this.cboAuthType.Size = new Size(375, 21);
			this.cboAuthType.TabIndex = 2;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new Point(122, 93);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new Size(230, 22);
			this.txtPassword.TabIndex = 6;
			this.txtPassword.UseSystemPasswordChar = true;
			// 
			// lblPassword
			// 
			this.lblPassword.AutoSize = true;
			this.lblPassword.Location = new Point(57, 96);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new Size(59, 13);
			this.lblPassword.TabIndex = 5;
			this.lblPassword.Text = "&Password:";
			// 
			// lblUserName
			// 
			this.lblUserName.AutoSize = true;
			this.lblUserName.Location = new Point(51, 68);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new Size(65, 13);
			this.lblUserName.TabIndex = 3;
			this.lblUserName.Text = "&User Name:";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new Point(122, 65);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new Size(230, 22);
			this.txtUserName.TabIndex = 4;
			// 
			// DataSourceConnection_MSCrmDb
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(pnlContent);
			this.Name = "DataSourceConnection_MSCrmDb";
			this.Size = new Size(500, 420);
			this.Controls.SetChildIndex(pnlContent, 0);
			pnlContent.ResumeLayout(false);
			pnlContent.PerformLayout();
			this.grpTestValues.ResumeLayout(false);
			this.grpTestValues.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
