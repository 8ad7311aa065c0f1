namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    partial class TextPropertyReferenceEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.propRef = new Renlerio.MPC.WinApps.Common.Forms.Formatting.SharedPropertyReferenceEditor();
            this.SuspendLayout();
            // 
            // propRef
            // 
            this.propRef.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propRef.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.propRef.Location = new System.Drawing.Point(0, 0);
            this.propRef.Name = "propRef";
            this.propRef.PropDataType = Renlerio.MPC.Common.ConfigPropertyDataType.Unknown;
            this.propRef.Size = new System.Drawing.Size(333, 319);
            this.propRef.SourceConnectionString = null;
            this.propRef.TabIndex = 0;
            // 
            // TextPropertyReferenceEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propRef);
            this.Name = "TextPropertyReferenceEditor";
            this.ResumeLayout(false);

        }

        #endregion

        private SharedPropertyReferenceEditor propRef;
    }
}
