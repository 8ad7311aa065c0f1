using System;

using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Core.Serialization;

namespace Renlerio.Imaging.Lib.Model {
  /// <summary>
  /// This element can be used to clone its source. The Source will
  /// be cloned the first time this needs to do anything (Measure, Arrange, Render), and then
  /// updated from that time.
  /// </summary>
  [ContentProperty("Source")]
  public class CloneElement : Visual {
    #region Event Handlers
    /// <summary>
    /// Any change to Source drops the cached copy, so the next measure, arrange or render clones
    /// the new source.
    /// </summary>
    private static void SourceProperty_PropertyChanged(object sender, ImagingPropertyChangedEventArgs args) {
      ((CloneElement)sender)._cachedSource = null;
    }
    #endregion

    protected override void OnRender(RenderDevice device) {
      if (this.updateCachedSource()) {
        // The cached copy is drawn, never the source, so the source can stay in its own tree
        // without being reparented.
        this._cachedSource.Render(device);
      }
    }

    public override Extent MeasureOverride(Extent availableSize) {
      if (this.updateCachedSource()) {
        // this element takes up the same amount of space as its source
        return this._cachedSource.Measure(availableSize);
      }
      else return Extent.Empty;
    }

    public override void ArrangeOverride(Extent finalSize) {
      if (this.updateCachedSource()) {
        // The copy is placed at this element's offset with the full final size, so it sits exactly
        // where this element is.
        this._cachedSource.Arrange(
          new Area(this.VisualOffsetX, this.VisualOffsetY, finalSize.Width, finalSize.Height));
      }
    }

    #region Private methods
    private Boolean updateCachedSource() {
      // The source is cloned only once, until Source changes; a null Source leaves no copy, and
      // every caller then does nothing or returns Extent.Empty.
      if (this._cachedSource == null) this._cachedSource = (Visual)this.Source?.Clone();
      // The script context is set on every call, not only after cloning, so the copy always uses
      // this element as its context.
      this._cachedSource?.SetScriptContext(this);
      return this._cachedSource != null;
    }
    #endregion

    /// <summary>Identifies the <see cref="Source"/> dependency property.</summary>
    public static readonly ImagingProperty SourceProperty =
      ImagingProperty.Register("Source", typeof(Visual), typeof(CloneElement), null,
        new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.AffectsMeasureArrangeRender, 
          SourceProperty_PropertyChanged));

    #region Properties
    private Visual _cachedSource;
    public Visual Source {
      get { return (Visual)this.GetValue(SourceProperty); }
      set { this.SetValue(SourceProperty, value); }
    }
    #endregion
  }
}
