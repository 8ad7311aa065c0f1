using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Sdk;

namespace Renlerio.MSAx.Core.Entities
{
    /// <summary>
    /// ERP-side view of a configured assembly. It is built recursively from a ConfigAssembly, and
    /// its BOM and route lookups are cached by a key built from the XML hash and the item
    /// dimensions.
    /// </summary>
    public class AxAssembly : AxMappableEntity
    {
        #region fields
        /// <summary>
        /// Hashes are computed lazily and kept once they are non-empty. Changing BomXml, RouteXml
        /// or CombinedXml after the first read does not refresh them, so the cache keys go stale.
        /// </summary>
        string _bomHash;
        string _routeHash;
        string _combinedHash;
        #endregion

        #region Public Properties

        public string Name { get; set; }
        public string Rid { get; set; }
        /// <summary>
        /// The Config row index of this line, for use in linking materials to their assemblies.
        /// </summary>
        public string ConfigLineNo { get; set; }
        /// <summary>
        /// This is used to help determine line nesting levels.
        /// </summary>
        public string NestedLineNo { get; set; }
        public string ItemId { get; set; }
        public string ConfigId { get; set; }
        public string Color { get; set; }
        public string Style { get; set; }
        public string Size { get; set; }
        public string SiteId { get; set; }
        public string Company { get; set; }
        public bool ConfigIdOverridden { get; set; }

        /// <summary>
        /// Indicates how the BOM, Route, and Config ID will be associated (exactly matched, same product only, allow duplicates)
        /// </summary>
        public ConfigType ConfigType { get; set; }
        /// <summary>
        /// Internal use only. Indicates how the BOM, Route, and Config ID will be associated when being searched for in AX. (exactly matched, same product only, allow duplicates)
        /// </summary>
        ConfigType ConfigTypeBom { get; set; }
        /// <summary>
        /// Internal use only. Indicates how the BOM, Route, and Config ID will be associated when being searched for in AX. (exactly matched, same product only, allow duplicates)
        /// </summary>
        ConfigType ConfigTypeRoute { get; set; }

        #region cache keys
        /// <summary>
        /// Gets the key value used for caching the bom version
        /// </summary>
        public string BomAssemblyKey { get { return BomHash + "|" + Company + "|" + ItemId + "|" + ConfigId + "|" + Color + "|" + Style + "|" + Size + "|" + SiteId; } }
        /// <summary>
        /// Gets the key value used for caching the route version
        /// </summary>
        public string RouteAssemblyKey { get { return RouteHash + "|" + Company + "|" + ItemId + "|" + ConfigId + "|" + Color + "|" + Style + "|" + Size + "|" + SiteId; } }
        #endregion
        
        /// <summary>
        /// The config type to use when finding the BOM in AX.
        /// </summary>
        public ConfigType UsedConfigTypeBom { get { if (SourceConfigAssembly != null) { if (SourceConfigAssembly.Properties.ContainsKey("ERP_ConfigTypeBom") && !string.IsNullOrWhiteSpace(SourceConfigAssembly.Properties["ERP_ConfigTypeBom"])) return ConfigTypeBom; } return ConfigType; } }
        /// <summary>
        /// The config type to use when finding the Route in AX.
        /// </summary>
        public ConfigType UsedConfigTypeRoute { get { if (SourceConfigAssembly != null) { if (SourceConfigAssembly.Properties.ContainsKey("ERP_ConfigTypeRoute") && !string.IsNullOrWhiteSpace(SourceConfigAssembly.Properties["ERP_ConfigTypeRoute"])) return ConfigTypeRoute; } return ConfigType; } }
        /// <summary>
        /// The XML to be used when matching the BOM by XML in AX.
        /// </summary>
        public string BomXml { get; set; }
        /// <summary>
        /// The XML to be used when matching the route by XML in AX.
        /// </summary>
        public string RouteXml { get; set; }
        /// <summary>
        /// The BOM & Routing combined...
        /// </summary>
        public string CombinedXml { get; set; }
        /// <summary>
        /// Before anything happens... this is the original value BEFORE any mapping/data manipulation
        /// </summary>
        public string OriginalBomXml { get; set; }
        /// <summary>
        /// Before anything happens... this is the original value BEFORE any mapping/data manipulation
        /// </summary>
        public string OriginalRouteXml { get; set; }
        /// <summary>
        /// Before anything happens... this is the original value BEFORE any mapping/data manipulation
        /// </summary>
        public string OriginalCombinedXml { get; set; }

