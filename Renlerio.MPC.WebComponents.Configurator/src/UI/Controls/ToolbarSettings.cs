using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Xml.XPath;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Toolbar settings of a page section, declared in the section template's markup. The links
    /// come from ToolbarLinkSet: Base64 of Windows-1252 XML, &lt;links&gt;&lt;link text=""
    /// tooltip="" image="" url="" type=""/&gt;...&lt;/links&gt;, the form the publisher reads the
    /// link images from.
    /// </summary>
    public sealed class ToolbarSettings : Control
    {
        private static readonly Encoding _textEncoding = Encoding.GetEncoding(1252);
        private string _toolbarLinkSet;
        private List<ToolbarLink> _links;

        public string ToolbarText { get; set; }

        public string ToolbarLinkSet
        {
            get { return _toolbarLinkSet; }
            set
            {
                _toolbarLinkSet = value;
                _links = null;
            }
        }

        /// <summary>
        /// The links in the order the link set lists them; read once and kept until the link set
        /// changes.
        /// </summary>
        public IList<ToolbarLink> Links => _links ?? (_links = readLinks(_toolbarLinkSet));

        public int LinkCount => Links.Count;

        private static List<ToolbarLink> readLinks(string linkSetB64)
        {
            var links = new List<ToolbarLink>();
            if (string.IsNullOrEmpty(linkSetB64)) { return links; }

            var nav = XmlCommon.GetNavigator(_textEncoding.GetString(Convert.FromBase64String(linkSetB64)));
            XPathNodeIterator linkNodes = nav.Select("//links/link");
            while (linkNodes.MoveNext())
            {
                var link = linkNodes.Current;
                links.Add(new ToolbarLink
                {
                    Text = XmlCommon.GetAttributeValue(link, "text", null),
                    ToolTip = XmlCommon.GetAttributeValue(link, "tooltip", null),
                    ImageUrl = XmlCommon.GetAttributeValue(link, "image", null),
                    Url = XmlCommon.GetAttributeValue(link, "url", null),
                    // An unknown type name opens the URL in a new window.
                    Type = XmlCommon.GetAttributeValue(link, "type", null).ToEnumValue(LinkType.NewWindow, true)
                });
            }
            return links;
        }

        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>
    /// One link of a section toolbar.
    /// </summary>
    public sealed class ToolbarLink
    {
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string ImageUrl { get; set; }
        public string Url { get; set; }
        public LinkType Type { get; set; }
    }
}
