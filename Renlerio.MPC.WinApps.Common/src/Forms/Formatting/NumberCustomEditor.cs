/*
 * Edits a .NET custom numeric format string through a list of presets and a text box that are kept
 * in step. Picking a preset writes its pattern into the text box while _selecting is set. Typing
 * searches the presets and selects the matching one, or none, while _matching is set. Together the
 * two flags stop the handlers from triggering each other. The rounding combo supplies the midpoint
 * rule, and FormatMetadata, DesignCenterFormat and ApplyFormat all read the trimmed text.
 */
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    public partial class NumberCustomEditor : NumberEditorBase
    {
        public NumberCustomEditor()
        {
            InitializeComponent();

            if(!DesignMode)
            {
                // ToArray gives the list an indexed source; its items stay
                // CustomNumberPropertyFormat objects, which findMatchingFormat casts back.
                lstFormat.DataSource = getCustomFormats().ToArray();
                lstFormat.DisplayMember = nameof(CustomNumberPropertyFormat.DisplayName);

                BindingHelper.BindEnum<ExpMidpointRounding>(cboRounding, true, null);
                cboRounding.SelectedIndexChanged += (sender, args) => OnFormatPropertyChanged();
            }

            // Selecting the first preset runs lstFormat_SelectedIndexChanged, which puts "0" into
            // the text box.
            lstFormat.SelectedIndex = 0;
        }

        /// <summary>
        /// The combo holds ExpMidpointRounding values, and this cast converts by numeric value, as
        /// the reverse cast in SetFormats does.
        /// </summary>
        private System.MidpointRounding _rounding => (System.MidpointRounding)cboRounding.SelectedValue;

        public override Type FormatMetadataType
        {
            get { return typeof(NumberCustomPropertyFormat); }
        }

        public override PropertyFormatBase FormatMetadata
        {
            get
            {
                var format = new NumberCustomPropertyFormat() { Culture = GetSelectedCultureName(), FormatString = formatString };
                format.Rounding = _rounding;
                return format;
            }
        }

        public override string DesignCenterFormat
        {
            get { return formatString; }
        }

        public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
        {
            if (!(formatMetadata is NumberCustomPropertyFormat m))
            {
                return;
            }

            // The text box selects the matching named format, or none, as if the pattern were typed.
            txtCustom.Text = m.FormatString ?? m.DefaultFormatString;
            // Setting SelectedValue raises SelectedIndexChanged, which notifies through the
            // constructor's handler.
            cboRounding.SelectedValue = (ExpMidpointRounding)m.Rounding;
        }

        public override bool IsValid
        {
            get { return !string.IsNullOrEmpty(txtCustom.Text.Trim()); }
        }

        protected override object ApplyFormat(double value)
        {
            // Rounding happens first with the chosen midpoint rule. If the metadata gives 0
            // places, 2.5 becomes 2 under ToEven and 3 under AwayFromZero before formatting.
            value = Math.Round(value, getDecimalPlaces(), _rounding);
            return value.ToString(formatString, Culture ?? CultureInfo.CurrentUICulture);
        }

        private int getDecimalPlaces()
        {
            // A full metadata object is built just to ask how many decimal places the current
            // format string implies.
            var meta = (NumberCustomPropertyFormat)FormatMetadata;
            return meta.GetRoundingDecimalPlaces(null);
        }

        private string formatString
        {
            get { return txtCustom.Text.Trim(); }
        }

        private void lstFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while the text box is driving the selection, and on -1, so typed text is
            // never overwritten by a preset.
            if(!_matching && lstFormat.SelectedIndex >= 0)
            {
                _selecting = true;
                txtCustom.Text = ((CustomNumberPropertyFormat)lstFormat.SelectedValue).Format;
                _selecting = false;

                OnFormatPropertyChanged();
            }
        }

        private void txtCustom_TextChanged(object sender, EventArgs e)
        {
            if(_selecting)
                return;

            // Text is trimmed before matching, so "#,##0 " selects index 2, while "0.000" gives -1
            // and clears the list selection.
            var matchingIndex = findMatchingFormat(txtCustom.Text.Trim());
            _matching = true;
            lstFormat.SelectedIndex = matchingIndex;
            _matching = false;

            OnFormatPropertyChanged();
        }

        private int findMatchingFormat(string format)
        {
            var matchingIndex = -1;
            for(var i = 0; i < lstFormat.Items.Count; i++)
            {
                var item = (CustomNumberPropertyFormat)lstFormat.Items[i];
                if(item.Format == format)
                {
                    matchingIndex = i;
                    break;
                }
            }

            return matchingIndex;
        }

        private IEnumerable<CustomNumberPropertyFormat> getCustomFormats()
        {
            // The yield order sets the list order and makes "0" the default.
            yield return new CustomNumberPropertyFormat("0");
            yield return new CustomNumberPropertyFormat("0.00");
            yield return new CustomNumberPropertyFormat("#,##0");
            yield return new CustomNumberPropertyFormat("#,##0.00");
            yield return new CustomNumberPropertyFormat("#,##0.00;(#,##0.00)");
            yield return new CustomNumberPropertyFormat("$#,##0.00");
            yield return new CustomNumberPropertyFormat("$#,##0.00;($#,##0.00)");
            yield return new CustomNumberPropertyFormat("0%");
            yield return new CustomNumberPropertyFormat("0.00%");
            yield return new CustomNumberPropertyFormat("0.00E+00");
        }

        /// <summary>
        /// Set while txtCustom_TextChanged changes the list selection.
        /// </summary>
        private bool _matching;
        /// <summary>
        /// Set while lstFormat_SelectedIndexChanged writes a preset into the text box.
        /// </summary>
        private bool _selecting;
    }
}