        public AxSalesLine SalesLine { get; set; }
        public List<AxAssembly> SubAssemblies { get; set; }
        public List<AxBom> Boms { get; set; }
        public List<AxRoute> Routes { get; set; }
        /// <summary>
        /// The InventDim record associated with this assembly's Route
        /// </summary>
        public List<AxInventDim> InventDimsForRoutes { get; set; }
        /// <summary>
        /// The InventDim record associated with this assembly's BOM
        /// </summary>
        public List<AxInventDim> InventDimsForBoms { get; set; }
        /// <summary>
        /// The InventDim record(s) associated with this assembly's BomItems, if any
        /// </summary>
        public List<AxInventDim> InventDimBomItems { get; set; }
        public List<AxLeanScheduleItem> LeanScheduleItems { get; set; }
        /// <summary>
        /// The BOM itself. if it exists
        /// </summary>
        public BomVersionInfo BomVersionInfo { get; set; }
        /// <summary>
        /// The BOM Route itself. if it exists
        /// </summary>
        public string RouteVersionId { get; set; }
        /// <summary>
        /// The quantity of the assembly
        /// </summary>
        public decimal Quantity { get; set; }
        public MSAxEntity BomVersion { get; set; }
        public MSAxEntity RouteVersion { get; set; }
        public string Notes { get; set; }
        public AxAssembly ParentAssembly { get; set; }
        public ConfigAssembly SourceConfigAssembly { get; set; }
        public override ConfigElement OriginalSource
        {
            get
            {
                return SourceConfigAssembly;
            }
        }

        /// <summary>
        /// Only relevant when using the "UseExisingHeader" config types
        /// </summary>
        public string ExistingBomHeaderId { get; set; }

        /// <summary>
        /// Only relevant when using the "UseExisingHeader" config types
        /// </summary>
        public string ExistingRouteHeaderId { get; set; }

        /// <summary>
        /// Indicates whether to preform the "find or create" behavior for Bom configurations
        /// </summary>
        public bool BOMExistsCheck { get; set; }

        /// <summary>
        /// Indicates whether to preform the "find or create" behavior for Route configurations
        /// </summary>
        public bool RouteExistsCheck { get; set; }

        /// <summary>
        /// Indicates whether to preform the "find or create" behavior for Assembly configurations
        /// </summary>
        public bool AssemblyExistsCheck { get; set; }

        public string SeriesId { get { return SourceConfigAssembly?.SeriesId; } }

        /// <summary>
        /// The hash of "BomXml"
        /// </summary>
        public string BomHash { get { if (string.IsNullOrEmpty(_bomHash)) _bomHash = ExpBomRouteConfigUtility.HashValue(BomXml); return _bomHash; } }
        /// <summary>
        /// The hash of "RouteXml"
        /// </summary>
        public string RouteHash { get { if (string.IsNullOrEmpty(_routeHash)) _routeHash = ExpBomRouteConfigUtility.HashValue(RouteXml); return _routeHash; } }
        /// <summary>
        /// The hash of "CombinedXml"
        /// </summary>
        public string CombinedHash { get { if (string.IsNullOrEmpty(_combinedHash)) _combinedHash = ExpBomRouteConfigUtility.HashValue(CombinedXml); return _combinedHash; } }
        #endregion


        /// <summary>
        /// Empty constructor that initializes all the list properties
        /// </summary>
        public AxAssembly()
        {
            SubAssemblies = new List<AxAssembly>();
            Boms = new List<AxBom>();
            Routes = new List<AxRoute>();
            LeanScheduleItems = new List<AxLeanScheduleItem>();
            InventDimsForBoms = new List<AxInventDim>();
            InventDimsForRoutes = new List<AxInventDim>();
            InventDimBomItems = new List<AxInventDim>();

        }

