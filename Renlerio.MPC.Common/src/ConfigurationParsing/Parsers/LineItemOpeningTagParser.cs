/*
 * Reads a lineitem start tag, resolves its series and model from identifier caches, checks that
 * the model or model variant is still available for the price list, and initializes the engine for
 * the parse. Parse returns false after logging whenever resolution or availability fails, which
 * stops the whole configuration parse. On success it copies optional system properties from the
 * same tag: created and modified dates, draft, lock and forward state, and the next revision
 * number. Only the root engine also takes the tag's user configuration date as its effective date.
 */
using System.Globalization;
using System.Xml;
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.ConfigurationParsing.Parsers
{
  /// <summary>Parses the opening <c>lineitem</c> element of a block of child configurator state XML.</summary>
  public class LineItemOpeningTagParser
  {
    private readonly EngineParseContext _engineContext;

    /// <summary>Creates an opening tag parser for the <c>lineitem</c> element.</summary>
    public LineItemOpeningTagParser(EngineParseContext engineContext)
    {
      _engineContext = engineContext;
    }

    /// <summary>Parses the opening tag of a <c>lineitem</c> XML snippet which serves as a child configuration
    /// persisted for a configurable product option.</summary>
    public bool Parse(XmlTextReader configXmlTextReader, bool isRootEngine)
    {
      // The context's read-only flag is combined with the tag's islocked flag to decide whether
      // the engine is initialized read-only.
      var initData = parseLineItemInitData(configXmlTextReader, _engineContext.IsReadOnly);
      if (initData == null) return false;

      // Nested engines keep their effective date; only the root reads userconfigurationdate.
      if (isRootEngine)
      {
        var effectiveConfigurationDate = configXmlTextReader.GetAttribute("userconfigurationdate");
        _engineContext.EngineProxy.SetEffectiveConfigurationDate(effectiveConfigurationDate, initData);
      }

      _engineContext.EngineProxy.InitEngineForParse(initData.Series, initData.PriceListModelIdentifier,
        initData.LineItemId, initData.IsReadOnlyOrLocked);
      parseSystemProperties(configXmlTextReader, initData.IsLocked);
      return true;
    }

    private LineItemInitData parseLineItemInitData(XmlTextReader r, bool isReadOnly)
    {
      var seriesId = r.GetAttribute("seriesid");
      var modelId = r.GetAttribute("modelid");
      var modelVariantId = r.GetAttribute("modelvariantid");
      var lineItemId = r.GetAttribute("id");

      var initData = new LineItemInitData();
      // A missing id becomes -1; otherwise the attribute text goes through int.Parse.
      initData.LineItemId = lineItemId != null ? int.Parse(lineItemId) : -1;

      initData.Series = IdentifiersUtil.GetSeriesFromCache(seriesId);
      // Series is resolved before the model; a null or empty seriesid is logged as NULL/EMPTY.
      if (initData.Series.Unresolved)
      {
        Log.Write("Unresolved series id in XML: " + (string.IsNullOrEmpty(seriesId) ? "NULL/EMPTY" : seriesId));
        return null;
      }

      initData.Model = getLineItemModel(seriesId, modelId, modelVariantId);
      if (initData.Model == null) return null;

      // Only the literal "1" locks the line item.
      initData.IsLocked = r.GetAttribute("islocked") == "1";
      initData.IsReadOnlyOrLocked = isReadOnly || initData.IsLocked;
      // Built from the resolved model and the raw variant id, which may be null.
      initData.PriceListModelIdentifier = new PriceListModelIdentifier(initData.Model, modelVariantId);

      return initData;
    }

    private ModelIdentifier getLineItemModel(string seriesId, string modelId, string modelVariantId)
    {
      // An unresolved model is logged and returns null, which makes Parse return false.
      var model = IdentifiersUtil.GetModelFromCache(seriesId, modelId);

      if (model.Unresolved)
      {
        Log.Write("Unresolved model id in XML: " + (string.IsNullOrEmpty(modelId) ? "NULL/EMPTY" : modelId));
        return null;
      }

      // verify we haven't lost our availability for this model due to a series constraint that may have
      // been applied to the price list in use since the model was last used/configured:
      if (modelVariantId != null)
      {
        // With a variant id the model is wrapped as a variant identifier, so availability is
        // checked for the variant and the variant identifier is what gets returned.
        model = new ModelVariantIdentifier(model, modelVariantId);
        if (!_engineContext.EngineProxy.IsModelVariantAvailableForPriceList((ModelVariantIdentifier)model))
        {
          Log.Write(string.Format("The model '{0}' is no longer available due to a price list constraint on series.",
            model));
          return null;
        }
      }
      else
      {
        if (!_engineContext.EngineProxy.IsModelAvailableForPriceList(model))
        {
          Log.Write(string.Format("The model '{0}' is no longer available due to a price list constraint on series.",
            model));
          return null;
        }
      }
      return model;
    }

    private void parseSystemProperties(XmlTextReader configXmlTextReader, bool isLocked)
    {
      var createdOn = configXmlTextReader.GetAttribute("createdon");
      var modifiedOn = configXmlTextReader.GetAttribute("modifiedon");
      var revision = configXmlTextReader.GetAttribute("revision");
      var forwardState = configXmlTextReader.GetAttribute("forwardstate");
      // Draft and lock are only ever set to "1" here and are never cleared by this method.
      var isDraft = configXmlTextReader.GetAttribute("isdraft") == "1";
      // Set from lineitem and/or config XML:
      if (createdOn != null)
        _engineContext.EngineProxy.SetSystemProperty(SystemProperty.configcreatedon, createdOn);
      if (isDraft)
        _engineContext.EngineProxy.SetSystemProperty(SystemProperty.isdraft, "1");
      if (isLocked) // isLocked is redundant with flags
        _engineContext.EngineProxy.SetSystemProperty(SystemProperty.lockstate, "1");
      if (forwardState != null)
        _engineContext.EngineProxy.SetSystemProperty(SystemProperty.forwardstate, forwardState);

      // Modified date is set on every engine, but only the root config also takes it as its
      // timestamp.
      if (modifiedOn != null)
      {
        _engineContext.EngineProxy.SetSystemProperty(SystemProperty.configmodifiedon, modifiedOn);
        // Initialize this since it's possible that there is nothing after the root element:
        if (_engineContext.EngineProxy.IsRootConfig)
        {
          _engineContext.EngineProxy.ModifiedOnTimeStamp = modifiedOn;
        }
      }
      if (revision != null)
      {
        int existingRevisionNumber;
        // A non-numeric revision leaves the parsed value 0, storing "1"; "7" stores "8".
        int.TryParse(revision, out existingRevisionNumber);
        _engineContext.EngineProxy.SetSystemProperty(SystemProperty.configrevision,
          (existingRevisionNumber + 1).ToString(System.Globalization.CultureInfo.InvariantCulture));
      }
    }
  }
}
