/*
 * Holds a single mask brush as a registered imaging property and builds a runtime effect from it
 * for the requested device: a GDI one for GdiDevice, a WIC one for WicDevice, and null for any
 * other device type.
 */
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Core.Effect.Runtime;
using System;

namespace Renlerio.Imaging.Lib.Core.Effect
{
	[Serializable]
	public class MaskEffect : Effect
	{
		public static readonly ImagingProperty MaskProperty =
			ImagingProperty.Register(
				"Mask", typeof(ImageBrush), typeof(MaskEffect));

		public MaskEffect()
			: base()
		{
		}

		public MaskEffect(ImageBrush mask = null)
			: this()
		{
			// A null mask is allowed and is passed unchanged to whichever runtime effect is
			// created later.
			this.Mask = mask;
		}

		public override IRuntimeEffect CreateRuntimeEffect(Type deviceType)
		{
			if (deviceType == typeof(GdiDevice))
			{
				return new MaskGdiEffect(this.Mask);
			}

			if (deviceType == typeof(WicDevice))
			{
				// A local function is a method of its own, so this method still compiles where WPF
				// is missing (Mono) and the GDI branch runs there.
				Runtime.IRuntimeEffect createWicEffect() => new MaskWicEffect(this.Mask);
				return createWicEffect();
			}
			return null;
		}

        public ImageBrush Mask
        {
            get { return (ImageBrush)this.GetValue(MaskProperty); }
            set { this.SetValue(MaskProperty, value); }
        }
	}
}
