namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    using Renlerio.Common.Utility;
    using Renlerio.Core.Utility;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class NumberFractionEditor : NumberEditorBase
    {
        #region Designer Generated Code
        
        private IContainer components;
        private ListBox lstFormat;
        private RadioButton optMixed;
        private RadioButton optImproper;
        private CheckBox chkReduce;

        #endregion

        public NumberFractionEditor()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                lstFormat.DataSource = getFractionFormats().ToArray();
                lstFormat.DisplayMember = nameof(FractionRepresentation.DisplayName);

                // Wired only at run time. In the designer the list has no data source and no
                // preview updates are wanted.
                lstFormat.SelectedValueChanged += (object sender, EventArgs args) => OnFormatPropertyChanged();
            }
        }

        #region DesignCenterFormatEditorBase overrides and related members

        /// <summary>
        /// Gets the metadata type for the number/fraction format
        /// </summary>
        public override Type FormatMetadataType
        {
            get { return typeof(MPC.Common.StateManagement.NumberFractionPropertyFormat); }
        }

        /// <summary>
        /// Gets the number/fraction format metadata for the number/fraction format
        /// </summary>
        public override MPC.Common.StateManagement.PropertyFormatBase FormatMetadata
        {
            get
            {
                // Assumes an item is selected; with no selection the cast yields null and fr.Mode
                // throws.
                FractionRepresentation fr = (FractionRepresentation)lstFormat.SelectedValue;

                return new MPC.Common.StateManagement.NumberFractionPropertyFormat()
                {
                    Culture = GetSelectedCultureName(),
                    Notation = (optMixed.Checked ? ImproperFractionNotation.Mixed : ImproperFractionNotation.Improper).ToStringValue(),
                    Mode = fr.Mode.ToStringValue(),
                    Arg = fr.Arg,
                    Reduce = chkReduce.Checked
                };
            }
        }

        /// <summary>
        /// Gets the design-center compatible format string for the number/fraction format being edited.
        /// </summary>
        public override string DesignCenterFormat
        {
            get
            {
                // Since "floaty" fractions are not implemented and supported in .NET, unlike in design center,
                // this method returns null when the selected fraction is not one of the .NET specific formats
                // requiring special handling such as '# ?/?'
                string formatString = null;

                FractionRepresentation fr = (FractionRepresentation)lstFormat.SelectedValue;
                // Only the one- and two-digit modes have a design-center pattern. The three-digit
                // and all denominator modes return null, so callers must handle a null format.
                if (fr.Mode == FractionFormatMode.GivenPrecision)
                {
                    if (1 == fr.Arg)
                    {
                        formatString = "# ?/?";
                    }
                    else if (2 == fr.Arg)
                    {
                        formatString = "# ??/??";
                    }
                }

                return formatString;
            }
        }

        /// <summary>
        /// Sets the initial state of the number/fraction form format editor
        /// </summary>
        /// <param name="designCenterFormat"></param>
        /// <param name="formatMetadata"></param>
        public override void SetFormats(string designCenterFormat, MPC.Common.StateManagement.PropertyFormatBase formatMetadata)
        {
            if (!(formatMetadata is MPC.Common.StateManagement.NumberFractionPropertyFormat property))
            {
                return;
            }

            // An unrecognised or missing notation falls back to Improper, which selects optImproper.
            // Mixed is chosen only when the stored value explicitly parses to something else.
            if (property.Notation.ToEnumValue<ImproperFractionNotation>(ImproperFractionNotation.Improper, false) == ImproperFractionNotation.Improper)
            {
                // Checking one radio button clears the other, and each change raises
                // onChangeFractionNotation.
                optImproper.Checked = true;
            }
            else
            {
                optMixed.Checked = true;
            }

            // An unknown mode is read as GivenPrecision. A mode/arg pair not in the list gives -1,
            // which is clamped to the first entry, one digit.
            int selectedIndex = findFormat(property.Mode.ToEnumValue<FractionFormatMode>(FractionFormatMode.GivenPrecision, false), property.Arg);
            if (selectedIndex < 0)
            {
                selectedIndex = 0;
            }
            lstFormat.SelectedIndex = selectedIndex;

            chkReduce.Checked = property.Reduce;
        }

        /// <summary>
        /// Gets a value indicating whether the number/fraction format editor has valid, complete number/fraction
        /// format selections.
        /// </summary>
        public override bool IsValid
        {
            // Always valid, because the list and the notation buttons always hold a selection once
            // the editor is set up.
            get { return true; }
        }

        /// <summary>
        /// Gets a default sample display value to be applied to the number/fraction format
        /// </summary>
        public override object DefaultSampleValue
        {
            // Returned as a string, not a double; the base class presumably converts it before
            // ApplyFormat. For example, 0.652 shows as 2/3 with one digit, and at 64ths as 42/64
            // (0.652 × 64 ≈ 41.7, which rounds to 42).
            get { return "0.652"; }
        }
        
        /// <summary>
        /// Applies the number/fraction format to the specified value with specific design-center compatible handling
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override object ApplyFormat(double value)
        {
            // Any state other than Mixed counts as Improper, matching how FormatMetadata encodes
            // the notation.
            ImproperFractionNotation notation = optMixed.Checked ? ImproperFractionNotation.Mixed : ImproperFractionNotation.Improper;
            FractionRepresentation fr = (FractionRepresentation)lstFormat.SelectedValue;
            return NumberFormatter.FormatFraction(value, fr.Mode, fr.Arg, notation, chkReduce.Checked);
        }

        #endregion

        #region Event Handlers

        private void chkReduce_CheckedChanged(object sender, EventArgs e)
        {
            OnFormatPropertyChanged();
        }

        /// <summary>
        /// Shared by both radio buttons, so one click raises this twice: once for the button that
        /// clears and once for the button that becomes checked.
        /// </summary>
        private void onChangeFractionNotation(object sender, EventArgs e)
        {
            OnFormatPropertyChanged();
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Finds the index in the lstFormat list box for the format that matches the given mode and arg (digits)
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        private int findFormat(FractionFormatMode mode, int arg)
        {
            // Builds a fresh sequence rather than reading lstFormat.Items. The index is still
            // valid because the order matches the data source built in the constructor.
            return getFractionFormats().FirstIndexOf(f => f.Mode == mode && f.Arg == arg, 0);
        }

        /// <summary>
        /// Gets all possible fraction formats and wraps them in the FractionRepresentation objects for internal
        /// use in this control to make it easier to handle and display in the list box, while maintain association
        /// with the format required for .NET or design center use as appropriate.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<FractionRepresentation> getFractionFormats()
        {
            // The order here fixes the list indexes used by SetFormats and findFormat. For
            // GivenPrecision, Arg is the maximum number of denominator digits. For GivenDenominator,
            // Arg is the fixed denominator, for example 16 for sixteenths.
            yield return new FractionRepresentation("Up to one digit (1/4)", FractionFormatMode.GivenPrecision, 1);
            yield return new FractionRepresentation("Up to two digits (21/25)", FractionFormatMode.GivenPrecision, 2);
            yield return new FractionRepresentation("Up to three digits (312/943)", FractionFormatMode.GivenPrecision, 3);
            yield return new FractionRepresentation("As halves (1/2)", FractionFormatMode.GivenDenominator, 2);
            yield return new FractionRepresentation("As quarters (2/4)", FractionFormatMode.GivenDenominator, 4);
            yield return new FractionRepresentation("As eights (4/8)", FractionFormatMode.GivenDenominator, 8);
            yield return new FractionRepresentation("As sixteenths (8/16)", FractionFormatMode.GivenDenominator, 16);
            yield return new FractionRepresentation("As thirty-seconds (16/32)", FractionFormatMode.GivenDenominator, 32);
            yield return new FractionRepresentation("As sixty-fourths (32/64)", FractionFormatMode.GivenDenominator, 64);
            yield return new FractionRepresentation("As tenths (3/10)", FractionFormatMode.GivenDenominator, 10);
            yield return new FractionRepresentation("As hundredths (30/100)", FractionFormatMode.GivenDenominator, 100);
            yield return new FractionRepresentation("As thousandths (300/1000)", FractionFormatMode.GivenDenominator, 1000);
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
            this.optMixed = new System.Windows.Forms.RadioButton();
            this.optImproper = new System.Windows.Forms.RadioButton();
            this.chkReduce = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label lblFactionFormat = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblFractionStyle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblFactionFormat
            // 
            lblFactionFormat.AutoSize = true;
            lblFactionFormat.Location = new System.Drawing.Point(3, 6);
            lblFactionFormat.Name = "lblFactionFormat";
            lblFactionFormat.Size = new System.Drawing.Size(91, 13);
            lblFactionFormat.TabIndex = 0;
            lblFactionFormat.Text = "&Fraction Format:";
            // 
            // lblFractionStyle
            // 
            lblFractionStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            lblFractionStyle.AutoSize = true;
            lblFractionStyle.Location = new System.Drawing.Point(3, 278);
            lblFractionStyle.Name = "lblFractionStyle";
            lblFractionStyle.Size = new System.Drawing.Size(83, 13);
            lblFractionStyle.TabIndex = 3;
            lblFractionStyle.Text = "&Notation Style:";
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
            this.lstFormat.Size = new System.Drawing.Size(213, 238);
            this.lstFormat.TabIndex = 1;
            // 
            // optMixed
            // 
            this.optMixed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.optMixed.AutoSize = true;
            this.optMixed.Checked = true;
            this.optMixed.Location = new System.Drawing.Point(117, 276);
            this.optMixed.Name = "optMixed";
            this.optMixed.Size = new System.Drawing.Size(56, 17);
            this.optMixed.TabIndex = 4;
            this.optMixed.TabStop = true;
            this.optMixed.Text = "&Mixed";
            this.optMixed.UseVisualStyleBackColor = true;
            this.optMixed.CheckedChanged += new System.EventHandler(this.onChangeFractionNotation);
            // 
            // optImproper
            // 
            this.optImproper.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.optImproper.AutoSize = true;
            this.optImproper.Location = new System.Drawing.Point(117, 299);
            this.optImproper.Name = "optImproper";
            this.optImproper.Size = new System.Drawing.Size(72, 17);
            this.optImproper.TabIndex = 5;
            this.optImproper.Text = "&Improper";
            this.optImproper.UseVisualStyleBackColor = true;
            this.optImproper.CheckedChanged += new System.EventHandler(this.onChangeFractionNotation);
            // 
            // chkReduce
            // 
            this.chkReduce.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkReduce.AutoSize = true;
            this.chkReduce.Location = new System.Drawing.Point(117, 247);
            this.chkReduce.Margin = new System.Windows.Forms.Padding(3, 3, 3, 9);
            this.chkReduce.Name = "chkReduce";
            this.chkReduce.Size = new System.Drawing.Size(198, 17);
            this.chkReduce.TabIndex = 2;
            this.chkReduce.Text = "&Reduce fractions to simplest form";
            this.chkReduce.UseVisualStyleBackColor = true;
            this.chkReduce.CheckedChanged += new System.EventHandler(this.chkReduce_CheckedChanged);
            // 
            // NumberFractionEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkReduce);
            this.Controls.Add(lblFractionStyle);
            this.Controls.Add(this.optImproper);
            this.Controls.Add(this.optMixed);
            this.Controls.Add(lblFactionFormat);
            this.Controls.Add(this.lstFormat);
            this.Name = "NumberFractionEditor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
