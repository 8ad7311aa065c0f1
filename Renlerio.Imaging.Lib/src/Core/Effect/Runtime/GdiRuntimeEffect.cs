/*
 * Lets a pixel effect work on a byte copy of a GDI layer's 32-bit bitmap. The public Render checks
 * that the device and layer are the GDI kinds. The protected Render clamps the area, copies its
 * rows out of the locked bitmap, runs the subclass's OnRender on that buffer, then copies the
 * buffer back and unlocks. Subclasses supply OnRender and may override Dispose(bool) to free their
 * own resources.
 */
using System;
using System.Runtime.InteropServices;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
    public abstract class GdiRuntimeEffect : IRuntimeEffect, IDisposable
    {
        protected abstract bool OnRender(GdiDevice device, byte[] bitmapData, int bitmapStride, Area renderArea);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }


        /// <summary>
        /// Returns false without touching the bitmap when either the device or the layer belongs to
        /// another backend.
        /// </summary>
        public bool Render(RenderDevice device, RenderDevice.ImagingDrawLayer layer, Area renderArea)
        {
            GdiDevice gdiDevice = device as GdiDevice;
            if (gdiDevice == null)
            {
                return false;
            }

            GdiDevice.GdiDrawLayer gdiLayer = layer as GdiDevice.GdiDrawLayer;
            if (gdiLayer == null)
            {
                return false;
            }

            return Render(gdiDevice, gdiLayer, renderArea);
        }

        protected bool Render(GdiDevice device, GdiDevice.GdiDrawLayer layer, Area renderArea)
        {
            // A negative origin moves the whole area to zero, so X = -5 offsets it by +5; the
            // clamp then bounds it by the bitmap's last column and row.
            renderArea.Offset(-Math.Min(renderArea.X, 0), -Math.Min(renderArea.Y, 0));
            renderArea = renderArea.Clamp(new Area(0, 0, layer.Bitmap.Width - 1, layer.Bitmap.Height - 1));

            var rectangle = renderArea.ToRectangle();
            // The whole 32-bit bitmap is locked and the pointer moved to the area: Mono's libgdiplus
            // writes a locked sub-rectangle back at the origin.
            var bitmapData = layer.Bitmap.LockBits(new System.Drawing.Rectangle(0, 0, layer.Bitmap.Width, layer.Bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, layer.Bitmap.PixelFormat);

            // Points at the area's top-left pixel at four bytes per pixel, so each stride-long
            // span of the buffer starts at the area's left column.
            var bitmapPointer = IntPtr.Add(bitmapData.Scan0, rectangle.Y * bitmapData.Stride + rectangle.X * 4);
            if (bitmapData.Stride < 0)
            {
                // A bottom-up bitmap's first row sits at the highest address; start from the lowest row.
                bitmapPointer = IntPtr.Add(bitmapPointer, bitmapData.Stride * (rectangle.Height - 1));
            }
            // For example, stride 400 and a 10-row area give a 4000-byte buffer; the absolute
            // value stops a negative stride from giving a negative length.
            int rawBitmapLength = Math.Abs(bitmapData.Stride) * rectangle.Height;
            byte[] rawBitmap = new byte[rawBitmapLength];
            Marshal.Copy(bitmapPointer, rawBitmap, 0, rawBitmapLength);

            var result = OnRender(device, rawBitmap, bitmapData.Stride, renderArea);

            // The buffer is written back even when OnRender returns false, and this happens before
            // the bits are unlocked.
            Marshal.Copy(rawBitmap, 0, bitmapPointer, rawBitmapLength);
            layer.Bitmap.UnlockBits(bitmapData);
            return result;
        }
    }
}
