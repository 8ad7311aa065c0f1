/*
 * Describes an elliptical arc in the element's Width by Height box, swept from StartAngle through
 * RotationAngle degrees, with angles handled modulo 360. Measuring builds the tight box around the
 * swept curve from the two end points plus each axis extreme (0, 90, 180, 270) the sweep passes
 * through, then widens it by the stroke when one is set. Rendering passes the same angles, both
 * brushes and any dash offsets to the render device in one call.
 */
using System;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Model.Geometry
{
    /// <summary>
    /// A parametric arc.
    /// </summary>
    /// <seealso cref="Renlerio.Imaging.Lib.Model.Geometry.Shape" />
    [Serializable]
    public class Arc : Shape
    {
        #region Properties

        /// <summary>
        /// Registered with no metadata, so unlike ImagingElement's size properties it carries no
        /// affects-measure or affects-render flags; the same holds for the two below.
        /// </summary>
        public static readonly ImagingProperty StartAngleProperty = ImagingProperty.Register("StartAngle", typeof(Double), typeof(Arc), defaultValue: (Double)0,
                                                                                             metadata: null);

        public static readonly ImagingProperty RotationAngleProperty = ImagingProperty.Register("RotationAngle", typeof(Double), typeof(Arc), defaultValue: (Double)0,
                                                                                                metadata: null);

        public static readonly ImagingProperty DashOffsetsProperty = ImagingProperty.Register("DashOffsets", typeof(Double[]), typeof(Arc), defaultValue: null,
                                                                                              metadata: null);

        public Double StartAngle
        {
            get { return (Double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public Double RotationAngle
        {
            get { return (Double)GetValue(RotationAngleProperty); }
            set { SetValue(RotationAngleProperty, value); }
        }

        public Double[] DashOffsets
        {
            get { return (Double[])GetValue(DashOffsetsProperty); }
            set { SetValue(DashOffsetsProperty, value); }
        }

        #endregion
        #region Lifecycle
        
        /// <summary>
        /// Creates a new arc object.
        /// </summary>
        public Arc()
        { }

        /// <summary>
        /// Creates a new arc object
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="startAngle">The start angle.</param>
        /// <param name="rotationAngle">The rotation angle.</param>
        public Arc(Double width, Double height, Double startAngle, Double rotationAngle) : base(width, height)
        {
            StartAngle = startAngle;
            RotationAngle = rotationAngle;
        }

        #endregion

        /// <summary>
        /// Base OnRender is not called, so ImagingElement's background rectangle is not drawn;
        /// Background goes to DrawArc instead.
        /// </summary>
        protected override void OnRender(RenderDevice device)
        {
            device.DrawArc(Background, Stroke, StrokeThickness, Bounds, StartAngle, RotationAngle, DashOffsets);
        }

        public override Extent MeasureOverride(Extent availableSize)
        {
            // An unset (NaN) Width or Height gives a zero radius on that axis.
            Double radiusX = !Double.IsNaN(Width) ? (Width * 0.5) : 0.0;
            Double radiusY = !Double.IsNaN(Height) ? (Height * 0.5) : 0.0;
            // The center sits one radius in from the visual offset, so the box spans VisualOffsetX
            // to VisualOffsetX + Width.
            Double centerX = VisualOffsetX + radiusX;
            Double centerY = VisualOffsetY + radiusY;

            var startPos = ImagingUtil.GetParametricEllipsePosition(StartAngle, centerX, centerY, radiusX, radiusY);
            var endPos = ImagingUtil.GetParametricEllipsePosition(StartAngle + RotationAngle, centerX, centerY, radiusX, radiusY);

            Double xmin = Math.Min(startPos.X, endPos.X);
            Double ymin = Math.Min(startPos.Y, endPos.Y);
            Double xmax = Math.Max(startPos.X, endPos.X);
            Double ymax = Math.Max(startPos.Y, endPos.Y);

            Area rect = new Area(xmin, ymin, xmax - xmin, ymax - ymin);

            // Flat parts of the ellipse
            for (int theta = 0; theta < 360; theta += 90)
            {
                // Only axis extremes strictly inside the sweep are added: with StartAngle 45 and
                // RotationAngle 90, theta 90 gives 90 - 45 = 45, inside (0, 90), so the point at
                // 90 widens the box while 0, 180 and 270 do not.
                if (angleInRange(theta))
                {
                    var subpos = ImagingUtil.GetParametricEllipsePosition(theta, centerX, centerY, radiusX, radiusY);
                    rect.Union(subpos.X, subpos.Y);
                }
            }

            // Without a stroke the bare curve box is returned.
            if (Stroke != null)
                rect.Inflate(StrokeThickness, StrokeThickness);

            return rect.Extent;
        }

        /// <summary>
        /// Turns angle into an offset from StartAngle in [0, 360): for StartAngle 300 and angle 0,
        /// 0 - 300 = -300, then (-300 + 360) % 360 = 60. The + 360 is needed because C# % keeps the
        /// dividend's sign. An offset of 0 is excluded, and a RotationAngle of 0 or less never
        /// matches.
        /// </summary>
        private Boolean angleInRange(Double angle)
        {
            angle %= 360;
            Double start = StartAngle % 360;
            angle -= start;
            angle = (angle + 360) % 360;

            if (angle > 0 && angle < RotationAngle)
                return true;
            else
                return false;
        }
    }
}
