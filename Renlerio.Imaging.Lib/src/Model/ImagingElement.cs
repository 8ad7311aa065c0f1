/*
 * Base element holding size, size limits, margin, alignment and background, each stored as a
 * registered imaging property rather than a field. Width and Height default to NaN, meaning unset;
 * measuring turns an unset size into zero and then clamps it between the minimum and the maximum.
 * The four limit properties share a change callback that throws on NaN or infinite values.
 * Rendering fills Bounds with the background brush and no border.
 */
using System;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Core.Serialization;
using Renlerio.Imaging.Lib.Scripting;

namespace Renlerio.Imaging.Lib.Model
{
    /// <summary>
    /// Abstract imaging element.
    /// </summary>
    [Serializable]
    public abstract class ImagingElement : Visual
    {
        #region Properties

        /// <summary>
        /// Flagged for render only, while the size and placement properties below also affect
        /// measure and arrange.
        /// </summary>
        public static readonly ImagingProperty BackgroundProperty = ImagingProperty.Register("Background", typeof(Brush), typeof(ImagingElement), defaultValue: null,
                                                                                            metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsRender));

        /// <summary>
        /// NaN is the unset marker: MeasureOverride reads it as zero, and Arc and TextElement test
        /// for it with Double.IsNaN.
        /// </summary>
        public static readonly ImagingProperty WidthProperty = ImagingProperty.Register("Width", typeof(double), typeof(ImagingElement), defaultValue: Double.NaN,
                                                                                        metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

        public static readonly ImagingProperty HeightProperty = ImagingProperty.Register("Height", typeof(double), typeof(ImagingElement), defaultValue: Double.NaN,
                                                                                         metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

        /// <summary>
        /// Limits default to 0 and Double.MaxValue; the finite maximum passes the callback's check,
        /// which rejects Double.PositiveInfinity.
        /// </summary>
        public static readonly ImagingProperty MinWidthProperty = ImagingProperty.Register("MinWidth", typeof(double), typeof(ImagingElement), defaultValue: 0.0,
                                                                                            metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender, SizeConstraint_PropertyChanged));

        public static readonly ImagingProperty MinHeightProperty = ImagingProperty.Register("MinHeight", typeof(double), typeof(ImagingElement), defaultValue: 0.0,
                                                                                             metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender, SizeConstraint_PropertyChanged));

        public static readonly ImagingProperty MaxWidthProperty = ImagingProperty.Register("MaxWidth", typeof(double), typeof(ImagingElement), defaultValue: Double.MaxValue,
                                                                                            metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender, SizeConstraint_PropertyChanged));

        public static readonly ImagingProperty MaxHeightProperty = ImagingProperty.Register("MaxHeight", typeof(double), typeof(ImagingElement), defaultValue: Double.MaxValue,
                                                                                            metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender, SizeConstraint_PropertyChanged));

        public static readonly ImagingProperty MarginProperty = ImagingProperty.Register("Margin", typeof(Spacing), typeof(ImagingElement), defaultValue: default(Spacing),
                                                                                         metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

        public static readonly ImagingProperty HorizontalAlignmentProperty = ImagingProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(ImagingElement), defaultValue: HorizontalAlignment.Left,
                                                                                                      metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

        public static readonly ImagingProperty VerticalAlignmentProperty = ImagingProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(ImagingElement), defaultValue: VerticalAlignment.Top,
                                                                                                    metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        public double MinHeight
        {
            get { return (double)GetValue(MinHeightProperty); }
            set { SetValue(MinHeightProperty, value); }
        }

        public double MaxWidth
        {
            get { return (double)GetValue(MaxWidthProperty); }
            set { SetValue(MaxWidthProperty, value); }
        }

        public double MaxHeight
        {
            get { return (double)GetValue(MaxHeightProperty); }
            set { SetValue(MaxHeightProperty, value); }
        }

        public Spacing Margin
        {
            get { return (Spacing)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); }
            set { SetValue(VerticalAlignmentProperty, value); }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new imaging element object.
        /// </summary>
        protected ImagingElement()
        { }

        /// <summary>
        /// Creates a new imaging element object.
        /// </summary>
        protected ImagingElement(double width, double height)
        {
            // Assigned through the properties, so these values are stored the same way as any
            // later assignment.
            Width = width;
            Height = height;
        }

        #endregion
        #region Methods

        public override Extent MeasureOverride(Extent availableSize)
        {
            // The result depends only on the element's own size properties; a Width of 0 and an
            // unset Width measure the same.
            double width = !Double.IsNaN(Width) ? Width : 0;
            double height = !Double.IsNaN(Height) ? Height : 0;

            // Min is applied before Max, so Max wins a conflict: MinWidth 50 and MaxWidth 30 with
            // Width unset give 0, then 50, then 30. Width 150 with MinWidth 20 and MaxWidth 100
            // gives 100.
            width = Math.Min(Math.Max(width, MinWidth), MaxWidth);
            height = Math.Min(Math.Max(height, MinHeight), MaxHeight);

            return new Extent(width, height);
        }

        protected override void OnRender(RenderDevice device)
        {
            // The stroke is null with empty spacing and corner radius, and Bounds is passed for
            // both rectangle arguments.
            device.DrawRectangle(Background, null, Spacing.Empty, CornerRadius.Empty, Bounds, Bounds);
        }

        #endregion
        #region Callbacks

        /// <summary>
        /// Handles changes to MinWidth, MinHeight, MaxWidth and MaxHeight. Values that aren't boxed
        /// doubles pass unchecked, and negative or inverted limits are allowed here, left to the
        /// clamp order in MeasureOverride.
        /// </summary>
        private static void SizeConstraint_PropertyChanged(ImagingObject sender, ImagingPropertyChangedEventArgs e)
        {
            if (e.NewValue is double)
            {
                double value = (double)e.NewValue;

                if (Double.IsNaN(value) || Double.IsInfinity(value))
                    throw new ArgumentOutOfRangeException($"Invalid value for '{e.Property.Name}' property, '{value}' is not allowed.");
            }
        }

        #endregion
    }
}
