/*
 * Shows a modal dialog for editing a function trace level stored as text. Setting Value parses the
 * text into flag values and ticks the matching boxes; reading Value ORs the ticked option boxes
 * back into a flag value and turns it into text. The None box and the option boxes exclude each
 * other through two CheckedChanged handlers that share the _processingCheckState guard. Callers
 * set Value before showing the dialog and read it after it closes with OK.
 */
using System;
using System.Windows.Forms;

using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;


namespace Renlerio.MPC.WinApps.Common.Editors.FunctionTraceLevel
{
   using FunctionTraceLevel = Renlerio.Common.Configuration.Settings.FunctionTraceLevel;

   public class FunctionTraceLevelForm : Form
   {
      /// <summary>
      /// Set while chkNone_CheckedChanged changes the option boxes, so optionChecked does not react
      /// by clearing chkNone again.
      /// </summary>
      private bool _processingCheckState = false;
      private System.ComponentModel.IContainer components;
      private Button btnOK;
      private Button btnCancel;
      private CheckBox chkNone;
      private CheckBox chkErrors;
      private CheckBox chkArgs;
      private CheckBox chkTiming;
      private CheckBox chkMessages;


      public FunctionTraceLevelForm()
      {
         this.InitializeComponent();
      }

      /// <summary>
      /// No level is stored; each get rebuilds the text from the boxes as they are at that moment.
      /// </summary>
      public string Value
      {
         get { return getTraceLevelString(); }
         set { this.setSelectionsFromTraceLevel(value); }
      }

      /// <summary>
      /// chkNone is not read here; the result is None only because no option box is checked.
      /// </summary>
      private string getTraceLevelString()
      {
         // Starting from None and OR-ing each ticked box gives, for example, Errors | Timing when
         // only Errors and Timing are ticked.
         FunctionTraceLevel loggingLevel = FunctionTraceLevel.None;

         if (this.chkErrors.Checked)
         {
            loggingLevel |= FunctionTraceLevel.Errors;
         }

         if (this.chkArgs.Checked)
         {
            loggingLevel |= FunctionTraceLevel.Args;
         }

         if (this.chkTiming.Checked)
         {
            loggingLevel |= FunctionTraceLevel.Timing;
         }

         if (this.chkMessages.Checked)
         {
            loggingLevel |= FunctionTraceLevel.Messages;
         }

         return loggingLevel.ToStringValue();
      }

      private void setSelectionsFromTraceLevel(string traceLevelStr)
      {
         FunctionTraceLevel defaultValue = FunctionTraceLevel.Errors;
         // Text that cannot be parsed falls back to Errors, the default that lblErrors describes.
         FunctionTraceLevel loggingLevel = traceLevelStr.ToEnumValue<FunctionTraceLevel>(defaultValue, false);

         if (loggingLevel == FunctionTraceLevel.None)
         {
            // This fires chkNone_CheckedChanged, which clears and disables the option boxes, so
            // nothing below is needed.
            this.chkNone.Checked = true;
            return;
         }

         // Each box is ticked only when its flag bit is set in the parsed value; for example,
         // Errors | Args ticks Errors and Args and clears Timing and Messages.
         this.chkErrors.Checked = FunctionTraceLevel.Errors == (FunctionTraceLevel.Errors & loggingLevel);
         this.chkArgs.Checked = FunctionTraceLevel.Args == (FunctionTraceLevel.Args & loggingLevel);
         this.chkTiming.Checked = FunctionTraceLevel.Timing == (FunctionTraceLevel.Timing & loggingLevel);
         this.chkMessages.Checked = FunctionTraceLevel.Messages == (FunctionTraceLevel.Messages & loggingLevel);
      }