        /// <summary>
        /// Parses the ConfigAssembly object (from CPQ) into this line and it's subassemblies.
        /// This attempts to query AX for an existing BOM and Route.
        /// </summary>
        /// <param name="context"></param>
        public AxAssembly(AxAssembly parentAssembly, ConfigAssembly configAssembly, IDynamicServiceContext context, int depth, string itemIdOverride = null, string configIdOverride = null, string nestedLineNumber = null) : this()
        {
            Company = context.AxIdentifier.Company.Name;
            ParentAssembly = parentAssembly;
            SourceConfigAssembly = configAssembly;
            ItemId = configAssembly.AssemblyId;
            Quantity = configAssembly.Quantity;
            Rid = configAssembly.Rid;
            // Converts the zero-based config row index to a one-based number, for example 0
            // becomes "1".
            ConfigLineNo = (configAssembly.ConfigLineNo + 1).ToString();
            NestedLineNo = nestedLineNumber;

            // The site is resolved before any lookup, because SiteId is part of the cache keys.
            ApplySiteId(parentAssembly, configAssembly, context);
            ConfigType = configAssembly["ERP_ConfigType"].ParseEnumValue(Renlerio.MSAx.Core.ConfigType.Default);
            ConfigTypeBom = configAssembly["ERP_ConfigTypeBom"].ParseEnumValue(Renlerio.MSAx.Core.ConfigType.Default);
            ConfigTypeRoute = configAssembly["ERP_ConfigTypeRoute"].ParseEnumValue(Renlerio.MSAx.Core.ConfigType.Default);
            // The materials-only and operations-only XML are both derived from the cleaned
            // combined XML, so the BOM and route hashes follow the same cleanup rules. The
            // Original* values use the Standard cleanup variants on the raw element instead.
            CombinedXml = ExpBomRouteConfigUtility.BomXmlCleanup(configAssembly.AssemblyElem.ToString(System.Xml.Linq.SaveOptions.DisableFormatting));
            BomXml = ExpBomRouteConfigUtility.BomXmlMaterialsOnly(CombinedXml);
            RouteXml = ExpBomRouteConfigUtility.BomXmlOperationsOnly(CombinedXml);
            OriginalCombinedXml = ExpBomRouteConfigUtility.BomXmlCleanupStandard(configAssembly.AssemblyElem.ToString(System.Xml.Linq.SaveOptions.DisableFormatting));
            OriginalBomXml = ExpBomRouteConfigUtility.BomXmlMaterialsOnlyStandard(OriginalCombinedXml);
            OriginalRouteXml = ExpBomRouteConfigUtility.BomXmlOperationsOnlyStandard(OriginalCombinedXml);

            Color = configAssembly["ERP_ConfigColor"] ?? string.Empty;
            Style = configAssembly["ERP_ConfigStyle"] ?? string.Empty;
            Size = configAssembly["ERP_ConfigSize"] ?? string.Empty;
            Notes = configAssembly["ERP_Note"] ?? string.Empty;
            ExistingBomHeaderId = configAssembly["ERP_BOMId"] ?? string.Empty;
            ExistingRouteHeaderId = configAssembly["ERP_RouteId"] ?? string.Empty;
            //defaults to true if the parameter is not supplied.
            AssemblyExistsCheck = !Boolean.TryParse(configAssembly["ERP_AssemblyExistsCheck"], out bool ae) || ae;
            BOMExistsCheck = !Boolean.TryParse(configAssembly["ERP_BOMExistsCheck"], out bool be) || be;
            RouteExistsCheck = !Boolean.TryParse(configAssembly["ERP_RouteExistsCheck"], out bool re) || re;
            
            bool itemConfigDimensions = false;
            // Precedence for the item identity: both overrides given, then the Item config type,
            // then an explicit ERP_ConfigId, then any colour, size or style dimension. Only the
            // first branch that matches applies.
            if (!string.IsNullOrEmpty(itemIdOverride) && !string.IsNullOrEmpty(configIdOverride))
            {
                ItemId = itemIdOverride;
                ConfigId = configIdOverride;
                ConfigIdOverridden = true;
                itemConfigDimensions = true;
            }
            //otherwise, first check variant creation behavior and check for an existing item.
            else if (ConfigType == ConfigType.Item)
            {
                var itemConfig = ExpBomRouteConfigUtility.GetItemConfig(context, CombinedHash, CombinedXml, ItemId);
                if (itemConfig != null)
                {
                    ItemId = itemConfig.RefRecId;
                    ConfigId = itemConfig.ConfigId;
                    ConfigIdOverridden = true;
                }
                else
                {
                    // No existing variant was found, so a new config header is created and its id
                    // is appended to the assembly id to form a new item id. For example, "ASM"
                    // with "C01" gives "ASM" + "C01".
                    string genConfigId = context.AxDataBridge.CreateConfigHeader(string.Empty);
                    ItemId = configAssembly.AssemblyId + genConfigId;
                    ConfigId = genConfigId;
                }
            }
            //check if the ConfigId is overridden before dimension checks..
            else if (!string.IsNullOrEmpty(configAssembly["ERP_ConfigId"]))
            {
                ConfigId = configAssembly["ERP_ConfigId"];
                ConfigIdOverridden = true;
                //allow mismatched dims
                itemConfigDimensions = true;
            }
            //last, check if the ItemId is overridden with a dimension.
            else if (!string.IsNullOrEmpty(Color) || !string.IsNullOrEmpty(Size) || !string.IsNullOrEmpty(Style))
            {
                itemConfigDimensions = true;
            }

            //now, the item needs a ConfigId if it's being configured
            if(UsedConfigTypeBom == ConfigType.ConfigId || UsedConfigTypeRoute == ConfigType.ConfigId || UsedConfigTypeBom == ConfigType.CreateVariantOnlyConfigId
                || UsedConfigTypeRoute == ConfigType.CreateVariantOnlyConfigId)
            {
                ConfigId = ExpBomRouteConfigUtility.GetConfigId(context, this);
                ConfigIdOverridden = true;
                itemConfigDimensions = true;
            }

            //attempt to find existing bom
            if (context.ProcessFlags.HasFlag(SaveProcessFlags.ConfigureBomAndRoute) && BOMExistsCheck)
            {
                // A dimension lookup is made only when dimensions or a ConfigId identify the
                // variant, or when the type matches by XML or by a header that must already exist.
                if (itemConfigDimensions || UsedConfigTypeBom == ConfigType.BomRoute || UsedConfigTypeBom == ConfigType.NoConfigIdBomRoute
                    || UsedConfigTypeBom == ConfigType.NoConfigId
                    || UsedConfigTypeBom == ConfigType.UseExistingHeader) //they're not supposed to be able to mismatch dimensions in this case..
                {
                    BomVersionInfo = getBomVersionId(this, context);
                    // With UseExistingHeader, a BOM found under a different header id is
                    // discarded, so the BOM is treated as not found.
                    if (BomVersionInfo != null && UsedConfigTypeBom == ConfigType.UseExistingHeader && !BomVersionInfo.BomId.AreEqual(ExistingBomHeaderId))
                        BomVersionInfo = null;
                }
            }

            //attempt to find existing route
            if (context.ProcessFlags.HasFlag(SaveProcessFlags.ConfigureRoute) && RouteExistsCheck)
            {
                if (itemConfigDimensions || UsedConfigTypeRoute == ConfigType.BomRoute || UsedConfigTypeRoute == ConfigType.NoConfigIdBomRoute
                    || UsedConfigTypeRoute == ConfigType.NoConfigId
                    || UsedConfigTypeRoute == ConfigType.UseExistingHeader)  //they're not supposed to be able to mismatch dimensions in this case..
                {
                    RouteVersionId = getRouteVersionId(this, context);
                    // Unlike the BOM branch, this has no null guard, so AreEqual is called even
                    // when no route was found.
                    if (UsedConfigTypeRoute == ConfigType.UseExistingHeader && !RouteVersionId.AreEqual(ExistingRouteHeaderId))
                        RouteVersionId = null;
                }
            }

            var prefix = String.Empty;
            for (int i = 0; i < depth; i++)
                prefix += "  ";
            // Two spaces of indentation per nesting level, for example depth 2 gives "    Name".
            Name = prefix + configAssembly.AssemblyName;

            foreach (var subassembly in configAssembly.SubAssemblies)
            {
                // Subassemblies that carry an Rid are skipped entirely. They get no AxAssembly and
                // no BOM line.
                if (!String.IsNullOrEmpty(subassembly.Rid))
                    continue;
                var axSub = new AxAssembly(this, subassembly, context, depth + 1);
                SubAssemblies.Add(axSub);
                // Each subassembly also becomes a BOM line of this assembly, built after the child
                // so that the line can use the child's resolved ItemId and ConfigId.
                Boms.Add(new AxBom(axSub, context));
            }

            foreach (var material in configAssembly.Materials)
            {
                Boms.Add(new AxBom(material, context));
            }

            AxRoute axRoute;
            foreach (var operation in configAssembly.Operations)
            {
                // An operation that names a lean schedule group becomes a lean schedule item and
                // not a route line, never both.
                if (!string.IsNullOrEmpty(operation["ERP_LeanSchedGroupName"]))
                {
                    var lsItem = new AxLeanScheduleItem(context, operation, configAssembly);
                    LeanScheduleItems.Add(lsItem);
                }
                else
                {
                    axRoute = new AxRoute(operation, context);
                    Routes.Add(axRoute);
                }

            }

        }

