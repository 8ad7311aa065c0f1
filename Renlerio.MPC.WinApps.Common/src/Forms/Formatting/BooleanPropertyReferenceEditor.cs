/*
 * Delegates a boolean format to the embedded SharedPropertyReferenceEditor, which holds all the
 * state. The constructor restricts it to Boolean properties and forwards its Updated event as a
 * format change. The other members read from or pass through to that control.
 */
using Renlerio.MPC.Common.StateManagement;
using System;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    public partial class BooleanPropertyReferenceEditor : BooleanEditorBase
    {
        public BooleanPropertyReferenceEditor()
        {
            this.InitializeComponent();

            this.propRef.PropDataType = Renlerio.MPC.Common.ConfigPropertyDataType.Boolean;
            this.propRef.Updated += (sender, e) => this.OnFormatPropertyChanged();
        }

        public override Type FormatMetadataType
        {
            get
            {
                return typeof(BooleanPropertyReferencePropertyFormat);
            }
        }

        public override PropertyFormatBase FormatMetadata
        {
            get
            {
                return new BooleanPropertyReferencePropertyFormat() { Culture = this.GetSelectedCultureName(), PropRef = this.propRef.SelectedProperty };
            }
        }

        public override string DesignCenterFormat
        {
            get
            {
                // For a selected property "Active" this yields "{" + the
                // NamedBooleanFormat.PropertyReference text + ": Active}", with "NULL" in place of
                // the name when nothing is selected.
                return "{" + NamedBooleanFormat.PropertyReference.ToString() + ": " + (this.propRef.SelectedProperty ?? "NULL") + "}";
            }
        }

        public override void SetSourceConnectionString(string sourceConnectionString)
        {
            this.propRef.SourceConnectionString = sourceConnectionString;
        }

        public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
        {
            this.propRef.SetFormats(designCenterFormat, formatMetadata);
        }

        public override bool IsValid
        {
            get
            {
                return this.propRef.IsValid;
            }
        }

        protected override object ApplyFormat(bool value)
        {
            // The preview is just "True" or "False"; no referenced property value is looked up.
            return value.ToString();
        }
    }
}
