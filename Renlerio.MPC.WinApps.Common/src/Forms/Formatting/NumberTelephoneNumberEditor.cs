/*
 * Lets the user choose the separator for phone-number formatting, stores it in a
 * NumberTelephoneNumberPropertyFormat and renders samples through
 * StringFormatter.FormatPhoneNumber. The combo box is filled from getSeparators. SetFormats looks
 * up the saved separator in a freshly enumerated copy of that list, so the list's order is what
 * ties a stored value to a combo box index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
	/// <summary>
	/// Editor control for specifying a telephone number format, and which piece of 
	/// information from the XML value to use in the formatting
	/// </summary>
	public class NumberTelephoneNumberEditor: NumberEditorBase
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;
		private ComboBox cboSeparator;

		public NumberTelephoneNumberEditor()
		{
			InitializeComponent();
			if (!DesignMode)
			{
				cboSeparator.DataSource = getSeparators().ToArray();
				cboSeparator.DisplayMember = "DisplayName";
				cboSeparator.SelectedValueChanged += (sender, args) => OnFormatPropertyChanged();
			}
		}

		#region implemented abstract members of PropertyFormatEditorBase

		public override Type FormatMetadataType => typeof(NumberTelephoneNumberPropertyFormat);

		/// <summary>
		/// Reads the bound TelephoneSeparator, so this depends on the data source that the
		/// constructor sets outside design mode.
		/// </summary>
		public override PropertyFormatBase FormatMetadata => new NumberTelephoneNumberPropertyFormat
		{
			Culture = GetSelectedCultureName(),
			Separator = ((TelephoneSeparator)cboSeparator.SelectedValue).Separator,
		};

		public override string DesignCenterFormat => null;

		public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
		{
			//Convert format meta data properties into UI elements
			var info = formatMetadata as NumberTelephoneNumberPropertyFormat;
			if (null == info) return; //Shouldn't happen, but to be safe...

			// A stored separator that is not in the list falls back to index 0, the General entry.
			var sepIdx = findSeparator(info.Separator);
			if (sepIdx < 0) sepIdx = 0;

			//Update UI
			cboSeparator.SelectedIndex = sepIdx;
		}

		public override bool IsValid => true;

		#endregion

		public override object DefaultSampleValue => "1234567890";

		protected override object ApplyFormat(double value)
		{
			var separator = (TelephoneSeparator)cboSeparator.SelectedValue;
			// Convert.ToInt64 rounds to the nearest whole number, with ties going to even, and the
			// invariant culture keeps the digit string independent of the selected culture.
			var strVal = Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
			return StringFormatter.FormatPhoneNumber(strVal, false, separator.Separator);
		}

		/// <summary>
		/// A selection change also reaches the SelectedValueChanged lambda set in the constructor,
		/// so both paths call OnFormatPropertyChanged.
		/// </summary>
		private void cboSeparator_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnFormatPropertyChanged();
		}

		private int findSeparator(string separator)
		{
			// Matching uses string equality, so null matches only General and the empty string
			// matches only None.
			return getSeparators().FirstIndexOf(s => s.Separator == separator);
		}

		private IEnumerable<TelephoneSeparator> getSeparators()
		{
			yield return new TelephoneSeparator("General", null);
			yield return new TelephoneSeparator("Hyphen", "-");
			yield return new TelephoneSeparator("Dot", ".");
			yield return new TelephoneSeparator("Space", " ");
			yield return new TelephoneSeparator("None", string.Empty);
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cboSeparator = new System.Windows.Forms.ComboBox();
			System.Windows.Forms.Label lblDesc;
			System.Windows.Forms.Label lblSeparator;
			lblDesc = new System.Windows.Forms.Label();
			lblSeparator = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblDesc
			// 
			lblDesc.Dock = System.Windows.Forms.DockStyle.Bottom;
			lblDesc.Location = new System.Drawing.Point(0, 244);
			lblDesc.Name = "lblDesc";
			lblDesc.Size = new System.Drawing.Size(333, 75);
			lblDesc.TabIndex = 2;
			lblDesc.Text = "Formats a text value to the standard US/Canada phone number format.  A value that " +
    "doesn\'t conform to the pattern will be presented unformatted.";
			// 
			// lblSeparator
			// 
			lblSeparator.AutoSize = true;
			lblSeparator.Location = new System.Drawing.Point(3, 6);
			lblSeparator.Name = "lblSeparator";
			lblSeparator.Size = new System.Drawing.Size(60, 13);
			lblSeparator.TabIndex = 0;
			lblSeparator.Text = "&Separator:";
			// 
			// cboSeparator
			// 
			this.cboSeparator.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.cboSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSeparator.FormattingEnabled = true;
			this.cboSeparator.Location = new System.Drawing.Point(117, 3);
			this.cboSeparator.Name = "cboSeparator";
			this.cboSeparator.Size = new System.Drawing.Size(213, 21);
			this.cboSeparator.TabIndex = 1;
			this.cboSeparator.SelectedIndexChanged += new System.EventHandler(this.cboSeparator_SelectedIndexChanged);
			// 
			// NumberTelephoneNumberEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(lblSeparator);
			this.Controls.Add(this.cboSeparator);
			this.Controls.Add(lblDesc);
			this.Name = "NumberTelephoneNumberEditor";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
