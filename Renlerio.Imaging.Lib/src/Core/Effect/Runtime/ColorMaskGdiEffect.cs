/*
 * Tints the content on the GDI path by overlay-blending a solid color into it, weighted per pixel
 * by the alpha of a mask image. The mask is loaded from its source, stretched to the render area
 * in a temporary bitmap and read back as bytes. Each non-black pixel of the BGRA buffer is then
 * blended and written back in place.
 */
using System;
using System.Linq;
using System.Windows;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.IO;

using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
	public class ColorMaskGdiEffect : Core.Effect.Runtime.GdiRuntimeEffect
	{
		public ColorMaskGdiEffect(Color color = null, ImageBrush mask = null)
		{
			Color = color;
			Mask = mask;
		}

		protected override bool OnRender(GdiDevice device, byte[] bitmapData, int bitmapStride, Area renderArea)
		{
			// Without a color or a mask source nothing is drawn and false is returned.
			if (Color == null)
			{
				return false;
			}

			if (Mask == null || Mask.Source == null)
			{
				return false;
			}

			using (Bitmap maskBitmap = new Bitmap((int)renderArea.Width, (int)renderArea.Height))
			{
				using (Graphics graph = Graphics.FromImage(maskBitmap))
				{
					Stream resourceStream = Mask.Source.GetResourceStream(device);
					if (resourceStream != null)
					{
						using (System.Drawing.Image image = System.Drawing.Image.FromStream(resourceStream))
						{
							graph.DrawImage(image, new Rectangle(0, 0, (int)renderArea.Width, (int)renderArea.Height), 0, 0, image.Width,
								image.Height, GraphicsUnit.Pixel);
						}
					}
				}

				int maskStride;
				byte[] maskBitmapData = device.GetBitmapPixels(maskBitmap, out maskStride);

				for (int y = 0; y < renderArea.Height; ++y)
				{
					for (int x = 0; x < renderArea.Width; ++x)
					{
						// The content buffer may be bottom-up (negative stride), while the mask is
						// read top-down with its own stride.
						int ix = (bitmapStride < 0 ? (int)renderArea.Height - 1 - y : y) * Math.Abs(bitmapStride) + (x * 4);
						float baseR = bitmapData[ix + 2] / 255f;
						float baseG = bitmapData[ix + 1] / 255f;
						float baseB = bitmapData[ix + 0] / 255f;

						// Pure black pixels are left as they are.
						if (baseR != 0 || baseG != 0 || baseB != 0)
						{
							int maskIx = y * maskStride + (x * 4);

							float maskA = maskBitmapData[maskIx + 3] / 255f;
							if (float.IsNaN(maskA))
							{
								maskA = 0;
							}

							// Dividing by mask alpha strengthens the color where the mask is
							// faint. At alpha 0 the quotient is infinite and clamps to 1, or it is
							// NaN for a zero channel and is set to 0. Either way the final mix
							// keeps the base value.
							float backR = Math.Max(0, Math.Min(1, Color.Red / 255f / maskA));
							if (float.IsNaN(backR))
							{
								backR = 0;
							}
							float backG = Math.Max(0, Math.Min(1, Color.Green / 255f / maskA));
							if (float.IsNaN(backG))
							{
								backG = 0;
							}
							float backB = Math.Max(0, Math.Min(1, Color.Blue / 255f / maskA));
							if (float.IsNaN(backB))
							{
								backB = 0;
							}

							// Overlay blend: dark base channels are multiplied with the color, and
							// light ones are screened with it.
							float destR;
							if (baseR > 0.5f)
							{
								destR = 1 - (1 - 2 * (baseR - 0.5f)) * (1 - backR);
							}
							else
							{
								destR = 2 * baseR * backR;
							}

							float destG;
							if (baseG > 0.5f)
							{
								destG = 1 - (1 - 2 * (baseG - 0.5f)) * (1 - backG);
							}
							else
							{
								destG = 2 * baseG * backG;
							}

							float destB;
							if (baseB > 0.5f)
							{
								destB = 1 - (1 - 2 * (baseB - 0.5f)) * (1 - backB);
							}
							else
							{
								destB = 2 * baseB * backB;
							}

							// Worked example: color red 51 (0.2) with mask alpha 0.5 gives back
							// 0.4, and base 0.8 gives overlay 0.76. The mix is 0.78, which is
							// 198.9 and is stored as 198.
							destR = (1 - maskA) * baseR + destR * maskA;
							destG = (1 - maskA) * baseG + destG * maskA;
							destB = (1 - maskA) * baseB + destB * maskA;

							bitmapData[ix + 2] = (byte)Math.Max(0, Math.Min(255, destR * 255));
							bitmapData[ix + 1] = (byte)Math.Max(0, Math.Min(255, destG * 255));
							bitmapData[ix + 0] = (byte)Math.Max(0, Math.Min(255, destB * 255));
						}
					}
				}
			}
			return true;
		}

		public ImageBrush Mask { get; set; }
		public Color Color { get; set; }
	}
}
