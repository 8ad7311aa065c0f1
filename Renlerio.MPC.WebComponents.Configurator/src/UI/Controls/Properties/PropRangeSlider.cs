/*
 * Renders a property as an HTML range slider: a shell of fill, track, thumb and value divs
 * followed by an input of type range whose attributes carry limits, value and behavior for
 * client-side script. List properties get list and listVal attributes, other properties get
 * numeric min, max and value, and both then get event handlers, step, custom attributes and width.
 * Numeric limits come from the category range, with property-linked constraints looked up through
 * the engine's category option info.
 */
using System.Collections.Generic;

using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.Core.Utility;

using System;
using System.Web;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls.Properties
{
  internal sealed class PropRangeSlider : PropertyBase
  {
    private readonly SliderSettings _settings;

    public PropRangeSlider(UIPropDefn propDefn)
      : base(propDefn)
    {
      this._settings = new SliderSettings(propDefn.Property.DisplaySettings);
    }

    internal override ControlType ControlType => ControlType.Slider;

    internal override void RenderControl(
      JavascriptStringWriter writer,
      string forOptionClientId,
      PropertyStyleBase style,
      List<StringPair> customAttributes,
      bool insideMergedCell,
      PropertyGridValue value,
      bool forPreview = false,
      PropGridType gridLayout = PropGridType.Flow,
      PropertyRenderContext renderContext = null)
    {
      // The vis=0 attribute hides the value text unless the settings mark the value as always
      // visible.
      string valueVisibility = this._settings.IsValueVisable ? string.Empty : "vis=0";
      BrowserType browser = this.PropDefn.UIDefn.Browser;
      bool inGridLayout = gridLayout != PropGridType.Flow;
      writer.Write("<div class=xSliderShell>");
      writer.Write("<div class=xSliderFill></div>");
      writer.Write("<div class=xSliderTrack></div>");
      writer.Write("<div class=xSliderThumb></div>");
      writer.Write("<div class=xSliderValue " + valueVisibility);
      this.RenderStyle(writer, style, KnownControlProperty.None);
      writer.Write("></div>");
      writer.Write("<input type=range class=xSlider dType=R");
      // A list property definition selects list mode; any other property is treated as numeric.
      if (this.PropDefn is UIListPropDefn propDefn)
        this.renderListSliderAttributes(writer, style, value, propDefn, inGridLayout);
      else
        this.renderNumericSliderAttributes(writer, value);
      this.renderInCommonAttributes(writer, style, customAttributes, browser);
      this.RenderFormattingAttributes(writer);
      writer.Write(" /></div>");
    }

    private void renderInCommonAttributes(
      JavascriptStringWriter writer,
      PropertyStyleBase style,
      List<StringPair> customAttributes,
      BrowserType browser)
    {
      // IE uses onchange while other browsers use oninput, which fires as the thumb moves; with
      // UpdateOnMouseUp the mouseup handler gets the event and a keydown handler is added.
      if (ClientBrowser.IsIE(browser))
        writer.Write(this._settings.UpdateOnMouseUp ? " onmouseup='expUpdateRangeSlider(this, event)' onchange='expUpdateRangeSlider(this)' onkeydown='expHandleRangeKeyDown(this, event)'" : " onchange='expUpdateRangeSlider(this, event)'");
      else
        writer.Write(this._settings.UpdateOnMouseUp ? " onmouseup='expUpdateRangeSlider(this, event)' oninput='expUpdateRangeSlider(this)' onkeydown='expHandleRangeKeyDown(this, event)'" : " oninput='expUpdateRangeSlider(this, event)'");
      writer.Write(" onfocus=rangeOnFocus(this) onblur=rangeOnBlur(this)");
      writer.Write(string.Format(" step={0}", this._settings.Step));
      if (this.PromptOnChange)
        writer.Write(" chgPrompt=':CTL_CHANGEPROMPT'");
      if (customAttributes != null)
      {
        foreach (Pair<string, string> customAttribute in customAttributes)
          writer.WriteSingleQuotedValuePair(" " + customAttribute.First, customAttribute.Second);
      }
      // Width is written only when the style supplies one.
      string controlWidth = style.GetControlWidth();
      if (!string.IsNullOrEmpty(controlWidth))
        writer.Write(" sliderWidth=" + controlWidth);
    }

    private void renderNumericSliderAttributes(
      JavascriptStringWriter writer,
      PropertyGridValue value)
    {
      NumericRange<double> range = this.getRange();
      // An empty or missing value gives 0; this value is the fallback for any limit that cannot be
      // resolved.
      double defVal = value != null && !string.IsNullOrEmpty(value.Value?.ToString()) ? Convert.ToDouble(value.Value) : 0.0;
      double minConstraintValue = this.getConstraintValue(range.GetMinConstraint(), defVal);
      double maxConstraintValue = this.getConstraintValue(range.GetMaxConstraint(), defVal);
      // Min and Max keep the bounds ordered even when constraints are inverted: min 10 and max 2
      // render min='2' max='10'. With no constraints and value 7, both bounds fall back to 7.
      writer.Write(string.Format(" min='{0}' max='{1}'", Math.Min(minConstraintValue, maxConstraintValue), Math.Max(minConstraintValue, maxConstraintValue)));
      // Without a value only the bounds are written, and the slider is never disabled.
      if (value == null)
        return;
      if (!string.IsNullOrEmpty(value.Value?.ToString()))
      {
        writer.Write(string.Format(" value={0}", value.Value));
        if (this.PromptOnChange)
          writer.Write(string.Format(" defVal={0}", value.Value));
      }
      if (!value.IsReadOnly)
        return;
      writer.Write(" disabled");
    }

    /// <summary>
    /// A fixed constraint value wins; a property-linked constraint uses that property's value if it
    /// parses as a double; otherwise defVal is used.
    /// </summary>
    private double getConstraintValue(Constraint<double> constraint, double defVal)
    {
      if (constraint.IsConstrained && constraint.Value.HasValue)
        return constraint.Value.Value;
      double result;
      return constraint.IsProperty && this.tryGetPropertyValue(constraint, out result) ? result : defVal;
    }

    private void renderListSliderAttributes(
      JavascriptStringWriter writer,
      PropertyStyleBase style,
      PropertyGridValue value,
      UIListPropDefn listPropDefn,
      bool inGridLayout)
    {
      // A list in the value's custom attribute overrides the definition's list.
      string list = (string) (value?.CustomAttribute("list") ?? listPropDefn.ListDefn.List);
      TwoColumnProp comboBoxDropDown = style.ComboBoxDropDown;
      // An empty list leaves the input with no list, value or disabled attributes.
      if (string.IsNullOrEmpty(list))
        return;
      if (!list.StartsWith("expList"))
        writer.Write(" initialize='true'");
      // Both branches HTML-encode the list; grid layouts use the raw writer variant.
      if (inGridLayout)
        writer.WriteSingleQuotedValuePairRaw(" list", HttpUtility.HtmlEncode(list));
      else
        writer.WriteSingleQuotedValuePair(" list", HttpUtility.HtmlEncode(list));
      if (this.parseBoolProp(comboBoxDropDown, "displayDetails"))
        writer.WriteSingleQuotedValuePair(" sliderDisplayColumn", "2");
      bool propertyAllowBlanks = listPropDefn.AllowBlanks;
      bool styleAllowsBlank = this.parseBoolProp(comboBoxDropDown, "allowBlank");
      // Blanks need the style's allowBlank plus either the property's AllowBlanks or BlankIsNull
      // nullability; style true, AllowBlanks false and BlankIsNull gives true, while style false
      // always gives false.
      bool allowBlank = propertyAllowBlanks && styleAllowsBlank || styleAllowsBlank && this.PropDefn.Nullability == PropertyNullability.BlankIsNull;
      if (allowBlank)
        writer.WriteSingleQuotedValuePair(" sliderAllowBlank", "true");
      if (value == null)
        return;
      // An empty value is written as '-' when blanks are allowed, otherwise it is written empty.
      string listVal = HttpUtility.HtmlEncode(string.IsNullOrEmpty(value.Value?.ToString()) && allowBlank ? "-" : value.Value?.ToString());
      writer.Write(" listVal='" + listVal + "'");
      if (this.PromptOnChange)
        writer.Write(" defVal='" + listVal + "'");
      if (!value.IsReadOnly)
        return;
      writer.Write(" disabled");
    }

    private bool parseBoolProp(TwoColumnProp props, string propName)
    {
      bool result;
      // The non-short-circuit & still works because result is false when parsing fails; a missing
      // props object or entry gives false, and only text parsing as true gives true.
      return bool.TryParse(props?[propName]?.First, out result) & result;
    }

    private NumericRange<double> getRange()
    {
      // The range comes from the category that holds this property's row.
      UserCategory forRow = this.PropDefn.UIDefn.Engine.CategoryOptionInfo.GetCategoryByRow(this.PropDefn.Property.Row);
      return forRow.GetRange(forRow.GetProperty(this.PropId), null);
    }

    private bool tryGetPropertyValue(Constraint<double> constraint, out double result)
    {
      IUserCategoryOptionInfo categoryOptionInfo = this.PropDefn.UIDefn.Engine.CategoryOptionInfo;
      // Relative constraints read from this property's own category row; others look up the
      // category by the constraint's id.
      UserCategory userCategory = (constraint.IsRelativeProperty ? categoryOptionInfo.GetCategoryByRow(this.PropDefn.Property.Row) : categoryOptionInfo.GetCategoryById(constraint.CategoryId));
      string s = userCategory.GetPropValue(userCategory.GetProperty(constraint.PropertyId), null).ToString();
      return double.TryParse(s, out result);
    }

    private class SliderSettings
    {
      public readonly bool UpdateOnMouseUp;
      public readonly bool IsValueVisable;
      public readonly decimal Step;

      public SliderSettings(PropertyDisplaySettings settings)
      {
        // When RangeSettings is null both flags come from ListSettings, which must then be
        // present; UponClick maps to UpdateOnMouseUp and AlwaysVisible to IsValueVisable.
        this.UpdateOnMouseUp = settings.RangeSettings == null ? settings.ListSettings.UpdateServer == PropertyRangeUpdateServer.UponClick : settings.RangeSettings.UpdateServer == PropertyRangeUpdateServer.UponClick;
        this.IsValueVisable = settings.RangeSettings == null ? settings.ListSettings.ValueMode == PropertyRangeValueMode.AlwaysVisible : settings.RangeSettings.ValueMode == PropertyRangeValueMode.AlwaysVisible;
        // Step defaults to 1 without range settings.
        this.Step = settings.RangeSettings?.Step ?? 1M;
      }
    }
  }
}
