/*
 * Turns an assembly XML element into an object tree. It copies the element's identifying
 * attributes, quantity and properties. It then wraps each direct child assembly as another
 * ConfigAssembly, recursively, and each direct material and operation child as a ConfigMaterial or
 * ConfigOperation. All reading and list filling happens in the constructor.
 */
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public class ConfigAssembly : ConfigElement
    {
        public List<ConfigAssembly> SubAssemblies { get; } = new List<ConfigAssembly>();

        public List<ConfigMaterial> Materials { get; } = new List<ConfigMaterial>();

        public List<ConfigOperation> Operations { get; } = new List<ConfigOperation>();

        public string AssemblyName { get; }

        public string SeriesId { get; }

        public string AssemblyId { get; }

        public string AssemblyXml { get; }

        public decimal Quantity { get; }

        public int ConfigLineNo { get; }

        public string Rid { get; }

        public XElement AssemblyElem { get; }

        /// <summary>
        /// A null element leaves every value at its default, the three lists empty and Properties
        /// null. seriesId is only a fallback for an element that has no seriesid attribute of its
        /// own.
        /// </summary>
        public ConfigAssembly(string rid, int configLineNo, XElement assemblyElem, string seriesId = null)
        {
            // An explicit rid takes precedence over the element's rid attribute. Nested assemblies
            // pass null, so each of them takes its own attribute.
            Rid = rid ?? assemblyElem?.GetAttrValue("rid");
            ConfigLineNo = configLineNo;
            AssemblyElem = assemblyElem;
            if (AssemblyElem != null)
            {
                AssemblyXml = AssemblyElem.ToString(SaveOptions.DisableFormatting);
                AssemblyId = assemblyElem.GetAttrValue("id");
                SeriesId = assemblyElem.GetAttrValue("seriesid", seriesId);
                AssemblyName = assemblyElem.GetAttrValue("name");
                // decimal.Parse uses the invariant culture and throws on a malformed qty; a missing
                // qty yields 0.
                Quantity = decimal.Parse(assemblyElem.GetAttrValue("qty", "0"), CultureInfo.InvariantCulture);
                SetProperties(assemblyElem.GetXmlProperties() ?? new CaseInsensitiveDictionary<ConfigProperty>());

                foreach (var item in assemblyElem.Elements("assembly"))
                {
                    // Each child gets this assembly's resolved SeriesId as its fallback and the
                    // same config line number, so a series given only at the top applies to the
                    // whole subtree.
                    var subAssembly = new ConfigAssembly(null, configLineNo, item, SeriesId);
                    SubAssemblies.Add(subAssembly);
                }

                foreach (var item in assemblyElem.Elements("material"))
                {
                    Materials.Add(new ConfigMaterial(item));
                }

                foreach (var item in assemblyElem.Elements("operation"))
                {
                    Operations.Add(new ConfigOperation(item));
                }
            }
        }
    }
}
