/*
 * Holds an image brush and a mask brush as registered imaging properties, read and written through
 * GetValue and SetValue. CreateRuntimeEffect turns them into a device-specific runtime effect: a
 * GDI one for GdiDevice and a WIC one for WicDevice, each given the brushes current at that call,
 * and null for any other device type.
 */
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Core.Effect.Runtime;
using System;

namespace Renlerio.Imaging.Lib.Core.Effect
{
	[Serializable]
	public class ImageMaskEffect : Effect
	{
		public static readonly ImagingProperty MaskProperty =
			ImagingProperty.Register(
				"Mask", typeof(ImageBrush), typeof(ImageMaskEffect));

        public static readonly ImagingProperty ImageProperty =
			ImagingProperty.Register(
				"Image", typeof(ImageBrush), typeof(ImageMaskEffect));

		public ImageMaskEffect()
			: base()
		{
		}

		/// <summary>
		/// Either brush may be omitted and left null; both are assigned through the property
		/// setters after the base constructor has run.
		/// </summary>
		public ImageMaskEffect(ImageBrush image = null, ImageBrush mask = null)
			: this()
		{
			this.Image = image;
			this.Mask = mask;
		}

		public override IRuntimeEffect CreateRuntimeEffect(Type deviceType)
		{
			if (deviceType == typeof(GdiDevice))
			{
				return new ImageMaskGdiEffect(this.Image, this.Mask);
			}

			if (deviceType == typeof(WicDevice))
			{
				// A local function is a method of its own, so this method still compiles where WPF
				// is missing (Mono) and the GDI branch runs there.
				Runtime.IRuntimeEffect createWicEffect() => new ImageMaskWicEffect(this.Image, this.Mask);
				return createWicEffect();
			}
			return null;
		}

        public ImageBrush Mask
        {
            get { return (ImageBrush)this.GetValue(MaskProperty); }
            set { this.SetValue(MaskProperty, value); }
        }

        public ImageBrush Image
        {
            get { return (ImageBrush)this.GetValue(ImageProperty); }
            set { this.SetValue(ImageProperty, value); }
        }
	}
}
