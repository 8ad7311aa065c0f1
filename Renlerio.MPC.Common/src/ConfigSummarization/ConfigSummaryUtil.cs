using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Renlerio.Common.Configurator;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.ConfigSummarization
{
  public static class ConfigSummaryUtil
  {
    /// <summary>
    /// The configuration document with the given line item in place of the saved line with the
    /// same id, or added at the end when there is none. Without a document the line item goes
    /// into an empty mpcconfiguration element.
    /// </summary>
    public static XDocument GetCurrentConfigXml(string configurationXml, string lineItemXml)
    {
      var doc = string.IsNullOrWhiteSpace(configurationXml)
        ? new XDocument(new XElement("mpcconfiguration"))
        : XDocument.Parse(configurationXml);
      var lineItem = XElement.Parse(lineItemXml);
      var id = (string)lineItem.Attribute("id");

      var saved = doc.Root.Elements("lineitem").FirstOrDefault(e => id != null && (string)e.Attribute("id") == id);
      if (saved != null)
        saved.ReplaceWith(lineItem);
      else
        doc.Root.Add(lineItem);
      return doc;
    }

    /// <summary>
    /// The summary of the configuration document with the given line item in place of its saved line
    /// (see <see cref="GetCurrentConfigXml"/>).
    /// </summary>
    public static ConfigSummary ConvertToConfigSummary(string configurationXml, string lineItemXml, EffectiveSeriesModelConstraints constraints, string childEnginePath)
    {
      return ConvertToConfigSummary(GetCurrentConfigXml(configurationXml, lineItemXml).ToString(), constraints, childEnginePath);
    }

    /// <summary>
    /// One summary line per line item of the document, numbered from 1 in document order, with the
    /// nested configurations of each under it. A line whose series and model the constraints do not
    /// allow, or the line at childEnginePath (the configuration being imported into), cannot be
    /// imported.
    /// </summary>
    public static ConfigSummary ConvertToConfigSummary(string configurationXml, EffectiveSeriesModelConstraints constraints, string childEnginePath)
    {
      var doc = XDocument.Parse(configurationXml);
      return new ConfigSummary
      {
        ConfigLines = summarizeLines(doc.Root.Elements(Documents.Configuration.LineItemElementName), "/" + doc.Root.Name.LocalName, constraints, childEnginePath)
      };
    }

    /// <summary>
    /// The XPath of the engine's line item in the graph's configuration document: the root line, then
    /// each child configuration's line under its parent's childconfigs element.
    /// </summary>
    public static string GetCompatEnginePath(CompatEngineGraph graph, CompatEngine engine)
    {
      var lineIds = new List<int>();
      for (var current = engine; current != null; current = graph.GetParentSelection(current)?.Category.CompatEngine)
        lineIds.Insert(0, current.ActualLineItemId);

      return "/" + Documents.Configuration.RootElementName + string.Join("/childconfigs", lineIds.Select(id => "/" + lineItemStep(id.ToString(CultureInfo.InvariantCulture))));
    }

    private static HashSet<ConfigLineSummary> summarizeLines(IEnumerable<XElement> lineItems, string parentPath, EffectiveSeriesModelConstraints constraints, string childEnginePath)
    {
      var lines = new HashSet<ConfigLineSummary>();
      var lineNumber = 0;
      foreach (var lineItem in lineItems)
      {
        var id = (string)lineItem.Attribute("id");
        var seriesId = (string)lineItem.Attribute("seriesid");
        var modelId = (string)lineItem.Attribute("modelid");
        ++lineNumber;
        var line = new ConfigLineSummary
        {
          LineNumber = lineNumber,
          DisplayName = (string)lineItem.Element("modeldesc") ?? modelId,
          XPath = parentPath + "/" + (id != null ? lineItemStep(id) : Documents.Configuration.LineItemElementName + "[" + lineNumber + "]")
        };

        if (childEnginePath != null && line.XPath == childEnginePath)
        {
          line.IsInvalidForImport = true;
          line.InvalidForImportReason = "This is the configuration being imported into.";
        }
        else if (constraints != null && !constraints.IsModelAllowed(seriesId, modelId))
        {
          line.IsInvalidForImport = true;
          line.InvalidForImportReason = $"Series {seriesId} model {modelId} is not allowed here.";
        }

        var children = lineItem.Element("childconfigs")?.Elements(Documents.Configuration.LineItemElementName);
        if (children != null)
          line.NestedConfigLines = summarizeLines(children, line.XPath + "/childconfigs", constraints, childEnginePath);

        lines.Add(line);
      }
      return lines;
    }

    private static string lineItemStep(string id) => Documents.Configuration.LineItemElementName + "[@id='" + id + "']";
  }
}
