/*
 * Edits phone-number formatting for text values, mapping a separator drop-down and two check boxes
 * to a TextTelephoneNumberPropertyFormat. SetFormats loads saved settings into the controls, every
 * control change raises a format change, and ApplyFormat formats a value using the chosen
 * separator and alpha option.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Dialogs;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    public partial class TextTelephoneNumberEditor : TextEditorBase
    {
        public TextTelephoneNumberEditor()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                // With no ValueMember set, SelectedValue is the TelephoneSeparator item itself,
                // which FormatMetadata and ApplyFormat cast.
                cboSeparator.DataSource = getSeparators().ToArray();
                cboSeparator.DisplayMember = "DisplayName";

                cboSeparator.SelectedValueChanged += (sender, args) => OnFormatPropertyChanged();
            }
        }

        public override Type FormatMetadataType { get { return typeof(TextTelephoneNumberPropertyFormat); } }

        public override PropertyFormatBase FormatMetadata
        {
            get
            {
                string sep = ((TelephoneSeparator)cboSeparator.SelectedValue).Separator;
                // StickyFormat comes from the "include the format in value" box. ApplyFormat does
                // not read it, so it only changes the saved metadata.
                return new TextTelephoneNumberPropertyFormat()
                {
                    Culture = GetSelectedCultureName(),
                    Separator = sep,
                    AllowAlpha = chkAllowAlpha.Checked,
                    StickyFormat = chkIncludeFormatInValue.Checked
                };
            }
        }


        public override string DesignCenterFormat { get { return null; } }

        public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
        {
            var fmt = formatMetadata as TextTelephoneNumberPropertyFormat;

            if (fmt == null)
                return;

            int sv = findSeparator(fmt.Separator);
            
            // A separator that matches no entry falls back to index 0, "General".
            if (sv < 0)
                sv = 0;

            // Assigning a different index raises both cboSeparator_SelectedIndexChanged and the
            // SelectedValueChanged lambda, and each of them notifies.
            cboSeparator.SelectedIndex = sv;
            chkAllowAlpha.Checked = fmt.AllowAlpha;
            chkIncludeFormatInValue.Checked = fmt.StickyFormat;
        }

        public override bool IsValid { get { return true; } }

        public override bool SupportsRawText { get { return false; } }

        public override object DefaultSampleValue { get { return "1234567890"; } }

        protected override object ApplyFormat(string value)
        {
            TelephoneSeparator sep = (TelephoneSeparator)cboSeparator.SelectedValue;
            return value.FormatPhoneNumber(chkAllowAlpha.Checked, sep.Separator);
        }

        private void cboSeparator_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnFormatPropertyChanged();
        }

        private void chkAllowAlpha_CheckedChanged(object sender, EventArgs e)
        {
            OnFormatPropertyChanged();
        }

        private void chkIncludeFormatInValue_CheckedChanged(object sender, EventArgs e)
        {
            OnFormatPropertyChanged();
        }

        private int findSeparator(string separator)
        {
            // The comparison uses ==, so null matches only "General" and the empty string matches
            // only "None". The index lines up with the combo items because both come from
            // getSeparators.
            return getSeparators().FirstIndexOf(s => s.Separator == separator, 0);
        }

        private IEnumerable<TelephoneSeparator> getSeparators()
        {
            // "General" (null) and "None" (empty string) are distinct settings, told apart only by
            // null versus empty.
            yield return new TelephoneSeparator("General", null);
            yield return new TelephoneSeparator("Hyphen", "-");
            yield return new TelephoneSeparator("Dot", ".");
            yield return new TelephoneSeparator("Space", " ");
            yield return new TelephoneSeparator("None", string.Empty);
        }
    }
}
