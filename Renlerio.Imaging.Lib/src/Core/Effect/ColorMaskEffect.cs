/*
 * Describes tinting the content with a solid color, weighted per pixel by the alpha of a mask
 * image, and creates the GDI or WIC runtime effect that carries it out. Color and Mask are held in
 * the registered property store and passed as they are to whichever runtime effect is created. Any
 * other device type yields null.
 */
using System;
using System.Windows;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect
{
	[Serializable]
	public class ColorMaskEffect : Effect
	{
		public ColorMaskEffect()
		{
			Color = new Color();
		}
		public ColorMaskEffect(Color color = null, ImageBrush mask = null)
			: this()
		{
			Color = color;
			Mask = mask;
		}

		/// <summary>
		/// Both runtime effects return false from rendering when Color is null or Mask has no
		/// Source.
		/// </summary>
		public override Runtime.IRuntimeEffect CreateRuntimeEffect(Type deviceType)
		{
			if (deviceType == typeof(GdiDevice))
			{
				return new Runtime.ColorMaskGdiEffect(Color, Mask);
			}
			if (deviceType == typeof(WicDevice))
			{
				// A local function is a method of its own, so this method still compiles where WPF
				// is missing (Mono) and the GDI branch runs there.
				Runtime.IRuntimeEffect createWicEffect() => new Runtime.ColorMaskWicEffect(Color, Mask);
				return createWicEffect();
			}
			return null;
		}

		public static readonly ImagingProperty MaskProperty =
			ImagingProperty.Register("Mask", typeof(ImageBrush), typeof(ColorMaskEffect));

		public static readonly ImagingProperty ColorProperty =
			ImagingProperty.Register("Color", typeof(Color), typeof(ColorMaskEffect));

		#region Properties

		public ImageBrush Mask
		{
			get { return (ImageBrush)GetValue(MaskProperty); }
			set { SetValue(MaskProperty, value); }
		}
		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		#endregion Properties
	}
}
