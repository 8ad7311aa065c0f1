/*
 * Wraps an operation element from a BOM assembly: its id, name and quantity, with its properties
 * loaded into the inherited dictionary. With a null element, every value stays at its default and
 * Properties stays null.
 */
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using System.Globalization;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public class ConfigOperation : ConfigElement
    {
        public string OperationName { get; }

        public string OperationId { get; }

        public string OperationXml { get; }

        public XElement OperationElem { get; }

        public decimal Quantity { get; }

        public ConfigOperation(XElement operationElem)
        {
            OperationElem = operationElem;
            if(OperationElem != null)
            {
                OperationXml = OperationElem.ToString(SaveOptions.DisableFormatting);
                OperationId = operationElem.GetAttrValue("id");
                OperationName = operationElem.GetAttrValue("name");
                // decimal.Parse uses the invariant culture and throws on a malformed qty; a missing
                // qty yields 0.
                Quantity = decimal.Parse(operationElem.GetAttrValue("qty", "0"), CultureInfo.InvariantCulture);
                // An empty dictionary replaces a null result from GetXmlProperties, so later
                // lookups return null rather than failing.
                SetProperties(operationElem.GetXmlProperties() ?? new CaseInsensitiveDictionary<ConfigProperty>());
            }
        }
    }
}