        private void ApplySiteId(AxAssembly parentAssembly, ConfigAssembly configAssembly, IDynamicServiceContext context)
        {
            // Order of fallback: the assembly's own site, then the parent's site, then the company
            // default InventDim SiteId.
            SiteId = configAssembly["ERP_ConfigSiteId"];
            if (string.IsNullOrEmpty(SiteId) 
                && parentAssembly != null)
                SiteId = parentAssembly.SiteId;
            if (string.IsNullOrEmpty(SiteId))
                SiteId = context.CompanySettings.GetDefaultValue(MPC.Common.Integration.MSAx.MSAxConfigurableType.InventDim, "SiteId");
        }

        /// <summary>
        /// The ConfigId gets amended after the other operations have already run (CreateVariantOnly),
        /// so a call to apply the ConfigId is needed throughout this item and its children.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="generatedConfigId"></param>
        internal void ApplyConfigId(IDynamicServiceContext context, string generatedConfigId)
        {
            //if this configId is not used for bom and/or route lookups, we don't need to reset this line's inventdims.
            if (ConfigType != ConfigType.NoConfigId && ConfigType != ConfigType.NoConfigIdBomRoute)
            {
                ConfigId = generatedConfigId;
                ConfigIdOverridden = true;

                foreach (var inventDim in InventDimsForBoms)
                {
                    inventDim.ConfigId = ConfigId;
                    context.AxDataBridge.ReapplyInventDimValues(inventDim);
                }

                foreach (var inventDim in InventDimsForRoutes)
                {
                    inventDim.ConfigId = ConfigId;
                    context.AxDataBridge.ReapplyInventDimValues(inventDim);
                }

                foreach (var inventDim in InventDimBomItems)
                {
                    inventDim.ConfigId = ConfigId;
                    context.AxDataBridge.ReapplyInventDimValues(inventDim);
                }

            }

            foreach (var sub in SubAssemblies)
            {
                //only pass this down to subassemblies if they aren't using configids themselves..
                if ((string.IsNullOrEmpty(sub.ConfigId) || sub.ConfigType == ConfigType.NoConfigId)
                    || sub.ConfigType == ConfigType.NoConfigIdBomRoute)
                    sub.ApplyConfigId(context, generatedConfigId);
            }
        }

