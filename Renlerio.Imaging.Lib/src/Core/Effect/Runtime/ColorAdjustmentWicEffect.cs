/*
 * Performs the color adjustment on the WIC path by feeding the five values to a pixel shader as
 * constants. Each public property is a dependency property whose change callback copies the value
 * into a shader constant register. The adjustment itself therefore happens in the shader, and
 * Render only reports whether any value is non-zero.
 */
using System.Windows;
using System.Windows.Media.Effects;

using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
	public class ColorAdjustmentWicEffect : Core.Effect.Runtime.WicRuntimeEffect
	{
		/// <summary>
		/// Loads the shader, then calls UpdateShaderValue for the sampler and every constant, so
		/// the shader receives each property's current value even if that property is never set
		/// again.
		/// </summary>
		public ColorAdjustmentWicEffect()
		{
			PixelShader shader = new PixelShader();
			SetShaderSource(shader, "ColorAdjustmentWicEffect.ps");
			PixelShader = shader;
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(BrightnessInputProperty);
			UpdateShaderValue(ContrastInputProperty);
			UpdateShaderValue(RedColorBalanceProperty);
			UpdateShaderValue(GreenColorBalanceProperty);
			UpdateShaderValue(BlueColorBalanceProperty);
		}
		/// <summary>
		/// Chained to the parameterless constructor so the shader is loaded before the setters run.
		/// </summary>
		public ColorAdjustmentWicEffect(double brightness = 0.0, double contrast = 0.0, double redBalance = 0.0, double greenBalance = 0.0,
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
		/// Clears the Input sampler on dispose so the effect no longer holds the input brush.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				Input = null;
			}
		}

		/// <summary>
		/// Returns false only when every value is zero. The shader reads the values itself, so
		/// nothing else is done here.
		/// </summary>
		protected override bool Render(WicDevice device, WicDevice.WicDrawLayer layer, Area renderArea)
		{
			return Brightness != 0.0 || Contrast != 0.0 || RedBalance != 0.0 || GreenBalance != 0.0 || BlueBalance != 0.0;
		}

		/// <summary>
		/// Sampler register 0 carries the content being adjusted.
		/// </summary>
		protected static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ColorAdjustmentWicEffect), 0);

		/// <summary>
		/// Constant registers 0 to 4 hold red, green and blue balance, brightness and contrast, in
		/// that order, and the shader must read them from the same slots. The registered names
		/// differ from the public property names that wrap them.
		/// </summary>
		protected static readonly DependencyProperty RedColorBalanceProperty =
			DependencyProperty.Register("RedColorBalance", typeof(double), typeof(ColorAdjustmentWicEffect),
			new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));
		protected static readonly DependencyProperty GreenColorBalanceProperty =
			DependencyProperty.Register("GreenColorBalance", typeof(double), typeof(ColorAdjustmentWicEffect),
			new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1)));
		protected static readonly DependencyProperty BlueColorBalanceProperty =
			DependencyProperty.Register("BlueColorBalance", typeof(double), typeof(ColorAdjustmentWicEffect),
			new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2)));

		protected static readonly DependencyProperty BrightnessInputProperty =
			DependencyProperty.Register("BrightnessInput", typeof(double), typeof(ColorAdjustmentWicEffect),
			new UIPropertyMetadata(0.0, PixelShaderConstantCallback(3)));
		protected static readonly DependencyProperty ContrastInputProperty =
			DependencyProperty.Register("ContrastInput", typeof(double), typeof(ColorAdjustmentWicEffect),
			new UIPropertyMetadata(0.0, PixelShaderConstantCallback(4)));

		#region Properties

		protected System.Windows.Media.Brush Input
		{
			get { return (System.Windows.Media.Brush)GetValue(InputProperty); }
			set { SetValue(InputProperty, value); }
		}
		public double RedBalance
		{
			get { return (double)GetValue(RedColorBalanceProperty); }
			set { SetValue(RedColorBalanceProperty, value); }
		}
		public double GreenBalance
		{
			get { return (double)GetValue(GreenColorBalanceProperty); }
			set { SetValue(GreenColorBalanceProperty, value); }
		}
		public double BlueBalance
		{
			get { return (double)GetValue(BlueColorBalanceProperty); }
			set { SetValue(BlueColorBalanceProperty, value); }
		}

		public double Brightness
		{
			get { return (double)GetValue(BrightnessInputProperty); }
			set { SetValue(BrightnessInputProperty, value); }
		}
		public double Contrast
		{
			get { return (double)GetValue(ContrastInputProperty); }
			set { SetValue(ContrastInputProperty, value); }
		}

		#endregion Properties
	}
}
