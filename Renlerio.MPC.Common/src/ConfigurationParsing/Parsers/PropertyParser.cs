/*
 * Handles each property element: it looks the property up by the current category id and the
 * property id, reads its value, and writes it to the current option selection or to the
 * engine-level property. Whether anything is written depends on editability, an override
 * attribute, the option's constant-override permission and the engine's read-only or lock state.
 * These inputs come from the category and option handlers through the shared context objects.
 * Blank ids are logged and reported as parse messages.
 */
using System.Text;
using System.Xml;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.ConfigurationParsing.Parsers
{
  /// <summary>Processes configuration XML relevant to parsing configurator properties, setting them in the engine.</summary>
  public class PropertyParser
  {
    private readonly EngineParseContext _engineContext;
    private readonly CurrentCategoryParseContext _categoryContext;
    private readonly CurrentOptionParseContext _optionContext;

    /// <summary>Creates a property parser.</summary>
    public PropertyParser(EngineParseContext engineContext, CurrentCategoryParseContext categoryContext, CurrentOptionParseContext optionContext)
    {
      _engineContext = engineContext;
      _categoryContext = categoryContext;
      _optionContext = optionContext;
    }

    /// <summary>Processes the property element.</summary>
    public void Parse(XmlTextReader configXmlTextReader)
    {
      var propId = configXmlTextReader.GetAttribute("id");
      if (string.IsNullOrWhiteSpace(propId))
      {
        reportBadProperty(_categoryContext.Id, _optionContext.Selection, _optionContext.RuntimeId);
        _engineContext.ReadToEndOfCurrentElement(configXmlTextReader);
      }
      else
      {
        var property = _engineContext.EngineProxy.GetProperty(_categoryContext.Id, propId);
        // Unknown properties are dropped without a message.
        if (property == null) return;
        processProperty(configXmlTextReader, property, propId);
      }
    }

    private void processProperty(XmlTextReader configXmlTextReader, IUserProperty property, string propId)
    {
      var isNull = configXmlTextReader.GetAttribute("isnull");
      // isnull="1" yields a null value whatever the element contains.
      var propIsNull = isNull != null && isNull == "1";
      // The override attribute is honoured only for properties marked overridable.
      var isOverridden = property.IsOverridable && configXmlTextReader.GetAttribute("isoverridden") == "1";
      string value = parseValue(configXmlTextReader, propIsNull);

      // SubCatID bypasses the editability rules and goes through the special-property update with
      // the current runtime id.
      if (propId == "SubCatID")
      {
        _engineContext.EngineProxy.UpdateSpecialProperty(_optionContext.Selection, _optionContext.RuntimeId, "SubCatID",
          value, _optionContext.PropSheetInfo);
      }
      else setPropertyValue(property, propId, isOverridden, value);
    }

    private void setPropertyValue(IUserProperty property, string propId, bool isOverridden, string value)
    {
      // book/req09:7_25 and book/req09:7_33 the 3/2007 Last Call defect list updated/changed these requirements
      if ((property.IsEditable && !property.IsCalculated) || isOverridden ||
        (_optionContext.AllowConstantOverride && _engineContext.EngineProxy.HasFlag(property.Row, (long)PropSheetFlag.CanMakeConstant)))
      {
        // Reached when the property is editable and not calculated, explicitly overridden, or the
        // option allows constant override and the row has CanMakeConstant. Without a selection,
        // only a static property in a named category whose row is neither list-calculated nor
        // read-only after quote is set at engine level.
        if (_optionContext.Selection != null)
        {
          _engineContext.EngineProxy.SetSelectionProperty(_optionContext.Selection, property.Row, value);
          // A CRM_Price value is mirrored into the saved-price row when the category has one,
          // meaning a row index above 0.
          if (_optionContext.PropSheetInfo.SavedPriceRow > 0 && propId == "CRM_Price")
          {
            _engineContext.EngineProxy.SetSelectionProperty(_optionContext.Selection,
              _optionContext.PropSheetInfo.SavedPriceRow, value);
          }
        }
        else if (!string.IsNullOrEmpty(_categoryContext.Id) && property.IsStatic &&
          !_engineContext.EngineProxy.HasFlag(property.Row, (long)PropSheetFlag.CalculatedByList) &&
          !_engineContext.EngineProxy.HasFlag(property.Row, (long)PropSheetFlag.ReadOnlyAfterQuote))
        {
          //FB59686: If we have a static category, category name stored in _category and Selection is null and property is static then
          // This logic is used to cover the conditional dependencies of Static property with ConfigPrice tags 
          _engineContext.EngineProxy.SetProperty(value, property.Row);
        }
      }
      else if ((_engineContext.IsReadOnly ||
        _engineContext.EngineProxy.GetSystemProperty<int>(SystemProperty.lockstate) != 0) && _engineContext.IsDefaultReadOnlyBehavior)
      {
        // Reached when the write rules fail but the engine is read-only or its lockstate is
        // nonzero and default read-only load behavior applies; the stored value is then loaded
        // anyway.
        if (_optionContext.Selection != null)
          _engineContext.EngineProxy.SetSelectionProperty(_optionContext.Selection, property.Row, value);
        else
          _engineContext.EngineProxy.SetProperty(value, property.Row);
      }
      // Runs after whichever branch was taken, including none, so with a selection and a
      // saved-price row a CRM_Price value always reaches that row.
      if (_optionContext.Selection != null && _optionContext.PropSheetInfo.SavedPriceRow > 0 && propId == "CRM_Price")
      {
        _engineContext.EngineProxy.SetSelectionProperty(_optionContext.Selection,
          _optionContext.PropSheetInfo.SavedPriceRow, value);
      }
    }

    /// <summary>
    /// Returns null for isnull, an empty string for an empty element or a non-text first child, and
    /// otherwise that text; for example &lt;property id="x"&gt;12&lt;/property&gt; gives "12" and
    /// &lt;property id="x"/&gt; gives "".
    /// </summary>
    private string parseValue(XmlTextReader configXmlTextReader, bool isNull)
    {
      string val;
      if (isNull)
      {
        val = null;
        if (!configXmlTextReader.IsEmptyElement)
          configXmlTextReader.Read();
      }
      else if (!configXmlTextReader.IsEmptyElement)
      {
        configXmlTextReader.Read();
        val = configXmlTextReader.NodeType == XmlNodeType.Text ? configXmlTextReader.Value : string.Empty;
      }
      else
      {
        val = string.Empty;
      }
      return val;
    }

    private void reportBadProperty(string categoryId, ISelection sel, string runtimeId)
    {
      // Log text reads like "Category: C; Option: O (R)", with the option and runtime parts only
      // when known.
      var sb = new StringBuilder();
      sb.Append("Invalid property specification detected in configuration XML; ");
      sb.AppendFormat("Category: {0}", categoryId);
      if (sel != null)
      {
        sb.AppendFormat("; Option: {0}", sel.Id);
        if (!string.IsNullOrWhiteSpace(runtimeId))
        {
          sb.AppendFormat(" ({0})", runtimeId);
        }
      }
      Log.WriteError(sb.ToString());
      // The option reported is the runtime id if present, else the selection id, else null.
      _engineContext.ParseMessages.Add(new BadPropertyMessage(categoryId, runtimeId ?? (sel != null ? sel.Id : null), null));
    }
  }
}