        /// <summary>
        /// The id is set only on lean schedule items, throughout the whole subtree. This assembly's
        /// other InventDims are left unchanged.
        /// </summary>
        internal void ApplyInventDimId(string inventDimId)
        {

            foreach (var ls in LeanScheduleItems)
            {
                ls.InventDimId = inventDimId;
            }

            foreach (var assy in SubAssemblies)
            {
                assy.ApplyInventDimId(inventDimId);
            }
        }

        private string getRouteVersionId(AxAssembly assemblyItem, IDynamicServiceContext context)
        {
            // BomRoute types match by configuration XML. Every other type matches by item
            // dimensions.
            switch (assemblyItem.UsedConfigTypeRoute)
            {
                case ConfigType.BomRoute:
                case ConfigType.NoConfigIdBomRoute:
                    return getRouteVersionByInfoByXml(assemblyItem, context);
                default:
                    return getRouteVersionByDimensions(assemblyItem, context);
            }
        }

        private BomVersionInfo getBomVersionId(AxAssembly assemblyItem, IDynamicServiceContext context)
        {
            switch (assemblyItem.UsedConfigTypeBom)
            {

                case ConfigType.BomRoute:
                case ConfigType.NoConfigIdBomRoute:
                    return getBomVersionInfoByXml(assemblyItem, context);
                default:
                    return getBomVersionByDimensions(assemblyItem, context);
            }
        }

