/*
 * Streams configuration XML once, forward only, and pushes what it finds into an engine through
 * IConfigParserEngineProxy. The constructor builds one engine context plus a category context and
 * an option context, and passes the same context objects to the end-tag, option and property
 * parsers. State set by one element, such as the current category id or the current selection, is
 * therefore seen by the handlers of later elements and cleared again by end tags. Only if the
 * streaming pass succeeds does Parse clear initial-selection mode, process cross references,
 * import runtime categories in a second XPath pass, and stamp revision, timestamp and completion.
 */
using System.Collections.Generic;
using System.Xml;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.ConfigurationParsing.Parsers
{
  /// <summary>Encapsulates the parsing of configurator state information in a string of XML.</summary>
  public class ConfigurationParser
  {
    private readonly List<string> _missingOptions;
    private readonly ConfigurationParserMessageSet _parseMessages;

    private readonly EngineParseContext _engineParseContext;
    private readonly CurrentCategoryParseContext _currentCategoryContext;
    private readonly CurrentOptionParseContext _currentOptionContext;

    private readonly EndTagParser _endTagParser;
    private readonly OptionParser _optionParser;
    private readonly PropertyParser _propertyParser;

    private readonly IConfigParserEngineProxy _engineProxy;
    private readonly bool _isRootEngine;

    /// <summary>Creates a configuration parser, which will use the provided <see cref="proxy" /> to update the
    /// engine with the specified data from the configuration XML.</summary>
    public ConfigurationParser(IConfigParserEngineProxy engineProxy, List<string> missingOptions,
      ConfigurationParserMessageSet parseMessages, bool isRootEngine)
    {
      _missingOptions = missingOptions;
      _parseMessages = parseMessages;
      _engineProxy = engineProxy;
      _isRootEngine = isRootEngine;

      // Set before any context is built so every update made while streaming counts as an initial
      // selection; Parse clears it only after a successful stream, so a failed parse leaves it
      // true.
      _engineProxy.CreatingInitialSelections = true;

      var isUserAccessReadOnly = _engineProxy.IsUserAccessReadOnly;
      // Read once here; the flag travels in the engine context and is passed to every quantity and
      // price update.
      var readOnlyBehaviorIsDefault = ExpSettings.Site.CPQ.ReadOnlyLoadBehavior == ReadOnlyLoadBehavior.Default;
      _engineParseContext = new EngineParseContext(_engineProxy, isUserAccessReadOnly, readOnlyBehaviorIsDefault,
        _missingOptions, _parseMessages);
      _currentCategoryContext = new CurrentCategoryParseContext();
      _currentOptionContext = new CurrentOptionParseContext();

      _endTagParser = new EndTagParser(_currentCategoryContext, _currentOptionContext);
      _optionParser = new OptionParser(_engineParseContext, _currentCategoryContext, _currentOptionContext);
      _propertyParser = new PropertyParser(_engineParseContext, _currentCategoryContext, _currentOptionContext);
    }

    /// <summary>Parses the configuration XML and updates the engine accordingly.  It returns true if the parsing was
    /// successful, and false otherwise.</summary>
    public bool Parse(string lineItemXml)
    {
      // False comes only from a lineitem tag whose series or model is unresolved or unavailable;
      // the engine then keeps whatever was applied so far and none of the steps below run.
      if (!parseLineItemXml(lineItemXml)) return false;

      _engineProxy.CreatingInitialSelections = false;
      // Runs once every option in the XML has been selected.
      _engineProxy.ProcessXrefsAllSelectedOptions();
      if (_engineProxy.HasRuntimeCategory())
      {
        // Runtime category options are not reached by the streaming pass, so the same XML string
        // is read again with XPath.
        var runtimeCategoriesParser = new RuntimeCategoriesParser(this._engineProxy);
        runtimeCategoriesParser.Parse(lineItemXml);
      }

      // Highest childconfigid seen on any option, tracked by the option parser during the stream.
      _engineProxy.LastChildConfigLineItemId = _engineParseContext.MaxChildConfigLineItemId;
      // Stored revision is one more than the configuration document revision in the refreshed user
      // state, in invariant culture; for example revision 4 stores "5".
      _engineProxy.SetSystemProperty(SystemProperty.documentrevision,
        (StateManagement.UserState.Get(refreshTransientData: true).CompatEngineGraph.ConfigurationDocument.Revision + 1)
          .ToString(System.Globalization.CultureInfo.InvariantCulture));
      _engineProxy.UpdateTimestamp(SystemProperty.configupdatedon);
      // an explicit update must follow the call to UpdateTimestamp when we're working with a nested engine
      // in order to sync the child config date back to the parent engine:
      _engineProxy.ParseComplete = true;

      return true;
    }

    private bool parseLineItemXml(string lineItemXml)
    {
      // Element fragment mode lets the string be read without a parser context; a null XmlResolver
      // keeps external resources from being resolved.
      using (var configXmlTextReader = new XmlTextReader(lineItemXml, XmlNodeType.Element, (XmlParserContext)null))
      {
        configXmlTextReader.XmlResolver = null;
        // Only start and end tags are dispatched; handlers that need text advance the reader onto
        // it themselves, and any other text is passed over by this loop.
        while (configXmlTextReader.Read())
        {
          if (configXmlTextReader.NodeType == XmlNodeType.Element)
          {
            // The lineitem handler is the only one whose false result stops the parse, at the
            // first failure.
            if (!parseElement(configXmlTextReader))
            {
              return false;
            }
          }
          else if (configXmlTextReader.NodeType == XmlNodeType.EndElement)
          {
            // End tags clear the current category id or the current selection.
            _endTagParser.Parse(configXmlTextReader);
          }
        }
      }
      return true;
    }

    private bool parseElement(XmlTextReader configXmlTextReader)
    {
      // Names match case-sensitively; unlisted elements are ignored, while their child elements
      // are still dispatched by the outer loop.
      switch (configXmlTextReader.Name)
      {
        case "lineitem":
          var lineItemOpeningTagParser = new LineItemOpeningTagParser(_engineParseContext);
          if (!lineItemOpeningTagParser.Parse(configXmlTextReader, _isRootEngine))
            return false;
          break;
        case "category":
          parseCategory(configXmlTextReader);
          break;
        case "option":
          _optionParser.Parse(configXmlTextReader);
          break;
        case "description":
          // For a non-empty element the reader moves onto its content so Value is the text; an
          // empty element supplies the element node's empty Value. The selection may be null here.
          if (!configXmlTextReader.IsEmptyElement) configXmlTextReader.Read();
          _engineParseContext.EngineProxy.UpdateSpecialProperty(_currentOptionContext.Selection,
            _currentOptionContext.RuntimeId, "Description", configXmlTextReader.Value, _currentOptionContext.PropSheetInfo);
          break;
        case "unitprice":
          parseUnitPrice(configXmlTextReader);
          break;
        case "quantity":
          parseQuantity(configXmlTextReader);
          break;
        case "property":
          _propertyParser.Parse(configXmlTextReader);
          break;
        case "childconfigs":
          var childConfigsParser = new ChildConfigsParser(_engineParseContext);
          childConfigsParser.ParseChildConfigs(configXmlTextReader);
          break;
      }
      return true;
    }

    private void parseCategory(XmlTextReader configXmlTextReader)
    {
      // Stored even when blank, so later properties are looked up under the blank id.
      _currentCategoryContext.Id = configXmlTextReader.GetAttribute("id");
      if (string.IsNullOrWhiteSpace(_currentCategoryContext.Id))
      {
        reportBadCategory(_engineParseContext.ParseMessages);
        _engineParseContext.ReadToEndOfCurrentElement(configXmlTextReader);
      }
      else
      {
        // A valid category starts clean: runtime ids from the previous category and all option
        // selection state are reset, restarting the selection index at 0.
        _currentCategoryContext.RuntimeIds.Clear();
        _currentOptionContext.RuntimeId = null;
        _currentOptionContext.Selection = null;
        _currentOptionContext.SelectionIndex = 0;
      }
    }

    private static void reportBadCategory(ConfigurationParserMessageSet parseMessages)
    {
      Log.WriteError("Invalid category specification detected in configuration XML.");
      parseMessages.Add(new BadCategoryMessage(null));
    }

    private void parseQuantity(XmlTextReader configXmlTextReader)
    {
      // Quantity needs a current selection; without one, for example after an option failed to
      // load, the element is ignored.
      if (_currentOptionContext.Selection == null)
        return;
         
      // Only the literal "1" marks an override; a missing or other value is false.
      var isOverridden = configXmlTextReader.GetAttribute("isoverridden") == "1";
      if (!configXmlTextReader.IsEmptyElement) configXmlTextReader.Read();
      _engineParseContext.EngineProxy.UpdateQuantityOrPrice(_currentOptionContext.Selection,
        _currentOptionContext.PropSheetInfo.QtyRow, configXmlTextReader.Value, _currentOptionContext.AllowConstantOverride, 
        isOverridden, _engineParseContext.IsDefaultReadOnlyBehavior);
    }

    private void parseUnitPrice(XmlTextReader configXmlTextReader)
    {
      if (_currentOptionContext.Selection == null)
        return;

      var isOverridden = configXmlTextReader.GetAttribute("isoverridden") == "1";
      if (!configXmlTextReader.IsEmptyElement) configXmlTextReader.Read();
      _engineParseContext.EngineProxy.UpdateQuantityOrPrice(_currentOptionContext.Selection,
        _currentOptionContext.PropSheetInfo.PriceRow, configXmlTextReader.Value, _currentOptionContext.AllowConstantOverride, 
        isOverridden, _engineParseContext.IsDefaultReadOnlyBehavior);
      // The same price text is also copied into the saved-price row.
      _engineParseContext.EngineProxy.SetSelectionProperty(_currentOptionContext.Selection,
        _currentOptionContext.PropSheetInfo.SavedPriceRow, configXmlTextReader.Value);
    }
  }
}
