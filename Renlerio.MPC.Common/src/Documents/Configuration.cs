/*
 * Builds and reads the MPC configuration XML: an mpcconfiguration root holding lineitem elements,
 * with nested childconfigs. A Configuration instance wraps one CompatEngine. GetXml and
 * GetLineItemXml both call appendLineItemXml, which walks the engine's model, categories,
 * selections and property-sheet calculator. It writes each lineitem's attributes first, then its
 * child elements, and recurses into child engines under childconfigs. The static members parse
 * existing XML strings with XPath to pull out single line items, ids, series, flags and counts.
 * The legacy-data setting is read once at construction and switches which label, hide and required
 * data is written.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Globalization;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Xml.XPath;
using Renlerio.MPC.Common.Integration.PropertyMappings;

namespace Renlerio.MPC.Common.Documents {
  /// <summary>
  /// A class for getting configuration XML per lineitem or series of lineitems.
  /// </summary>
  public class Configuration : IConfigDocument {
    #region Member Variables
    /// <summary>
    /// The XPath strings in the static methods repeat these element names literally, so renaming a
    /// constant alone changes what is written but not what is searched for.
    /// </summary>
    public const string RootElementName = "mpcconfiguration";
    public const string LineItemElementName = "lineitem";
    public const string EmptyConfiguration = "<mpcconfiguration />";

    /// <summary>
    /// Both date attributes are written only on root configurations and only when CleanXml is not
    /// requested; the user date appears only when an override date exists.
    /// </summary>
    public const string AttrCalcConfigDate = "origconfigurationdate";
    public const string AttrUserConfigDate = "userconfigurationdate";
    /// <summary>
    /// ExtractLineItemId returns this when no id attribute is found, and ExtractAllSeriesId treats
    /// it as "every line item" rather than as an id.
    /// </summary>
    public const int NoLineItemId = -1;
    public const int NoRevision = -1;
    /// <summary>
    /// The engine serialized by the instance methods; it is checked by validate on each call, not
    /// in the constructor.
    /// </summary>
    private readonly CompatEngine _engine;
    /// <summary>
    /// When true, the labels block is omitted, categories always carry required and hide, standard
    /// options are marked, and properties of printable categories get a label attribute.
    /// </summary>
    private readonly bool _saveLegacyConfigData;
    #endregion Member Variables

    /// <summary>
    /// Creates a configuration XML object using the specified CompatEngine object
    /// </summary>
    /// <param name="engine"></param>
    public Configuration(CompatEngine engine) {
      _engine = engine;
      // Captured once, so a later change to the site setting does not affect XML written by an
      // existing instance.
      _saveLegacyConfigData = ExpSettings.Site.CPQ.SaveLegacyConfigurationData;
    }

    /// <summary>
    /// This function will generate the required xml before generating the final xml
    /// </summary>
    public string GetXml(ConfigurationOptions options) {
      // Throws before any XML is produced if the engine or its series or model id is missing.
      validate(_engine);

      // The lambda writes the lineitem inside the root opened by the static overload, so the root
      // here is never indented regardless of FormatXml.
      return GetXml(_engine, w => appendLineItemXml(w, _engine, options));
    }

    /// <summary>
    /// This function will generate the required xml before generating the final xml of the additional engine
    /// </summary>
    internal static string GetXml(CompatEngine engine, Action<XmlTextWriter> fnWriteLine = null) {
      // WriteStartDocument takes the encoding for its declaration from this writer, which is given
      // UTF-8 here.
      var sw = new StringWriterWithEncoding(new StringBuilder(), Encoding.UTF8);
      var w = new XmlTextWriter(sw)
              {
                Formatting = Formatting.None
              };
      // With fnWriteLine null the result is just a declaration and an empty root carrying seriesid
      // and modelid.
      w.WriteStartDocument();
      w.WriteStartElement(RootElementName);
      w.WriteAttributeString("seriesid", engine.SeriesId);
      w.WriteAttributeString("modelid", engine.ModelId);
      // The callback runs after the root's attributes are written, so anything it writes becomes
      // child content of the root.
      fnWriteLine?.Invoke(w);
      w.WriteEndDocument();
      // WriteEndDocument above closes every still-open element, including the root, so no explicit
      // WriteEndElement is needed; Close flushes to the StringWriter before it is read.
      w.Close();

      return sw.ToString();
    }

    /// <param name="options">Options for formatting the XML</param>
    public string GetLineItemXml(ConfigurationOptions options = ConfigurationOptions.None) {
      // Any failure, including validate's argument exceptions, is rethrown as a general Exception
      // with the original kept as the inner exception.
      try {
        validate(_engine);

        var sw = new StringWriterWithEncoding(new StringBuilder(), Encoding.UTF8);
        // Only FormatXml controls indentation; the result has a declaration followed directly by a
        // lineitem element with no mpcconfiguration root.
        var w = new XmlTextWriter(sw)
                  {
                    Formatting = options.HasFlag(ConfigurationOptions.FormatXml) ? Formatting.Indented : Formatting.None
                  };
        w.WriteStartDocument();
        appendLineItemXml(w, _engine, options);
        w.WriteEndDocument();
        w.Close();

        return sw.ToString();
      }
      catch (Exception ex) {
        throw new Exception("An error occurred generating the configuration XML.", ex);
      }
    }

    #region Static Members

    /// <summary>
    /// Gets the XML of a single line item.
    /// </summary>
    /// <param name="configXml"></param>
    /// <param name="lineItemId"></param>
    /// <param name="useOrdinal">When set, the line item id is taken as its position in the document</param>
    /// <returns></returns>
    public static string ExtractLineItemXml(string configXml, int lineItemId, bool useOrdinal) {
      // Null or empty input gives the same notfound document as a lookup miss, not null.
      if (string.IsNullOrEmpty(configXml)) {
        return "<mpcconfiguration>" + "<notfound />" + "</mpcconfiguration>";
      }
      // Input that already starts with a lineitem element is returned unchanged without checking
      // its id; a leading declaration or whitespace makes it fall through to the XPath lookup
      // instead.
      if (configXml.StartsWith("<lineitem")) {
        return configXml;
      }
      // GetLineItemNav returns null for a negative id or a blank string, which also yields the
      // notfound document here.
      var nav = GetLineItemNav(configXml, lineItemId, useOrdinal);
      return (nav != null) ? nav.OuterXml : ("<mpcconfiguration>" + "<notfound />" + "</mpcconfiguration>");
    }

    /// <summary>
    /// Gets the XML for the child config
    /// </summary>
    /// <param name="configXml">The XML of the root config where the child exists</param>
    /// <param name="childLineItemId">The lineitem id of the child configuration</param>
    /// <returns></returns>
    public static string ExtractChildLineItemXml(string configXml, int childLineItemId) {
      string value;
      // Unlike the other extract methods, this one logs and returns null on empty input, on a
      // missing child and on any exception, and never throws.
      if (string.IsNullOrEmpty(configXml)) {
        Renlerio.Common.Utility.Log.WriteError("Unable to retrieve the child configuration xml because the configuration was empty.");
        return null;
      }
      try {
        var nav = XmlCommon.GetNavigator(configXml);
        // The leading // finds a matching child lineitem under any childconfigs at any depth; the
        // first match in document order is used.
        var configNav = nav.SelectSingleNode($"//childconfigs/lineitem[@id={childLineItemId}]");
        if (configNav == null) {
          Renlerio.Common.Utility.Log.WriteError($"Unable to find the xml for a child config with ID {childLineItemId}");
          return null;
        }
        value = configNav.OuterXml;
      }
      catch (Exception ex) {
        Renlerio.Common.Utility.Log.WriteException(ex, "An error occured while extracting the child configuration xml.");
        return null;
      }
      return value;
    }

    public static XPathNavigator GetLineItemNav(string configXml, int lineItemId, bool useOrdinal = false) {
      // A negative id or blank XML returns null before parsing; parse errors from GetNavigator are
      // not caught here.
      if (string.IsNullOrWhiteSpace(configXml) || lineItemId < 0) {
        return null;
      }
      XPathNavigator navigator = XmlCommon.GetNavigator(configXml);
      XPathNavigator xPathNavigator;
      if (useOrdinal) {
        // XPath positions start at 1, so ordinal 0 selects lineitem[1], and lineItemId 2 selects
        // the third top-level line item.
        xPathNavigator = navigator.SelectSingleNode("//mpcconfiguration/lineitem[" + (lineItemId + 1) + "]");
      }
      else {
        // The id attribute is compared as a string, so an attribute written as "03" would not
        // match 3.
        xPathNavigator = navigator.SelectSingleNode("//mpcconfiguration/lineitem[@id=\"" + lineItemId + "\"]");

        // This is to handle a special scenario in which a lineitem created from GSC/AE (does not support lineitem ID). If
        // we receive a lineID that we didn't find, but it was zero, try to get the line item by ordinal position.
        if ((xPathNavigator == null) && (lineItemId == 0)) {
          // The fallback applies only to id 0, and its result is discarded when that first line
          // item has any id attribute; for example, a first lineitem with id="5" and no id="0"
          // anywhere gives null.
          xPathNavigator = navigator.SelectSingleNode("//mpcconfiguration/lineitem[" + (lineItemId + 1) + "]");
          // only relevant when no lineitem ids (highly unlikely)
          if (xPathNavigator != null && XmlCommon.GetAttributeValue(xPathNavigator, "id", (string)null) != null)
            xPathNavigator = null;
        }
      }
      return xPathNavigator;
    }

    /// <param name="configXml"></param>
    /// <param name="lineItemId"></param>
    /// <param name="useOrdinal"></param>
    /// <returns></returns>
    public static System.Xml.Linq.XElement GetLineItemElement(string configXml, int lineItemId, bool useOrdinal) {
      // Same selection rules as GetLineItemNav, but it returns a LINQ to XML element from its own
      // parsed XDocument.
      if (string.IsNullOrWhiteSpace(configXml) || lineItemId < 0) {
        return null;
      }
      // Malformed XML throws XmlException from here, uncaught; LoadOptions.None drops
      // insignificant whitespace.
      System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Parse(configXml, System.Xml.Linq.LoadOptions.None);
      System.Xml.Linq.XElement element;
      if (useOrdinal) {
        element = doc.XPathSelectElement("//mpcconfiguration/lineitem[" + (lineItemId + 1) + "]");
      }
      else {
        element = doc.XPathSelectElement("//mpcconfiguration/lineitem[@id=\"" + lineItemId + "\"]");
        // This is to handle a special scenario in which a lineitem created from GSC/AE (does not support lineitem ID). If
        // we receive a lineID that we didn't find, but it was zero, try to get the line item by ordinal position.
        if ((element == null) && (lineItemId == 0)) {
          // Same id-0 ordinal fallback as in GetLineItemNav, rejected again when the first line
          // item has an id attribute.
          element = doc.XPathSelectElement("//mpcconfiguration/lineitem[" + (lineItemId + 1) + "]");
          // only relevant when no lineitem ids (highly unlikely)
          if (element != null && element.Attribute("id") != null)
            element = null;
        }
      }
      return element;
    }

    /// <summary>
    /// Returns the ids of top-level line items only, in document order; nested child configs sit
    /// under lineitem/childconfigs and are not matched, and line items without an id are skipped.
    /// </summary>
    public static int[] ExtractLineItemIds(string configXml) {
      if (configXml == null) {
        throw new ArgumentNullException(nameof(configXml), @"Configuration XML cannot be NULL.");
      }

      try {
        var nav = XmlCommon.GetNavigator(configXml);
        var list = new List<int>();
        foreach (XPathNavigator n in nav.Select("//mpcconfiguration/lineitem/@id")) {
          // A non-numeric id throws FormatException from int.Parse, which the XmlException handler
          // below does not convert.
          list.Add(int.Parse(n.Value));
        }
        return list.ToArray();
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    public static int[] ExtractFilteredLineItemIds(string configXml, string xPathFilter) {
      if (configXml == null) {
        throw new ArgumentNullException(nameof(configXml), @"Configuration XML cannot be NULL.");
      }

      try {
        var nav = XmlCommon.GetNavigator(configXml);
        var list = new List<int>();
        // xPathFilter is appended right after lineitem, so it must be a predicate such as
        // [@haserrors="1"]; an empty filter behaves like ExtractLineItemIds.
        foreach (XPathNavigator n in nav.Select("//mpcconfiguration/lineitem" + xPathFilter + "/@id")) {
          list.Add(int.Parse(n.Value));
        }
        return list.ToArray();
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    /// <summary>
    /// This method assumes the user passed in the xml for a custom configuration.
    /// e.g. <lineitem id="2" modelid="CHAIR">.....</lineitem>
    /// If the user is trying to extract the Id from a root configuration you should use <see cref="ExtractLineItemIds"/>
    /// </summary>
    /// <param name="lineItemXml"></param>
    /// <returns></returns>
    public static int ExtractLineItemId(string lineItemXml) {
      if (lineItemXml == null) {
        throw new ArgumentNullException(nameof(lineItemXml), @"Configuration XML cannot be NULL.");
      }

      try {
        var nav = XmlCommon.GetNavigator(lineItemXml);
        // The not(ancestor::childconfigs) test keeps nested child line items from matching, so a
        // line item with children reports its own id; with no id attribute the result is
        // NoLineItemId.
        return XmlCommon.GetNodeValue(nav, "//lineitem[not(ancestor::childconfigs)]/@id", NoLineItemId);
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    /// <summary>
    /// This method assumes the user passed in the xml for a custom configuration.
    /// e.g. <lineitem id="2" modelid="CHAIR">.....</lineitem>
    /// </summary>
    /// <param name="lineItemXml"></param>
    /// <returns></returns>
    public static string ExtractModelId(string lineItemXml) {
      if (lineItemXml == null) {
        throw new ArgumentNullException(nameof(lineItemXml), @"Configuration XML cannot be NULL.");
      }

      try {
        var nav = XmlCommon.GetNavigator(lineItemXml);
        // This path has no childconfigs exclusion, so nested child line items also match; no match
        // gives null.
        return XmlCommon.GetNodeValue(nav, "//lineitem/@modelid", (string)null);
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    /// <summary>
    /// This method assumes the user passed in the xml for a custom configuration.
    /// e.g. <lineitem id="2" seriesid="CHAIR">.....</lineitem>
    /// </summary>
    /// <param name="lineItemXml"></param>
    /// <returns></returns>
    public static string ExtractSeriesId(string lineItemXml) {
      if (lineItemXml == null) {
        throw new ArgumentNullException(nameof(lineItemXml), @"Configuration XML cannot be NULL.");
      }

      try {
        var nav = XmlCommon.GetNavigator(lineItemXml);
        return XmlCommon.GetNodeValue(nav, "//lineitem/@seriesid", (string)null);
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    public static IEnumerable<string> ExtractAllSeriesId(string lineItemXml, int lineItemId = NoLineItemId) {
      if (lineItemXml == null) {
        throw new ArgumentNullException(nameof(lineItemXml), @"Configuration XML cannot be NULL.");
      }

      try {
        // With NoLineItemId every lineitem that has an element parent matches, nested ones
        // included; otherwise, for example with id 4, the series of line item 4 and of all its
        // nested child configs are returned.
        var path = lineItemId == NoLineItemId
                     ? "//*/lineitem/@seriesid"
                     : $"//mpcconfiguration/lineitem[@id=\"{lineItemId}\"]/descendant-or-self::lineitem/@seriesid";
        var nav = XmlCommon.GetNavigator(lineItemXml);
        // The HashSet removes duplicates, so two line items sharing a series contribute one entry.
        var seriesDictionary = new HashSet<string>();
        var sq = nav.Select(path);
        while (sq.MoveNext()) {
          seriesDictionary.Add(sq.Current.Value);
        }
        return seriesDictionary;
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    /// <summary>
    /// This method assumes the user passed in the xml for a custom configuration.
    /// e.g. <lineitem id="2" publishsetid="CHAIR">.....</lineitem>
    /// </summary>
    /// <param name="lineItemXml"></param>
    /// <returns></returns>
    public static int ExtractPublishSetId(string lineItemXml) {
      if (lineItemXml == null) {
        throw new ArgumentNullException(nameof(lineItemXml), @"Configuration XML cannot be NULL.");
      }

      try {
        // -1 is returned only when no navigator is obtained; otherwise the publish set comes from
        // the cached series.
        var pubSetId = -1;
        var nav = XmlCommon.GetNavigator(lineItemXml);
        if (nav != null) {
          var seriesID = XmlCommon.GetNodeValue(nav, "//lineitem/@seriesid", (string)null);
          // The cached series identifier is cast to PublishSetIdentifier to read its publish set
          // id; only XmlException from parsing is turned into ArgumentException.
          pubSetId = ((PublishSetIdentifier)IdentifiersUtil.GetSeriesFromCache(seriesID, false)).PublishSetId;
        }
        return pubSetId;
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    public static bool ExtractHasErrors(string lineItemXml) {
      if (lineItemXml == null) {
        throw new ArgumentNullException(nameof(lineItemXml), @"Configuration XML cannot be NULL.");
      }
      try {
        var nav = XmlCommon.GetNavigator(lineItemXml);
        // appendLineItemXml writes haserrors only as "1" and omits it otherwise, so the default 0
        // makes a missing attribute read as false.
        return XmlCommon.GetNodeValue(nav, "//lineitem/@haserrors", 0) == 1;
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    [Obsolete("Configuration.ExtractPriceFormat is deprecated.  Use ProductModel.CurrencyFormat instead.")]
    [Renlerio.Core.Utility.ObsoleteEx(true)]
    public static PropertyFormatBase ExtractPriceFormat(string configXml, int lineItemId) {
      if (configXml == null) {
        throw new ArgumentNullException(nameof(configXml), @"Configuration XML cannot be NULL.");
      }

      try {
        PriceListFormatInfo lookup = null;
        // The line item is found by id only, never by ordinal; when it is missing, a null lookup
        // is passed to ResolvePriceListFormat.
        var nav = GetLineItemNav(configXml, lineItemId, false);
        if (nav != null) {
          // The path is relative to the lineitem node, reading the pricelistid that
          // appendLineItemXml writes; a missing attribute gives 0.
          var priceListId = XmlCommon.GetNodeValue(nav, "@pricelistid", 0);
          var publishSetId = ExtractPublishSetId(nav.OuterXml);
          lookup = new PriceListFormatInfo(publishSetId, priceListId);
        }
        return MasterProperty.ResolvePriceListFormat(lookup);
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    [Obsolete("Configuration.ExtractPriceFormats is deprecated.  Use ProductModel.CurrencyFormat instead.")]
    [Renlerio.Core.Utility.ObsoleteEx(true)]
    public static Dictionary<int, PropertyFormatBase> ExtractPriceFormats(string configXml) {
      if (configXml == null) {
        throw new ArgumentNullException(nameof(configXml), @"Configuration XML cannot be NULL.");
      }

      try {
        var dict = new Dictionary<int, PropertyFormatBase>();

        // A bare fragment such as two sibling lineitem elements is wrapped in a root so it parses
        // as one document and the root-anchored XPath in ExtractLineItemIds matches it.
        if (!(configXml.StartsWith("<" + RootElementName) || configXml.StartsWith("<?xml")))
        {
          configXml = $"<{RootElementName}>{configXml}</{RootElementName}>";
        }

        // Only top-level line items with an id are considered; nested child configs do not
        // contribute formats.
        var lineIDs = ExtractLineItemIds(configXml);

        foreach (var lineID in lineIDs) {
          var lnXml = ExtractLineItemXml(configXml, lineID, false);

          var publishSetId = ExtractPublishSetId(lnXml);
          // One format is kept per publish set, and the first line item seen for a set decides it;
          // later line items with the same set are skipped.
          if (dict.ContainsKey(publishSetId)) {
            continue;
          }

          var format = ExtractPriceFormat(configXml, lineID);
          dict.Add(publishSetId, format);
        }

        return dict;
      }
      catch (XmlException ex) {
        throw new ArgumentException(@"Configuration XML is invalid.", ex);
      }
    }

    /// <summary>
    /// Null or empty input throws immediately, before the try block.
    /// </summary>
    public static int GetLineItemCount(string configXml) {
      if (string.IsNullOrEmpty(configXml)) {
        throw new ArgumentException("Invalid configuration document; NULL or EMPTY string.");
      }

      try {
        var nav = XmlCommon.GetNavigator(configXml);
        // Moves from the document root to the first child node, which is expected to be the
        // document element; the XML declaration is not a node here.
        nav.MoveToFirstChild();
        // For an mpcconfiguration root only top-level line items are counted, but for a lineitem
        // root //lineitem counts it and all nested children; one line item with two child configs
        // gives 3.
        return nav.Name.AreEqual(RootElementName)
                 ? nav.Select("//mpcconfiguration/lineitem").Count
                 : nav.Name.AreEqual(LineItemElementName)
                     ? nav.Select("//lineitem").Count
                     : throw new ArgumentException("Invalid configuration document; unexpected root element: " + nav.Name);
      }
      catch (Exception ex) {
        // Every failure, including the unexpected-root ArgumentException above, is wrapped again
        // as an ArgumentException.
        throw new ArgumentException("Configuration XML is invalid.", ex);
      }
    }

    #endregion Static Members

    #region Local Methdos

    /// <summary>
    /// The series and model ids checked here are the ones GetXml writes on the root element.
    /// </summary>
    private void validate(CompatEngine engine) {
      if (engine == null) {
        throw new ArgumentNullException(nameof(engine));
      }

      if (engine.SeriesId == null || engine.ModelId == null) {
        throw new ArgumentException("Unable to retrieve configuration Xml.  Missing series identifier or model identifier.");
      }
    }

    /// <summary>
    /// Writes one complete lineitem element for the engine; all attributes must be written before
    /// the first child element, because the writer closes the start tag at that point. Child
    /// engines met while writing options are collected in childList and emitted recursively at the
    /// end.
    /// </summary>
    private void appendLineItemXml(XmlTextWriter w, CompatEngine engine, ConfigurationOptions options) {
      var childList = new List<ChildConfigurationInfo>();
      IPropSheetCalc fpsCalc = engine.Fps;
      var model = engine.Model;
      var categoryOptionInfo = engine.CategoryOptionInfo;
      w.WriteStartElement(LineItemElementName);
      // Although named formatXml, this tests CleanXml: clean output omits the configuration dates,
      // revision, createdon and modifiedon.
      var formatXml = options.HasFlag(ConfigurationOptions.CleanXml);
      var completePendingLock = options.HasFlag(ConfigurationOptions.CompletePendingLock);
      // Preserving the new state applies only to new root configurations, never to child configs.
      var preserveNewState = options.HasFlag(ConfigurationOptions.PreserveNewState) && engine.IsNewConfiguration && !engine.IsChildConfig;
      // modifiedon is skipped both for clean output and for a preserved new configuration.
      var asNew = preserveNewState || formatXml;
      var skipModStamp = asNew;
      if (!preserveNewState) {
        // Without this id a preserved new configuration is written with no id, which
        // GetLineItemNav can still find by the id-0 ordinal fallback if it is first.
        w.WriteAttributeString("id", engine.ActualLineItemId.ToString(CultureInfo.InvariantCulture));
      }

      // parentconfigid: write the id of the direct parent config, if any
      var parentSel = engine.Graph.GetParentSelection(engine);
      // Recursion clears ExcludeDirectParentConfigLineage for children, so nested line items get
      // parentconfigid even when the caller excluded it for the top level.
      if (parentSel != null && !options.HasFlag(ConfigurationOptions.ExcludeDirectParentConfigLineage)) {
        var parentEngine = parentSel.Category.CompatEngine;
        w.WriteAttributeString("parentconfigid", parentEngine.ActualLineItemId.ToString(CultureInfo.InvariantCulture));
      }

      // write engine and user properties
      w.WriteAttributeString("seriesid", model.SeriesId);
      w.WriteAttributeString("modelid", model.ModelId);
      if (!string.IsNullOrEmpty(model.ModelVariantId)) w.WriteAttributeString("modelvariantid", model.ModelVariantId);
      // This is the pricelistid that ExtractPriceFormat reads back.
      w.WriteAttributeString("pricelistid", model.PriceList.Id.ToString(CultureInfo.InvariantCulture));
      if (!formatXml) {
        if (engine.IsRootConfig) {
          var effectiveConfigDate = engine.UserState.EffectiveConfigurationDate;
          // Dates are written as ISO 8601 text, so reading them does not depend on culture.
          w.WriteAttributeString(AttrCalcConfigDate, effectiveConfigDate.CalcDate.ToIso8601());
          if (effectiveConfigDate.HasOverrideDate) {
            w.WriteAttributeString(AttrUserConfigDate, effectiveConfigDate.EffectiveConfigDate.ToIso8601());
          }
        }
        // An empty or missing revision is written as "0".
        var rev = fpsCalc.GetSystemProperty(SystemProperty.configrevision);
        w.WriteAttributeString("revision", string.IsNullOrEmpty(rev) ? "0" : rev);
      }

      // createdon, modifiedon
      var createdOn = fpsCalc.GetSystemProperty(SystemProperty.configcreatedon);
      if (!formatXml) {
        w.WriteAttributeString("createdon", createdOn);
      }
      if (!skipModStamp) {
        // Child line items take modifiedon from the root engine, so the whole tree shares one
        // timestamp; a blank timestamp falls back to createdon.
        var modifiedOn = engine.Graph.GetRootCompatEngine().ModifiedOnTimeStamp;
        w.WriteAttributeString("modifiedon", string.IsNullOrWhiteSpace(modifiedOn) ? createdOn : modifiedOn);
      }


      // haserrors is written only when true, which ExtractHasErrors relies on.
      if (fpsCalc.GetSystemProperty<bool>(SystemProperty.haserrors)) {
        w.WriteAttributeString("haserrors", "1");
      }

      // locked state, stamp only applicable to root configurations
      var isChildConfig = engine.IsChildConfig;
      if (!isChildConfig) {
        // Lock and draft data are written only for root configurations.
        var lockState = (ConfigLockState)fpsCalc.GetSystemProperty<int>(SystemProperty.lockstate);
        // A pending lock is completed when requested; otherwise only a pending lock may be preserved
        if (lockState != ConfigLockState.Locked) {
          // A lock is completed when CompletePendingLock is requested and either a lock is pending
          // or the site allows locking in Draft mode; for example, Unlocked with
          // CompletePendingLock under Draft becomes Locked.
          var completeLock = completePendingLock
                             && (lockState == ConfigLockState.PendingLock
                                 || ExpSettings.Site.CPQ.AllowConfigLock == Renlerio.Common.Configuration.Settings.AllowConfigLock.Draft);
          // Without completion, a pending lock survives only with PreserveLockState or during a
          // model change, and every other non-locked state becomes Unlocked; for example,
          // PendingLock with no options and no model change is written as Unlocked.
          lockState = completeLock
                        ? ConfigLockState.Locked
                        : lockState == ConfigLockState.PendingLock
                          && (options.HasFlag(ConfigurationOptions.PreserveLockState)
                              || engine.IsModelChangeInProgress)
                            ? ConfigLockState.PendingLock
                            : ConfigLockState.Unlocked;
        }
        // The attribute carries the numeric enum value, not its name.
        var enumStr = ((int)lockState).ToString();
        // Locked always writes islocked; otherwise the site setting decides. None writes only
        // isdraft, Lock writes islocked for a pending lock or else isdraft, and Draft writes
        // isdraft or else islocked with the current value; any other setting writes neither.
        if (lockState == ConfigLockState.Locked) {
          w.WriteAttributeString("islocked", enumStr);
        }
        else {
          var isDraft = fpsCalc.GetSystemProperty<bool>(SystemProperty.isdraft);
          if (ExpSettings.Site.CPQ.AllowConfigLock == Renlerio.Common.Configuration.Settings.AllowConfigLock.None) {
            if (isDraft) {
              w.WriteAttributeString("isdraft", "1");
            }
          }
          else if (ExpSettings.Site.CPQ.AllowConfigLock == Renlerio.Common.Configuration.Settings.AllowConfigLock.Lock) {
            if (lockState == ConfigLockState.PendingLock) {
              w.WriteAttributeString("islocked", enumStr);
            }
            else if (isDraft) {
              w.WriteAttributeString("isdraft", "1");
            }
          }
          else if (ExpSettings.Site.CPQ.AllowConfigLock == Renlerio.Common.Configuration.Settings.AllowConfigLock.Draft) {
            if (isDraft) {
              w.WriteAttributeString("isdraft", "1");
            }
            else {
              w.WriteAttributeString("islocked", enumStr);
            }
          }
        }

        // forward state
        var forwardState = fpsCalc.GetSystemProperty<string>(SystemProperty.forwardstate);
        if (forwardState != "") w.WriteAttributeString("forwardstate", forwardState);
      }

      // Create document fragments from Product Model Integration maps for this host's LINEITEM configuration xml.
      // This may include property specification and host-specific header data.
      if (!options.HasFlag(ConfigurationOptions.ExcludePropertyMappings)) {
        // The mapped fragment is inserted after all attributes and before seriesdesc; it is
        // skipped when no host header type or no mapping exists.
        addMappedPropertyXml(w, engine);
      }

      // seriesdesc, modeldesc
      w.WriteElementString("seriesdesc", categoryOptionInfo.SeriesInfo.Name);
      w.WriteElementString("modeldesc", categoryOptionInfo.ModelInfo.Name);
      // The line item total uses CultureUtil.DefaultCulture, while option prices and quantities
      // below use the invariant culture.
      w.WriteElementString("unitprice", fpsCalc.TotalPrice.ToString(CultureUtil.DefaultCulture));

      // Skip empty categories (no selections and no static properties)
      var printableCats = categoryOptionInfo.EnumAllCategories().Where(
          c => {
            var hasSelectionsOrStatics = c.HasSelections || c.HasStaticProperties;
            return hasSelectionsOrStatics || (c.IsRuntimeCategory && c.RuntimeOptions.IsTrackingDeletedOptions);
          }).ToList();

      // labels
      if (!_saveLegacyConfigData) {
        // One labels block per line item lists properties whose label differs from their id across
        // the kept categories, one entry per id, written from the master property and sorted by
        // id.
        w.WriteStartElement("labels");
        var allProps = printableCats
                                   .SelectMany<UserCategory, UserProperty>(
                                       c => c.EnumProperties().Where(p => p.Label != p.Id)
                                    ).Distinct(p => p.Id).Select(p => p.Master).OrderBy(p => p.Id);
        foreach (var p in allProps) {
          w.WriteStartElement("label");
          w.WriteAttributeString("id", p.Id);
          w.WriteValue(p.Label);
          w.WriteEndElement();
        }
        w.WriteEndElement();
      }

      // catseqno counts only the kept categories and starts at 1 because of the pre-increment.
      var catSeqNo = 0;

      foreach (var cat in printableCats) {
        w.WriteStartElement("category");
        w.WriteAttributeString("id", cat.Id);
        w.WriteAttributeString("catseqno", (++catSeqNo).ToString(CultureInfo.InvariantCulture));
        if (_saveLegacyConfigData) w.WriteAttributeString("required", cat.Required ? "1" : "0");
        // In legacy mode hide is written for every category; otherwise it appears only on
        // non-printable categories, always as "1".
        if (_saveLegacyConfigData || !cat.IsPrintable) w.WriteAttributeString("hide", cat.IsPrintable ? "0" : "1");
        if (cat.IsConfigurable) w.WriteAttributeString("isconfigurable", "1");
        var bomInfo = cat.BomInfo;
        var catUsage = bomInfo.Usage;
        // The usage enum value is written as a single character.
        if (catUsage != CategoryUsage.Undefined) w.WriteAttributeString("usage", "" + (char)catUsage);
        switch (catUsage) {
          case CategoryUsage.Assembly:
            // Assembly categories in a child config that allows linking to the parent get
            // linktoparentoption when there is no assy or the assy category exists but has no
            // selections.
            var hasAssy = !string.IsNullOrEmpty(bomInfo.Assy);
            if (isChildConfig && bomInfo.AllowLinkToParent) {
              // When assy names a category that cannot be found, the null result becomes true, the
              // negation becomes false, and assy with bomseq is written instead of the link.
              if (!hasAssy || !(categoryOptionInfo.GetCategoryById(bomInfo.Assy)?.HasSelections ?? true)) {
                w.WriteAttributeString("linktoparentoption", "1");
              }
              else if (hasAssy) {
                w.WriteAttributeString("assy", bomInfo.Assy);
                w.WriteAttributeString("bomseq", bomInfo.BomSeq.ToString(CultureInfo.InvariantCulture));
              }
            }
            else if (hasAssy) {
              w.WriteAttributeString("assy", bomInfo.Assy);
              w.WriteAttributeString("bomseq", bomInfo.BomSeq.ToString(CultureInfo.InvariantCulture));
            }
            break;
          // Material and Operation categories write assy and bomseq only when assy is set; other
          // usages get no BOM attributes.
          case CategoryUsage.Material:
          case CategoryUsage.Operation:
            if (!string.IsNullOrEmpty(bomInfo.Assy)) {
              w.WriteAttributeString("assy", bomInfo.Assy);
              w.WriteAttributeString("bomseq", bomInfo.BomSeq.ToString(CultureInfo.InvariantCulture));
            }
            break;
        }

        IRuntimeCategoryOptionSet runtimeOptionSet = null;
        string[] runtimeCols = null;
        if (cat.IsRuntimeCategory) {
          runtimeOptionSet = cat.RuntimeOptions;
          // The column order fixed here is reused for the columns list and for each option's
          // runtimeValues, so value i is labelled with column i.
          runtimeCols = runtimeOptionSet.CacheItem.CopyColumns()
                                        .Select(x => x.ActualName)
                                        .ToArray();
          w.WriteStartElement("runtimeInfo");

          // The columns list is written only when the category has selections, because only then
          // do options carry runtimeValues.
          if (cat.HasSelections) {
            w.WriteStartElement("columns");
            foreach (var col in runtimeCols) {
              w.WriteStartElement("column");
              w.WriteAttributeString("id", col);
              w.WriteEndElement();
            }
            w.WriteEndElement();
          }

          // deleted options of the run-time category
          if (runtimeOptionSet.DeletedOptions.Count > 0) {
            w.WriteStartElement("deletedOptions");
            foreach (var d in runtimeOptionSet.DeletedOptions) {
              w.WriteStartElement("opt");
              w.WriteAttributeString("id", d);
              w.WriteEndElement();
            }
            w.WriteEndElement();
          }

          w.WriteEndElement();
        }

        w.WriteElementString("description", cat.Description);

        // write static props
        if (cat.HasStaticProperties) {
          // Static properties exclude the rows cpsiFilter rejects and are ordered by sequence
          // number, then id.
          var statics = cat.EnumProperties()
                           .Where(p => p.IsStatic && cpsiFilter(cat.PropSheetInfo, p, options, fpsCalc))
                           .OrderBy(p => p.SeqNo).ThenBy(p => p.Id);
          writeStaticProperties(w, cat, statics, fpsCalc);
        }

        // Materialized once because the same list is written for every selection in the category.
        var optProps = cat.EnumProperties()
                          .Where(p => !p.IsStatic && cpsiFilter(cat.PropSheetInfo, p, options, fpsCalc))
                          .OrderBy(p => p.SeqNo).ThenBy(p => p.Id).ToList();
        var sels = cat.EnumSelectionsForSave();
        // Record ids are written only for LineItem-usage categories unless ExcludeRids is set;
        // then either GenerateRids is on or the selection already has an internal record id.
        var includeRid = catUsage == CategoryUsage.LineItem && !options.HasFlag(ConfigurationOptions.ExcludeRids);
        foreach (var sel in sels) {
          var opt = sel.Option;
          w.WriteStartElement("option");
          w.WriteAttributeString("id", opt.Id);
          // runtimeId is written for run-time categories, or whenever the selection id differs
          // from the option id.
          if (cat.IsRuntimeCategory || sel.Id != opt.Id) w.WriteAttributeString("runtimeId", sel.Id);
          var childEngine = (sel as ConfigurableSelection)?.ChildEngine;
          // Only child engines in the configuration are linked; childconfigid points to the nested
          // lineitem written under childconfigs, which ExtractChildLineItemXml looks up.
          if (childEngine != null && childEngine.InConfiguration) {
            w.WriteAttributeString("childconfigid", childEngine.ActualLineItemId.ToString(CultureInfo.InvariantCulture));
            childList.Add(new ChildConfigurationInfo(sel, childEngine));
          }
          if (_saveLegacyConfigData && opt.IsStandard) w.WriteAttributeString("standard", "1");
          // RecordId is what is written, while the test looks at InternalRecordId.
          if (includeRid && (options.HasFlag(ConfigurationOptions.GenerateRids) || sel.InternalRecordId != null)) {
            w.WriteAttributeString("rid", sel.RecordId);
          }
          w.WriteElementString("description", sel.Description);

          w.WriteStartElement("unitprice");
          // Price and quantity read the category's price and quantity rows in the selection's
          // column; override marks are per cell, hide marks per row.
          markWithOverride(w, fpsCalc, sel.Category.PropSheetInfo.PriceRow, sel.Col);
          markWithHide(w, fpsCalc, sel.Category.PropSheetInfo.PriceRow);
          w.WriteValue(sel.GetPrice(fpsCalc).ToString(CultureInfo.InvariantCulture));
          w.WriteEndElement();

          w.WriteStartElement("quantity");
          markWithOverride(w, fpsCalc, sel.Category.PropSheetInfo.QtyRow, sel.Col);
          markWithHide(w, fpsCalc, sel.Category.PropSheetInfo.QtyRow);
          w.WriteValue(sel.GetQuantity(fpsCalc).ToString(CultureInfo.InvariantCulture));
          w.WriteEndElement();

          // The same filtered properties are written for each option, taking values from the
          // selection's column.
          writeOptionProperties(w, engine, options, cat, optProps, fpsCalc, sel);

          if (cat.IsRuntimeCategory) {
            // runtimeValues is omitted when no values exist for the selection id.
            var values = runtimeOptionSet.GetOptionValues(sel.Id);
            if (values != null) {
              w.WriteStartElement("runtimeValues");
              for (var i = 0; i < runtimeCols.Length; ++i) {
                w.WriteStartElement("value");
                w.WriteAttributeString("id", runtimeCols[i]);
                w.WriteValue(values[i]);
                w.WriteEndElement();
              }
              w.WriteEndElement();
            }
          }
          w.WriteEndElement();
        }

        w.WriteEndElement();
      }

      // Child configurations follow all categories, ordered by line item id, each written as a
      // nested lineitem inside the still-open parent element.
      if (childList.Count > 0) {
        w.WriteStartElement("childconfigs");
        foreach (var info in childList.OrderBy(x => x.Engine.ActualLineItemId)) {
          var childOptions = options;
          // The cleared flag applies only to the copy passed down, so the caller's options keep
          // their value.
          childOptions &= ~ConfigurationOptions.ExcludeDirectParentConfigLineage;
          appendLineItemXml(w, info.Engine, childOptions);
        }
        w.WriteEndElement();
      }

      w.WriteEndElement();
    }

    // not instance/cache state
    private void writeStaticProperties(XmlTextWriter w,
                                       UserCategory cat,
                                       IEnumerable<UserProperty> props,
                                       IPropSheetCalc fps) {
      // Static properties are always read at column 3, and writeProperty checks the override for
      // that same column.
      foreach (var p in props) {
        var value = fps.GetPropValue(p.Row, 3);
        writeProperty(w, fps, cat, p.Row, 3, value);
      }
    }

    /// <summary>
    /// Writes the option's non-static properties; the record id row is skipped unless GenerateRids
    /// is set, and otherwise takes the selection's internal record id directly.
    /// </summary>
    private void writeOptionProperties(XmlTextWriter w,
                                       CompatEngine engine,
                                       ConfigurationOptions options,
                                       UserCategory cat,
                                       IEnumerable<UserProperty> props,
                                       IPropSheetCalc fps,
                                       Selection sel) {
      var cpsi = cat.PropSheetInfo;
      foreach (var p in props) {
        object value;
        var r = p.Row;
        // cpsiFilter does not exclude the record id row, so it is handled here instead.
        if (r == cpsi.RecordIdRow) {
          if (!options.HasFlag(ConfigurationOptions.GenerateRids)) {
            continue;
          }
          value = sel.InternalRecordId;
        }
        else {
          // All other values come from the engine for this selection, not from the property sheet
          // cell.
          value = engine.GetPropValue(sel, r);
        }
        writeProperty(w, fps, cat, r, sel.Col, value);
      }
    }

    /// <summary>
    /// Writes one property element: attributes in the order hide, isTzi or label, isoverridden,
    /// then either isnull or the text content.
    /// </summary>
    private void writeProperty(XmlTextWriter w, IPropSheetCalc fps, UserCategory cat, int r, int c, object value) {
      var id = fps.GetPropId(r);
      w.WriteStartElement("property");
      w.WriteAttributeString("id", id);
      markWithHide(w, fps, r);
      // A time-zone-independent property gets isTzi instead of a legacy label. The two are never written
      // together.
      if (fps.HasFlag(r, SpreadCell.Flags.TouchIndicator)) w.WriteAttributeString("isTzi", "1");
      else if (_saveLegacyConfigData && cat.IsPrintable) w.WriteAttributeString("label", cat.CategoryOptionInfo.GetProperty(id).Label);
      markWithOverride(w, fps, r, c);
      // A null value produces an empty element marked isnull="1", so it can be told apart from an
      // empty string.
      if (value == null) {
        w.WriteAttributeString("isnull", "1");
      }
      else {
        w.WriteString(value.ToString());
      }
      w.WriteEndElement();
    }

    /// <summary>
    /// The isoverridden mark is per cell, so the same row can be overridden for one option and not
    /// for another.
    /// </summary>
    private void markWithOverride(XmlTextWriter w, IPropSheetCalc fps, int r, int c) {
      if (fps.HasOverrideValue(r, c)) {
        w.WriteAttributeString("isoverridden", "1");
      }
    }

    /// <summary>
    /// Rejects the option, price, quantity, description and saved-price rows, which are written
    /// elsewhere or not at all, and also rejects run-time-only rows when ExcludeRuntimeOnlyProps is
    /// set.
    /// </summary>
    private bool cpsiFilter(CategoryPropSheetInfo cpsi, UserProperty prop, ConfigurationOptions options, IPropSheetCalc fps) {
      var r = prop.Row;
      return !((options.HasFlag(ConfigurationOptions.ExcludeRuntimeOnlyProps) && fps.HasFlag(r, SpreadCell.Flags.RuntimeOnly))
               || r == cpsi.OptionRow
               || r == cpsi.PriceRow
               || r == cpsi.QtyRow
               || r == cpsi.DescRow
               || r == cpsi.SavedPriceRow);
    }

    /// <summary>
    /// The hide flag is read per row, so it applies to every column of that property.
    /// </summary>
    private void markWithHide(XmlTextWriter w, IPropSheetCalc fps, int r) {
      if (fps.HasFlag(r, SpreadCell.Flags.HideProperty)) {
        w.WriteAttributeString("hide", "1");
      }
    }

    /// <summary>
    /// Looks up the integration mapping for the effective host header type and the engine's model,
    /// writing it at the writer's current position inside the lineitem.
    /// </summary>
    private void addMappedPropertyXml(XmlTextWriter w, CompatEngine engine) {
      var hostHeaderType = engine.UserState.EffectiveHostHeaderType;
      if (string.IsNullOrWhiteSpace(hostHeaderType)) return;

      var series = engine.Model;
      var xml = Integration.PropertyMappings.AggregateHelper.GetMappingsLineItemHostHeader(hostHeaderType, series);
      if (xml == null) return;
      xml.WriteTo(w);
    }

    #endregion Local Methods
  }
}
