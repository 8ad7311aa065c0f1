/*
 * Base WinForms user control for editing a saved data-source connection whose connection string
 * can differ per environment. A toolbar drop-down lists the host's environments plus any found
 * only in the loaded connection. Picking one stores the edited string for the old environment and
 * loads the new environment's string into derived-class controls through PopulateControls. Strings
 * are kept in a case-insensitive dictionary of EnvCnStr entries: derived classes call Change to
 * mark the current entry stale, and updateConnectionString later rebuilds it from
 * GetConnectionString and raises the Changed flag. After construction, Init must be called to load
 * a connection and select an environment; Revert goes back to that connection, and ConnectionInfo
 * packs every non-blank string into a new SavedConnection.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.MPC.WinApps.Common.Controls;
using Renlerio.MPC.WinApps.Common.Drawing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
	/// <summary>
	/// Derived classes supply the connection-specific parts by overriding ConnectionType,
	/// GetConnectionString, PopulateControls, OnTestConnection and EvalControlForEnabledState; the
	/// base returns None, null or no-ops for these.
	/// </summary>
	public abstract class DataSourceConnectionControlCxnBase : DataSourceConnectionControlBase, IDataSourceConnectionControl
	{
		public const string DefaultEnvironmentDisplayName = "Default Connection";
		public const string MaskedValue = "********";
		/// <summary>
		/// Pixel offsets for the separator line that OnPaint draws under the toolbar.
		/// </summary>
		private const int HMARGIN = 3;
		private const int VMARGIN = 2;

		/// <summary>
		/// Set by Init and reread by Revert; while it is null, clicking an environment item only
		/// updates the drop-down label and swaps no connection strings.
		/// </summary>
		private SavedConnection _initConnection;

		private readonly Font _defaultMenuFont;
		private readonly Font _boldMenuFont;
		/// <summary>
		/// Backing field for Changed; toolEnvItem_Click reads it directly so it avoids the getter's
		/// call to updateConnectionString.
		/// </summary>
		private bool _changed;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Panel pnlTestConnection;
		private System.Windows.Forms.ToolStripLabel toolTitle;
		private Renlerio.MPC.WinApps.Common.Controls.CleanToolStripCheckButton toolDisabled;
		private Renlerio.MPC.WinApps.Common.Controls.CleanToolStrip tools;
		private System.Windows.Forms.ToolStripSeparator toolEnvSep;
		private System.Windows.Forms.Panel pnlConnectionName;
		private System.Windows.Forms.TextBox txtConnectionName;
		private System.Windows.Forms.Label lblConnectionName;
		private System.Windows.Forms.ToolStripButton toolEnvClear;
		private System.Windows.Forms.ToolStripDropDownButton toolEnv;

		// stores a connection string for a given environment
		private class EnvCnStr
		{
			/// <summary>
			/// Value at construction that Changed compares CnStr against; updateConnectionString
			/// creates entries with a null original, so a new entry holding any non-null string
			/// reports Changed.
			/// </summary>
			private readonly string _origCnStr;

			public EnvCnStr(string envName, string connectionString)
			{
				EnvName = envName;
				CnStr = connectionString;
				_origCnStr = connectionString;
				IsStale = false;
			}

			public string EnvName { get; }

			public string CnStr { get; set; }

			public bool Changed => !StringExt.AreEqual(CnStr, _origCnStr);

			/// <summary>
			/// Set by Change when the derived controls were edited; it means CnStr must be reread
			/// from GetConnectionString before use.
			/// </summary>
			public bool IsStale { get; set; }

			/// <summary>
			/// Entries with a null, empty or whitespace string are skipped by
			/// EnumValidConnectionStrings, so they are left out of ConnectionInfo.
			/// </summary>
			public bool IsValid => !string.IsNullOrWhiteSpace(CnStr);
		}

		// Maps environment name to connection string in that environment.
		// If an entry does not exist for an environment, then a default connection string is assumed.
		private readonly CaseInsensitiveDictionary<EnvCnStr> _connectionStrings =
			new CaseInsensitiveDictionary<EnvCnStr>();

		/// <summary>
		/// The empty name is the key of the default environment, which is the first drop-down item
		/// that populateEnvironmentList adds.
		/// </summary>
		private string _currentEnvironmentName = "";

		// stores the data for a single environment
		private class EnvEntry
		{
			/// <summary>
			/// IsUserEnv marks environments that appear in a loaded connection but not in the
			/// host's list; they are drawn in red and removed at the next repopulation.
			/// </summary>
			public EnvEntry(string envName, bool isUserEnv = false)
				: this(envName, envName, isUserEnv)
			{
			}

			public EnvEntry(string envName, string displayName, bool isUserEnv = false)
			{
				EnvName = envName;
				DisplayName = displayName ?? envName;
				IsUserEnv = isUserEnv;
			}

			public string EnvName { get; }
			public string DisplayName { get; }
			public bool IsUserEnv { get; }

			public override string ToString()
			{
				return DisplayName;
			}
		}

		/// <summary>
		/// The first item, the default environment, is clicked so the drop-down label is set;
		/// because _initConnection is still null, that click loads no strings. The menu font is
		/// cloned so that bolding items does not change toolEnv's own font. The dictionary and
		/// OrigConnectionName are reset at the end so Init starts from an empty state.
		/// </summary>
		protected DataSourceConnectionControlCxnBase(IDataSourceConnectionControlHost host) : base(host)
		{
            InitializeComponent();

			_defaultMenuFont = (Font)toolEnv.Font.Clone();
			_boldMenuFont = new Font(_defaultMenuFont, FontStyle.Bold);

			SetConnectionStatus(string.Empty);
			populateEnvironmentList();
			if (toolEnv.DropDownItems.Count > 0)
			{
				toolEnv.DropDownItems[0].PerformClick();
			}

			if (!WinAppsUtil.IsVisualStylesEnabled())
			{
				toolTitle.Font = new Font(toolTitle.Font, FontStyle.Regular);
			}

			_connectionStrings.Clear();
			OrigConnectionName = null;
		}

		public event EventHandler<EventArgs> DisabledStateChanged;
		public event EventHandler<EventArgs> EnvironmentChanged;
		public event EventHandler<EventArgs> EnvironmentCleared;

		public string Title
		{
			get { return toolTitle.Text; }
			set { toolTitle.Text = value; }
		}

		protected void HideTitle()
		{
			toolTitle.Visible = false;
		}

		protected void HideDisabledCheckbox()
		{
			toolDisabled.Visible = false;
		}

		public virtual bool ChangedOnCreate
		{
			get
			{
				return false;
			}
		}

		protected virtual void PopulateControls(string connectionString)
		{
		}

		/// <summary>
		/// Reading runs updateConnectionString first, so any pending edits in the derived controls
		/// are captured and can turn the flag true; the setter only stores the value.
		/// </summary>
		public bool Changed
		{
			get
			{
				updateConnectionString();
				
				return _changed;
			}
			set
			{
				_changed = value;
			}
		}

		/// <summary>
		/// Returns SavedConnection.Empty when the type is None. Otherwise it refreshes the current
		/// environment's string and builds a new object from the id, name, valid strings and
		/// disabled state each time it is read.
		/// </summary>
		public virtual SavedConnection ConnectionInfo
		{
			get
			{
				if (ConnectionType == SavedConnectionType.None)
				{
					return SavedConnection.Empty;
				}

				updateConnectionString();
				return new SavedConnection(ConnectionId, ConnectionName,
						EnumValidConnectionStrings().ToList(),
						ConnectionType) { 
					IsDisabled = IsConnectionDisabled
				};
			}
		}

		public Guid ConnectionId { get; private set; }

		public string OrigConnectionName { get; protected set; }

		/// <summary>
		/// Derived classes build the string from their controls; Changed, ConnectionInfo and
		/// environment switching all call it with false, which requests the unmasked value.
		/// </summary>
		public virtual string GetConnectionString(bool maskSensitiveData)
		{
			return null;
		}

		protected virtual SavedConnectionType ConnectionType
		{
			get { return SavedConnectionType.None; }
		}


		protected string ConnectionName
		{
			get { return GetText(txtConnectionName); }
			set { SetText(txtConnectionName, value); }
		}

		protected bool AllowConnectionName
		{
			get { return pnlConnectionName.Visible; }
			set { pnlConnectionName.Visible = value; }
		}

		/// <summary>
		/// The getter has the side effects of updateConnectionString: it may create or refresh a
		/// dictionary entry and set Changed.
		/// </summary>
		protected string ConnectionString => updateConnectionString();

		/// <summary>
		/// When enabled, a missing entry is created from the controls, and a stale one is reread.
		/// Example: "QA" was loaded as "A", the user edits so the controls give "B", and Change
		/// marks the entry stale; the next call stores "B", and because "B" differs from "A" it
		/// sets Changed. Changed is only ever set to true here, never cleared. When disabled, the
		/// controls are not read and the stored string, or null, is returned.
		/// </summary>
		private string updateConnectionString()
		{
			string connectionString;

			if (_isEnabled)
			{
				if (!_connectionStrings.TryGetValue(_currentEnvironmentName, out EnvCnStr cnStr))
				{
					cnStr = new EnvCnStr(_currentEnvironmentName, null) { CnStr = GetConnectionString(false) };
					_connectionStrings[_currentEnvironmentName] = cnStr;
				}
				else if (cnStr.IsStale)
				{
					cnStr.CnStr = GetConnectionString(false);
					cnStr.IsStale = false;
				}

				if (cnStr.Changed)
				{
					Changed = true;
				}

				connectionString = cnStr.CnStr;
			}
			else
			{
				connectionString = _connectionStrings.TryGetValue(_currentEnvironmentName, out EnvCnStr cnStr)
					? cnStr.CnStr
					: null;
			}

			return connectionString;
		}

		/// <summary>
		/// The environment name in each tuple is the dictionary key.
		/// </summary>
		protected IEnumerable<(string env, string cnStr)> EnumValidConnectionStrings()
		{
			return _connectionStrings.Where(kvp => kvp.Value.IsValid)
				.Select(kvp => (kvp.Key, kvp.Value.CnStr));
		}

		protected string GetText(TextBox textBox)
		{
			return textBox.Text.Trim();
		}

		/// <summary>
		/// Assigning Text raises TextChanged, which sets Changed; for that reason Init and Revert
		/// clear Changed as their last step.
		/// </summary>
		protected void SetText(TextBox textBox, string value)
		{
			textBox.Text = value?.Trim() ?? string.Empty;
		}

		/// <summary>
		/// Strings are copied before populate so populate can find the current environment's entry.
		/// Setting SelectedEnvironmentName clicks an item, which loads that environment into the
		/// controls. Changed is cleared last because filling the controls and the name box raises
		/// change handlers.
		/// </summary>
		public void Init(SavedConnection connection, string envName)
		{
			_initConnection = connection;

			if (IsSet(DataSourceConnectionFlags.CxnName_Disallowed, InitFlags))
			{
				AllowConnectionName = false;
			}

			if (connection != null)
			{
				cloneConnectionStrings(connection);
				ConnectionId = connection.ConnectionId;
				populate(connection);
			}
			else
			{
				_connectionStrings.Clear();
				IsConnectionDisabled = false;
			}

			SelectedEnvironmentName = envName;

			// The title is replaced only when all three connection-name flags are set together.
			if ((InitFlags & (DataSourceConnectionFlags.CxnName_Disallowed | DataSourceConnectionFlags.CxnName_DefaultEmpty 
				| DataSourceConnectionFlags.CxnName_Required)) == (DataSourceConnectionFlags.CxnName_Disallowed | DataSourceConnectionFlags.CxnName_DefaultEmpty
				| DataSourceConnectionFlags.CxnName_Required))
			{
				Title = "Design Center Database Connection";
			}

			Changed = false;
		}

		/// <summary>
		/// Throws away the edits by copying the initial strings again and refilling the controls;
		/// the selected environment stays as it is.
		/// </summary>
		public void Revert()
		{
			if (_initConnection != null)
			{
				cloneConnectionStrings(_initConnection);
				populate(_initConnection);
			}
			else
			{
				_connectionStrings.Clear();
				IsConnectionDisabled = false;
			}
			Changed = false;
		}

		/// <summary>
		/// The current environment's entry is looked up before the list is rebuilt. Items for which
		/// connection.HasEnvironment(name, true) holds are shown in bold. The finally block clears
		/// the entry's stale flag, so Change calls made while the controls are being filled do not
		/// count as user edits.
		/// </summary>
		private void populate(SavedConnection connection)
		{
			_connectionStrings.TryGetValue(_currentEnvironmentName, out EnvCnStr cnStr);

			try
			{
				if (!string.IsNullOrEmpty(connection.ConnectionName))
				{
					OrigConnectionName = connection.ConnectionName;
					ConnectionName = OrigConnectionName;
				}

				IsConnectionDisabled = connection.IsDisabled;

				populateEnvironmentList(connection);

				foreach (CleanToolStripMenuRadioItem item in toolEnv.DropDownItems)
				{
					EnvEntry entry = (EnvEntry)item.Tag;
					item.Font = connection.HasEnvironment(entry.EnvName, true) ? _boldMenuFont : _defaultMenuFont;
				}

				if (cnStr != null)
				{
					PopulateControls(cnStr.CnStr);
				}
			}
			finally
			{
				if (cnStr != null)
				{
					cnStr.IsStale = false;
				}
			}
		}

		/// <summary>
		/// Without an entry for the current environment, PopulateControls gets null, and the
		/// derived controls are left to show an empty connection.
		/// </summary>
		private void populateConnectionData()
		{
			if (_connectionStrings.TryGetValue(_currentEnvironmentName, out EnvCnStr cnStr))
			{
				PopulateControls(cnStr.CnStr);
				cnStr.IsStale = false;
			}
			else
			{
				PopulateControls(null);
			}
		}

		/// <summary>
		/// Each entry starts with its original equal to its current string, so none reports
		/// Changed; a later name that matches an earlier one case-insensitively overwrites it.
		/// </summary>
		private void cloneConnectionStrings(SavedConnection connection)
		{
			_connectionStrings.Clear();

			foreach (var kvp in connection.EnumConnectionStrings())
			{
				string env = kvp.Item1;
				string cnStr = kvp.Item2;

				EnvCnStr item = new EnvCnStr(env, cnStr);
				_connectionStrings[env] = item;
			}
		}

		/// <summary>
		/// Results that need no connection attempt are returned as tasks that were already started.
		/// The continuation runs on the caller's synchronization context, so the status label is
		/// updated on the UI thread, and the method must therefore be called from that thread. A
		/// runtime-only connection returns true without any attempt.
		/// </summary>
		internal Task<bool> TestConnection()
		{
			SetConnectionStatus("Connecting...", DataSourceTestConnectionResult.None);

			SavedConnection cn = ConnectionInfo;
			// && binds tighter than ||: the test fails when there is no connection, or when there
			// is no string for the current environment and the connection is not runtime-only.
			if (cn == null || !cn.HasEnvironment(_currentEnvironmentName, true) && !cn.IsRuntimeConnectionString)
			{
				SetConnectionStatus("Invalid connection string; missing parameters.", 
					DataSourceTestConnectionResult.Information);

				// if no connection attempt was made, return false
				return Task.Factory.StartNew(() => false);
			}

			if (string.IsNullOrEmpty(cn.ConnectionString) && cn.IsRuntimeConnectionString)
			{
				// if runtime string only, then don't attempt validation
				//		at this point. 
				SetConnectionStatus("No connection attempted; runtime connection information not available.", 
					DataSourceTestConnectionResult.Information);
				return Task.Factory.StartNew(() => true);
			}

			// A derived OnTestConnection reports failure by throwing; the message of the first
			// inner exception becomes the status text.
			return Task.Factory.StartNew(OnTestConnection)
				.ContinueWith(task =>
				{
					bool result = false;
					if (task.IsFaulted)
					{
						SetConnectionStatus(task.Exception.InnerExceptions.First().Message, 
							DataSourceTestConnectionResult.Error);
					}
					else if (task.IsCanceled)
					{
						SetConnectionStatus("Cancelled.", DataSourceTestConnectionResult.Information);
					}
					else
					{
						result = true;
						SetConnectionStatus("Connection successful.", DataSourceTestConnectionResult.Success);
					}

					return result;
				}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		protected virtual void OnTestConnection()
		{
		}

		protected internal void SetConnectionStatus(string status, 
			DataSourceTestConnectionResult result = DataSourceTestConnectionResult.None)
		{
            lblStatus.Text = status;
		}

		/// <summary>
		/// With no connection, the list is rebuilt from Host: the default item followed by each
		/// host name. With a connection, earlier user environments are removed (back to front, so
		/// the indexes still to visit do not shift), then names present only in the connection are
		/// appended in red. The environment controls are shown only for more than one item and
		/// nonzero InitEnvFlags; a host with no names gives one item, so they are hidden.
		/// </summary>
		private void populateEnvironmentList(SavedConnection cn = null)
		{
			CleanToolStripMenuRadioItem addItem(string envName, string dispName, bool isUserEnv)
			{
				EnvEntry entry = new EnvEntry(envName, dispName, isUserEnv);
				var item = new CleanToolStripMenuRadioItem
				{
					Text = entry.DisplayName,
					Tag = entry,
					CheckOnClick = true
				};

				item.Click += toolEnvItem_Click;

				toolEnv.DropDownItems.Add(item);

				return item;
			}

			void removeItem(CleanToolStripMenuRadioItem item)
			{
				item.Click -= toolEnvItem_Click;
				toolEnv.DropDownItems.Remove(item);
			}

			if (cn == null)
			{
				toolEnv.DropDownItems.Clear();

				if (Host != null)
				{
					addItem(string.Empty, DefaultEnvironmentDisplayName, false);

					foreach (string s in Host.GetEnvironmentNames())
					{
						addItem(s, null, false);
					}
				}
			}
			else
			{
				// exists in connection but not Host
				for (int i = toolEnv.DropDownItems.Count - 1; i >= 0; i--)
				{
					var item = (CleanToolStripMenuRadioItem)toolEnv.DropDownItems[i];
					var entry = (EnvEntry)item.Tag;

					if (entry.IsUserEnv)
					{
						removeItem(item);
					}
				}

				// create list of listed environments
				var listedEnvs = toolEnv.DropDownItems.Cast<CleanToolStripMenuRadioItem>().Select(x => x.Tag)
					.Cast<EnvEntry>().Select(x => x.EnvName).ToArray();

				var connectedEnvs = cn.EnumConnectionStrings().Select(x => x.Item1).ToArray();
				var addedEnvs = connectedEnvs.Except(listedEnvs).ToArray();

				foreach (string s in addedEnvs)
				{
					var item = addItem(s, null, true);
					item.ForeColor = Color.Red;
				}
			}

			toolEnvClear.Visible = toolEnvSep.Visible = toolEnv.Visible =
				toolEnv.DropDownItems.Count > 1 && InitEnvFlags != 0;
		}

		/// <summary>
		/// Calls updateConnectionString before switching, so the old environment's edited string is
		/// kept. _changed is saved before the new environment is loaded and set back to false if
		/// nothing was changed before, so merely viewing another environment does not mark the
		/// control changed.
		/// </summary>
		private void toolEnvItem_Click(object sender, EventArgs e)
		{
			var item = (CleanToolStripMenuRadioItem)sender;
			EnvEntry entry = (EnvEntry)item.Tag;

			toolEnv.Text = entry.DisplayName;
			toolEnv.ForeColor = item.ForeColor;
			if (_initConnection != null)
			{
				updateConnectionString();
				_currentEnvironmentName = entry.EnvName;
				bool changed = _changed;
				populateConnectionData();
				if (!changed)
				{
					Changed = false;
				}
			}

			EnvironmentChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Linear search using StringExt.AreEqual; index is -1 when no item matches.
		/// </summary>
		private bool doesEnvExist(string envName, out int index)
		{
			bool result = false;
			index = -1;

			for (int i = 0; i < toolEnv.DropDownItems.Count; i++)
			{
				var e = (EnvEntry)toolEnv.DropDownItems[i].Tag;
				if (StringExt.AreEqual(e.EnvName, envName))
				{
					result = true;
					index = i;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// The setter selects through PerformClick, so toolEnvItem_Click runs. An unknown name
		/// falls back to item 0, the default environment, and a zero InitEnvFlags leaves the
		/// selection untouched.
		/// </summary>
		internal string SelectedEnvironmentName
		{
			get => _currentEnvironmentName;
			set
			{
				if (InitEnvFlags != 0)
				{
					int i = doesEnvExist(value, out int index) ? index : 0;
					var item = (CleanToolStripMenuRadioItem)toolEnv.DropDownItems[i];
					item.PerformClick();
				}
			}
		}

		public void FocusEnvironments()
		{
			if (InitEnvFlags != 0)
			{
				toolEnv.Select();
				toolEnv.ShowDropDown();
			}
		}

		/// <summary>
		/// PerformClick goes through CheckOnClick, which toggles the check and runs
		/// toolDisabled_Click as a mouse click would.
		/// </summary>
		public void ToggleConnectionDisabled()
		{
			if (toolDisabled.Visible)
			{
				toolDisabled.PerformClick();
			}
		}

		protected internal bool IsConnectionDisabled
		{
			get
			{
				return toolDisabled.Checked;
			}
			protected set
			{
				toolDisabled.Checked = value;
			}
		}

		/// <summary>
		/// Example: on a 500-pixel-wide control the line starts at x = 3, runs 494 pixels, and sits
		/// 2 pixels below the toolbar.
		/// </summary>
		[DebuggerStepThrough]
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (toolTitle.Visible)
			{
				Rectangle r = ClientRectangle;
				Point pt = new Point(DataSourceConnectionControlCxnBase.HMARGIN, tools.Bottom + DataSourceConnectionControlCxnBase.VMARGIN);

				e.Graphics.DrawSeparatorLine(pt, r.Width - 2 * DataSourceConnectionControlCxnBase.HMARGIN, 1, SystemColors.Control.AlterBrightness(-0.08f));
			} 
		}

		/// <summary>
		/// CheckOnClick has already toggled Checked before Click fires, so the property keeps the
		/// new state; the handler then marks the control changed and raises the event.
		/// </summary>
		private void toolDisabled_Click(object sender, EventArgs e)
		{
			IsConnectionDisabled = toolDisabled.Checked;
			Changed = true;

			DisabledStateChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// When false, updateConnectionString stops reading the derived controls and returns only
		/// stored strings.
		/// </summary>
		private bool _isEnabled = true;

		internal void SetEnabled(bool enabled)
		{
			enumControls(Controls, enabled);
			_isEnabled = enabled;
		}

		/// <summary>
		/// The environment drop-down, its clear button and the disabled toggle stay usable while
		/// everything else is disabled. Text boxes become read-only rather than disabled. Only the
		/// toolbar is recursed into; any other control, panels included, has Enabled set directly
		/// unless EvalControlForEnabledState returns false.
		/// </summary>
		private void enumControls(System.Collections.IEnumerable controls, bool enabled)
		{
			foreach (var c in controls)
			{
				if (c is ToolStripItem tsi)
				{
					if (tsi != toolEnv && tsi != toolEnvClear && tsi != toolDisabled)
					{
						tsi.Enabled = enabled;
					}
				}
				else if (c is Control cc && EvalControlForEnabledState(cc, enabled))
				{
					if (cc is TextBox textBox)
					{
						textBox.ReadOnly = !enabled;

						if (textBox is BrowseTextBox browseTextBox)
						{
							browseTextBox.ButtonEnabled = enabled;
						}
					}
					else if (cc == tools)
					{
						enumControls(tools.Items, enabled);
					}
					else
					{
						cc.Enabled = enabled;
					}
				}
			}
		}

		/// <summary>
		/// Removing the entry leaves this environment out of ConnectionInfo. However, the next
		/// updateConnectionString made while enabled creates a new entry from whatever
		/// PopulateControls(null) left in the controls.
		/// </summary>
		private void toolEnvClear_Click(object sender, EventArgs e)
		{
			_connectionStrings.Remove(_currentEnvironmentName);
			populateConnectionData();
			Changed = true;

			EnvironmentCleared?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Derived classes call this after a user edit. An existing entry is only marked stale and
		/// is reread later; without an entry Changed is set at once, and the entry is created on
		/// the next updateConnectionString.
		/// </summary>
		protected void Change()
		{
			if ( _connectionStrings.TryGetValue(_currentEnvironmentName, out EnvCnStr cnStr) )
			{
				cnStr.IsStale = true;
			}
			else
			{
				Changed = true;
			}
		}

		/// <summary>
		/// Programmatic changes made through SetText also land here.
		/// </summary>
		private void txtConnectionName_TextChanged(object sender, EventArgs e)
		{
			Changed = true;
		}

		/// <summary>
		/// Return false to keep SetEnabled from touching a control.
		/// </summary>
		protected virtual bool EvalControlForEnabledState(Control c, bool newEnabledState)
		{
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				_defaultMenuFont.Dispose();
				_boldMenuFont.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Designer layout: the status panel is docked at the bottom, the name panel at the top
        /// below the toolbar, and the environment items are right-aligned on the toolbar. The
        /// constructor relies on this running first, since it reads toolEnv's font.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSourceConnectionControlCxnBase));
			this.lblStatus = new System.Windows.Forms.Label();
			this.pnlTestConnection = new System.Windows.Forms.Panel();
			this.tools = new Renlerio.MPC.WinApps.Common.Controls.CleanToolStrip();
			this.toolTitle = new System.Windows.Forms.ToolStripLabel();
			this.toolDisabled = new Renlerio.MPC.WinApps.Common.Controls.CleanToolStripCheckButton();
			this.toolEnvSep = new System.Windows.Forms.ToolStripSeparator();
			this.toolEnvClear = new System.Windows.Forms.ToolStripButton();
			this.toolEnv = new System.Windows.Forms.ToolStripDropDownButton();
			this.pnlConnectionName = new System.Windows.Forms.Panel();
			this.txtConnectionName = new System.Windows.Forms.TextBox();
			this.lblConnectionName = new System.Windows.Forms.Label();
			this.pnlTestConnection.SuspendLayout();
			this.tools.SuspendLayout();
			this.pnlConnectionName.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblStatus.AutoEllipsis = true;
			this.lblStatus.BackColor = System.Drawing.Color.Transparent;
			this.lblStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblStatus.Location = new System.Drawing.Point(3, 3);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(494, 34);
			this.lblStatus.TabIndex = 0;
			this.lblStatus.Text = "#STATUS";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlTestConnection
			// 
			this.pnlTestConnection.Controls.Add(this.lblStatus);
			this.pnlTestConnection.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlTestConnection.Location = new System.Drawing.Point(0, 310);
			this.pnlTestConnection.Name = "pnlTestConnection";
			this.pnlTestConnection.Size = new System.Drawing.Size(500, 40);
			this.pnlTestConnection.TabIndex = 1;
			// 
			// tools
			// 
			this.tools.BorderStyle = Renlerio.MPC.WinApps.Common.Controls.CleanToolStripBorderStyle.None;
			this.tools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolTitle,
            this.toolDisabled,
            this.toolEnvSep,
            this.toolEnvClear,
            this.toolEnv});
			this.tools.Location = new System.Drawing.Point(0, 0);
			this.tools.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
			this.tools.Name = "tools";
			this.tools.Padding = new System.Windows.Forms.Padding(2, 0, 1, 0);
			this.tools.Size = new System.Drawing.Size(500, 25);
			this.tools.TabIndex = 10000;
			// 
			// toolTitle
			// 
			this.toolTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold);
			this.toolTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(51)))), ((int)(((byte)(153)))));
			this.toolTitle.Name = "toolTitle";
			this.toolTitle.Size = new System.Drawing.Size(51, 22);
			this.toolTitle.Text = "#Title";
			// 
			// toolDisabled
			// 
			this.toolDisabled.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolDisabled.CheckOnClick = true;
			this.toolDisabled.Image = ((System.Drawing.Image)(resources.GetObject("toolDisabled.Image")));
			this.toolDisabled.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolDisabled.Name = "toolDisabled";
			this.toolDisabled.Size = new System.Drawing.Size(72, 22);
			this.toolDisabled.Text = "Disabled";
			this.toolDisabled.ToolTipText = "Queries that rely on disabled connections will not execute at runtime. (Ctrl + B)";
			this.toolDisabled.Click += new System.EventHandler(this.toolDisabled_Click);
			// 
			// toolEnvSep
			// 
			this.toolEnvSep.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolEnvSep.Name = "toolEnvSep";
			this.toolEnvSep.Size = new System.Drawing.Size(6, 25);
			// 
			// toolEnvClear
			// 
			this.toolEnvClear.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolEnvClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolEnvClear.Image = global::Renlerio.MPC.WinApps.Common.Properties.Resources.iconDeleteSmall_Blue;
			this.toolEnvClear.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolEnvClear.Name = "toolEnvClear";
			this.toolEnvClear.Size = new System.Drawing.Size(23, 22);
			this.toolEnvClear.Text = "Clear";
			this.toolEnvClear.ToolTipText = "Clear connection settings for the selected environment.";
			this.toolEnvClear.Click += new System.EventHandler(this.toolEnvClear_Click);
			// 
			// toolEnv
			// 
			this.toolEnv.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolEnv.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolEnv.Name = "toolEnv";
			this.toolEnv.Size = new System.Drawing.Size(88, 22);
			this.toolEnv.Text = "Environment";
			this.toolEnv.ToolTipText = "Connections may be environment-specific.\r\nSelect an environment to view/edit a c" +
    "onectuin tailored to that environment. (Ctrl+T)\r\n";
			// 
			// pnlConnectionName
			// 
			this.pnlConnectionName.Controls.Add(this.txtConnectionName);
			this.pnlConnectionName.Controls.Add(this.lblConnectionName);
			this.pnlConnectionName.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlConnectionName.Location = new System.Drawing.Point(0, 25);
			this.pnlConnectionName.Name = "pnlConnectionName";
			this.pnlConnectionName.Size = new System.Drawing.Size(500, 53);
			this.pnlConnectionName.TabIndex = 0;
			// 
			// txtConnectionName
			// 
			this.txtConnectionName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtConnectionName.Location = new System.Drawing.Point(3, 23);
			this.txtConnectionName.MaxLength = 255;
			this.txtConnectionName.Name = "txtConnectionName";
			this.txtConnectionName.Size = new System.Drawing.Size(494, 22);
			this.txtConnectionName.TabIndex = 1;
			this.txtConnectionName.TextChanged += new System.EventHandler(this.txtConnectionName_TextChanged);
			// 
			// lblConnectionName
			// 
			this.lblConnectionName.AutoSize = true;
			this.lblConnectionName.Location = new System.Drawing.Point(3, 7);
			this.lblConnectionName.Name = "lblConnectionName";
			this.lblConnectionName.Size = new System.Drawing.Size(99, 13);
			this.lblConnectionName.TabIndex = 0;
			this.lblConnectionName.Text = "Connection &Name";
			// 
			// DataSourceConnectionControlCxnBase
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlConnectionName);
			this.Controls.Add(this.tools);
			this.Controls.Add(this.pnlTestConnection);
			this.Name = "DataSourceConnectionControlCxnBase";
			this.Size = new System.Drawing.Size(500, 350);
			this.pnlTestConnection.ResumeLayout(false);
			this.tools.ResumeLayout(false);
			this.tools.PerformLayout();
			this.pnlConnectionName.ResumeLayout(false);
			this.pnlConnectionName.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
