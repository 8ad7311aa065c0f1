/*
 * Holds a single blur Amount for the GDI path. OnRender reports false when Amount is exactly zero
 * and true otherwise.
 */
using System.Windows;
using System.Drawing.Drawing2D;

using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
	public class GaussianBlurGdiEffect : Core.Effect.Runtime.GdiRuntimeEffect
	{
		public GaussianBlurGdiEffect(double amount = 0.0)
		{
			Amount = amount;
		}

		protected override bool OnRender(GdiDevice device, byte[] bitmapData, int bitmapStride, Area renderArea)
		{
			if(Amount == 0)
			{
				return false;
			}
			return true;
		}

		public double Amount { get; set; }
	}
}
