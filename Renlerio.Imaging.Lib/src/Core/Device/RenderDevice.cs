using Renlerio.Imaging.Lib.Core.Effect.Runtime;
using Renlerio.Imaging.Lib.Core.Transform;
using Renlerio.Imaging.Script.Core.Types;
using System;
using System.Collections.Generic;
using System.IO;

namespace Renlerio.Imaging.Lib.Core.Device
{
    /// <summary>
    /// Represents a rendering device that can draw shapes (rectangle, pie, ellipse, line, text, and image),
    /// layer them, apply transforms and effects, and finally save the output image, computing content bounds in the process.
    /// </summary>
    public abstract class RenderDevice : IDisposable
    {
        #region IProperties

        /// <summary>
        /// The width of the device (in pixels).
        /// </summary>
        public abstract int Width { get; }

        /// <summary>
        /// The height of the device (in pixels).
        /// </summary>
        public abstract int Height { get; }

        /// <summary>
        /// The pixels-per-unit value for the current drawing layer.
        /// </summary>
        public abstract double CurrentPixelsPerUnit { get; }

        /// <summary>
        /// The coordinate system of the current drawing layer.
        /// </summary>
        public abstract CoordinateSystem CurrentCoordinateSystem { get; }

        /// <summary>
        /// The coordinate transform of the current drawing layer.
        /// </summary>
        public abstract Transform.Transform CurrentCoordinateTransform { get; }

        /// <summary>
        /// The transform of the current drawing layer.
        /// </summary>
        public abstract Transform.Transform CurrentTransform { get; }

        /// <summary>
        /// The effect of the current drawing layer.
        /// </summary>
        public abstract IRuntimeEffect CurrentEffect { get; }

        /// <summary>
        /// The opacity of the current drawing layer.
        /// </summary>
        public abstract double CurrentOpacity { get; }

        /// <summary>
        /// Gets a value indicating whether the device has added a layer.
        /// </summary>
        public abstract bool HasLayer { get; }

        #endregion IProperties

        #region C'tors

        /// <summary>
        /// The default DPI value for the device.
        /// </summary>
        public const double DefaultDpi = 96.0;

        private readonly Dictionary<string, Stream> _resourceStreams;

        /// <summary>
        /// Creates a new empty render device of the same type.
        /// </summary>
        /// <returns></returns>
        public abstract RenderDevice CreateNew();

        /// <summary>
        /// Constructs a render device with its default setting.
        /// </summary>
        protected RenderDevice()
        {
            _resourceStreams = new Dictionary<string, Stream>();
        }

