/*
 * Displays an image source inside a decorator. Measurement derives a desired size from the
 * source's pixel size. It applies the optional image transform, then an explicit Width/Height,
 * then the stretch mode, and finally clamps to the min/max limits. Rendering draws the decorator
 * first, then a brush built from this element's properties over the arranged bounds.
 */
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Scripting;

using System;
using System.Linq;

namespace Renlerio.Imaging.Lib.Model
{
	[Serializable]
	public class Image : Decorator
	{
		#region Properties

		/// <summary>
		/// Only Source carries layout and render invalidation flags; the remaining properties are
		/// registered with no metadata.
		/// </summary>
		public static readonly ImagingProperty SourceProperty = ImagingProperty.Register("Source", typeof(ImageSource), typeof(Image), null, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));
		public static readonly ImagingProperty TileModeProperty = ImagingProperty.Register("TileMode", typeof(TileMode), typeof(Image), TileMode.None);

		public static readonly ImagingProperty StretchModeProperty = ImagingProperty.Register("StretchMode", typeof(StretchMode), typeof(Image), StretchMode.Fill);
		public static readonly ImagingProperty ImageHorizontalAlignmentProperty = ImagingProperty.Register("ImageHorizontalAlignment", typeof(HorizontalAlignment), typeof(Image), HorizontalAlignment.Left);
		public static readonly ImagingProperty ImageVerticalAlignmentProperty = ImagingProperty.Register("ImageVerticalAlignment", typeof(VerticalAlignment), typeof(Image), VerticalAlignment.Top);

		public static readonly ImagingProperty ImageTransformProperty = ImagingProperty.Register("ImageTransform", typeof(Core.Transform.Transform), typeof(Image), null);

		#endregion

		#region Constructors and Destructors

		public Image()
			: base()
		{
		}

		public Image(double width, double height)
			: this()
		{
			this.Width = width;
			this.Height = height;
		}

		public Image(ImageSource source)
			: this()
		{
			this.Source = source;
		}

		public Image(string source)
			: this()
		{
			this.Source = new ImageSource(source);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Exposed to scripts. A missing source reports a width of 0, which makes measurement skip
		/// stretching.
		/// </summary>
		[Scriptable]
		public double GetSourceWidth()
		{
			if (Source == null)
			{
				return 0;
			}

			return Source.GetSourceWidth();
		}

		[Scriptable]
		public double GetSourceHeight()
		{
			if (this.Source == null)
			{
				return 0;
			}

			return Source.GetSourceHeight();
		}

		public override Extent MeasureOverride(Extent availableSize)
		{
			var sourceSize = new Extent(this.GetSourceWidth(), this.GetSourceHeight());
			// The transform acts on the source size before layout, so a rotated or scaled image is
			// measured by its transformed extent. The result is rounded up to whole units.
			var transformSize = (this.ImageTransform?.TransformExtent(sourceSize) ?? sourceSize);
			transformSize.Width = Math.Ceiling(transformSize.Width);
			transformSize.Height = Math.Ceiling(transformSize.Height);

			// An explicit size overrides the image size, and a negative value is floored to 0.
			// When Width/Height are unset the desired size equals the transformed size, so both
			// stretch factors become 1.
			var desiredWidth = (double.IsNaN(this.Width) ? transformSize.Width : Math.Max(0, this.Width));
			var desiredHeight = (double.IsNaN(this.Height) ? transformSize.Height : Math.Max(0, this.Height));

			// The zero check keeps the factor division away from a zero width or height. Fill has
			// no case here, so it keeps the explicit size even when that distorts the aspect
			// ratio.
			if (StretchMode != StretchMode.None && transformSize.Width != 0 && transformSize.Height != 0)
			{
				double widthFactor = desiredWidth / transformSize.Width;
				double heightFactor = desiredHeight / transformSize.Height;

				switch (this.StretchMode)
				{
					// Uniform fits the image inside the requested box: a 200x100 image with Width
					// and Height 100 gives factors 0.5 and 1, scaling by 0.5 to 100x50.
					case StretchMode.Uniform:
						double uniformFactor = Math.Min(widthFactor, heightFactor);
						desiredWidth = transformSize.Width * uniformFactor;
						desiredHeight = transformSize.Height * uniformFactor;
						break;
					// UniformToFill covers the requested box instead: the same 200x100 image in a
					// 100x100 box scales by 1 and stays 200x100, larger than the box.
					case StretchMode.UniformToFill:
						double uniformToFillFactor = Math.Max(widthFactor, heightFactor);
						desiredWidth = transformSize.Width * uniformToFillFactor;
						desiredHeight = transformSize.Height * uniformToFillFactor;
						break;
				}
			}

			// Min/max limits are applied last, so they can override the aspect ratio chosen by the
			// stretch mode.
			desiredWidth = Math.Min(Math.Max(desiredWidth, this.MinWidth), this.MaxWidth);
			desiredHeight = Math.Min(Math.Max(desiredHeight, this.MinHeight), this.MaxHeight);
			return new Extent(desiredWidth, desiredHeight);
		}

		protected override void OnRender(Core.Device.RenderDevice device)
		{
			base.OnRender(device);

			// A new brush is built on every render and copies this element's current settings,
			// including Opacity.
			var imageBrush = new ImageBrush(this.Source)
			{
				Opacity = this.Opacity,
				TileMode = this.TileMode,
				ImageTransform = this.ImageTransform,
				StretchMode = this.StretchMode,
				ImageHorizontalAlignment = this.ImageHorizontalAlignment,
				ImageVerticalAlignment = this.ImageVerticalAlignment
			};
			// The brush is parented to this image, tying it to this element as its owner.
			imageBrush.SetParent(this);

			// The image is drawn into the arranged Bounds rather than the measured size.
			device.DrawImage(imageBrush, this.Bounds);
		}

		#endregion

		#region Properties

		public ImageSource Source
		{
			get { return (ImageSource)this.GetValue(SourceProperty); }
			set { this.SetValue(SourceProperty, value); }
		}

		public TileMode TileMode
		{
			get { return (TileMode)this.GetValue(TileModeProperty); }
			set { this.SetValue(TileModeProperty, value); }
		}

		public StretchMode StretchMode
		{
			get { return (StretchMode)this.GetValue(StretchModeProperty); }
			set { this.SetValue(StretchModeProperty, value); }
		}

		public HorizontalAlignment ImageHorizontalAlignment
		{
			get { return (HorizontalAlignment)this.GetValue(ImageHorizontalAlignmentProperty); }
			set { this.SetValue(ImageHorizontalAlignmentProperty, value); }
		}

		public VerticalAlignment ImageVerticalAlignment
		{
			get { return (VerticalAlignment)this.GetValue(ImageVerticalAlignmentProperty); }
			set { this.SetValue(ImageVerticalAlignmentProperty, value); }
		}

		public Core.Transform.Transform ImageTransform
		{
			get { return (Core.Transform.Transform)this.GetValue(ImageTransformProperty); }
			set { this.SetValue(ImageTransformProperty, value); }
		}

		#endregion
	}
}
