using Renlerio.Common.Xml;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.UI.TransformHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using Log = Renlerio.Common.Utility.Log;

namespace Renlerio.MPC.Common.Documents;

public class BillOfMaterials : IConfigDocument
{
    public const string RootElementName = "mpcbom";

    /// <summary>
    /// Property ids left out of propDefn, matched ignoring case.
    /// </summary>
    private static readonly string[] _propDefnExclusions = {
        "ERP_ItemNo",
        "ERP_ItemNo2",
        "ExtPrice",
        "RuleFlag",
        "FilterFlag",
        "CRM_Price",
        "ChildSeriesModelList",
        "ChildBehavior",
        "ERP_BOMAssy",
        "ERP_BOMGroup"
    };

    private readonly Configuration _config;

    public BillOfMaterials(Configuration config)
    {
        _config = config;
    }

    public string GetXml(ConfigurationOptions options)
    {
        string configXml = _config.GetLineItemXml(options);
        return GetXml(configXml);
    }

    /// <summary>
    /// Errors are logged and whatever xml was produced before the failing step is returned, which
    /// is null if step one failed.
    /// </summary>
    public static string GetXmlFromXElement(XElement configElement)
    {
        string xml = null;
        try
        {
            string xsltPrebomOverridesString = EmbeddedResources.GetString(
                "Renlerio.MPC.Common.Documents.PreBomOverrides.xslt",
                System.Reflection.Assembly.GetExecutingAssembly());

            string xsltConfigToBomString = EmbeddedResources.GetString(
                "Renlerio.MPC.Common.Documents.ConfigToBOM.xslt",
                System.Reflection.Assembly.GetExecutingAssembly());

            //Step 1: Apply Pre-BOM overrides to configuration XML...
            xml = XmlTransformCommon.TransformDirect(configElement.ToString(), xsltPrebomOverridesString);

            //Step 2: Apply Configuration to BOM transformation...
            xml = XmlTransformCommon.TransformDirect(xml, xsltConfigToBomString,
                getXsltArguments: () =>
                {
                    XsltArgumentList args = new XsltArgumentList();
                    // The extension object gets the untransformed configuration, not the pre-BOM
                    // output, so the stylesheet can look up original values.
                    args.AddExtensionObject("urn:BomViewXmlUtil", new BomViewXmlUtil(configElement.ToString()));
                    return args;
                });

            //Step 3: Look for all properties in all of the options and create a <props> element..
            xml = PopulatePropDefn(configElement, xml);
        }
        catch (Exception ex)
        {
            Log.WriteException(ex, "Error applying XSLT transformation to Configuration XML for Bill of Materials.");
            return xml;
        }
        return xml;
    }

    public static string GetXml(string lineItemXml)
    {
        string xml = null;

        try
        {
            string xsltPrebomOverridesString = EmbeddedResources.GetString(
                "Renlerio.MPC.Common.Documents.PreBomOverrides.xslt",
                System.Reflection.Assembly.GetExecutingAssembly());

            string xsltConfigToBomString = EmbeddedResources.GetString(
                "Renlerio.MPC.Common.Documents.ConfigToBOM.xslt",
                System.Reflection.Assembly.GetExecutingAssembly());

            //Step 1: Apply Pre-BOM overrides to configuration XML...
            xml = XmlTransformCommon.TransformDirect(lineItemXml, xsltPrebomOverridesString);

            //Step 2: Apply Configuration to BOM transformation...
            xml = XmlTransformCommon.TransformDirect(xml, xsltConfigToBomString,
                getXsltArguments: delegate {
                    XsltArgumentList args = new XsltArgumentList();
                    args.AddExtensionObject("urn:BomViewXmlUtil", new BomViewXmlUtil(lineItemXml));
                    return args;
                });

            //Step 3: Look for all properties in all of the options and create a <props> element..
            xml = PopulatePropDefn(XElement.Parse(lineItemXml), xml);
        }
        catch (Exception ex)
        {
            Log.WriteException(ex, "Error applying XSLT transformation to Configuration XML for Bill of Materials.");
            return xml;
        }
        return xml;
    }

    /// <summary>
    /// This method finds all properties in all options for a specified configuration.
    /// Then, it generates a non-overhead message list to send to the front-end, so
    /// that there's a place we can look for the text to display next to the property.
    /// By doing this, we can show customer specific language instead of the internal
    /// names used in Configurator.NET.
    /// </summary>
    public static string PopulatePropDefn(XElement configElem, string bomXml)
    {
        // If running inside an RSR call in a test script, it may be a children or just a line item
        // element, so handle that case. If running on our calc engine, it will always be a LineItem
        // element.
        var elements = new List<XElement> { configElem };
        // The root and every nested lineitem are scanned; each must carry a seriesid attribute, or
        // Value throws on null.
        elements.AddRange(configElem.XPathSelectElements(".//lineitem").ToList());
        //
        // Start creating the list of props.
        var propList = new HashSet<string>();
        foreach (var children in elements)
        {
            var seriesId = children.Attribute("seriesid").Value;
            //
            // Get the list of labels (to get the text to swap out for prop ids).
            var xplLabels = children.XPathSelectElements("labels/label");
            var propLabels = new System.Collections.Specialized.StringDictionary();
            foreach (var label in xplLabels)
            {
                // A later label with the same id replaces an earlier one; StringDictionary ignores
                // key case.
                propLabels[label.Attribute("id").Value] = label.Value;
            }
            //
            // Find options in the children's XML.
            var properties = children.XPathSelectElements("category/option/property")
                .Select(prop => prop.Attribute("id").Value)
                .Distinct();
            foreach (var propId in properties)
            {
                // Filter out excluded properties...
                if (_propDefnExclusions.Contains(propId, StringComparer.InvariantCultureIgnoreCase))
                { continue; }
                // StringDictionary returns null for a missing key, so the property id becomes the
                // fallback text.
                string propDescr = propLabels[propId] ?? propId;
                // The set drops duplicate prop entries across line items; seriesid and id are
                // written without encoding, only text is encoded.
                propList.Add(
                    $@"<prop seriesid=""{seriesId}"" id=""{propId}"" text=""{HttpUtility.HtmlEncode(propDescr)}"" />");
            }
        }
        //
        // Insert the new element into the end of the configuration XML.
        int productTagIndex = bomXml.IndexOf(">");
        var bomSb = new StringBuilder();
        bomSb.Append(bomXml.Substring(0, productTagIndex + 1));
        bomSb.Append("<propDefn>");
        // Sorted as whole strings, so output is ordered by seriesid and then id.
        foreach (var prop in propList.OrderBy(val => val))
        {
            bomSb.Append(prop);
        }
        bomSb.Append("</propDefn>");
        bomSb.Append(bomXml.Substring(productTagIndex + 1, bomXml.Length - productTagIndex - 1));
        //
        var bomXmlReturn = bomSb.ToString();
        return bomXmlReturn;
    }

}
