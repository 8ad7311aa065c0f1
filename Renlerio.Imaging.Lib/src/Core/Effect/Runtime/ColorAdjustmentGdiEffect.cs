/*
 * Applies color balance, contrast and brightness in place to a 4-byte-per-pixel BGRA buffer on the
 * GDI path. The values arrive already scaled to fractions, and OnRender walks every pixel of the
 * render area once.
 */
using System;
using System.Linq;
using System.Windows;
using System.Drawing.Drawing2D;

using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
	public class ColorAdjustmentGdiEffect : Core.Effect.Runtime.GdiRuntimeEffect
	{
		public ColorAdjustmentGdiEffect(double brightness = 0.0, double contrast = 0.0, double redBalance = 0.0, double greenBalance = 0.0,
			double blueBalance = 0.0)
		{
			Brightness = brightness;
			Contrast = contrast;
			RedBalance = redBalance;
			GreenBalance = greenBalance;
			BlueBalance = blueBalance;
		}

		protected override bool OnRender(GdiDevice device, byte[] bitmapData, int bitmapStride, Area renderArea)
		{
			// All-zero parameters leave the buffer untouched and report false.
			if (Brightness == 0.0 && Contrast == 0.0 && RedBalance == 0.0 && GreenBalance == 0.0 && BlueBalance == 0.0)
			{
				return false;
			}

			// Each factor is 1 plus the fraction, so 0 means no change and 0.2 means 20% more.
			double contrastFactor = Contrast + 1;
			double redBalanceFactor = RedBalance + 1;
			double greenBalanceFactor = GreenBalance + 1;
			double blueBalanceFactor = BlueBalance + 1;

			for (int y = 0; y < renderArea.Height; ++y)
			{
				for (int x = 0; x < renderArea.Width; ++x)
				{
					// A negative stride means rows are stored bottom-up, so row y is read from
					// Height-1-y.
					int pixelIndex = (bitmapStride < 0 ? (int)renderArea.Height - 1 - y : y) * Math.Abs(bitmapStride) + (x * 4);

					float cellA = bitmapData[pixelIndex + 3] / 255f;
					double cellR = (bitmapData[pixelIndex + 2] / 255f);
					double cellG = (bitmapData[pixelIndex + 1] / 255f);
					double cellB = (bitmapData[pixelIndex + 0] / 255f);

					// Fully transparent pixels are skipped, and alpha itself is never written.
					if (cellA != 0)
					{
						cellR *= redBalanceFactor;
						cellG *= greenBalanceFactor;
						cellB *= blueBalanceFactor;

						// A contrast below -1 would make the factor negative, so it is clamped to
						// 0, which flattens every channel to 0.5.
						cellR = (cellR - 0.5) * Math.Max(contrastFactor, 0) + 0.5;
						cellG = (cellG - 0.5) * Math.Max(contrastFactor, 0) + 0.5;
						cellB = (cellB - 0.5) * Math.Max(contrastFactor, 0) + 0.5;

						cellR += Brightness;
						cellG += Brightness;
						cellB += Brightness;

						// Worked example: R 200 (0.784) with red balance 0.2 gives 0.941, contrast
						// 0.1 gives 0.985, and brightness 0.2 gives 1.185, which clamps to 255.
						bitmapData[pixelIndex + 2] = (byte)Math.Max(0, Math.Min(255, cellR * 255));
						bitmapData[pixelIndex + 1] = (byte)Math.Max(0, Math.Min(255, cellG * 255));
						bitmapData[pixelIndex + 0] = (byte)Math.Max(0, Math.Min(255, cellB * 255));
					}
				}
			}
			return true;
		}
		#region Properties

		public double RedBalance { get; set; }
		public double GreenBalance { get; set; }
		public double BlueBalance { get; set; }

		public double Brightness { get; set; }
		public double Contrast { get; set; }

		#endregion Properties
	}
}
