using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Renlerio.Common.Utility;
using System.Globalization;
namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    public class NumberEditorBase : FormatEditorBase
    {
        /// <summary>
        /// Sealed so derived editors change only ApplyFormat, while parsing stays the same for all
        /// of them.
        /// </summary>
        protected sealed override object FormatSampleImpl(string sampleValue)
        {
            double dblValue = 0;
            // Only the date and fraction editors get a second parse; any other text that is not a
            // number is formatted as 0.
            if (!double.TryParse(sampleValue, NumberStyles.Any, CultureInfo.CurrentUICulture, out dblValue))
            {
                if (this is NumberDateTimeEditor)
                {
                    try
                    {
                        // the value may be a date/time.  Convert it to Excel's double equivalent if it is
                        DateTime dtmValue = DateTime.MinValue;
                        if (DateTime.TryParse(sampleValue, CultureInfo.CurrentUICulture, DateTimeStyles.None, out dtmValue))
                        {
                            // For example, midnight on 1 January 1900 gives 2.0.
                            dblValue = dtmValue.ToOADate();
                        }
                    }
                    catch (Exception)
                    {
                        // A failure here, or a failed parse, leaves the sample at 0.
                        dblValue = 0;
                    }
                }
                else if (this is NumberFractionEditor)
                {
                    try
                    {
                        dblValue = NumberFormatter.UnformatFraction(sampleValue);
                    }
                    catch (Exception)
                    {
                        dblValue = 0;
                    }
                }
            }
            return ApplyFormat(dblValue);
        }
        /// <summary>
        /// This is parsed with the current UI culture; where the decimal mark is a comma, the dot
        /// reads as a group separator, giving 12345678.
        /// </summary>
        public override object DefaultSampleValue { get { return "12345.678"; } }
        protected virtual object ApplyFormat(double value)
        {
            // With no culture chosen, the current UI culture is used.
            var enusCulture = (this.Culture != null) ? this.Culture : System.Globalization.CultureInfo.CurrentUICulture;
            string formattedValue = value.ToString(enusCulture);
            return formattedValue;
        }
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
            this.SuspendLayout();
            // 
            // NumberEditorBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "NumberEditorBase";
            this.Size = new System.Drawing.Size(333, 319);
            this.ResumeLayout(false);
        }
        #endregion
        public NumberEditorBase()
        {
            //This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
    }
}
