using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Renlerio.Common.DataAccess;
using Renlerio.MPC.WinApps.Common.Controls;
using Renlerio.MPC.WinApps.Common.Dialogs;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
	/// <summary>
	/// Editor for the single web configurator connection. Its name is fixed and cannot be edited,
	/// and it uses a reserved connection ID instead of a new one.
	/// </summary>
	public class DataSourceConnection_WebConfig : DataSourceConnectionControlCxnBase
	{
		private const string FixedConnectionName = "Web Configurator Database";
		private const string ConnectionStringFormat = "Data Source={0}; Initial Catalog={1}; Integrated Security=SSPI;";

		private IContainer components;
		private BrowseTextBox txtInstanceName;
		private BrowseTextBox txtDatabaseName;
		private Label lblDesc;
		private GroupBox grpTestValues;
		private Label lblNote;

		public DataSourceConnection_WebConfig(IDataSourceConnectionControlHost host, bool initializeForDefault) : base (host)
		{
			this.InitializeComponent();
			this.Title = "Renlerio Web Configurator Database";

			// Setting both the original and the current name to the same value keeps the fixed
			// name from counting as a user change.
			this.OrigConnectionName = FixedConnectionName;
			this.ConnectionName = FixedConnectionName;
			// Locks the name after it is set, so the fixed name is kept.
			this.AllowConnectionName = false;

			// The reserved ID means every default instance refers to the same saved connection.
			if(initializeForDefault)
				this.Init(new SavedConnection(SavedConnection.ReservedConnectionId_WebConfig, FixedConnectionName, (string)null, SavedConnectionType.WebConfig), "");
		}

		/// <summary>
		/// Gets a value indicating whether this connection is changed when it is created.
		/// </summary>
		/// <value><c>true</c> if changed on create; otherwise, <c>false</c>.</value>
		public override bool ChangedOnCreate
		{
			// Always true, so a new web configurator connection counts as changed right after
			// creation, even with nothing entered.
			get	{ return true; }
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
			get { return SavedConnectionType.WebConfig; }
		}

		/// <summary>
		/// Populates the individual controls with portions of the specified
		/// connection string.
		/// </summary>
		/// <param name="cnStr">The connection string.</param>
		protected override void PopulateControls(string cnStr)
		{
			if (!string.IsNullOrEmpty(cnStr))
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

			// Either name alone is enough; the string is still built with the other part empty.
			bool IsSpecified =
				!string.IsNullOrEmpty(instName) ||
				!string.IsNullOrEmpty(dbName);

			if (!IsSpecified)
				return null;

			// Example: instance "SQL01" and database "WebCfg" give "Data Source=SQL01; Initial
			// Catalog=WebCfg; Integrated Security=SSPI;".
			return string.Format(ConnectionStringFormat, instName, dbName);
		}

		private void txtInstanceName_Browse(object sender, EventArgs e)
		{
			string instName;

			if (DialogResult.OK == FormManager.ShowDatabaseInstanceForm(this, this.txtInstanceName.Text, out instName))
				this.txtInstanceName.Text = instName;
		}

		/// <summary>
		/// Enumerates databases for the specified instance.
		/// </summary>
		/// <param name="instanceName">Name of the instance.</param>
		private static IEnumerable<string> enumDatabases(object instanceName)
		{
			// intialize
			ServerCredentials creds = null;

			// attempt to retrieve a list of databases using the credentials
			IEnumerable<string> databaseList;
			// A failed listing yields an empty sequence instead of an error.
			try
			{
				creds = new ServerCredentials((string)instanceName, "SSPI", null);
				databaseList = DataUtil.GetDatabaseList(creds);
			}
			catch (Exception)
			{
				databaseList = null;
			}

			// check for null
			if (null == databaseList)
				yield break;

			// return the database names that are Renlerio databases
			foreach (string dbName in databaseList)
				if (DataUtil.IsRenlerioDatabase(new DatabaseCredentials(creds, dbName)))
					yield return dbName;
		}

		private void txtDatabaseName_Browse(object sender, EventArgs e)
		{
			// get the instance name from the server name text box
			string instName = this.GetText(this.txtInstanceName);

			// ensure an instance has been specified
			if (string.IsNullOrEmpty(instName))
			{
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

			// The instance is read again at enumeration time, not taken from the check above.
			if (DialogResult.OK == FormManager.ShowItemSelectionForm(this, () => enumDatabases(this.GetText(this.txtInstanceName)), "Available Databases", this.GetText(this.txtDatabaseName), out newDbName))
				this.txtDatabaseName.Text = newDbName;
		}

		private void textChanged(object sender, EventArgs e)
		{
			this.Change();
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
			Panel pnlContents;
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DataSourceConnection_WebConfig));
			this.lblNote = new Label();
			this.lblDesc = new Label();
			this.grpTestValues = new GroupBox();
			this.txtDatabaseName = new BrowseTextBox(this.components);
			this.txtInstanceName = new BrowseTextBox(this.components);
			label1 = new Label();
			label2 = new Label();
			pnlContents = new Panel();
			pnlContents.SuspendLayout();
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
			// pnlContents
			// 
			pnlContents.Controls.Add(this.lblNote);
			pnlContents.Controls.Add(this.lblDesc);
			pnlContents.Controls.Add(this.grpTestValues);
			pnlContents.Dock = DockStyle.Fill;
			pnlContents.Location = new Point(0, 78);
			pnlContents.Name = "pnlContents";
			pnlContents.Size = new Size(500, 261);
			pnlContents.TabIndex = 1;
			// 
			// lblNote
			// 
			this.lblNote.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblNote.AutoSize = true;
			this.lblNote.ForeColor = Color.Maroon;
			this.lblNote.Location = new Point(3, 0);
			this.lblNote.Name = "lblNote";
			this.lblNote.Size = new Size(435, 13);
			this.lblNote.TabIndex = 0;
			this.lblNote.Text = "IMPORTANT NOTE:  This connection is resolved at runtime by the Web Configurator.";
			// 
			// lblDesc
			// 
			this.lblDesc.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lblDesc.Location = new Point(3, 32);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new Size(494, 100);
			this.lblDesc.TabIndex = 1;
			this.lblDesc.Text = resources.GetString("lblDesc.Text");
			// 
			// grpTestValues
			// 
			this.grpTestValues.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.grpTestValues.Controls.Add(this.txtDatabaseName);
			this.grpTestValues.Controls.Add(this.txtInstanceName);
			this.grpTestValues.Controls.Add(label1);
			this.grpTestValues.Controls.Add(label2);
			this.grpTestValues.Location = new Point(7, 135);
			this.grpTestValues.Name = "grpTestValues";
			this.grpTestValues.Padding = new Padding(8);
			this.grpTestValues.Size = new Size(324, 124);
			this.grpTestValues.TabIndex = 2;
			this.grpTestValues.TabStop = false;
			this.grpTestValues.Text = "Test Values";
			// 
			// txtDatabaseName
			// 
			this.txtDatabaseName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtDatabaseName.Location = new Point(11, 80);
			this.txtDatabaseName.Name = "txtDatabaseName";
			this.txtDatabaseName.Size = new Size(302, 22);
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
			this.txtInstanceName.Size = new Size(302, 22);
			this.txtInstanceName.Style = BrowseTextBoxStyle.Default;
			this.txtInstanceName.TabIndex = 1;
			this.txtInstanceName.Browse += new EventHandler(this.txtInstanceName_Browse);
			this.txtInstanceName.TextChanged += new EventHandler(this.textChanged);
			// 
			// DataSourceConnection_WebConfig
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(pnlContents);
			this.Name = "DataSourceConnection_WebConfig";
			this.Size = new Size(500, 379);
			this.Controls.SetChildIndex(pnlContents, 0);
			pnlContents.ResumeLayout(false);
			pnlContents.PerformLayout();
			this.grpTestValues.ResumeLayout(false);
			this.grpTestValues.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
