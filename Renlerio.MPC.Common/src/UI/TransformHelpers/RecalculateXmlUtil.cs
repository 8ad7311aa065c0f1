/*
 * Produces markup pieces for the recalculation page: configuration line display names, a theme CSS
 * path, and XML fragments for the heading, description, line checkboxes and toolbar. Each fragment
 * is assembled as a string, parsed with XElement.Parse and returned as an XPathNavigator, so a
 * transformation can copy it as nodes. Localized texts come from the string table captured in the
 * constructor. They are XML-encoded before concatenation because a raw & or < would make the parse
 * fail.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common.UI.TransformHelpers {
    public class RecalculateXmlUtil {
        
        private readonly StringCacheEntry _strings;
        private readonly string _configXml;

        public RecalculateXmlUtil(string configXml) {
            _configXml = configXml;
            _strings = StringCache.GetStrings();
        }
        
        [Obsolete("Preferred to use HasConfigurationDisplayName() and GetConfigurationDisplayName().  This function will be removed in the future.")]
        public string GetConfigDisplayName(string defaultValue, int lineItemId) {
            return ConfigurationDisplayNameHelper.GetConfigLineDisplayName(_configXml, lineItemId, defaultValue);
        }

        public bool HasConfigurationDisplayName(int lineItemId) {
            return ConfigurationDisplayNameHelper.HasConfigLineDisplayName(_configXml, lineItemId);
        }

        public string GetConfigurationDisplayName(int lineItemId) {
            return ConfigurationDisplayNameHelper.GetConfigLineDisplayName(_configXml, lineItemId, "");
        }

        /// <summary>
        /// Returns the theme folder path wrapped in single quotes and followed by a semicolon, such
        /// as 'path/Theme/';.
        /// </summary>
        public string GetCssPath() {
            return "'" + WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/" + ExpSettings.Site.UserInterface.Theme + "/';";
        }

        /// <summary>
        /// lineItemId goes into the lineid attribute as given, and checked='checked' is added only
        /// when isChecked is true. The element is self-closing because XElement.Parse requires
        /// well-formed XML.
        /// </summary>
        public XPathNavigator GetLineCheckBox(string lineItemId, bool isChecked) {
            var html = "<input type='checkbox' lineid='" + lineItemId + "' onchange='lineCheckChanged(event)' ";

            if (isChecked)
                html += "checked='checked' ";

            html += "/>";
            return XElement.Parse(html).CreateNavigator();
        }

        public XPathNavigator GetPageHeading() {
            var html = "<div class='xTitle'>" + locXmlString("RC_TITLE") + "</div>";
            return XElement.Parse(html).CreateNavigator();
        }

        public XPathNavigator GetPageDescription() {
            var html = "<div class='xRecalcPageDesc'>" + locXmlString("RC_DESC") + "</div>";
            return XElement.Parse(html).CreateNavigator();
        }

        public XPathNavigator GetToolBar() {
            // &#160; is used because the XML parser does not know the HTML entity &nbsp;. The mask
            // div keeps it so the div is not empty.
            var sOpen = "<div class='xRecalcToolbar'><div class='xRecalcTbMask' id='exp_recalcToolBarMask' style='display: none;'>&#160;</div><div class='xRgn xRgnStart'><div class='xRgnTb'><div class='xTbBtns'>";

            // Each button is an anchor with a localized tooltip, a theme image and a localized
            // caption, and its onclick calls the named page function.
            var sLineUp = "<a title='" + locXmlString("TT_RC_MU") + "' onclick='return moveLineUp()'>"
                        + "<img src='" + WebPath.GetPath(WebUserPathEntry.ThemeFolder, WebPathType.Virtual) + "/" + "btnRecalcAsc.png' /><span>" + locXmlString("BT_RC_MU") + "</span></a>";

            var sLineDown = "<a title='" + locXmlString("TT_RC_MD") + "' onclick='return moveLineDown()'>"
                          + "<img src='" + WebPath.GetPath(WebUserPathEntry.ThemeFolder, WebPathType.Virtual) + "/" + "btnRecalcDsc.png' /><span>" + locXmlString("BT_RC_MD") + "</span></a>";

            var sQuickView = "<a title='" + locXmlString("TT_OP_QV") + "' onclick='return showQuickView()'>"
                           + "<img src='" + WebPath.GetPath(WebUserPathEntry.ThemeFolder, WebPathType.Virtual) + "/" + "btnRecalcQuickView.png' /><span>" + locXmlString("BT_OP_QV") + "</span></a>";

            var sBomView = "<a title='" + locXmlString("TT_OP_BV") + "' onclick='return showBomView()'>"
                         + "<img src='" + WebPath.GetPath(WebUserPathEntry.ThemeFolder, WebPathType.Virtual) + "/" + "btnRecalcBomView.png' /><span>" + locXmlString("BT_OP_BV") + "</span> </a>";

            // Both toggle buttons carry ids on the anchor, the image and the caption span, and
            // both start with the btnRecalcChecked.png image.
            var sFixCompat = "<a id='btnRecalcFixCompat' onclick=\"return toggleRecalcFixCompat();\" title='" + locXmlString("TT_RC_AF") + "' >"
                         + "<img src='" + WebPath.GetPath(WebUserPathEntry.ThemeFolder, WebPathType.Virtual) + "/" + "btnRecalcChecked.png' id='imgRecalcFixCompat' title='" + locXmlString("TT_RC_AF") + "' /><span id='txtRecalcFixCompat'><label for='chkFixCompat'>" + locXmlString("BT_RC_AF") + "</label></span></a>";

            var sIgnoreMissing = "<a id='btnRecalcIgnoreMissing' onclick=\"return toggleRecalcIgnoreMissing();\" title='" + locXmlString("TT_RC_IM") + "' >"
                               + "<img src='" + WebPath.GetPath(WebUserPathEntry.ThemeFolder, WebPathType.Virtual) + "/" + "btnRecalcChecked.png' id='imgRecalcIgnoreMissing' title='" + locXmlString("TT_RC_IM") + "' /><span id='txtRecalcIgnoreMissing'><label for='chkIgnoreMissing'>" + locXmlString("BT_RC_IM") + "</label></span></a>";

            // Closes the four divs left open by sOpen (toolbar, region, region toolbar, buttons).
            // The mask div closes itself, and a mismatch in counts would make the parse fail.
            var sClose = "</div></div></div></div>";

            // The buttons appear in this order: line up, line down, quick view, BOM view, then
            // sFixCompat and sIgnoreMissing.
            var html = sOpen + sLineUp + sLineDown + sQuickView + sBomView + sFixCompat + sIgnoreMissing + sClose;
            return XElement.Parse(html).CreateNavigator();
        }

        /// <summary>
        /// Looks the key up in the cached string table and XML-encodes the result, so the text can
        /// be concatenated into markup that XElement.Parse accepts.
        /// </summary>
        private string locXmlString(string key) {
            return XmlCommon.XmlEncode(_strings[key]);
        }
    }
}
