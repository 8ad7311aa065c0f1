namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    partial class DataSourceConnectionControlUtilBase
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
            this.tools = new Renlerio.MPC.WinApps.Common.Controls.CleanToolStrip();
            this.toolTitle = new System.Windows.Forms.ToolStripLabel();
            this.tools.SuspendLayout();
            this.SuspendLayout();
            // 
            // tools
            // 
            this.tools.BorderStyle = Renlerio.MPC.WinApps.Common.Controls.CleanToolStripBorderStyle.None;
            this.tools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolTitle});
            this.tools.Location = new System.Drawing.Point(0, 0);
            this.tools.Name = "tools";
            this.tools.Padding = new System.Windows.Forms.Padding(2, 0, 1, 0);
            this.tools.Size = new System.Drawing.Size(500, 25);
            this.tools.TabIndex = 10000;
            this.tools.TabStop = true;
            // 
            // toolTitle
            // 
            this.toolTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold);
            this.toolTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(51)))), ((int)(((byte)(153)))));
            this.toolTitle.Name = "toolTitle";
            this.toolTitle.Size = new System.Drawing.Size(51, 22);
            this.toolTitle.Text = "#Title";
            // 
            // DataSourceConnectionControlUtilBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tools);
            this.Name = "DataSourceConnectionControlUtilBase";
            this.tools.ResumeLayout(false);
            this.tools.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStripLabel toolTitle;
        private Controls.CleanToolStrip tools;
    }
}
