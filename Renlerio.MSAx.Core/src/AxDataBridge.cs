/*
 * Declares the abstract contract through which the rest of the program reads and writes sales
 * lines, BOM and route versions, products and their variants, lean schedule entries, configuration
 * XML and dynamic proxies, all as MSAxEntity or DynamicEntity objects. A subclass supplies the
 * Context and the body of almost every member. The only logic here is doCompress and the disposal
 * pattern. Where the signatures chain, the MSAxEntity returned by one call (for example
 * CreateBomVersion) is the parameter type of the next Add or Apply call, so callers build a
 * structure step by step on a single context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using Renlerio.Common.Utility;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core
{
    /// <summary>
    /// Subclasses implement every abstract member against their own Context. IDisposable follows
    /// the standard Dispose/Dispose(bool) pattern, so subclasses release resources by overriding
    /// the protected overload.
    /// </summary>
    public abstract class AxDataBridge :  IDisposable
    {
        /// <summary>
        /// The context is wrapped inside the data bridge so that only the methods in this class have direct access to the context. The context is specific to the implementation backing the
        /// specific subclass.
        /// </summary>
        public abstract IDynamicServiceContext Context { get; set; }

        /// <summary>
        /// The three sales line getters read values from a DynamicEntity line. The config line
        /// result is nullable, so callers must handle null when the line carries no such value.
        /// </summary>
        public abstract string GetSalesLineExpRecordId(DynamicEntity salesLine);

        public abstract int? GetSalesLineExpConfigLine(DynamicEntity salesLine);

        public abstract string GetSalesLineExpNestedLineNumber(DynamicEntity salesLine);

        /// <summary>
        /// The three CreateOrUpdate methods take the same AxSalesLine input and return the
        /// resulting MSAxEntity for sales, quotation and project quotation lines respectively.
        /// </summary>
        public abstract MSAxEntity CreateOrUpdateSalesLine(AxSalesLine salesLine);

        public abstract MSAxEntity CreateOrUpdateQuotationLine(AxSalesLine salesLine);

        public abstract MSAxEntity CreateOrUpdateProjectQuotationLine(AxSalesLine salesLine);

        /// <summary>
        /// Writes inventory dimension values onto an existing line entity rather than returning a
        /// new one. The companion methods below do the same for route and BOM version ids.
        /// </summary>
        public abstract void ApplyInventDimToSalesLine(DynamicEntity salesLine, string configId, string siteId, string color, string style, string size);

        public abstract void ApplyRouteIdToSalesLine(DynamicEntity salesLine, string routeVersionId);

        public abstract void ApplyBomIdToSalesLine(DynamicEntity salesLine, string bomVersionId);

        /// <summary>
        /// BOM construction: CreateBomVersion returns the version entity, which the Add methods
        /// take as their target. ClearBomTableFromBomVersion empties that version's BOM table.
        /// </summary>
        public abstract MSAxEntity CreateBomVersion(AxAssembly assembly);

        public abstract MSAxEntity AddBomTableToBomVersion(MSAxEntity bomVersion, AxAssembly assembly);

        public abstract void ClearBomTableFromBomVersion(MSAxEntity bomVersion);

        public abstract DynamicEntity AddInventDimToBomVersion(AxInventDim inventDim, MSAxEntity bomVersion);

        public abstract MSAxEntity AddSubAssemblyToBomVersion(AxAssembly subAssembly, AxAssembly parentAssembly, MSAxEntity bomVersion);

        public abstract DynamicEntity AddInventDimToSubAssembly(AxAssembly subAssembly, AxInventDim inventDim, DynamicEntity bom);

        public abstract MSAxEntity AddBomToBomVersion(AxBom component, MSAxEntity bomVersion);

        public abstract void AddInventDimToBom(AxInventDim inventDim, MSAxEntity bom);

        /// <summary>
        /// Route construction mirrors the BOM methods: version, inventory dimensions, route table,
        /// routes, then properties and resource requirements that take the route entities returned
        /// earlier.
        /// </summary>
        public abstract MSAxEntity CreateRouteVersion(AxAssembly assembly);

        public abstract DynamicEntity AddInventDimToRouteVersion(AxInventDim inventDim, MSAxEntity routeVersion);

        public abstract DynamicEntity AddRouteTableToRouteVersion(MSAxEntity routeVersion, AxAssembly assembly);

        public abstract void ClearRouteTableFromRouteVersion(MSAxEntity routeVersion);

        public abstract MSAxEntity AddRouteToRouteVersion(AxRoute axRoute, MSAxEntity routeVersion);

        public abstract MSAxEntity AddRoutePropertiesToRoute(AxRoute axRoute, MSAxEntity route);

        public abstract MSAxEntity AddRouteResourceRequirementToRouteProperties(AxRoute axRoute, MSAxEntity route, MSAxEntity routeProps);

        /// <summary>
        /// These read back saved structures: tables from a saved version, and lines from a
        /// converted table.
        /// </summary>
        public abstract IEnumerable<DynamicEntity> GetBomTablesFromBomVersion(MSAxEntity savedBomVersion);

        public abstract IEnumerable<DynamicEntity> GetBomsFromBomTable(MSAxEntity convertedBomTable);

        public abstract string GetBomIdFromBomVersion(MSAxEntity bomVersion);

        public abstract AxInventDim GetInventDimFromBomVersion(MSAxEntity bomVersion);

        public abstract AxInventDim GetInventDimFromRouteVersion(MSAxEntity routeVersion);

        public abstract string GetRouteIdFromRouteVersion(MSAxEntity routeVersion);

        /// <summary>
        /// Activation comes in three forms: from raw creation results, for one version identified
        /// by id, item and dimensions, and for a list of version entities.
        /// </summary>
        public abstract void ActivateBomVersionsFromCreationResult(List<DynamicEntity> bomResults);

        public abstract void ActivateBomVersion(string bomId, string itemId, AxInventDim dimensions);

        public abstract void ActivateBomVersions(List<MSAxEntity> bomVersions);

        public abstract void ActivateRouteVersionsFromCreationResult(List<DynamicEntity> routeResults);

        public abstract void ActivateRouteVersion(string routeId, string itemId, AxInventDim dimensions);

        public abstract void ActivateRouteVersions(List<MSAxEntity> routeVersions);

        public abstract List<AxRole> GetRoles();

        public abstract IEnumerable<DynamicEntity> GetRouteTablesFromRouteVersion(MSAxEntity savedRouteVersion);

        public abstract IEnumerable<DynamicEntity> GetRoutesFromRouteTable(MSAxEntity convertedRouteTable);

        /// <summary>
        /// Lean schedule entries come in group and single forms, each with Find, Create and a
        /// throughput getter/setter pair taking a decimal ratio.
        /// </summary>
        public abstract MSAxEntity FindLeanScheduleItemGroupEntry(AxLeanScheduleItem leanScheduleItem);

        public abstract MSAxEntity FindLeanScheduleItemSingleEntry(AxLeanScheduleItem leanScheduleItem);

        public abstract MSAxEntity CreateLeanScheduleItemEntrySingle(AxLeanScheduleItem leanScheduleItem);

        public abstract decimal GetLeanScheduleItemGroupEntryTroughput(MSAxEntity entryGroup);

        public abstract void SetLeanScheduleItemGroupEntryThroughput(MSAxEntity entryGroup, decimal throughputRatio);

        public abstract MSAxEntity CreateLeanScheduleItemGroupSingle(AxLeanScheduleItem leanScheduleItem);

        public abstract decimal GetLeanScheduleItemSingleEntryTroughput(MSAxEntity entrySingle);

        public abstract void SetLeanScheduleItemSingleEntryThroughput(MSAxEntity entrySingle, decimal throughputRatio);

        /// <summary>
        /// Product creation covers master, product, released master and released product. The
        /// variant and dimension methods below come as Validate/Create pairs, where the bool
        /// Validate result lets callers create only what is absent.
        /// </summary>
        public abstract MSAxEntity CreateProductMaster(AxItem item);

        public abstract MSAxEntity CreateProduct(AxItem item);

        public abstract MSAxEntity CreateReleasedProductMaster(AxItem item);

        public abstract MSAxEntity CreateReleasedProduct(AxItem item);

        public abstract MSAxEntity CreateInventDimCombination(AxItem item, string variantId, string configId);

        /// <summary>
        /// Copies the record id from a save result onto the entity that was submitted.
        /// </summary>
        public abstract void ApplyRecIdFromResult(MSAxEntity entity, MSAxEntity result);

        public abstract bool ValidateInventDimCombination(string formattedVariantId, AxItem item);

        public abstract bool ValidateProductVariant(string formattedVariantId, AxItem item);

        public abstract MSAxEntity CreateProductVariant(AxItem item, string formattedVariantId, string configId);

        public abstract bool ValidateMasterDimensionConfig(string itemId, string configId);

        public abstract MSAxEntity CreateMasterDimensionConfig(string configId, AxItem item);

        public abstract bool ValidateMasterDimensionStyle(string itemId, string styleId);

        public abstract MSAxEntity CreateMasterDimensionStyle(AxItem item);

        public abstract bool ValidateMasterDimensionColor(string itemId, string colorId);

        public abstract MSAxEntity CreateMasterDimensionColor(AxItem item);

        public abstract bool ValidateMasterDimensionSize(string itemId, string sizeId);

        public abstract MSAxEntity CreateMasterDimensionSize(AxItem item);

        public abstract string GetConfigXml();

        public abstract string CreateConfigHeader(string configId);

        /// <summary>
        /// Unlike the line type properties below, the sales entity type can also be set.
        /// </summary>
        public abstract Type SalesEntityType
        {
            get;
            set;
        }

        public abstract string LineItemPropertyName { get;  }

        public abstract string LineNotePropertyName { get; }

        public abstract Type LineItemEntityType { get; }

        public abstract Type LineNoteEntityCollectionType { get; }

        public abstract Type LineNoteEntityType { get; }

        /// <summary>
        /// Compresses configuration text to Base64 and falls back to the input itself when
        /// compression does not succeed. The returned string is therefore either Base64 or the
        /// original text, and the method gives no signal of which.
        /// </summary>
        internal string doCompress(string configuration)
        {
            string compressedDataBase64;
            // The out value is read only on the Success path, so a partial or unset value from a
            // failed attempt never reaches the caller.
            var result = CompressionUtil.CompressToBase64(configuration, out compressedDataBase64);
            if (result != CompressionResult.Success)
            {
                return configuration;
            }
            return compressedDataBase64;
        }

        /// <summary>
        /// Looks up a stored configuration by hash, XML, type, config id and item id.
        /// CreateBomConfigTableReference records such a configuration against a record id and
        /// inventory dimension id.
        /// </summary>
        public abstract ExpBomConfigTableResult GetExpBomRouteConfig(string hash, string xml, string type, string configId, string itemId);

        public abstract void CreateBomConfigTableReference(string configHash, string configXml, string type, string refRecId, string configId, string inventDimId, string itemId);
        public abstract BomVersionInfo GetBomVersionInfoByDimensions(AxAssembly assemblyItem);

        public abstract string GetRouteVersionByDimensions(AxAssembly assemblyItem);

        public abstract string GetInventDimByBomId(string bomId, AxAssembly assemblyItem);

        /// <summary>
        /// Proxy handling is keyed by MSAxConfigurableType. IsProxyCached reports whether a proxy
        /// already exists, and CreateIAxProxy and GetDynamicProxyAssembly take PreCachedProxyInfo
        /// for building one.
        /// </summary>
        public abstract IAxProxy CreateIAxProxy(MSAxConfigurableType objectType, PreCachedProxyInfo proxyInfo);

        public abstract ProxyGenerationResults GetProxyGenerationResults(MSAxConfigurableType objectType);

        public abstract bool IsProxyCached(MSAxConfigurableType objectType);

        /// <summary>
        /// SaveType selects how the configuration XML is stored.
        /// </summary>
        public abstract void SaveConfigurationXml(string xmlConfiguration, SaveType saveType);

        public abstract void ReapplyInventDimValues(AxInventDim axInventDim);

        /// <summary>
        /// These flag an existing sales entity or line for update instead of saving it immediately.
        /// </summary>
        public abstract void MarkSalesEntityForUpdate(MSAxEntity salesEntity);

        public abstract void MarkSalesLineForUpdate(DynamicEntity line);

        /// <summary>
        /// The dictionary maps each pending version entity to its assembly so ids from the saved
        /// results can be applied back to the matching versions.
        /// </summary>
        public abstract void ApplyBomIdToBomVersionsFromResults(MSAxEntity savedBomResults, Dictionary<MSAxEntity, AxAssembly> bomVersions);

        public abstract void ApplyRouteIdToRouteVersionsFromResults(MSAxEntity savedRouteResults, Dictionary<MSAxEntity, AxAssembly> routeVersions);
        public abstract Assembly GetDynamicProxyAssembly(PreCachedProxyInfo proxyInfo, MSAxConfigurableType objectType);

        /// <summary>
        /// Calls the overridable Dispose(true) and then suppresses finalization. This class
        /// declares no finalizer of its own.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base does nothing. Subclasses override it to release what their Context holds,
        /// acting on managed resources only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing) {  }

        /// <summary>
        /// Returns an integer table id for the configuration dimension from the subclass's back
        /// end.
        /// </summary>
        public abstract int GetConfigDimensionTableId();
    }
}
