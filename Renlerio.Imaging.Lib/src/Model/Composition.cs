using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Core.Serialization;
using Renlerio.Imaging.Lib.Scripting;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Renlerio.Imaging.Lib.Model
{
	/// <summary>
	/// Composition - A composition represents the root element of an image. A composition contains all
	/// child elements. A composition is reponsible for performance optimizations such as transform 
	/// collapsing and drawing elements on a surface.
	/// </summary>
	[Serializable]
	[ContentProperty("RootVisual")]
	public sealed class Composition : ImagingElement
	{
		/// <summary>
		/// This is the current version of a composition. This number is a static value whose version upgradability is hard-coded.
		/// </summary>
		public const int CompositionVersion = 0;

		// This is the version of the composition.
		public static readonly ImagingProperty VersionProperty = ImagingProperty.Register("Version", typeof(int), typeof(Composition), 0);

		/// <summary>
		/// Viewport settings are passed to the device as layer info on every render.
		/// </summary>
		public static readonly ImagingProperty CoordinateSystemProperty = ImagingProperty.Register("CoordinateSystem", typeof(CoordinateSystem), typeof(Composition), CoordinateSystem.Default, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsArrange | ImagingPropertyMetadataFlags.AffectsRender));
		public static readonly ImagingProperty CoordinateTransformProperty = ImagingProperty.Register("CoordinateTransform", typeof(Core.Transform.Transform), typeof(Composition), null, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsArrange | ImagingPropertyMetadataFlags.AffectsRender));
		public static readonly ImagingProperty PixelsPerUnitProperty = ImagingProperty.Register("PixelsPerUnit", typeof(double), typeof(Composition), 1.0, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));
		public static readonly ImagingProperty RootVisualProperty = ImagingProperty.Register("RootVisual", typeof(Visual), typeof(Composition), null, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

		public event EventHandler CompositionChanged;

		/// <summary>
		/// Collects text printed by scripts during the current render. It is cleared in OnPreRender
		/// and drawn over the image at the end of OnRender.
		/// </summary>
		private readonly StringBuilder _printBuilder = new StringBuilder();

		/// <summary>
		/// The objects whose scan for scripts is under way, so properties that lead back to one of
		/// them do not scan it again.
		/// </summary>
		private readonly HashSet<ImagingObject> _objectsInScan = new HashSet<ImagingObject>();

		internal ScriptEngine ScriptEngine { get; } = new ScriptEngine();

		public Composition()
		{
			// The engine is owned for the life of the composition, and the print handler is
			// attached once here.
			ScriptEngine.SetOwner(this);
			ScriptEngine.Interpreter.PrintHandler += ScriptEngine_Interpreter_PrintHandler;
		}

		private void ScriptEngine_Interpreter_PrintHandler(string text)
		{
			_printBuilder.AppendLine(text);
		}

		/// <summary>
		/// Rebuilds the script state from scratch: it resets, collects scripts and resources from
		/// the whole object tree, then evaluates. Running this again discards earlier definitions.
		/// </summary>
		public void Precompile()
		{
			ScriptEngine.Reset();
			_objectsInScan.Clear();
			addScripts((ImagingObject)this);
			ScriptEngine.Evaluate();
		}

		#region Rendering

		/// <summary>
		/// (Protected - Override only)
		/// Raised prior to a render call. Override to peform custom action prior to rendering.
		/// </summary>
		/// <param name="device"></param>
		protected override void OnPreRender(RenderDevice device)
		{
			// Clearing comes first so that only output from this render's evaluation gets shown.
			_printBuilder.Clear();
			Precompile();
		}

		/// <summary>
		/// (Protected - Overrode only)
		/// Raised when the composition should be rendered on a device. Update each child's transform
		/// by concatenating the previous parent's base transform.
		/// </summary>
		/// <param name="device"></param>
		protected override void OnRender(RenderDevice device)
		{
			// Layout is brought up to date before drawing. An invalid measure uses an empty
			// available size.
			if (!this.IsMeasureValid)
			{
				Measure(Extent.Empty);
			}

			if (!this.IsArrangeValid)
			{
				Arrange(new Area(this.VisualOffsetX, this.VisualOffsetY, this.DesiredSize.Width, this.DesiredSize.Height));
			}

			// The outer layer applies the coordinate setup. The inner layer adds the visual
			// offset, so the root visual is translated but base content drawn between them is not.
			device.BeginLayer(new LayerInfo()
			{
				PixelsPerUnit = this.PixelsPerUnit,
				CoordinateSystem = this.CoordinateSystem,
				CoordinateTransform = this.CoordinateTransform,
				Width = this.Width,
				Height = this.Height
			});

			// Draw base properties used for all visual types
			base.OnRender(device);

			// This ensures that the base offset clipping comes after drawing a canvas
			device.BeginLayer(new LayerInfo()
			{
				Transform = new Core.Transform.TranslateTransform(VisualOffsetX, VisualOffsetY),
				PixelsPerUnit = this.PixelsPerUnit,
				CoordinateSystem = this.CoordinateSystem,
				CoordinateTransform = CoordinateTransform,
				Width = this.Width,
				Height = this.Height
			});

			// Do nothing if there is no visual
			RootVisual?.Render(device);

			device.EndLayer();

			device.EndLayer();

			// Script output is drawn in its own default layer, outside the coordinate transforms,
			// at the top-left of the transformed content bounds.
			if (_printBuilder.Length > 0)
			{
				device.BeginLayer(new LayerInfo());
				var textElement = new TextElement(_printBuilder.ToString(), new SolidBrush(Colors.Magenta))
				{
					Background = new SolidBrush(Colors.Black)
				};
				textElement.Measure(TransformedContentBounds.Extent);
				textElement.Arrange(new Area(TransformedContentBounds.X, TransformedContentBounds.Y, textElement.DesiredSize.Width, textElement.DesiredSize.Height));
				textElement.Render(device);
				device.EndLayer();
			}
		}

		/// <summary>
		/// Dispatches on runtime type. Inline scripts are skipped here, and libraries are
		/// registered by name only.
		/// </summary>
		private void addScripts(object obj)
		{
			if (obj is Scripting.Script script)
			{
				if (!(obj is InlineScript))
				{
					ScriptEngine.AddScript(script);
				}
			}
			else if (obj is ScriptLibrary library)
			{
				ScriptEngine.RegisterScriptLibrary(library.Name);
			}
			else if (obj is ImagingObject imagingObj)
			{
				addScripts(imagingObj);
			}
		}

		private void addScripts(ImagingObject obj)
		{
			// A null property list means there is nothing to scan, and resources are skipped too.
			var fields = ImagingObject.GetProperties(obj);
			if (fields == null)
				return;
			if (!_objectsInScan.Add(obj))
				return;

			// Scan all of the resources
			foreach (var item in obj.Resources)
			{
				var itemObj = item.Value as ImagingObject;
				if (itemObj != null)
				{
					// Non-script imaging resources are exposed to scripts as class instances
					// wrapping the object. Other values are defined as they are. Every resource is
					// still scanned recursively for nested scripts.
					if (!(itemObj is Scripting.Script) && !(itemObj is ScriptLibrary))
					{
						ScriptEngine.DefineVariable(item.Key, ScriptEngine.GenerateClassInstance(itemObj));
					}
				}
				else
				{
					ScriptEngine.DefineVariable(item.Key, item.Value);
				}
				addScripts(item.Value);
			}

			foreach (var field in fields)
			{
				var fieldObj = obj.GetValueExpression(field);

				addScripts(fieldObj);

				// Collection-valued properties are walked element by element, so scripts inside
				// child lists are found. A string value is also enumerable, and its characters
				// simply match none of the script cases.
				var fieldObjEnumerable = fieldObj as IEnumerable;
				if (fieldObjEnumerable != null)
				{
					foreach (var elem in fieldObjEnumerable)
					{
						addScripts(elem);
					}
				}
			}
			_objectsInScan.Remove(obj);
		}

		public void DefineUserVariable(string variableName, object value)
		{
			ScriptEngine.DefineUserVariable(variableName, value);
		}

		#endregion

		#region Invalidation

		public override void InvalidateArrange(bool invalidateChildren = false)
		{
			base.InvalidateArrange(invalidateChildren);

			// Children are invalidated only on request. Otherwise just the composition itself is
			// marked.
			if (invalidateChildren)
			{
				RootVisual?.InvalidateArrange(invalidateChildren);
			}
		}

		public override void InvalidateMeasure(bool invalidateChildren = false)
		{
			base.InvalidateMeasure(invalidateChildren);

			if (invalidateChildren)
			{
				RootVisual?.InvalidateMeasure(invalidateChildren);
			}
		}

		public override void InvalidateRender(bool invalidateChildren = false)
		{
			base.InvalidateRender(invalidateChildren);

			if (invalidateChildren)
			{
				RootVisual?.InvalidateRender(invalidateChildren);
			}

			// Invalidating the composition constitutes a change to the root composition
			CompositionChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Layout

		/// <summary>
		/// (Protected - Override only)
		/// Raised when the compostion should perform a perform a layout update. This should only be raised by layout panels.
		/// The cached desired size is used to arrange children visuals which is a cached result from the 
		/// compostion's measure call. The composition will arrange the child if valid. Please note that 
		/// extent is used for arrange which is the available area for computation. 
		/// </summary>
		/// <param name="finalSize"></param>
		public override void ArrangeOverride(Extent finalSize)
		{
			// Arranges using the cached desired size rather than finalSize, then gives the root
			// visual the resulting bounds.
			base.ArrangeOverride(this.DesiredSize);

			RootVisual?.Arrange(Bounds);
		}

		/// <summary>
		/// (Protected - Override only)
		/// Raised when the composition's desired size needs to be computed. The composition of visuals
		/// uses the visual's desired size to bound the root visual. If the root visual is not set, 
		/// the current desired size is returned. Visuals are measured based on the completely transformed bounds
		/// of the visual. Rotation and scale thus affects the overall measurement including the mutually
		/// exclusive scale with transform which collapses the viewport.
		/// </summary>
		/// <param name="availableSize"></param>
		/// <returns></returns>
		public override Extent MeasureOverride(Extent availableSize)
		{
			if (RootVisual != null)
			{
				return RootVisual.Measure(availableSize);
			}
			return base.DesiredSize;
		}

		#endregion

		#region Helpers

		public Area MeasureVisual(string visualName)
		{
			var visual = this.FindVisualByName(visualName);

			if (visual != null)
			{
				return MeasureVisual(visual);
			}
			else
			{
				return Area.Empty;
			}
		}

		/// <summary>
		/// When the visual's measure is stale, the whole composition is measured, arranged and
		/// measured again so that the transformed bounds reflect the final layout.
		/// </summary>
		public Area MeasureVisual(Visual visual)
		{
			if (visual != null)
			{
				// Make a world size estimate arrange based on the minimum size and arrange it 
				// to get a measure of the final bounds
				if (!visual.IsMeasureValid)
				{
					this.Measure(base.DesiredSize);
					this.Arrange(base.Bounds);
					this.Measure(base.DesiredSize);
				}

				return visual.TransformedContentBounds;
			}

			return Area.Empty;
		}

		public Visual FindVisualByName(string name)
		{
			return findVisualByName(this.RootVisual, name);
		}

		/// <summary>
		/// Depth-first search returning the first match. Only Panel children are descended, so
		/// visuals nested inside other container types are not found.
		/// </summary>
		private Visual findVisualByName(Visual visual, string name)
		{
			if (visual == null)
			{
				return null;
			}

			if (string.Equals(name, visual.Name))
			{
				return visual;
			}

			if (visual is Panel p)
			{
				foreach (var c in p.Children)
				{
					var v = findVisualByName(c, name);
					if (v != null)
					{
						return v;
					}
				}
			}

			return null;
		}

		#endregion

		#region Overrides

		protected override double GetPixelsPerUnit()
		{
			return this.PixelsPerUnit;
		}

		protected override CoordinateSystem GetCoordinateSystem()
		{
			return this.CoordinateSystem;
		}

		/// <summary>
		/// Script variables take precedence over declared resources, and wrapped instances are
		/// unwrapped to their underlying object. A variable whose value is null falls through to
		/// the Resources lookup.
		/// </summary>
		public bool TryGetResource(string key, out object resource)
		{
			resource = null;

			if (ScriptEngine.IsVariableDefined(key))
			{
				resource = ScriptEngine.GetVariable(key);

				if (resource is ImagingClassInstance instance)
				{
					resource = instance.ReferenceObject;
				}
			}

			if (resource == null)
			{
				if (this.Resources.ContainsKey(key))
				{
					resource = this.Resources[key];
					return true;
				}
			}
			else
			{
				return true;
			}

			return false;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Int representing the version of the composition
		/// </summary>
		public int Version
		{
			get { return (int)this.GetValue(VersionProperty); }
			set { this.SetValue(VersionProperty, value); }
		}

		/// <summary>
		/// Coordinate system to use to render the base viewport. This is the viewport of which the pixels per unit
		/// transformation is applied. Coordinate system transformation also inverts the viewport. Setting the
		/// width of the viewport will change the viewport measurement.
		/// </summary>
		public CoordinateSystem CoordinateSystem
		{
			get { return (CoordinateSystem)this.GetValue(CoordinateSystemProperty); }
			set { this.SetValue(CoordinateSystemProperty, value); }
		}

		/// <summary>
		/// Additional coordinate transform to use to perform final transformation of the view port.
		/// Coordinate transform is mutally exclusive to a coordinate system.
		/// </summary>
		public Core.Transform.Transform CoordinateTransform
		{
			get { return (Core.Transform.Transform)this.GetValue(CoordinateTransformProperty); }
			set { this.SetValue(CoordinateTransformProperty, value); }
		}

		/// <summary>
		/// Gets the render size given the device specification.
		/// </summary>
		public Extent PixelRenderSize
		{
			get
			{
				// Example: a render size of 100 x 50 at 3 pixels per unit gives 300 x 150.
				return new Extent(this.RenderSize.Width * this.PixelsPerUnit, this.RenderSize.Height * this.PixelsPerUnit);
			}
		}

		/// <summary>
		/// Gets/sets the number of pixels per unit (or dots per unit on some devices)
		/// </summary>
		public double PixelsPerUnit
		{
			get { return (double)this.GetValue(PixelsPerUnitProperty); }
			set { this.SetValue(PixelsPerUnitProperty, value); }
		}

		/// <summary>
		/// Gets the content bounds of the rooT visual
		/// </summary>
		public override Area ContentBounds
		{
			get
			{
				return RootVisual?.ContentBounds ?? base.ContentBounds;
			}
		}

		/// <summary>
		/// Gets the fully transformed bounds of the visual, that is the content bounds
		/// that is transformed by the visual's transform. This allows for a content transform
		/// that is not visible on screen.
		/// </summary>
		public override Area TransformedContentBounds
		{
			get
			{
				return RootVisual?.TransformedContentBounds ?? base.TransformedBounds;
			}
		}

		/// <summary>
		/// Gets/sets the root visual of the composition. The root visual is respected is the engine
		/// metric to perform the final collapse of the transform. The root visual sets the final
		/// bounds of the composition on arrange. The root visual is measured to retrieve ContentBounds
		/// which is used to automatically layout the root visual for composition.
		/// </summary>
		public Visual RootVisual
		{
			get { return (Visual)this.GetValue(RootVisualProperty); }
			set { this.SetValue(RootVisualProperty, value); }
		}

		#endregion

		#region Serialization Support

		/// <summary>
		/// Upgrades the composition to the latest version.
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="version"></param>
		public static void UpgradeComposition(Stream stream, int version)
		{
		}

		/// <summary>
		/// Deserialize a composition from an XML string object.
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		public static Composition Deserialize(string xml)
		{
			// The writer stays open until the nested read finishes, because disposing it would
			// also close the memory stream.
			using (var ms = new MemoryStream())
			using (var sw = new StreamWriter(ms))
			{
				sw.Write(xml);
				sw.Flush();

				ms.Position = 0;
				return Deserialize(ms);
			}
		}

		/// <summary>
		/// Deserialize a composition from a stream object.
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public static Composition Deserialize(Stream stream)
		{
			var settings = new XmlReaderSettings
			{
				IgnoreWhitespace = true,
				IgnoreComments = true
			};
			var reader = XmlReader.Create(stream, settings);

			return (Composition)XmlUtil.ReadXml(reader);
		}

		/// <summary>
		/// Serialize a composition to an XML string object.
		/// </summary>
		/// <returns></returns>
		public string Serialize()
		{
			using (var ms = new MemoryStream())
			{
				// Rewinding is needed because the writer leaves the stream positioned at its end.
				Serialize(ms);

				ms.Position = 0;
				using (var sr = new StreamReader(ms))
				{
					return sr.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Serialize the composition to a stream object.
		/// </summary>
		/// <param name="stream"></param>
		public void Serialize(Stream stream)
		{
			var settings = new System.Xml.XmlWriterSettings()
			{
				OmitXmlDeclaration = true,
				Indent = true,
				IndentChars = "\t"
			};
			var writer = System.Xml.XmlWriter.Create(stream, settings);

			XmlUtil.WriteXml(writer, this);

			writer.Flush();
		}

		#endregion
	}
}
