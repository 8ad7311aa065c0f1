/*
 * Base user control for format editors, meant to be extended by derived editors. It holds the
 * chosen culture and raw-text flag and raises FormatPropertyChanged whenever either is set.
 * FormatValue stores a sample string and hands it to FormatSample. FormatSample runs the
 * overridable FormatSampleImpl and returns the exception message instead of throwing. The
 * metadata, format-string, validity and SetFormats members throw NotImplementedException here, so
 * they work only on a derived editor that overrides them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    //EDITOR FORMS FOR FORMATTING VARIOUS TYPES
    public class FormatEditorBase : UserControl
    {
        /// <summary>
        /// Raised with empty event args after each assignment to EmitRawText or Culture.
        /// </summary>
        public event EventHandler FormatPropertyChanged;
        [Browsable(false)]
        public virtual Type FormatMetadataType { get { throw new NotImplementedException("Derived type must implement FormatMetadataType property."); } }
        [Browsable(false)]
        public virtual Renlerio.MPC.Common.StateManagement.PropertyFormatBase FormatMetadata { get { throw new NotImplementedException("Derived type must implement FormatMetadata property."); } }
        [Browsable(false)]
        public virtual string DesignCenterFormat { get { throw new NotImplementedException("Derived type must implement DesignCenterFormat property."); } }
        /// <summary>
        /// Does nothing here; derived editors may override it when they need a source connection
        /// string.
        /// </summary>
        public virtual void SetSourceConnectionString(string sourceConnectionString)
        { }
        //set both the format for the MPC Designer and the format metadata for runtime formatting/editing
        public virtual void SetFormats(string designCenterFormat, Renlerio.MPC.Common.StateManagement.PropertyFormatBase formatMetadata)
        {
            throw new NotImplementedException("Derived type must implement SetFormats() method.");
        }
        [Browsable(false)]
        public virtual bool IsValid { get { throw new NotImplementedException("Derived type must implement IsValid property."); } }
        [Browsable(false)]
        public virtual bool SupportsUserSpecifiedCulture
        {
            get
            {
                // Defaults to true; a derived editor may override it to return false.
                return true;
            }
        }
        [Browsable(false)]
        public virtual bool SupportsRawText
        {
            get
            {
                return true;
            }
        }
        protected internal bool EmitRawText
        {
            get
            {
                return _emitRawText;
            }
            set
            {
                _emitRawText = value;
                // There is no equality check, so assigning the same value still raises
                // FormatPropertyChanged.
                OnFormatPropertyChanged();
            }
        }
        protected internal System.Globalization.CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            set
            {
                _culture = value;
                OnFormatPropertyChanged();
            }
        }
        /// <summary>
        /// Returns null when no culture has been assigned, not the name of a default culture.
        /// </summary>
        protected internal string GetSelectedCultureName() => this._culture?.Name;
        protected internal bool GetRawTextValue() => this._emitRawText;
        public virtual object DefaultSampleValue { get { return string.Empty; } }
        public object FormatValue(string value)
        {
            // The sample is kept in a field so FormatSample can format it again later without the
            // caller passing it in.
            _sampleValue = value;
            return FormatSample();
        }
        protected object FormatSample()
        {
            try
            {
                return FormatSampleImpl(_sampleValue);
            }
            catch (Exception ex)
            {
                // Any failure becomes the returned value. For example, a parse error in a derived
                // FormatSampleImpl yields its message text rather than an exception.
                return ex.Message;
            }
        }
        /// <summary>
        /// Returns the sample unchanged unless a derived editor overrides it to apply its own
        /// format.
        /// </summary>
        protected virtual object FormatSampleImpl(string sampleValue) => sampleValue;
        private string _sampleValue;
        private System.Globalization.CultureInfo _culture;
        private bool _emitRawText;
        protected void OnFormatPropertyChanged()
        {
            if (FormatPropertyChanged != null)
            {
                FormatPropertyChanged(this, EventArgs.Empty);
            }
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Nothing in this class assigns components, so it stays null unless set elsewhere; the
            // check skips disposing in that case.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FormatEditorBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormatEditorBase";
            this.Size = new System.Drawing.Size(321, 258);
            this.ResumeLayout(false);
        }
        #endregion
        public FormatEditorBase() : base()
        {
            //This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
    }
}
