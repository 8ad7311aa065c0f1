/*
 * Builds an HTML comparison table of product configurations and returns it to the browser as a
 * parenthesised JSON object. ProcessRequest checks the site mode and the custom-page setting.
 * processRequest then passes each configuration's line-item XML to CompareConfig.Process: either
 * the engine's initial and current configuration, or the line items chosen by the items query
 * string. Process may run per-series XSL transforms and summary XSLs, then files the line item's
 * visible options by category into CompareCat and CompareOpt objects keyed by category, option id
 * and instance number. buildComparisonTable reads that shared state, in the order the line items
 * were processed, to emit rows with one column per line item.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Common.Xml;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI.TransformHelpers;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;
using Documents = Renlerio.MPC.Common.Documents;


namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    /// <summary>
    /// HTTP handler for the comparison dialog. Every request ends with one JSON result whose
    /// ResultType is Content, Custom or Error, whichever path processing takes.
    /// </summary>
    public class CompareHandler : Renlerio.MPC.WebComponents.Configurator.Handlers.ConfigHandlerBase
    {
        /// <summary>
        /// HTML error block used by getErrorText: {0} is the bold title and {1} the smaller message
        /// line below it.
        /// </summary>
        private const string BaseErrorText = "<div style=\"margin:8px; font-family:Tahoma, Verdana, Arial, sans-serif; color:black;\"><span style=\"font-size:14px; font-weight:bold; \">{0}</span><br /><span style=\"font-size:11px\">{1}</span></div>";

        public override void ProcessRequest(HttpContext context)
        {
            var res = context.Response;
            // Buffers output and disables caching, so each opening of the dialog fetches a fresh
            // comparison. The text/html content type is replaced by sendJsonDataToClient before
            // the body is written.
            res.Buffer = true;
            res.Cache.SetCacheability(HttpCacheability.NoCache);
            res.Expires = -1;
            res.ContentType = "text/html";

            var result = new CompareHandlerResult();

            try
            {
                // An offline site throws here so that the catch below turns it into the standard
                // error result instead of building a table.
                if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
                    throw new ConfiguratorOfflineException("Compare");
                // When a custom compare page is configured, no comparison is built. The configured
                // page value is returned as Data with the Custom result type.
                if (!ExpSettings.Site.UserInterface.Dialogs.ComparisonDialog.HasCustomComparePage)
                {
                    processRequest(context, result);
                }
                else
                {
                    result.ResultType = CompareHandlerResultType.Custom;
                    result.Data = ExpSettings.Site.UserInterface.Dialogs.ComparisonDialog.CustomComparePage;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the offline one, is logged and replaced by the
                // localized error HTML. The appended script sets a client-side disabled variable
                // to true.
                Log.WriteException(ex, "Unable to display Comparison window.");
                result.ResultType = CompareHandlerResultType.Error;
                result.Data = getErrorText() + "<script type=\"text/javascript\">disabled=true;</script>";
            }

            // Runs on both the success and the error path, so the client always receives a
            // serialized CompareHandlerResult.
            sendJsonDataToClient(res, result);
        }

        /// <summary>
        /// Fills result with the rendered comparison table. The order of the Process calls fixes
        /// the column order, and CompareMode decides how the title row is labelled.
        /// </summary>
        private static void processRequest(HttpContext context, CompareHandlerResult result)
        {
            var userState = UserState.Get(true);

            var cfg = new CompareConfig();
            // Cart mode compares the engine's initial configuration against the current one. It
            // applies only while a configuration is in progress at the configure step.
            bool isCartMode = userState.CompatEngineGraph.IsConfigurationInProgress
                && ConfigStep.Configure == userState.GetCurrentStep();
            if (isCartMode)
            {
                var currentCompatEngine = userState.CompatEngineGraph.CompatEngine;
                var currCfgPriceFormat = currentCompatEngine.PriceFormat;

                // ConfigureItem mode makes buildComparisonTable label the two columns with the
                // CP_INITCONFIG and CP_CURRCONFIG strings instead of per-line names.
                cfg.CompareMode = CompareMode.ConfigureItem;

                // The initial configuration is processed first, so it becomes the left column.
                // Both sides use the engine's current price format.
                var initCfgXml = XmlCommon.GetNavigator(currentCompatEngine.InitConfigurationXml);
                // MoveToRoot makes OuterXml cover the whole document rather than only the
                // navigator's current node.
                initCfgXml.MoveToRoot();
                cfg.Process(initCfgXml.OuterXml, currCfgPriceFormat);

                // Builds line-item XML from the live engine state with no extra options, giving
                // the right-hand column.
                var currCfgXml = XmlCommon.GetNavigator(new Renlerio.MPC.Common.Documents.Configuration(currentCompatEngine).GetLineItemXml(Documents.ConfigurationOptions.None));
                currCfgXml.MoveToRoot();
                cfg.Process(currCfgXml.OuterXml, currCfgPriceFormat);
            }
            else
            {
                var configXml = userState.CompatEngineGraph.XmlConfiguration;
                cfg.CompareMode = CompareMode.LineItem;
                // items is a comma-separated list of line item ids. A missing or empty value means
                // every line item in the stored configuration is compared.
                var queryStrLineItems = WebCommon.GetQueryStringValue("items", null);
                var lineItemIds = string.IsNullOrEmpty(queryStrLineItems)
                                      ? new string[] { }
                                      : queryStrLineItems.Split(',');
                if (lineItemIds.Length > 0)
                {
                    foreach (var lineItem in lineItemIds)
                    {
                        int lineItemId;
                        // A leading '$' marks a line item whose price was updated and is stripped
                        // before parsing. For example, '$12' parses to 12 with priceUpdated true,
                        // while a non-numeric entry such as 'abc' fails TryParse and is skipped
                        // without notice.
                        var priceUpdated = '$' == lineItem[0];
                        if (int.TryParse(priceUpdated ? lineItem.Substring(1) : lineItem, out lineItemId))
                        {
                            // Each line item has its own price format, looked up by id in the full
                            // configuration XML.
                            var lineItemPriceFormat =
                                Documents.Configuration.ExtractPriceFormat(configXml, lineItemId);
                            var lineItemXml = Documents.Configuration.ExtractLineItemXml(configXml,
                                                                                         lineItemId, priceUpdated);
                            cfg.Process(lineItemXml, lineItemPriceFormat);
                        }
                    }
                }
                else
                {
                    var configNav = XmlCommon.GetNavigator(configXml);

                    configNav.MoveToRoot();
                    // Moves to the document element so its name decides which XPath applies: a
                    // wrapping mpcconfiguration element or a lone lineitem root.
                    configNav.MoveToFirstChild();

                    var lineItem = configNav.Name.AreEqual("mpcconfiguration")
                                       ? configNav.Select("/mpcconfiguration/lineitem")
                                       : configNav.Select("/lineitem");
                    foreach (XPathNavigator li in lineItem)
                    {
                        // Without an items list, each lineitem's id is read from its own XML so
                        // its price format can be found.
                        var lineItemId = Documents.Configuration.ExtractLineItemId(li.OuterXml);
                        var lineItemPriceFormat =
                            Documents.Configuration.ExtractPriceFormat(configXml, lineItemId);
                        cfg.Process(li.OuterXml, lineItemPriceFormat);
                    }
                }
            }

            // diff=true on the query string hides categories and options that are present in every
            // line item.
            var showDiffsOnly = WebCommon.GetQueryStringValueBool(context.Request.QueryString, "diff", false);

            var comparisonTableDetails = buildComparisonTable(cfg, showDiffsOnly);
            // Computed over all categories whether or not diff filtering is on, so the flag
            // reflects the whole comparison.
            result.IdenticalConfigurations = !comparisonTableDetails.HasDifferentOptions;
            // The empty tab string keeps the rendered markup free of indentation, and CRLF pairs
            // are removed afterwards, so Data is a compact HTML string.
            using (var writer = new HtmlTextWriter(new StringWriter(), string.Empty))
            {
                comparisonTableDetails.Table.RenderControl(writer);
                writer.Flush();
                result.Data = ((StringWriter)writer.InnerWriter).GetStringBuilder().ToString().Replace("\r\n", string.Empty);
            }

            result.ResultType = CompareHandlerResultType.Content;
        }

        /// <summary>
        /// Writes the result, serialized by DataContractJsonSerializer, between '(' and ')'. The
        /// body is therefore a parenthesised JSON expression rather than bare JSON, sent with an
        /// application/json content type.
        /// </summary>
        private static void sendJsonDataToClient(HttpResponse res, object data)
        {
            res.ContentType = "application/json";
            res.Write("(");
            var jsonSerializer =
                new DataContractJsonSerializer(data.GetType());
            jsonSerializer.WriteObject(res.OutputStream, data);
            res.Write(")");
        }

        /// <summary>
        /// Looks up the localized title and help message in the string cache and formats them into
        /// BaseErrorText.
        /// </summary>
        private static string getErrorText()
        {
            StringCacheEntry strCache = StringCache.GetStrings(null, null);
            return getErrorText(strCache["ERROR_FAIL_COMPARE"], strCache["ERROR_ADMIN_ASSIST"]);
        }
        private static string getErrorText(string title, string message)
        {
            return String.Format(Renlerio.MPC.WebComponents.Configurator.Handlers.CompareHandler.BaseErrorText,
                                 title, message);
        }

        /// <summary>
        /// Builds a table with two leading header columns, a blank one and the option description,
        /// followed by one column per line item in processing order. Rows come in this order: the
        /// title, the summaries, then for each category a category row, and for each option an
        /// option row followed by its property rows.
        /// </summary>
        private static ComparisonTableGenerationResult buildComparisonTable(CompareConfig cfg, bool diffOnly)
        {
            var result = new ComparisonTableGenerationResult();
            result.Table = new Table() { CssClass = "xCompare", CellPadding = 0, CellSpacing = 0 };

            var titleRow = new TableRow() { CssClass = "title" };
            // Spans the two header columns so that line-item titles line up with the line-item
            // cells below.
            titleRow.Cells.Add(new TableCell() { ColumnSpan = 2 });

            if (cfg.CompareMode == CompareMode.ConfigureItem)
            {
                titleRow.Cells.Add(new TableCell
                {
                    Text = StringCache.GetStrings(null, null)["CP_INITCONFIG"],
                });
                titleRow.Cells.Add(new TableCell
                {
                    Text = StringCache.GetStrings(null, null)["CP_CURRCONFIG"],
                });
            }
            else
            {
                // In LineItem mode, each column title is the line item's display name from
                // CompareLine.
                foreach (var li in cfg.LineItems)
                {
                    titleRow.Cells.Add(new TableCell
                    {
                        Text = li.ConfigDisplayName
                    });
                }
            }

            result.Table.Rows.Add(titleRow);

            // Summary rows appear only when at least one line item produced a summary list. The 2
            // is the number of leading non-line-item columns.
            if (cfg.Summaries.Any())
                buildSummaryTable(cfg.Summaries, result, 2);

            foreach (var cat in cfg.Categories)
            {
                var hasDifferentOptions = false;
                // A category differs when some option key in it has fewer instances than there are
                // line items. Example: with three line items, option key C1:A:0 found in two of
                // them has count 2, so the category differs.
                if (!cat.HasAllMatchingOptions(cfg.LineItemCount))
                {
                    result.HasDifferentOptions = true;
                    hasDifferentOptions = true;
                }
                // In diff mode, a category in which every option key occurs in every line item is
                // left out entirely, including its category row.
                if (diffOnly && !hasDifferentOptions)
                {
                    continue;
                }

                var catRow = new TableRow() { CssClass = "cat" };
                // Spans both header columns plus all line-item columns.
                catRow.Cells.Add(new TableCell() { ColumnSpan = cfg.LineItemCount + 2, Text = cat.Desc });
                result.Table.Rows.Add(catRow);

                foreach (var opt in cat.UniqueOptions)
                {
                    // Instances of this option key across the line items. The key is always
                    // present because UniqueOptions reads from the same map.
                    var optsForAllLines = cat.GetOptionsByKey(opt.OptKey);
                    // Only presence is compared here: an option present in every line item is
                    // hidden in diff mode even if its property values differ.
                    if (diffOnly && optsForAllLines.Count == cfg.LineItemCount)
                    {
                        continue;
                    }
                    var optRow = new TableRow() { CssClass = "opt" };
                    // Options start with their property rows marked as not visible. Clicking the
                    // description cell calls the client-side togProps function.
                    optRow.Attributes.Add("visProps", "false");

                    optRow.Cells.Add(new TableCell() { Text = "&nbsp;", CssClass = "rowHdr" });

                    var optDescCell = new TableCell() { Text = opt.Desc, CssClass = "rowHdr" };
                    optDescCell.Attributes.Add("expandButton", string.Empty);
                    optDescCell.Attributes.Add("onclick", "togProps(this);");
                    optRow.Cells.Add(optDescCell);

                    result.Table.Rows.Add(optRow);

                    foreach (var lineItem in cfg.LineItems)
                    {
                        var lineItemOptCell = new TableCell();
                        // Each line item gets one of three cell states. A check marks a line that
                        // has this option key and shares the category's publish set. An empty dot
                        // marks a line in that publish set without the key. A dash marks a line in
                        // another publish set, whether or not it has the key.
                        if (lineItem.Options.ContainsKey(opt.OptKey) && lineItem.PubSetId == cat.PubSetId)
                        {
                            var checkMarkImg =
                                new Image() { ImageUrl = WebPath.GetPath(WebUserPathEntry.UIImages, "iconDotCheck.png") };
                            lineItemOptCell.CssClass = "sel";
                            lineItemOptCell.Controls.Add(checkMarkImg);
                        }
                        else if (!lineItem.Options.ContainsKey(opt.OptKey) && lineItem.PubSetId == cat.PubSetId)
                        {
                            var emptyCheckMarkImg =
                                new Image() { ImageUrl = WebPath.GetPath(WebUserPathEntry.UIImages, "iconEmptyDot.png") };
                            lineItemOptCell.CssClass = "empty";
                            lineItemOptCell.Controls.Add(emptyCheckMarkImg);
                        }
                        else
                        {
                            var naImg =
                                new Image() { ImageUrl = WebPath.GetPath(WebUserPathEntry.UIImages, "iconDash.png") };
                            lineItemOptCell.CssClass = "na";
                            lineItemOptCell.Controls.Add(naImg);
                        }
                        optRow.Cells.Add(lineItemOptCell);
                    }

                    var rowIndex = 0;
                    // Property rows follow the representative option's property keys, so a
                    // property that appears only on another line item's instance gets no row.
                    foreach (var propKey in opt.Properties.Keys)
                    {
                        // Row styles alternate, starting with the Alt classes: index 0 gets
                        // optPropAlt and optPropAltHdr, index 1 gets optProp and optPropHdr.
                        var propRow = new TableRow() { CssClass = rowIndex % 2 != 0 ? "optProp" : "optPropAlt" };

                        var propLabel = new TableCell() { CssClass = rowIndex % 2 != 0 ? "optPropHdr" : "optPropAltHdr" };
                        propLabel.Text += string.Format("{0}", opt.Properties[propKey].Label);

                        propRow.Cells.Add(new TableCell() { Text = "&nbsp;", CssClass = "rowHdr" });
                        propRow.Cells.Add(propLabel);

                        foreach (var lineItem in cfg.LineItems)
                        {
                            CompareOpt matchingOpt;
                            // Each line item's cell shows its own formatted value for this
                            // property. A line lacking the option or the property gets an empty
                            // cell so the columns stay aligned.
                            if (lineItem.Options.TryGetValue(opt.OptKey, out matchingOpt))
                            {
                                PropValueDetail propDetail;
                                propRow.Cells.Add(matchingOpt.Properties.TryGetValue(propKey, out propDetail)
                                                      ? new TableCell { Text = propDetail.Value }
                                                      : new TableCell());
                            }
                            else
                            {
                                propRow.Cells.Add(new TableCell());
                            }

                        }

                        result.Table.Rows.Add(propRow);
                        rowIndex++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds one row per distinct summary id across all summary lists, in first-seen order, with
        /// one value cell per summary list.
        /// </summary>
        private static void buildSummaryTable(List<List<CompareSummary>> summaries, ComparisonTableGenerationResult result, int nonLineItemColumns)
        {
            List<string> ids = new List<string>();

            // SelectMany is evaluated lazily, so ids.Contains sees the ids added by earlier
            // iterations and duplicates drop out. Example: lists [a,b] and [b,c] yield the ids a,
            // b, c.
            foreach (CompareSummary summary in summaries.SelectMany(summaryCollection => summaryCollection.Where(summary => !ids.Contains(summary.Id))))
            {
                ids.Add(summary.Id);
            }

            int currRowCount = 1;

            foreach (string id in ids)
            {
                // The final summary row gets the lastsummary class; earlier rows get summary.
                string cssClass = currRowCount == ids.Count ? "lastsummary" : "summary";

                TableRow summaryRow = new TableRow() { CssClass = cssClass };
                // Together with the label cell, this covers the nonLineItemColumns leading
                // columns: one cell spanning nonLineItemColumns minus one, then the label.
                summaryRow.Cells.Add(new TableCell() { ColumnSpan = (nonLineItemColumns - 1) });
                summaryRow.Cells.Add(new TableCell() { CssClass = "label", Text = getSummaryRowLabel(id, summaries) + ":" });
                // One cell per line item. A line item without this id gets an empty cell, so
                // later cells stay aligned in that row.
                foreach (List<CompareSummary> summaryColection in summaries)
                {
                    CompareSummary s = summaryColection.FirstOrDefault(summary => summary.Id == id);
                    // A missing or empty value renders as an itemNa cell with no text.
                    summaryRow.Cells.Add(s == null || string.IsNullOrEmpty(s.Value)
                        ? new TableCell() { CssClass = "itemNa" }
                        : new TableCell() { CssClass = "item", Text = s.Value });
                }

                result.Table.Rows.Add(summaryRow);
                ++currRowCount;
            }
        }

        /// <summary>
        /// Returns the label of the last summary with this id across all lists, or an empty string
        /// if none has it. Labels are not checked for agreement between line items.
        /// </summary>
        private static string getSummaryRowLabel(string id, List<List<CompareSummary>> summaries)
        {
            string label = string.Empty;

            foreach (CompareSummary s in summaries.SelectMany(summaryColections => summaryColections.Where(summary => summary.Id == id)))
            {
                label = s.Label;
            }

            return label;
        }

        /// <summary>
        /// Carries the rendered table control and whether any category had options not shared by
        /// every line item.
        /// </summary>
        private class ComparisonTableGenerationResult
        {
            public Table Table { get; set; }
            public bool HasDifferentOptions { get; set; }
        }
        /// <summary>
        /// Collects line items, categories and summaries as Process is called once per
        /// configuration, then exposes them to buildComparisonTable. Column order everywhere
        /// follows the order of the Process calls.
        /// </summary>
        private class CompareConfig
        {
            /// <summary>
            /// Categories keyed by 'categoryId:description'. A category is created by the first
            /// line item that contains it and is then shared by later ones.
            /// </summary>
            private readonly CaseInsensitiveDictionary<CompareCat> _catMap = new CaseInsensitiveDictionary<CompareCat>();

            private readonly List<CompareLine> _lineItems = new List<CompareLine>();

            public int LineItemCount
            {
                get { return _lineItems.Count; }
            }

            public IEnumerable<CompareLine> LineItems
            {
                get { return _lineItems; }
            }

            public IEnumerable<CompareCat> Categories
            {
                get
                {
                    // Ordered by catseqno, then by description. The query is deferred and runs
                    // again on each enumeration.
                    var cats = from c in _catMap.Values
                               orderby c.SeqNo, c.Desc
                               select c;
                    return cats;
                }
            }

            /// <summary>
            /// One summary list for each processed line item that produced one. It stays null until
            /// the first Process call creates it.
            /// </summary>
            public List<List<CompareSummary>> Summaries { get; private set; }
            public CompareMode CompareMode { get; set; }

            /// <summary>
            /// Reads a seriesid attribute from the XML and resolves it through the series cache to
            /// a publish set identifier.
            /// </summary>
            private static PublishSetIdentifier resolvePublishSetId(string lineItemXml)
            {
                var xpn = XmlCommon.GetNavigator(lineItemXml);
                var seriesId = XmlCommon.GetNodeValue(xpn, "/./@seriesid", null);

                return IdentifiersUtil.GetSeriesFromCache(seriesId);
            }

            /// <summary>
            /// Applies the XSL file to the line item XML, exposing a PropertyXmlUtil extension
            /// object under urn:PropertyXmlUtil. That object is built from the series' publish set
            /// and a one-entry price format map. Any exception is logged and the untransformed
            /// input is returned.
            /// </summary>
            private static string transformConfiguration(string lineItemXml, string xslFile, PropertyFormatBase priceFormat)
            {
                try
                {
                    var publishSetIdentifier = resolvePublishSetId(lineItemXml);
                    var priceFormats = new Dictionary<int, PropertyFormatBase>
                    {
                        {publishSetIdentifier.PublishSetId, priceFormat}
                    };
                    return XmlTransformCommon.Transform(lineItemXml, xslFile, () =>
                    {
                        var args = new XsltArgumentList();
                        args.AddExtensionObject("urn:PropertyXmlUtil", 
                            new PropertyXmlUtil(publishSetIdentifier, priceFormats));
                        return args;
                    });
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "Error applying XSLT transformation to Configuration XML in Compare Dialog - Reverting to non-transformed XML.");
                    return lineItemXml;
                }
            }

            /// <summary>
            /// Returns true and replaces lineItemXml only when a pre-compare XSL is found and its
            /// output is non-blank, well-formed XML; otherwise lineItemXml is left as it was. A
            /// transform that throws makes transformConfiguration return the original XML, which
            /// parses, so that case also returns true.
            /// </summary>
            private bool processCompareTransforms(string seriesId, string modelId, 
                PropertyFormatBase priceFormat, ref string lineItemXml)
            {
                bool lineItemTransformed = false;
                string xslFile = resolveXslFile(modelId, seriesId, false);

                if (!string.IsNullOrWhiteSpace(xslFile))
                {
                    string transformedCfg = transformConfiguration(lineItemXml, xslFile, priceFormat);
                    // Unusable output is logged with the series, model, XSL path and both XML
                    // documents, then ignored.
                    if (string.IsNullOrWhiteSpace(transformedCfg) || !isValidXml(transformedCfg))
                    {
                        Log.WriteWarning($"Invalid transform result in Compare page. Reverting to original line item XML.{Environment.NewLine}{Environment.NewLine}Series: '{seriesId}'{Environment.NewLine}Model: '{modelId}'{Environment.NewLine}XSL File: '{xslFile}'{Environment.NewLine}{Environment.NewLine}Line Item XML:{Environment.NewLine}{formatXml(lineItemXml)}{Environment.NewLine}{Environment.NewLine}Transform Result XML:{Environment.NewLine}{formatXml(transformedCfg)}{Environment.NewLine}");
                        return lineItemTransformed;
                    }
                    lineItemXml = transformedCfg;
                    lineItemTransformed = true;
                }
                return lineItemTransformed;
            }

            /// <summary>
            /// Chooses the most specific XSL that exists in the physical XSL folder and returns its
            /// full path, or null. For seriesId S1, modelId M2 and a pre-compare lookup, it tries
            /// PreCompare_S1_M2.xsl, then PreCompare_S1.xsl, then PreCompare.xsl. Summary lookups
            /// use the CompareSummary prefix and take the configured SummaryXslt as the shared
            /// file.
            /// </summary>
            private static string resolveXslFile(string modelId, string seriesId, bool isCompareSummary)
            {
                var xslFolder = WebPath.GetPath(WebPathEntry.Xsl, WebPathType.Physical);

                var sharedXslFile = isCompareSummary
                    ? ExpSettings.Site.UserInterface.Dialogs.ComparisonDialog.SummaryXslt
                    : "PreCompare.xsl";

                string xslFile;
                // Series- and model-specific files are tried only when both ids are present.
                var series = !string.IsNullOrEmpty(seriesId) && !string.IsNullOrEmpty(modelId);

                if (series)
                {
                    var prePostLabel = isCompareSummary ? "CompareSummary" : "PreCompare";
                    var seriesXsl = $"{prePostLabel}_{seriesId}.xsl";
                    var modelXsl = $"{prePostLabel}_{seriesId}_{modelId}.xsl";

                    xslFile =
                        FileExt.SafeExists(Path.Combine(xslFolder, modelXsl), false)
                        ? modelXsl
                        : FileExt.SafeExists(Path.Combine(xslFolder, seriesXsl), false)
                              ? seriesXsl
                              : FileExt.SafeExists(Path.Combine(xslFolder, sharedXslFile), false)
                                    ? sharedXslFile
                                    : string.Empty;
                }
                else
                {
                    xslFile = FileExt.SafeExists(Path.Combine(xslFolder, sharedXslFile), false)
                           ? sharedXslFile
                           : string.Empty;
                }


                // A chosen name of 'None', compared through AreEqual, switches the transform off,
                // as does finding no file.
                return !string.IsNullOrEmpty(xslFile) && !"None".AreEqual(xslFile)
                           ? Path.Combine(xslFolder, xslFile)
                           : null;
            }

            /// <summary>
            /// Pretty-prints XML for the warning log. Blank input returns an empty string instead
            /// of being passed to FormatXml.
            /// </summary>
            private object formatXml(string lineItemXml)
            {
                if (string.IsNullOrWhiteSpace(lineItemXml))
                {
                    return string.Empty;
                }
                    
                return XmlCommon.FormatXml(lineItemXml);
            }

            /// <summary>
            /// Well-formedness check: any parse exception counts as invalid.
            /// </summary>
            private bool isValidXml(string lineItemXml)
            {
                XElement xml;
                try
                {
                    xml = XElement.Parse(lineItemXml);
                }
                catch (Exception)
                {
                    xml = null;
                }
                return xml != null;
            }

            /// <summary>
            /// Runs the summary XSL over the XML and turns each summary/value element of the output
            /// into a CompareSummary. Its id and label come from the attributes, and its value is
            /// the element's inner XML. Returns null when the XSL file is not found, and Process
            /// then adds no list.
            /// </summary>
            private static List<CompareSummary> GetSummaryXml(string xml, string xslFileName, PropertyFormatBase priceFormat)
            {
                var xslFile = WebPath.GetPath(WebPathEntry.Xsl, xslFileName, WebPathType.Physical);
                List<CompareSummary> summaryList = null;
                if (FileExt.SafeExists(xslFile))
                {
                    summaryList = new List<CompareSummary>();
                    var loopNav = XmlCommon.GetNavigator(transformConfiguration(xml, xslFile, priceFormat));
                    var loopIt = loopNav.Select("//summary/value");
                    while (loopIt.MoveNext())
                    {
                        var summary = new CompareSummary()
                        {
                            Id = XmlCommon.GetNodeValue(loopIt.Current, "@id", null),
                            Label = XmlCommon.GetNodeValue(loopIt.Current, "@label", null),
                            Value = loopIt.Current.InnerXml
                        };
                        summaryList.Add(summary);
                    }
                }

                return summaryList;
            }

            /// <summary>
            /// Adds one line item to the comparison: an optional summary, an optional transform,
            /// then a CompareLine plus its options merged into the shared categories. Each call
            /// appends a column, so callers set the column order through the order of their calls.
            /// </summary>
            public void Process(string lineItemXml, PropertyFormatBase priceFormat)
            {
                var xpn = XmlCommon.GetNavigator(lineItemXml);

                var userIntfSettings = ExpSettings.Site.UserInterface.Dialogs.ComparisonDialog;
                var summarizeBeforeTransform = userIntfSettings.SummarizeBeforePreCompare;
                var hasSummaryXsl = userIntfSettings.HasSummaryXslt;

                // Summaries is created on first use so that later calls append to the same list.
                if (null == Summaries)
                {
                    Summaries = new List<List<CompareSummary>>();
                }

                // Series and model ids are read from the untransformed XML. They drive the XSL
                // lookup and the CompareLine even when a transform changes the XML.
                var seriesId = XmlCommon.GetNodeValue(xpn, "/lineitem/@seriesid", null);
                var modelId = XmlCommon.GetNodeValue(xpn, "/lineitem/@modelid", null);

                var lineId = XmlCommon.GetNodeValue(xpn, "/lineitem/@id", null);
                var seriesDesc = XmlCommon.GetNodeValue(xpn, "/lineitem/seriesdesc", null);
                var modelDesc = XmlCommon.GetNodeValue(xpn, "/lineitem/modeldesc", null);

                // Summary timing depends on settings. Before the transform, the summary comes from
                // the raw XML and is added only if the summary XSL exists. After the transform, it
                // runs only when a transform was applied, and the list is added only if the
                // summary XSL exists.
                if (hasSummaryXsl && summarizeBeforeTransform)
                {
                    var summaryList = GetSummaryXml(xpn.OuterXml, resolveXslFile(modelId, seriesId, true), priceFormat);
                    if (summaryList != null)
                    {
                        Summaries.Add(summaryList);
                    }
                }

                // On success, lineItemXml now holds the transformed XML and the navigator is
                // rebuilt over it, so the categories and options below come from the transformed
                // document.
                var lineItemTransformed = processCompareTransforms(seriesId, modelId, priceFormat, ref lineItemXml);
                if (lineItemTransformed)
                {
                    xpn = XmlCommon.GetNavigator(lineItemXml);
                }

                if (lineItemTransformed && hasSummaryXsl && !summarizeBeforeTransform)
                {
                    var summaryList = GetSummaryXml(xpn.OuterXml, resolveXslFile(modelId, seriesId, true), priceFormat);
                    if (summaryList != null)
                    {
                        Summaries.Add(summaryList);
                    }
                }

                // The publish set is resolved from the XML that will be stored, transformed or
                // not. It tags this line and any category this line creates.
                var publishSet = resolvePublishSetId(lineItemXml);

                var lineItem = new CompareLine(lineId, seriesId, seriesDesc, modelId, modelDesc, lineItemXml, publishSet.PublishSetId);
                _lineItems.Add(lineItem);

                // The series' master properties supply the ids, labels and formats for quantity,
                // price and option properties. When they are absent, raw names and values are
                // used.
                var seriesIdentifier = IdentifiersUtil.GetSeriesFromCache(lineItem.SeriesId);
                var publishSetProps = MasterCacheUtil.GetProperties(seriesIdentifier);

                var catIt = xpn.Select("/lineitem/category");
                while (catIt.MoveNext())
                {
                    var currCat = catIt.Current;
                    var catId = XmlCommon.GetAttributeValue(currCat, "id", null);
                    var catDesc = XmlCommon.GetNodeValue(currCat, "description", null);
                    var hidden = XmlCommon.GetAttributeValue(currCat, "hide", null);

                    // Categories without an id, or marked hide='1', are left out for this line
                    // item.
                    if (catId == null || "1".AreEqual(hidden))
                    {
                        continue;
                    }

                    // The key pairs the id with the description, so the same id with a different
                    // description gives a separate category.
                    var catKey = catId + ":" + catDesc;

                    CompareCat cat;
                    if (!_catMap.TryGetValue(catKey, out cat))
                    {
                        var catSeqNoAttr =
                            XmlCommon.GetAttributeValue(currCat, "catseqno", 0);
                        cat = new CompareCat(catId, catDesc, catSeqNoAttr, publishSet.PublishSetId);
                        _catMap.Add(catKey, cat);
                    }

                    var optIt = currCat.Select("./option");
                    // Counts occurrences of each option id within this category of this line item,
                    // so repeated options get distinct instance numbers 0, 1, 2 and so on.
                    var instanceNums = new CaseInsensitiveDictionary<int>();
                    while (optIt.MoveNext())
                    {
                        var currOpt = optIt.Current;

                        var optHidden = XmlCommon.GetAttributeValue(currOpt, "hide", null);
                        // Any hide attribute, whatever its value, skips the option. Categories,
                        // quantities, prices and properties are skipped only for '1'.
                        if (null != optHidden)
                        {
                            continue;
                        }

                        // runtimeId is preferred, with id as the fallback. An option with neither
                        // is skipped further down.
                        var optId = XmlCommon.
                            GetAttributeValue(currOpt, "runtimeId",
                                              XmlCommon.GetAttributeValue(currOpt, "id", null));

                        var optDesc = XmlCommon.GetNodeValue(currOpt, "description", null);
                        var optQty = XmlCommon.GetNodeValue(currOpt, "quantity", null);
                        var optPrice = XmlCommon.GetNodeValue(currOpt, "unitprice", null);

                        if (null == optId)
                        {
                            continue;
                        }

                        var qtyNav = currOpt.Select("quantity");
                        var priceNav = currOpt.Select("unitprice");

                        var instanceNum = 0;
                        if (instanceNums.ContainsKey(optId))
                        {
                            instanceNum = instanceNums[optId];
                        }

                        var props = new CaseInsensitiveDictionary<PropValueDetail>();
                        // Quantity becomes a property only when its text is non-empty and its
                        // element is not hidden. The manifest's quantity property supplies the id,
                        // label and format; without it, the key and label are 'Quantity' and the
                        // raw text is kept.
                        if (!string.IsNullOrEmpty(optQty) && qtyNav.MoveNext())
                        {
                            var qtyHidden = XmlCommon.GetAttributeValue(qtyNav.Current, "hide", null);
                            if (!"1".AreEqual(qtyHidden))
                            {
                                MasterProperty qtyManifestProp = null;
                                if (null != publishSetProps)
                                {
                                    publishSetProps.TryGetProperty("quantity", out qtyManifestProp);
                                }
                                if (null != qtyManifestProp)
                                {
                                    props.Add(
                                        qtyManifestProp.Id,
                                        new PropValueDetail(qtyManifestProp.Label,
                                            qtyManifestProp.ApplyFormat<string>(optQty, null, null)));
                                }
                                else
                                {
                                    props.Add("Quantity", new PropValueDetail("Quantity", optQty));
                                }
                            }
                        }
                        // Price follows the same rule, but the manifest format is applied with the
                        // line item's price format. Without a manifest property, the raw text is
                        // stored under 'Price'.
                        if (!string.IsNullOrEmpty(optPrice) && priceNav.MoveNext())
                        {
                            var priceHidden = XmlCommon.GetAttributeValue(priceNav.Current, "hide", null);
                            if (!"1".AreEqual(priceHidden))
                            {
                                MasterProperty priceManifestProp = null;
                                if (null != publishSetProps)
                                {
                                    publishSetProps.TryGetProperty("price", out priceManifestProp);
                                }
                                if (null != priceManifestProp)
                                {
                                    props.Add(
                                        priceManifestProp.Id,
                                        new PropValueDetail(priceManifestProp.Label,
                                            priceManifestProp.ApplyFormat<string>(optPrice, priceFormat, null)));
                                }
                                else
                                {
                                    props.Add("Price", new PropValueDetail("Price", optPrice));
                                }
                            }
                        }

                        var propIt = currOpt.Select("property");
                        while (propIt.MoveNext())
                        {
                            var currProp = propIt.Current;
                            var propId = XmlCommon.GetAttributeValue(currProp, "id", null);
                            var propHidden = XmlCommon.GetAttributeValue(currProp, "hide", null);

                            // Properties marked hide='1' or lacking an id are skipped.
                            if ("1".AreEqual(propHidden) || string.IsNullOrEmpty(propId))
                            {
                                continue;
                            }

                            MasterProperty manifestProp = null;
                            if (null != publishSetProps)
                            {
                                publishSetProps.TryGetProperty(propId, out manifestProp);
                            }

                            if (null != manifestProp)
                            {
                                // Formatting rules: a property without a format keeps its raw
                                // value, and so does one whose conditional format is not valid on
                                // reports. Otherwise the format is applied, with the line's price
                                // format when the property has a price format.
                                var formattedValue = manifestProp.HasFormat
                                                         ? (manifestProp.InternalFormat is IConditionalFormat &&
                                                           !((IConditionalFormat)manifestProp.InternalFormat).
                                                               IsValidOnReports)
                                                               ? currProp.Value
                                                               : manifestProp.HasPriceFormat
                                                                     ? manifestProp.ApplyFormat<string>(currProp.Value, priceFormat, null)
                                                                     : manifestProp.ApplyFormat<string>(currProp.Value, null, null)
                                                         : currProp.Value;
                                props.Add(manifestProp.Id, new PropValueDetail(manifestProp.Label, formattedValue));
                            }
                            else
                            {
                                // A property not found in the manifest uses its id as both key and
                                // label.
                                props.Add(propId, new PropValueDetail(propId, currProp.Value));
                            }
                        }

                        // Registers this instance in the shared category and indexes it on the
                        // line under the same key, which is what buildComparisonTable matches on.
                        // Example: the second option 'A' in category 'C1' gets the key 'C1:A:1'.
                        var optValue = cat.AddOption(optId, optDesc, instanceNum, props);
                        lineItem.Options.Add(optValue.OptKey, optValue);

                        // Incremented after AddOption, so the current option used the previous
                        // count as its instance number.
                        if (instanceNums.ContainsKey(optId))
                        {
                            instanceNums[optId]++;
                        }
                        else
                        {
                            instanceNums.Add(optId, 1);
                        }

                        optValue.AppliesTo++;
                    }


                }

            }
        }

        /// <summary>
        /// Display label and formatted value for one option property.
        /// </summary>
        private class PropValueDetail
        {
            internal PropValueDetail(string label, string value)
            {
                Label = label;
                Value = value;
            }

            public string Label { get; }

            public string Value { get; }
        }

        /// <summary>
        /// One compared configuration: its identity, publish set, display name and its options
        /// keyed by OptKey.
        /// </summary>
        private class CompareLine
        {
            internal CompareLine(string lineId, string seriesId, string seriesDesc, string modelId, string modelDesc, string lineItemXml, int pubSetId)
            {
                LineId = lineId;
                PubSetId = pubSetId;
                SeriesId = seriesId;
                SeriesDesc = seriesDesc;
                ModelId = modelId;
                ModelDesc = modelDesc;
                // Runs after SeriesDesc and ModelDesc are assigned because getConfigDisplay reads
                // them.
                ConfigDisplayName = getConfigDisplay(lineItemXml);
                Options = new CaseInsensitiveDictionary<CompareOpt>();
            }

            public string LineId { get; }

            public int PubSetId { get; }

            public string SeriesId { get; }

            public string SeriesDesc { get; }

            public string ModelId { get; }

            public string ModelDesc { get; }

            public string ConfigDisplayName { get; }

            public CaseInsensitiveDictionary<CompareOpt> Options { get; }

            /// <summary>
            /// Asks ConfigurationDisplayNameHelper for the name, passing the series and model
            /// descriptions joined by a line break as the second argument.
            /// </summary>
            private string getConfigDisplay(string lineItemXml)
            {
                return ConfigurationDisplayNameHelper.GetConfigDisplayName(
                    lineItemXml, SeriesDesc + "<br />" + ModelDesc);
            }
        }

        /// <summary>
        /// Groups options under one category across all line items. Each option key maps to the
        /// list of instances contributed by the line items.
        /// </summary>
        private class CompareCat
        {
            private readonly CaseInsensitiveDictionary<List<CompareOpt>> _options =
                new CaseInsensitiveDictionary<List<CompareOpt>>();

            internal CompareCat(string id, string description, int seqNo, int pubSetId)
            {
                Id = id;
                Desc = description;
                SeqNo = seqNo;
                PubSetId = pubSetId;
            }

            public string Id { get; }

            public string Desc { get; }

            public int SeqNo { get; }

            public int PubSetId { get; }

            /// <summary>
            /// Creates the option and appends it to the list for its key, creating the list the
            /// first time the key is seen. A key's list length therefore counts how many instances
            /// with that key were added.
            /// </summary>
            public CompareOpt AddOption(string id, string desc, int instanceNum, CaseInsensitiveDictionary<PropValueDetail> properties)
            {
                var opt = new CompareOpt(this, id, desc, instanceNum, properties);
                List<CompareOpt> optList;

                if (!_options.TryGetValue(opt.OptKey, out optList))
                {
                    optList = new List<CompareOpt>();
                    _options.Add(opt.OptKey, optList);
                }

                optList.Add(opt);

                return opt;
            }

            public IEnumerable<CompareOpt> UniqueOptions
            {
                get
                {
                    // The first instance added for each key stands for the row, so its description
                    // and property keys are used. Rows are sorted by description.
                    IEnumerable<CompareOpt> list = from o in _options.Values select o[0];
                    return list.OrderBy(o => o.Desc);
                }
            }

            /// <summary>
            /// Callers pass keys taken from UniqueOptions, so the key is present in the map.
            /// </summary>
            public List<CompareOpt> GetOptionsByKey(string key)
            {
                return _options[key];
            }

            /// <summary>
            /// True when every option key has exactly totalConfigLines instances. A category with
            /// no options counts as matching.
            /// </summary>
            internal bool HasAllMatchingOptions(int totalConfigLines)
            {
                foreach (var kvp in _options)
                {
                    if (kvp.Value.Count != totalConfigLines)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private class CompareOpt
        {

            /// <summary>
            /// ValueHash is computed last because it reads Cat, Id and Properties.
            /// </summary>
            internal CompareOpt(CompareCat cat, string id, string description, int instanceNum, CaseInsensitiveDictionary<PropValueDetail> properties)
            {
                Cat = cat;
                Id = id;
                InstanceNum = instanceNum;
                Desc = description;
                Properties = properties;
                ValueHash = generateValueHash();

            }
            /// <summary>
            /// Builds a string from the category id, the option id and each property entry. It
            /// hashes the string's UTF-16 bytes with MD5, then decodes the hash bytes back as a
            /// UTF-16 string.
            /// </summary>
            private string generateValueHash()
            {
                HashAlgorithm hasher = new MD5Cng();
                var strContent = new StringBuilder();
                strContent.Append(Cat.Id);
                strContent.Append(Id);

                foreach (var p in Properties)
                {
                    strContent.Append(p.Key);
                    strContent.Append(p.Value);
                }

                var content = Encoding.Unicode.GetBytes(strContent.ToString());
                var hash = hasher.ComputeHash(content);

                return Encoding.Unicode.GetString(hash);
            }

            /// <summary>
            /// Key shared by all line items for the same option occurrence: category id, option id
            /// and instance number, for example 'C1:A:0'.
            /// </summary>
            public string OptKey => Cat.Id + ":" + Id + ":" + InstanceNum;

            public string ValueHash { get; }

            public CompareCat Cat { get; }

            public string Id { get; }

            public int InstanceNum { get; }

            public string Desc { get; }

            public CaseInsensitiveDictionary<PropValueDetail> Properties { get; }

            /// <summary>
            /// Incremented by Process each time this instance is registered.
            /// </summary>
            public int AppliesTo { get; set; }
        }

        /// <summary>
        /// One summary value from the summary XSL output. Value holds the inner XML of the value
        /// element.
        /// </summary>
        private class CompareSummary
        {
            public string Value { get; set; }
            public string Id { get; set; }
            public string Label { get; set; }
        }

    }
}
