/*
 * A PictureBox that can tile its image across the client area, and that shows a bundled resource
 * image when no location is given or loading fails. TileSetting chooses between the standard
 * PictureBox painting and the manual tiling in OnPaint. Setting ImageLocation also resets
 * TileSetting to NoRepeat whenever it falls back to a resource.
 */
using Renlerio.MPC.WinApps.Common.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

// ReSharper disable once CheckNamespace
namespace Renlerio.MPC.WinApps.Common.Controls
{
    sealed class TileablePictureBox : PictureBox
    {
        public BackgroundImageRepeat TileSetting { get; set; }

        /// <summary>
        /// Hides the base property, so only code holding this type sees the fallback behaviour; a
        /// PictureBox reference reaches the base setter directly.
        /// </summary>
        public new string ImageLocation
        {
            get { return base.ImageLocation; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Image = Resources.Preview;
                    TileSetting = BackgroundImageRepeat.NoRepeat;
                    base.ImageLocation = null;
                }
                else
                {
                    base.ImageLocation = value;
                    try
                    {
                        // Loads synchronously from the location just set, so any failure surfaces
                        // in this setter and is caught below.
                        Load();
                    }
                    catch (Exception)
                    {
                        Image = Resources.NotFound;
                        TileSetting = BackgroundImageRepeat.NoRepeat;
                        // The location is cleared so the failed path is not kept.
                        base.ImageLocation = null;
                    }
                }
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (TileSetting == BackgroundImageRepeat.NoRepeat)
            {
                base.OnPaint(pe);
                return;
            }

            if (Image != null)
            {
                int w = Image.Width;
                int h = Image.Height;
                int clientWidth = ClientSize.Width;
                int clientHeight = ClientSize.Height;
                int x, y;
                // Any TileSetting other than the three repeat values draws nothing.
                switch (TileSetting)
                {
                    case BackgroundImageRepeat.RepeatX:
                        y = ClientSize.Height / 2 - h / 2;
                        // Tiles start at x 0 and continue while x is within the width: a
                        // 100-pixel-wide control with a 30-pixel image draws at 0, 30, 60 and 90,
                        // and the last tile is clipped.
                        for (x = 0; x <= clientWidth; x += w)
                        {
                            pe.Graphics.DrawImage(Image, x, y);
                        }
                        break;
                    case BackgroundImageRepeat.RepeatY:
                        x = ClientSize.Width / 2 - w / 2;
                        for (y = 0; y <= clientHeight; y += h)
                        {
                            pe.Graphics.DrawImage(Image, x, y);
                        }
                        break;
                    case BackgroundImageRepeat.RepeatFill:
                        for (x = 0; x <= clientWidth; x += w)
                        {
                            for (y = 0; y <= clientHeight; y += h)
                            {
                                pe.Graphics.DrawImage(Image, x, y);
                            }
                        }
                        break;
                }
            }
        }
    }
}
