/*
 * Element that draws one string with a font family, size, style flags and foreground brush over
 * the decoration inherited from its base. When Width or Height is unset, measuring asks
 * ImagingUtil for the text size using a WPF Typeface and grows each unset dimension to fit it; a
 * failure there is logged and the base size is used. Rendering draws the base first, then the text
 * into Bounds, logging drawing errors instead of letting them propagate.
 */
using System;
using Renlerio.Common.Utility;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Model
{
    /// <summary>
    /// Defines a text element.
    /// </summary>
    [Serializable]
    public class TextElement : Decorator
    {
        /// <summary>
        /// None of the text properties carries metadata flags, unlike ImagingElement's size
        /// properties.
        /// </summary>
        public static readonly ImagingProperty TextProperty = ImagingProperty.Register("Text", typeof(String), typeof(TextElement), defaultValue: null,
                                                                                        metadata: null);

        public static readonly ImagingProperty FontFamilyProperty = ImagingProperty.Register("FontFamily", typeof(String), typeof(TextElement), defaultValue: "Segoe UI",
                                                                                             metadata: null);

        public static readonly ImagingProperty FontSizeProperty = ImagingProperty.Register("FontSize", typeof(Double), typeof(TextElement), defaultValue: (Double)11,
                                                                                           metadata: null);

        public static readonly ImagingProperty HorizontalTextAlignmentProperty = ImagingProperty.Register("HorizontalTextAlignment", typeof(TextAlignment), typeof(TextElement), defaultValue: TextAlignment.Left,
                                                                                                       metadata: null);

        public static readonly ImagingProperty IsBoldProperty = ImagingProperty.Register("IsBold", typeof(Boolean), typeof(TextElement), defaultValue: false,
                                                                                         metadata: null);

        public static readonly ImagingProperty IsItalicProperty = ImagingProperty.Register("IsItalic", typeof(Boolean), typeof(TextElement), defaultValue: false,
                                                                                           metadata: null);

        public static readonly ImagingProperty IsUnderlinedProperty = ImagingProperty.Register("IsUnderlined", typeof(Boolean), typeof(TextElement), defaultValue: false,
                                                                                               metadata: null);

        /// <summary>
        /// The default is a SolidBrush of Color(0, 0, 0), created once by the static initializer
        /// when the property is registered.
        /// </summary>
        public static readonly ImagingProperty ForegroundProperty = ImagingProperty.Register("Foreground", typeof(Brush), typeof(TextElement), defaultValue: new SolidBrush(new Color(0, 0, 0)),
                                                                                             metadata: null);

        public String Text
        {
            get { return (String)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public String FontFamily
        {
            get { return (String)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public Double FontSize
        {
            get { return (Double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public Boolean IsBold
        {
            get { return (Boolean)GetValue(IsBoldProperty); }
            set { SetValue(IsBoldProperty, value); }
        }

        public Boolean IsItalic
        {
            get { return (Boolean)GetValue(IsItalicProperty); }
            set { SetValue(IsItalicProperty, value); }
        }

        public Boolean IsUnderlined
        {
            get { return (Boolean)GetValue(IsUnderlinedProperty); }
            set { SetValue(IsUnderlinedProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        #region Lifecycle

        /// <summary>
        /// Creates a new text element object.
        /// </summary>
        public TextElement()
        { }

        /// <summary>
        /// Creates a new text element object.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="foreground">The text foreground brush.</param>
        public TextElement(String text, Brush foreground)
        {
            // The other properties keep their registered defaults: "Segoe UI" at size 11, with no
            // bold, italic or underline.
            Foreground = foreground;
            Text = text;
        }

        /// <summary>
        /// Creates a new text element object.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="foreground">The text foreground brush.</param>
        /// <param name="fontFamily">The font family.</param>
        /// <param name="fontSize">The font size.</param>
        public TextElement(String text, Brush foreground, String fontFamily, Double fontSize)
        {
            Text = text;
            Foreground = foreground;
            Text = text;
            FontFamily = fontFamily;
            FontSize = fontSize;
        }
        #endregion

        public override Extent MeasureOverride(Extent availableSize)
        {
            // The base measure runs first and serves both as the result for set dimensions and as
            // the floor for unset ones.
            Extent baseSize = base.MeasureOverride(availableSize);

            // When both Width and Height are set the text is never measured and the base size is
            // returned.
            if (Double.IsNaN(Width) || Double.IsNaN(Height))
            {
                Extent textSize;
                try
                {
                    textSize = ImagingUtil.CalculateTextSize(Text, new System.Windows.Media.Typeface(FontFamily), FontSize);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "Error calculating text element size.");
                    // With baseSize as the text size, the Math.Max calls below return the base
                    // size unchanged.
                    textSize = baseSize;
                }

                // Each axis is handled on its own: Width 200 set, Height unset, text 80 by 15 and
                // base 200 by 0 give 200 by 15.
                Double width = !Double.IsNaN(Width) ? baseSize.Width : Math.Max(textSize.Width, baseSize.Width);
                Double height = !Double.IsNaN(Height) ? baseSize.Height : Math.Max(textSize.Height, baseSize.Height);

                return new Extent(width, height);
            }
            else
                return baseSize;
        }

        protected override void OnRender(RenderDevice device)
        {
            // Drawing the base first puts the inherited decoration behind the text.
            base.OnRender(device);

            // Nothing more is drawn for a null or empty Text or a null Foreground; the base
            // drawing has still happened.
            if (!String.IsNullOrEmpty(Text) && Foreground != null)
            {
                try
                {
                    // Bounds, the alignment and all style flags go to the device in one call.
                    device.DrawText(Foreground, Text, Bounds, HorizontalTextAlignment, FontFamily, FontSize, IsBold, IsItalic, IsUnderlined);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "Error drawing text.");
                }
            }
        }
    }
}
