/*
 * Turns a Source value (a Visual, a resource string or a Uri) into a frozen BitmapFrame, built
 * lazily on the first read of Bitmap after Source changes. Setting Source runs
 * SourceProperty_PropertyChanged, which drops the cached bitmap and marks it dirty. The Bitmap
 * getter then calls updateBitmap, which either renders the visual or decodes the first frame of
 * the resource stream. GetResourceStream PNG-encodes that bitmap and caches the bytes on a
 * RenderDevice under a key derived from Source, and the scriptable size getters report its pixel
 * dimensions.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Core.Serialization;

namespace Renlerio.Imaging.Lib.Model
{
    [Serializable]
    [TypeConverter(typeof(ImageSourceConverter))]
    [ValueSerializerAttribute(typeof(ImageSourceValueSerializer))]
    public class ImageSource : ImagingObject
    {
        /// <summary>
        /// True from a Source change until updateBitmap succeeds; while a string or Uri yields no
        /// stream, it stays true and every Bitmap read retries the load.
        /// </summary>
        private bool _isSourceDirty = false;
        // Held as object so the class loads where PresentationCore is missing (Mono); the WPF
        // type is needed only once the bitmap itself is used.
        private object _bitmapValue = null;
        private BitmapFrame _bitmap { get { return (BitmapFrame)_bitmapValue; } set { _bitmapValue = value; } }

        #region Public fields

        /// <summary>
        /// The change callback runs on every Source assignment, so the cached bitmap is discarded
        /// and rebuilt lazily rather than refreshed in the setter.
        /// </summary>
        public static readonly ImagingProperty SourceProperty =
            ImagingProperty.Register(
                "Source",
                typeof(Object),
                typeof(ImageSource),
                null, 
                new ImagingPropertyMetadata(


                    SourceProperty_PropertyChanged));

        
        #endregion


        #region Constructors

        public ImageSource()
        {  }

        public ImageSource(Uri source)
        { 
            Source = source;
        }

        public ImageSource(string source)
        {
            Source = source;
        }

        public ImageSource(Visual source)
        {
            Source = source;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Wraps a frame that is already decoded; Source stays unset and the dirty flag stays
        /// false, so Bitmap returns this frame without calling updateBitmap.
        /// </summary>
        internal ImageSource(BitmapFrame bitmapFrame)
        {
            _bitmap = bitmapFrame;
        }

        /// <summary>
        /// Chooses by the runtime type of Source; any other type, including null, leaves the bitmap
        /// null and the dirty flag set.
        /// </summary>
        private void updateBitmap()
        {

            if (Source is Visual v)
            {
                // Lays the visual out at its own desired size before rendering, so that
                // DesiredSize is valid for the bitmap dimensions used below.
                v.Measure(Extent.Empty);
                v.Arrange(new Area(
                        0,
                        0,
                        v.DesiredSize.Width,
                        v.DesiredSize.Height
                    )
                );

                v.InvalidateMeasure(true);
                v.InvalidateArrange(true);

                // A visual with no size yields no bitmap; the flag is cleared anyway so the layout
                // is not repeated on every read.
                if (v.DesiredSize.IsEmpty)
                {
                    _isSourceDirty = false;
                    return;
                }

                using (WicDevice device = new WicDevice())
                {
                    v.Render(device);

                    Area renderSize;
                    var drawingVisual = device.SaveToVisual(out renderSize);
                    // The casts truncate: a desired size of 120.7 by 80.2 gives a bitmap of 120 by
                    // 80 pixels at the device default DPI.
                    var rtb = new RenderTargetBitmap(
                        (int)v.DesiredSize.Width,
                        (int)v.DesiredSize.Height,
                        RenderDevice.DefaultDpi, RenderDevice.DefaultDpi,
                        System.Windows.Media.PixelFormats.Default);
                    rtb.Render(drawingVisual);

                    // Frozen bitmaps are immutable and may be read from threads other than the one
                    // that created them.
                    rtb.Freeze();
                    _bitmap = BitmapFrame.Create(rtb);
                    if (_bitmap.CanFreeze)
                        _bitmap.Freeze();
                    _isSourceDirty = false;
                }
            }
            else if (Source is string source)
            {
                // A blank string is never looked up and leaves the source dirty.
                if (!string.IsNullOrWhiteSpace(source))
                {
                    using (var stream = ImagingResources.GetResourceStream(source))
                    {
                        if(stream!=null)
                        {
                            updateBitmapFromStream(stream);
                            _isSourceDirty = false;
                        }
                    }
                }
            }
            else if (Source is Uri u)
            {
                using (var stream = ImagingResources.GetResourceStream(u))
                {
                    if (stream != null)
                    {
                        updateBitmapFromStream(stream);
                        _isSourceDirty = false;
                    }
                }
            }
        }

        /// <summary>
        /// OnLoad reads the whole image into memory while decoding, which lets the callers dispose
        /// the stream right after this returns. Only the first frame is kept; a stream with no
        /// frames leaves the bitmap null.
        /// </summary>
        private void updateBitmapFromStream(Stream stream)
        {
            var d = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            if (d.Frames.Count > 0)
            {
                _bitmap = d.Frames[0];

                if (_bitmap.CanFreeze)
                    _bitmap.Freeze();

            }
        }

        #endregion

        #region Scriptable functions

        [Renlerio.Imaging.Lib.Scripting.Scriptable]
        public double GetSourceWidth()
        {
            // Reading Bitmap may trigger a load or a render; a missing bitmap reports 0 instead of
            // throwing.
            if (Bitmap == null)
                return 0;
            return Bitmap.PixelWidth;
        }

        [Renlerio.Imaging.Lib.Scripting.Scriptable]
        public double GetSourceHeight() 
        {
            if (Bitmap == null)
                return 0;
            return Bitmap.PixelHeight;
        }

        #endregion


        #region Public properties

        public Object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        #endregion

        #region Private properties/functions

        private static void SourceProperty_PropertyChanged(object sender, ImagingPropertyChangedEventArgs args)
        {
            var imageSource = (ImageSource)sender;
            imageSource._bitmapValue = null;
            imageSource._isSourceDirty = true;
        }

        /// <summary>
        /// Returns null when there is no bitmap. Otherwise the cache key is the Source text, or for
        /// a visual a relative name built from its hash code, so a later request with the same key
        /// can be answered from the device.
        /// </summary>
        internal Stream GetResourceStream(RenderDevice device)
        {
            if (Bitmap == null)
                return null;

            Uri resourceUri;
            if (IsSourceVisual)
            {
                Visual sourceVisual = (Visual)Source;
                resourceUri = new Uri(string.Format("Visual_ImageSource_{0}", sourceVisual.GetHashCode()), UriKind.Relative);
            }
            else
            {
                resourceUri = new Uri(Source.ToString(), UriKind.RelativeOrAbsolute);
            }

            Stream resourceStream = device.GetResourceStream(resourceUri);
            if (resourceStream == null)
            {
                // On a cache miss the bitmap is PNG-encoded into memory and rewound so the reader
                // starts at the first byte.
                resourceStream = new MemoryStream();
                var pngEncoder = new PngBitmapEncoder
                {
                    Frames =
                    {
                        Bitmap
                    }
                };
                pngEncoder.Save(resourceStream);
                resourceStream.Position = 0;

                // cache the stream for later requests
                device.SetResourceStream(resourceUri, resourceStream);
            }

            return resourceStream;
        }


        internal BitmapFrame Bitmap
        {
            get
            {
                // The dirty flag makes loading lazy: it happens on the first read after Source
                // changes, not when Source is set.
                if (_isSourceDirty)
                    updateBitmap();

                return _bitmap;
            }
        }

        internal bool IsSourceVisual => Source is Visual;

        #endregion

    }

}
