/*
 * Shows a fixed dialog that edits how a List or Range property is displayed, and hands the result
 * back as a JSON string. The constructor that takes a source binds the enum combos and loads
 * defaults while events are muted. The caller then assigns Value, whose setter parses the JSON
 * into the controls, shows the dialog, and reads Value back. The getter builds a settings object
 * from the current selections and serializes it. Reset closes the dialog like OK but sets a flag
 * so that Value yields null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Controls;

namespace Renlerio.MPC.WinApps.Common.Editors.PropertyDisplaySettings
{
    /// <summary>
    /// Edits the display settings of one property source, List or Range, and exposes them as JSON
    /// through Value. Only the part that matches the source is read or written.
    /// </summary>
    public class PropertyDisplaySettingsForm : Form
    {
        #region Member Variables
        /// <summary>
        /// Set only by Reset and never cleared, so after a reset every later read of Value on this
        /// instance returns null.
        /// </summary>
        private bool _isReset;
        /// <summary>
        /// Readonly, so it can only change inside the constructor. It mutes SelectedValueChanged
        /// while the combos are bound and loaded there, and stays false for the rest of the form's
        /// life.
        /// </summary>
        private readonly bool _ignoreEvent;
        /// <summary>
        /// Set once in the constructor. Every switch in the form branches on it, so List and Range
        /// sources read and write different sections of the settings object.
        /// </summary>
        private readonly PropertySourceType _source;

        private IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private ToolTip tip;
        private Label lblDisplayMode;
        private Panel pnlDisplaySettings;
        private Button btnReset;
        private ComboBox cboDisplayMode;
        private Label lblSettings;
        private Panel pnlRangeSettings;
        private Label lblRangeSettings;
        private ComboBox cboRangeValue;
        private Label lblRangeValue;
        private Label lblUpdateServer;
        private ComboBox cboRangeUpdate;
        private Label lblStepDisclaimer;
        private Label lblStep;
        private NumericTextBox txtStep;
        #endregion Member Variables

        #region Constructors
        /// <summary>
        /// Only builds the controls: no combo is bound, _source keeps its default and nothing is
        /// loaded, so the combos have no items and no selection.
        /// </summary>
        public PropertyDisplaySettingsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The steps must run in this order: the source decides which enum fills cboDisplayMode,
        /// the other two combos are bound next, and only then can defaults be selected. Because
        /// events are muted throughout, pnlRangeSettings keeps the disabled state set in
        /// InitializeComponent, even if the default display mode is Slider.
        /// </summary>
        public PropertyDisplaySettingsForm(PropertySourceType source)
        {
            InitializeComponent();
            _source = source;

            // A step is only saved for Range sources, so the box is editable only then.
            txtStep.Enabled = PropertySourceType.Range == _source;

            // Ignore the SelectedValueChanged event when we are initializing the combo box values.
            _ignoreEvent = true;

            switch (_source)
            {
                case PropertySourceType.Range:
                    lblSettings.Text = "Range Display Settings";
                    BindingHelper.BindEnum<PropertyRangeDisplayMode>(cboDisplayMode, true);
                    break;
                case PropertySourceType.List:
                    lblSettings.Text = "List Display Settings";
                    BindingHelper.BindEnum<PropertyListDisplayMode>(cboDisplayMode, true);
                    break;
                default:
                    // Any source other than List or Range is rejected here, before any combo is
                    // bound.
                    throw new NotImplementedException(string.Format("Property Display Settings Form does not yet support property type of {0}.", _source));
            }

            // Both sources share these two combos, since List settings also carry a value mode and
            // an update server.
            BindingHelper.BindEnum<PropertyRangeValueMode>(cboRangeValue, true);
            BindingHelper.BindEnum<PropertyRangeUpdateServer>(cboRangeUpdate, false);

            // Loads defaults so that every combo has a selection before Value is assigned.
            updateUiFromDisplaySettings();
            _ignoreEvent = false;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Null after Reset, so the caller can clear the stored settings. Otherwise it holds the
        /// JSON of the current choices.
        /// </summary>
        public string Value
        {
            // Rebuilt from the controls on every read; the setter does not keep the string it was
            // given.
            get { return getPropertyDisplaySettingsString(); }
            set { setPropertyDisplaySettingsString(value); }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Only ListSettings or RangeSettings is filled, and the other stays null. On Reset no
        /// object is built and null is returned.
        /// </summary>
        private string getPropertyDisplaySettingsString()
        {
            if (_isReset) return null;

            var settings = new Renlerio.MPC.Common.Controls.PropertyDisplaySettings();

            switch (_source)
            {
                case PropertySourceType.List:
                    // Unboxing SelectedValue throws if a combo has no selection, which is why the
                    // constructor that takes a source must have run first.
                    settings.ListSettings = new PropertyListDisplaySettings
                    {
                        DisplayMode = (PropertyListDisplayMode)cboDisplayMode.SelectedValue,
                        ValueMode = (PropertyRangeValueMode)cboRangeValue.SelectedValue,
                        UpdateServer = (PropertyRangeUpdateServer)cboRangeUpdate.SelectedValue
                    };
                    break;
                case PropertySourceType.Range:
                    // Empty or non-numeric step text falls back to the default step; parsing uses
                    // the current culture.
                    decimal step;
                    if (!decimal.TryParse(txtStep.Text, out step)) step = new PropertyRangeDisplaySettings().Step;
                    // Example: with a culture that uses a dot, step text "0.25" gives Step 0.25,
                    // while "" or "abc" gives the step of a fresh PropertyRangeDisplaySettings.
                    settings.RangeSettings = new PropertyRangeDisplaySettings
                    {
                        DisplayMode = (PropertyRangeDisplayMode)cboDisplayMode.SelectedValue,
                        ValueMode = (PropertyRangeValueMode)cboRangeValue.SelectedValue,
                        UpdateServer = (PropertyRangeUpdateServer)cboRangeUpdate.SelectedValue,
                        Step = step
                    };
                    break;
            }

            return _isReset ? null : Serializer.ToJson(settings);
        }

        /// <summary>
        /// Called by the Value setter. Events are live by now, so each assignment here that changes
        /// the display mode also re-evaluates whether the range panel is enabled.
        /// </summary>
        private void setPropertyDisplaySettingsString(string value)
        {
            // Null, empty or whitespace means no saved settings, so the controls fall back to None
            // display, Current value, update on blur and a step of 1.
            if (string.IsNullOrWhiteSpace(value))
            {
                switch (_source)
                {
                    case PropertySourceType.List:
                        cboDisplayMode.SelectedValue = PropertyListDisplayMode.None;
                        break;
                    case PropertySourceType.Range:
                        cboDisplayMode.SelectedValue = PropertyRangeDisplayMode.None;
                        break;
                }

                cboRangeValue.SelectedValue = PropertyRangeValueMode.Current;
                cboRangeUpdate.SelectedValue = PropertyRangeUpdateServer.OnBlur;
                // Matches the designer's initial text for txtStep. For a List source the box is
                // disabled and its text is never read back.
                txtStep.Text = "1";
            }
            else
            {
                // If the JSON cannot be read, the error is logged and the controls keep what they
                // showed before.
                try
                {
                    // A parsed string that lacks the section for this source still reaches the
                    // controls, because the update fills in a default section.
                    var settings = Serializer.FromJsonString<Renlerio.MPC.Common.Controls.PropertyDisplaySettings>(value);
                    updateUiFromDisplaySettings(settings);
                }
                catch (Exception ex)
                {
                    // should never get here, but if we do, just leave everything as default.
                    Log.WriteException(ex, "Unable to load property display settings from string: " + value);
                }
            }
        }

        /// <summary>
        /// A null argument, or a missing List or Range section, is replaced by a new default object
        /// so every control still gets a value.
        /// </summary>
        private void updateUiFromDisplaySettings(Renlerio.MPC.Common.Controls.PropertyDisplaySettings displaySettings = null)
        {
            // just be bruteforce about it.
            if (null == displaySettings) displaySettings = new Renlerio.MPC.Common.Controls.PropertyDisplaySettings();

            // Only the section for _source is applied; for a List source txtStep is left
            // untouched.
            switch (_source)
            {
                case PropertySourceType.List:
                    // The default section is written into the object passed in, which here is
                    // always either new or freshly parsed.
                    if (null == displaySettings.ListSettings) displaySettings.ListSettings = new PropertyListDisplaySettings();
                    cboDisplayMode.SelectedValue = displaySettings.ListSettings.DisplayMode;
                    cboRangeValue.SelectedValue = displaySettings.ListSettings.ValueMode;
                    cboRangeUpdate.SelectedValue = displaySettings.ListSettings.UpdateServer;
                    break;
                case PropertySourceType.Range:
                    if (null == displaySettings.RangeSettings) displaySettings.RangeSettings = new PropertyRangeDisplaySettings();
                    cboDisplayMode.SelectedValue = displaySettings.RangeSettings.DisplayMode;
                    cboRangeValue.SelectedValue = displaySettings.RangeSettings.ValueMode;
                    cboRangeUpdate.SelectedValue = displaySettings.RangeSettings.UpdateServer;
                    // G29 drops trailing zeros, so a step of 0.50 shows as "0.5" and 1.000 shows
                    // as "1".
                    txtStep.Text = displaySettings.RangeSettings.Step.ToString("G29");
                    break;
            }
        }
        #endregion Methods

        #region Event Handlers
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it and returns that
            // result. Cancel and Escape go through btnCancel, whose DialogResult is set in the
            // designer.
            DialogResult = DialogResult.OK;
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            // Reset closes with OK like btnOK does, and the flag makes Value return null instead
            // of JSON.
            _isReset = true;
            DialogResult = DialogResult.OK;
        }

        private void cboDisplayMode_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_ignoreEvent) return;
            // Runs only after the constructor, so the panel state follows the user's choice and
            // any later Value assignment.
            setCboRangeValueState();
        }

        /// <summary>
        /// The value, update and step controls only apply when the display mode is Slider. Any
        /// other mode disables the whole panel.
        /// </summary>
        private void setCboRangeValueState()
        {
            switch (_source)
            {
                case PropertySourceType.List:
                    // The unboxing cast requires the combo to hold the List enum, which the
                    // constructor bound for this source; with no selection it throws.
                    pnlRangeSettings.Enabled = PropertyListDisplayMode.Slider == (PropertyListDisplayMode)cboDisplayMode.SelectedValue;
                    break;
                case PropertySourceType.Range:
                    pnlRangeSettings.Enabled = PropertyRangeDisplayMode.Slider == (PropertyRangeDisplayMode)cboDisplayMode.SelectedValue;
                    break;
            }
        }
        #endregion Event Handlers

        #region Designer
        /// <summary>
        /// Disposes the designer container, which owns the tooltip; child controls are disposed by
        /// the base Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the dialog: OK is the accept button and Cancel the cancel button, the range
        /// panel starts disabled, and txtStep allows decimals with a minimum of 0.1. Both
        /// constructors call this before anything else touches the controls.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            btnOK = new Button();
            btnCancel = new Button();
            tip = new ToolTip(components);
            lblDisplayMode = new Label();
            pnlDisplaySettings = new Panel();
            cboDisplayMode = new ComboBox();
            btnReset = new Button();
            lblSettings = new Label();
            pnlRangeSettings = new Panel();
            txtStep = new NumericTextBox();
            lblStepDisclaimer = new Label();
            lblStep = new Label();
            lblUpdateServer = new Label();
            cboRangeUpdate = new ComboBox();
            lblRangeSettings = new Label();
            cboRangeValue = new ComboBox();
            lblRangeValue = new Label();
            pnlDisplaySettings.SuspendLayout();
            pnlRangeSettings.SuspendLayout();
            SuspendLayout();
            //
            // btnOK
            //
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new Point(186, 222);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 23);
            btnOK.TabIndex = 3;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(267, 222);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // tip
            //
            tip.BackColor = Color.White;
            //
            // lblDisplayMode
            //
            lblDisplayMode.AutoSize = true;
            lblDisplayMode.Location = new Point(12, 12);
            lblDisplayMode.Name = "lblDisplayMode";
            lblDisplayMode.Size = new Size(80, 13);
            lblDisplayMode.TabIndex = 0;
            lblDisplayMode.Text = "&Display Mode:";
            //
            // pnlDisplaySettings
            //
            pnlDisplaySettings.Controls.Add(cboDisplayMode);
            pnlDisplaySettings.Controls.Add(lblDisplayMode);
            pnlDisplaySettings.Location = new Point(12, 39);
            pnlDisplaySettings.Name = "pnlDisplaySettings";
            pnlDisplaySettings.Size = new Size(330, 40);
            pnlDisplaySettings.TabIndex = 1;
            //
            // cboDisplayMode
            //
            cboDisplayMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cboDisplayMode.FormattingEnabled = true;
            cboDisplayMode.Location = new Point(125, 9);
            cboDisplayMode.Name = "cboDisplayMode";
            cboDisplayMode.Size = new Size(193, 21);
            cboDisplayMode.TabIndex = 1;
            cboDisplayMode.SelectedValueChanged += cboDisplayMode_SelectedValueChanged;
            //
            // btnReset
            //
            btnReset.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnReset.Location = new Point(12, 222);
            btnReset.Name = "btnReset";
            btnReset.Size = new Size(75, 23);
            btnReset.TabIndex = 2;
            btnReset.Text = "&Reset";
            btnReset.UseVisualStyleBackColor = true;
            btnReset.Click += btnReset_Click;
            //
            // lblSettings
            //
            lblSettings.AutoSize = true;
            lblSettings.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblSettings.ForeColor = SystemColors.ControlDarkDark;
            lblSettings.Location = new Point(12, 13);
            lblSettings.Name = "lblSettings";
            lblSettings.Size = new Size(211, 21);
            lblSettings.TabIndex = 0;
            lblSettings.Text = "[SOURCE] Display Settings";
            //
            // pnlRangeSettings
            //
            pnlRangeSettings.Controls.Add(txtStep);
            pnlRangeSettings.Controls.Add(lblStepDisclaimer);
            pnlRangeSettings.Controls.Add(lblStep);
            pnlRangeSettings.Controls.Add(lblUpdateServer);
            pnlRangeSettings.Controls.Add(cboRangeUpdate);
            pnlRangeSettings.Controls.Add(lblRangeSettings);
            pnlRangeSettings.Controls.Add(cboRangeValue);
            pnlRangeSettings.Controls.Add(lblRangeValue);
            pnlRangeSettings.Enabled = false;
            pnlRangeSettings.Location = new Point(12, 85);
            pnlRangeSettings.Name = "pnlRangeSettings";
            pnlRangeSettings.Size = new Size(330, 133);
            pnlRangeSettings.TabIndex = 7;
            //
            // txtStep
            //
            txtStep.AllowDecimal = true;
            txtStep.Location = new Point(125, 79);
            txtStep.MinValue = 0.1;
            txtStep.Name = "txtStep";
            txtStep.Size = new Size(193, 22);
            txtStep.TabIndex = 6;
            txtStep.Text = "1";
            txtStep.Value = 1D;
            //
            // lblStepDisclaimer
            //
            lblStepDisclaimer.Font = new Font("Segoe UI", 8.25F, FontStyle.Italic, GraphicsUnit.Point, 0);
            lblStepDisclaimer.Location = new Point(122, 104);
            lblStepDisclaimer.Name = "lblStepDisclaimer";
            lblStepDisclaimer.Size = new Size(205, 26);
            lblStepDisclaimer.TabIndex = 7;
            lblStepDisclaimer.Text = "The Min and Max should be evenly divisible by the Step value.";
            //
            // lblStep
            //
            lblStep.AutoSize = true;
            lblStep.Location = new Point(12, 82);
            lblStep.Name = "lblStep";
            lblStep.Size = new Size(33, 13);
            lblStep.TabIndex = 5;
            lblStep.Text = "&Step:";
            //
            // lblUpdateServer
            //
            lblUpdateServer.AutoSize = true;
            lblUpdateServer.Location = new Point(12, 55);
            lblUpdateServer.Name = "lblUpdateServer";
            lblUpdateServer.Size = new Size(82, 13);
            lblUpdateServer.TabIndex = 3;
            lblUpdateServer.Text = "&Update Server:";
            //
            // cboRangeUpdate
            //
            cboRangeUpdate.DropDownStyle = ComboBoxStyle.DropDownList;
            cboRangeUpdate.FormattingEnabled = true;
            cboRangeUpdate.Location = new Point(125, 52);
            cboRangeUpdate.Name = "cboRangeUpdate";
            cboRangeUpdate.Size = new Size(193, 21);
            cboRangeUpdate.TabIndex = 4;
            //
            // lblRangeSettings
            //
            lblRangeSettings.AutoSize = true;
            lblRangeSettings.Font = new Font("Segoe UI", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblRangeSettings.ForeColor = SystemColors.ControlDarkDark;
            lblRangeSettings.Location = new Point(0, 0);
            lblRangeSettings.Name = "lblRangeSettings";
            lblRangeSettings.Size = new Size(108, 19);
            lblRangeSettings.TabIndex = 0;
            lblRangeSettings.Text = "Range Settings";
            //
            // cboRangeValue
            //
            cboRangeValue.DropDownStyle = ComboBoxStyle.DropDownList;
            cboRangeValue.FormattingEnabled = true;
            cboRangeValue.Location = new Point(125, 25);
            cboRangeValue.Name = "cboRangeValue";
            cboRangeValue.Size = new Size(193, 21);
            cboRangeValue.TabIndex = 2;
            //
            // lblRangeValue
            //
            lblRangeValue.AutoSize = true;
            lblRangeValue.Location = new Point(12, 28);
            lblRangeValue.Name = "lblRangeValue";
            lblRangeValue.Size = new Size(38, 13);
            lblRangeValue.TabIndex = 1;
            lblRangeValue.Text = "&Value:";
            //
            // PropertyDisplaySettingsForm
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(354, 257);
            Controls.Add(pnlRangeSettings);
            Controls.Add(lblSettings);
            Controls.Add(btnReset);
            Controls.Add(pnlDisplaySettings);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PropertyDisplaySettingsForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Property Display Settings";
            pnlDisplaySettings.ResumeLayout(false);
            pnlDisplaySettings.PerformLayout();
            pnlRangeSettings.ResumeLayout(false);
            pnlRangeSettings.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion Designer
    }
}
