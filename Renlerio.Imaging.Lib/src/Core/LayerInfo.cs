using System.Windows.Media;
using Renlerio.Imaging.Lib.Core.Effect.Runtime;
using Renlerio.Imaging.Lib.Core.Transform;

namespace Renlerio.Imaging.Lib.Core
{
	/// <summary>
	/// Represents a simple class for passing the information for a layer to an <see cref="ILayerCompositor"/>.
	/// </summary>
	public class LayerInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LayerInfo"/> class.
		/// </summary>
		public LayerInfo()
		{
			// Set default values.
			Opacity = 1;
			// NaN marks the size as unset, as distinct from zero. This follows the remarks on
			// Width and Height, where a layer may size its content apart from its bounds.
			Width = double.NaN;
			Height = double.NaN;
		}

		/// <summary>
		/// Gets or sets the opacity of the layer.
		/// </summary>
		public double Opacity { get; set; }

		/// <summary>
		/// Gets or sets the transform of the layer.
		/// </summary>
		public Transform.Transform Transform { get; set; }

		/// <summary>
		/// Gets or sets the effect of the layer.
		/// </summary>
		public IRuntimeEffect Effect { get; set; }

		/// <summary>
		/// Gets or sets the DPI of the layer in pixels per unit.
		/// </summary>
		public double? PixelsPerUnit { get; set; }

		/// <summary>
		/// Gets the original coordinate system of the layer.
		/// </summary>
		public CoordinateSystem? CoordinateSystem { get; set; }

		/// <summary>
		/// Gets the original coordinate system of the layer plus the DPI adjustmenets if any.
		/// </summary>
		public Transform.Transform CoordinateTransform { get; set; }

		/// <summary>
		/// Gets or sets the width of the layer.
		/// </summary>
		/// <remarks>
		/// Some layers have independent sizing that applies to the rendered content but doesn't actually change the layer bounds.
		/// An example would be a text layer where we scale the font instead of the layer itself.
		/// </remarks>
		public double Width { get; set; }

		/// <summary>
		/// Gets or sets the height of the layer.
		/// </summary>
		/// <remarks>
		/// Some layers have independent sizing that applies to the rendered content but doesn't actually change the layer bounds.
		/// An example would be a text layer where we scale the font instead of the layer itself.
		/// </remarks>
		public double Height { get; set; }
	}
}
