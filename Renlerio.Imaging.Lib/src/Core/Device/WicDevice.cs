/*
 * Renders drawing calls into a WPF visual tree and encodes it as an image. BeginLayer pushes a
 * WicDrawLayer whose ContainerVisual nests inside its parent's visual. Each Draw method builds one
 * DrawingVisual in the current layer and records its pixel bounds. EndLayer then puts opacity,
 * transform and effect on the layer's visual and returns to the enclosing layer. Width, Height and
 * saving all start from getCanvas. SaveToStream gathers the root visuals under one translated
 * container, renders them to a premultiplied 32-bit bitmap, crops the result and encodes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Renlerio.Imaging.Lib.Core.Effect.Runtime;
using Renlerio.Imaging.Lib.Model;
using WpfBrush = System.Windows.Media.Brush;
using WpfTransform = System.Windows.Media.Transform;

namespace Renlerio.Imaging.Lib.Core.Device
{
    /// <summary>
    /// Render device on WPF (Windows Imaging Component). Each layer is a container visual carrying
    /// its opacity, transform and pixel-shader effect; each draw call adds a drawing visual to the
    /// current layer, so drawing order is kept. Saving renders the visual tree into a bitmap of
    /// the first layer's Width/Height, or else of the bounds of everything drawn.
    /// </summary>
    public class WicDevice : RenderDevice
    {
        /// <summary>
        /// Top-level layers in the order they were begun. SaveToVisual reparents their visuals
        /// under one root, and Clear disposes them.
        /// </summary>
        private readonly List<WicDrawLayer> _rootLayers = new List<WicDrawLayer>();
        /// <summary>
        /// The innermost open layer, or null when none is open. EndLayer moves it back to the
        /// enclosing layer.
        /// </summary>
        private WicDrawLayer _currentLayer;

        #region Properties

        /// <summary>
        /// Canvas size in pixels, rounded up, so a canvas 10.2 wide reports 11. With nothing drawn
        /// and no sized first layer, getCanvas gives a 1 by 1 rect.
        /// </summary>
        public override int Width => (int)Math.Ceiling(getCanvas().Width);

        public override int Height => (int)Math.Ceiling(getCanvas().Height);

        /// <summary>
        /// With no open layer, the Current properties fall back to neutral values: 1 pixel per
        /// unit, the default coordinate system, no transforms or effect, and full opacity.
        /// </summary>
        public override double CurrentPixelsPerUnit => _currentLayer?.Ppu ?? 1.0;

        public override CoordinateSystem CurrentCoordinateSystem => _currentLayer?.CoordinateSystem ?? CoordinateSystem.Default;

        public override Transform.Transform CurrentCoordinateTransform => _currentLayer?.CoordinateTransform;

        public override Transform.Transform CurrentTransform => _currentLayer?.Transform;

        public override IRuntimeEffect CurrentEffect => _currentLayer?.Effect;

        public override double CurrentOpacity => _currentLayer?.Opacity ?? 1.0;

        public override bool HasLayer => _currentLayer != null;

        #endregion

        public override RenderDevice CreateNew()
        {
            return new WicDevice();
        }

        public override void Clear()
        {
            // Every root layer is disposed and forgotten, and any open layer is dropped, before
            // the base class clears its own state.
            foreach (var layer in _rootLayers)
                layer.Dispose();
            _rootLayers.Clear();
            _currentLayer = null;
            base.Clear();
        }

        #region Layers

        public override void BeginLayer(LayerInfo layerCreationInfo)
        {
            var parent = _currentLayer;
            // Pixels per unit, coordinate system and coordinate transform are inherited from the
            // parent when the info leaves them null. Transform, effect, opacity and size are
            // always taken from the info alone. A child begun with PixelsPerUnit null under a
            // parent at 2 therefore also draws at 2.
            var layer = new WicDrawLayer(parent)
            {
                Ppu = layerCreationInfo.PixelsPerUnit ?? parent?.Ppu ?? 1.0,
                CoordinateSystem = layerCreationInfo.CoordinateSystem ?? parent?.CoordinateSystem ?? CoordinateSystem.Default,
                CoordinateTransform = layerCreationInfo.CoordinateTransform ?? parent?.CoordinateTransform,
                Transform = layerCreationInfo.Transform,
                Effect = layerCreationInfo.Effect,
                Opacity = layerCreationInfo.Opacity,
                LayerWidth = layerCreationInfo.Width,
                LayerHeight = layerCreationInfo.Height
            };

            // A root layer only joins _rootLayers. A child joins both its parent's layer list,
            // which is used for bounds, and its parent's visual, which is used for rendering.
            if (parent == null)
                _rootLayers.Add(layer);
            else
            {
                parent.Layers.Add(layer);
                parent.Visual.Children.Add(layer.Visual);
            }

            _currentLayer = layer;
        }

        /// <summary>
        /// Closing a layer fixes its opacity, transform and effect on its visual.
        /// </summary>
        public override void EndLayer()
        {
            var layer = _currentLayer ?? throw new InvalidOperationException("EndLayer called without a matching BeginLayer.");
            var visual = layer.Visual;
            // Opacity and transform are set on the visual only here, so none of the drawing done
            // while the layer was open is affected by them.
            visual.Opacity = layer.Opacity;

            // These bounds include child layers with their transforms but leave out this layer's
            // own transform, since that is the transform being built. Rotation and scale centres
            // are measured against this box.
            var contentBounds = layer.GetBounds(true, false);
            if (layer.Transform != null)
                visual.Transform = ToWpfTransform(layer.Transform, contentBounds.ToRect(), layer.Ppu);

            // The effect is attached only when it is a WicRuntimeEffect and its Render call
            // succeeds. Otherwise the layer is shown without it.
            if (layer.Effect is WicRuntimeEffect effect && effect.Render(this, layer, contentBounds))
                visual.Effect = effect;

            _currentLayer = (WicDrawLayer)layer.ParentLayer;
        }

        /// <summary>
        /// With no open layer, a default root layer is created and closed at once, then drawn into.
        /// Each such call makes a new root layer, already closed with the settings of an empty
        /// LayerInfo.
        /// </summary>
        private WicDrawLayer layerForDrawing()
        {
            if (_currentLayer == null)
            {
                BeginLayer(new LayerInfo());
                var layer = _currentLayer;
                EndLayer();
                return layer;
            }
            return _currentLayer;
        }

        private Rect toPixels(Area bounds, WicDrawLayer layer)
        {
            // Maps unit coordinates into the layer's pixel space through the base class's
            // TransformBoundsToLayer.
            return TransformBoundsToLayer(bounds, layer).ToRect();
        }

        /// <summary>
        /// Each call becomes its own DrawingVisual appended to the layer, so later calls paint over
        /// earlier ones. The bounds passed here feed canvas and effect sizing, so they must cover
        /// everything the drawing touches, strokes and caps included.
        /// </summary>
        private void draw(WicDrawLayer layer, Rect bounds, Action<DrawingContext> drawing)
        {
            var visual = new DrawingVisual();
            // The drawing context is closed by the using block before the visual is attached,
            // which commits the drawn content.
            using (var dc = visual.RenderOpen())
                drawing(dc);
            layer.Visual.Children.Add(visual);
            layer.AddBounds(bounds);
        }

        #endregion

        #region Drawing

        public override void DrawImage(ImageBrush imageBrush, Area bounds)
        {
            // Nothing is drawn without a loaded bitmap or with empty bounds.
            if (imageBrush?.Source?.Bitmap == null || bounds.IsEmpty)
                return;

            var layer = layerForDrawing();
            var rect = toPixels(bounds, layer);
            // The brush viewport is the same pixel rect the rectangle fills, so the image is laid
            // out relative to the shape.
            var brush = GetBrush(imageBrush, TransformBoundsToLayer(bounds, layer));
            draw(layer, rect, dc => dc.DrawRectangle(brush, null, rect));
        }

        public override void DrawEllipse(Brush fillBrush, Brush strokeBrush, double strokeThickness, Area bounds)
        {
            if (bounds.IsEmpty)
                return;

            var layer = layerForDrawing();
            var rect = toPixels(bounds, layer);
            // Stroke thickness is given in units. At 2 pixels per unit, a thickness of 1.5 becomes
            // 3 pixels.
            var thickness = strokeThickness * layer.Ppu;
            var pen = strokeBrush == null || thickness <= 0 ? null : new Pen(ToWpfBrush(strokeBrush, rect), thickness);
            var inner = rect;
            // WPF centres a pen on the outline, so the ellipse shrinks by half the pen width to
            // keep the stroke inside rect. A 100 by 60 rect with a 4 pixel pen gives radii 48 and
            // 28.
            if (pen != null)
                inner.Inflate(-thickness / 2, -thickness / 2);
            draw(layer, rect, dc => dc.DrawEllipse(ToWpfBrush(fillBrush, rect), pen, new Point(inner.X + inner.Width / 2, inner.Y + inner.Height / 2), inner.Width / 2, inner.Height / 2));
        }

        public override void DrawRectangle(Brush fillBrush, Brush strokeBrush, Spacing strokeThickness, CornerRadius strokeRadius, Area innerBounds, Area outerBounds)
        {
            if (outerBounds.IsEmpty || (fillBrush == null && strokeBrush == null))
                return;

            var layer = layerForDrawing();
            var outer = toPixels(outerBounds, layer);
            var inner = innerBounds.IsEmpty ? Rect.Empty : toPixels(innerBounds, layer);
            var ppu = layer.Ppu;
            // A border needs both a brush and a non-empty thickness.
            var hasBorder = strokeBrush != null && strokeThickness != Spacing.Empty;
            // Only one corner radius is used: the largest of the four, in pixels. The inner radius
            // subtracts the largest side thickness and is clamped at zero, so radius 8 with
            // thickness 3 at 1 ppu gives an outer radius of 8 and an inner radius of 5.
            var radius = Math.Max(Math.Max(strokeRadius.TopLeft, strokeRadius.TopRight), Math.Max(strokeRadius.BottomRight, strokeRadius.BottomLeft)) * ppu;
            var innerRadius = Math.Max(0, radius - Math.Max(Math.Max(strokeThickness.Left, strokeThickness.Top), Math.Max(strokeThickness.Right, strokeThickness.Bottom)) * ppu);

            draw(layer, outer, dc =>
            {
                if (fillBrush != null)
                {
                    // With a border, the fill covers only the inner rect, so a translucent fill
                    // does not show through under the border band.
                    var fillRect = hasBorder && !inner.IsEmpty ? inner : outer;
                    var fillRadius = hasBorder ? innerRadius : radius;
                    dc.DrawRoundedRectangle(ToWpfBrush(fillBrush, outer), null, fillRect, fillRadius, fillRadius);
                }
                if (hasBorder)
                {
                    // The border is filled as the outer rounded rect minus the inner one, which
                    // lets each side have its own thickness. Without an inner rect, the whole
                    // outer shape is filled with the stroke brush.
                    Geometry band = new RectangleGeometry(outer, radius, radius);
                    if (!inner.IsEmpty)
                        band = new CombinedGeometry(GeometryCombineMode.Exclude, band, new RectangleGeometry(inner, innerRadius, innerRadius));
                    dc.DrawGeometry(ToWpfBrush(strokeBrush, outer), null, band);
                }
            });
        }

        public override void DrawText(Brush textBrush, string text, Area bounds, TextAlignment horizontalTextAlignment, string fontFamily, double fontSize, bool isBold, bool isItalic, bool isUnderlined)
        {
            if (string.IsNullOrEmpty(text) || textBrush == null || bounds.IsEmpty)
                return;

            var layer = layerForDrawing();
            var rect = toPixels(bounds, layer);
            // A default family is used when none is given.
            var typeface = new Typeface(new FontFamily(string.IsNullOrEmpty(fontFamily) ? "Segoe UI" : fontFamily),
                isItalic ? FontStyles.Italic : FontStyles.Normal, isBold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
            // Font size is scaled by pixels per unit and kept at least 1. Text wraps at the rect
            // width, and any alignment other than Center or Right becomes Left.
            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
                Math.Max(1, fontSize * layer.Ppu), ToWpfBrush(textBrush, rect), 1.0)
            {
                MaxTextWidth = Math.Max(1, rect.Width),
                TextAlignment = horizontalTextAlignment == TextAlignment.Center ? System.Windows.TextAlignment.Center
                    : horizontalTextAlignment == TextAlignment.Right ? System.Windows.TextAlignment.Right : System.Windows.TextAlignment.Left
            };
            if (isUnderlined)
                formattedText.SetTextDecorations(TextDecorations.Underline);

            draw(layer, rect, dc =>
            {
                // Text that wraps or overflows past the rect is clipped to it. The push is matched
                // by the Pop below.
                dc.PushClip(new RectangleGeometry(rect));
                dc.DrawText(formattedText, rect.TopLeft);
                dc.Pop();
            });
        }

        /// <summary>
        /// As on the GDI device, the bounds are the box of the swept part of the ellipse.
        /// </summary>
        public override void DrawArc(Brush fillBrush, Brush strokeBrush, double strokeThickness, Area bounds, double startAngle = 0, double rotationAngle = 0, double[] dashOffsets = null)
        {
            // A zero sweep draws nothing.
            if (bounds.IsEmpty || rotationAngle == 0)
                return;

            var layer = layerForDrawing();
            // With a stroke, the box shrinks by the full thickness in units on every side before
            // conversion to pixels.
            if (strokeBrush != null)
                bounds.Inflate(-strokeThickness, -strokeThickness);
            var box = toPixels(bounds, layer);
            // GdiDevice.ArcEllipse gives the ellipse rect whose arc is drawn, and the centre and
            // radii are taken from it.
            var ellipse = GdiDevice.ArcEllipse(new System.Drawing.RectangleF((float)box.X, (float)box.Y, (float)box.Width, (float)box.Height), startAngle, rotationAngle);
            double rx = ellipse.Width / 2, ry = ellipse.Height / 2, cx = ellipse.X + rx, cy = ellipse.Y + ry;
            Point at(double angle)
            {
                // The polar angle is turned into the parametric one, as GDI+ arcs do.
                var t = Math.Atan2(rx * Math.Sin(angle * Math.PI / 180), ry * Math.Cos(angle * Math.PI / 180));
                // An angle of 0 gives the point (cx + rx, cy). An angle of 90 gives (cx, cy + ry),
                // which lies below the centre because y grows downward.
                return new Point(cx + rx * Math.Cos(t), cy + ry * Math.Sin(t));
            }

            var figure = new PathFigure { StartPoint = at(startAngle) };
            // The large-arc flag is set for sweeps over 180 degrees, and positive sweeps run
            // clockwise on screen.
            figure.Segments.Add(new ArcSegment(at(startAngle + rotationAngle), new Size(rx, ry), 0, Math.Abs(rotationAngle) > 180,
                rotationAngle > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
            var outline = new PathGeometry(new[] { figure });
            // The fill shape is a pie. It runs from the centre to the arc start, follows a copy of
            // the same arc, and closes back to the centre.
            var pie = new PathGeometry(new[] { new PathFigure(new Point(cx, cy), new PathSegment[] { new LineSegment(figure.StartPoint, true), figure.Segments[0].Clone() }, true) });

            var thickness = strokeThickness * layer.Ppu;
            var pen = strokeBrush == null || thickness <= 0 ? null : new Pen(ToWpfBrush(strokeBrush, box), thickness);
            // Only positive dash entries are kept. WPF measures dash lengths in multiples of the
            // pen thickness.
            if (pen != null && dashOffsets != null && dashOffsets.Any(x => x > 0))
                pen.DashStyle = new DashStyle(dashOffsets.Where(x => x > 0), 0);

            var drawBounds = box;
            // The recorded bounds grow by the full thickness on each side so that the stroke is
            // counted.
            drawBounds.Inflate(thickness, thickness);
            draw(layer, drawBounds, dc =>
            {
                if (fillBrush != null)
                    dc.DrawGeometry(ToWpfBrush(fillBrush, new Rect(ellipse.X, ellipse.Y, ellipse.Width, ellipse.Height)), null, pie);
                if (pen != null)
                    dc.DrawGeometry(null, pen, outline);
            });
        }

        public override void DrawLine(Brush strokeBrush, double strokeThickness, double x1, double y1, double x2, double y2, LineCap startCap = LineCap.Default, LineCap endCap = LineCap.Default, double capScale = 1, double[] dashOffsets = null)
        {
            if (strokeBrush == null || strokeThickness <= 0)
                return;

            var layer = layerForDrawing();
            // Each endpoint is mapped as a zero-size area, whose top-left corner is the point in
            // pixels.
            var p1 = toPixels(new Area(x1, y1, 0, 0), layer).TopLeft;
            var p2 = toPixels(new Area(x2, y2, 0, 0), layer).TopLeft;
            var box = new Rect(p1, p2);
            var thickness = strokeThickness * layer.Ppu;
            var pen = new Pen(ToWpfBrush(strokeBrush, box), thickness)
            {
                StartLineCap = startCap == LineCap.Point ? PenLineCap.Triangle : PenLineCap.Flat,
                EndLineCap = endCap == LineCap.Point ? PenLineCap.Triangle : PenLineCap.Flat
            };
            if (dashOffsets != null && dashOffsets.Any(x => x > 0))
                pen.DashStyle = new DashStyle(dashOffsets.Where(x => x > 0), 0);

            // Arrow heads are three pen widths long, times capScale when it is positive, so a 2
            // pixel pen with scale 1.5 gives a 9 pixel head. The box grows by this length so that
            // the heads fall inside the recorded bounds.
            var capLength = thickness * 3 * (capScale <= 0 ? 1 : capScale);
            box.Inflate(capLength, capLength);
            draw(layer, box, dc =>
            {
                dc.DrawLine(pen, p1, p2);
                if (startCap == LineCap.Arrow)
                    dc.DrawGeometry(pen.Brush, null, arrowHead(p2, p1, capLength));
                if (endCap == LineCap.Arrow)
                    dc.DrawGeometry(pen.Brush, null, arrowHead(p1, p2, capLength));
            });
        }

        /// <summary>
        /// Builds a triangle with its point at tip and a base as wide as the head is long, centred
        /// on the line length pixels back from the tip. For a zero-length line the direction stays
        /// zero and the triangle collapses to a point.
        /// </summary>
        private static Geometry arrowHead(Point from, Point tip, double length)
        {
            var direction = tip - from;
            if (direction.Length > 0)
                direction.Normalize();
            var normal = new Vector(-direction.Y, direction.X);
            var baseCenter = tip - direction * length;
            var figure = new PathFigure(tip, new PathSegment[]
            {
                new LineSegment(baseCenter + normal * length / 2, true),
                new LineSegment(baseCenter - normal * length / 2, true)
            }, true);
            return new PathGeometry(new[] { figure });
        }

        public override Area TransformArea(Area area, Transform.Transform transform)
        {
            // Returns the bounding box of the area after the transform. The box stays in the
            // area's own units because ppu is 1 here.
            if (transform == null)
                return area;
            var rect = area.ToRect();
            return Area.FromRect(ToWpfTransform(transform, rect, 1.0).TransformBounds(rect));
        }

        #endregion

        #region Save

        private Rect getCanvas()
        {
            // When the first root layer has both Width and Height set, the canvas is that size
            // from the origin, in that layer's pixels. Otherwise the canvas is the union of all
            // root layers' transformed bounds, which may start away from the origin, or 1 by 1
            // when nothing was drawn.
            var first = _rootLayers.FirstOrDefault();
            if (first != null && !double.IsNaN(first.LayerWidth) && !double.IsNaN(first.LayerHeight))
                return toPixels(new Area(0, 0, first.LayerWidth, first.LayerHeight), first);

            var bounds = Rect.Empty;
            foreach (var layer in _rootLayers)
                bounds.Union(layer.GetBounds().ToRect());
            return bounds.IsEmpty ? new Rect(0, 0, 1, 1) : bounds;
        }

        /// <summary>
        /// The visual tree of everything drawn, moved so the canvas starts at the origin.
        /// </summary>
        public ContainerVisual SaveToVisual(out Area renderSize)
        {
            var canvas = getCanvas();
            // Translating by the canvas origin puts the content at canvas.X, canvas.Y at pixel 0,0
            // of the output.
            var root = new ContainerVisual { Transform = new TranslateTransform(-canvas.X, -canvas.Y) };
            foreach (var layer in _rootLayers)
            {
                // A WPF visual can have only one parent, so layers attached to an earlier root are
                // detached before being added to the new one.
                if (layer.Visual.Parent is ContainerVisual previous)
                    previous.Children.Remove(layer.Visual);
                root.Children.Add(layer.Visual);
            }
            renderSize = Area.FromRect(canvas);
            return root;
        }

        protected override DeviceSaveResult SaveToStream(Stream saveStream, DeviceImageFormat format, DeviceSaveOptions saveOptions)
        {
            var visual = SaveToVisual(out var canvasArea);
            // The bitmap size is the canvas rounded up and kept at least 1 by 1.
            int width = Math.Max(1, (int)Math.Ceiling(canvasArea.Width)), height = Math.Max(1, (int)Math.Ceiling(canvasArea.Height));
            var bitmap = new RenderTargetBitmap(width, height, DefaultDpi, DefaultDpi, PixelFormats.Pbgra32);
            // JPEG and BMP get a white backdrop rendered first, so transparent areas come out
            // white in these formats.
            if (format == DeviceImageFormat.Jpeg || format == DeviceImageFormat.Bmp)
            {
                var background = new DrawingVisual();
                using (var dc = background.RenderOpen())
                    dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                bitmap.Render(background);
            }
            bitmap.Render(visual);

            var crop = new Int32Rect(0, 0, width, height);
            if (!saveOptions.CropArea.IsEmpty)
            {
                var root = _rootLayers.FirstOrDefault();
                // The crop area is given in units and is mapped through the first root layer. It
                // is then moved into bitmap space and clipped to the bitmap, and a crop that
                // misses the bitmap leaves the full frame.
                var area = root != null ? toPixels(saveOptions.CropArea, root) : saveOptions.CropArea.ToRect();
                area.Offset(-canvasArea.X, -canvasArea.Y);
                area.Intersect(new Rect(0, 0, width, height));
                if (!area.IsEmpty)
                    crop = new Int32Rect((int)area.X, (int)area.Y, Math.Max(1, (int)area.Width), Math.Max(1, (int)area.Height));
            }

            // Smart crop searches only inside the crop chosen so far.
            if (saveOptions.CropMode == RenderCropMode.SmartCrop)
                crop = smartCrop(bitmap, crop, saveOptions.SmartCropThreshold);

            var encoder = createEncoder(format);
            encoder.Frames.Add(BitmapFrame.Create(new CroppedBitmap(bitmap, crop)));
            encoder.Save(saveStream);
            // The result reports the crop rect in bitmap pixels.
            return new DeviceSaveResult(crop.X, crop.Y, crop.Width, crop.Height);
        }

        private static Int32Rect smartCrop(BitmapSource bitmap, Int32Rect area, double threshold)
        {
            // A threshold up to 1 is a fraction of 255, so 0.5 keeps pixels with alpha above
            // 127.5. Larger thresholds are taken as alpha values directly.
            var limit = threshold <= 1 ? threshold * 255 : threshold;
            int stride = bitmap.PixelWidth * 4;
            var pixels = new byte[stride * bitmap.PixelHeight];
            bitmap.CopyPixels(pixels, stride, 0);
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int y = area.Y; y < area.Y + area.Height; y++)
            {
                for (int x = area.X; x < area.X + area.Width; x++)
                {
                    // Pbgra32 stores four bytes per pixel with alpha last, at offset 3.
                    if (pixels[y * stride + x * 4 + 3] > limit)
                    {
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                        top = Math.Min(top, y);
                        bottom = Math.Max(bottom, y);
                    }
                }
            }
            // Returns the tightest rect around the pixels above the limit. With no such pixel, it
            // returns a 1 by 1 rect at the area's corner.
            return right < 0 ? new Int32Rect(area.X, area.Y, 1, 1) : new Int32Rect(left, top, right - left + 1, bottom - top + 1);
        }

        private static BitmapEncoder createEncoder(DeviceImageFormat format)
        {
            // Each supported format maps to its WPF encoder, and any other format throws.
            switch (format)
            {
                case DeviceImageFormat.Png: return new PngBitmapEncoder();
                case DeviceImageFormat.Jpeg: return new JpegBitmapEncoder();
                case DeviceImageFormat.Bmp: return new BmpBitmapEncoder();
                case DeviceImageFormat.Gif: return new GifBitmapEncoder();
                case DeviceImageFormat.Tiff: return new TiffBitmapEncoder();
            }
            throw new ArgumentException("Unsupported image format: " + format, nameof(format));
        }

        #endregion

        #region Brushes and transforms

        /// <summary>
        /// A WPF brush painting the image over the given pixel area with the brush's stretch,
        /// alignment, tiling and image transform; null when the image can't be loaded.
        /// </summary>
        public WpfBrush GetBrush(ImageBrush imageBrush, Area renderArea)
        {
            var bitmap = imageBrush?.Source?.Bitmap;
            if (bitmap == null)
                return null;

            // Stretch and tile modes are mapped to the WPF enums by member name, so their names
            // must match. Any alignment other than Left/Right or Top/Bottom centres the image.
            var brush = new System.Windows.Media.ImageBrush(bitmap)
            {
                Opacity = imageBrush.Opacity,
                Stretch = (Stretch)Enum.Parse(typeof(Stretch), imageBrush.StretchMode.ToString()),
                AlignmentX = imageBrush.ImageHorizontalAlignment == HorizontalAlignment.Right ? AlignmentX.Right
                    : imageBrush.ImageHorizontalAlignment == HorizontalAlignment.Left ? AlignmentX.Left : AlignmentX.Center,
                AlignmentY = imageBrush.ImageVerticalAlignment == VerticalAlignment.Bottom ? AlignmentY.Bottom
                    : imageBrush.ImageVerticalAlignment == VerticalAlignment.Top ? AlignmentY.Top : AlignmentY.Center,
                TileMode = (System.Windows.Media.TileMode)Enum.Parse(typeof(System.Windows.Media.TileMode), imageBrush.TileMode.ToString()),
                ViewportUnits = BrushMappingMode.Absolute,
                Viewport = renderArea.ToRect()
            };
            if (imageBrush.ImageTransform != null)
                brush.RelativeTransform = ToWpfTransform(imageBrush.ImageTransform, new Rect(0, 0, 1, 1), 1.0);
            return brush;
        }

        private WpfBrush ToWpfBrush(Brush brush, Rect bounds)
        {
            switch (brush)
            {
                case null:
                    return null;
                case SolidBrush solid:
                    return new SolidColorBrush(toWpfColor(solid.Color)) { Opacity = solid.Opacity };
                case LinearGradientBrush linear:
                    // Gradient points are passed as given under WPF's default relative mapping, so
                    // they are fractions of the painted shape's box.
                    return new System.Windows.Media.LinearGradientBrush(toStops(linear), new Point(linear.StartPointX, linear.StartPointY), new Point(linear.EndPointX, linear.EndPointY)) { Opacity = linear.Opacity };
                case RadialGradientBrush radial:
                    return new System.Windows.Media.RadialGradientBrush(toStops(radial))
                    {
                        Center = new Point(radial.CenterX, radial.CenterY),
                        GradientOrigin = new Point(radial.CenterX, radial.CenterY),
                        Opacity = radial.Opacity
                    };
                case ImageBrush imageBrush:
                    return GetBrush(imageBrush, Area.FromRect(bounds));
            }
            // Any other brush type throws.
            throw new NotSupportedException("Brush type " + brush.GetType().Name + " is not supported by " + nameof(WicDevice) + ".");
        }

        private static System.Windows.Media.Color toWpfColor(Color color)
        {
            // A null color becomes transparent.
            return color == null ? System.Windows.Media.Colors.Transparent : System.Windows.Media.Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        }

        private static GradientStopCollection toStops(GradientBrush brush)
        {
            return new GradientStopCollection(brush.GradientStops.Select(s => new System.Windows.Media.GradientStop(toWpfColor(s.Color), s.Offset)));
        }

        /// <summary>
        /// As on the GDI device: rotation and scale centres are fractions of the content bounds,
        /// translation offsets are units.
        /// </summary>
        internal static WpfTransform ToWpfTransform(Transform.Transform transform, Rect bounds, double ppu)
        {
            // Translation is scaled by ppu, while rotation and scale centres are fractions of
            // bounds. A rotation centred at 0.5,0.5 on a rect at 10,10 sized 100 by 50 turns about
            // the point 60,35.
            switch (transform)
            {
                case Transform.TranslateTransform translate:
                    return new TranslateTransform(translate.OffsetX * ppu, translate.OffsetY * ppu);
                case Transform.RotateTransform rotate:
                    return new RotateTransform(rotate.Angle, bounds.X + rotate.CenterX * bounds.Width, bounds.Y + rotate.CenterY * bounds.Height);
                case Transform.ScaleTransform scale:
                    return new ScaleTransform(scale.ScaleX, scale.ScaleY, bounds.X + scale.CenterX * bounds.Width, bounds.Y + scale.CenterY * bounds.Height);
                case Transform.CompositeTransform composite:
                {
                    var group = new TransformGroup();
                    var current = bounds;
                    // Each child's centres are measured against the bounds left by the children
                    // before it, so the order of children changes the result.
                    foreach (var child in composite.Children)
                    {
                        var wpfChild = ToWpfTransform(child, current, ppu);
                        group.Children.Add(wpfChild);
                        current = wpfChild.TransformBounds(current);
                    }
                    return group;
                }
            }
            // Any other transform type is applied through its own TransformArea in units. The
            // resulting box is then reproduced by moving bounds to the origin, scaling to the new
            // size and moving to the new position. A 100 by 50 box at 1 ppu that becomes 200 by 50
            // at 0,0 gets a scale of 2,1 and a final move to 0,0.
            var area = transform.TransformArea(new Area(bounds.X / ppu, bounds.Y / ppu, bounds.Width / ppu, bounds.Height / ppu));
            var result = new TransformGroup();
            result.Children.Add(new TranslateTransform(-bounds.X, -bounds.Y));
            // Zero-width or zero-height bounds skip the scale, which avoids dividing by zero and
            // leaves only the moves.
            if (bounds.Width > 0 && bounds.Height > 0)
                result.Children.Add(new ScaleTransform(area.Width * ppu / bounds.Width, area.Height * ppu / bounds.Height));
            result.Children.Add(new TranslateTransform(area.X * ppu, area.Y * ppu));
            return result;
        }

        #endregion

        #region WicDrawLayer

        /// <summary>
        /// A layer as a container visual, with the pixel bounds of what was drawn into it.
        /// </summary>
        public class WicDrawLayer : ImagingDrawLayer
        {
            /// <summary>
            /// Union of this layer's own drawings in pixels, before any transform. It starts empty.
            /// </summary>
            private Rect _drawBounds = Rect.Empty;

            public WicDrawLayer(WicDrawLayer parentLayer = null) : base(parentLayer)
            {
            }

            public ContainerVisual Visual { get; } = new ContainerVisual();

            /// <summary>
            /// NaN means unsized. getCanvas reads these only on the first root layer.
            /// </summary>
            public double LayerWidth { get; set; } = double.NaN;

            public double LayerHeight { get; set; } = double.NaN;

            internal void AddBounds(Rect bounds)
            {
                _drawBounds.Union(bounds);
            }

            /// <summary>
            /// Combines this layer's own drawings with each child's transformed bounds, then
            /// applies this layer's transform on request. EndLayer asks without the transform,
            /// while parents and getCanvas ask with it. An empty result becomes Area.Empty.
            /// </summary>
            public override Area GetBounds(bool childrenBounds = true, bool applyTransform = true)
            {
                var bounds = _drawBounds;
                if (childrenBounds)
                {
                    foreach (var layer in Layers)
                    {
                        var childBounds = layer.GetBounds(true, true);
                        if (!childBounds.IsEmpty)
                            bounds.Union(childBounds.ToRect());
                    }
                }
                if (bounds.IsEmpty)
                    return Area.Empty;
                if (applyTransform && Transform != null)
                    bounds = ToWpfTransform(Transform, bounds, Ppu).TransformBounds(bounds);
                return Area.FromRect(bounds);
            }
        }

        #endregion
    }
}
