using System;
using System.Linq;
using System.Xml;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.ConfigurationParsing.Parsers
{
  /// <summary>Processes configuration XML relevant to parsing configurator options.</summary>
  public class OptionParser
  {
    private readonly EngineParseContext _engineContext;
    private readonly CurrentCategoryParseContext _categoryContext;
    private readonly CurrentOptionParseContext _optionContext;

    /// <summary>Creates an option parser.</summary>
    public OptionParser(EngineParseContext engineContext, CurrentCategoryParseContext categoryContext, CurrentOptionParseContext optionContext)
    {
      _engineContext = engineContext;
      _categoryContext = categoryContext;
      _optionContext = optionContext;
    }

    /// <summary>Processes the option element.</summary>
    public void Parse(XmlTextReader configXmlTextReader)
    {
      // An option without an id is reported and skipped in full, and the selection index is not
      // advanced.
      var optId = configXmlTextReader.GetAttribute("id");
      if (string.IsNullOrWhiteSpace(optId))
      {
        reportBadOption();
        _engineContext.ReadToEndOfCurrentElement(configXmlTextReader);
      }
      else
      {
        try
        {
          // Any failure while loading or processing the option is logged and the option is
          // recorded as missing, so one bad option does not end the parse.
          var opt = _engineContext.EngineProxy.LoadOptionById(optId);
          processOption(configXmlTextReader, optId, opt);
        }
        catch (Exception ex)
        {
          Log.WriteException(ex,
            "Unable to load option [" + optId + "] referenced in configuration.",
            LogVerbosity.Normal);
          // Clears the option context so that child elements of the failed option are not applied
          // to an earlier selection.
          _optionContext.Selection = null;
          _optionContext.PropSheetInfo = null;
          _optionContext.RuntimeId = null;
          processFailedOption(configXmlTextReader, optId);
        }
        // Advances even after a failure, so repeated entries of the same option id keep their
        // positions when matched by index.
        _optionContext.SelectionIndex++;
      }
    }

    private void reportBadOption()
    {
      var logMessage = "Invalid option specification detected in configuration XML; Category: " + _categoryContext.Id;
      Log.WriteError(logMessage);
      _engineContext.ParseMessages.Add(new BadOptionMessage(_categoryContext.Id, null));
    }

    private void processOption(XmlTextReader configXmlTextReader, string optId,
      IUserOption opt)
    {
      var cat = opt.Category;
      _categoryContext.IsRuntimeCat = cat.IsRuntimeCategory;
      var runtimeId = configXmlTextReader.GetAttribute("runtimeId");

      // Reset selection index if we're processing another option:
      if (!string.Equals(optId, _categoryContext.LastOptionId, StringComparison.OrdinalIgnoreCase))
      {
        _categoryContext.LastOptionId = optId;
        _optionContext.SelectionIndex = 0;
      }

      // We don't want to do anything with the input if this is a runtime option
      // that we've already processed:
      if (!string.IsNullOrWhiteSpace(runtimeId) && _categoryContext.RuntimeIds.Contains(runtimeId))
        // No more to do here
        return;

      // Never create a "new" selection in a runtime category. This ensures that the original index 0 will be used for
      // resolving the selection going forward. We don't want to foul any relations on the static option without
      // knowing about it. It's better to lose the runtime option than jeapordize relations in the static option!
      _optionContext.Selection = getSelection(opt, cat.IsRuntimeCategory, runtimeId);

      // Parse option props:
      if (_optionContext.Selection != null)
      {
        processSelection(configXmlTextReader, cat, runtimeId);
      }
    }

    private ISelection getSelection(IUserOption opt, bool isRuntimeCategory,
      string runtimeId)
    {
      ISelection selection = null;
      // if we have a Key for RuntimeSelections cache then use it for retrival
      if (runtimeId != null & isRuntimeCategory)
      {
        string rtId = runtimeId;
        selection = opt.EnumSelections(s => s.Id == rtId).FirstOrDefault();
      }
      // If we didn't find a selection matching runtimeId, AddToConfig
      if (selection == null && !isRuntimeCategory)
      {
        selection = opt.AddToConfig(null, null, null);
      }
      // if still not found search by selection counter (index)
      if (selection == null && opt.SelCount > _optionContext.SelectionIndex)
      {
        selection = opt.EnumSelections().ElementAtOrDefault(_optionContext.SelectionIndex);
      }

      return selection;
    }

    private void processSelection(XmlTextReader configXmlTextReader, IUserCategory cat, string runtimeId)
    {
      _optionContext.PropSheetInfo = cat.PropSheetInfo;
      // For multioptions in runtime categories, this will cause inherited properties not to be saved as static identical properties
      if (!string.IsNullOrWhiteSpace(runtimeId) && (cat.IsMultiOption || _categoryContext.IsRuntimeCat))
      {
        // Constant overrides are allowed for multi-option runtime ids in static categories and
        // never for runtime categories.
        _optionContext.AllowConstantOverride = !_categoryContext.IsRuntimeCat;
        _engineContext.EngineProxy.UpdateSelectionProperty(_optionContext.Selection,
          "SalesCode", runtimeId, _optionContext.PropSheetInfo);
        _optionContext.RuntimeId = runtimeId;
        if (_categoryContext.IsRuntimeCat)
        {
          _categoryContext.RuntimeIds.Add(runtimeId);
        }
      }
      else
      {
        _optionContext.RuntimeId = null;
        _optionContext.AllowConstantOverride = false;
      }

      parseChildConfigId(configXmlTextReader);
      parseRid(configXmlTextReader);
    }

    private void parseRid(System.Xml.XmlTextReader configXmlTextReader)
    {
      string rid = configXmlTextReader.GetAttribute("rid");
      if (string.IsNullOrEmpty(rid)) return;
      _optionContext.Selection.RecordId = rid;
      _engineContext.EngineProxy.SetSelectionProperty(_optionContext.Selection, 
        _optionContext.PropSheetInfo.RecordIdRow, rid);
    }

    private void parseChildConfigId(XmlTextReader configXmlTextReader)
    {
      var childConfigId = configXmlTextReader.GetAttribute("childconfigid");
      int parsedLineItemId;
      // A missing or non-numeric childconfigid is ignored, and so is any parent link for it.
      if (!int.TryParse(childConfigId, out parsedLineItemId)) return;
      if (parsedLineItemId > _engineContext.MaxChildConfigLineItemId)
      {
        _engineContext.MaxChildConfigLineItemId = parsedLineItemId;
      }
      if (_optionContext.Selection is ConfigurableSelection parent)
      {
        // Dictionary.Add throws on a repeated child id; the exception is caught in Parse and the
        // option is reported as missing.
        _engineContext.ParentSelections.Add(parsedLineItemId, parent);
      }
    }

    private void processFailedOption(System.Xml.XmlTextReader configXmlTextReader, string optId)
    {
      var description = optId;
      // Scans forward only to recover a readable description for the missing-options list,
      // stopping at the option's end tag.
      if (!configXmlTextReader.IsEmptyElement)
      {
        while (configXmlTextReader.Read())
        {
          if (configXmlTextReader.Name == "description")
          {
            if (!configXmlTextReader.IsEmptyElement)
            {
              configXmlTextReader.Read();
              description = configXmlTextReader.Value;
            }
            break;
          }
          if (configXmlTextReader.NodeType == XmlNodeType.EndElement &&
            configXmlTextReader.Name == "option")
          {
            break;
          }
        }
      }
      // Falls back to the option id when no description element is found before the end tag.
      _engineContext.MissingOptions.Add(description);
    }
  }
}
