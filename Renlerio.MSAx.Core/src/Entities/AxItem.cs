/*
 * Represents an ERP item built from a configured option, an assembly or a material. Each
 * constructor copies identifiers and quantities from its source, then applyKnownMappedProperties
 * reads the ERP_ and CRM_ properties for config types, variant dimensions, exists checks and
 * project quote fields. For an assembly whose config type is Item, the constructor also reuses a
 * matching stored item config or creates a new config header. In both cases ItemId and ConfigId
 * are rewritten. The BOM and route config types fall back to the general ConfigType unless the
 * source declares them.
 */
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Sdk;



namespace Renlerio.MSAx.Core.Entities
{
    public class AxItem : AxMappableEntity
    {
        #region Properties
        public string Rid { get; set; }
        public string ItemId { get; set; }
        public string BaseItemId { get; set; }
        public string ConfigId { get; set; }
        public string Style { get; set; }
        public string Color { get; set; }
        public string Size { get; set; }
        public string ConfigSiteId { get; set; }  // This is mapped to ERP_ConfigSiteID
        public string VariantTechnology { get; set; }
        public string UOM { get; set; }
        public string CrmProductDesc { get; set; }

        public string DisplayName { get; set; }
        public string SearchName { get; set; }

        private string OriginalSourceXml { get; set; }
        public string ItemXml { get; set; }
        public string ItemXmlHash { get; set; }
         public string OriginalItemXml { get; set; }

        public ConfigType ConfigType { get; set; } = ConfigType.Default;
        private ConfigType ConfigTypeBom { get; set; }
        private ConfigType ConfigTypeRoute { get; set; }

        /// <summary>
        /// Joins item id, base item id, config id, style, color and size with a pipe. How null or
        /// empty parts are written depends on the default NullEmptyTreatment.
        /// </summary>
        public string DimensionKey => DelimitedString.Build(new[] { ItemId, BaseItemId, ConfigId, Style, Color, Size }, "|", default(NullEmptyTreatment));

        /// <summary>
        /// Uses the BOM-specific type whenever the source declares the ERP_ConfigTypeBom key, even
        /// if its value failed to parse. In that case ConfigTypeBom holds ConfigType.Default, the
        /// fallback passed to ParseEnumValue.
        /// </summary>
        public ConfigType UsedConfigTypeBom => SourceOption != null && SourceOption.Properties.ContainsKey("ERP_ConfigTypeBom") ? ConfigTypeBom : this.ConfigType;

        public ConfigType UsedConfigTypeRoute => SourceOption != null && SourceOption.Properties.ContainsKey("ERP_ConfigTypeRoute") ? ConfigTypeRoute : this.ConfigType;

        public bool? ExistsCheck { get; set; }
        public bool BOMExistsCheck { get; set; }
        public bool AssemblyExistsCheck { get; set; }
        public bool RouteExistsCheck { get; set; }

        //Used for  Project Quotation
        public string AXProjQuote_TransType { get; set; }
        public string AXProjQuote_Category { get; set; }
        public string AXProjQuote_Item { get; set; }


        public decimal Quantity { get; set; }

        public AxItemType AxItemType { get; set; }

        public ConfigElement SourceOption { get; set; }
        public string SeriesId { get; set; }
        /// <summary>
        /// Option, assembly and material constructors all set OriginalSourceXml. ItemXml is used
        /// only when that value is null or empty.
        /// </summary>
        public string SourceXml => !string.IsNullOrEmpty(OriginalSourceXml) ? OriginalSourceXml : ItemXml;
        public override ConfigElement OriginalSource => SourceOption;

        #endregion

        #region Constructors
        public AxItem() {}

        /// <summary>
        /// ItemId and BaseItemId both start as the option's UsedOptionId. ItemXml and the original
        /// XML are the same option XML.
        /// </summary>
        public AxItem(ConfigOption option) : this()
        {
            this.SourceOption = option;
            this.AxItemType = AxItemType.Option;
            this.ItemId = option.UsedOptionId;
            this.BaseItemId = option.UsedOptionId;
            this.DisplayName = option.OptionDesc;
            this.SearchName = option.OptionDesc;
            this.Quantity = option.Quantity;
            this.Rid = option.Rid;
            this.CrmProductDesc = option.UsedOptionDesc;

            ItemXml = option.OptionXml;
            OriginalSourceXml = option.OptionXml;

            SeriesId = option.SeriesId;

            applyKnownMappedProperties(option);

        }

