/*
 * Builds the line-item selection screen. SetDataNode first tries to run the section's XSLT over
 * the full configuration XML and keep the HTML. If no stylesheet or configuration is given, or the
 * transform throws, it logs the error and fills the option region with flow data instead.
 * InternalRender writes the toolbar when it has content, then a snapshot notice when a snapshot
 * date exists. It ends with either the transformed HTML or the option region.
 */
using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Xml;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.TransformHelpers;
using Renlerio.MPC.Common.Web;
using System;
using System.Web.UI;
using System.Xml.Xsl;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public class CodeBehind_LineItemPageSection : CodeBehind_PageSectionBase
    {
        private string _transformedPageContents;

        internal override void SetDataNode(UIDefnOptionPageSectionBase secDefn)
        {
            try
            {
                this.FilePrefix = secDefn.FilePrefix;
                var sec = (LineItemPageSection)secDefn;
                var config = sec.FullConfigurationXml;

                bool usedTransform = false;
                try
                {
                    // The transform runs only when both the stylesheet path and the configuration
                    // XML are non-blank.
                    if (!string.IsNullOrWhiteSpace(sec.SectionTransformXsl) && !string.IsNullOrWhiteSpace(config))
                    {
                        var xslPhysicalPath = WebPath.GetPath(WebPathEntry.File100, sec.SectionTransformXsl, WebPathType.Physical);
                        var propFmtCache = Common.Documents.Configuration.ExtractPriceFormats(config);
                        // The stylesheet can call methods on the two extension objects under the
                        // namespaces urn:LineItemXmlUtil and urn:PropertyXmlUtil; the price
                        // formats come from the same configuration.
                        _transformedPageContents = Renlerio.Common.Xml.XmlTransformCommon.TransformToHtml(config, xslPhysicalPath, () =>
                        {
                            var args = new XsltArgumentList();
                            args.AddExtensionObject("urn:LineItemXmlUtil", new LineItemXmlUtil(sec));
                            args.AddExtensionObject("urn:PropertyXmlUtil", new PropertyXmlUtil(propFmtCache));
                            return args;
                        });
                        usedTransform = true;
                    }
                }
                catch (Exception ex)
                {
                    // A transform failure is logged and not rethrown, so the page falls back to
                    // the option region.
                    Renlerio.Common.Utility.Log.WriteException(ex, "Unable to transform configuration for line item selection screen.");
                    usedTransform = false;
                }

                // The fallback fills the region only when it exists, is visible and the section
                // has options; flow layout is used with no popup settings or localization data.
                if (!usedTransform && this.optionRegion != null && this.optionRegion.Visible && sec.HasOptions)
                {
                    this.PopulateOptionRegionFlowData(secDefn, null, config, null);
                }
            }
            catch (Exception ex)
            {
                // Errors other than transform failures, such as a failed cast to
                // LineItemPageSection, are wrapped with this message.
                throw new Exception("An error occurred in initializing data for the line item selection screen.", ex);
            }
        }

        /// <summary>
        /// Option templates get a LineItemOption_ prefix, so "Default" becomes
        /// "LineItemOption_Default".
        /// </summary>
        protected override string GetOptionTemplateName(string optionTemplate) => $"LineItemOption_{optionTemplate}";

        protected override void InternalRender(HtmlTextWriter writer)
        {
            if (this.tbs.LinkCount > 0 || !string.IsNullOrEmpty(tbs.ToolbarText))
            {
                PageSectionToolbar.Render(writer, null, UserState, UserAccess, null, this.tbs, this.SectionId, this.FilePrefix, LocalizationData);
            }

            var lineItem = (LineItemPageSection)PageSectionDefn;
            CulturedDateTime? dt = lineItem.NewConfigSnapshotDate;
            if (dt != null)
            {
                // The page-level notice always gets "-1" as its line item id.
                addSnapshotNotice(writer, dt.Value, (-1).ToString());
            }

            // Only a null result falls back to the option region; an empty transform output is
            // written as it stands.
            if (_transformedPageContents != null)
            {
                writer.Write(_transformedPageContents);
            }
            else
            {
                this.optionRegion.RenderControl(writer);
            }
        }

        /// <summary>
        /// The loaded SnapshotNotice.ascx control is added to Controls before its properties are
        /// set and it is rendered straight into the writer.
        /// </summary>
        private void addSnapshotNotice(HtmlTextWriter writer, CulturedDateTime snapshotDate, string lineItemId)
        {
            var uc = WebPath.GetPath(WebPathEntry.UserControls, "SnapshotNotice.ascx", WebPathType.Virtual);
            var snapshotNotice = (SnapshotNotice)this.LoadControl(uc);
            this.Controls.Add(snapshotNotice);
            snapshotNotice.SnapshotDate = snapshotDate;
            snapshotNotice.LineItemId = lineItemId;
            snapshotNotice.RenderControl(writer);
        }
    }
}
