/*
 * Runs the image mask on the WIC path with a pixel shader that samples three inputs: the content
 * in sampler 0, the image in 1 and the mask in 2. Each time it runs, Render turns Image and Mask
 * into frozen device brushes and stores them in the sampler properties, which forward them to the
 * shader.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Drawing;

using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
	public class ImageMaskWicEffect : Core.Effect.Runtime.WicRuntimeEffect
	{
		/// <summary>
		/// Pushes the current value of all three samplers into the newly loaded shader.
		/// </summary>
		public ImageMaskWicEffect()
		{
			PixelShader shader = new PixelShader();
			SetShaderSource(shader, "ImageMaskWicEffect.ps");
			PixelShader = shader;
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(ImageBrushProperty);
			UpdateShaderValue(MaskBrushProperty);
		}
		public ImageMaskWicEffect(ImageBrush image = null, ImageBrush mask = null)
			: this()
		{
			Image = image;
			Mask = mask;
		}

		/// <summary>
		/// Disposal drops the sampler brushes and the source references.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				Input = null;
				ImageBrush = null;
				Image = null;
				MaskBrush = null;
				Mask = null;
			}
		}

		protected override bool Render(WicDevice device, WicDevice.WicDrawLayer layer, Area renderArea)
		{
			if (Image == null || Image.Source == null)
			{
				return false;
			}

			if (Mask == null || Image.Source == null)
			{
				return false;
			}

			// Each brush is built by the device from its source and the render area, then frozen
			// before the next one is built. A null brush returns false.
			ImageBrush = device.GetBrush(Image, renderArea);
			if (ImageBrush == null)
			{
				return false;
			}

			ImageBrush.Freeze();

			MaskBrush = device.GetBrush(Mask, renderArea);
			if (MaskBrush == null)
			{
				return false;
			}

			MaskBrush.Freeze();

			return true;
		}

		/// <summary>
		/// The sampler indices must match the registers the shader reads.
		/// </summary>
		protected static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ImageMaskWicEffect), 0);
		protected static readonly DependencyProperty ImageBrushProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("ImageBrush", typeof(ImageMaskWicEffect), 1);
		protected static readonly DependencyProperty MaskBrushProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("MaskBrush", typeof(ImageMaskWicEffect), 2);

		#region Public Properties

		public ImageBrush Image { get; set; }
		public ImageBrush Mask { get; set; }

		#endregion Public Properties

		#region Properties

		protected System.Windows.Media.Brush Input
		{
			get { return (System.Windows.Media.Brush)GetValue(InputProperty); }
			set { SetValue(InputProperty, value); }
		}
		protected System.Windows.Media.Brush ImageBrush
		{
			get { return (System.Windows.Media.Brush)GetValue(ImageBrushProperty); }
			set { SetValue(ImageBrushProperty, value); }
		}
		protected System.Windows.Media.Brush MaskBrush
		{
			get { return (System.Windows.Media.Brush)GetValue(MaskBrushProperty); }
			set { SetValue(MaskBrushProperty, value); }
		}

		#endregion Properties
	}
}
