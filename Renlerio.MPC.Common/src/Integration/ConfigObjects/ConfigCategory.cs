/*
 * Wraps one category element of a configured line item: its id, description, sequence number and
 * usage, plus a ConfigOption for each option child. Each option is paired with the BOM assembly
 * element whose rid matches the option's rid. That pairing joins the option data held in the
 * category to the assembly structure held in the separate BOM. The BOM element is kept only for
 * this lookup.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public sealed class ConfigCategory : ConfigElement
    {
        /// <summary>
        /// BOM root handed in by the owner; it may be null, and then every option gets a null
        /// assembly element.
        /// </summary>
        private readonly XElement _bomElem;
        private readonly List<ConfigOption> _catOptions = new List<ConfigOption>();

        public CategoryUsage Usage { get; }

        public string SeriesId { get; }

        public string CatXml { get; }

        public XElement CatElem { get; }

        public string CatId { get; }

        public int ConfigLineNo { get; }

        public int CatSeqNo { get; }

        public string CatDescription { get; }

        public IEnumerable<ConfigOption> CatOptions
        {
            get
            {
                return _catOptions;
            }
        }

        public ConfigCategory(string seriesId, int configLineNo, XElement catElement, XElement bomElem)
        {
            CatElem = catElement;
            _bomElem = bomElem;
            SeriesId = seriesId;
            ConfigLineNo = configLineNo;
            if (CatElem != null)
            {
                CatXml = CatElem.ToString(SaveOptions.DisableFormatting);
                CatId = CatElem.GetAttrValue("id");
                CatDescription = CatElem.Element("description")?.Value ?? string.Empty;
                CatSeqNo = CatElem.GetAttrValue("catseqno", 0);
                // The enum value is the character code of the usage attribute's first character.
                // The default "\0" gives code 0 when that default is used.
                var usage = CatElem.GetAttrValue("usage", "\0");
                Usage = (CategoryUsage)usage[0];
                // buildOptions reads CatElem, _bomElem, SeriesId, CatId and ConfigLineNo, so it
                // must run after all of them are set.
                buildOptions();
            }
        }

        private void buildOptions()
        {
            // get all the option nodes contained in this category
            var catOptionsXml = CatElem.XPathSelectElements("option").ToList();

            // look up the BOM assembly that matches each option by its rid
            var bomAssemblies = _bomElem?.Elements("assembly").ToList();

            foreach (var optionXml in catOptionsXml)
            {
                var rid = optionXml.GetAttrValue("rid");           
                XElement assemblyElem = null;
                // When an option has no rid, or the category has no BOM, the search is skipped and
                // the option keeps a null assembly element.
                if (!string.IsNullOrWhiteSpace(rid) && bomAssemblies != null)
                {
                    // Only direct assembly children of the BOM are searched. The first match wins,
                    // so a later assembly with the same rid is ignored.
                    foreach (var bomAssembly in bomAssemblies)
                    {
                        var bomAssemblyRid = bomAssembly.GetAttrValue("rid");
                        if (rid.AreEqual(bomAssemblyRid))
                        {
                            assemblyElem = bomAssembly;

                            break;
                        }
                    }
                }

                _catOptions.Add(new ConfigOption(SeriesId, rid, CatId, ConfigLineNo, optionXml, assemblyElem));
            }
        }
    }
}
