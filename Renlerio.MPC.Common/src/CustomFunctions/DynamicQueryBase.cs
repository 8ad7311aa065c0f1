/*
 * Base for dynamic query functions. It finds the user list behind a sheet row and turns that
 * list's metadata XML into one column definition per requested header, in header order.
 * IsDynamicQueryFunction reports true for every subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Picker;

namespace Renlerio.MPC.Common.CustomFunctions
{
    public abstract class DynamicQueryBase : CustomFunctionBase
    {
        protected DynamicQueryBase(ICustomFunctionCache cache) : base(cache)
        {
        }

        /// <summary>
        /// Resolves the row's category first; if either lookup finds nothing the result is null,
        /// which GetColumnDefns treats as missing metadata.
        /// </summary>
        protected UserList GetList(int row)
        {
            var category = Fps.Engine.CategoryOptionInfo.GetCategoryByRow(row);
            return category?.GetListByCacheKeyRow(row);
        }

        protected RuntimeListColumnDefn[] GetColumnDefns(int row, IList<string> headers)
        {
            var list = GetList(row);
            var xml = list?.MetadataXml;
            return GetColumnDefns(xml, headers);
        }
        
        /// <summary>
        /// Each header is looked up as a column element under metadata/columnSettings, and a
        /// missing element or attribute gives false or a null width. For example, with a Price
        /// column element carrying isHidden true and width 80, and headers Price and Qty, Price
        /// comes out hidden with width 80 and Qty gets all defaults.
        /// </summary>
        public static RuntimeListColumnDefn[] GetColumnDefns(string metadataXml, IList<string> headers)
        {
            var columnDefns = new List<RuntimeListColumnDefn>();
            if (!string.IsNullOrEmpty(metadataXml))
            {
                try
                {
                    var xmlDoc = XDocument.Parse(metadataXml);
                    foreach (var header in headers)
                    {
                        var nonDataHeaderEl = xmlDoc.XPathSelectElement("//metadata/columnSettings/column[@name='" + header + "']");
                        bool.TryParse(nonDataHeaderEl?.Attribute(XName.Get("isVisualColumn"))?.Value, out var isVisualColumn);
                        bool.TryParse(nonDataHeaderEl?.Attribute(XName.Get("isHidden"))?.Value, out var isHidden);
                        float? width = null;
                        if (float.TryParse(nonDataHeaderEl?.Attribute(XName.Get("width"))?.Value, out float widthParsed))
                        {
                            width = widthParsed;
                        }

                        columnDefns.Add(new RuntimeListColumnDefn(header, null, isVisualColumn, isHidden, width));
                    }
                }
                catch (Exception)
                {
                    columnDefns = headers.Select(x => new RuntimeListColumnDefn(x, null, false, false, null)).ToList();
                }
            }
            else
            {
                columnDefns = headers.Select(x =>
                    new RuntimeListColumnDefn(x, null, false, false, null)).ToList();
            }

            var outColumnDefns = columnDefns.ToArray();
            return outColumnDefns;
        }

        public override bool IsDynamicQueryFunction => true;
    }
}
