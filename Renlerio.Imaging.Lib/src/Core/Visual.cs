/*
 * Abstract base for renderable elements. It stores name, visibility, opacity, transform and an
 * effects list as imaging properties and runs a cached measure, arrange and render cycle. Setting
 * a property whose metadata marks it as affecting measure, arrange or render clears the matching
 * validity flag on this visual and on every ancestor Visual. Render skips visuals that are not
 * visible, opens device layers for opacity, transform and effects, and calls OnPreRender and then
 * the subclass's OnRender. It then closes exactly the layers it opened. Effects get this visual as
 * parent when added to the list and lose it when removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Core.Effect;
using Renlerio.Imaging.Lib.Core.Transform;
using Renlerio.Imaging.Lib.Scripting;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace Renlerio.Imaging.Lib.Core
{
    [Serializable]
    public abstract class Visual : ImagingObject
    {
        public static readonly ImagingProperty NameProperty = ImagingProperty.Register("Name", typeof(string), typeof(Visual), null);
        public static readonly ImagingProperty VisibilityProperty = ImagingProperty.Register("Visibility", typeof(Visibility), typeof(Visual), Visibility.Visible, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));
        public static readonly ImagingProperty OpacityProperty = ImagingProperty.Register("Opacity", typeof(double), typeof(Visual), 1.0, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsRender));

        public static readonly ImagingProperty TransformProperty = ImagingProperty.Register("Transform", typeof(Transform.Transform), typeof(Visual), null, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

        /* Effects */
        protected static readonly ImagingPropertyKey EffectsPropertyKey = ImagingProperty.RegisterReadOnly("Effects", typeof(IList<Effect.Effect>), typeof(Visual), null, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsRender));
        /// <summary>
        /// Public identity of the read-only Effects property; writing it needs the protected key.
        /// </summary>
        public static readonly ImagingProperty EffectsProperty = EffectsPropertyKey.Property;

        /// <summary>
        /// The handler is attached before the list is stored, so each effect added later, through
        /// AddEffect or directly through Effects, gets this visual as parent.
        /// </summary>
        protected Visual()
        {
            ObservableCollection<Effect.Effect> effects = new ObservableCollection<Effect.Effect>();
            effects.CollectionChanged += Effects_CollectionChanged;

            SetValue(EffectsPropertyKey, effects);
        }

        /// <summary>
        /// An effect is unparented only if its parent is still this visual, so one already moved
        /// elsewhere keeps its new parent.
        /// </summary>
        private void Effects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                    ((Effect.Effect)item).SetParent(this);
            }

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    if (Equals(((Effect.Effect)item).GetParent(), this))
                        ((Effect.Effect)item).SetParent(null);
                }
            }
        }

        [Scriptable]
        public void ClearEffects()
        {
            // ObservableCollection.Clear raises a Reset with no OldItems, so the change handler
            // cannot unparent these effects; they are unparented here before the list is cleared.
            foreach (var effect in this.Effects)
            {
                if (Equals(effect.GetParent(), this))
                    effect.SetParent(null);
            }

            this.Effects.Clear();
        }

        [Scriptable]
        public void AddEffect(Effect.Effect effect)
        {
            this.Effects.Add(effect);
        }

        /// <summary>
        /// The index is a double for scripting and is truncated by the cast, so 1.9 inserts at 1.
        /// An index out of range throws from Insert.
        /// </summary>
        [Scriptable]
        public void InsertEffect(double effectIndex, Effect.Effect effect)
        {
            this.Effects.Insert((int)effectIndex, effect);
        }

        [Scriptable]
        public void RemoveEffect(Effect.Effect effect)
        {
            this.Effects.Remove(effect);
        }

        /// <summary>
        /// Returns null rather than throwing for an index outside 0..Count-1. With three effects,
        /// 2.7 returns the element at index 2.
        /// </summary>
        [Scriptable]
        public Effect.Effect GetEffect(double effectIndex)
        {
            if (effectIndex >= 0 && effectIndex < this.Effects.Count)
                return this.Effects[(int)effectIndex];

            return null;
        }

        [Scriptable]
        public double GetEffectsCount()
        {
            return this.Effects.Count;
        }

        protected virtual void OnPreRender(RenderDevice device)
        {
        }

        public void Render(RenderDevice device)
        {
            if (this.Visibility != Visibility.Visible)
                return;

            OnPreRender(device);

            var layerCount = 0;
            // A new layer is opened when no layer is active, the subclass asks for one, opacity
            // differs from the device's, the transform is a different instance, or any effect is
            // present. The transform test is by reference, so an equal but separate transform
            // still opens a layer.
            if (!device.HasLayer || IsNewLayer || Opacity != device.CurrentOpacity || !ReferenceEquals(this.Transform, device.CurrentTransform) || this.Effects.Count > 0)
            {
                // The outer layer carries opacity, pixels-per-unit, transform and the last effect.
                // The other effects nest inside it from second-to-last to first, so effects [A, B,
                // C] open layers C, B, A and layerCount reaches 3.
                device.BeginLayer(new LayerInfo
                {
                    Opacity = Opacity,
                    PixelsPerUnit = GetPixelsPerUnit(),
                    Transform = this.Transform,
                    Effect = this.Effects.LastOrDefault()?.CreateRuntimeEffect(device.GetType())
                });
                layerCount++;

                if (this.Effects.Count > 1)
                {
                    for (int e = this.Effects.Count - 2; e >= 0; e--)
                    {
                        device.BeginLayer(new LayerInfo { Effect = this.Effects[e].CreateRuntimeEffect(device.GetType()) });
                        layerCount++;
                    }
                }
            }

            OnRender(device);

            // Ends exactly as many layers as were begun above, which is zero when no layer was
            // needed.
            for (int layer = 0; layer < layerCount; layer++)
                device.EndLayer();
        }

        protected abstract void OnRender(RenderDevice device);

        /// <summary>
        /// The invalidate calls pass false, so this visual and its parents are marked dirty.
        /// </summary>
        protected override void OnValueSet(ImagingProperty property, object oldValue, object newValue)
        {
            // Each flag bit is tested on its own, so a combined flag triggers every matching
            // invalidation. Properties without metadata invalidate nothing, and the base call
            // comes after the invalidations.
            if (property.Metadata != null)
            {
                if ((property.Metadata.Flags & ImagingPropertyMetadataFlags.AffectsMeasure) == ImagingPropertyMetadataFlags.AffectsMeasure)
                    InvalidateMeasure(false);

                if ((property.Metadata.Flags & ImagingPropertyMetadataFlags.AffectsArrange) == ImagingPropertyMetadataFlags.AffectsArrange)
                    InvalidateArrange(false);

                if ((property.Metadata.Flags & ImagingPropertyMetadataFlags.AffectsRender) == ImagingPropertyMetadataFlags.AffectsRender)
                    InvalidateRender(false);
            }

            base.OnValueSet(property, oldValue, newValue);
        }

        /// <summary>
        /// In this class a true argument only clears this visual's flag and does not touch
        /// children. False also walks up every ancestor Visual.
        /// </summary>
        public virtual void InvalidateArrange(bool invalidateChildren = false)
        {
            IsArrangeValid = false;

            if (!invalidateChildren)
            {
                var parent = this.GetParent() as Visual;
                if (parent != null)
                    parent.InvalidateArrange(false);
            }
        }

        public virtual void InvalidateMeasure(bool invalidateChildren = false)
        {
            IsMeasureValid = false;

            if (!invalidateChildren)
            {
                var parent = this.GetParent() as Visual;
                if (parent != null)
                    parent.InvalidateMeasure(false);
            }
        }

        public virtual void InvalidateRender(bool invalidateChildren = false)
        {
            IsRenderValid = false;

            if (!invalidateChildren)
            {
                var parent = this.GetParent() as Visual;
                if (parent != null)
                    parent.InvalidateRender(false);
            }
        }

        public Coordinate ActualPosition { get; private set; }

        public Extent DesiredSize { get; private set; }

        public Extent RenderSize { get; private set; }

        public Extent ActualSize { get; private set; }

        public bool IsArrangeValid { get; private set; }

        public bool IsMeasureValid { get; private set; }

        public bool IsRenderValid { get; private set; }

        internal virtual bool IsNewLayer { get { return false; } }

        [XmlIgnore]
        internal double VisualOffsetX { get; private set; }

        [XmlIgnore]
        internal double VisualOffsetY { get; private set; }

        /// <summary>
        /// Does nothing while the arrange flag is valid. ActualPosition is the transformed top-left
        /// of the area, while VisualOffsetX and VisualOffsetY keep its untransformed origin. A
        /// collapsed visual is arranged with Extent.Empty, so its sizes become empty.
        /// </summary>
        public void Arrange(Area finalArea)
        {
            if (IsArrangeValid)
                return;

            Coordinate actualPos;
            if (this.Transform == null)
                actualPos = finalArea.TopLeft;
            else
                actualPos = this.Transform.TransformArea(finalArea).TopLeft;

            ActualPosition = actualPos;

            VisualOffsetX = finalArea.X;
            VisualOffsetY = finalArea.Y; 

            if (this.Visibility != Visibility.Collapsed)
            {
                ArrangeOverride(finalArea.Extent);
                IsArrangeValid = true;
            }
            else
            {
                ArrangeOverride(Extent.Empty);
                IsArrangeValid = true;
            }
        }

        /// <summary>
        /// Collapsed is checked before the cache, so a collapsed visual reports an empty size even
        /// when its flag was already valid. Otherwise a valid cached DesiredSize is returned even
        /// if availableSize has changed, until InvalidateMeasure clears the flag.
        /// </summary>
        public Extent Measure(Extent availableSize)
        {
            if (this.Visibility == Visibility.Collapsed)
            {
                DesiredSize = Extent.Empty;
                IsMeasureValid = true;
                return this.DesiredSize;
            }

            if (IsMeasureValid)
                return DesiredSize;

            DesiredSize = MeasureOverride(availableSize);

            IsMeasureValid = true;
            return this.DesiredSize;
        }

        /// <summary>
        /// ActualSize is the extent after the transform and RenderSize the one before it; both feed
        /// the bounds properties below.
        /// </summary>
        public virtual void ArrangeOverride(Extent finalSize)
        {
            ActualSize = this.Transform?.TransformExtent(finalSize) ?? finalSize;
            RenderSize = finalSize;
        }

        public virtual Extent MeasureOverride(Extent availableSize)
        {
            return Extent.Empty;
        }

        /// <summary>
        /// Walks up the parent chain, so a visual with no parent Visual yields 1.0 unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual double GetPixelsPerUnit()
        {
            double maxPixelsPerUnit = 1.0;

            var parentVisual = GetParent() as Visual;
            if (parentVisual != null)
                maxPixelsPerUnit = parentVisual.GetPixelsPerUnit();

            return maxPixelsPerUnit;
        }

        protected virtual CoordinateSystem GetCoordinateSystem()
        {
            var coordinateSystem = CoordinateSystem.Default;

            var parentVisual = GetParent() as Visual;
            if (parentVisual != null)
                coordinateSystem = parentVisual.GetCoordinateSystem();

            return coordinateSystem;
        }

        /// <summary>
        /// Bounds uses the untransformed offsets and RenderSize, while TransformedBounds uses
        /// ActualPosition and ActualSize, both set by Arrange.
        /// </summary>
        public virtual Area Bounds => new Area(VisualOffsetX, VisualOffsetY, RenderSize.Width, RenderSize.Height);

        public virtual Area ContentBounds => this.Bounds;

        public Area TransformedBounds => new Area(this.ActualPosition.X, this.ActualPosition.Y, this.ActualSize.Width, this.ActualSize.Height);

        public virtual Area TransformedContentBounds => this.TransformedBounds;

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public double Opacity
        {
            get { return (double) GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public Transform.Transform Transform
        {
            get { return (Transform.Transform) GetValue(TransformProperty); }
            set { SetValue(TransformProperty, value); }
        }

        public IList<Effect.Effect> Effects => (IList<Effect.Effect>) GetValue(EffectsPropertyKey.Property);
    }
}
