/*
 * Lets the user choose how many decimal places scientific notation shows (the spinner allows 0 to
 * 16 and starts at 6), and turns that one choice into two format patterns. The standard .NET "E"
 * pattern is used by ApplyFormat and stored in the metadata. A custom pattern with an explicit
 * exponent is returned as the design-center format. Any spinner change raises the base class's
 * format-changed notification, and SetFormats restores the spinner from saved metadata.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    public class NumberScientificEditor : NumberEditorBase
    {
        public NumberScientificEditor()
        {
            InitializeComponent();
        }

        public override Type FormatMetadataType
        {
            get
            {
                return typeof(NumberScientificPropertyFormat);
            }
        }

        public override PropertyFormatBase FormatMetadata
        {
            get
            {
                return new NumberScientificPropertyFormat
                {
                    Culture = GetSelectedCultureName(),
                    DecimalPlaces = Convert.ToInt32(udDecimalPlaces.Value),
                    FormatString = formatString
                };
            }
        }

        public override string DesignCenterFormat
        {
            get
            {
                return getExplicitFormatString();
            }
        }

        public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
        {
            // Null metadata or metadata of another type is ignored and the spinner keeps its
            // value. The designCenterFormat argument is never read.
            if (!(formatMetadata is NumberScientificPropertyFormat m))
            {
                return;
            }

            udDecimalPlaces.Value = m.DecimalPlaces;
        }

        public override bool IsValid
        {
            get
            {
                return true;
            }
        }

        protected override object ApplyFormat(double value)
        {
            // A null Culture falls back to CurrentUICulture. For example, 12345.678 with "E2" in
            // the invariant culture gives "1.23E+004".
            return value.ToString(formatString, Culture ?? CultureInfo.CurrentUICulture);
        }

        private string formatString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // With the spinner at 6 this builds "E6". Invariant culture keeps the digits free
                // of culture-specific characters.
                sb.Append("E");
                sb.Append(udDecimalPlaces.Value.ToString(CultureInfo.InvariantCulture));
                return sb.ToString();
            }
        }

        /// <summary>
        /// With the spinner at 3 this builds "0.000E+000", and at 0 it builds "0E+000". The "E+000"
        /// part forces a sign and at least three exponent digits.
        /// </summary>
        private string getExplicitFormatString()
        {
            StringBuilder sb = new StringBuilder();

            // Always required at least one leading zero
            sb.Append("0");

            // Add a decimal and zeros if decimal places is greater than zero
            if (udDecimalPlaces.Value > 0)
            {
                sb.Append(".");
                sb.Append(new string('0', (int)udDecimalPlaces.Value));
            }

            // Include exponent required for the explicit format
            sb.Append("E+000");

            return sb.ToString();
        }

        #region Events

        /// <summary>
        /// Wired in InitializeComponent, so every spinner change tells listeners that both patterns
        /// have changed.
        /// </summary>
        private void udDecimalPlaces_ValueChanged(object sender, EventArgs e)
        {
            OnFormatPropertyChanged();
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The only user input; both format properties read its Value on each access.
        /// </summary>
        private Renlerio.MPC.WinApps.Common.Controls.NumericSpinner udDecimalPlaces;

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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.udDecimalPlaces = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
            Label lblDecimalPlaces = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblDecimalPlaces
            // 
            lblDecimalPlaces.AutoSize = true;
            lblDecimalPlaces.Location = new System.Drawing.Point(3, 6);
            lblDecimalPlaces.Name = "lblDecimalPlaces";
            lblDecimalPlaces.Size = new System.Drawing.Size(85, 13);
            lblDecimalPlaces.TabIndex = 0;
            lblDecimalPlaces.Text = "&Decimal places:";
            // 
            // udDecimalPlaces
            // 
            this.udDecimalPlaces.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.udDecimalPlaces.Location = new System.Drawing.Point(117, 3);
            this.udDecimalPlaces.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.udDecimalPlaces.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.udDecimalPlaces.Name = "udDecimalPlaces";
            this.udDecimalPlaces.Size = new System.Drawing.Size(74, 22);
            this.udDecimalPlaces.TabIndex = 1;
            this.udDecimalPlaces.Value = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.udDecimalPlaces.ValueChanged += new System.EventHandler(this.udDecimalPlaces_ValueChanged);
            // 
            // NumberScientificEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.udDecimalPlaces);
            this.Controls.Add(lblDecimalPlaces);
            this.Name = "NumberScientificEditor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
