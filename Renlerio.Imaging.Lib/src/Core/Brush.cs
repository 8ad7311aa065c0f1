/*
 * Base brush type whose only state is an Opacity value held in the ImagingObject property store,
 * defaulting to 1.0 and serialized through BrushValueSerializer.
 */
using System;
using Renlerio.Imaging.Lib.Core.Serialization;

namespace Renlerio.Imaging.Lib.Core
{
    [Serializable]
    [ValueSerializer(typeof(BrushValueSerializer))]
    public class Brush : ImagingObject
    {
        public static readonly ImagingProperty OpacityProperty = ImagingProperty.Register("Opacity", typeof(double), typeof(Brush), 1.0);

        public double Opacity
        {
            get { return (double) GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }
    }
}
