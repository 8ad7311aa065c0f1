/*
 * Blends a second image over the content on the GDI path, using the alpha of a mask image as the
 * per-pixel weight. The image and the mask are each loaded from their source, stretched to the
 * render area in temporary bitmaps and read back as byte arrays. The content buffer is then
 * updated in place, pixel by pixel.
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
	public class ImageMaskGdiEffect : Core.Effect.Runtime.GdiRuntimeEffect
	{
		public ImageMaskGdiEffect(ImageBrush image = null, ImageBrush mask = null)
		{
			Image = image;
			Mask = mask;
		}

		protected override bool OnRender(GdiDevice device, byte[] bitmapData, int bitmapStride, Area renderArea)
		{
			// The image and the mask both need a source; otherwise nothing is drawn and false is
			// returned.
			if (Image == null || Image.Source == null)
			{
				return false;
			}

			if (Mask == null || Mask.Source == null)
			{
				return false;
			}

			// Each temporary bitmap matches the render area, so one x,y pair addresses the same
			// pixel in all three buffers, apart from the content's row flip.
			using (Bitmap originalBitmap = new Bitmap((int)renderArea.Width, (int)renderArea.Height))
			{
				using (Graphics graph = Graphics.FromImage(originalBitmap))
				{
					Stream resourceStream = Image.Source.GetResourceStream(device);
					if (resourceStream != null)
					{
						using (System.Drawing.Image image = System.Drawing.Image.FromStream(resourceStream))
						{
							graph.DrawImage(image, new Rectangle(0, 0, (int)renderArea.Width, (int)renderArea.Height), 0, 0, image.Width,
								image.Height, GraphicsUnit.Pixel);
						}
					}
				}

				int originalStride;
				byte[] originalBitmapData = device.GetBitmapPixels(originalBitmap, out originalStride);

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
							// The content row is flipped for a negative, bottom-up stride, while
							// the image and mask arrays are indexed top-down with their own
							// strides.
							int ix = (bitmapStride < 0 ? (int)renderArea.Height - 1 - y : y) * Math.Abs(bitmapStride) + (x * 4);
							float baseR = bitmapData[ix + 2] / 255f;
							float baseG = bitmapData[ix + 1] / 255f;
							float baseB = bitmapData[ix + 0] / 255f;

							int originalIx = y * originalStride + (x * 4);
							float imageR = originalBitmapData[originalIx + 2] / 255f;
							float imageG = originalBitmapData[originalIx + 1] / 255f;
							float imageB = originalBitmapData[originalIx + 0] / 255f;

							int maskIx = y * maskStride + (x * 4);
							float maskA = maskBitmapData[maskIx + 3] / 255f;
							if(float.IsNaN(maskA))
							{
								maskA = 0;
							}

							// Linear mix by mask alpha: base 0.8, image 0.2 and mask alpha 0.5
							// give 0.4 + 0.1 = 0.5, about 127 after scaling and truncation. The
							// content's alpha is not changed.
							float destR = baseR * (1 - maskA) + imageR * maskA;
							float destG = baseG * (1 - maskA) + imageG * maskA;
							float destB = baseB * (1 - maskA) + imageB * maskA;

							bitmapData[ix + 2] = (byte)Math.Max(0, Math.Min(255, destR * 255));
							bitmapData[ix + 1] = (byte)Math.Max(0, Math.Min(255, destG * 255));
							bitmapData[ix + 0] = (byte)Math.Max(0, Math.Min(255, destB * 255));
						}
					}
				}
			}

			return true;
		}

		public ImageBrush Image { get; set; }
		public ImageBrush Mask { get; set; }
	}
}