        private BomVersionInfo getBomVersionByDimensions(AxAssembly assemblyItem, IDynamicServiceContext context)
        {
            var returnResult = AxCache.GetDimensionBasedBom(assemblyItem.BomAssemblyKey);
            // A cached result is reused within the process. Only results with a non-empty BomId
            // are cached, so misses are queried again each time.
            if (returnResult != null)
                return returnResult;
            
            var bomVersionInfo = context.AxDataBridge.GetBomVersionInfoByDimensions(assemblyItem);
            if (bomVersionInfo != null && !string.IsNullOrEmpty(bomVersionInfo.BomId))
            {
                AxCache.AddDimensionBasedBom(assemblyItem.BomAssemblyKey, bomVersionInfo);
            }

            return bomVersionInfo;
        }

        private BomVersionInfo getBomVersionInfoByXml(AxAssembly assemblyItem, IDynamicServiceContext context)
        {
            // The XML cache is separate from the dimension cache, but both use BomAssemblyKey, so
            // the two lookup styles never share entries.
            var returnResult = AxCache.GetXmlBasedBom(assemblyItem.BomAssemblyKey);
            if (returnResult != null)
                return returnResult;

            var bom = ExpBomRouteConfigUtility.GetBomConfig(context, assemblyItem);
            if (bom != null)
            {
                var bomId = bom.RefRecId;
                var inventDimId = context.AxDataBridge.GetInventDimByBomId(bomId, this);
                var info = new BomVersionInfo{ BomId = bomId, InventDimId= inventDimId };
                AxCache.AddXmlBasedBom(assemblyItem.BomAssemblyKey, info);
                return info;
            }

            return null;
        }

        private string getRouteVersionByDimensions(AxAssembly assemblyItem, IDynamicServiceContext context)
        {
            var returnResult = AxCache.GetDimensionBasedRoute(assemblyItem.RouteAssemblyKey);
            if (returnResult != null)
                return returnResult;

            var routeId = context.AxDataBridge.GetRouteVersionByDimensions(assemblyItem);
            if (!string.IsNullOrEmpty(routeId))
                AxCache.AddDimensionBasedRoute(assemblyItem.RouteAssemblyKey, routeId);

            return routeId;
        }

        private string getRouteVersionByInfoByXml(AxAssembly assemblyItem, IDynamicServiceContext context)
        {
            var returnResult = AxCache.GetXmlBasedRoute(assemblyItem.RouteAssemblyKey);
            if (returnResult != null)
                return returnResult;

            var route = ExpBomRouteConfigUtility.GetRouteConfig(context, assemblyItem);
            if (route != null)
            {
                AxCache.AddXmlBasedRoute(assemblyItem.RouteAssemblyKey, route.RefRecId);
                return route.RefRecId;
            }

            return null;
        }

        public bool ExistingBomHeaderMatch(AxAssembly assembly)
        {
            // Both assemblies must use UseExistingHeader with the same item and header id, and all
            // their dimensions must match as well.
            if (assembly.UsedConfigTypeBom == ConfigType.UseExistingHeader
                && UsedConfigTypeBom == ConfigType.UseExistingHeader
                && assembly.ItemId.IsEqualTo(ItemId)
                && assembly.ExistingBomHeaderId.IsEqualTo(ExistingBomHeaderId))
            {
                return DimensionsMatch(assembly);
            }
            return false;
        }

        public bool ExistingRouteHeaderMatch(AxAssembly assembly)
        {
            if (assembly.UsedConfigTypeRoute == ConfigType.UseExistingHeader
                && UsedConfigTypeRoute == ConfigType.UseExistingHeader
                && assembly.ItemId.IsEqualTo(ItemId)
                && assembly.ExistingRouteHeaderId.IsEqualTo(ExistingRouteHeaderId))
            {
                return DimensionsMatch(assembly);
            }
            return false;
        }

        public bool DimensionsMatch(AxAssembly assembly)
        {
            // ConfigId and SiteId are compared alongside the three item dimensions.
            if (assembly.ConfigId.IsEqualTo(ConfigId)
                && assembly.Color.IsEqualTo(Color)
                && assembly.Size.IsEqualTo(Size)
                && assembly.Style.IsEqualTo(Style)
                && assembly.SiteId.IsEqualTo(SiteId))
            {
                return true;
            }

            return false;
        }
    }
}
