/*
 * Cuts the content out by a mask on the GDI path. The mask image is stretched to the render area
 * and read back as bytes, and each content pixel's alpha is multiplied by the mask's alpha.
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
	public class MaskGdiEffect : Core.Effect.Runtime.GdiRuntimeEffect
	{
		public MaskGdiEffect(ImageBrush mask = null)
		{
			Mask = mask;
		}

		protected override bool OnRender(GdiDevice device, byte[] bitmapData, int bitmapStride, Area renderArea)
		{
			// Without a mask source nothing changes and false is returned.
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
						// Content rows flip for a bottom-up (negative) stride, while the mask is
						// read top-down.
						int ix = (bitmapStride < 0 ? (int)renderArea.Height - 1 - y : y) * Math.Abs(bitmapStride) + (x * 4);
						int maskIx = y * maskStride + (x * 4);

						float maskA = maskBitmapData[maskIx + 3] / 255f;
						if(float.IsNaN(maskA))
						{
							maskA = 0;
						}
						
						// Only the alpha byte changes: alpha 200 with mask alpha 128 gives 200 ×
						// 0.502 = 100.4, stored as 100. The color bytes are kept.
						float A = bitmapData[ix + 3] / 255f;
						A *= maskA;

						bitmapData[ix + 3] = (byte)Math.Max(0, Math.Min(255, A * 255f));
					}
				}
			}
			return true;
		}

		#region Properties

		public ImageBrush Mask { get; set; }

		#endregion Properties
	}
}
