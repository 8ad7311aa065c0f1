using System;
using System.ComponentModel;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
	/// <summary>
	/// Editor control for defining a reference to another property from which a value
	/// will be retrieved for number formatting
	/// </summary>
	public class NumberPropertyReferenceEditor: NumberEditorBase
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		public NumberPropertyReferenceEditor()
		{
			InitializeComponent();

			// This replaces the designer's Text data type so that only number properties are
			// offered for reference.
			propRef.PropDataType = ConfigPropertyDataType.Number;
			// Any change in the reference picker refreshes the preview and the format.
			propRef.Updated += (sender, e) => OnFormatPropertyChanged();
		}

		#region implemented abstract members of PropertyFormatEditorBase

		public override Type FormatMetadataType => typeof(NumberPropertyReferencePropertyFormat);

		public override PropertyFormatBase FormatMetadata => new NumberPropertyReferencePropertyFormat
		{
			Culture = GetSelectedCultureName(),
			PropRef = propRef.SelectedProperty,
		};

		/// <summary>
		/// With nothing selected this yields "{" + the PropertyReference name + ": NULL}", so the
		/// placeholder is never empty.
		/// </summary>
		public override string DesignCenterFormat => "{" + NamedNumberFormat.PropertyReference + ": " + (propRef.SelectedProperty ?? "NULL") + "}";

		public override void SetSourceConnectionString(string sourceConnectionString)
		{
			propRef.SourceConnectionString = sourceConnectionString;
		}

		/// <summary>
		/// The stored format is handed straight to the picker, which restores the selection itself.
		/// </summary>
		public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
		{
			propRef.SetFormats(designCenterFormat, formatMetadata);
		}

		public override bool IsValid => propRef.IsValid;

		#endregion

		/// <summary>
		/// The value comes from another property at run time, so no culture choice is offered.
		/// </summary>
		public override bool SupportsUserSpecifiedCulture => false;

		protected override object ApplyFormat(double value)
		{
			//Doesn't really matter what we return here, we won't be using it at run time
			return value.ToString();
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
            this.propRef = new SharedPropertyReferenceEditor();
            this.SuspendLayout();
            // 
            // propRef
            // 
            this.propRef.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propRef.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.propRef.Location = new System.Drawing.Point(0, 0);
            this.propRef.Name = "propRef";
            this.propRef.PropDataType = Renlerio.MPC.Common.ConfigPropertyDataType.Text;
            this.propRef.Size = new System.Drawing.Size(333, 319);
            this.propRef.SourceConnectionString = null;
            this.propRef.TabIndex = 0;
            // 
            // NumberPropertyReferenceEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propRef);
            this.Name = "NumberPropertyReferenceEditor";
            this.ResumeLayout(false);

		}

        private SharedPropertyReferenceEditor propRef;
        #endregion
    }
}
