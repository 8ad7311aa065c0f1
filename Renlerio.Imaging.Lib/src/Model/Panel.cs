/*
 * Abstract container that owns a child collection and lays out, invalidates and renders its
 * children on top of the decorator behavior it inherits. The collection is created and watched in
 * the constructor; each add, remove or refresh goes to the abstract OnChildAdded and
 * OnChildRemoved hooks and then invalidates this panel's measure, arrange and render. Invalidating
 * with invalidateChildren set recurses into every child, and rendering draws the inherited
 * content, then each child in collection order, then the border.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Core.Serialization;
using Renlerio.Imaging.Lib.Scripting;

namespace Renlerio.Imaging.Lib.Model
{
    /// <summary>
    /// Structural panel element, to layout its children.
    /// </summary>
    [Serializable]
    [ContentProperty("Children")]
    public abstract class Panel : Decorator
    {
        #region Fields

        /// <summary>
        /// Filled by ArrangeOverride; they keep their default until the first arrange.
        /// </summary>
        private Area _contentBounds;
        private Area _transformedContentBounds;

        #endregion
        #region Properties

        /// <summary>
        /// The key is protected, so only Panel and its subclasses can pass it to SetValue, while
        /// ChildrenProperty below is public.
        /// </summary>
        protected static readonly ImagingPropertyKey ChildrenPropertyKey = ImagingProperty.RegisterReadOnly("Children", typeof(VisualChildrenCollection), typeof(Panel), defaultValue: null,
                                                                                                          metadata: new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

        public static readonly ImagingProperty ChildrenProperty = ChildrenPropertyKey.Property;

        public override Area ContentBounds => _contentBounds;

        public override Area TransformedContentBounds => _transformedContentBounds;

        public VisualChildrenCollection Children => (VisualChildrenCollection)GetValue(ChildrenPropertyKey.Property);

        #endregion
        #region Lifecycle

        protected Panel()
        {
            // The collection must be stored first, since Children on the next two lines reads it
            // back from the property.
            SetValue(ChildrenPropertyKey, new VisualChildrenCollection());
            Children.SetOwner(this);
            Children.CollectionChanged += Children_CollectionChanged;
        }

        #endregion
        #region Methods

        public override void InvalidateArrange(bool invalidateChildren = false)
        {
            base.InvalidateArrange(invalidateChildren);

            // The flag is passed on, so the whole subtree is invalidated, not just direct
            // children.
            if (invalidateChildren && Children != null)
                foreach (var child in Children) child.InvalidateArrange(invalidateChildren);
        }

        public override void InvalidateMeasure(bool invalidateChildren = false)
        {
            base.InvalidateMeasure(invalidateChildren);

            if (invalidateChildren && Children != null)
                foreach (var child in Children) child.InvalidateMeasure(invalidateChildren);
        }

        public override void InvalidateRender(bool invalidateChildren = false)
        {
            base.InvalidateRender(invalidateChildren);

            if (invalidateChildren && Children != null)
                foreach (var child in Children) child.InvalidateRender(invalidateChildren);
        }

        public override void ArrangeOverride(Extent finalSize)
        {
            base.ArrangeOverride(finalSize);

            // Content bounds equal the arranged Bounds; a set Transform is applied only to the
            // transformed bounds.
            _contentBounds = Bounds.Copy();
            _transformedContentBounds = _contentBounds;

            if (Transform != null)
                _transformedContentBounds = Transform.TransformArea(_transformedContentBounds);
        }

        public abstract void OnChildAdded(Visual child);
        public abstract void OnChildRemoved(Visual child);

        internal override Boolean IsNewLayer => true;

        /// <summary>
        /// Order sets stacking: inherited content first, children over it, and the border rectangle
        /// last so children do not cover it.
        /// </summary>
        protected override void OnRender(RenderDevice device)
        {
            base.OnRender(device);

            // Render children
            foreach (var child in Children)
                child.Render(device);

            // Render stroke last!
            device.DrawRectangle(null, Border, BorderThickness, BorderRadius, InnerBounds, Bounds);
        }

        [Scriptable]
        public void ClearChildren()
        {
            Children.Clear();
        }

        [Scriptable]
        public void AddChild(Visual child)
        {
            Children.Add(child);
        }

        [Scriptable]
        public void InsertChild(Double childIndex, Visual child)
        {
            // The cast truncates toward zero, so 1.9 inserts at index 1.
            Children.Insert((Int32)childIndex, child);
        }

        [Scriptable]
        public void RemoveChild(Visual child)
        {
            Children.Remove(child);
        }

        [Scriptable]
        public Visual GetChild(Double childIndex)
        {
            // The range check runs on the Double before the cast: with 3 children, 2.9 returns
            // Children[2], while -0.5 or NaN fail the check and give null.
            if (childIndex >= 0 && childIndex < Children.Count)
                return Children[(Int32)childIndex];

            return null;
        }

        [Scriptable]
        public Double GetChildrenCount()
        {
            return Children.Count;
        }

        #endregion
        #region Callbacks

        private void Children_CollectionChanged(Object sender, CollectionChangeEventArgs e)
        {
            switch (e.Action)
            {
                case CollectionChangeAction.Add:
                    OnChildAdded((Visual)e.Element);
                    break;

                case CollectionChangeAction.Remove:
                    OnChildRemoved((Visual)e.Element);
                    break;

                case CollectionChangeAction.Refresh:
                    // For Refresh the Element carries the list of affected visuals, and each is
                    // reported through OnChildRemoved.
                    foreach (var child in (IList<Visual>)e.Element)
                    {
                        OnChildRemoved(child);
                    }
                    break;
            }

            // Called without invalidateChildren, so only this panel is marked, whatever the
            // action.
            InvalidateMeasure();
            InvalidateArrange();
            InvalidateRender();
        }

        #endregion
    }
}
