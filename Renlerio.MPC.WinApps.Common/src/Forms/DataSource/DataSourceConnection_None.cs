/*
 * Shows a fixed "no connection selected" notice and get-started hints in place of a connection
 * editor. The constructor builds the labels, hides the base title and disabled checkbox, and turns
 * off connection naming. It reports no environment flags.
 */
using System.Windows.Forms;
using Renlerio.Common;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    public class DataSourceConnection_None : DataSourceConnectionControlCxnBase
    {
        private System.ComponentModel.IContainer components;
        private Label lblNotice;
        private Label lblPromptTitle;
        private Label label1;

        public DataSourceConnection_None(IDataSourceConnectionControlHost host) : base(host)
        {
            InitializeComponent();
            HideTitle();
            HideDisabledCheckbox();

            AllowConnectionName = false;
        }

        /// <summary>
        /// Reports no environment flags, because this panel holds no connection settings.
        /// </summary>
        protected override DataSourceConnectionEnvironmentFlags InitEnvFlags
        {
            get { return DataSourceConnectionEnvironmentFlags.None; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            lblNotice = new Label();
            lblPromptTitle = new Label();
            label1 = new Label();
            SuspendLayout();
            // 
            // lblNotice
            // 
            lblNotice.Dock = DockStyle.Fill;
            lblNotice.Font = new System.Drawing.Font("Segoe UI Semibold", 18F,
                ((System.Drawing.FontStyle) (((System.Drawing.FontStyle.Bold
                                                | System.Drawing.FontStyle.Italic)))), System.Drawing.GraphicsUnit.Point,
                ((byte) (0)));
            lblNotice.ForeColor = System.Drawing.SystemColors.ControlDark;
            lblNotice.Location = new System.Drawing.Point(0, 78);
            lblNotice.Name = "lblNotice";
            lblNotice.Padding = new Padding(0, 50, 0, 0);
            lblNotice.Size = new System.Drawing.Size(500, 232);
            lblNotice.TabIndex = 1;
            lblNotice.Text = "NO CONNECTION SELECTED";
            lblNotice.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblPromptTitle
            // 
            lblPromptTitle.Anchor = AnchorStyles.Top;
            lblPromptTitle.AutoSize = true;
            lblPromptTitle.Font = new System.Drawing.Font("Segoe UI", 9F,
                ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold))),
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblPromptTitle.ForeColor = System.Drawing.SystemColors.ControlDark;
            lblPromptTitle.Location = new System.Drawing.Point(100, 150);
            lblPromptTitle.Name = "lblPromptTitle";
            lblPromptTitle.Size = new System.Drawing.Size(90, 15);
            lblPromptTitle.TabIndex = 2;
            lblPromptTitle.Text = "Get started by:";
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Top;
            label1.AutoSize = true;
            label1.ForeColor = System.Drawing.SystemColors.ControlDark;
            label1.Location = new System.Drawing.Point(100, 165);
            label1.Name = "label1";
            label1.Padding = new Padding(8, 8, 0, 0);
            label1.Size = new System.Drawing.Size(277, 47);
            label1.TabIndex = 3;
            label1.Text = "* Creating a new connection\r\n\r\n* Selecting a connection from the list (if applicable)";
            // 
            // DataSourceConnection_None
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label1);
            Controls.Add(lblPromptTitle);
            Controls.Add(lblNotice);
            Name = "DataSourceConnection_None";
            Controls.SetChildIndex(lblNotice, 0);
            Controls.SetChildIndex(lblPromptTitle, 0);
            Controls.SetChildIndex(label1, 0);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
