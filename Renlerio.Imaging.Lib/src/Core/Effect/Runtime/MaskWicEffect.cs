/*
 * Applies a mask on the WIC path with a pixel shader that samples the content in register 0 and a
 * mask brush in register 1. Render turns Mask into a frozen brush built by the device for the
 * render area, and the sampler property carries it to the shader.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Drawing;

using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
	public class MaskWicEffect : Core.Effect.Runtime.WicRuntimeEffect
	{
		/// <summary>
		/// Pushes the current value of both samplers into the newly loaded shader.
		/// </summary>
		public MaskWicEffect()
		{
			PixelShader shader = new PixelShader();
			SetShaderSource(shader, "MaskWicEffect.ps");
			PixelShader = shader;
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(MaskBrushProperty);
		}
		public MaskWicEffect(ImageBrush mask = null)
			: this()
		{
			Mask = mask;
		}

		/// <summary>
		/// Disposal clears both samplers and drops the Mask reference.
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

		/// <summary>
		/// Returns false when there is no mask source or the device gives no brush. Otherwise the
		/// brush is frozen and stored, and true is returned.
		/// </summary>
		protected override bool Render(WicDevice device, WicDevice.WicDrawLayer layer, Area renderArea)
		{
			if (Mask == null || Mask.Source == null)
			{
				return false;
			}

			MaskBrush = device.GetBrush(Mask, renderArea);
			if (MaskBrush == null)
			{
				return false;
			}

			MaskBrush.Freeze();

			return true;
		}

		protected static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(MaskWicEffect), 0);
		protected static readonly DependencyProperty MaskBrushProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("MaskBrush", typeof(MaskWicEffect), 1);

		#region Public Properties

		public ImageBrush Mask { get; set; }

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

		#endregion Properties
	}
}
