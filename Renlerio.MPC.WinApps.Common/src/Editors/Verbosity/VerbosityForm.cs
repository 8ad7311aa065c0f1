/*
 * Edits a LogVerbosity flags value, passed in and out as a string, in a modal dialog. Setting
 * Value parses the string into _verbosity and pushes it into the controls: each category dropdown
 * gets only its own bits, and the named-group dropdown shows the matching preset or Custom.
 * Picking a preset cascades its bits into the category dropdowns, and _suppressCascade stops
 * programmatic updates from setting off that cascade. Pressing OK ORs the selected category
 * entries back into _verbosity, which the Value getter turns back into a string; Cancel leaves it
 * as last set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WinApps.Common.Editors.Verbosity
{
	public class VerbosityForm : Form
	{
		/// <summary>
		/// Pairs a combobox caption with the LogVerbosity bits it stands for; the combo displays
		/// ToString, and the code reads Value.
		/// </summary>
		private class Entry
		{
			private readonly string _text;
			private readonly LogVerbosity _value;

			internal Entry(string text, LogVerbosity value)
			{
				_text = text;
				_value = value;
			}
			
			/// <summary>
			/// Returns the entry's display text
			/// </summary>
			/// <returns>The text to display in the combobox</returns>
			public override string ToString()
			{
				return _text;
			}

			/// <summary>
			/// The value associated with this entry
			/// </summary>
			public LogVerbosity Value
			{
				get
				{
					return _value;
				}
			}
		}

		private Button btnOk;
		private Button btnCancel;
		private CheckBox chkDisableLogging;
		private Panel pnlOptions;
		private ComboBox cboNamedGroup;
		private ComboBox cboHeader;
		private ComboBox cboExceptionTrace;
		private ComboBox cboCallStackTrace;
		private ComboBox cboWebSettings;
		private Label lblHeaderOptions;
		private Label lblExceptionTrace;
		private Label lblCallStackTrace;
		private Label lblWebSettings;
		private Label lblAssemblies;
		private ComboBox cboAssemblies;
		private Label lblNamedGroup;
		private LogVerbosity _verbosity;
		/// <summary>
		/// True while code, not the user, is changing selections, so
		/// cboNamedGroup_SelectedIndexChanged returns without cascading.
		/// </summary>
		private bool _suppressCascade;

		/// <summary>
		/// Constructor
		/// </summary>
		public VerbosityForm()
		{
			InitializeComponent();

			//
			// populate combo boxes
			//
			cboNamedGroup.Items.AddRange(new object[]
				{
					new Entry("Header Only", LogVerbosity.Header), 
					new Entry("Minimal", LogVerbosity.Minimal),
					new Entry("Short", LogVerbosity.Short), 
					new Entry("Medium", LogVerbosity.Medium), 
					new Entry("Standard", LogVerbosity.Standard), 
					new Entry("Complete", LogVerbosity.Complete),
					new Entry("Custom", LogVerbosity.None)
				});

			// The header list has no None entry, so a verbosity with neither header bit leaves
			// this dropdown unselected.
			cboHeader.Items.AddRange(new object[]
				{
					new Entry("Simple", LogVerbosity.Simple),
					new Entry("Full", LogVerbosity.Complex)
				});

			cboExceptionTrace.Items.AddRange(new object[]
				{
					new Entry("None", LogVerbosity.None),
					new Entry("One Level", LogVerbosity.ExceptionLevel1),
					new Entry("Short", LogVerbosity.ExceptionLevel2),
					new Entry("Medium", LogVerbosity.ExceptionLevel3),
					new Entry("Full", LogVerbosity.ExceptionLevel4)
				});

			cboCallStackTrace.Items.AddRange(new object[]
				{
					new Entry("None", LogVerbosity.None),
					new Entry("Renlerio Only", LogVerbosity.RenlerioStackTrace),
					new Entry("Full", LogVerbosity.FullStackTrace)
				});

			cboWebSettings.Items.AddRange(new object[]
				{
					new Entry("None", LogVerbosity.None),
					new Entry("Simple", LogVerbosity.SimpleWebSettings),
					new Entry("Basic", LogVerbosity.BasicWebSettings),
					new Entry("Full", LogVerbosity.FullWebSettings)
				});

			cboAssemblies.Items.AddRange(new object[]
				{
					new Entry("None", LogVerbosity.None),
					new Entry("Loaded Assemblies", LogVerbosity.LoadedAssemblies)
				});
		}

		private void InitializeComponent()
		{
			btnOk = new Button();
			btnCancel = new Button();
			chkDisableLogging = new CheckBox();
			pnlOptions = new Panel();
			cboAssemblies = new ComboBox();
			lblAssemblies = new Label();
			cboWebSettings = new ComboBox();
			cboCallStackTrace = new ComboBox();
			cboExceptionTrace = new ComboBox();
			cboHeader = new ComboBox();
			cboNamedGroup = new ComboBox();
			lblNamedGroup = new Label();
			lblWebSettings = new Label();
			lblCallStackTrace = new Label();
			lblExceptionTrace = new Label();
			lblHeaderOptions = new Label();
			pnlOptions.SuspendLayout();
			SuspendLayout();
			// 
			// btnOk
			// 
			btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			btnOk.FlatStyle = FlatStyle.System;
			btnOk.Location = new Point(201, 218);
			btnOk.Name = "btnOk";
			btnOk.Size = new Size(75, 23);
			btnOk.TabIndex = 2;
			btnOk.Text = "OK";
			btnOk.Click += new EventHandler(btnOk_Click);
			// 
			// btnCancel
			// 
			btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.FlatStyle = FlatStyle.System;
			btnCancel.Location = new Point(282, 218);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 3;
			btnCancel.Text = "Cancel";
			// 
			// chkDisableLogging
			// 
			chkDisableLogging.FlatStyle = FlatStyle.System;
			chkDisableLogging.Location = new Point(12, 3);
			chkDisableLogging.Name = "chkDisableLogging";
			chkDisableLogging.Size = new Size(117, 24);
			chkDisableLogging.TabIndex = 0;
			chkDisableLogging.Text = "Disable Logging";
			chkDisableLogging.CheckedChanged += new EventHandler(chkDisableLogging_CheckedChanged);
			// 
			// pnlOptions
			// 
			pnlOptions.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			pnlOptions.Controls.Add(cboAssemblies);
			pnlOptions.Controls.Add(lblAssemblies);
			pnlOptions.Controls.Add(cboWebSettings);
			pnlOptions.Controls.Add(cboCallStackTrace);
			pnlOptions.Controls.Add(cboExceptionTrace);
			pnlOptions.Controls.Add(cboHeader);
			pnlOptions.Controls.Add(cboNamedGroup);
			pnlOptions.Controls.Add(lblNamedGroup);
			pnlOptions.Controls.Add(lblWebSettings);
			pnlOptions.Controls.Add(lblCallStackTrace);
			pnlOptions.Controls.Add(lblExceptionTrace);
			pnlOptions.Controls.Add(lblHeaderOptions);
			pnlOptions.Location = new Point(3, 30);
			pnlOptions.Name = "pnlOptions";
			pnlOptions.Size = new Size(363, 182);
			pnlOptions.TabIndex = 1;
			// 
			// cboAssemblies
			// 
			cboAssemblies.DropDownStyle = ComboBoxStyle.DropDownList;
			cboAssemblies.Location = new Point(168, 153);
			cboAssemblies.Name = "cboAssemblies";
			cboAssemblies.Size = new Size(186, 21);
			cboAssemblies.TabIndex = 11;
			// 
			// lblAssemblies
			// 
			lblAssemblies.Location = new Point(9, 153);
			lblAssemblies.Name = "lblAssemblies";
			lblAssemblies.Size = new Size(156, 22);
			lblAssemblies.TabIndex = 10;
			lblAssemblies.Text = "&Loaded Assemblies:";
			lblAssemblies.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// cboWebSettings
			// 
			cboWebSettings.DropDownStyle = ComboBoxStyle.DropDownList;
			cboWebSettings.Location = new Point(168, 126);
			cboWebSettings.Name = "cboWebSettings";
			cboWebSettings.Size = new Size(186, 21);
			cboWebSettings.TabIndex = 9;
			// 
			// cboCallStackTrace
			// 
			cboCallStackTrace.DropDownStyle = ComboBoxStyle.DropDownList;
			cboCallStackTrace.Location = new Point(168, 99);
			cboCallStackTrace.Name = "cboCallStackTrace";
			cboCallStackTrace.Size = new Size(186, 21);
			cboCallStackTrace.TabIndex = 7;
			// 
			// cboExceptionTrace
			// 
			cboExceptionTrace.DropDownStyle = ComboBoxStyle.DropDownList;
			cboExceptionTrace.Location = new Point(168, 72);
			cboExceptionTrace.Name = "cboExceptionTrace";
			cboExceptionTrace.Size = new Size(186, 21);
			cboExceptionTrace.TabIndex = 5;
			// 
			// cboHeader
			// 
			cboHeader.DropDownStyle = ComboBoxStyle.DropDownList;
			cboHeader.Location = new Point(168, 45);
			cboHeader.Name = "cboHeader";
			cboHeader.Size = new Size(186, 21);
			cboHeader.TabIndex = 3;
			// 
			// cboNamedGroup
			// 
			cboNamedGroup.DropDownStyle = ComboBoxStyle.DropDownList;
			cboNamedGroup.Location = new Point(168, 6);
			cboNamedGroup.Name = "cboNamedGroup";
			cboNamedGroup.Size = new Size(186, 21);
			cboNamedGroup.TabIndex = 1;
			cboNamedGroup.SelectedIndexChanged += new EventHandler(cboNamedGroup_SelectedIndexChanged);
			// 
			// lblNamedGroup
			// 
			lblNamedGroup.Location = new Point(9, 6);
			lblNamedGroup.Name = "lblNamedGroup";
			lblNamedGroup.Size = new Size(156, 22);
			lblNamedGroup.TabIndex = 0;
			lblNamedGroup.Text = "Named &Group:";
			lblNamedGroup.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// lblWebSettings
			// 
			lblWebSettings.Location = new Point(9, 126);
			lblWebSettings.Name = "lblWebSettings";
			lblWebSettings.Size = new Size(156, 22);
			lblWebSettings.TabIndex = 8;
			lblWebSettings.Text = "&Web Settings:";
			lblWebSettings.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// lblCallStackTrace
			// 
			lblCallStackTrace.Location = new Point(9, 99);
			lblCallStackTrace.Name = "lblCallStackTrace";
			lblCallStackTrace.Size = new Size(156, 22);
			lblCallStackTrace.TabIndex = 6;
			lblCallStackTrace.Text = "&Call Stack Trace Options:";
			lblCallStackTrace.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// lblExceptionTrace
			// 
			lblExceptionTrace.Location = new Point(9, 72);
			lblExceptionTrace.Name = "lblExceptionTrace";
			lblExceptionTrace.Size = new Size(156, 22);
			lblExceptionTrace.TabIndex = 4;
			lblExceptionTrace.Text = "&Exception Trace Options:";
			lblExceptionTrace.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// lblHeaderOptions
			// 
			lblHeaderOptions.Location = new Point(9, 45);
			lblHeaderOptions.Name = "lblHeaderOptions";
			lblHeaderOptions.Size = new Size(156, 22);
			lblHeaderOptions.TabIndex = 2;
			lblHeaderOptions.Text = "&Header Options:";
			lblHeaderOptions.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// VerbosityForm
			// 
			AcceptButton = btnOk;
			AutoScaleBaseSize = new Size(5, 15);
			CancelButton = btnCancel;
			ClientSize = new Size(369, 253);
			Controls.Add(pnlOptions);
			Controls.Add(chkDisableLogging);
			Controls.Add(btnCancel);
			Controls.Add(btnOk);
			Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)(0));
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "VerbosityForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Log Verbosity Editor";
			pnlOptions.ResumeLayout(false);
			ResumeLayout(false);

		}

		public String Value
		{
			get
			{
				// convert the selections back to a verbosity value
				return Log.GetLogVerbosityString(_verbosity);			
			}
			set
			{
                // Enum.Parse ignores case here; a null or unrecognised string makes it throw, and
                // the catch falls back to Standard.
                try
                {
                    // convert the bound verbosity value to the LogVerbosity enum
                    _verbosity = (LogVerbosity)Enum.Parse(typeof(LogVerbosity), value, true);
                }
                catch(Exception)
                {
                    _verbosity = LogVerbosity.Standard;
                }				
				// call this method to set the values
				updateUiToVerbosity();
			}
		}

		#region Private

		//
		// Callbacks
		//

		private void btnOk_Click(object sender, EventArgs e)
		{
			// convert the selections back to a verbosity value
			_verbosity = getSelectedVerbosity();
			// Setting DialogResult closes the modal dialog; _verbosity is already updated, so a
			// caller reading Value after ShowDialog gets the new selections.
			DialogResult = DialogResult.OK;
		}

		private void chkDisableLogging_CheckedChanged(object sender, EventArgs e)
		{
			// Disabling the panel keeps the category choices visible but locked, and
			// getSelectedVerbosity ignores them while the box is checked.
			pnlOptions.Enabled = !chkDisableLogging.Checked;
		}

		//
		// Methods
		//
		private void updateUiToVerbosity()
		{
			// Works on a copy so that, for None, the displayed defaults can change while
			// _verbosity itself stays None.
			LogVerbosity local = _verbosity;

			// suppress the cascade of events until all items are set
			_suppressCascade = true;

			if (_verbosity == LogVerbosity.None)
			{
				// we're disabling logging
				chkDisableLogging.Checked = true;

				// we need to set the verbosity to something in order to set the individual components correctly but 
				// leaving it at LogVerbosity.None would uncheck all the settings
				local = LogVerbosity.Standard;
			}

			// update individual dropdowns first
			updateSubItems(local);

			// Setting Text on a DropDownList combo selects the item with that caption; the
			// SelectedIndexChanged this raises is ignored because _suppressCascade is still true.
			switch (local)
			{
				case LogVerbosity.Header:
					cboNamedGroup.Text = "Header Only";
					break;
				case LogVerbosity.Minimal:
					cboNamedGroup.Text = "Minimal";
					break;
				case LogVerbosity.Short:
					cboNamedGroup.Text = "Short";
					break;
				case LogVerbosity.Medium:
					cboNamedGroup.Text = "Medium";
					break;
				case LogVerbosity.Standard:
					cboNamedGroup.Text = "Standard";
					break;
				case LogVerbosity.Complete:
					cboNamedGroup.Text = "Complete";
					break;
				default:
					// not a named group, a custom group
					cboNamedGroup.Text = "Custom";
					break;
			}
			_suppressCascade = false;
		}

		private void updateSubItems(LogVerbosity verbosity)
		{
			// Each mask keeps only one category's bits. For example, a value holding
			// ExceptionLevel2 and FullStackTrace yields ExceptionLevel2 for the exception dropdown
			// (Short) and FullStackTrace for the call stack dropdown (Full); a category with no
			// bits set yields None.
			findEntryByValue(cboHeader, verbosity & (LogVerbosity.Simple | LogVerbosity.Complex));
			findEntryByValue(cboExceptionTrace, verbosity & (LogVerbosity.ExceptionLevel1 | LogVerbosity.ExceptionLevel2 | LogVerbosity.ExceptionLevel3 | LogVerbosity.ExceptionLevel4));
			findEntryByValue(cboCallStackTrace, verbosity & (LogVerbosity.RenlerioStackTrace | LogVerbosity.FullStackTrace));
			findEntryByValue(cboWebSettings, verbosity & (LogVerbosity.SimpleWebSettings | LogVerbosity.BasicWebSettings | LogVerbosity.FullWebSettings));
			findEntryByValue(cboAssemblies, verbosity & LogVerbosity.LoadedAssemblies);
		}

		/// <summary>
		/// Matches by exact equality, so a masked value that combines two bits of one category,
		/// such as Simple and Complex, finds no entry and clears the selection.
		/// </summary>
		private void findEntryByValue(ComboBox cbo, LogVerbosity value)
		{
			//
			// Iterate through the Items looking for a value that matches
			//
			foreach (Entry item in cbo.Items)
			{
				if (item.Value == value)
				{
					cbo.SelectedItem = item;
					return;				// found it, we can get out
				}
			}
			// didn't find a match, unselect
			cbo.SelectedIndex = -1;
		}

		private LogVerbosity getSelectedVerbosity()
		{
			// Stays None when logging is disabled, which is how the disabled state is stored.
			LogVerbosity retVal = LogVerbosity.None;

			if (!chkDisableLogging.Checked)
			{
				//
				// Cast the items into Entry objects since that's what they are
				//
				Entry header = (Entry) cboHeader.SelectedItem;
				// SelectedItem is null when a dropdown has no selection; such a dropdown
				// contributes no bits.
				Entry exceptionTrace = (Entry) cboExceptionTrace.SelectedItem;
				Entry callStackTrace = (Entry) cboCallStackTrace.SelectedItem;
				Entry webSettings = (Entry) cboWebSettings.SelectedItem;
				Entry assemblies = (Entry) cboAssemblies.SelectedItem;

				//
				// OR all the values together to form the verbosity number
				//
				retVal = (header == null ? LogVerbosity.None : header.Value)
					| (exceptionTrace == null ? LogVerbosity.None : exceptionTrace.Value)
					| (callStackTrace == null ? LogVerbosity.None : callStackTrace.Value)
					| (webSettings == null ? LogVerbosity.None : webSettings.Value)
					| (assemblies == null ? LogVerbosity.None : assemblies.Value);
			}
			return retVal;
		}

		private void cboNamedGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_suppressCascade)
			{
				return;
			}
			// Guards against re-entry while the category dropdowns are being changed.
			_suppressCascade = true;

			Entry value = cboNamedGroup.SelectedItem as Entry;
			// Custom carries None, so choosing it keeps the current category selections for the
			// user to adjust.
			if (value.Value != LogVerbosity.None)
			{
				updateSubItems(value.Value);
			}
			_suppressCascade = false;
		}

		#endregion
	}
}
