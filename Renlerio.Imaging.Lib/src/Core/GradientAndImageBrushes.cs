/*
 * Brush types whose properties live in the ImagingProperty store through GetValue and SetValue,
 * with registered defaults. GradientBrush owns an observable list of GradientStop objects and
 * keeps each stop's parent pointing at the brush as the list changes; its Scriptable methods wrap
 * that list and take indices as doubles. LinearGradientBrush and RadialGradientBrush only add
 * position properties on top of the shared stop list, while ImageBrush and SolidBrush carry an
 * image with layout settings or a single color.
 */
#region Using Directives

using System;
using Renlerio.Imaging.Lib.Core.Serialization;
using Renlerio.Imaging.Lib.Model;
using System.Collections.ObjectModel;
using Renlerio.Imaging.Lib.Scripting;
using System.Collections.Specialized;
using System.Collections.Generic;
using Renlerio.Imaging.Lib.Core.Transform;
using Renlerio.Imaging.Lib.Core.Device;

#endregion

namespace Renlerio.Imaging.Lib.Core
{
	[Serializable]
	[ContentProperty("GradientStops")]
	public class GradientBrush : Brush
	{
		#region Constructors

		/// <summary>
		/// Every constructor chain runs this, including the derived brushes' implicit base calls,
		/// so each brush gets its own list with the change handler attached before any stop is
		/// added.
		/// </summary>
		public GradientBrush()
		{
			// Create the collection and initialize it
			ObservableCollection<GradientStop> collection = new ObservableCollection<GradientStop>();
			collection.CollectionChanged += new NotifyCollectionChangedEventHandler(GradientStops_CollectionChanged);

			// The value is stored through the protected key because the registered property is
			// read-only; outside code gets the list but cannot replace it.
			SetValue(GradientStopsPropertyKey, collection);
		}

