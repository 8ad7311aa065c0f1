/*
 * Turns raw string settings, held in protected fields, into CSS declaration strings and simple
 * flags for laying out one property row of label and control. Each style method builds its result
 * by appending name:value; pairs through the shared AddStyle helper. Callers receive a ready
 * inline style such as "color:Red;width:50%;", or an empty string when nothing applies. Flags like
 * IncludeLabel, MergeRow and LabelPosition compare the stored strings against fixed keywords, and
 * any unrecognised value falls back to a default.
 */
using System;
using System.Text;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    internal abstract class PropertyRowStyle : PropertyStyleBase
    {
        #region Public
        /// <summary>
        /// True when either alignment is set, because GetCellStyle can take its alignment from
        /// _cellAlign or, for labels, from _ctlAlign.
        /// </summary>
        public bool HasCellStyle { get { return this._cellAlign != null || this._ctlAlign != null; } }
        public bool HasDynamicWidth
        {
            // A width counts as dynamic only if it contains a percent sign: "50%" gives true,
            // while "200px" or null gives false.
            get { return !string.IsNullOrEmpty(this._ctlWidth) && this._ctlWidth.IndexOf('%') != -1; }
        }
        /// <summary>
        /// Only the exact, case-sensitive value "Exclude" hides the label; null or any other text
        /// keeps it.
        /// </summary>
        public virtual bool IncludeLabel { get { return "Exclude" != this._includeLabel; } }
        public string LabelOverride
        {
            // Empty text is folded into null, so callers need only one null check before using the
            // override.
            get { return string.IsNullOrEmpty(this._labelOverride) ? null : this._labelOverride; }
        }
        public virtual bool MergeRow { get { return "Merge" == this._mergeRow; } }
        public LabelPositionLocation LabelPosition
        {
            get
            {
                // Null and unrecognised values, including differently cased names like "above",
                // fall back to Left.
                switch (this._labelPosition)
                {
                    case "Above":
                        return LabelPositionLocation.Above;
                    case "Below":
                        return LabelPositionLocation.Below;
                    case "Right":
                        return LabelPositionLocation.Right;
                    default:
                        return LabelPositionLocation.Left;
                }
            }
        }
        public virtual bool BoldLabel { get { return false; } }

        public override bool HasControlStyle(ControlType controlType)
        {
            // Alignment counts toward the control style only for text boxes; for labels it goes to
            // the cell instead, via GetCellStyle.
            return this._ctlColor != null
                || this._ctlCase != null
                || (ControlType.TextBox == controlType && this._ctlAlign != null)
                || this._ctlWidth != null
                || this._ctlBold != null
                || this._ctlFont != null;
        }

        public virtual string GetCellStyle(ControlType controlType)
        {
            var extra = new StringBuilder();
            // The cell's own alignment wins. The control alignment is used for the cell only when
            // the control is a label, since GetControlStyle applies it to the control itself only
            // for text boxes.
            if (this._cellAlign != null)
                AddStyle(extra, "text-align", this._cellAlign);
            else if (ControlType.Label == controlType && this._ctlAlign != null)
                AddStyle(extra, "text-align", this._ctlAlign);
            return extra.ToString();
        }

        public virtual string GetExtraCellStyle(string labelColWidth)
        {
            var extra = new StringBuilder();
            // A null or empty width yields an empty string rather than a width declaration with no
            // value.
            if (!string.IsNullOrEmpty(labelColWidth))
                AddStyle(extra, "width", labelColWidth);
            return extra.ToString();
        }

        public override string GetControlStyle(ControlType controlType, KnownControlProperty excludedPropertyStyles)
        {
            var extra = new StringBuilder();
            // The keyword "Default" means the colour is left alone, so no color declaration is
            // written.
            if (this._ctlColor != null && "Default" != this._ctlColor)
                AddStyle(extra, "color", this._ctlColor);
            if (this._ctlCase != null)
                AddStyle(extra, "text-transform", this._ctlCase);
            // Width is skipped for sliders and whenever the caller's excluded flags include Width;
            // for example, passing KnownControlProperty.Width keeps a width of "50%" out of the
            // result.
            if (this._ctlWidth != null && controlType != ControlType.Slider
                && (excludedPropertyStyles & KnownControlProperty.Width) != KnownControlProperty.Width)
                AddStyle(extra, "width", this._ctlWidth);
            if (ControlType.TextBox == controlType && this._ctlAlign != null)
                AddStyle(extra, "text-align", this._ctlAlign);
            // GetCssFont maps template names to CSS family names, so "CourierNew" becomes
            // "font-family:Courier New;"; the keyword "Use Style Font" writes no font declaration.
            if (this._ctlFont != null && "Use Style Font" != this._ctlFont)
                AddStyle(extra, "font-family", GetCssFont(this._ctlFont));
            return extra.ToString();
        }

        public override string GetControlWidth() { return this._ctlWidth; }
        #endregion

        #region Protected
        /// <summary>
        /// Raw setting values kept as strings; a null field means the setting was not given and
        /// adds no declaration to the generated styles.
        /// </summary>
        protected string _cellAlign;
        protected string _ctlAlign;
        protected string _ctlBold;
        protected string _ctlCase;
        protected string _ctlColor;
        protected string _ctlFont;
        protected string _ctlWidth;
        protected string _includeLabel;
        protected string _labelOverride;
        protected string _labelPosition;
        protected string _mergeRow;

        protected PropertyRowStyle() { }
        #endregion
    }
}
