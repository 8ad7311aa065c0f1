namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    using Renlerio.Common.Utility;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    public class NumberDateTimeEditor : NumberEditorBase
    {
        /// <summary>
        /// Set while the list selection is being synced to match typed text, so
        /// lstFormat_SelectedIndexChanged does not overwrite what the user is typing with the
        /// matched pattern.
        /// </summary>
        private bool _matching;
        /// <summary>
        /// Set while the text box is filled from a list pick, so txtCustom_TextChanged does not
        /// look up a match again and raise a second change notification.
        /// </summary>
        private bool _selecting;

        #region Designer Generated Code
        
        private IContainer components;
        private ListBox lstFormat;
        private TextBox txtCustom;
        private CheckBox chkTimeZoneIndependent;

        #endregion

        public NumberDateTimeEditor()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                // The formats are materialized once into an array; findMatchingFormat relies on
                // item indexes staying the same as those of this data source.
                lstFormat.DataSource = getDateTimeFormats().ToArray();
                lstFormat.DisplayMember = nameof(DateTimePattern.DisplayName);
            }

            // Runs in design mode too, so the list must hold at least one item there or this
            // throws. Selecting index 0 fills txtCustom through the handler, so IsValid starts out
            // true.
            lstFormat.SelectedIndex = 0;
        }

        #region DesignCenterFormatEditorBase overrides and related members

        /// <summary>
        /// Gets the format data type for number/date-time format
        /// </summary>
        public override Type FormatMetadataType
        {
            get { return typeof(MPC.Common.StateManagement.NumberDateTimePropertyFormat); }
        }

        /// <summary>
        /// Gets the format metadata for number/date-time format
        /// </summary>
        public override MPC.Common.StateManagement.PropertyFormatBase FormatMetadata
        {
            get
            {
                return new MPC.Common.StateManagement.NumberDateTimePropertyFormat()
                {
                    Culture = GetSelectedCultureName(),
                    FormatString = getExplicitFormatString(),
                    TimeZoneIndependent = chkTimeZoneIndependent.Checked
                };
            }
        }

        /// <summary>
        /// Gets the design-center compatible format string for the number/date-time format
        /// </summary>
        public override string DesignCenterFormat
        {
            // .NET format compatible with design center is the custom format string specified in txtCustom.
            // No special character handling is needed.
            get { return getExplicitFormatString(); }
        }

        /// <summary>
        /// Sets the initial state of the number/date-time form format editor.
        /// </summary>
        /// <param name="designCenterFormat"></param>
        /// <param name="formatMetadata"></param>
        public override void SetFormats(string designCenterFormat, MPC.Common.StateManagement.PropertyFormatBase formatMetadata)
        {
            if (formatMetadata is MPC.Common.StateManagement.NumberDateTimePropertyFormat property)
            {
                chkTimeZoneIndependent.Checked = property.TimeZoneIndependent;
                // Setting the text also selects the matching named pattern, or clears the
                // selection (index -1) when no pattern has exactly this format, which leaves the
                // custom text as the active format.
                txtCustom.Text = property.FormatString;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the number/date-time format editor control has valid, complete format selections.
        /// </summary>
        public override bool IsValid
        {
            // Only the custom text is checked. A named selection always copies its format into
            // this box, so an empty box means no usable format.
            get { return !string.IsNullOrEmpty(txtCustom.Text.Trim()); }
        }
        
        /// <summary>
        /// Gets a default sample display value to be applied to the number/date-time format
        /// </summary>
        public override object DefaultSampleValue
        {
            get { return DateTime.Now.ToString("g", System.Globalization.CultureInfo.CurrentUICulture); }
        }

        /// <summary>
        /// Applies the number/date-time format to the specified value with specific design-center compatible handling
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override object ApplyFormat(double value)
        {
            try
            {
                // A value outside the OLE Automation date range makes FromOADate throw. An invalid
                // pattern makes ToString throw FormatException. Both reach the catch below.
                System.DateTime dateTime = System.DateTime.FromOADate(value);
                return dateTime.ToString(formatString, Culture ?? System.Globalization.CultureInfo.CurrentUICulture);
            }
            catch(Exception ex)
            {
                // Catch to guard against a date/time value that is out of range.
                // Return something informing the user that the date is invalid.
                return "Not a valid date value or format.";
            }
        }

        private string formatString
        {
            get
            {
                StringBuilder formatString = new StringBuilder();

                // Need to verify whether this is a .NET singlechar string or not.
                string explicitFormatString = getExplicitFormatString();
                // The named formats "DateTime", "DateOnly" and "TimeOnly" are not .NET patterns,
                // so they map to the standard single-letter patterns "g", "d" and "t". Any other
                // string is passed through unchanged as a custom pattern.
                switch (explicitFormatString)
                {
                    case "DateTime":
                        {
                            formatString.Append("g");
                            break;
                        }
                    case "DateOnly":
                        {
                            formatString.Append("d");
                            break;
                        }
                    case "TimeOnly":
                        {
                            formatString.Append("t");
                            break;
                        }
                    default:
                        {
                            formatString.Append(explicitFormatString);
                           break;
                        }
                }

                return formatString.ToString();
            }
        }

        private string getExplicitFormatString()
        {
            // A selected list item takes precedence over the text box. The text is used only when
            // typing cleared the selection, so both sources give the same value while they are in
            // sync.
            return lstFormat.SelectedIndex >= 0 ? ((DateTimePattern)lstFormat.SelectedValue).Format : txtCustom.Text.Trim();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Invoked when the selected index of the lstFormat list box is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1 is also reported here when typing clears the selection. It is ignored so
            // the custom text is kept.
            if (!_matching && lstFormat.SelectedIndex >= 0)
            {
                _selecting = true;
                txtCustom.Text = ((DateTimePattern)lstFormat.SelectedValue).Format;
                _selecting = false;
                OnFormatPropertyChanged();
            }
        }

        /// <summary>
        /// Invoked when the text is changed in the txtCustom text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtCustom_TextChanged(object sender, EventArgs e)
        {
            if (_selecting)
            {
                return;
            }

            // Trimmed text is compared so that stray spaces still match a named pattern. No match
            // returns -1, which clears the list selection.
            int matchingIndex = findMatchingFormat(txtCustom.Text.Trim());

            _matching = true;
            lstFormat.SelectedIndex = matchingIndex;
            _matching = false;

            OnFormatPropertyChanged();
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Finds the index in the lstFormat list box of the format that matches the given text
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        private int findMatchingFormat(string format)
        {
            // Exact, case-sensitive comparison. When two patterns share a format string, the first
            // one wins.
            int firstMatchingIndex = -1;

            for (int i = 0; i < lstFormat.Items.Count; i++)
            {
                DateTimePattern pattern = (DateTimePattern)lstFormat.Items[i];
                if (pattern.Format == format)
                {
                    firstMatchingIndex = i;
                    break;
                }
            }

            return firstMatchingIndex;
        }

        /// <summary>
        /// Gets all possible date/time formats and wraps them in the custom DateTimePattern objects for internal
        /// use in this control to make it easier to handle and display in the list box, while maintain association
        /// with the format string name for .NET or design center use as appropriate.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<DateTimePattern> getDateTimeFormats()
        {
            // Each yielded pattern is a new instance; callers must not compare patterns by
            // reference across calls.
            foreach (string format in NumberFormatter.GetDateTimeFormats())
            {
                yield return new DateTimePattern(format);
            }
        }

        #endregion

        #region Designer Generated Code
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstFormat = new System.Windows.Forms.ListBox();
            this.txtCustom = new System.Windows.Forms.TextBox();
            this.chkTimeZoneIndependent = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label lblNamedFormat = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblCustomFormat = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblNamedFormat
            // 
            lblNamedFormat.AutoSize = true;
            lblNamedFormat.Location = new System.Drawing.Point(3, 6);
            lblNamedFormat.Name = "lblNamedFormat";
            lblNamedFormat.Size = new System.Drawing.Size(83, 13);
            lblNamedFormat.TabIndex = 0;
            lblNamedFormat.Text = "&Named format:";
            // 
            // lblCustomFormat
            // 
            lblCustomFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            lblCustomFormat.AutoSize = true;
            lblCustomFormat.Location = new System.Drawing.Point(3, 297);
            lblCustomFormat.Name = "lblCustomFormat";
            lblCustomFormat.Size = new System.Drawing.Size(86, 13);
            lblCustomFormat.TabIndex = 2;
            lblCustomFormat.Text = "&Custom format:";
            // 
            // lstFormat
            // 
            this.lstFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstFormat.FormattingEnabled = true;
            this.lstFormat.IntegralHeight = false;
            this.lstFormat.Location = new System.Drawing.Point(117, 3);
            this.lstFormat.Name = "lstFormat";
            this.lstFormat.Size = new System.Drawing.Size(213, 256);
            this.lstFormat.TabIndex = 1;
            this.lstFormat.SelectedIndexChanged += new System.EventHandler(this.lstFormat_SelectedIndexChanged);
            // 
            // txtCustom
            // 
            this.txtCustom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCustom.Location = new System.Drawing.Point(117, 294);
            this.txtCustom.Name = "txtCustom";
            this.txtCustom.Size = new System.Drawing.Size(213, 22);
            this.txtCustom.TabIndex = 3;
            this.txtCustom.TextChanged += new System.EventHandler(this.txtCustom_TextChanged);
            // 
            // chkTimeZoneIndependent
            // 
            this.chkTimeZoneIndependent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkTimeZoneIndependent.AutoSize = true;
            this.chkTimeZoneIndependent.Location = new System.Drawing.Point(117, 265);
            this.chkTimeZoneIndependent.Margin = new System.Windows.Forms.Padding(3, 3, 3, 9);
            this.chkTimeZoneIndependent.Name = "chkTimeZoneIndependent";
            this.chkTimeZoneIndependent.Size = new System.Drawing.Size(148, 17);
            this.chkTimeZoneIndependent.TabIndex = 5;
            this.chkTimeZoneIndependent.Text = "&Time Zone Independent";
            this.chkTimeZoneIndependent.UseVisualStyleBackColor = true;
            // 
            // NumberDateTimeEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkTimeZoneIndependent);
            this.Controls.Add(lblCustomFormat);
            this.Controls.Add(this.txtCustom);
            this.Controls.Add(lblNamedFormat);
            this.Controls.Add(this.lstFormat);
            this.Name = "NumberDateTimeEditor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