      /// <summary>
      /// Checking None clears and disables the other options. Unchecking it re-enables them and
      /// checks Errors, so the level does not stay None.
      /// </summary>
      private void chkNone_CheckedChanged(object sender, EventArgs e)
      {
         if (this._processingCheckState)
         {
            return;
         }

         try
         {
            this._processingCheckState = true;

            // Runs before the boxes change, so the boxes are already disabled or enabled when
            // their own handlers fire.
            this.setEnabledState(!this.chkNone.Checked);

            if (this.chkNone.Checked)
            {
               this.chkErrors.Checked = false;
               this.chkArgs.Checked = false;
               this.chkTiming.Checked = false;
               this.chkMessages.Checked = false;
            }
            else
            {
               this.chkErrors.Checked = true;
            }
         }
         finally
         {
            // Resetting in finally keeps optionChecked from being muted for good if a box change
            // throws.
            this._processingCheckState = false;
         }
      }

      /// <summary>
      /// Runs on checking and unchecking alike, so chkNone ends up cleared either way.
      /// </summary>
      private void optionChecked(object sender, EventArgs e)
      {
         if (this._processingCheckState)
         {
            return;
         }
         this.chkNone.Checked = false;
      }

      private void setEnabledState(bool enabled)
      {
         this.chkErrors.Enabled = enabled;
         this.chkArgs.Enabled = enabled;
         this.chkTiming.Enabled = enabled;
         this.chkMessages.Enabled = enabled;
      }

      private void btnOK_Click(object sender, EventArgs e)
      {
         // This closes the modal dialog. Cancel does the same through its designer-set
         // DialogResult.
         this.DialogResult = DialogResult.OK;
      }

