using System.Windows.Forms;
namespace Renlerio.MPC.WinApps.Common.Forms {
	partial class ItemSelectionForm {
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.btnSelect = new Button();
			this.btnCancel = new Button();
			this.lbItems = new ListBox();
			this.pnlError = new Panel();
			this.lblTitle = new Label();
			this.lblError = new Label();
			this.pnlError.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnSelect
			// 
			this.btnSelect.Anchor = ( (AnchorStyles) ( ( AnchorStyles.Bottom | AnchorStyles.Right ) ) );
			this.btnSelect.FlatStyle = FlatStyle.System;
			this.btnSelect.Location = new System.Drawing.Point( 116, 277 );
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new System.Drawing.Size( 75, 23 );
			this.btnSelect.TabIndex = 0;
			this.btnSelect.Text = "Select";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ( (AnchorStyles) ( ( AnchorStyles.Bottom | AnchorStyles.Right ) ) );
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point( 197, 277 );
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size( 75, 23 );
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			// 
			// lbItems
			// 
			this.lbItems.Anchor = ( (AnchorStyles) ( ( ( ( AnchorStyles.Top | AnchorStyles.Bottom ) 
			| AnchorStyles.Left ) 
			| AnchorStyles.Right ) ) );
			this.lbItems.BorderStyle = BorderStyle.None;
			this.lbItems.IntegralHeight = false;
			this.lbItems.Location = new System.Drawing.Point( 0, 0 );
			this.lbItems.Name = "lbItems";
			this.lbItems.Size = new System.Drawing.Size( 286, 271 );
			this.lbItems.TabIndex = 2;
			this.lbItems.DoubleClick += new System.EventHandler( this.lbItems_DoubleClick );
			// 
			// pnlError
			// 
			this.pnlError.Anchor = ( (AnchorStyles) ( ( ( ( AnchorStyles.Top | AnchorStyles.Bottom ) 
			| AnchorStyles.Left ) 
			| AnchorStyles.Right ) ) );
			this.pnlError.BorderStyle = BorderStyle.FixedSingle;
			this.pnlError.Controls.Add( this.lblError );
			this.pnlError.Controls.Add( this.lblTitle );
			this.pnlError.Location = new System.Drawing.Point( 12, 12 );
			this.pnlError.Name = "pnlError";
			this.pnlError.Padding = new Padding( 15 );
			this.pnlError.Size = new System.Drawing.Size( 260, 247 );
			this.pnlError.TabIndex = 3;
			this.pnlError.Visible = false;
			// 
			// lblTitle
			// 
			this.lblTitle.AutoSize = true;
			this.lblTitle.Font = new System.Drawing.Font( "Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte) ( 0 ) ) );
			this.lblTitle.ForeColor = System.Drawing.Color.Maroon;
			this.lblTitle.Location = new System.Drawing.Point( 18, 15 );
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Padding = new Padding( 0, 0, 0, 15 );
			this.lblTitle.Size = new System.Drawing.Size( 167, 32 );
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "Unable to Retrieve Values";
			// 
			// lblError
			// 
			this.lblError.Anchor = ( (AnchorStyles) ( ( ( ( AnchorStyles.Top | AnchorStyles.Bottom )
			| AnchorStyles.Left )
			| AnchorStyles.Right ) ) );
			this.lblError.Location = new System.Drawing.Point( 18, 47 );
			this.lblError.Name = "lblError";
			this.lblError.Size = new System.Drawing.Size( 222, 183 );
			this.lblError.TabIndex = 1;
			this.lblError.Text = "#ERROR#";
			// 
			// ItemSelectionForm
			// 
			this.AcceptButton = this.btnSelect;
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 15 );
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size( 284, 312 );
			this.Controls.Add( this.pnlError );
			this.Controls.Add( this.lbItems );
			this.Controls.Add( this.btnCancel );
			this.Controls.Add( this.btnSelect );
			this.Font = new System.Drawing.Font( "Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte) ( 0 ) ) );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size( 300, 350 );
			this.Name = "ItemSelectionForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Please Select...";
			this.pnlError.ResumeLayout( false );
			this.pnlError.PerformLayout();
			this.ResumeLayout( false );

		}

		#endregion

		private Button btnSelect;
		private Button btnCancel;
		private ListBox lbItems;
		private Panel pnlError;
		private Label lblTitle;
		private Label lblError;
	}
}