        /// <summary>
        /// Releases the all resources used by this <see cref="RenderDevice"/> object.
        /// </summary>
        public void Dispose()
        {
            // Cached resource streams are disposed through Clear before the derived class's
            // Dispose(bool) runs. Because Clear is virtual, an override also runs during disposal.
            Clear();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion C'tors

        #region IMethods

        /// <summary>
        /// Clears the device of all image and effect data, which puts it into an image-only creatable state.
        /// </summary>
        public virtual void Clear()
        {
            // This guard only matters if Clear runs before the constructor has assigned the
            // dictionary, as can happen when a derived constructor calls the virtual Clear. After
            // construction the field is never null.
            if (_resourceStreams != null)
            {
                foreach(var kvp in _resourceStreams)
                {
                    kvp.Value.Dispose();
                }
                // Every cached stream is disposed and the cache is emptied. Later calls to
                // GetResourceStream reopen their resources, and streams supplied through
                // SetResourceStream are lost and must be set again.
                _resourceStreams.Clear();
            }
        }

        /// <summary>
        /// Saves the image of the device to the given save stream.
        /// </summary>
        /// <param name="saveStream">The save stream used for saving the image.</param>
        /// <param name="format">The target file format of the save operation.</param>
        public DeviceSaveResult Save(Stream saveStream, DeviceImageFormat format)
        {
            return Save(saveStream, format, new DeviceSaveOptions());
        }

        /// <summary>
        /// Saves the image of the device to the given save stream.
        /// </summary>
        /// <param name="saveStream">The save stream used for saving the image.</param>
        /// <param name="format">The target file format of the save operation.</param>
        /// <param name="saveOptions">The options to be used when saving the image.</param>
        public DeviceSaveResult Save(Stream saveStream, DeviceImageFormat format, DeviceSaveOptions saveOptions)
        {
            // A null saveOptions is rejected here so that SaveToStream implementations never
            // receive null options. The saveStream argument is passed through without any check.
            if (saveOptions == null)
            {
                throw new ArgumentNullException("saveOptions");
            }

            return SaveToStream(saveStream, format, saveOptions);
        }

        /// <summary>
        /// Writes the image of the device to the given save stream.
        /// </summary>
        /// <param name="saveStream">The save stream used for saving the image.</param>
        /// <param name="format">The target file format of the save operation.</param>
        /// <param name="saveOptions">The options to be used when saving the image.</param>
        protected abstract DeviceSaveResult SaveToStream(Stream saveStream, DeviceImageFormat format, DeviceSaveOptions saveOptions);

        #region ResourceStreams

        /// <summary>
        /// Gets a resource stream used to draw an image when doing the rendering process.
        /// </summary>
        /// <param name="filePath">The file path of the backing stream.</param>
        /// <returns>The backing stream or <c>null</c> if the stream could not be returned.</returns>
        public Stream GetResourceStream(string filePath)
        {
            return GetResourceStream(new Uri(filePath, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Gets a resource stream used to draw an image when doing the rendering process.
        /// </summary>
        /// <param name="uri">The uri of the backing stream.</param>
        /// <returns>The backing stream or <c>null</c> if the stream could not be returned.</returns>
        public Stream GetResourceStream(Uri uri)
        {
            var key = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;

            if (_resourceStreams.ContainsKey(key))
            {
                var stream = _resourceStreams[key];
                if (stream.CanRead)
                {
                    if (stream.CanSeek)
                    {
                        // A cached stream is handed out again on every request, so it is rewound
                        // before each reuse. Without this, the second draw of the same image would
                        // read from wherever the first draw stopped. A non-seekable stream is
                        // returned at its current position, so it can only be read in full once.
                        stream.Position = 0;
                    }
                    return stream;
                }

                // A cached stream that can no longer be read, for example one a caller has closed,
                // is disposed and removed here. The code then falls through and loads the resource
                // again under the same key.
                CloseResourceStream(uri);
            }

            Stream resourceStream = null;
            // A load is attempted only for an absolute URI, a relative path containing "/", or a
            // bare name that exists as a file. Any other bare name returns null and is not cached,
            // so a missing image yields null rather than an exception.
            if (uri.IsAbsoluteUri || uri.OriginalString.Contains("/") || (!uri.IsAbsoluteUri && File.Exists(uri.OriginalString)))
            {
                resourceStream = ImagingResources.GetResourceStream(uri, null);
                if (resourceStream != null)
                {
                    // Only a non-null stream is cached. A failed load is retried on the next
                    // request instead of being remembered as a miss.
                    _resourceStreams.Add(key, resourceStream);
                }
            }

            return resourceStream;
        }

        /// <summary>
        /// Sets a resource stream to be used to draw an image when doing the rendering process.
        /// </summary>
        /// <param name="filePath">The file path of the backing stream.</param>
        /// <param name="stream">The stream to set.</param>
        public void SetResourceStream(string filePath, Stream stream)
        {
            SetResourceStream(new Uri(filePath, UriKind.RelativeOrAbsolute), stream);
        }

        /// <summary>
        /// Sets a resource stream to be used to draw an image when doing the rendering process.
        /// </summary>
        /// <param name="uri">The uri of the backing stream.</param>
        /// <param name="stream">The stream to set.</param>
        public void SetResourceStream(Uri uri, Stream stream)
        {
            var path = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;

            if (_resourceStreams.ContainsKey(path))
            {
                // Replacing an entry disposes the stream it held. A caller that still holds the
                // old stream must not use it after setting a new one under the same path. The new
                // stream becomes owned by the device and is disposed by Clear or
                // CloseResourceStream.
                _resourceStreams[path].Dispose();
                _resourceStreams.Remove(path);
            }

            _resourceStreams.Add(path, stream);
        }

        /// <summary>
        /// Closes the resource stream associated with the specified file path.
        /// </summary>
        /// <param name="filePath">The file path of the backing stream.</param>
        /// <returns><c>true</c> if the stream exists and could be closed; otherwise, <c>false</c>.</returns>
        protected bool CloseResourceStream(string filePath)
        {
            return CloseResourceStream(new Uri(filePath, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Closes the resource stream associated with the specified LoadUri.
        /// </summary>
        /// <param name="uri">The LoadUri of the backing stream.</param>
        /// <returns><c>true</c> if the stream exists and could be closed; otherwise, <c>false</c>.</returns>
        protected bool CloseResourceStream(Uri uri)
        {
            var path = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;

            if (_resourceStreams.ContainsKey(path))
            {
                _resourceStreams[path].Dispose();
                _resourceStreams.Remove(path);
                return true;
            }

            return false;
        }

        #endregion ResourceStreams

        #region Utilities

        /// <summary>
        /// Responsible for converting a coordinate into a device coordinate.
        /// </summary>
        /// <remarks>
        /// <para>The device's coordinate origin begins in the upper left corner.</para>
        /// <para>Baseline: transforms the coordinate into a device coordinate.</para>
        /// <list type="bullet">
        /// <item>transforms the origin to upper left</item>
        /// <item>transforms the coordinate using the current coordinate transform.</item>
        /// </list>
        /// <para>Cartesian: shifts origin to center and then transforms the coordinate into a device coordinate.</para>
        /// <list type="bullet">
        /// <item>transforms the origin to center</item>
        /// <item>transforms the coordinate using the current coordinate transform</item>
        /// </list>
        /// </remarks>
        /// <param name="x">The coordinate to convert.</param>
        /// <param name="coordinateSystem">The coordinate system of the current drawing layer.</param>
        /// <param name="coordinateTransform">The coordinate transform of the current drawing layer.</param>
        /// <param name="width">The width of the shape. Optional. Provides proper centering when the <see cref="CoordinateSystem"/> is <see cref="Core.CoordinateSystem.Cartesian"/>.</param>
        protected double GetHorizontalCoordinate(double x, CoordinateSystem coordinateSystem, Transform.Transform coordinateTransform, double width = 0)
        {
            if (coordinateSystem == CoordinateSystem.Cartesian)
            {
                // In the Cartesian system the shape is centred on x, so half the width is
                // subtracted. For example x = 100 with width = 40 gives a left edge of 80.
                x -= width * 0.5;
            }

            if (coordinateTransform != null)
            {
                // Only the X of the transformed point (x, 0) is kept. A transform that mixes axes,
                // such as a rotation, therefore contributes only the part that depends on x.
                x = coordinateTransform.TransformCoordinate(new Coordinate(x, 0)).X;
            }

            return x;
        }

        /// <summary>
        /// Responsible for converting a coordinate into a device coordinate.
        /// </summary>
        /// <remarks>
        /// <para>The device's coordinate origin begins in the upper left corner.</para>
        /// <para>Baseline: transforms the coordinate into a device coordinate.</para>
        /// <list type="bullet">
        /// <item>transforms the origin to upper left</item>
        /// <item>transforms the coordinate using the current coordinate transform.</item>
        /// </list>
        /// <para>Cartesian: shifts origin to center and then transforms the coordinate into a device coordinate.</para>
        /// <list type="bullet">
        /// <item>transforms the origin to center</item>
        /// <item>transforms the coordinate using the current coordinate transform</item>
        /// </list>
        /// </remarks>
        /// <param name="y">The coordinate to convert.</param>
        /// <param name="coordinateSystem">The coordinate system of the current drawing layer.</param>
        /// <param name="coordinateTransform">The coordinate transform of the current drawing layer.</param>
        /// <param name="height">The height of the shape. Optional. Provides proper centering when the <see cref="CoordinateSystem"/> is <see cref="Core.CoordinateSystem.Cartesian"/> and it provides the proper offset when the <see cref="CoordinateSystem"/> is <see cref="Core.CoordinateSystem.Baseline"/>.</param>
        protected double GetVerticalCoordinate(double y, CoordinateSystem coordinateSystem, Transform.Transform coordinateTransform, double height = 0)
        {
            if (coordinateSystem == CoordinateSystem.Baseline)
            {
                // In the Baseline system y is measured upward from the bottom of the shape, while
                // the device measures downward. The value is negated after adding the height so
                // the result is the top edge. For example y = 10 with height = 30 gives -40.
                y = -(y + height);
            }
            else if (coordinateSystem == CoordinateSystem.Cartesian)
            {
                // In the Cartesian system the shape is centred vertically on y. For example y = 50
                // with height = 20 gives a top edge of 40.
                y -= height * 0.5;
            }

            if (coordinateTransform != null)
            {
                // Only the Y of the transformed point (0, y) is kept, matching the horizontal
                // case.
                y = coordinateTransform.TransformCoordinate(new Coordinate(0, y)).Y;
            }

            return y;
        }

        /// <summary>
        /// Responsible for converting backing value to a device coordinate value based on the <see cref="Core.ImageFormat.Resolution"/> of the image.
        /// </summary>
        protected static double PixelsPerUnit(double value, double pixelsPerUnit)
        {
            // Converts units to pixels. For example 2.5 units at 96 pixels per unit gives 240
            // pixels.
            return pixelsPerUnit * value;
        }

        /// <summary>
        /// Responsible for converting control value to a backing value based on the <see cref="Core.ImageFormat.Resolution"/> of the image.
        /// </summary>
        protected static double UnitsPerPixel(double value, double pixelsPerUnit)
        {
            // Converts pixels back to units. A pixelsPerUnit of zero yields infinity or NaN rather
            // than an exception.
            return value / pixelsPerUnit;
        }

        /// <summary>
        /// Responsible for transforming the given bounds to the given layer. The layer must be the starting layer to produce accurate result.
        /// </summary>
        /// <param name="bounds">The bounds to be tranformed.</param>
        /// <param name="layer">The layer to which the transform should adhere.</param>
        /// <returns>The transformed bounds.</returns>
        protected Area TransformBoundsToLayer(Area bounds, ImagingDrawLayer layer)
        {
            // Area is modified in place and returned. All four values are scaled to pixels first,
            // because the coordinate helpers below centre and offset using the already scaled
            // width and height.
            bounds.X = PixelsPerUnit(bounds.X, layer.Ppu);
            bounds.Y = PixelsPerUnit(bounds.Y, layer.Ppu);
            bounds.Width = PixelsPerUnit(bounds.Width, layer.Ppu);
            bounds.Height = PixelsPerUnit(bounds.Height, layer.Ppu);

            // Width and height are scaled only; the layer's coordinate system and coordinate
            // transform are applied to position alone.
            bounds.X = GetHorizontalCoordinate(bounds.X, layer.CoordinateSystem, layer.CoordinateTransform, bounds.Width);
            bounds.Y = GetVerticalCoordinate(bounds.Y, layer.CoordinateSystem, layer.CoordinateTransform, bounds.Height);

            return bounds;
        }

        #endregion Utilities

        #region Drawing

        /// <summary>
        /// Begins a new layer used for future draw calls. Since begun layers act as child nodes to layers begun before them, the more begun layers, the deeper the rendering will travel.
        /// </summary>
        /// <param name="layerCreationInfo">The information used to define what the layer signifies.</param>
        public abstract void BeginLayer(LayerInfo layerCreationInfo);

        /// <summary>
        /// Ends the most recently begun layer. Since ended layers act as child nodes to layers begun before them, ending a layer will essentially bring the rendering back to the rendering context of the layer before it.
        /// </summary>
        public abstract void EndLayer();

        /// <summary>
        /// Draws an image on the device within the given bounds using the current drawing layer information, origin, coordinate system, ppu, scale alignment, effect, etc.
        /// </summary>
        /// <param name="imageBrush">The image brush to draw.</param>
        /// <param name="bounds">The bounds in which to draw.</param>
        public abstract void DrawImage(ImageBrush imageBrush, Area bounds);

        /// <summary>
        /// Draws an ellipse on the device within the given bounds using the current drawing layer information, origin, coordinate system, ppu, effect, etc.
        /// </summary>
        /// <param name="fillBrush">The brush used to draw the interior of the ellipse.</param>
        /// <param name="strokeBrush">The brush used to draw the border of the ellipse.</param>
        /// <param name="strokeThickness">The thickness for the border of the ellipse.</param>
        /// <param name="bounds">The bounds in which to draw.</param>
        public abstract void DrawEllipse(Brush fillBrush, Brush strokeBrush, double strokeThickness, Area bounds);

        /// <summary>
        /// Draws a rectangle on the device within the given bounds using the current drawing layer information, origin, coordinate system, ppu, effect, etc.
        /// </summary>
        /// <param name="fillBrush">The brush used to draw the interior of the rectangle.</param>
        /// <param name="strokeBrush">The brush used to draw the border of the rectangle.</param>
        /// <param name="strokeThickness">The thickness for the border of the rectangle.</param>
        /// <param name="strokeRadius">The radius for the border of the rectangle.</param>
        /// <param name="innerBounds">The bounds within this rectangle's bounds in which to draw.</param>
        /// <param name="outerBounds">The bounds outside this rectangle's bounds to fill in any extra space resulting from a larger border thickness.</param>
        public abstract void DrawRectangle(Brush fillBrush, Brush strokeBrush, Spacing strokeThickness, CornerRadius strokeRadius, Area innerBounds, Area outerBounds);

        /// <summary>
        /// Draws text on the device within the given bounds using the current drawing layer information, origin, coordinate system, ppu, effect, etc.
        /// </summary>
        /// <param name="textBrush">The brush used to draw the text.</param>
        /// <param name="text">The value of the text.</param>
        /// <param name="bounds">The bounds in which to draw.</param>
        /// <param name="horizontalTextAlignment">The horizontal alignment of the text.</param>
        /// <param name="fontFamily">The font family used to draw the text.</param>
        /// <param name="fontSize">The font size used to draw the text.</param>
        /// <param name="isBold">Whether the text should be drawn bold.</param>
        /// <param name="isItalic">Whether the text should be drawn italicized.</param>
        /// <param name="isUnderlined">Whether the text should be drawn underlined.</param>
        public abstract void DrawText(Brush textBrush, string text, Area bounds, TextAlignment horizontalTextAlignment, string fontFamily, double fontSize, bool isBold, bool isItalic, bool isUnderlined);

        /// <summary>
        /// Draws an arc on the device within the given bounds using the current drawing layer information, origin, coordinate system, ppu, effect, etc.
        /// </summary>
        /// <param name="fillBrush">The brush used to draw the interior of the arc.</param>
        /// <param name="strokeBrush">The brush used to draw the border of the arc.</param>
        /// <param name="strokeThickness">The thickness for the border of the arc.</param>
        /// <param name="bounds">The bounds in which to draw.</param>
        public abstract void DrawArc(Brush fillBrush, Brush strokeBrush, double strokeThickness, Area bounds, double startAngle = 0, double rotationAngle = 0, double[] dashOffsets = null);

        /// <summary>
        /// Draws a line on the device from x1, y1 to x2, y2 using the current drawing layer information, origin, coordinate system, ppu, effect, etc.
        /// </summary>
        /// <param name="strokeBrush">The brush used to draw the line.</param>
        /// <param name="strokeThickness">The thickness of the line.</param>
        /// <param name="x1">The x origin of the line.</param>
        /// <param name="y1">The y origin of the line.</param>
        /// <param name="x2">The x termination of the line.</param>
        /// <param name="y2">The y termination of the line.</param>
        public abstract void DrawLine(Brush strokeBrush, double strokeThickness, double x1, double y1, double x2, double y2, LineCap startCap = LineCap.Default, LineCap endCap = LineCap.Default, double capScale = 1, double[] dashOffsets = null);

        /// <summary>
        /// Transforms an area by a provided transform.
        /// </summary>
        /// <param name="area">The bounds to transform.</param>
        /// <param name="transform">The transform to use.</param>
        /// <returns>The transformed bounds.</returns>
        public abstract Area TransformArea(Area area, Transform.Transform transform);

        #endregion Drawing

        #endregion IMethods

        #region ImagingDrawLayer

        /// <summary>
        /// A common class for drawing layers.
        /// </summary>
        public abstract class ImagingDrawLayer : IDisposable
        {
            /// <summary>
            /// Gets the bounding rectangle of the layer.
            /// </summary>
            /// <param name="childrenBounds">If true, combines the bounds of all children layers with the bounds of his.</param>
            /// <param name="applyTransform">If true, applies the layer's transform to the resulting rectangle.</param>
            /// <returns>The bounding rectangle.</returns>
            public abstract Area GetBounds(bool childrenBounds = true, bool applyTransform = true);

            /// <summary>
            /// Constructs an ImagingDrawLayer with its default setting.
            /// </summary>
            /// <param name="parentLayer">The parent layer of this layer.</param>
            protected ImagingDrawLayer(ImagingDrawLayer parentLayer = null)
            {
                // A new layer starts fully opaque. Ppu, the coordinate system and both transforms
                // keep their default values until they are set.
                Opacity = 1;
                ParentLayer = parentLayer;
                // The list of child layers always exists, so callers can add children and Dispose
                // can walk them without a null check.
                Layers = new List<ImagingDrawLayer>();
            }

            /// <summary>
            /// Release all resources used by this <see cref="ImagingDrawLayer"/> object.
            /// </summary>
            public void Dispose()
            {
                if (Effect != null)
                {
                    // The layer owns its effect, disposes it, and clears the reference so that a
                    // second Dispose call does not dispose it again.
                    Effect.Dispose();
                    Effect = null;
                }

                // Children are disposed recursively, but they stay in the list. A disposed layer
                // should not be drawn or measured again.
                foreach (var layer in Layers)
                {
                    layer.Dispose();
                }

                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Releases unmanaged and - optionally - managed resources.
            /// </summary>
            /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
            protected virtual void Dispose(bool disposing)
            {
            }

            /// <summary>
            /// Gets or sets the pixels per unit of the layer.
            /// </summary>
            public double Ppu { get; set; }

            /// <summary>
            /// Gets or sets the coordinate system of the layer.
            /// </summary>
            public CoordinateSystem CoordinateSystem { get; set; }

            /// <summary>
            /// Gets or sets the coordinate transform of the layer.
            /// </summary>
            public Transform.Transform CoordinateTransform { get; set; }

            /// <summary>
            /// Gets or sets the transform of the layer.
            /// </summary>
            public Transform.Transform Transform { get; set; }

            /// <summary>
            /// Gets or sets the effect of the layer.
            /// </summary>
            public IRuntimeEffect Effect { get; set; }

            /// <summary>
            /// Gets or sets the opacity of the layer.
            /// </summary>
            public double Opacity { get; set; }

            /// <summary>
            /// Gets the parent layer to this layer.
            /// </summary>
            public ImagingDrawLayer ParentLayer { get; }

            /// <summary>
            /// Gets the collection of this layer's children.
            /// </summary>
            public List<ImagingDrawLayer> Layers { get; }
        }

        #endregion ImagingDrawLayer
    }
}
