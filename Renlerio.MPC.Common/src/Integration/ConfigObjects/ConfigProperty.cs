/*
 * Holds one named property value. The value is either read from a property XML element (id, label,
 * the hide, isnull and isoverridden flags, and the element text) or synthesized from an id and an
 * arbitrary object. The XML form with an element gives a string Value and a non-null PropId. The
 * synthesized form leaves the flags false and Label null.
 */
using System.Xml.Linq;
using System;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.StateManagement;
using System.Web;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public sealed class ConfigProperty
    {
        public ConfigProperty(XElement propElem)
        {
            PropElem = propElem;
            if (PropElem != null)
            {
                PropXml = PropElem.ToString(SaveOptions.DisableFormatting);

                PropId = PropElem.GetAttrValue("id") ?? string.Empty;
                Label = PropElem.GetAttrValue("label");
                // Each flag is true only when its attribute is exactly "1"; any other value,
                // including "true", gives false.
                Hide = "1".Equals(PropElem.GetAttrValue("hide", "0"));
                IsNull = "1".Equals(PropElem.GetAttrValue("isnull", "0"));
                IsOverridden = "1".Equals(PropElem.GetAttrValue("isoverridden", "0"));

                Value = propElem.Value;
            }
        }

        public ConfigProperty(XElement bomElem, string id, object value)
        {
            PropElem = bomElem;
            PropId = id;
            Value = value;
            if (PropElem != null)
            {
                PropXml = PropElem.ToString(SaveOptions.DisableFormatting);
            }
        }

        public string PropId { get; }

        public XElement PropElem { get; }

        public string PropXml { get; }

        public bool Hide { get; }

        public bool IsNull { get; }

        public bool IsOverridden { get; }

        public object Value { get; }

        /// <summary>
        /// Uses the value's own ToString, so a decimal from the synthesized form is formatted with
        /// the current culture.
        /// </summary>
        public string StringValue => Value?.ToString();

        public string Label { get; }
    }
}
