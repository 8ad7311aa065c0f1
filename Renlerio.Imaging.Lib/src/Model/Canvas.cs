/*
 * Lays out child visuals at absolute positions given by four attached side offsets. A child's
 * Left, Right, Top and Bottom values live on the child, and each setter or change triggers an
 * arrange of the parent canvas. Measure computes the box that holds every visible child. If both
 * Width and Height are explicit, they win instead. Arrange places each visible child at its
 * desired size. A Right or Bottom offset, when set, takes precedence over Left or Top. Collapsed
 * children are skipped in both passes.
 */
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Serialization;

using System;
using System.Linq;

namespace Renlerio.Imaging.Lib.Model
{
	[Serializable]
	public class Canvas : Panel
	{
		#region Properties

		/// <summary>
		/// Left and Top default to 0 while Right and Bottom default to NaN; NaN marks a side as
		/// unused, so a child with no offsets sits at the canvas's top-left corner.
		/// </summary>
		public static readonly ImagingProperty LeftProperty = ImagingProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), 0.0, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender, LeftProperty_PropertyChanged));
		public static readonly ImagingProperty RightProperty = ImagingProperty.RegisterAttached("Right", typeof(double), typeof(Canvas), double.NaN, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender, RightProperty_PropertyChanged));

		public static readonly ImagingProperty TopProperty = ImagingProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), 0.0, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender, TopProperty_PropertyChanged));
		public static readonly ImagingProperty BottomProperty = ImagingProperty.RegisterAttached("Bottom", typeof(double), typeof(Canvas), double.NaN, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender, BottomProperty_PropertyChanged));

		#endregion

		#region Methods

		/// <summary>
		/// Writes the registered default for each offset the child does not already carry, so all
		/// four values exist on the child while it belongs to the canvas.
		/// </summary>
		public override void OnChildAdded(Visual child)
		{
			if (!child.HasValue(Canvas.LeftProperty))
			{
				child.SetValue(Canvas.LeftProperty, Canvas.LeftProperty.DefaultValue);
			}

			if (!child.HasValue(Canvas.RightProperty))
			{
				child.SetValue(Canvas.RightProperty, Canvas.RightProperty.DefaultValue);
			}

			if (!child.HasValue(Canvas.TopProperty))
			{
				child.SetValue(Canvas.TopProperty, Canvas.TopProperty.DefaultValue);
			}

			if (!child.HasValue(Canvas.BottomProperty))
			{
				child.SetValue(Canvas.BottomProperty, Canvas.BottomProperty.DefaultValue);
			}
		}

		/// <summary>
		/// Clears all four offsets unconditionally, including ones the child set itself, so a
		/// removed child keeps no canvas placement.
		/// </summary>
		public override void OnChildRemoved(Visual child)
		{
			child.SetValue(Canvas.LeftProperty, ImagingProperty.UnsetValue);
			child.SetValue(Canvas.RightProperty, ImagingProperty.UnsetValue);
			child.SetValue(Canvas.TopProperty, ImagingProperty.UnsetValue);
			child.SetValue(Canvas.BottomProperty, ImagingProperty.UnsetValue);
		}

		/// <summary>
		/// Each child's position is computed independently from its own offsets and desired size,
		/// so children can overlap; the canvas never resizes a child.
		/// </summary>
		public override void ArrangeOverride(Extent finalSize)
		{
			foreach (var child in this.Children)
			{
				if (child.Visibility != Visibility.Collapsed)
				{
					var left = GetLeft(child);
					var right = GetRight(child);
					var top = GetTop(child);
					var bottom = GetBottom(child);
					// Border thickness acts as inner padding only while a border object is
					// present; otherwise offsets are measured from the canvas edge.
					var padding = this.Border != null ? this.BorderThickness : Spacing.Empty;

					// When Right is set it anchors from the far edge: with finalSize.Width 200,
					// DesiredSize.Width 50, padding.Right 2 and Right 10, x is VisualOffsetX + 200
					// - 62 = VisualOffsetX + 138; otherwise x is VisualOffsetX + Left +
					// padding.Left.
					child.Arrange(new Area(
						VisualOffsetX + (double.IsNaN(right) ? (left + padding.Left) : (finalSize.Width - (child.DesiredSize.Width + padding.Right + right))),
						VisualOffsetY + (double.IsNaN(bottom) ? (top + padding.Top) : (finalSize.Height - (child.DesiredSize.Height + padding.Bottom + bottom))),
						child.DesiredSize.Width,
						child.DesiredSize.Height));
				}
			}

			base.ArrangeOverride(finalSize);
		}

		public override Extent MeasureOverride(Extent availableSize)
		{
			// Starting size is the explicit Width/Height (NaN counts as 0) clamped to the min/max
			// limits; it is the floor for the content-based size below.
			var finalWidth = (double.IsNaN(this.Width) ? 0 : this.Width);
			var finalHeight = (double.IsNaN(this.Height) ? 0 : this.Height);
			finalWidth = Math.Min(Math.Max(finalWidth, this.MinWidth), this.MaxWidth);
			finalHeight = Math.Min(Math.Max(finalHeight, this.MinHeight), this.MaxHeight);

			var childMinLeft = 0.0;
			var childMinTop = 0.0;
			var childMaxBottom = 0.0;
			var childMaxRight = 0.0;

			foreach (var child in this.Children)
			{
				if (child.Visibility != Visibility.Collapsed)
				{
					var childSize = child.Measure(availableSize);

					var left = GetLeft(child);
					var right = GetRight(child);
					var top = GetTop(child);
					var bottom = GetBottom(child);

					// A child's left edge is the larger of Left and (Right minus its width), each
					// NaN read as 0; for Left 0, Right 100 and width 40 the edge is 60.
					var childLeft = Math.Max((double.IsNaN(left) ? 0 : left), (double.IsNaN(right) ? 0 : right - childSize.Width));
					var childTop = Math.Max((double.IsNaN(top) ? 0 : top), (double.IsNaN(bottom) ? 0 : bottom - childSize.Height));

					// The min trackers start at 0, so the content box always includes the origin;
					// a child at Left 10 and width 40 yields width 50, not 40.
					childMinLeft = Math.Min(childMinLeft, childLeft);
					childMaxRight = Math.Max(childMaxRight, childLeft + childSize.Width);
					childMinTop = Math.Min(childMinTop, childTop);
					childMaxBottom = Math.Max(childMaxBottom, childTop + childSize.Height);
				}
			}

			// With both dimensions explicit the children are still measured above, but their
			// extent does not affect the result.
			if (!double.IsNaN(this.Width) && !double.IsNaN(this.Height))
			{
				finalWidth = Math.Min(Math.Max(this.Width, this.MinWidth), this.MaxWidth);
				finalHeight = Math.Min(Math.Max(this.Height, this.MinHeight), this.MaxHeight);
				return new Extent(finalWidth, finalHeight);
			}
			else
			{
				// If only one dimension is explicit, that dimension becomes the larger of the
				// explicit value and the content extent.
				var ext = new Extent(Math.Max(childMaxRight - childMinLeft, finalWidth), Math.Max(childMaxBottom - childMinTop, finalHeight));

				if (this.Border != null)
				{
					// Divided by two because inflate is two directions
					ext.Inflate(this.BorderThickness.Horizontal / 2, this.BorderThickness.Vertical / 2);
				}

				ext.Width = Math.Min(Math.Max(ext.Width, this.MinWidth), this.MaxWidth);
				ext.Height = Math.Min(Math.Max(ext.Height, this.MinHeight), this.MaxHeight);

				return ext;
			}
		}

		public static void SetLeft(Visual visual, double value)
		{
			visual.SetValue(Canvas.LeftProperty, value);
		}

		public static double GetLeft(Visual visual)
		{
			return (double)visual.GetValue(Canvas.LeftProperty);
		}

		/// <summary>
		/// Only a parent that is a Canvas is invalidated; a visual carrying the offset under any
		/// other parent is left alone.
		/// </summary>
		private static void LeftProperty_PropertyChanged(object sender, ImagingPropertyChangedEventArgs args)
		{
			var visual = sender as ImagingObject;
			var canvas = visual.GetParent() as Canvas;
			if (canvas != null)
			{
				canvas.InvalidateArrange();
			}
		}

		public static void SetRight(Visual visual, double value)
		{
			visual.SetValue(Canvas.RightProperty, value);
		}

		public static double GetRight(Visual visual)
		{
			return (double)visual.GetValue(Canvas.RightProperty);
		}

		private static void RightProperty_PropertyChanged(object sender, ImagingPropertyChangedEventArgs args)
		{
			var visual = sender as ImagingObject;
			var canvas = visual.GetParent() as Canvas;
			if (canvas != null)
			{
				canvas.InvalidateArrange();
			}
		}

		public static void SetTop(Visual visual, double value)
		{
			visual.SetValue(Canvas.TopProperty, value);
		}

		public static double GetTop(Visual visual)
		{
			return (double)visual.GetValue(Canvas.TopProperty);
		}

		private static void TopProperty_PropertyChanged(object sender, ImagingPropertyChangedEventArgs args)
		{
			var visual = sender as ImagingObject;
			var canvas = visual.GetParent() as Canvas;
			if (canvas != null)
			{
				canvas.InvalidateArrange();
			}
		}

		public static void SetBottom(Visual visual, double value)
		{
			visual.SetValue(Canvas.BottomProperty, value);
		}

		public static double GetBottom(Visual visual)
		{
			return (double)visual.GetValue(Canvas.BottomProperty);
		}

		private static void BottomProperty_PropertyChanged(object sender, ImagingPropertyChangedEventArgs args)
		{
			var visual = sender as ImagingObject;
			var canvas = visual.GetParent() as Canvas;
			if (canvas != null)
			{
				canvas.InvalidateArrange();
			}
		}

		#endregion
	}
}
