using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Renlerio.MPC.Common;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
	/// <summary>
	/// The property picker of the property-reference format editors: lists the properties of the design
	/// database (SourceConnectionString) whose data type is PropDataType, and raises Updated when the choice
	/// changes.
	/// </summary>
	public class SharedPropertyReferenceEditor : UserControl
	{
		/// <summary>
		/// A design-center format of a property reference, such as "{PropRef: WIDTH}" or "{PropertyReference: NULL}".
		/// </summary>
		private static readonly Regex _formatRe = new Regex(@"^\{\s*\w+\s*:\s*(?<name>.*?)\s*\}$", RegexOptions.ExplicitCapture);

		private readonly Label _label;
		private readonly ComboBox _cboProperty;
		private string _sourceConnectionString;

		public event EventHandler Updated;

		public SharedPropertyReferenceEditor()
		{
			_label = new Label { Text = "&Property:", AutoSize = true, Location = new Point(3, 6) };
			_cboProperty = new ComboBox { Name = "cboProperty", Location = new Point(3, 24), Width = 300, DropDownStyle = ComboBoxStyle.DropDown,
				Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, AutoCompleteMode = AutoCompleteMode.SuggestAppend,
				AutoCompleteSource = AutoCompleteSource.ListItems };
			_cboProperty.TextChanged += (s, e) => Updated?.Invoke(this, EventArgs.Empty);
			Controls.Add(_label);
			Controls.Add(_cboProperty);
		}

		/// <summary>
		/// The data type of the properties offered; None or Unknown offers all.
		/// </summary>
		[DefaultValue(ConfigPropertyDataType.None)]
		public ConfigPropertyDataType PropDataType { get; set; }

		/// <summary>
		/// The design database to list properties from; null lists none (the name can still be typed).
		/// </summary>
		[DefaultValue(null)]
		public string SourceConnectionString
		{
			get { return _sourceConnectionString; }
			set
			{
				_sourceConnectionString = value;
				loadProperties();
			}
		}

		/// <summary>
		/// The property chosen or typed; null when none.
		/// </summary>
		[Browsable(false)]
		public string SelectedProperty
		{
			get
			{
				string name = _cboProperty.Text.Trim();
				return name.Length == 0 ? null : name;
			}
		}

		[Browsable(false)]
		public bool IsValid => SelectedProperty != null
			&& (_cboProperty.Items.Count == 0 || _cboProperty.FindStringExact(SelectedProperty) >= 0);

		/// <summary>
		/// Shows the property the format refers to: its PropRef, or else the name in the design-center format.
		/// </summary>
		public void SetFormats(string designCenterFormat, object formatMetadata)
		{
			string name = formatMetadata?.GetType().GetProperty("PropRef")?.GetValue(formatMetadata) as string;
			if (name == null && designCenterFormat != null)
			{
				Match m = _formatRe.Match(designCenterFormat.Trim());
				if (m.Success && m.Groups["name"].Value != "NULL")
					name = m.Groups["name"].Value;
			}
			_cboProperty.Text = name ?? string.Empty;
		}

		private void loadProperties()
		{
			string selected = _cboProperty.Text;
			_cboProperty.Items.Clear();
			if (!string.IsNullOrEmpty(_sourceConnectionString))
			{
				bool all = PropDataType == ConfigPropertyDataType.None || PropDataType == ConfigPropertyDataType.All;
				using (var cn = new SqlConnection(_sourceConnectionString))
				using (var cm = new SqlCommand("SELECT DISTINCT PropID FROM CT_Property" + (all ? string.Empty : " WHERE TypeData = @typeData") + " ORDER BY PropID", cn))
				{
					if (!all)
						cm.Parameters.AddWithValue("@typeData", PropDataType.ToString());
					cn.Open();
					using (SqlDataReader r = cm.ExecuteReader())
						while (r.Read())
							_cboProperty.Items.Add(r.GetString(0));
				}
			}
			_cboProperty.Text = selected;
		}
	}
}
