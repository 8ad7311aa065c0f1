using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using System.Xml.Xsl;
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;
using System.Xml.XPath;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Common.Xml;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI.TransformHelpers;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.StateManagement;
using WebUtil = Renlerio.MPC.WebComponents.Configurator.WebUtil;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
   /// <summary>
   /// This page provides the QuickView for use within Configurator.
   /// </summary>
   /// <example>
   /// HTML usage: &lt;script src="/handlers/quickview.ashx?params"/&gt;
   /// Mode-INIT params: mode=INIT&sys={crm|msnav}&lineitemid={lineitemid}&type={crm quote type}
   /// Mode-DOC  params: mode=DOC&t=[lineitem|bom]&l=[detail|summary]
   /// </example>
   public class QuickViewHandler : ConfigHandlerBase
   {
      private const string AllConfigurations = "ALL";
      private const string Mode_Init = "INIT";
      private const string Mode_Doc = "DOC";

      /// <summary>
      /// Format slots: {0} is the themes path, {1} is the theme name and {2} is the notice text.
      /// </summary>
      private const string QuickViewNotFoundHtml =
@"<!DOCTYPE html>
<html>
   <head>
      <link type='text/css' rel='Stylesheet' href='{0}/{1}/Theme.css' />
   </head>
   <body>
      <div id='bodyContent' class='xCfg'>
         <div class='xQVNotice' style='top:0px'>{2}</div>
         </div>
      </div>
   </body>
</html>";

      /// <summary>
      /// INIT must run before DOC: INIT stores the selected configuration XML in
      /// StateMgr.QuickViewConfiguration, and DOC reads it back from there.
      /// </summary>
      public override void ProcessRequest(
         HttpContext context)
      {
         // Based on the query string, this page will build a JSON (JavaScript Object Notation) array of configurations
         // for the line item the user has selected in the configurator, if no line item was selected then it will
         // produce the list of configurations (for multi configs).  It will then return this JSON array.
         // If it finds a matching xslt based on the configuration then it will build the quickview and return the html
         // based on the configuration XML, otherwise it uses the static xslt (and build the quickview) and return the html.

         HttpResponse response = context.Response;
         response.Buffer = true;
         response.ContentType = "text/html";
         response.Cache.SetCacheability(HttpCacheability.NoCache);
         // Any failure is logged and the buffered output is cleared, so the client receives an
         // empty body rather than an error page.
         try
         {
            response.Expires = -1;
            // Check if this site is offline
            if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
            {
               throw new ConfiguratorOfflineException("QuickView Handler");
            }
            NameValueCollection queryString = context.Request.QueryString;

            string mode = WebCommon.GetQueryStringValue(queryString, "mode");
            if (mode.AreEqual(Mode_Init))
            {
               // Get the list of configurations to build the JSON array
               response.ContentType = "application/json";
               // May be null when loading fails, since getConfigurationForCache logs and swallows
               // its own errors; the stored null then makes DOC render the error configuration,
               // and INIT returns an empty list.
               string configToCache = getConfigurationForCache( queryString);
               StateMgr.QuickViewConfiguration = configToCache; // Cache the configuration
               string[] configList = getConfigurationList(configToCache);
               // Write to the stream
               response.Write("(");
               // The following line will emit a ["name","xpath","name, "xpath"]
               new DataContractJsonSerializer(configList.GetType()).WriteObject(response.OutputStream, configList);
               response.Write(")");
            }
            else if (mode.AreEqual(Mode_Doc))
            {
               // Build the Quickview based on the query string passed.
               RenderData quickView = getDataToRender(context);
               // Both a null RenderData (no XSLT resolved, or no XML) and a rejected root element
               // end in the ArgumentException below.
               string transformedXml = quickView == null ? null : getTransformedConfiguration(queryString, quickView);
               if (transformedXml == null)
                  throw new ArgumentException("Unable to display Quick View:  No data to display or invalid configuration."); // Unable to find XSLT or Configuration
               response.Write(transformedXml);
            }
            else
               response.Write("Invalid request.");
         }
         catch (Exception exc)
         {
            Log.WriteException(exc, "Unable to display Quick View.");
            // Clearing drops any partial output already written to the buffered response.
            response.Clear();
         }
      }

      /// <summary>
      /// Returns null on any error. Without "sys" the data comes from the session; with "sys" it is
      /// loaded from the named external system and trimmed to the requested line item.
      /// </summary>
      private static string getConfigurationForCache(NameValueCollection queryString)
      {
         UserState userState = UserState.Get(false /*don't create*/);
         string resultConfiguration = null;

         try
         {
            string sys = WebCommon.GetQueryStringValue(queryString, "sys");
            string configSelectionToken = WebCommon.GetQueryStringValue(queryString, "configSelectionToken");
            if (sys == null)
            {
               // An open configuration or a selection token reads from the live engine graph;
               // otherwise saved lines, or a snapshot, are used.
               if (UserState.Util.InConfiguration(userState) || (!string.IsNullOrEmpty(configSelectionToken)))
               {
                  resultConfiguration = getConfigurationXmlForCompatEngine(userState, queryString, configSelectionToken);
               }
               else
               {
                  string lineItemId = WebCommon.GetQueryStringValue(queryString, "pbItem");
                  // -1 means no pbItem was given. No XML is then set for it, and the result stays
                  // null.
                  int pbItem = !string.IsNullOrEmpty(lineItemId) ? WebUtil.GetLineItemIdFromPostBackValue(lineItemId) : -1;
                  bool useSnapshot = !string.IsNullOrEmpty(WebCommon.GetQueryStringValue(queryString, "snapshot"));
                  // The snapshot is tried first only when "snapshot" is present; the saved line
                  // item is read only if that lookup fails or is not requested.
                  if (!useSnapshot || !userState.Snapshots.TryRetrieveXml(pbItem, out resultConfiguration))
                  {
                     if ((-1 != pbItem) && (ConfigurationMgr.IsValidLineItemId(pbItem)))
                     {
                        resultConfiguration= userState.CompatEngineGraph.ExtractConfigurationFromSaved(pbItem);
                     }
                     // else pbItem==-1 means it's 'ALL lines in a multi-config,  use of that datain QuickView for "All Configurations" 
                  }
               }
            }
            else
            {
               // Only the first comma-separated token selects the system; for example "CRM,extra"
               // is read as "CRM".
               string[] sysTokens = sys.Split(new char[] { ',' });
               if (sysTokens.Length > 1)
               {
                  sys = sysTokens[0];
               }
               if (sys.AreEqual("CRM"))
               {
                  //CRM will pass in type=<type>&quoteid=<GUID>;
                  string crmType = WebCommon.GetQueryStringValue(queryString, "type",
                                                     WebCommon.GetQueryStringValue(queryString, "oTypeName"));

                  // This flag is always true, so the ArgumentException branch below never runs.
                  bool isValidCrmType = true;
                  if (isValidCrmType)
                  {
                     HttpRequest request = HttpContext.Current.Request;
                     string hostName = request.Url.GetComponents(UriComponents.Host, UriFormat.Unescaped);
                     string crmOrgName = WebCommon.GetQueryStringValue(queryString, "crmOrg",
                                                       WebCommon.GetQueryStringValue(queryString, "orgName",
                                                                                     string.Empty));
                     // With no org name given, a host ending in ".cfghost.example" supplies it
                     // from its first label; for example "acme.cfghost.example" gives "acme".
                     if (string.IsNullOrEmpty(crmOrgName) && hostName.EndsWith(".cfghost.example", StringComparison.InvariantCultureIgnoreCase))
                     {
                        // Backwards compat--old CFGs don't pass orgName
                        crmOrgName = hostName.Substring(0, hostName.IndexOf('.'));
                     }

                     // A missing or unparsable id becomes Guid.Empty.
                     Guid entityId = WebCommon.GetQueryStringValue(queryString, "id", null).GetGuid(Guid.Empty);
                     Guid userIdOverride = Renlerio.MPC.Common.Integration.MSCrm.CrmAuthHelper.GetUserIdFromRequest(request);

                     // Load Xml from Quote, with Configurator-version of Exchange rate applied
                     resultConfiguration = loadCrmConfigXml(crmOrgName, crmType, entityId, userIdOverride);
                     // Only extract the configuration XML we need for QV
                     resultConfiguration = extractConfigurationForCache(resultConfiguration, queryString);
                  }
                  else
                  {
                     throw new ArgumentException(string.Format("Unsupported CRM Type in querystring: ({0})", crmType));
                  }
               }
               else if (sys.AreEqual("MSNAV"))
               {
                  string objectId = WebCommon.GetQueryStringValue(queryString, "objectId");
                  string typeId = WebCommon.GetQueryStringValue(queryString, "typeId");
                  string company = WebCommon.GetQueryStringValue(queryString, "company");

                  resultConfiguration = loadMSNavConfigurationXml(company, objectId, typeId);
                  // Only extract the configuration XML we need for QV
                  resultConfiguration = extractConfigurationForCache(resultConfiguration, queryString);
               }
               else if (sys.AreEqual("MSAX") || sys.AreEqual("MSAXEP"))
               {
                  string entityId = WebCommon.GetQueryStringValue(queryString, "id");
                  string entityType = WebCommon.GetQueryStringValue(queryString, "type");
                  string company = WebCommon.GetQueryStringValue(queryString, "company");
                  string oauthToken = HttpContext.Current.Session["oauthheader"] as string;

                  resultConfiguration = loadMSAxConfigurationXml(company, entityId, entityType, oauthToken);
                  // Only extract the configuration XML we need for QV
                  resultConfiguration = extractConfigurationForCache(resultConfiguration, queryString);
               }
               else if (sys.AreEqual("NS"))
               {
                  // configId
                  string id = WebCommon.GetQueryStringValue(queryString, "d");
                  // recordType
                  string type = WebCommon.GetQueryStringValue(queryString, "t");
                  // oauth_token
                  string oauthToken = WebCommon.GetQueryStringValue(queryString, "oauth_token");
                  resultConfiguration = loadNSConfigurationXml(id, type, oauthToken);
                  // Only extract the configuration XML we need for QV
                  resultConfiguration = extractConfigurationForCache(resultConfiguration, queryString);
               }
               else
               {
                  // Any other system value falls through to a plain configuration load with no
                  // system-specific properties set.
                  resultConfiguration = loadConfig();
                  // Only extract the configuration XML we need for QV
                  resultConfiguration = extractConfigurationForCache(resultConfiguration, queryString);
               }
            }
         }
         catch (Exception exc)
         {
            Log.WriteException(exc, "An error occurred loading the QuickView.");
         }
         return resultConfiguration;
      }

      private static string getConfigurationXmlForCompatEngine(
         UserState userState,
         NameValueCollection queryString,
         string configSelectionToken)
      {
         // Resolution order: a selectionId picks a child engine of a configurable selection;
         // otherwise a selection token returns that line item directly; otherwise engineId, or the
         // root engine, is used.
         CompatEngine engine = null;
         CompatEngineGraph compatEngineGraph = userState.CompatEngineGraph;
         ConfigSelectionToken tokenObject = null;
         string selectionId = WebCommon.GetQueryStringValue(queryString, "selectionId");
         if (selectionId != null)
         {
            Selection selection =
               compatEngineGraph.CompatEngine.CategoryOptionInfo.GetSelectionByClientId(selectionId);
            // Returns null when the selection is not configurable, and null flows through to the
            // early return below.
            engine = (selection as ConfigurableSelection)?.ChildEngine;
         }
         else
         {
            // handles QV with ConfigSelectionToken
            if (!string.IsNullOrWhiteSpace(configSelectionToken))
            {
               string decodedToken = HttpUtility.UrlDecode(configSelectionToken);
               // The token is URL-decoded before being parsed as JSON.
               tokenObject = JsonConvert.DeserializeObject<ConfigSelectionToken>(decodedToken);
            }
            if (tokenObject != null)
            {
               XElement configLine = ConfigurationMgr.ExtractSelectedLineItem(tokenObject, compatEngineGraph);
               if (configLine == null)
               {
                  return null;
               }
               return configLine.ToString();
            }
            string configEngineId = WebCommon.GetQueryStringValue(queryString, "engineId");
            engine = configEngineId != null
                        ? compatEngineGraph.GetCompatEngine(configEngineId)
                        : compatEngineGraph.CompatEngine;
         }

         if (engine == null)
         {
            return null;
         }

         Configuration config = new Configuration(engine);
         // The export writes every category with content, visible or not; it has no Access-specific part.
         string configXml = config.GetXml(ConfigurationOptions.None);

         return configXml;
      }

      #region "Xml Data retrieval (I/O) operations"
      /// <summary>
      /// Helper to extract the XML fragments we need from our primary XML repositories.
      /// </summary>
      /// <param name="fullConfigXml">The full configuration list data we are managing in Configurator.</param>
      /// <param name="queryString">Parameter name/value pairs passed by the client.</param>
      /// <returns>Configuration XML fragment for this requset (can be all configurations as well).</returns>
      private static string extractConfigurationForCache(string fullConfigXml, NameValueCollection queryString)
      {
         string resultConfiguration = fullConfigXml;

         // Extract LineItemXml from fullConfigXml
         string strLineItemId = getLineItemNumInQueryString(queryString);
         if (!strLineItemId.AreEqual(AllConfigurations)) // show selected lineItem
         {
            int lineItemId;
            bool useOrdinal;
            lineItemId = getLineItemNum(strLineItemId, out useOrdinal);
            resultConfiguration = Configuration.ExtractLineItemXml(resultConfiguration, lineItemId, useOrdinal);
         }
         // else use all configurations
         return resultConfiguration;
      }
      #endregion

      #region "Xml Data Gathering (XslData)"
      /// <summary>
      /// Helper for data gathering to simplify parameter passing to methods/functions.
      /// </summary>
      private sealed class RenderData
      {
         public string Xml { get; set; }
         public string XslFile { get; set; }
         public bool IsBomData { get; set; }
      }

      /// <summary>
      /// Finds configuration/BOM/Transforms for display on this instance through query string resolution and Http Session resources.
      /// </summary>
      /// <param name="context"></param>
      /// <returns></returns>
      private static RenderData getDataToRender(HttpContext context)
      {
         // Only "B" selects the BOM view; any other value, or a missing one, renders the quote
         // view.
         string bomParam = WebCommon.GetQueryStringValue(context.Request.QueryString, "quickViewType", "Q"); // Don't break - default to quote/single-line
         bool isBomQuickView = bomParam.AreEqual("B");
         string lineConfigXml = getLineItemConfig(context);
         // The XSLT is resolved from the line XML before it is turned into BOM XML, because the
         // series and model ids are read from the line item's root element.
         string quickViewXslFile = resolveXslFile(WebPath.GetPath(WebPathEntry.ConfiguratorQuickViewFiles, WebPathType.Physical), lineConfigXml, isBomQuickView);
         if (quickViewXslFile == null)
            return null;
         if (isBomQuickView)
         {
            lineConfigXml = BillOfMaterials.GetXml(lineConfigXml);
         }
         // Returns null when BOM extraction yields no XML.
         RenderData data = lineConfigXml == null ? null : new RenderData { XslFile = quickViewXslFile, Xml = lineConfigXml, IsBomData = isBomQuickView };
         return data;
      }

      /// <summary>
      /// Uses a specified seriesid/modelid combination to find a suitable Xslt file to use for the Quickview.
      /// </summary>
      /// <param name="path">The storage path of Quickview XSLT files.</param>
      /// <param name="configLineXml">The Configuration data XML (containing the specified seriesid/modelid).</param>
      /// <param name="isBomQuickView">True if this is a BOM quickview.</param>
      /// <returns>The path portion of the Xslt file to use for the display of Quickview.</returns>
      private static string resolveXslFile(string path, string configLineXml, bool isBomQuickView)
      {
         // Don't hard code quickview.xsl    - default to what's in the Core XmlConfigurationSettings, so that installation updates will be picked-up here
         string defaultXslFile = isBomQuickView ? ExpSettings.Site.UserInterface.Dialogs.QuickViewDialog.BomXslt : ExpSettings.Site.UserInterface.Dialogs.QuickViewDialog.QuickViewXslt;
         string xsltFileName;
         string seriesId, modelId;
         extractSeriesAndModelIds(configLineXml, out seriesId, out modelId);
         bool seriesModelFound = (!string.IsNullOrEmpty(seriesId) && !string.IsNullOrEmpty(modelId));
         if (seriesModelFound)
         {
            string qvType = isBomQuickView ? "BomView" : "QuickView";
            string xsltLargeScaleFileName = string.Format("{0}_{1}.xsl", qvType, seriesId);
            string xsltModelFileName = string.Format("{0}_{1}_{2}.xsl", qvType, seriesId, modelId);
            if (File.Exists(Path.Combine(path, xsltModelFileName)))
               xsltFileName = xsltModelFileName;
            else if (File.Exists(Path.Combine(path, xsltLargeScaleFileName)))
               xsltFileName = xsltLargeScaleFileName;
            else
               xsltFileName = defaultXslFile;
         }
         else
         {
            xsltFileName = defaultXslFile; // didn't have series/model, couldn't build more specific XSLT filenames
         }
         return string.IsNullOrEmpty(xsltFileName) || "None".AreEqual(xsltFileName) ? null : Path.Combine(path, xsltFileName);
      }

      /// <summary>
      /// Finds the individual line item that should be rendered via XSLT Quickview.
      /// </summary>
      /// <param name="context">Context for Quickview request.</param>
      /// <returns>The Configuration XML (either mpcbom or lineitem element) to be rendered.</returns>
      private static string getLineItemConfig(HttpContext context)
      {
         string resultConfiguration=null;

         // Null when INIT has not stored a configuration or could not load one; a placeholder
         // error document is then returned instead.
         string fullCachedConfig = StateMgr.QuickViewConfiguration;
         if (fullCachedConfig == null)
         {
            resultConfiguration = "<mpcconfiguration><error /></mpcconfiguration>"; // Error configuration
         }
         else
         {
            NameValueCollection queryString = context.Request.QueryString;
            string sys = WebCommon.GetQueryStringValue(queryString, "sys");
            if (sys == null)
            {
               resultConfiguration= fullCachedConfig; // all of the configurations
            }
            else
            {
               bool useOrdinal;
               int lineItemId = getLineItemNum(queryString, out useOrdinal);

               // When the line count equals the requested id, the whole cached XML is used instead
               // of extracting from it.
               resultConfiguration= (Configuration.GetLineItemCount(fullCachedConfig) == lineItemId) ? fullCachedConfig : Configuration.ExtractLineItemXml(fullCachedConfig, lineItemId, useOrdinal);
            }
         }

         return resultConfiguration;
      }
      #endregion

      #region "Xml/String specific helpers"
      private static string getLineItemNumInQueryString(NameValueCollection queryString)
      {
         return WebCommon.GetQueryStringValue(queryString, "lineItemId", "$0");
      }

      private static int getLineItemNum(NameValueCollection queryString, out bool useOrdinalLineItem)
      {
         string value = getLineItemNumInQueryString(queryString);
         // "ALL" maps to ordinal 0, because DOC renders one line item.
         if (value.AreEqual(AllConfigurations))
            value = "$0"; // our ordinal for "the only line item".
         return getLineItemNum(value, out useOrdinalLineItem);
      }

      /// <summary>
      /// "$N" is a 0-based ordinal and a plain number is a line item id. Unparsable input becomes
      /// ordinal 0, and negative values are clamped to 0; for example "$2" gives 2 as an ordinal,
      /// "abc" gives ordinal 0 and "-5" gives id 0.
      /// </summary>
      private static int getLineItemNum(string lineItemId, out bool useOrdinalLineItem)
      {
         if (string.IsNullOrEmpty(lineItemId))
            lineItemId = "$0"; // our ordinal for "the only line item".

         useOrdinalLineItem = lineItemId.StartsWith("$");
         int lineItemIdVal;
         if (!int.TryParse(useOrdinalLineItem ? lineItemId.Substring(1) : lineItemId, out lineItemIdVal)) // "$N" is allowed to signify a 0-based Ordinal line item
         {
            lineItemIdVal = 0;
            useOrdinalLineItem = true;
         }

         if (lineItemIdVal < 0)
            lineItemIdVal = 0;

         return lineItemIdVal;
      }

      /// <summary>
      /// Returns a string array of CAD descriptor names for each line item configuration inside of "mpcconfiguration"
      /// </summary>
      /// <param name="fullXml">A string containing the entire mpcconfiguration with possible multiple lineitem cofigurations.</param>
      /// <returns>A string array of CAD descriptor names.</returns>
      private static string[] getConfigurationList(string fullXml)
      {
         if (string.IsNullOrEmpty(fullXml))
            return new string[0];

         XPathNavigator navigator = Renlerio.Core.Utility.Xml.XmlCommon.GetNavigator(fullXml);
         navigator.MoveToRoot();
         navigator.MoveToFirstChild();
         // The root element decides the query: mpcconfiguration lists its lineitem children, a
         // lone lineitem is used as is, and anything else is searched for lineitem elements at any
         // depth.
         XPathNodeIterator nodes = navigator.Name.IsEqualTo("mpcconfiguration") ? navigator.Select("//mpcconfiguration/lineitem") :
                                 navigator.Name.IsEqualTo("lineitem") ? navigator.Select(".") : navigator.Select("//lineitem");
         string[] lineItemList = new string[nodes.Count];
         int nodeCount = 0;
         while (nodes.MoveNext())
         {
            XPathNavigator lineItemNode = nodes.Current;

            string seriesdesc = Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(lineItemNode, "seriesdesc",
                                 Renlerio.Core.Utility.Xml.XmlCommon.GetAttributeValue(lineItemNode, "seriesid", string.Empty));
            string modeldesc = Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(lineItemNode, "modeldesc",
                                 Renlerio.Core.Utility.Xml.XmlCommon.GetAttributeValue(lineItemNode, "modelid", string.Empty));
            int configLineItemId;
            if (!int.TryParse(Renlerio.Core.Utility.Xml.XmlCommon.GetAttributeValue(lineItemNode, "id", string.Empty), out configLineItemId))
               configLineItemId = nodeCount;
            // Names are numbered only when there are several lines; for example the second one
            // reads "02: Series - Model".
            string displayName = nodes.Count > 1
                                    ? (nodeCount + 1).ToString("00") + ": " + seriesdesc + " - " + modeldesc
                                    : seriesdesc + " - " + modeldesc;
            string optionalName = ConfigurationDisplayNameHelper.GetConfigLineDisplayName(fullXml, configLineItemId, displayName);
            // A custom name gets the same number prefix. When the helper returns the default name
            // unchanged, it already has the prefix.
            if (optionalName != displayName && nodes.Count > 1)
               optionalName = (nodeCount + 1).ToString("00") + ": " + optionalName;
            lineItemList[nodeCount] = optionalName;
            nodeCount++;
         }
         return lineItemList;
      }

      private static void extractSeriesAndModelIds(string configLineXml, out string seriesId, out string modelId)
      {
         // Both ids stay null for empty XML, which makes resolveXslFile use the default file.
         seriesId = modelId = null;
         if (string.IsNullOrEmpty(configLineXml))
            return;

         XPathNavigator navigator = Renlerio.Core.Utility.Xml.XmlCommon.GetNavigator(configLineXml);
         navigator.MoveToRoot();
         navigator.MoveToFirstChild();
         seriesId = Renlerio.Core.Utility.Xml.XmlCommon.GetAttributeValue(navigator, "seriesid", string.Empty);
         modelId = Renlerio.Core.Utility.Xml.XmlCommon.GetAttributeValue(navigator, "modelid", string.Empty);

      }
      #endregion

      #region "Transformation Implementation"
      private static string getTransformedConfiguration(NameValueCollection queryString, RenderData data)
      {
         try
         {
            XPathNavigator navigator = Renlerio.Core.Utility.Xml.XmlCommon.GetNavigator(data.Xml);
            navigator.MoveToRoot();
            navigator.MoveToFirstChild();
            // BOM data must have an mpcbom root; other data must have a lineitem or
            // mpcconfiguration root. Any other root, or XML that fails to parse, returns null.
            if (data.IsBomData)
               return navigator.Name.AreEqual("mpcbom") ? transformConfiguration(queryString, data) : null;
            return (navigator.Name.AreEqual("lineitem") || navigator.Name.AreEqual("mpcconfiguration")) ? transformConfiguration(queryString, data) : null;
         }
         catch (Exception)
         {
            // This error means this is not a valid config
            return null;
         }
      }

      private static string transformConfiguration(NameValueCollection queryString, RenderData data)
      {
         // Apply the xsl to the xml to see the quickview
         try
         {
            PublishSetIdentifier publishSetIdentifier = resolvePublishSetId(queryString, data);
            Dictionary<int, PropertyFormatBase> priceFormats = Configuration.ExtractPriceFormats(data.Xml);
            // The argument-list factory makes a new list with both extension objects, which the
            // stylesheets reach through these URNs.
            string transformedHtml = XmlTransformCommon.TransformToHtml(data.Xml, data.XslFile, () =>
            { XsltArgumentList result = new XsltArgumentList();
               result.AddExtensionObject("urn:QuickViewXmlUtil", new QuickViewXmlUtil(data.Xml));
               result.AddExtensionObject("urn:PropertyXmlUtil", new PropertyXmlUtil(publishSetIdentifier, priceFormats));
               return result;
            });
            return transformedHtml;
         }
         catch (Exception exc)
         {
            Log.WriteException(exc, "Error applying XSLT transformation to Configuration XML.");
            StringCacheEntry entry = StringCache.GetStrings();
            // The failure is logged, and this fallback page is returned instead of null, so the
            // client still gets HTML.
            return string.Format(QuickViewNotFoundHtml, WebPath.GetPath(WebPathEntry.Themes), ExpSettings.Site.UserInterface.Theme, entry["QV_CANNOTLOAD"]);
         }
      }

      private static PublishSetIdentifier resolvePublishSetId(NameValueCollection queryString, RenderData data)
      {
         UserState userState = UserState.Get(false /*don't create*/);
         if (UserState.Util.InConfiguration(userState))
         {
            // resolve the correct CompatEngine (based on queryString) and extract the Series for it if found
            CompatEngine engine = null;
            CompatEngineGraph compatEngineGraph = userState.CompatEngineGraph;
            string selectionId = WebCommon.GetQueryStringValue(queryString, "selectionId");
            if (selectionId != null)
            {
               Selection selection =
                  compatEngineGraph.CompatEngine.CategoryOptionInfo.GetSelectionByClientId(selectionId);
               engine = (selection as ConfigurableSelection)?.ChildEngine;
            }
            else
            {
               string configEngineId = WebCommon.GetQueryStringValue(queryString, "engineId");
               engine = configEngineId != null
                           ? compatEngineGraph.GetCompatEngine(configEngineId)
                           : compatEngineGraph.CompatEngine;
            }
            // Falls back to the root engine's series when the selected engine cannot be resolved.
            return engine?.Series ?? userState.CompatEngineGraph.CompatEngine.Series;
         }

         // Outside a configuration, the series comes from the seriesid attribute of the XML's
         // mpcbom or lineitem element.
         XPathNavigator navigator = Renlerio.Core.Utility.Xml.XmlCommon.GetNavigator(data.Xml);
         string seriesId = data.IsBomData
            ? Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(navigator, "//mpcbom/@seriesid")
            : Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(navigator, "//lineitem/@seriesid");
         return seriesId.GetSeriesFromCache();
      }
      #endregion

      #region "Commerce Connection Helpers"
      private static string loadCrmConfigXml(string crmOrgName, string entityType, Guid entityId, Guid userOverride)
      {
         string resXml = string.Empty;
         // When PropertyCache.Init returns false, no load is attempted and an empty string is
         // returned.
         if (PropertyCache.Init())
         {
            PropertyCache cache = PropertyCache.Current;
            cache.Add("HeaderId", entityId);
            cache.Add("HeaderLogicalName", entityType);
            cache.Add("CrmOrganizationName", crmOrgName);
            // An empty user id is never added, so no user override is set.
            if (!userOverride.IsEmpty())
               cache.Add("CrmUserId", userOverride);
            resXml = loadConfig();
         }
         return resXml;
      }

      private static string loadMSNavConfigurationXml(string company, string objectId, string typeId)
      {
         PropertyCache.Init();
         PropertyCache.Current.Add("Company",
                                   new Renlerio.MPC.Common.Integration.MSNav.NavCompanyIdentifier(company));
         PropertyCache.Current.Add("ObjectId", objectId);
         // Throws when typeId is missing or not numeric; getConfigurationForCache catches the
         // error and returns null.
         PropertyCache.Current.Add("TypeId", int.Parse(typeId));
         string oauthToken = HttpContext.Current?.Session?["oauthheader"] as string;
         if (oauthToken != null)
         {
            PropertyCache.Current.Add("OAuthHeader", oauthToken);
         }
         return loadConfig();
      }
      #endregion

      #region "Internal strongly-typed method helpers and wrappers"
      private static string loadMSAxConfigurationXml(string company, string id, string type, string oauthToken)
      {
         PropertyCache.Init();
         PropertyCache.Current.Add("Company",
                                   string.IsNullOrEmpty(company)
                                      ? Renlerio.MPC.Common.Integration.MSAx.AxCompanyIdentifier.Unspecified
                                      : new Renlerio.MPC.Common.Integration.MSAx.AxCompanyIdentifier(HttpContext.Current.Server.UrlDecode(company)));
         PropertyCache.Current.Add("EntityId", id);
         PropertyCache.Current.Add("EntityType",
                                   type.ToEnumValue(
                                      Renlerio.MPC.Common.Integration.MSAx.MSAxConfigurableType.Unsupported, false));
         PropertyCache.Current.Add("OAuthHeader", oauthToken);
         return loadConfig();
      }

      private static string loadNSConfigurationXml(string id, string type, string oauthToken)
      {
         PropertyCache.Init();
         PropertyCache.Current.Add("NS_RecordInternalId", id);
         PropertyCache.Current.Add("NS_RecordRecordType", type);
         PropertyCache.Current.Add("NS_OAuthToken", oauthToken);
         return loadConfig();
      }

      private static string loadConfig()
      {
         return Globals.RetrieveConfiguration();
      }
      #endregion
   }
}