        /// <summary>
        /// ItemXml stays null unless the config type is Item. That check depends on ConfigType,
        /// which applyKnownMappedProperties sets, so the call must come first.
        /// </summary>
        public AxItem(IDynamicServiceContext context, ConfigAssembly assembly) : this()
        {
            this.SourceOption = assembly;
            this.AxItemType = AxItemType.Assembly;
            this.ItemId = assembly.AssemblyId;
            this.BaseItemId = assembly.AssemblyId;
            this.DisplayName = assembly.AssemblyName;
            this.SearchName = assembly.AssemblyName;
            this.Quantity = assembly.Quantity;
            this.Rid = assembly.Rid;
            this.CrmProductDesc = assembly["CRM_ProductDesc"];
            OriginalSourceXml = assembly.AssemblyXml;
            SeriesId = assembly.SeriesId;

            applyKnownMappedProperties(assembly);

            //add items that need to always have their own item line loaded
            if (ConfigType == ConfigType.Item && assembly.AssemblyXml != null)
            {
                ItemXml = assembly.AssemblyXml.BomXmlCleanup();
                ItemXmlHash = assembly.AssemblyXml.HashValue();

                // A stored config found by hash and XML replaces ItemId with its RefRecId and
                // ConfigId with its config id. Otherwise a new config header is created and its id
                // is appended to the item id; for example "ASM1" plus "C01" gives "ASM1C01". Both
                // paths overwrite any ConfigId taken from ERP_ConfigId.
                var existingConfig = context.GetItemConfig(ItemXmlHash, ItemXml, ItemId);
                if(existingConfig != null)
                {
                    ItemId = existingConfig.RefRecId;
                    ConfigId = existingConfig.ConfigId;
                }
                else
                {
                    var config = context.AxDataBridge.CreateConfigHeader(string.Empty);
                    ItemId = ItemId + config;
                    ConfigId = config;
                }                
            }
        }

        /// <summary>
        /// No BaseItemId, SeriesId or ItemXml is set here, so SourceXml returns MaterialXml when
        /// that is non-empty.
        /// </summary>
        public AxItem(ConfigMaterial material) : this()
        {
            SourceOption = material;
            AxItemType = AxItemType.Material;
            ItemId = material.MaterialId;
            DisplayName = material.MaterialName;
            SearchName = material.MaterialName;
            Quantity = material.Quantity;
            Rid = string.Empty; //no rid on materials
            CrmProductDesc = material["CRM_ProductDesc"];

            OriginalSourceXml = material.MaterialXml;

            applyKnownMappedProperties(material);
        }
        #endregion

        #region Static Builders
        internal static AxItem CreateFromConfigOption(IDynamicServiceContext dynamicServiceContext, ConfigOption option)
        {
            return new AxItem(option);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Missing color, style, size and site values become empty strings. VariantTechnology
        /// defaults to "ConstraintBased". ConfigId, UOM and the project quote fields stay null when
        /// absent. The config types fall back to ConfigType.Default.
        /// </summary>
        private void applyKnownMappedProperties(ConfigElement element)
        {
            this.ConfigType = element["ERP_ConfigType"].ParseEnumValue<ConfigType>(ConfigType.Default);
            this.ConfigTypeBom = element["ERP_ConfigTypeBom"].ParseEnumValue<ConfigType>(ConfigType.Default);
            this.ConfigTypeRoute = element["ERP_ConfigTypeRoute"].ParseEnumValue<ConfigType>(ConfigType.Default);

            Color = element["ERP_ConfigColor"] ?? string.Empty;
            Style = element["ERP_ConfigStyle"] ?? string.Empty;
            Size = element["ERP_ConfigSize"] ?? string.Empty;
            VariantTechnology = element["ERP_VariantTechnology"] ?? "ConstraintBased";
            AXProjQuote_TransType = element["ERP_TransType"];
            AXProjQuote_Category = element["ERP_CategoryID"];
            AXProjQuote_Item = element["ERP_ItemNo"];
            ConfigSiteId = element["ERP_ConfigSiteID"] ?? string.Empty;
            ConfigId = element["ERP_ConfigId"];
            UOM = element["CRM_UOM"];

            string existsCheckStr = element["ERP_ExistsCheck"];

            // ExistsCheck stays null unless the value parses as a bool. bool.TryParse accepts only
            // "true" or "false", in any case, so "yes" or "1" leaves it null.
            if (bool.TryParse(existsCheckStr, out bool existsCheckAsBool))
            {
                ExistsCheck = existsCheckAsBool;
            }

            // The BOM, route and assembly checks default to true when missing or unparsable. For
            // example, "False" gives false, while "0" gives true.
            if (!bool.TryParse(element["ERP_BOMExistsCheck"], out bool bomExistsCheck)) { bomExistsCheck = true; };

            BOMExistsCheck = bomExistsCheck;

            if (!bool.TryParse(element["ERP_RouteExistsCheck"], out bool routeExistsCheck)) { routeExistsCheck = true; };

            RouteExistsCheck = routeExistsCheck;

            if (!bool.TryParse(element["ERP_AssemblyExistsCheck"], out bool assemblyExistsCheck)) { assemblyExistsCheck = true; };

            AssemblyExistsCheck = assemblyExistsCheck;
        }
        #endregion
    }
}
