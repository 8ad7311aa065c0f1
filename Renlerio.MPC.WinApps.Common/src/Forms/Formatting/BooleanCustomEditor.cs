/*
 * Lets the user choose the display strings for true and false, either by picking a named pair from
 * a list or by typing into two text boxes, and keeps the two views in step. Picking a list entry
 * copies its pair into the boxes. Editing a box looks for a list entry with the same trimmed pair
 * and selects it, or clears the selection when none matches. The flags _matching and _selecting
 * stop each side's change handler from reacting while code is setting the other side.
 * FormatMetadata, IsValid and ApplyFormat all read the trimmed box text, so the boxes always hold
 * the format in use.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Renlerio.MPC.Common.StateManagement;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CA1062
#pragma warning disable CA1812

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    public class BooleanCustomEditor : Renlerio.MPC.WinApps.Common.Forms.Formatting.BooleanEditorBase
    {
        public BooleanCustomEditor()
        {
            InitializeComponent();

            // The list is filled only outside design mode, and DisplayMember makes each entry show
            // its caption, such as "Yes / No".
            if( !DesignMode )
            {
                this.lstPattern.DataSource = this.getCustomPatterns().ToArray();
                this.lstPattern.DisplayMember = "DisplayName";
            }

            // Makes sure the first entry is selected; if this changes the selection, the handler
            // copies "Yes" and "No" into the boxes.
            this.lstPattern.SelectedIndex = 0;
        }

        public override Type FormatMetadataType
        {
            get
            {
                return typeof( Renlerio.MPC.Common.StateManagement.BooleanCustomPropertyFormat );
            }
        }

        /// <summary>
        /// Builds a new object on every read from the selected culture and the trimmed box text, so
        /// nothing is cached between reads.
        /// </summary>
        public override PropertyFormatBase FormatMetadata
        {
            get
            {
                var formatMetadata =
                    new Renlerio.MPC.Common.StateManagement.BooleanCustomPropertyFormat();
                formatMetadata.Culture = this.GetSelectedCultureName();
                formatMetadata.TrueValue = this.txtTrue.Text.Trim();
                formatMetadata.FalseValue = this.txtFalse.Text.Trim();
                return formatMetadata;
            }
        }

        /// <summary>
        /// This editor produces no format string; its whole format is carried by FormatMetadata.
        /// </summary>
        public override string DesignCenterFormat
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// designCenterFormat is ignored, and metadata of any other type leaves the editor
        /// unchanged.
        /// </summary>
        public override void SetFormats( string designCenterFormat, PropertyFormatBase formatMetadata )
        {
            var customFormat = formatMetadata as Renlerio.MPC.Common.StateManagement.BooleanCustomPropertyFormat;

            if( customFormat == null )
            {
                return;
            }

            // While _matching is set, lstPattern_SelectedIndexChanged returns at once, so list
            // changes caused here do not overwrite the boxes.
            this._matching = true;
            this.txtTrue.Text = customFormat.TrueValue;
            this.txtFalse.Text = customFormat.FalseValue;
            this._matching = false;

            // Once both boxes hold the stored pair, the list is re-synced: "On"/"Off" selects its
            // entry, and a custom pair clears the selection.
            this.tryFindMatch();
        }

#pragma warning restore

        /// <summary>
        /// Whitespace-only text counts as empty because both boxes are trimmed before the check.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty( this.txtTrue.Text.Trim() ) && 
                    !string.IsNullOrEmpty( this.txtFalse.Text.Trim() );
            }
        }

        /// <summary>
        /// A true value with "  On " in the box displays as "On".
        /// </summary>
        protected override object ApplyFormat( bool value )
        {
            return value ? this.txtTrue.Text.Trim() : this.txtFalse.Text.Trim();
        }

        private void lstPattern_SelectedIndexChanged( object sender, EventArgs e )
        {
            if( this._matching )
            {
                return;
            }

            // An index of -1 (no selection) leaves the boxes untouched.
            if( this.lstPattern.SelectedIndex >= 0 )
            {
                // _selecting suppresses the text handlers during the two assignments, so matching
                // never runs on a half-updated pair.
                this._selecting = true;

                var pattern = (BooleanPattern)this.lstPattern.SelectedValue;
                this.txtTrue.Text = pattern.TrueDisplay;
                this.txtFalse.Text = pattern.FalseDisplay;

                this._selecting = false;

                // Raised once, after both boxes are set.
                this.OnFormatPropertyChanged();
            }
        }

        /// <summary>
        /// A user edit first re-syncs the list selection and then notifies listeners that the
        /// format changed.
        /// </summary>
        private void overrideDisplay_TextChanged( object sender, EventArgs e )
        {
            if( this._selecting )
            {
                return;
            }

            this.tryFindMatch();
            this.OnFormatPropertyChanged();
        }

        /// <summary>
        /// An index of -1 clears the selection, and _matching stops the list handler from writing a
        /// pattern back into the boxes.
        /// </summary>
        private void tryFindMatch()
        {
            int curIndex = this.findMatchingFormat( this.txtTrue.Text.Trim(), this.txtFalse.Text.Trim() );

            this._matching = true;
            this.lstPattern.SelectedIndex = curIndex;
            this._matching = false;
        }

        /// <summary>
        /// Returns the first entry whose pair is exactly equal, case included, so "on"/"off" does
        /// not match "On"/"Off" and gives -1.
        /// </summary>
        private int findMatchingFormat( string trueDisplay, string falseDisplay )
        {
            int matchingIndex = -1;

            for( int curItem = 0; curItem < this.lstPattern.Items.Count; curItem++ )
            {
                var fmt = (BooleanPattern)this.lstPattern.Items[ curItem ];

                if( fmt.TrueDisplay == trueDisplay 
                    && fmt.FalseDisplay == falseDisplay
                )
                {
                    matchingIndex = curItem;
                    break;
                }
            }

            return matchingIndex;
        }

        /// <summary>
        /// The yield order sets the list indices, and index 0 is the first one selected.
        /// </summary>
        private IEnumerable<BooleanPattern> getCustomPatterns()
        {
            yield return new BooleanPattern( "Yes", "No" );
            yield return new BooleanPattern( "Enabled", "Disabled" );
            yield return new BooleanPattern( "On", "Off" );
            yield return new BooleanPattern( "T", "F" );
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        ///         
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        ///         
        private void InitializeComponent()
        {
            this.txtTrue = new System.Windows.Forms.TextBox();
            this.lstPattern = new System.Windows.Forms.ListBox();
            this.txtFalse = new System.Windows.Forms.TextBox();
            var lblCustomFormat = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblNamedPattern;
            System.Windows.Forms.Label label1;
            this.SuspendLayout();
            // 
            // lblCustomFormat
            // 
            lblCustomFormat.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
            lblCustomFormat.AutoSize = true;
            lblCustomFormat.Location = new System.Drawing.Point( 3, 269 );
            lblCustomFormat.Name = "lblCustomFormat";
            lblCustomFormat.Size = new System.Drawing.Size( 77, 13 );
            lblCustomFormat.TabIndex = 2;
            lblCustomFormat.Text = "&True override:";
            // 
            // lblNamedPattern
            // 
            lblNamedPattern = new System.Windows.Forms.Label();
            lblNamedPattern.AutoSize = true;
            lblNamedPattern.Location = new System.Drawing.Point( 3, 6 );
            lblNamedPattern.Name = "lblNamedPattern";
            lblNamedPattern.Size = new System.Drawing.Size( 87, 13 );
            lblNamedPattern.TabIndex = 0;
            lblNamedPattern.Text = "&Named pattern:";
            // 
            // label1
            // 
            label1 = new System.Windows.Forms.Label();
            label1.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point( 3, 297 );
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size( 81, 13 );
            label1.TabIndex = 4;
            label1.Text = "&False override:";
            // 
            // txtTrue
            // 
            this.txtTrue.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) 
            | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtTrue.Location = new System.Drawing.Point( 117, 266 );
            this.txtTrue.Name = "txtTrue";
            this.txtTrue.Size = new System.Drawing.Size( 213, 22 );
            this.txtTrue.TabIndex = 3;
            this.txtTrue.TextChanged += new System.EventHandler( this.overrideDisplay_TextChanged );
            // 
            // lstPattern
            // 
            this.lstPattern.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
            | System.Windows.Forms.AnchorStyles.Left ) 
            | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.lstPattern.FormattingEnabled = true;
            this.lstPattern.IntegralHeight = false;
            this.lstPattern.Location = new System.Drawing.Point( 117, 3 );
            this.lstPattern.Name = "lstPattern";
            this.lstPattern.Size = new System.Drawing.Size( 213, 257 );
            this.lstPattern.TabIndex = 1;
            this.lstPattern.SelectedIndexChanged += new System.EventHandler( this.lstPattern_SelectedIndexChanged );
            // 
            // txtFalse
            // 
            this.txtFalse.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) 
            | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtFalse.Location = new System.Drawing.Point( 117, 294 );
            this.txtFalse.Name = "txtFalse";
            this.txtFalse.Size = new System.Drawing.Size( 213, 22 );
            this.txtFalse.TabIndex = 5;
            this.txtFalse.TextChanged += new System.EventHandler( this.overrideDisplay_TextChanged );
            // 
            // BooleanCustomEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( label1 );
            this.Controls.Add( this.txtFalse );
            this.Controls.Add( lblCustomFormat );
            this.Controls.Add( this.txtTrue );
            this.Controls.Add( lblNamedPattern );
            this.Controls.Add( this.lstPattern );
            this.Name = "BooleanCustomEditor";
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code

        /// <summary>
        /// Set while code changes the list selection.
        /// </summary>
        private bool _matching;
        /// <summary>
        /// Set while code copies a pattern into the text boxes.
        /// </summary>
        private bool _selecting;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtTrue;
        private System.Windows.Forms.ListBox lstPattern;
        private System.Windows.Forms.TextBox txtFalse;
    }
}