      /// <summary>
      /// Frees the designer container, if there is one, before the base Form frees its controls.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (this.components != null))
         {
            this.components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// The labels are locals and stay alive only through Controls. Layout is suspended while the
      /// controls are built. AcceptButton and CancelButton make Enter and Escape act as OK and
      /// Cancel.
      /// </summary>
      private void InitializeComponent()
      {
         this.btnOK = new Button();
         this.btnCancel = new Button();
         this.chkNone = new CheckBox();
         this.chkErrors = new CheckBox();
         this.chkArgs = new CheckBox();
         this.chkTiming = new CheckBox();
         this.chkMessages = new CheckBox();
         Label lblNone = new Label();
         Label lblErrors = new Label();
         Label lblArgs = new Label();
         Label lblTiming = new Label();
         Label lblMessages = new Label();

         this.SuspendLayout();
         // 
         // lblNone
         // 
         lblNone.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
         lblNone.Location = new System.Drawing.Point(46, 36);
         lblNone.Name = "lblNone";
         lblNone.Size = new System.Drawing.Size(327, 33);
         lblNone.TabIndex = 3;
         lblNone.Text = "Functions will not log activity.";
         // 
         // lblErrors
         // 
         lblErrors.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
         lblErrors.Location = new System.Drawing.Point(46, 92);
         lblErrors.Name = "lblErrors";
         lblErrors.Size = new System.Drawing.Size(327, 33);
         lblErrors.TabIndex = 5;
         lblErrors.Text = "Errors that occur in functions are logged (along with their arguments).  This is " +
             "the default setting.";
         // 
         // lblArgs
         // 
         lblArgs.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
         lblArgs.Location = new System.Drawing.Point(46, 148);
         lblArgs.Name = "lblArgs";
         lblArgs.Size = new System.Drawing.Size(327, 33);
         lblArgs.TabIndex = 7;
         lblArgs.Text = "Arguments passed to functions are logged for each call.";
         // 
         // lblTiming
         // 
         lblTiming.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
         lblTiming.Location = new System.Drawing.Point(46, 212);
         lblTiming.Name = "lblTiming";
         lblTiming.Size = new System.Drawing.Size(327, 33);
         lblTiming.TabIndex = 9;
         lblTiming.Text = "Wall-to-wall timing of each function invocation is logged.";
         // 
         // lblMessages
         // 
         lblMessages.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
         lblMessages.Location = new System.Drawing.Point(46, 272);
         lblMessages.Name = "label1";
         lblMessages.Size = new System.Drawing.Size(327, 33);
         lblMessages.TabIndex = 11;
         lblMessages.Text = "A custom function may opt to log diagnostic messages.";
         // 
         // btnOK
         // 
         this.btnOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
         this.btnOK.Location = new System.Drawing.Point(217, 316);
         this.btnOK.Name = "btnOK";
         this.btnOK.Size = new System.Drawing.Size(75, 23);
         this.btnOK.TabIndex = 0;
         this.btnOK.Text = "OK";
         this.btnOK.UseVisualStyleBackColor = true;
         this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
         // 
         // btnCancel
         // 
         this.btnCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
         this.btnCancel.DialogResult = DialogResult.Cancel;
         this.btnCancel.Location = new System.Drawing.Point(298, 316);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.Size = new System.Drawing.Size(75, 23);
         this.btnCancel.TabIndex = 1;
         this.btnCancel.Text = "Cancel";
         this.btnCancel.UseVisualStyleBackColor = true;
         // 
         // chkNone
         // 
         this.chkNone.AutoSize = true;
         this.chkNone.Location = new System.Drawing.Point(12, 12);
         this.chkNone.Name = "chkNone";
         this.chkNone.Size = new System.Drawing.Size(54, 17);
         this.chkNone.TabIndex = 2;
         this.chkNone.Text = "&None";
         this.chkNone.UseVisualStyleBackColor = true;
         this.chkNone.CheckedChanged += new System.EventHandler(this.chkNone_CheckedChanged);
         // 
         // chkErrors
         // 
         this.chkErrors.AutoSize = true;
         this.chkErrors.Location = new System.Drawing.Point(12, 72);
         this.chkErrors.Name = "chkErrors";
         this.chkErrors.Size = new System.Drawing.Size(56, 17);
         this.chkErrors.TabIndex = 4;
         this.chkErrors.Text = "&Errors";
         this.chkErrors.UseVisualStyleBackColor = true;
         this.chkErrors.CheckedChanged += new System.EventHandler(this.optionChecked);
         // 
         // chkArgs
         // 
         this.chkArgs.AutoSize = true;
         this.chkArgs.Location = new System.Drawing.Point(12, 132);
         this.chkArgs.Name = "chkArgs";
         this.chkArgs.Size = new System.Drawing.Size(82, 17);
         this.chkArgs.TabIndex = 6;
         this.chkArgs.Text = "&Arguments";
         this.chkArgs.UseVisualStyleBackColor = true;
         this.chkArgs.CheckedChanged += new System.EventHandler(this.optionChecked);
         // 
         // chkTiming
         // 
         this.chkTiming.AutoSize = true;
         this.chkTiming.Location = new System.Drawing.Point(12, 192);
         this.chkTiming.Name = "chkTiming";
         this.chkTiming.Size = new System.Drawing.Size(60, 17);
         this.chkTiming.TabIndex = 8;
         this.chkTiming.Text = "&Timing";
         this.chkTiming.UseVisualStyleBackColor = true;
         this.chkTiming.CheckedChanged += new System.EventHandler(this.optionChecked);
         // 
         // chkMessages
         // 
         this.chkMessages.AutoSize = true;
         this.chkMessages.Location = new System.Drawing.Point(12, 252);
         this.chkMessages.Name = "chkMessages";
         this.chkMessages.Size = new System.Drawing.Size(76, 17);
         this.chkMessages.TabIndex = 10;
         this.chkMessages.Text = "&Messages";
         this.chkMessages.UseVisualStyleBackColor = true;
         // 
         // FunctionTraceLevelForm
         // 
         this.AcceptButton = this.btnOK;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = AutoScaleMode.Font;
         this.CancelButton = this.btnCancel;
         this.ClientSize = new System.Drawing.Size(385, 351);
         this.Controls.Add(lblMessages);
         this.Controls.Add(this.chkMessages);
         this.Controls.Add(lblTiming);
         this.Controls.Add(lblArgs);
         this.Controls.Add(lblErrors);
         this.Controls.Add(lblNone);
         this.Controls.Add(this.chkTiming);
         this.Controls.Add(this.chkArgs);
         this.Controls.Add(this.chkErrors);
         this.Controls.Add(this.chkNone);
         this.Controls.Add(this.btnCancel);
         this.Controls.Add(this.btnOK);
         this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
         this.FormBorderStyle = FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "FunctionTraceLevelForm";
         this.ShowInTaskbar = false;
         this.StartPosition = FormStartPosition.CenterParent;
         this.Text = "Function Trace Level Settings";
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
