/*
 * Wraps a material element from a BOM assembly, copying its id, name and quantity and loading its
 * properties into the inherited dictionary. A null element leaves every value at its default and
 * Properties null.
 */
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using System.Globalization;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public class ConfigMaterial : ConfigElement
    {
        public string MaterialName { get; }

        public string MaterialId { get; }

        public string MaterialXml { get; }

        public XElement MaterialElem { get; }

        public decimal Quantity { get; }

        public ConfigMaterial(XElement materialElem)
        {
            MaterialElem = materialElem;
            if (MaterialElem != null)
            {
                MaterialXml = MaterialElem.ToString(SaveOptions.DisableFormatting);
                MaterialId = materialElem.GetAttrValue("id");
                MaterialName = materialElem.GetAttrValue("name");
                // decimal.Parse uses the invariant culture and throws on a malformed qty; a missing
                // qty yields 0.
                Quantity = decimal.Parse(materialElem.GetAttrValue("qty", "0"), CultureInfo.InvariantCulture);
                // If GetXmlProperties returns null, an empty dictionary is stored, so the indexer
                // finds nothing instead of dereferencing null.
                SetProperties(materialElem.GetXmlProperties() ?? new CaseInsensitiveDictionary<ConfigProperty>());
            }
        }
    }
}
