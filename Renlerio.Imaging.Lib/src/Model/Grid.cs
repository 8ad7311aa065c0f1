/*
 * Lays out all visible children in one shared cell, so they overlap instead of lining up. Measure
 * asks each child for its size and keeps the largest, counting margins, then adds padding and the
 * border. Arrange places each child on its own inside the area left after the border and padding,
 * using that child's alignment and margin. Collapsed children are skipped in both passes. The
 * panel keeps no state per child.
 */
using System;
using System.ComponentModel;

using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Model {
  [Serializable]
  public class Grid : Panel {
    /// <summary>
    /// No bookkeeping is needed when children change, because both layout passes walk Children
    /// again every time.
    /// </summary>
    public override void OnChildAdded(Visual child) { }
    public override void OnChildRemoved(Visual child) { }

    #region Measure/Arrange
    /// <summary>
    /// The base ArrangeOverride runs only after every visible child has been given its area.
    /// </summary>
    public override void ArrangeOverride(Extent finalSize) {
      foreach (Visual child in this.Children) {
        // skip empty children or those that aren't visible
        if (child.Visibility == Visibility.Collapsed) continue;

        // calculate child alignment and margins
        Spacing childMargin = Spacing.Empty;
        // A child that is not an ImagingElement gets no margin and sits at the top left at its
        // desired size.
        HorizontalAlignment childHAlign = HorizontalAlignment.Left;
        VerticalAlignment childVAlign = VerticalAlignment.Top;
        if (child is ImagingElement) {
          childMargin = ((ImagingElement)child).Margin;
          childHAlign = ((ImagingElement)child).HorizontalAlignment;
          childVAlign = ((ImagingElement)child).VerticalAlignment;
        }

        // work with child alignment
        Extent bounds = finalSize.Copy();
        // Inflate is called with negated half thicknesses, so the border and then the padding
        // narrow the box before alignment is worked out.
        bounds = bounds.Inflate(-this.BorderThickness.Horizontal / 2, -this.BorderThickness.Vertical / 2);
        bounds.Inflate(-this.Padding.Horizontal / 2, -this.Padding.Vertical / 2);
        // Only Stretch ignores the desired size. For example, a width of 100 with margins of 5 and
        // 5 gives the child a width of 90.
        Double deltaWidth = childHAlign == HorizontalAlignment.Stretch ? bounds.Width - childMargin.Horizontal : child.DesiredSize.Width;
        Double deltaHeight = childVAlign == VerticalAlignment.Stretch ? bounds.Height - childMargin.Vertical : child.DesiredSize.Height;
        Double positionY;
        switch (childVAlign) {
          case VerticalAlignment.Top: {
              positionY = childMargin.Top;
              break;
            }
          // Stretch has already removed the margins from the height, so this reduces to half the
          // vertical margin. A height of 50 with margins of 4 and 6 gives a height of 40 and
          // positionY 5.
          case VerticalAlignment.Stretch: {
              positionY = bounds.Height / 2 - deltaHeight / 2;
              break;
            }
          // The centred spot is shifted by Top minus Bottom margin. A height of 50, a child of 20,
          // a top margin of 4 and a bottom margin of 0 give 15 + 4 = 19.
          case VerticalAlignment.Center: {
              positionY = (bounds.Height / 2 - deltaHeight / 2) - (childMargin.Bottom - childMargin.Top);
              break;
            }
          case VerticalAlignment.Bottom: {
              positionY = bounds.Height - deltaHeight - childMargin.Bottom;
              break;
            }
          default:
            // An alignment outside the four handled values stops arrange with an exception.
            throw new InvalidEnumArgumentException("childVerticalAlignment");
        }
        // The offset is floored at 0 and capped at the final height minus the child height plus
        // the vertical margins. It is then moved past the element's own offset, top border and top
        // padding.
        Double y = this.VisualOffsetY + this.BorderThickness.Top + this.Padding.Top + Math.Min(Math.Max(0, positionY), finalSize.Height - deltaHeight + childMargin.Vertical);
        Double positionX;
        switch (childHAlign) {
          case HorizontalAlignment.Left: {
              positionX = childMargin.Left;
              break;
            }
          case HorizontalAlignment.Stretch: {
              positionX = bounds.Width / 2 - deltaWidth / 2;
              break;
            }
          case HorizontalAlignment.Center: {
              positionX = (bounds.Width / 2 - deltaWidth / 2) - (childMargin.Right - childMargin.Left);
              break;
            }
          // With no border or padding, a width of 100, a desired width of 40 and a right margin of
          // 5 give 55. The cap is 100 - 40 + 10 = 70, so 55 stands.
          case HorizontalAlignment.Right: {
              positionX = bounds.Width - deltaWidth - childMargin.Right;
              break;
            }
          default:
            throw new InvalidEnumArgumentException("childHorizontalAlignment");
        }
        Double x = this.VisualOffsetX + this.BorderThickness.Left + this.Padding.Left + Math.Min(Math.Max(0, positionX), finalSize.Width - deltaWidth + childMargin.Horizontal);

        child.Arrange(new Area(x, y, deltaWidth, deltaHeight));
      }

      base.ArrangeOverride(finalSize);
    }

    public override Extent MeasureOverride(Extent availableSize) {
      // NaN means unset, so it starts from 0. Each axis is then clamped between its Min and Max.
      Double width = !Double.IsNaN(this.Width) ? this.Width : 0;
      Double height = !Double.IsNaN(this.Height) ? this.Height : 0;
      width = Math.Min(Math.Max(width, this.MinWidth), this.MaxWidth);
      height = Math.Min(Math.Max(height, this.MinHeight), this.MaxHeight);
      Extent retval = new Extent(width, height);

      Double childrenWidth = 0;
      Double childrenHeight = 0;
      Spacing? previousChildMargin = null;
      foreach (Visual child in this.Children) {
        // ensure we don't process empty or invisible children
        if (child.Visibility == Visibility.Collapsed) continue;
        // ask children to measure themselves
        child.Measure(availableSize);

        // calculate our minimum size based on our children sizes, margins and padding
        Spacing childMargin = Spacing.Empty;
        if (child is ImagingElement) childMargin = ((ImagingElement)child).Margin;
        // The larger of this child's leading margin and the previous visible child's trailing
        // margin is added, floored at 0, and the widest result wins. Widths of 30 (margins 2/8)
        // and 50 (margins 3/4) give 32, then 50 + 8 = 58.
        childrenWidth = Math.Max(childrenWidth, child.DesiredSize.Width + Math.Max(0, Math.Max(childMargin.Left, (previousChildMargin != null ? previousChildMargin.Value.Right : 0))));
        childrenHeight = Math.Max(childrenHeight, child.DesiredSize.Height + Math.Max(0, Math.Max(childMargin.Top, (previousChildMargin != null ? previousChildMargin.Value.Bottom : 0))));

        previousChildMargin = childMargin;
      }

      // When both Width and Height are set, the children are still measured but their sizes are
      // discarded. The clamped explicit size is returned with no padding or border.
      if (!Double.IsNaN(this.Width) && !Double.IsNaN(this.Height)) {
        // we have a hard Width/Height, override availableSize and return
        width = Math.Min(Math.Max(this.Width, this.MinWidth), this.MaxWidth);
        height = Math.Min(Math.Max(this.Height, this.MinHeight), this.MaxHeight);

        return new Extent(width, height);
      }

      // The last visible child's trailing margin is added. In the example above, 58 + 4 = 62.
      if (previousChildMargin != null) {
        childrenWidth += Math.Max(0, previousChildMargin.Value.Right);
        childrenHeight += Math.Max(0, previousChildMargin.Value.Bottom);
      }
      retval.Width = Math.Max(retval.Width, childrenWidth);
      retval.Height = Math.Max(retval.Height, childrenHeight);

      // Padding enlarges the result only when it is non-empty. Border thickness counts only when a
      // border brush is set.
      if (this.Padding != Spacing.Empty) {
        retval.Inflate(this.Padding.Horizontal / 2, this.Padding.Vertical / 2);
      }
      if (this.Border != null) {
        retval.Inflate(this.BorderThickness.Horizontal / 2, this.BorderThickness.Vertical / 2);
      }
      return retval;
    }
    #endregion

    #region Properties
    public static readonly ImagingProperty PaddingProperty = ImagingProperty.Register("Padding",
      typeof(Spacing), typeof(Grid), default(Spacing),
      new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

    public Spacing Padding {
      get { return (Spacing)this.GetValue(PaddingProperty); }
      set { this.SetValue(PaddingProperty, value); }
    }
    #endregion
  }
}