		/// <summary>
		/// Keeps the parent link in step with membership: added stops are parented to this brush,
		/// and removed stops are detached only if their parent is still this brush, so a stop
		/// already moved to another brush keeps its new parent.
		/// </summary>
		private void GradientStops_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (GradientStop stop in e.NewItems)
				{
					stop.SetParent(this);
				}
			}
			if (e.OldItems != null)
			{
				foreach (GradientStop stop in e.OldItems)
				{
					if (stop.GetParent() == this)
					{
						stop.ClearParent();
					}
				}
			}
		}

        /// <summary>
        /// Chains to the parameterless constructor first so the list and its handler exist before
        /// adding; each Add then sets the stop's parent. The given list is copied item by item and
        /// is not itself stored.
        /// </summary>
        public GradientBrush(IList<GradientStop> gradientStops): this()
		{
			foreach (GradientStop stop in gradientStops)
			{
				GradientStops.Add(stop);
			}
		}

		#endregion Constructors

		#region Operations

		[Scriptable]
		public void ClearStops()
		{
			// Remove all stops from the brush
			GradientStops.Clear();
		}

		[Scriptable]
		public void AddStop(GradientStop stop)
		{
			// Add the stop to the brush
			GradientStops.Add(stop);
		}

		/// <summary>
		/// The double index is truncated by the int cast, so 1.9 inserts at 1 and -0.5 at 0; an
		/// index that truncates to below 0 or above Count throws ArgumentOutOfRangeException from
		/// the collection.
		/// </summary>
		[Scriptable]
		public void InsertStop(double stopIndex, GradientStop stop)
		{
			// Insert the stop into the brush
			GradientStops.Insert((int)stopIndex, stop);
		}

		/// <summary>
		/// Removing a stop that is not in the list does nothing.
		/// </summary>
		[Scriptable]
		public void RemoveStop(GradientStop stop)
		{
			// Remove the specified stop from the brush
			GradientStops.Remove(stop);
		}

		/// <summary>
		/// Out-of-range indices return null instead of throwing. The range test runs on the double
		/// before truncation, so with three stops 2.9 returns the stop at 2 while -0.5 returns
		/// null.
		/// </summary>
		[Scriptable]
		public GradientStop GetStop(double stopIndex)
		{
			if (stopIndex >= 0 && stopIndex < GradientStops.Count)
			{
				return GradientStops[(int)stopIndex];
			}

			return null;
		}

		[Scriptable]
		public double GetStopCount()
		{
			return (double)GradientStops.Count;
		}

		#endregion Operations

		#region Public Properties

		/// <summary>
		/// Returns the same list instance the constructor created, so changes made through it raise
		/// the parent-tracking handler.
		/// </summary>
		public IList<GradientStop> GradientStops
		{
			get
			{
				return (IList<GradientStop>)GetValue(GradientStopsPropertyKey.Property);
			}
		}
		/// <summary>
		/// Registered with a null default; the constructor supplies the actual list.
		/// </summary>
		protected readonly static ImagingPropertyKey GradientStopsPropertyKey =
			ImagingProperty.RegisterReadOnly("GradientStops", typeof(IList<GradientStop>), typeof(GradientBrush), null, null);
		/// <summary>
		/// Public handle to the property so other code can look it up without the key that allows
		/// setting it.
		/// </summary>
		public readonly static ImagingProperty GradientStopProperty =
			GradientStopsPropertyKey.Property;

		#endregion Public Properties
	}

	/// <summary>
	/// One color position in a gradient; its parent is managed by the owning GradientBrush's list
	/// handler.
	/// </summary>
	[Serializable]
	public class GradientStop : ImagingObject
	{
		#region Constructors

        /// <summary>
        /// Color is registered with a null default, so the parameterless constructor stores a new
        /// Color to give the getter a value; Offset keeps its registered default of 0.
        /// </summary>
        public GradientStop() 
        {
            Color = new Color();
        }

		public GradientStop(Color color, double offset)
		{
			Color = color;
			Offset = offset;
		}

		#endregion Constructors

		#region Public Properties

		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
		}
		public readonly static ImagingProperty ColorProperty =
			ImagingProperty.Register("Color", typeof(Color), typeof(GradientStop), null, null);

		public double Offset
		{
			get { return (double)GetValue(OffsetProperty); }
			set { SetValue(OffsetProperty, value); }
		}
		public readonly static ImagingProperty OffsetProperty =
			ImagingProperty.Register("Offset", typeof(double), typeof(GradientStop), 0d, null);

		#endregion Public Properties
	}

	[Serializable]
	public class ImageBrush : Brush
	{
		#region Constructors

		/// <summary>
		/// Every property keeps its registered default: no Source, TileMode.None, StretchMode.Fill,
		/// left and top alignment, and no ImageTransform.
		/// </summary>
		public ImageBrush()
		{

		}

		public ImageBrush(ImageSource source)
		{
			this.Source = source;
		}

		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Gets or sets the Source image.
		/// </summary>
		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}
		/// <summary>
		/// Null by default, so a brush made with the parameterless constructor has no image until
		/// Source is set.
		/// </summary>
		public readonly static ImagingProperty SourceProperty =
			ImagingProperty.Register("Source", typeof(ImageSource), typeof(ImageBrush), null, null);

		/// <summary>
		/// Gets or sets the TileMode mode.
		/// </summary>
		public TileMode TileMode
		{
			get { return (TileMode)GetValue(TileModeProperty); }
			set { SetValue(TileModeProperty, value); }
		}
		public readonly static ImagingProperty TileModeProperty =
			ImagingProperty.Register("TileMode", typeof(TileMode), typeof(ImageBrush), TileMode.None, null);

		/// <summary>
		/// Gets or sets the StretchMode mode.
		/// </summary>
		public StretchMode StretchMode
		{
			get { return (StretchMode)GetValue(StretchModeProperty); }
			set { SetValue(StretchModeProperty, value); }
		}
		public readonly static ImagingProperty StretchModeProperty =
			ImagingProperty.Register("StretchMode", typeof(StretchMode), typeof(ImageBrush), StretchMode.Fill, null);

		/// <summary>
		/// Gets or sets the ImageHorizontalAlignment mode.
		/// </summary>
		public HorizontalAlignment ImageHorizontalAlignment
		{
			get { return (HorizontalAlignment)GetValue(ImageHorizontalAlignmentProperty); }
			set { SetValue(ImageHorizontalAlignmentProperty, value); }
		}
		public readonly static ImagingProperty ImageHorizontalAlignmentProperty =
			ImagingProperty.Register("ImageHorizontalAlignment", typeof(HorizontalAlignment), typeof(ImageBrush), HorizontalAlignment.Left, null);

		/// <summary>
		/// Gets or sets the ImageVerticalAlignment mode.
		/// </summary>
		public VerticalAlignment ImageVerticalAlignment
		{
			get { return (VerticalAlignment)GetValue(ImageVerticalAlignmentProperty); }
			set { SetValue(ImageVerticalAlignmentProperty, value); }
		}
		public readonly static ImagingProperty ImageVerticalAlignmentProperty =
			ImagingProperty.Register("ImageVerticalAlignment", typeof(VerticalAlignment), typeof(ImageBrush), VerticalAlignment.Top, null);

		/// <summary>
		/// Gets or sets the ImageTransform transform.
		/// </summary>
		public Transform.Transform ImageTransform
		{
			get { return (Transform.Transform)GetValue(ImageTransformProperty); }
			set { SetValue(ImageTransformProperty, value); }
		}
		public readonly static ImagingProperty ImageTransformProperty =
			ImagingProperty.Register("ImageTransform", typeof(Transform.Transform), typeof(ImageBrush), null, null);

		#endregion Public Properties
	}

	/// <summary>
	/// With the registered defaults the gradient runs from (0.5, 0) to (0.5, 1), straight down the
	/// middle from top to bottom.
	/// </summary>
	[Serializable]
	public class LinearGradientBrush : GradientBrush
	{
		#region Constructors

		/// <summary>
		/// Runs GradientBrush's constructor implicitly, so the stop list exists even though nothing
		/// is added here.
		/// </summary>
		public LinearGradientBrush()
		{
		}

		/// <summary>
		/// Sets only the end points; stops are added afterwards through GradientStops or the
		/// Scriptable methods.
		/// </summary>
		public LinearGradientBrush(double startPointX, double startPointY, double endPointX, double endPointY)
		{
			this.StartPointX = startPointX;
			this.StartPointY = startPointY;
			this.EndPointX = endPointX;
			this.EndPointY = endPointY;
		}

		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// StartPointX defines the horizontal starting point of the gradient. Defaults to 0.5.
		/// </summary>
		public double StartPointX
		{
			get { return (double)GetValue(StartPointXProperty); }
			set { SetValue(StartPointXProperty, value); }
		}
		public readonly static ImagingProperty StartPointXProperty =
			ImagingProperty.Register("StartPointX", typeof(double), typeof(LinearGradientBrush), 0.5d, null);

		/// <summary>
		/// StartPointY defines the vertical starting point of the gradient. Defaults to 0.
		/// </summary>
		public double StartPointY
		{
			get { return (double)GetValue(StartPointYProperty); }
			set { SetValue(StartPointYProperty, value); }
		}
		public readonly static ImagingProperty StartPointYProperty =
			ImagingProperty.Register("StartPointY", typeof(double), typeof(LinearGradientBrush), 0d, null);

		/// <summary>
		/// EndPointX defines the horizontal endpoint of the gradient. Defaults to 0.5.
		/// </summary>
		public double EndPointX
		{
			get { return (double)GetValue(EndPointXProperty); }
			set { SetValue(EndPointXProperty, value); }
		}
		public readonly static ImagingProperty EndPointXProperty =
			ImagingProperty.Register("EndPointX", typeof(double), typeof(LinearGradientBrush), 0.5d, null);

		/// <summary>
		/// EndPointY defines the vertical endpoint of the gradient. Defaults to 1, or full height.
		/// </summary>
		public double EndPointY
		{
			get { return (double)GetValue(EndPointYProperty); }
			set { SetValue(EndPointYProperty, value); }
		}
		public readonly static ImagingProperty EndPointYProperty =
			ImagingProperty.Register("EndPointY", typeof(double), typeof(LinearGradientBrush), 1d, null);

		#endregion Public Properties
	}

	[Serializable]
	public class RadialGradientBrush : GradientBrush
	{
		#region Constructors

		/// <summary>
		/// Relies on the implicit GradientBrush constructor for its stop list; stops are added
		/// afterwards.
		/// </summary>
		public RadialGradientBrush()
		{
		}

		public RadialGradientBrush(double centerX, double centerY)
		{
			this.CenterX = centerX;
			this.CenterY = centerY;
		}

		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// CenterX defines the horizontal center of the gradient. Defaults to 0.5.
		/// </summary>
		public double CenterX
		{
			get { return (double)GetValue(CenterXProperty); }
			set { SetValue(CenterXProperty, value); }
		}
		public readonly static ImagingProperty CenterXProperty =
			ImagingProperty.Register("CenterX", typeof(double), typeof(RadialGradientBrush), 0.5d, null);

		/// <summary>
		/// CenterY defines the vertical center of the gradient. Defaults to 0.5.
		/// </summary>
		public double CenterY
		{
			get { return (double)GetValue(CenterYProperty); }
			set { SetValue(CenterYProperty, value); }
		}
		public readonly static ImagingProperty CenterYProperty =
			ImagingProperty.Register("CenterY", typeof(double), typeof(RadialGradientBrush), 0.5d, null);

		#endregion Public Properties
	}

	[Serializable]
	public class SolidBrush : Brush
	{
		#region Constructors

		/// <summary>
		/// As with GradientStop, the registered Color default is null, so a new Color is stored to
		/// give the getter a value.
		/// </summary>
		public SolidBrush()
		{
            Color = new Color();
		}

		public SolidBrush(Color color)
		{
			this.Color = color;
		}

		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Gets or sets the Color.
		/// </summary>
		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}
		public readonly static ImagingProperty ColorProperty =
			ImagingProperty.Register("Color", typeof(Color), typeof(SolidBrush), null, null);

		#endregion Public Properties
	}
}
