/*
 * Runs the color mask on the WIC path with a pixel shader that samples the content and a mask
 * brush and reads the color from a constant. Each time it runs, Render resolves the mask into a
 * frozen brush and converts the library color to a WPF color. The property callbacks then carry
 * both into the shader.
 */
using System.Windows;
using System.Windows.Media.Effects;

using Renlerio.Imaging.Lib.Core.Device;
using SColor = System.Windows.Media.Color;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
	public class ColorMaskWicEffect : Core.Effect.Runtime.WicRuntimeEffect
	{
		/// <summary>
		/// UpdateShaderValue pushes the current value of each sampler and of the constant into the
		/// newly loaded shader.
		/// </summary>
		public ColorMaskWicEffect()
		{
			PixelShader shader = new PixelShader();
			SetShaderSource(shader, "ColorMaskWicEffect.ps");
			PixelShader = shader;
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(MaskBrushProperty);
			UpdateShaderValue(ColorInputProperty);
		}
		public ColorMaskWicEffect(Color color = null, ImageBrush mask = null)
			: this()
		{
			Color = color;
			Mask = mask;
		}

		/// <summary>
		/// Clears both samplers and the Mask reference when disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				Input = null;
				MaskBrush = null;
				Mask = null;
			}
		}

		protected override bool Render(WicDevice device, WicDevice.WicDrawLayer layer, Area renderArea)
		{
			if (Color == null)
			{
				return false;
			}

			if (Mask == null || Mask.Source == null)
			{
				return false;
			}

			// The brush is built by the device from Mask and the render area, and without one the
			// effect reports false.
			MaskBrush = device.GetBrush(Mask, renderArea);
			if (MaskBrush == null)
			{
				return false;
			}

			// Frozen so the shader is given a fixed, unmodifiable brush.
			MaskBrush.Freeze();

			ColorInput = SColor.FromArgb(Color.Alpha, Color.Red, Color.Green, Color.Blue);

			return true;
		}

		#region Dependency Properties

		protected static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ColorMaskWicEffect), 0);
		protected static readonly DependencyProperty MaskBrushProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("MaskBrush", typeof(ColorMaskWicEffect), 1);
		/// <summary>
		/// The color defaults to white in constant register 0, and the mask occupies sampler
		/// register 1, after the content in register 0.
		/// </summary>
		protected static readonly DependencyProperty ColorInputProperty = DependencyProperty.Register("ColorInput", typeof(SColor), typeof(ColorMaskWicEffect), new UIPropertyMetadata(System.Windows.Media.Colors.White, PixelShaderConstantCallback(0)));

		#endregion Dependency Properties

		#region Public Properties

		public ImageBrush Mask { get; set; }
		public Color Color { get; set; }

		#endregion Public Properties

		#region Properties

		protected System.Windows.Media.Brush Input
		{
			get { return (System.Windows.Media.Brush)GetValue(InputProperty); }
			set { SetValue(InputProperty, value); }
		}
		protected System.Windows.Media.Brush MaskBrush
		{
			get { return (System.Windows.Media.Brush)GetValue(MaskBrushProperty); }
			set { SetValue(MaskBrushProperty, value); }
		}
		protected SColor ColorInput
		{
			get { return (SColor)GetValue(ColorInputProperty); }
			set { SetValue(ColorInputProperty, value); }
		}

		#endregion Properties
	}
}
