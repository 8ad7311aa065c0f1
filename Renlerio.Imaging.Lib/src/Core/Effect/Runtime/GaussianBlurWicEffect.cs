/*
 * Sets up a blur pixel shader for the WIC path, with the content as sampler 0 and Amount as
 * constant register 0. Render reports false when Amount is zero.
 */
using System.Windows;
using System.Windows.Media.Effects;

using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
	public class GaussianBlurWicEffect : Core.Effect.Runtime.WicRuntimeEffect
	{
		/// <summary>
		/// Only the Input sampler is pushed here, and Amount reaches the shader through its change
		/// callback when it is set.
		/// </summary>
		public GaussianBlurWicEffect()
		{
			PixelShader shader = new PixelShader();
			SetShaderSource(shader, "GaussianBlurWicEffect.ps");
			PixelShader = shader;
			UpdateShaderValue(InputProperty);
		}
		public GaussianBlurWicEffect(double amount = 0.0)
			: this()
		{
			Amount = amount;
		}

		/// <summary>
		/// Clears the Input sampler on dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				Input = null;
			}
		}

		protected override bool Render(WicDevice device, WicDevice.WicDrawLayer layer, Area renderArea)
		{
			if (Amount == 0)
			{
				return false;
			}
			return true;
		}

		protected static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(GaussianBlurWicEffect), 0);

		/// <summary>
		/// Any change to Amount is copied into shader constant register 0 by the callback.
		/// </summary>
		protected static readonly DependencyProperty AmountProperty =
			DependencyProperty.Register("Amount", typeof(double), typeof(GaussianBlurWicEffect),
			new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));

		#region Properties

		protected System.Windows.Media.Brush Input
		{
			get { return (System.Windows.Media.Brush)GetValue(InputProperty); }
			set { SetValue(InputProperty, value); }
		}
		public double Amount
		{
			get { return (double)GetValue(AmountProperty); }
			set { SetValue(AmountProperty, value); }
		}

		#endregion Properties
	}
}
