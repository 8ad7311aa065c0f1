/*
 * Hands property-reference selection to an embedded SharedPropertyReferenceEditor and turns its
 * choice into TextPropertyReferencePropertyFormat metadata and a design-center string. Loading
 * formats, validity and the source connection string all pass straight to that control, and its
 * Updated event is relayed as a format change.
 */
using System;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    public partial class TextPropertyReferenceEditor : TextEditorBase
    {
        public TextPropertyReferenceEditor()
        {
            InitializeComponent();

            // Replaces the designer's Unknown, so the picker offers string properties.
            propRef.PropDataType = ConfigPropertyDataType.String;
            propRef.Updated += (sender, e) => OnFormatPropertyChanged();
        }

        public override Type FormatMetadataType { get { return typeof(TextPropertyReferencePropertyFormat); } }

        public override PropertyFormatBase FormatMetadata
        {
            get
            {
                return new TextPropertyReferencePropertyFormat
                {
                    Culture = GetSelectedCultureName(),
                    PropRef = propRef.SelectedProperty,
                    EmitRawText = GetRawTextValue(),
                };
            }
        }

        public override string DesignCenterFormat
        {
            get
            {
                // Renders as "{PropertyReference: name}", with the literal NULL when no property is
                // selected.
                return "{" + NamedTextFormat.PropertyReference + ": " +
                    (propRef.SelectedProperty ?? "NULL") + "}";
            }
        }

        public override void SetSourceConnectionString(string sourceConnectionString)
        {
            propRef.SourceConnectionString = sourceConnectionString;
        }

        public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
        {
            propRef.SetFormats(designCenterFormat, formatMetadata);
        }

        public override bool IsValid { get { return propRef.IsValid; } }

        protected override object ApplyFormat(string value)
        {
            // Returns the input unchanged, because this editor applies no text transformation.
            return value;
        }
    }
}
