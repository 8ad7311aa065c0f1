/*
 * Adds a stroke brush and a stroke thickness to the base element for concrete shapes such as Arc,
 * which reads both when measuring and drawing. Both are registered without metadata flags; Stroke
 * defaults to null and StrokeThickness to 1.
 */
using System;
using Renlerio.Imaging.Lib.Core;

namespace Renlerio.Imaging.Lib.Model.Geometry
{
    /// <summary>
    /// An abstract shape class.
    /// </summary>
    [Serializable]
    public abstract class Shape : ImagingElement
    {
        #region Properties

        /// <summary>
        /// A null Stroke means no outline; Arc then skips the stroke inflation when measuring.
        /// </summary>
        public static readonly ImagingProperty StrokeProperty = ImagingProperty.Register("Stroke", typeof(Brush), typeof(Shape), defaultValue: null,
                                                                                         metadata: null);

        public static readonly ImagingProperty StrokeThicknessProperty = ImagingProperty.Register("StrokeThickness", typeof(Double), typeof(Shape), defaultValue: (Double)1,
                                                                                                   metadata: null);

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public Double StrokeThickness
        {
            get { return (Double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        #endregion
        #region Lifecycle

        /// <summary>
        /// Creates a new shape object.
        /// </summary>
        protected Shape()
        { }

        /// <summary>
        /// Creates a new shape object.
        /// </summary>
        protected Shape(Double width, Double height) : base(width, height)
        { }

        #endregion
    }
}
