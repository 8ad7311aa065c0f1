/*
 * Turns one BOM assembly XML element into a tree: its attributes become read-only properties, its
 * direct assembly children become nested ConfigAssembly objects built by the same constructor, and
 * its material and operation children become leaf ConfigMaterial and ConfigOperation objects.
 * ConfigOption creates the root of this tree for an option whose rid matched a BOM assembly, and
 * every assembly node in it carries the same config line number. Each class keeps its element, its
 * single-line XML text and a property bag, and parses qty with the invariant culture. A null
 * element leaves the lists empty and the XML-derived properties unset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MSAx.Core.Config
{
    public class ConfigAssembly : ConfigElement
    {
        /// <summary>
        /// Filled in document order from direct child elements only; deeper levels are reached
        /// through each sub-assembly's own lists. The getters return the live lists, so callers can
        /// add to them.
        /// </summary>
        public List<ConfigAssembly> SubAssemblies { get; } = new List<ConfigAssembly>();
        public List<ConfigMaterial> Materials { get; } = new List<ConfigMaterial>();
        public List<ConfigOperation> Operations { get; } = new List<ConfigOperation>();

        public string AssemblyName { get; }
        public string SeriesId { get; }
        public string AssemblyId { get; }
        /// <summary>
        /// Serialized without indentation, so the text holds the element and all its descendants on
        /// one line.
        /// </summary>
        public string AssemblyXml { get; }
        public decimal Quantity { get; }
        public int ConfigLineNo { get; }
        public string Rid { get; }
        public XElement AssemblyElem { get; }

        public ConfigAssembly(string rid, int configLineNo, XElement assemblyElem)
        {
            // An explicit rid wins over the element's own rid attribute; nested assemblies pass
            // null, so they always use their attribute, which only line-item options carry.
            Rid = rid ?? assemblyElem?.GetAttrValue("rid", null);
            ConfigLineNo = configLineNo;
            AssemblyElem = assemblyElem;

            if (AssemblyElem != null)
            {
                AssemblyXml = AssemblyElem.ToString(SaveOptions.DisableFormatting);
                AssemblyId = assemblyElem.GetAttrValue("id");
                SeriesId = assemblyElem.GetAttrValue("seriesid");
                AssemblyName = assemblyElem.GetAttrValue("name");
                // A missing qty falls back to "0"; Decimal.Parse uses the invariant culture, as
                // the BOM XML is written.
                Quantity = Decimal.Parse(assemblyElem.GetAttrValue("qty", "0"), CultureInfo.InvariantCulture);
                // Property bag read by GetXmlProperties; when that returns null an empty
                // case-insensitive dictionary takes its place, so the field is never null once an
                // element is given.
                _properties = assemblyElem.GetXmlProperties();

                if (_properties == null)
                {
                    _properties = new Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<string>();
                }

                // Materials
                IEnumerable<XElement> childBomElems = assemblyElem.Elements("assembly");
                IEnumerable<XElement> matElems = assemblyElem.Elements("material");
                IEnumerable<XElement> opElems = assemblyElem.Elements("operation");


                // Each child is built by this same constructor, so the recursion goes as deep as
                // the XML nests and stops at assemblies with no assembly children; the line number
                // is passed down unchanged.
                foreach (var childBomElem in childBomElems)
                {
                    var subAss = new ConfigAssembly(null, configLineNo, childBomElem);
                    SubAssemblies.Add(subAss);
                }


                foreach (var materialElem in matElems)
                {
                    Materials.Add(new ConfigMaterial(materialElem));
                }
                
                foreach (var operationElem in opElems)
                {
                    Operations.Add(new ConfigOperation(operationElem));
                }
            }

        }

    }

    /// <summary>
    /// Leaf of the assembly tree: reads id, name, qty and properties but no child elements.
    /// </summary>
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
                // A missing qty reads as 0; a value that is not a number, such as "abc", makes
                // Decimal.Parse throw FormatException.
                Quantity = Decimal.Parse(materialElem.GetAttrValue("qty", "0"), CultureInfo.InvariantCulture);
                _properties = materialElem.GetXmlProperties();

                if (_properties == null)
                {
                    _properties = new Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<string>();
                }
            }
        }

    }

    /// <summary>
    /// Same shape as ConfigMaterial for operation elements; no child elements are read.
    /// </summary>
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
                // As with the other two classes, qty text that is not a number throws
                // FormatException.
                Quantity = Decimal.Parse(operationElem.GetAttrValue("qty", "0"), CultureInfo.InvariantCulture);
                _properties = operationElem.GetXmlProperties();

                if (_properties == null)
                {
                    _properties = new Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<string>();
                }
            }
        }
    }
}
