/*
 * Base for elements that paint a background and an optional border. Border brush, thickness and
 * corner radius are stored as registered properties. Measure adds half the border thickness per
 * axis only when a border brush is set. Render draws one rectangle from the outer Bounds and from
 * InnerBounds, which is the render area inset by the thickness.
 */
using System;

using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Model {
  [Serializable]
  public abstract class Decorator : ImagingElement {
    protected Decorator() {
    }

    /// <summary>
    /// Gives the decorator a fixed size through the Width and Height properties.
    /// </summary>
    protected Decorator(Double width, Double height) {
      this.Width = width;
      this.Height = height;
    }

    public override Extent MeasureOverride(Extent availableSize) {
      Extent retval = base.MeasureOverride(availableSize);
      // A nonzero BorderThickness counts toward the measured size only when a Border brush is set.
      if (this.Border != null) {
        retval.Inflate(this.BorderThickness.Horizontal / 2, this.BorderThickness.Vertical / 2);
      }
      return retval;
    }

    protected override void OnRender(RenderDevice device) {
      // The background and border are drawn in one call, which gets both the outer Bounds and the
      // area inside the border.
      device.DrawRectangle(this.Background, this.Border, this.BorderThickness, this.BorderRadius, this.InnerBounds, this.Bounds);
    }

    #region Properties
    public static readonly ImagingProperty BorderProperty = ImagingProperty.Register("Border",
      typeof(Brush), typeof(Decorator));

    public static readonly ImagingProperty BorderThicknessProperty = ImagingProperty.Register("BorderThickness",
      typeof(Spacing), typeof(Decorator), default(Spacing));

    public static readonly ImagingProperty BorderRadiusProperty = ImagingProperty.Register("BorderRadius",
      typeof(CornerRadius), typeof(Decorator), default(CornerRadius));

    /// <summary>
    /// With offset (10, 20), Left 2, Top 3, Horizontal 4, Vertical 6 and a RenderSize of 100x50,
    /// this yields the area (12, 23, 96, 44).
    /// </summary>
    public virtual Area InnerBounds {
      get {
        return new Area(
          this.VisualOffsetX + this.BorderThickness.Left,
          this.VisualOffsetY + this.BorderThickness.Top,
          this.RenderSize.Width - this.BorderThickness.Horizontal,
          this.RenderSize.Height - this.BorderThickness.Vertical);
      }
    }

    public Brush Border {
      get { return (Brush)this.GetValue(Decorator.BorderProperty); }
      set { this.SetValue(Decorator.BorderProperty, value); }
    }

    public Spacing BorderThickness {
      get { return (Spacing)this.GetValue(Decorator.BorderThicknessProperty); }
      set { this.SetValue(Decorator.BorderThicknessProperty, value); }
    }

    public CornerRadius BorderRadius {
      get { return (CornerRadius)this.GetValue(Decorator.BorderRadiusProperty); }
      set { this.SetValue(Decorator.BorderRadiusProperty, value); }
    }
    #endregion
  }
}
