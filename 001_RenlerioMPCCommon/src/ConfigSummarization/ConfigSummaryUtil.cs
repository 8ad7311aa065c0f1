using System.Linq;
using System.Xml.Linq;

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
  }
}
