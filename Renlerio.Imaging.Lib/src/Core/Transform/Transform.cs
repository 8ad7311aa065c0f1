/*
 * Transforms that map coordinates and rectangular areas, all deriving from the abstract Transform.
 * Rotate and scale build a System.Windows.Media transform and read back the bounding box of the
 * result, translate adds offsets, and CompositeTransform feeds each child's output into the next
 * child in list order. Rotation and scale centers are absolute coordinates for points but
 * fractions of the area's width and height for areas. CompositeTransform tracks its children's
 * parents the same way a gradient brush tracks its stops.
 */
#region Using Directives

using System;
using Renlerio.Imaging.Lib.Scripting;
using Renlerio.Imaging.Lib.Core.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;

#endregion

namespace Renlerio.Imaging.Lib.Core.Transform
{
	[Serializable]
	[ContentProperty("Children")]
	public class CompositeTransform : Transform
	{
		#region Constructors

		public CompositeTransform()
		{
			// Create the collection and initialize it
			ObservableCollection<Transform> collection = new ObservableCollection<Transform>();
			collection.CollectionChanged += new NotifyCollectionChangedEventHandler(Children_CollectionChanged);

			SetValue(ChildrenPropertyKey, collection);
		}

		/// <summary>
		/// Added children get this composite as parent; a removed child is detached with
		/// SetParent(null) only while its parent is still this composite.
		/// </summary>
		private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (Transform child in e.NewItems)
				{
					child.SetParent(this);
				}
			}
			if (e.OldItems != null)
			{
				foreach (Transform child in e.OldItems)
				{
					if (child.GetParent() == this)
					{
						child.SetParent(null);
					}
				}
			}
		}

		#endregion

		#region Public Functions

		/// <summary>
		/// Children apply in list order, each receiving the previous result; with no children the
		/// coordinate comes back unchanged.
		/// </summary>
		public override Coordinate TransformCoordinate(Coordinate coordinate)
		{
			foreach (Transform child in Children)
			{
				coordinate = child.TransformCoordinate(coordinate);
			}

			return coordinate;
		}

		/// <summary>
		/// Areas chain the same way, so the result is a bounding box of bounding boxes, which can
		/// grow with each rotating child.
		/// </summary>
		public override Area TransformArea(Area area)
		{
			foreach (Transform child in Children)
			{
				area = child.TransformArea(area);
			}

			return area;
		}

		/// <summary>
		/// Returns a transform that applies a and then b, and gives null when both are null. When a
		/// is a composite, b is appended to a's own list and a is returned, so the caller's a is
		/// changed in place; when only b is a composite, a is inserted at its front. If both are
		/// composites, b becomes a single child nested inside a.
		/// </summary>
		public static Transform Combine(Transform a, Transform b)
		{
            // If either is null just return the other option
            if (a == null)
            {
                return b;
            }
            if (b == null)
            {
                return a;
            }

			// Special case, if one is a composite transform, just combine the other one
			if (a is CompositeTransform)
			{
				(a as CompositeTransform).Children.Add(b);
				return (a as CompositeTransform);
			}
			else if (b is CompositeTransform)
			{
				(b as CompositeTransform).Children.Insert(0, a);
				return (b as CompositeTransform);
			}

			// Otherwise create a new composite as usual
			return new CompositeTransform { Children = { a, b } };
		}

		#endregion Public Functions

		#region Operations

		[Scriptable]
		public void ClearChildren()
		{
			// Remove all children from the transform
			Children.Clear();
		}

		[Scriptable]
		public void AddChild(Transform child)
		{
			// Add the child to the transform
			Children.Add(child);
		}

		/// <summary>
		/// The double index is truncated by the int cast, as in the brush stop methods, so 2.7
		/// inserts at 2.
		/// </summary>
		[Scriptable]
		public void InsertChild(double childIndex, Transform child)
		{
			// Insert the child into the transform
			Children.Insert((int)childIndex, child);
		}

		[Scriptable]
		public void RemoveChild(Transform child)
		{
			// Remove the specified child from the transform
			Children.Remove(child);
		}

		/// <summary>
		/// Range is checked on the double before truncation, so with two children 1.5 returns the
		/// child at 1 and -0.1 returns null.
		/// </summary>
		[Scriptable]
		public Transform GetChild(double childIndex)
		{
			if (childIndex >= 0 && childIndex < Children.Count)
			{
				return Children[(int)childIndex];
			}

			return null;
		}

		[Scriptable]
		public double GetChildrenCount()
		{
			return (double)Children.Count;
		}

		#endregion Operations

		#region Public Properties

		public IList<Transform> Children
		{
			get
			{
				return (IList<Transform>)GetValue(ChildrenPropertyKey.Property);
			}
		}
		/// <summary>
		/// Read-only registration with a null default; the constructor stores the list through this
		/// protected key.
		/// </summary>
		protected readonly static ImagingPropertyKey ChildrenPropertyKey =
			ImagingProperty.RegisterReadOnly("Children", typeof(IList<Transform>), typeof(CompositeTransform), null, null);
		public readonly static ImagingProperty ChildrenProperty =
			ChildrenPropertyKey.Property;

		#endregion Public Properties
	}

	[Serializable]
	public class RotateTransform: Transform
	{
		#region Constructors

        public RotateTransform()
        {

        }

		public RotateTransform(double angle)
		{
			Angle = angle;
		}

		public RotateTransform(double angle, double centerX, double centerY): this(angle)
		{
			CenterX = centerX;
			CenterY = centerY;
		}

		#endregion

		#region Public Functions

		/// <summary>
		/// CenterX and CenterY act as absolute coordinates here. A zero-size Rect at the point is
		/// rotated and its corner read back: rotating (1, 0.5) by 90 about the default (0.5, 0.5)
		/// gives (0.5, 1), since positive angles turn clockwise with y pointing down.
		/// </summary>
		public override Coordinate TransformCoordinate(Coordinate coordinate)
		{
            // Create the transform
            System.Windows.Media.RotateTransform rotation = new System.Windows.Media.RotateTransform(
						Angle, CenterX, CenterY);

			// Translate the point
            System.Windows.Rect bounds = new System.Windows.Rect { X = coordinate.X, Y = coordinate.Y };
			bounds = rotation.TransformBounds(bounds);

			// Return the new point
			return new Coordinate(bounds.X, bounds.Y);
		}

		/// <summary>
		/// The center is scaled to the area's size, and the area is moved to the origin, rotated
		/// and moved back, so the result is the axis-aligned bounds of the rotated rectangle. Area
		/// (10, 20, 100, 50) at 90 degrees with the default center pivots on (50, 25), giving
		/// bounds (25, -25, 50, 100) that are shifted to (35, -5, 50, 100).
		/// </summary>
		public override Area TransformArea(Area area)
		{
            // Create the transform
            System.Windows.Media.RotateTransform rotation = new System.Windows.Media.RotateTransform(
						Angle, CenterX * area.Width, CenterY * area.Height);

			// Transform the rectangle
            System.Windows.Rect bounds = area.ToRect();
			bounds.Offset(-bounds.X, -bounds.Y);
			bounds = rotation.TransformBounds(bounds);
			bounds.Offset(area.X, area.Y);

			// Return the new rectangle
			return Area.FromRect(bounds);
		}

		#endregion

		#region Public Properties

		public double Angle
		{
			get { return (double)GetValue(AngleProperty); }
			set { SetValue(AngleProperty, value); }
		}
		public readonly static ImagingProperty AngleProperty =
			ImagingProperty.Register("Angle", typeof(double), typeof(RotateTransform), 0d, null);


		public double CenterX
		{
			get { return (double)GetValue(CenterXProperty); }
			set { SetValue(CenterXProperty, value); }
		}
		public readonly static ImagingProperty CenterXProperty =
			ImagingProperty.Register("CenterX", typeof(double), typeof(RotateTransform), 0.5d, null);

		public double CenterY
		{
			get { return (double)GetValue(CenterYProperty); }
			set { SetValue(CenterYProperty, value); }
		}
		public readonly static ImagingProperty CenterYProperty =
			ImagingProperty.Register("CenterY", typeof(double), typeof(RotateTransform), 0.5d, null);

		#endregion Public Properties
	}

	[Serializable]
	public class TranslateTransform : Transform
	{
        #region Constructors

        public TranslateTransform()
        {

        }

		public TranslateTransform(double offsetX, double offsetY)
		{
			this.OffsetX = offsetX;
			this.OffsetY = offsetY;
		}

		#endregion

		#region Public Functions

		public override Coordinate TransformCoordinate(Coordinate coordinate)
		{
			coordinate.X += OffsetX;
			coordinate.Y += OffsetY;

			return coordinate;
		}

		public override Area TransformArea(Area area)
		{
			area.Offset(OffsetX, OffsetY);

			return area;
		}

		#endregion

		#region Public Properties

		public double OffsetX
		{
			get { return (double)GetValue(OffsetXProperty); }
			set { SetValue(OffsetXProperty, value); }
		}
		public readonly static ImagingProperty OffsetXProperty =
			ImagingProperty.Register("OffsetX", typeof(double), typeof(TranslateTransform), 0d, null);


		public double OffsetY
		{
			get { return (double)GetValue(OffsetYProperty); }
			set { SetValue(OffsetYProperty, value); }
		}
		public readonly static ImagingProperty OffsetYProperty =
			ImagingProperty.Register("OffsetY", typeof(double), typeof(TranslateTransform), 0d, null);

		#endregion Public Properties
	}

	[Serializable]
	public class ScaleTransform : Transform
	{
		#region Constructors

        public ScaleTransform()
        {

        }

		public ScaleTransform(double scaleX, double scaleY)
		{
			this.ScaleX = scaleX;
			this.ScaleY = scaleY;
		}

		public ScaleTransform(double scaleX, double scaleY, double centerX, double centerY): this(scaleX, scaleY)
		{
			this.CenterX = centerX;
			this.CenterY = centerY;
		}

		#endregion

		#region Public Functions

		/// <summary>
		/// As with rotation, the center is absolute for points: scaling (10, 0) by 2 about the
		/// default (0.5, 0.5) gives (19.5, -0.5).
		/// </summary>
		public override Coordinate TransformCoordinate(Coordinate coordinate)
		{
            // Create the transform
            System.Windows.Media.ScaleTransform scale = new System.Windows.Media.ScaleTransform(
						ScaleX, ScaleY, CenterX, CenterY);

			// Translate the point
            System.Windows.Rect bounds = new System.Windows.Rect { X = coordinate.X, Y = coordinate.Y };
			bounds = scale.TransformBounds(bounds);

			// Return the new point
			return new Coordinate(bounds.X, bounds.Y);
		}

		/// <summary>
		/// The center is scaled to the area's size and the scale is applied at the origin before
		/// shifting back: area (10, 20, 100, 50) scaled by 2 about (50, 25) gives (-50, -25, 200,
		/// 100), then (-40, -5, 200, 100). A negative scale flips the area, but the returned bounds
		/// keep a positive size.
		/// </summary>
		public override Area TransformArea(Area area)
		{
            // Create the transform
            System.Windows.Media.ScaleTransform scale = new System.Windows.Media.ScaleTransform(
						ScaleX, ScaleY, CenterX * area.Width, CenterY * area.Height);

			// Transform the rectangle
            System.Windows.Rect bounds = area.ToRect();
			bounds.Offset(-bounds.X, -bounds.Y);
			bounds = scale.TransformBounds(bounds);
			bounds.Offset(area.X , area.Y);

			// Return the new rectangle
			return Area.FromRect(bounds);
		}

		#endregion

		#region Public Properties

		public double ScaleX
		{
			get { return (double)GetValue(ScaleXProperty); }
			set { SetValue(ScaleXProperty, value); }
		}
		/// <summary>
		/// Defaults of 1 leave the area unchanged.
		/// </summary>
		public readonly static ImagingProperty ScaleXProperty =
			ImagingProperty.Register("ScaleX", typeof(double), typeof(ScaleTransform), 1d, null);


		public double ScaleY
		{
			get { return (double)GetValue(ScaleYProperty); }
			set { SetValue(ScaleYProperty, value); }
		}
		public readonly static ImagingProperty ScaleYProperty =
			ImagingProperty.Register("ScaleY", typeof(double), typeof(ScaleTransform), 1d, null);


		public double CenterX
		{
			get { return (double)GetValue(CenterXProperty); }
			set { SetValue(CenterXProperty, value); }
		}
		public readonly static ImagingProperty CenterXProperty =
			ImagingProperty.Register("CenterX", typeof(double), typeof(ScaleTransform), 0.5d, null);

		public double CenterY
		{
			get { return (double)GetValue(CenterYProperty); }
			set { SetValue(CenterYProperty, value); }
		}
		public readonly static ImagingProperty CenterYProperty =
			ImagingProperty.Register("CenterY", typeof(double), typeof(ScaleTransform), 0.5d, null);

		#endregion Public Properties
	}

	/// <summary>
	/// Base for all transforms: subclasses supply the area and coordinate mapping, and extents are
	/// derived from the area mapping.
	/// </summary>
	[Serializable]
	public abstract class Transform : ImagingObject
	{
		/// <summary>
		/// Performs this transform on the provided area.
		/// </summary>
		/// <param name="area">The area to transform.</param>
		/// <returns>The transformed area.</returns>
		public abstract Area TransformArea(Area area);

		/// <summary>
		/// Performs this transform on the provided point.
		/// </summary>
		/// <param name="coordinate">The coordinate to transform.</param>
		/// <returns>The transformed point.</returns>
		public abstract Coordinate TransformCoordinate(Coordinate coordinate);

		/// <summary>
		/// Performs this transform on the provided extent.
		/// </summary>
		/// <param name="extent">The extent to transform.</param>
		/// <returns>The transformed extent.</returns>
        public Extent TransformExtent(Extent extent)
        {
            // Maps an origin-based area of the extent's size and returns that area's Extent; for a
            // 90 degree rotation with the default center, 100 by 50 maps to the area (25, -25, 50,
            // 100).
            return TransformArea(new Area(0, 0, extent.Width, extent.Height)).Extent;
        }
    }
}
