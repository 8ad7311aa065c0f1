/*
 * Lines up visible children one after another along Orientation, which is vertical by default.
 * Measure adds up each child's desired length along that axis, with the gaps between neighbours,
 * and keeps the widest child across it. Arrange walks the same children in order with a running
 * position, so each child's place depends on every earlier visible child. Between neighbours only
 * the larger of the two touching margins is used. Alignment only matters across the stacking axis.
 */
using System;
using System.ComponentModel;

using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Model {
  [Serializable]
  public class StackPanel : Panel {
    /// <summary>
    /// Both layout passes read Children each time, so adding or removing a child needs nothing
    /// here.
    /// </summary>
    public override void OnChildAdded(Visual child) { }
    public override void OnChildRemoved(Visual child) { }

    #region Measure/Arrange
    /// <summary>
    /// The running position starts after the leading padding on the stacking axis, and each placed
    /// child moves it forward.
    /// </summary>
    public override void ArrangeOverride(Extent finalSize) {
      Double position;
      switch (this.Orientation) {
        case Orientation.Horizontal:
          // position each child in a horizontal line
          position = this.Padding.Left;
          break;
        case Orientation.Vertical:
          // position each child in a vertical line
          position = this.Padding.Top;
          break;
        // Any other Orientation throws before any child is placed. Because of this, the later
        // switch without a default always takes one of its two cases.
        default:
          throw new InvalidEnumArgumentException("Orientation");
      }

      // Holds the margin of the last visible child. Collapsed children are skipped before it is
      // updated, so gaps are measured between visible neighbours only.
      Spacing? previousChildMargin = null;
      foreach (Visual child in this.Children) {
        // skip empty children or those that aren't visible
        if (child.Visibility == Visibility.Collapsed) continue;

        // A child that is not an ImagingElement gets no margin and top-left alignment.
        Spacing childMargin = Spacing.Empty;
        HorizontalAlignment childHAlign = HorizontalAlignment.Left;
        VerticalAlignment childVAlign = VerticalAlignment.Top;
        if (child is ImagingElement) {
          childMargin = ((ImagingElement)child).Margin;
          childHAlign = ((ImagingElement)child).HorizontalAlignment;
          childVAlign = ((ImagingElement)child).VerticalAlignment;
        }

        // calculate element sizes minus our borders/padding
        Extent bounds = finalSize.Copy();
        // Inflate is called with negated half thicknesses, so the border and then the padding
        // narrow the area used for cross-axis alignment.
        bounds = bounds.Inflate(-this.BorderThickness.Horizontal / 2, -this.BorderThickness.Vertical / 2);
        bounds.Inflate(-this.Padding.Horizontal / 2, -this.Padding.Vertical / 2);

        // Stretch only applies across the stacking axis. Along that axis every child keeps its
        // desired size, whatever its alignment.
        Double deltaWidth = this.Orientation != Orientation.Horizontal && childHAlign == HorizontalAlignment.Stretch ? bounds.Width - childMargin.Horizontal : child.DesiredSize.Width;
        Double deltaHeight = this.Orientation != Orientation.Vertical && childVAlign == VerticalAlignment.Stretch ? bounds.Height - childMargin.Vertical : child.DesiredSize.Height;

        // depending on how we are positioned position the child element
        Double x;
        Double y;
        Orientation orientation = this.Orientation;
        switch (orientation) {
          case Orientation.Horizontal: {
              Double positionY;
              // Cross-axis placement follows Grid. Top uses the top margin. Stretch centres the
              // stretched child. Center shifts the centre by Top minus Bottom margin. Bottom keeps
              // the bottom margin clear.
              switch (childVAlign) {
                case VerticalAlignment.Top: {
                    positionY = childMargin.Top;
                    break;
                  }
                case VerticalAlignment.Stretch: {
                    positionY = bounds.Height / 2 - deltaHeight / 2;
                    break;
                  }
                case VerticalAlignment.Center: {
                    positionY = (bounds.Height / 2 - deltaHeight / 2) - (childMargin.Bottom - childMargin.Top);
                    break;
                  }
                case VerticalAlignment.Bottom: {
                    positionY = bounds.Height - deltaHeight - childMargin.Bottom;
                    break;
                  }
                default:
                  throw new InvalidEnumArgumentException("childVerticalAlignment");
              }

              // Touching margins collapse to the larger one. For a first child with left margin 2,
              // the gap is 2. The next child, with left 3 after a right margin of 8, gets a gap of
              // 8.
              Double previousChildRightMargin = Math.Max(childMargin.Left, (previousChildMargin != null ? previousChildMargin.Value.Right : 0));
              // No padding term is added here, because the position started at Padding.Left. The
              // sum is floored at 0.
              x = this.VisualOffsetX + this.BorderThickness.Left + Math.Max(0, position + previousChildRightMargin);
              // The vertical offset is clamped between 0 and the final height minus the child
              // height plus the vertical margins.
              y = this.VisualOffsetY + this.BorderThickness.Top + this.Padding.Top + Math.Min(Math.Max(0, positionY), finalSize.Height - deltaHeight + childMargin.Vertical);

              child.Arrange(new Area(x, y, deltaWidth, deltaHeight));

              // move to the right for the next child
              position += deltaWidth + previousChildRightMargin;
              break;
            }
          case Orientation.Vertical: {
              Double positionX;
              // Horizontal alignment inside a column follows the same four rules as the vertical
              // case.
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
                case HorizontalAlignment.Right: {
                    positionX = bounds.Width - deltaWidth - childMargin.Right;
                    break;
                  }
                default:
                  throw new InvalidEnumArgumentException("childHorizontalAlignment");
              }

              // Same collapse as the horizontal case: the larger of this top margin and the
              // previous bottom margin.
              Double previousChildBottomMargin = Math.Max(childMargin.Top, (previousChildMargin != null ? previousChildMargin.Value.Bottom : 0));
              // The horizontal offset is floored at 0 and capped at the final width minus the
              // child width plus the horizontal margins, after the left border and padding.
              x = this.VisualOffsetX + this.BorderThickness.Left + this.Padding.Left + Math.Min(Math.Max(0, positionX), finalSize.Width - deltaWidth + childMargin.Horizontal);
              // Padding.Top is already in the position, so only the border and the element's
              // offset are added.
              y = this.VisualOffsetY + this.BorderThickness.Top + Math.Max(0, position + previousChildBottomMargin);

              child.Arrange(new Area(x, y, deltaWidth, deltaHeight));

              // move down for the next child
              position += deltaHeight + previousChildBottomMargin;
              break;
            }
        }
        previousChildMargin = childMargin;
      }

      // The base ArrangeOverride runs only after every visible child has been placed.
      base.ArrangeOverride(finalSize);
    }

    public override Extent MeasureOverride(Extent availableSize) {
      // NaN means unset, so it starts from 0. Each axis is then clamped between its Min and Max.
      Double width = !Double.IsNaN(this.Width) ? this.Width : 0;
      Double height = !Double.IsNaN(this.Height) ? this.Height : 0;
      width = Math.Min(Math.Max(width, this.MinWidth), this.MaxWidth);
      height = Math.Min(Math.Max(height, this.MinHeight), this.MaxHeight);
      Extent retval = new Extent(width, height);

      Double childrenLength = 0;
      Double childrenBreadth = 0;
      Spacing? previousChildMargin = null;
      foreach (Visual child in this.Children) {
        // ensure we don't process empty or invisible children
        if (child.Visibility == Visibility.Collapsed) continue;

        // Each child gets the whole available size, not what remains after earlier children.
        child.Measure(availableSize);

        // calculate our minimum size based on our children sizes, margins and padding
        Spacing childMargin = Spacing.Empty;
        if (child is ImagingElement) childMargin = ((ImagingElement)child).Margin;

        switch (this.Orientation) {
          case Orientation.Horizontal: {
              // Length grows by each desired width plus the collapsed gap. Unlike Grid, the
              // margins here are not floored at 0.
              childrenLength += child.DesiredSize.Width + Math.Max(childMargin.Left, (previousChildMargin != null ? previousChildMargin.Value.Right : 0));
              // Breadth is the tallest child plus both of its vertical margins.
              childrenBreadth = Math.Max(childrenBreadth, child.DesiredSize.Height + childMargin.Vertical);
              break;
            }
          case Orientation.Vertical: {
              // Heights of 20 (margins 4/6) and 30 (margins 2/5) give 24, then 24 + 30 + 6 = 60.
              childrenLength += child.DesiredSize.Height + Math.Max(childMargin.Top, (previousChildMargin != null ? previousChildMargin.Value.Bottom : 0));
              childrenBreadth = Math.Max(childrenBreadth, child.DesiredSize.Width + childMargin.Horizontal);
              break;
            }
          default:
            throw new InvalidEnumArgumentException("Orientation");
        }
        previousChildMargin = childMargin;
      }

      // When both Width and Height are set, the children are still measured, but the clamped
      // explicit size is returned as is.
      if (!Double.IsNaN(this.Width) && !Double.IsNaN(this.Height)) {
        // we have a hard Width/Height, override availableSize and return
        width = Math.Min(Math.Max(this.Width, this.MinWidth), this.MaxWidth);
        height = Math.Min(Math.Max(this.Height, this.MinHeight), this.MaxHeight);

        return new Extent(width, height);
      }

      switch (this.Orientation) {
        case Orientation.Horizontal: {
            if (previousChildMargin != null) childrenLength += previousChildMargin.Value.Right;
            retval.Width = Math.Max(retval.Width, childrenLength);
            retval.Height = Math.Max(retval.Height, childrenBreadth);
            break;
          }
        case Orientation.Vertical: {
            // The last visible child's trailing margin is added. In the example above, 60 + 5 =
            // 65.
            if (previousChildMargin != null) childrenLength += previousChildMargin.Value.Bottom;
            retval.Width = Math.Max(retval.Width, childrenBreadth);
            retval.Height = Math.Max(retval.Height, childrenLength);
            break;
          }
        default:
          throw new InvalidEnumArgumentException("Orientation");
      }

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

    /// <summary>Identifies the <see cref="Orientation"/> dependency property.</summary>
    public static readonly ImagingProperty OrientationProperty =
      ImagingProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), Orientation.Vertical,
        new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

    /// <summary>
    /// Registered for StackPanel apart from Grid's Padding. The default is an empty Spacing, and a
    /// change affects measure, arrange and render.
    /// </summary>
    public static readonly ImagingProperty PaddingProperty = ImagingProperty.Register("Padding",
      typeof(Spacing), typeof(StackPanel), default(Spacing),
      new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender));

    #region Properties
    public Orientation Orientation {
      get { return (Orientation)this.GetValue(OrientationProperty); }
      set { this.SetValue(OrientationProperty, value); }
    }

    public Spacing Padding {
      get { return (Spacing)this.GetValue(PaddingProperty); }
      set { this.SetValue(PaddingProperty, value); }
    }
    #endregion
  }
}
