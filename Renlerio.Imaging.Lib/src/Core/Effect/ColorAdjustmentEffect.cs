/*
 * Describes a brightness, contrast and per-channel color balance adjustment and turns it into a
 * device-specific runtime effect. The five values are kept in the registered property store
 * through GetValue and SetValue rather than in fields. CreateRuntimeEffect reads them, rescales
 * them and hands them to the GDI or WIC implementation, whose constructors take the already
 * rescaled numbers.
 */
using System;
using System.Windows;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect
{
	[Serializable]
	public class ColorAdjustmentEffect : Effect
	{
		public ColorAdjustmentEffect()
		{
		}
		/// <summary>
		/// Sets all five values in one call, each through its property setter into the property
		/// store.
		/// </summary>
		public ColorAdjustmentEffect(double brightness = 0.0, double contrast = 0.0, double redBalance = 0.0, double greenBalance = 0.0,
			double blueBalance = 0.0)
			: this()
		{
			Brightness = brightness;
			Contrast = contrast;
			RedBalance = redBalance;
			GreenBalance = greenBalance;
			BlueBalance = blueBalance;
		}

		/// <summary>
		/// Picks the implementation by device type and converts units on the way: brightness and
		/// contrast are divided by 255 and the balances by 100. For example, Brightness 51 becomes
		/// 0.2 and RedBalance 20 becomes 0.2. The GDI effect then adds that 0.2 to a channel
		/// normalized to 0..1, or scales the channel by 1.2.
		/// </summary>
		public override Runtime.IRuntimeEffect CreateRuntimeEffect(Type deviceType)
		{
			if (deviceType == typeof(GdiDevice))
			{
				return new Runtime.ColorAdjustmentGdiEffect(Brightness / byte.MaxValue, Contrast / byte.MaxValue,
					RedBalance / 100.0, GreenBalance / 100.0, BlueBalance / 100.0);
			}
			if (deviceType == typeof(WicDevice))
			{
				// A local function is a method of its own, so this method still compiles where WPF
				// is missing (Mono) and the GDI branch runs there.
				Runtime.IRuntimeEffect createWicEffect() => new Runtime.ColorAdjustmentWicEffect(Brightness / byte.MaxValue, Contrast / byte.MaxValue, RedBalance / 100.0,
					GreenBalance / 100.0, BlueBalance / 100.0);
				return createWicEffect();
			}
			// Any other device type gets no runtime effect, so callers must handle null.
			return null;
		}

		public static readonly ImagingProperty BrightnessProperty =
			ImagingProperty.Register("Brightness", typeof(double), typeof(ColorAdjustmentEffect), 0.0);
		public static readonly ImagingProperty ContrastProperty =
			ImagingProperty.Register("Contrast", typeof(double), typeof(ColorAdjustmentEffect), 0.0);

		public static readonly ImagingProperty RedBalanceProperty =
			ImagingProperty.Register("RedBalance", typeof(double), typeof(ColorAdjustmentEffect), 0.0);
		public static readonly ImagingProperty GreenBalanceProperty =
			ImagingProperty.Register("GreenBalance", typeof(double), typeof(ColorAdjustmentEffect), 0.0);
		public static readonly ImagingProperty BlueBalanceProperty =
			ImagingProperty.Register("BlueBalance", typeof(double), typeof(ColorAdjustmentEffect), 0.0);

		#region Properties

		public double Brightness
		{
			get { return (double)GetValue(BrightnessProperty); }
			set { SetValue(BrightnessProperty, value); }
		}
		public double Contrast
		{
			get { return (double)GetValue(ContrastProperty); }
			set { SetValue(ContrastProperty, value); }
		}

		public double RedBalance
		{
			get { return (double)GetValue(RedBalanceProperty); }
			set { SetValue(RedBalanceProperty, value); }
		}
		public double GreenBalance
		{
			get { return (double)GetValue(GreenBalanceProperty); }
			set { SetValue(GreenBalanceProperty, value); }
		}
		public double BlueBalance
		{
			get { return (double)GetValue(BlueBalanceProperty); }
			set { SetValue(BlueBalanceProperty, value); }
		}

		#endregion Properties
	}
}
