/*
 * Dialog that shows a prototype line and one painted entry per switch description in a scrolling
 * list. The constructor builds the layout, then adds a control per description to the list panel,
 * which sizes and stacks it. On load, the title is set from the product name. The OK button closes
 * the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Renlerio.MPC.WinApps.Common.Drawing;

namespace Renlerio.MPC.WinApps.Common.Forms {
    internal class CommandLineSwitchesForm : Form {
        private Button btnOk;
        private Label lblSwitchesTitle;
        private Label lblPrototypeTitle;
        private Label lblPrototype;
        private CommandLineSwitchListControl pnlSwitches;

        public CommandLineSwitchesForm()
            : this(null, null) { }

        public CommandLineSwitchesForm(string prototype, IEnumerable<CommandLineSwitchDesc> switches) {
            InitializeComponent();
            // A null prototype shows the fallback text instead.
            this.lblPrototype.Text = prototype ?? "Prototype not specified";

            // Switches are listed top to bottom in enumeration order; a null sequence leaves the
            // list empty.
            if (switches != null) { foreach (CommandLineSwitchDesc csd in switches) { this.addSwitch(csd); } }
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandLineSwitchesForm));
            this.btnOk = new System.Windows.Forms.Button();
            this.lblSwitchesTitle = new System.Windows.Forms.Label();
            this.lblPrototypeTitle = new System.Windows.Forms.Label();
            this.lblPrototype = new System.Windows.Forms.Label();
            this.pnlSwitches = new CommandLineSwitchListControl();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOk.Location = new System.Drawing.Point(467, 312);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblSwitchesTitle
            // 
            this.lblSwitchesTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSwitchesTitle.AutoSize = true;
            this.lblSwitchesTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSwitchesTitle.Location = new System.Drawing.Point(12, 93);
            this.lblSwitchesTitle.Name = "lblSwitchesTitle";
            this.lblSwitchesTitle.Size = new System.Drawing.Size(140, 15);
            this.lblSwitchesTitle.TabIndex = 1;
            this.lblSwitchesTitle.Text = "Command line switches:";
            // 
            // lblPrototypeTitle
            // 
            this.lblPrototypeTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPrototypeTitle.AutoSize = true;
            this.lblPrototypeTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPrototypeTitle.Location = new System.Drawing.Point(12, 9);
            this.lblPrototypeTitle.Name = "lblPrototypeTitle";
            this.lblPrototypeTitle.Size = new System.Drawing.Size(140, 15);
            this.lblPrototypeTitle.TabIndex = 4;
            this.lblPrototypeTitle.Text = "Command line switches:";
            // 
            // lblPrototype
            // 
            this.lblPrototype.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPrototype.Location = new System.Drawing.Point(12, 24);
            this.lblPrototype.Name = "lblPrototype";
            this.lblPrototype.Size = new System.Drawing.Size(530, 60);
            this.lblPrototype.TabIndex = 5;
            this.lblPrototype.Text = "[PROTOTYPE]";
            // 
            // pnlSwitches
            // 
            this.pnlSwitches.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSwitches.AutoScroll = true;
            this.pnlSwitches.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSwitches.Location = new System.Drawing.Point(12, 111);
            this.pnlSwitches.Name = "pnlSwitches";
            this.pnlSwitches.Padding = new System.Windows.Forms.Padding(3);
            this.pnlSwitches.Size = new System.Drawing.Size(530, 195);
            this.pnlSwitches.TabIndex = 6;
            // 
            // CommandLineSwitchesForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 16);
            this.ClientSize = new System.Drawing.Size(554, 347);
            this.Controls.Add(this.pnlSwitches);
            this.Controls.Add(this.lblPrototype);
            this.Controls.Add(this.lblPrototypeTitle);
            this.Controls.Add(this.lblSwitchesTitle);
            this.Controls.Add(this.btnOk);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(570, 385);
            this.Name = "CommandLineSwitchesForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "# Title #";
            this.Load += new System.EventHandler(this.Form_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void Form_Load(Object sender, EventArgs e) {
            this.Text = Application.ProductName + " Command Line Switches";
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
            base.OnPaint(e);

            // Draws a separator 3 px above the switches title, from its left edge to the right of
            // the client area; a 554 px client area gives 542 px.
            GraphicsExt.DrawSeparatorLine(e.Graphics, new Point(this.lblSwitchesTitle.Left, this.lblSwitchesTitle.Top - 3), this.ClientSize.Width - this.lblSwitchesTitle.Left);
        }

        private void addSwitch(CommandLineSwitchDesc @switch) {
            CommandLineSwitchControl control = new CommandLineSwitchControl();
            control.CommandLineData = @switch;
            // CommandLineData must be set before Add, because adding the control triggers the
            // panel's sizing, which reads the switch texts.
            this.pnlSwitches.Controls.Add(control);
        }

        private void btnOk_Click(object sender, EventArgs e) {
            this.Close();
        }
    }
}
