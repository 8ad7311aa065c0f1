/*
 * Implements the data bridge for the OData-based AX7 service. It builds dynamic OData proxies,
 * reads and writes entities through AxProxiesManager, and assembles unsaved entity trees for sales
 * and quotation lines, BOM and route versions, products, variants, dimension values and lean
 * schedule entries. Most methods read the shared _context, which is assigned through the Context
 * property and must be set before they run. BOM and route trees are built top down (a version,
 * then one table as its first related entity, then lines or operations beneath), and after saving,
 * ApplyBomIdToBomVersionsFromResults and its route counterpart push the generated ids back down
 * the tree. Activation, role lookup and the config dimension table id are fetched by posting JSON
 * to custom service endpoints rather than through OData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MPC.Utilities.DynamicServiceProxy.HttpHandling;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions;
using Microsoft.OData.Client;
using Renlerio.Common.Messaging;

namespace Renlerio.MSAx.Core.Sdk.Ax7
{
	/// <summary>
	/// AX7 implementation of AxDataBridge. Entity-building methods mostly return unsaved entities
	/// that the caller attaches or saves, while lookup and create helpers call AxProxiesManager
	/// directly against the service.
	/// </summary>
	public class Ax7DataBridge : AxDataBridge
    {
        private string _lineItemPropertyName;
        private string _lineNotePropertyName;
        /// <summary>
        /// Service context shared by nearly every member; it supplies the AX identifier,
        /// credentials, OAuth header, company settings, entity identifier and line ids. It stays
        /// null until the Context setter runs, so calls made before that fail on dereference.
        /// </summary>
        private IDynamicServiceContext _context;
        /// <summary>
        /// Value written into BOMId, RouteId and ProductVariantNumber when no existing id is known,
        /// so those key fields are never left empty on a new entity.
        /// </summary>
        private const string ExpEmpty = "ExpEmpty";

        /// <summary>
        ///     Initializes a new instance of the <see cref="Ax7DataBridge" /> class.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        public Ax7DataBridge(AxEntityIdentifier entityIdentifier)
        {
            if (entityIdentifier != null)
            {

            }
        }
        /// <summary>
        /// Handler given to the two-argument constructor; it is kept so that Dispose can detach
        /// exactly the same delegate from the static event.
        /// </summary>
        private readonly EventHandler<MessageSentEventArgs> _messageHandler;

        public Ax7DataBridge(AxEntityIdentifier entityIdentifier, EventHandler<MessageSentEventArgs> messageHandler) : this(entityIdentifier)
        {
            _messageHandler = messageHandler;
            // HttpResilience.ChannelMessageSent is static, so this subscription outlives the
            // bridge unless Dispose removes it; the subscription is what lets the caller observe
            // channel messages for this bridge's lifetime.
            HttpResilience.ChannelMessageSent += _messageHandler;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler added in the constructor. With the one-argument constructor
                // _messageHandler is null, and removing a null delegate from an event does
                // nothing.
                HttpResilience.ChannelMessageSent -= _messageHandler;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The objectType parameter does not influence the result; only proxyInfo picks between the
        /// two construction paths below.
        /// </summary>
        public override Assembly GetDynamicProxyAssembly(PreCachedProxyInfo proxyInfo, MSAxConfigurableType objectType = MSAxConfigurableType.SalesOrder)
        {
            if (proxyInfo != null)
            {
                // With pre-cached info the proxy is rebuilt from the stored assembly bytes and
                // endpoint address, so no new proxy generation happens.
                return new Ax7DynamicODataProxy(_context.AxIdentifier, _context.GetCredentials(), proxyInfo.AssemblyBytes, proxyInfo.AssemblyEndpointAddress, DynamicProxyBindingType.BasicHttp).DynamicProxyAssembly;
            }
            else
            {
                // Without cached info the proxy is generated against the service, authenticated
                // with the context's OAuth header.
                return new Ax7DynamicODataProxy(_context.AxIdentifier, _context.GetCredentials(), DynamicProxyBindingType.BasicHttp, _context.UsedOAuthHeader).DynamicProxyAssembly;
            }
        }

        /// <summary>
        /// Maps a configurable type to a proxy. Every supported entity type shares the same
        /// Ax7DynamicODataProxy, so the type only decides whether a proxy can be built at all.
        /// </summary>
        public override IAxProxy CreateIAxProxy(MSAxConfigurableType objectType, PreCachedProxyInfo proxyInfo)
        {
            switch (objectType)
            {
                case MSAxConfigurableType.Unknown:
                    throw new InvalidOperationException("Cannot create proxies for unknown object types.");
                case MSAxConfigurableType.SalesOrder:
                case MSAxConfigurableType.Customer:
                case MSAxConfigurableType.Product:
                case MSAxConfigurableType.Site:
                case MSAxConfigurableType.Warehouse:
                case MSAxConfigurableType.Bom:
                case MSAxConfigurableType.BomTable:
                case MSAxConfigurableType.Route:
                case MSAxConfigurableType.RouteTable:
                case MSAxConfigurableType.SalesQuote:
                case MSAxConfigurableType.ReleasedProduct:
                case MSAxConfigurableType.ReleasedProductMaster:
                case MSAxConfigurableType.TransferOrder:
                case MSAxConfigurableType.Exp_Dim_Config:
                case MSAxConfigurableType.Exp_BomConfigTable:
                case MSAxConfigurableType.Vendor:
                case MSAxConfigurableType.LeanScheduleGroup:
                case MSAxConfigurableType.LeanScheduleSingle:
                case MSAxConfigurableType.ProductMaster:
                case MSAxConfigurableType.InventDimCombination:
                case MSAxConfigurableType.ProductVariant:
                case MSAxConfigurableType.MasterDimensionConfig:
                case MSAxConfigurableType.MasterDimensionColor:
                case MSAxConfigurableType.MasterDimensionSize:
                case MSAxConfigurableType.MasterDimensionStyle:
                case MSAxConfigurableType.Exp_MEL:
                case MSAxConfigurableType.Exp_MSP:
                case MSAxConfigurableType.BomVersion:
                case MSAxConfigurableType.RouteVersion:
                case MSAxConfigurableType.Employee:
                case MSAxConfigurableType.Exp_OpenProd:
                case MSAxConfigurableType.Exp_OpenBatch:
                case MSAxConfigurableType.ProjectQuotation:
                case MSAxConfigurableType.Exp_OpenRouteOperation:
                case MSAxConfigurableType.RouteOperationProperties:
                case MSAxConfigurableType.RouteOperationResourceRequirements:
                case MSAxConfigurableType.SalesOrderLine:
                case MSAxConfigurableType.OrderLine:
                case MSAxConfigurableType.SalesQuotation:
                case MSAxConfigurableType.SalesQuotationLine:
                case MSAxConfigurableType.QuotationLine:
                case MSAxConfigurableType.ProjectQuotationLine:
                case MSAxConfigurableType.SystemUser:
                case MSAxConfigurableType.SystemUserRole:
                case MSAxConfigurableType.DocuRef:
                    // Same two paths as GetDynamicProxyAssembly: reuse cached assembly bytes when
                    // given, otherwise generate a fresh proxy with the OAuth header.
                    if (proxyInfo != null)
                    {
                        return new Ax7DynamicODataProxy(_context.AxIdentifier, _context.GetCredentials(), proxyInfo.AssemblyBytes, proxyInfo.AssemblyEndpointAddress, DynamicProxyBindingType.BasicHttp);
                    }
                    return new Ax7DynamicODataProxy(_context.AxIdentifier, _context.GetCredentials(), DynamicProxyBindingType.BasicHttp, _context.UsedOAuthHeader);
                // The query service has no proxy here; asking for one throws
                // NotImplementedException, while any value outside the listed cases throws
                // ArgumentOutOfRangeException.
                case MSAxConfigurableType.Ax7_QueryService:
                    throw new NotImplementedException("Proxy Not Implemented");
                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// Builds a fresh proxy on each call (never from cached bytes) and returns its generation
        /// results; the listed types all share that one proxy.
        /// </summary>
        public override ProxyGenerationResults GetProxyGenerationResults(MSAxConfigurableType objectType)
        {
            switch (objectType)
            {
                case MSAxConfigurableType.Unknown:
                    throw new InvalidOperationException("Cannot create proxies for unknown object types.");
                case MSAxConfigurableType.SalesOrder:
                case MSAxConfigurableType.Customer:
                case MSAxConfigurableType.Product:
                case MSAxConfigurableType.Site:
                case MSAxConfigurableType.Warehouse:
                case MSAxConfigurableType.Bom:
                case MSAxConfigurableType.BomTable:
                case MSAxConfigurableType.Route:
                case MSAxConfigurableType.RouteTable:
                case MSAxConfigurableType.SalesQuote:
                case MSAxConfigurableType.ReleasedProduct:
                case MSAxConfigurableType.ReleasedProductMaster:
                case MSAxConfigurableType.TransferOrder:
                case MSAxConfigurableType.Exp_Dim_Config:
                case MSAxConfigurableType.Exp_BomConfigTable:
                case MSAxConfigurableType.Vendor:
                case MSAxConfigurableType.LeanScheduleGroup:
                case MSAxConfigurableType.LeanScheduleSingle:
                case MSAxConfigurableType.ProductMaster:
                case MSAxConfigurableType.InventDimCombination:
                case MSAxConfigurableType.ProductVariant:
                case MSAxConfigurableType.MasterDimensionConfig:
                case MSAxConfigurableType.MasterDimensionColor:
                case MSAxConfigurableType.MasterDimensionSize:
                case MSAxConfigurableType.MasterDimensionStyle:
                case MSAxConfigurableType.Exp_MEL:
                case MSAxConfigurableType.Exp_MSP:
                case MSAxConfigurableType.BomVersion:
                case MSAxConfigurableType.RouteVersion:
                case MSAxConfigurableType.Employee:
                case MSAxConfigurableType.Exp_OpenProd:
                case MSAxConfigurableType.Exp_OpenBatch:
                case MSAxConfigurableType.ProjectQuotation:
                case MSAxConfigurableType.Exp_OpenRouteOperation:
                case MSAxConfigurableType.RouteOperationProperties:
                case MSAxConfigurableType.RouteOperationResourceRequirements:
                case MSAxConfigurableType.SalesOrderLine:
                case MSAxConfigurableType.OrderLine:
                case MSAxConfigurableType.SalesQuotation:
                case MSAxConfigurableType.SalesQuotationLine:
                case MSAxConfigurableType.QuotationLine:
                case MSAxConfigurableType.SystemUser:
                case MSAxConfigurableType.SystemUserRole:
                case MSAxConfigurableType.DocuRef:
                    // A new proxy is constructed per call, so each call triggers a proxy build
                    // through the service with the current credentials and OAuth header.
                    Ax7DynamicODataProxy proxy = new Ax7DynamicODataProxy(_context.AxIdentifier, _context.GetCredentials(), DynamicProxyBindingType.BasicHttp,_context.UsedOAuthHeader);
                    return proxy.GetProxyGenerationResults();
                case MSAxConfigurableType.Ax7_QueryService:
                    // Unlike CreateIAxProxy, the query service case here throws
                    // InvalidOperationException rather than NotImplementedException.
                    throw new InvalidOperationException("Cannot create dynamic proxy for AX QueryService.");
                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// This should just use the hard coded values since they can't be de-selected and all of them are used
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool IsProxyCached(MSAxConfigurableType objectType)
        {
            // Unknown throws, the query service always reports cached, and every other listed type
            // defers to the shared cache check below.
            switch (objectType)
            {
                case MSAxConfigurableType.Unknown:
                    throw new InvalidOperationException("Cannot cache proxies for unknown object types.");
                case MSAxConfigurableType.SalesOrder:
                case MSAxConfigurableType.Customer:
                case MSAxConfigurableType.Product:
                case MSAxConfigurableType.Site:
                case MSAxConfigurableType.Warehouse:
                case MSAxConfigurableType.Bom:
                case MSAxConfigurableType.BomTable:
                case MSAxConfigurableType.Route:
                case MSAxConfigurableType.RouteTable:
                case MSAxConfigurableType.SalesQuote:
                case MSAxConfigurableType.ReleasedProduct:
                case MSAxConfigurableType.ReleasedProductMaster:
                case MSAxConfigurableType.TransferOrder:
                case MSAxConfigurableType.Exp_Dim_Config:
                case MSAxConfigurableType.Exp_BomConfigTable:
                case MSAxConfigurableType.Vendor:
                case MSAxConfigurableType.LeanScheduleGroup:
                case MSAxConfigurableType.LeanScheduleSingle:
                case MSAxConfigurableType.ProductMaster:
                case MSAxConfigurableType.InventDimCombination:
                case MSAxConfigurableType.ProductVariant:
                case MSAxConfigurableType.MasterDimensionConfig:
                case MSAxConfigurableType.MasterDimensionColor:
                case MSAxConfigurableType.MasterDimensionSize:
                case MSAxConfigurableType.MasterDimensionStyle:
                case MSAxConfigurableType.Exp_MEL:
                case MSAxConfigurableType.Exp_MSP:
                case MSAxConfigurableType.BomVersion:
                case MSAxConfigurableType.RouteVersion:
                case MSAxConfigurableType.Employee:
                case MSAxConfigurableType.Exp_OpenProd:
                case MSAxConfigurableType.Exp_OpenBatch:
                case MSAxConfigurableType.ProjectQuotation:
                case MSAxConfigurableType.Exp_OpenRouteOperation:
                case MSAxConfigurableType.RouteOperationProperties:
                case MSAxConfigurableType.RouteOperationResourceRequirements:
                case MSAxConfigurableType.SalesOrderLine:
                case MSAxConfigurableType.OrderLine:
                case MSAxConfigurableType.SalesQuotation:
                case MSAxConfigurableType.SalesQuotationLine:
                case MSAxConfigurableType.QuotationLine:
                case MSAxConfigurableType.SystemUser:
                case MSAxConfigurableType.SystemUserRole:
                case MSAxConfigurableType.DocuRef:
                    // All supported types share the one cache entry (data, DynamicAx7Proxy), the
                    // service and proxy identifier Ax7DynamicODataProxy is generated under, so they
                    // are cached or not together.
                    return DynamicProxyBase<IAx7ExtensionProxy>.IsProxyCached(_context.AxIdentifier, "data", "DynamicAx7Proxy");
                case MSAxConfigurableType.Ax7_QueryService:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// Returns the config id to use for a configuration header. A non-empty id that already
        /// exists in Exp_Dim_Config is returned unchanged; otherwise a dimension record named after
        /// the id is created and the Name from the created record is returned. Example: "C1" with
        /// an existing record returns "C1" with no create; null creates a record named "" and
        /// returns the service-assigned Name, or null if creation returned nothing.
        /// </summary>
        public override string CreateConfigHeader(string configId)
        {
            bool incomingConfigIdWasNull;
            MSAxEntity configDimResult;

            // Null and empty ids skip the existence lookup entirely and always go to creation.
            if (ConfigIdIsBeingProvided(configId))
            {
                MSAxEntity providedConfigDimension = RetrieveConfigDimensionEntity(configId);

                if (ConfigHeaderAlreadyExists(providedConfigDimension))
                {
                    // Early exit: an existing dimension record means nothing is created.
                    return configId;
                }
            }

            incomingConfigIdWasNull = false;
            // Null is turned into "" so that the lock and the Name property get a non-null value;
            // the flag remembers the null so the final fallback can return null again.
            configId = SetConfigIdToEmptyStringIfNull(configId, out incomingConfigIdWasNull);

            lock (configId)
            {
                MSAxEntity emptyConfigDimension = GetEmptyConfigDimensionEntity(); 
                SetRequiredPropertyOnConfigDimension(emptyConfigDimension, configId);
                // The create call goes through AxProxiesManager and its result is null when
                // nothing came back from the service.
                configDimResult = CreateRenlerioConfigDimension(emptyConfigDimension);
            }

            if (ConfigIdWasCreated(configDimResult))
            {
                // The created record's Name is returned instead of the input, because for an empty
                // input the service fills Name from its own numbering.
                return GetNumberSequenceGeneratedId(configDimResult);
            }

            // Creation produced no record: return the caller's id as given, mapping the internal
            // "" back to null when the input was null. An input of "" returns "".
            return incomingConfigIdWasNull ? null : configId;
        }

        private static bool ConfigIdIsBeingProvided(string configId)
        {
            return !string.IsNullOrEmpty(configId);
        }

        /// <summary>
        /// Looks up the Exp_Dim_Config entity whose single key part is the config id; null means no
        /// such record.
        /// </summary>
        private MSAxEntity RetrieveConfigDimensionEntity(string configId)
        {
            return AxProxiesManager.GetEntity(_context, MSAxConfigurableType.Exp_Dim_Config, new string[] { configId });
        }

        private static bool ConfigHeaderAlreadyExists(MSAxEntity providedConfigDimension)
        {
            return providedConfigDimension != null;
        }

        /// <summary>
        /// Maps null to "" and reports through the out flag whether that mapping happened; any
        /// non-null string, including "", is returned as is.
        /// </summary>
        private static string SetConfigIdToEmptyStringIfNull(string configId, out bool incomingConfigIdWasNull)
        {
            if (configId != null)
            {
                incomingConfigIdWasNull = false;
                return configId;
            }

            incomingConfigIdWasNull = true;
            return string.Empty;
        }

        private MSAxEntity GetEmptyConfigDimensionEntity()
        {
            return AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.Exp_Dim_Config);
        }

        private static void SetRequiredPropertyOnConfigDimension(MSAxEntity emptyConfigDimension, string configId)
        {
            // Name is the only property set before creation; for an empty id this sends "" and
            // relies on the service to assign one.
            emptyConfigDimension.SetValue("Name", configId);
        }

        private MSAxEntity CreateRenlerioConfigDimension(MSAxEntity configDimensionToCreate)
        {
            return AxProxiesManager.CreateEntity(_context, configDimensionToCreate);
        }

        private static bool ConfigIdWasCreated(MSAxEntity configDimResult)
        {
            return configDimResult!=null;
        }

        /// <summary>
        /// Reads Name from the record returned by the create call, which is where a
        /// service-generated id appears.
        /// </summary>
        private static string GetNumberSequenceGeneratedId(MSAxEntity configDimension)
        {
            return configDimension["Name"].Value as string;
        }

        public override Type SalesEntityType { get; set; }

        public override string LineItemPropertyName { get { return _lineItemPropertyName; } }
        public override string LineNotePropertyName { get { return _lineNotePropertyName; } }

        public override Type LineItemEntityType
        {
            get { throw new NotImplementedException(); }
        }

        public override Type LineNoteEntityCollectionType
        {
            get { throw new NotImplementedException(); }
        }

        public override Type LineNoteEntityType
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Finds a stored BOM/route configuration reference. Entries are looked up by hash, type,
        /// config id and item id, then the stored XML must equal the given XML, so two
        /// configurations sharing a hash are still told apart. Returns null when nothing matches.
        /// </summary>
        public override ExpBomConfigTableResult GetExpBomRouteConfig(string hash, string xml, string type, string configId, string itemId)
        {            
            Renlerio.Common.Utility.Log.WriteDiagIf(LogLevel.Verbose, $"Hash: {hash}, Type: {type}, ConfigId: {configId}, ItemId: {itemId}");

            // The key array order (hash, type, configId, itemId) must match the key order of the
            // Exp_BomConfigTable query used by AxProxiesManager.
            var provider = AxProxiesManager.GetEntities(_context, MSAxConfigurableType.Exp_BomConfigTable, new string[] {hash, type, configId, itemId});
            if (provider != null && provider.Any())
            {
                foreach (var result in provider)
                {
                    // The first entry whose stored XML equals the input wins; later matches are
                    // ignored.
                    if ((result.GetValue("ExpBomRouteXml") as string).AreEqual(xml))
                    {
                        ExpBomConfigTableResult returnResult = new ExpBomConfigTableResult();

                        returnResult.ConfigId = result.GetValue("ConfigId") as string;
                        returnResult.ExpBomRouteHash = result.GetValue("ExpBomRouteHash") as string;
                        returnResult.ExpBomRouteType = result.GetValue("ExpBomRouteType") as string;
                        returnResult.ExpBomRouteXml = result.GetValue("ExpBomRouteXml") as string;
                        returnResult.InventDimId = result.GetValue("InventDimId") as string;
                        returnResult.ItemId = result.GetValue("ItemId") as string;
                        returnResult.RefRecId = result.GetValue("RefRecId") as string;

                        return returnResult;
                    }                    
                }
            }

            // Reached when the lookup returns nothing, an empty set, or no entry with equal XML.
            return null;
        }

        /// <summary>
        /// Creates and immediately saves one Exp_BomConfigTable row linking a configuration hash
        /// and XML to a BOM or route record, so a later GetExpBomRouteConfig with the same hash and
        /// XML finds it.
        /// </summary>
        public override void CreateBomConfigTableReference(string configHash, string configXml, string type, string refRecId, string configId, string inventDimId, string itemId)
        {

            MSAxEntity newConfigTable = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.Exp_BomConfigTable);
            newConfigTable.SetValue("ExpBomRouteType", type);
            newConfigTable.SetValue("ConfigId", configId);
            // The company comes from the context, so the row is always written into the bridge's
            // current company.
            newConfigTable.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);
            newConfigTable.SetValue("ExpBomRouteXml", configXml);
            newConfigTable.SetValue("ExpBomRouteHash", configHash);
            newConfigTable.SetValue("ItemId", itemId);
            newConfigTable.SetValue("RefRecId", refRecId);
            // A null InventDimId is stored as "", which keeps the field non-null on the created
            // row.
            newConfigTable.SetValue("InventDimId", inventDimId ?? string.Empty);
            AxProxiesManager.CreateEntity(_context, newConfigTable);
        }

        /// <summary>
        /// Looks up a BOM version by item, config, color, size, style and site, in that order.
        /// Returns only the BOM id; a found version whose BOMId is null or empty is treated the
        /// same as no version and yields null.
        /// </summary>
        public override BomVersionInfo GetBomVersionInfoByDimensions(AxAssembly assemblyItem)
        {
            // The six key parts are passed in fixed order; a null dimension is passed through as
            // null rather than converted to "".
            var provider = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.BomVersion, new string[] {
                assemblyItem.ItemId, 
                assemblyItem.ConfigId, 
                assemblyItem.Color,
                assemblyItem.Size,
                assemblyItem.Style,
                assemblyItem.SiteId
            });

            if (provider != null)
            {
                var bomId = provider.GetValue("BOMId") as string;
                if (!string.IsNullOrEmpty(bomId))
                {
                    return new BomVersionInfo { BomId = bomId };
                }
            }

            return null;
        }

        /// <summary>
        /// Same six-part lookup as GetBomVersionInfoByDimensions but against route versions;
        /// returns the RouteId, which may be empty, or null when nothing is found.
        /// </summary>
        public override string GetRouteVersionByDimensions(AxAssembly assemblyItem)
        {
            var provider = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.RouteVersion, new string[] {
                assemblyItem.ItemId, 
                assemblyItem.ConfigId, 
                assemblyItem.Color,
                assemblyItem.Size,
                assemblyItem.Style,
                assemblyItem.SiteId
            });

            // Unlike the BOM lookup, an empty RouteId is returned as is rather than converted to
            // null.
            return provider == null ? null : provider.GetValue("RouteId") as string;
        }

        /// <summary>
        /// Get associated inventory dimensions for a bom header (as it's not enforced in AX. 
        /// Multiple Form boms, Same Bom versions with different130 / 115 , etc
        /// </summary>
        /// <param name="bomId"></param>
        /// <returns></returns>
        public override string GetInventDimByBomId(string bomId, AxAssembly assemblyItem)
        {
            // Not Enforced in AX, what if one Bom Version has inventory dimension values at release but existing ones don't
            return null;
        }

        /// <summary>
        /// Reads the stored configuration XML for the current entity, keyed by its id and type
        /// name. Stored text that is Base64 is decompressed first, so both compressed and plain
        /// rows are readable. Returns "" when no row exists.
        /// </summary>
        public override string GetConfigXml()
        {
            // The key is (entity id, entity type name); SaveConfigurationXml writes ConfigId and
            // ConfigType with the same values, so the two methods address the same row.
            var provider = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.Exp_MSP, new string[] {
                _context.EntityIdentifier.Id,
                _context.EntityIdentifier.Type.ToString()
            });

            if (provider != null)
            {
                var configXml = provider["ConfigXml"].Value as string;

                // Only Base64-looking text is decompressed; plain XML is returned unchanged.
                if (configXml.IsBase64())
                {
                    CompressionUtil.DecompressFromBase64(configXml, out configXml);
                }

                return configXml;
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Upserts the configuration XML for the current entity: an existing row keyed by id and
        /// type is updated, otherwise a new one is created. The stored text is compressed first
        /// when AxSettings.CompressConfigXmlEnabled is on.
        /// </summary>
        public override void SaveConfigurationXml(string xmlConfiguration, SaveType saveType)
        { 
            MSAxEntity configurationExists = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.Exp_MSP, new string[] {
                _context.EntityIdentifier.Id,
                _context.EntityIdentifier.Type.ToString()
            }); 

            // The setting is read at save time; rows saved with it off stay plain, and
            // GetConfigXml handles both forms.
            var saveAsCompressed = AxSettings.CompressConfigXmlEnabled ? doCompress(xmlConfiguration) : xmlConfiguration;
            // No row for this id and type yet, so a new default entity is filled and created.
            if (configurationExists == null)
            {
                MSAxEntity configEntity = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.Exp_MSP);

                configEntity.SetValue("ConfigId", _context.EntityIdentifier.Id);
                configEntity.SetValue("ConfigXml", saveAsCompressed);
                configEntity.SetValue("ConfigType", _context.EntityIdentifier.Type.ToString());
                configEntity.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);

                AxProxiesManager.CreateEntity(_context, configEntity);
            }
            else
            {
                // All four fields are rewritten on update, including the key fields, before
                // UpdateEntity sends the row back.
                configurationExists.SetValue("ConfigId", _context.EntityIdentifier.Id);
                configurationExists.SetValue("ConfigXml", saveAsCompressed);
                configurationExists.SetValue("ConfigType", _context.EntityIdentifier.Type.ToString());
                configurationExists.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);

                AxProxiesManager.UpdateEntity(_context, configurationExists);
            }
        }

        /// <summary>
        /// Copies the dimension values held on an AxInventDim onto its InventDim entity. Does
        /// nothing when InventDim is null. Color, size, style and config are always written, which
        /// overwrites existing values with null when the source is null.
        /// </summary>
        public override void ReapplyInventDimValues(AxInventDim axInventDim)
        {
            if (axInventDim.InventDim != null)
            {
                axInventDim.InventDim.Properties["ProductConfigurationId"] = axInventDim.ConfigId;
                // The site goes to ProductionSiteId when the entity has that property and
                // otherwise to ConsumptionSiteId, so one method serves both entity shapes.
                if (axInventDim.InventDim.Properties.Contains("ProductionSiteId"))
                {
                    axInventDim.InventDim.Properties["ProductionSiteId"] = axInventDim.InventSiteId;
                }
                else
                {
                    axInventDim.InventDim.Properties["ConsumptionSiteId"] = axInventDim.InventSiteId;
                }
                axInventDim.InventDim.Properties["ProductColorId"] = axInventDim.InventColorId;
                axInventDim.InventDim.Properties["ProductSizeId"] = axInventDim.InventSizeId;
                axInventDim.InventDim.Properties["ProductStyleId"] = axInventDim.InventStyleId;
            }
        }

        public override void MarkSalesEntityForUpdate(MSAxEntity salesEntity)
        {           
        }

        public override void MarkSalesLineForUpdate(DynamicEntity line)
        {
        }

        /// <summary>
        /// After a save, copies generated BOM ids back into the BOM version entities that were
        /// sent. Results are walked in order; every result whose descriptor entity is a BomVersion
        /// consumes the next key of bomVersions, so the nth BomVersion result pairs with the nth
        /// key in dictionary enumeration order. The id is then pushed to the version's first
        /// related BOM table, every line below it, and each line's note key.
        /// </summary>
        public override void ApplyBomIdToBomVersionsFromResults(MSAxEntity savedBomResults, Dictionary<MSAxEntity, AxAssembly> bomVersions)
        {
            int bomHeaderCount = 0;
            // The keys are copied to a list so they can be addressed by position in step with
            // bomHeaderCount.
            var bomVersionList = bomVersions.Keys.ToList();
            foreach (var result in savedBomResults.ArrayValues)
            {
                var val = result.GetDynamicValue("Descriptor");
                if (val != null)
                {
                    var entity = val.GetDynamicValue("Entity");
                    if (entity != null)
                    {
                        // Results for other entity types (tables, lines, notes) are skipped and do
                        // not advance the counter.
                        if (entity.ConcreteType.ToString().Contains("BomVersion", true))
                        {
                            var resultBomVersion = entity.GetValue("BOMId") as string;
                            // Positional pairing: more BomVersion results than keys makes this
                            // indexer throw ArgumentOutOfRangeException.
                            var bomVersionProxy = bomVersionList[bomHeaderCount];
                            if (bomVersionProxy != null)
                            {
                                bomVersionProxy.SetValue("BOMId", resultBomVersion);

                                // A version with no related entities only gets its own BOMId; the
                                // table and lines are updated only when a table is attached.
                                if (bomVersionProxy.RelatedEntities.Any())
                                {
                                    var bomTable = bomVersionProxy.RelatedEntities[0];
                                    bomTable.SetValue("BOMId", resultBomVersion);
                                    foreach (var child in bomTable.RelatedEntities)
                                    {
                                        child.SetValue("BOMId", resultBomVersion);
                                        foreach (var note in child.Notes)
                                        {
                                            note.SetValue("ExpRefRecNaturalKey", $"{child.GetValue("LineNumber")}|{resultBomVersion}");
                                        }
                                    }
                                }
                            }

                            // Advances for every BomVersion result, including ones whose paired
                            // key is null, so pairing stays positional.
                            bomHeaderCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Route counterpart of ApplyBomIdToBomVersionsFromResults: the nth RouteVersion result
        /// pairs with the nth key of routeVersions, and the returned RouteId is pushed into the
        /// route table, each operation, and the natural keys of notes on operations and on their
        /// operation properties.
        /// </summary>
        public override void ApplyRouteIdToRouteVersionsFromResults(MSAxEntity savedRouteResults, Dictionary<MSAxEntity, AxAssembly> routeVersions)
        {
            int routeHeaderCount = 0;
            var routeVersionList = routeVersions.Keys.ToList();
            foreach (var result in savedRouteResults.ArrayValues)
            {
                var val = result.GetDynamicValue("Descriptor");
                if (val != null)
                {
                    var entity = val.GetDynamicValue("Entity");
                    if (entity != null)
                    {
                        if (entity.ConcreteType.ToString().Contains("RouteVersion", true))
                        {
                            var resultRouteVersion = entity.GetValue("RouteId") as string;
                            var routeVersionProxy = routeVersionList[routeHeaderCount];
                            if (routeVersionProxy != null)
                            {
                                routeVersionProxy.SetValue("RouteId", resultRouteVersion);

                                if (routeVersionProxy.RelatedEntities.Any())
                                {
                                    var routeTable = routeVersionProxy.RelatedEntities[0];
                                    routeTable.SetValue("RouteId", resultRouteVersion);
                                    foreach (var operation in routeTable.RelatedEntities)
                                    {
                                        operation.SetValue("RouteId", resultRouteVersion);

                                        foreach (var note in operation.Notes)
                                        {
                                            // Operation note key is
                                            // "OperationId|OperationNumber|RouteId", e.g.
                                            // operation "CUT", number 10, route "R-3" gives
                                            // "CUT|10|R-3".
                                            note.SetValue("ExpRefRecNaturalKey", $"{operation.GetValue("OperationId")}|{operation.GetValue("OperationNumber")}|{resultRouteVersion}");
                                        }
                                        foreach (var operationProperties in operation.RelatedEntities)
                                        {
                                            foreach (var note in operationProperties.Notes)
                                            {                                            
                                                // Operation-property note key has six parts:
                                                // operation id, item number, configuration id, route
                                                // id, production site and route group, joined with
                                                // "|". Null values contribute empty segments through
                                                // string interpolation.
                                                note.SetValue("ExpRefRecNaturalKey", $"{operationProperties.GetValue("OperationId")}|{operationProperties.GetValue("ItemNumber")}|{operationProperties.GetValue("ProductConfigurationId")}|{resultRouteVersion}|{operationProperties.GetValue("ProductionSiteId")}|{operationProperties.GetValue("RouteGroupId")}");
                                            }
                                        }
                                    }
                                }
                            }

                            // Counts only RouteVersion results, keeping the positional pairing
                            // with routeVersionList.
                            routeHeaderCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigns and exposes the shared context. It must be set before any method that reaches
        /// the service or company settings; the setter does no validation.
        /// </summary>
        public override IDynamicServiceContext Context 
        { 
            get
            {
                return _context;
            }
            set
            {
                _context = value;
            }
        }

        public override string GetSalesLineExpRecordId(DynamicEntity salesLine)
        {
            // Returns null when the property value is null; any other value is turned into text
            // with ToString.
            return salesLine.Properties["Exp_recordid"]?.ToString();
        }

        public override int? GetSalesLineExpConfigLine(DynamicEntity salesLine)
        {
            // The "as int?" pattern yields null for a missing value and for any value not boxed as
            // an int, such as a long or a string.
            return salesLine.Properties["Exp_linenumber"] as int?;
        }

        public override string GetSalesLineExpNestedLineNumber(DynamicEntity salesLine)
        {
            // Same null-propagating read as GetSalesLineExpRecordId, for the nested line number.
            return salesLine.Properties["Exp_nestedlinenumber"]?.ToString();
        }

        /// <summary>
        /// Builds or reuses a sales order line entity and fills it from the AxSalesLine. The
        /// returned entity is not saved here. Reuse versus new line is decided by ResolveLine,
        /// using the plain ItemId.
        /// </summary>
        public override MSAxEntity CreateOrUpdateSalesLine(AxSalesLine salesLine)
        {
            if (salesLine == null) throw new ArgumentException("salesLine cannot be null.");

            // ResolveLine runs before any property is written, so a reused existing line has its
            // values overwritten by the assignments below.
            MSAxEntity newLine = ResolveLine(salesLine, salesLine.ItemId);
            if (!string.IsNullOrEmpty(salesLine.ItemId))
            {
                newLine.Properties["ItemNumber"] = salesLine.ItemId;
            }
            // The order number comes from the context's entity identifier, not from the sales
            // line, so the bridge context must point at the target order.
            newLine.Properties["SalesOrderNumber"] = _context.EntityIdentifier.Id;
            newLine.Properties["DataAreaId"] = _context.AxIdentifier.Company.Name;
            newLine.Properties["SalesPrice"] = salesLine.Price;
            newLine.Properties["OrderedSalesQuantity"] = salesLine.Quantity;
            // An empty UOM falls back to the company's default Product UnitId; the site below
            // falls back to the default SalesOrder InventSiteId.
            newLine.Properties["SalesUnitSymbol"] = (string.IsNullOrEmpty(salesLine.UOM))
                ? _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "UnitId")
                : salesLine.UOM;
            newLine.Properties["ShippingSiteId"] = (string.IsNullOrEmpty(salesLine.ConfigSiteId))
                ? _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.SalesOrder, "InventSiteId")
                : salesLine.ConfigSiteId;
            // Exp_linenumber is the context's AxLineItemId, so every line built under the same
            // context gets the same value; Exp_recordid and Exp_nestedlinenumber then tell lines
            // apart.
            newLine.Properties["Exp_linenumber"] = _context.AxLineItemId;
            newLine.Properties["Exp_recordid"] = salesLine.Rid;
            newLine.Properties["Exp_nestedlinenumber"] = salesLine.NestedLineNo;
            // Exp_orderindex is written only when the entity exposes that property, so entity
            // shapes without it are left untouched.
            if (newLine.Properties.Contains("Exp_orderindex")) newLine.Properties["Exp_orderindex"] = salesLine.OrderIndex;

            if (!string.IsNullOrEmpty(salesLine.Notes))
            {
                Renlerio.Common.Utility.Log.WriteDiagIf(LogLevel.Verbose, () => "Updating DocuRef Notes Value: " + salesLine.Notes);
                // Notes are attached as document references keyed by line id, nested line number,
                // record id and company.
                newLine.PopulateNotes(_context, salesLine.Notes, _context.AxLineItemId, salesLine.NestedLineNo, salesLine.Rid, _context.AxIdentifier.Company.Name);
                Renlerio.Common.Utility.Log.WriteDiagIf(LogLevel.Verbose, "Done Updating DocuRef.");
            }
            return newLine;
        }

        /// <summary>
        /// Chooses the entity to fill for a line. A new default entity of the context's line type
        /// is made when there is no existing line, when the existing line's LineDeliveryType is
        /// OrderLineWithMultipleDeliveries, or when the item number differs from the existing one;
        /// otherwise the existing line is reused. Example: existing item "A", new item "B" gives a
        /// new entity and leaves the existing one as it was.
        /// </summary>
        private MSAxEntity ResolveLine(AxSalesLine salesLine, string newItemNumber)
        {
            if (salesLine is null) throw new ArgumentException("salesLine cannot be null.");
            // Null when there is no existing line; used only for the item comparison below.
            string resolvedLine = salesLine.ExistingLine?.Properties["ItemNumber"].ToString();
            MSAxEntity soLine;
            // The three conditions are checked in order; the null check comes first so the later
            // property reads only run on a present existing line.
            if(salesLine.ExistingLine == null || "OrderLineWithMultipleDeliveries".AreEqual(salesLine.ExistingLine.Properties["LineDeliveryType"].ToString()) || !newItemNumber.AreEqual(resolvedLine))
            {
                // Split life cycle line created from error in AX when line had servicing order and split properties set
                // Overriding a a composite lines ItemId and then using the 'SalesLineWithServicesMultDeliveries' will split the line releasing the stale refrence to the composite proxy line
                soLine = AxProxiesManager.GetDefaultEntityInstance(_context, _context.LineTypeId);
            }
            else
            {
                // Reusing the existing entity keeps its identity, and clearing MarkedForDelete
                // keeps it from being removed with lines that were not matched.
                soLine = salesLine.ExistingLine;
                soLine.MarkedForDelete = false;
            }

            return soLine;
        }

        /// <summary>
        /// Quotation counterpart of CreateOrUpdateSalesLine. For project quotations the item used
        /// for matching and writing is UsedProjectQuoteItemId, for every other type it is ItemId.
        /// </summary>
        public override MSAxEntity CreateOrUpdateQuotationLine(AxSalesLine salesLine)
        {
            if (salesLine == null) throw new ArgumentException("salesLine cannot be null.");

            // Picks the item id once so ResolveLine and the ItemNumber write below use the same
            // value.
            var resolvedItemId = _context.EntityIdentifier.Type != MSAxConfigurableType.ProjectQuotation ? salesLine.ItemId : salesLine.UsedProjectQuoteItemId;
            MSAxEntity newLine = ResolveLine(salesLine, resolvedItemId);
            
            // ItemNumber is written for non-project quotations always, and for project quotations
            // only when UsedProjectQuoteItemId is non-empty, so a project line without an item
            // keeps whatever ItemNumber the entity had.
            if (_context.EntityIdentifier.Type != MSAxConfigurableType.ProjectQuotation || !string.IsNullOrEmpty(salesLine.UsedProjectQuoteItemId))
            {
                newLine.Properties["ItemNumber"] = resolvedItemId;
            }            
            newLine.Properties["SalesQuotationNumber"] = _context.EntityIdentifier.Id;
            newLine.Properties["DataAreaId"] = _context.AxIdentifier.Company.Name;
            newLine.Properties["SalesPrice"] = salesLine.Price;
            // The quantity is written to both RequestedSalesQuantity and QtyOrdered.
            newLine.Properties["RequestedSalesQuantity"] = salesLine.Quantity;
            newLine.Properties["QtyOrdered"] = salesLine.Quantity;
            newLine.Properties["SalesUnitSymbol"] = (string.IsNullOrEmpty(salesLine.UOM))
                ? _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "UnitId")
                : salesLine.UOM;
            // Unlike sales lines, the default site here comes from the Site type's InventSiteId
            // setting.
            newLine.Properties["ShippingSiteId"] = (string.IsNullOrEmpty(salesLine.ConfigSiteId))
                ? _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Site, "InventSiteId")
                : salesLine.ConfigSiteId;
            newLine.Properties["Exp_linenumber"] = _context.AxLineItemId;
            newLine.Properties["Exp_recordid"] = salesLine.Rid;
            newLine.Properties["Exp_nestedlinenumber"] = salesLine.NestedLineNo;

            // With no parent entity, all sixteen delivery address properties are marked Modified
            // so their current values are sent with the line.
            SetDeliveryPropertiesModified(newLine, null);

            if (!string.IsNullOrEmpty(salesLine.Notes))
            {
                Renlerio.Common.Utility.Log.WriteDiagIf(LogLevel.Verbose, () => "Updating DocuRef Notes Value: " + salesLine.Notes);
                newLine.PopulateNotes(_context, salesLine.Notes, _context.AxLineItemId, salesLine.NestedLineNo, salesLine.Rid, _context.AxIdentifier.Company.Name);
                Renlerio.Common.Utility.Log.WriteDiagIf(LogLevel.Verbose, "Done Updating DocuRef.");
            }
            return newLine;
        }

        /// <summary>
        /// Builds a quotation line through CreateOrUpdateQuotationLine, then marks it as a project
        /// quotation line and sets its transaction type and category from the AxSalesLine.
        /// </summary>
        public override MSAxEntity CreateOrUpdateProjectQuotationLine(AxSalesLine salesLine)
        {
            MSAxEntity newLine = CreateOrUpdateQuotationLine(salesLine);
            newLine.Properties["QuotationType"] = "Project";
            newLine.Properties["ProjTransType"] = salesLine.AXProjQuote_TransType;
            newLine.Properties["ProjCategoryId"] = salesLine.AXProjQuote_Category;
            return newLine;
        }

        /// <summary>
        /// Writes each non-empty dimension value onto the line; null or empty inputs leave the
        /// line's current value untouched. The site goes to ShippingSiteId.
        /// </summary>
        public override void ApplyInventDimToSalesLine(DynamicEntity salesLine, string configId, string siteId, string color, string style, string size)
        {
            if (!string.IsNullOrEmpty(configId))
            {
                salesLine.SetValue("ProductConfigurationId", configId);
            }

            if (!string.IsNullOrEmpty(color))
            {
                salesLine.SetValue("ProductColorId", color);
            }

            if (!string.IsNullOrEmpty(size))
            {
                salesLine.SetValue("ProductSizeId", size);
            }

            if (!string.IsNullOrEmpty(style))
            {
                salesLine.SetValue("ProductStyleId", style);
            }

            if (!string.IsNullOrEmpty(siteId))
            {
                salesLine.SetValue("ShippingSiteId", siteId);
            }
        }

        /// <summary>
        /// Writes the route id directly, including null or empty values.
        /// </summary>
        public override void ApplyRouteIdToSalesLine(DynamicEntity salesLine, string routeVersionId)
        {
            salesLine.Properties["RouteId"] = routeVersionId;
        }

        public override void ApplyBomIdToSalesLine(DynamicEntity salesLine, string bomVersionId)
        {
            salesLine.Properties["BOMId"] = bomVersionId;
        }

        /// <summary>
        /// Builds an unsaved BOM version for the assembly. Valid dates are default(DateTimeOffset),
        /// the from-quantity is 1, and BOMId is the existing header id, which may be null for a new
        /// BOM. Dimensions and the BOM table are added by later calls.
        /// </summary>
        public override MSAxEntity CreateBomVersion(AxAssembly assembly)
        {
            MSAxEntity newProperties = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.BomVersion);

            // Both date fields get default(DateTimeOffset) rather than a real date range.
            newProperties.SetValue("ValidFromDate", default(DateTimeOffset));
            newProperties.SetValue("ValidToDate", default(DateTimeOffset));
            newProperties.SetValue("ManufacturedItemNumber", assembly.ItemId);
            newProperties.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);
            newProperties.SetValue("FromQuantity", 1.0M);
            newProperties.SetValue("VersionName", assembly.Name);
            // For a new assembly ExistingBomHeaderId is typically empty; AddBomTableToBomVersion
            // replaces an empty value with ExpEmpty on the table but not on the version.
            newProperties.SetValue("BOMId", assembly.ExistingBomHeaderId);
            // With ApproveBoms on, the version is marked approved by the context's HcmWorkerId;
            // otherwise neither field is set.
            if (_context.CompanySettings.ApproveBoms)
            {
                newProperties.SetValue("ApproverPersonnelNumber", _context.HcmWorkerId);
                newProperties.SetValue("IsApproved", "Yes");
            }
            return newProperties;
        }

        public override void ClearBomTableFromBomVersion(MSAxEntity bomVersion)
        {
            // Removes every related entity, including the BOM table, so AddBomToBomVersion needs a
            // table added again first because it reads the first related entity.
            bomVersion.RelatedEntities.Clear();
        }

        public override DynamicEntity AddInventDimToBomVersion(AxInventDim inventDim, MSAxEntity bomVersion)
        {
            // Each dimension is written, with null turned into "", so every dimension field is
            // present on the version. GetInventDimFromBomVersion reads back the same five names.
            bomVersion.SetValue("ProductConfigurationId", inventDim.ConfigId ?? string.Empty);
            bomVersion.SetValue("ProductionSiteId", inventDim.InventSiteId ?? string.Empty);
            bomVersion.SetValue("ProductColorId", inventDim.InventColorId ?? string.Empty);
            bomVersion.SetValue("ProductSizeId", inventDim.InventSizeId ?? string.Empty);
            bomVersion.SetValue("ProductStyleId", inventDim.InventStyleId ?? string.Empty);
            return bomVersion;
        }

        /// <summary>
        /// Adds one component line under the version's BOM table and returns it.
        /// AddBomTableToBomVersion must have run first, because the table is taken as the version's
        /// first related entity.
        /// </summary>
        public override MSAxEntity AddBomToBomVersion(AxBom component, MSAxEntity bomVersion)
        {
            MSAxEntity newBom = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.Bom);

            // Position 0 is the single BOM table attached by AddBomTableToBomVersion.
            MSAxEntity bomTable = bomVersion.RelatedEntities[0];
            bomTable.RelatedEntities.Add(newBom);
            // The line number is the table's child count after the add: the first line is 1, the
            // second 2, and so on. Sub-assembly lines share the same numbering.
            newBom.SetValue("LineNumber", (decimal)bomTable.RelatedEntities.Count);
            newBom.SetValue("Quantity", component.Quantity);
            newBom.SetValue("ItemNumber", component.ItemId);
            newBom.SetValue("DataAreaId", Context.AxIdentifier.Company.Name);
            newBom.SetValue("ProductUnitSymbol",
                _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Bom, "UnitId"));
            // The line inherits the table's BOMId, which is either the existing header id or
            // ExpEmpty until ApplyBomIdToBomVersionsFromResults overwrites it.
            newBom.SetValue("BOMId", bomTable.GetValue("BOMId"));
            newBom.SetValue("ConsumptionSiteId", _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Bom, "SiteId"));

            if (!string.IsNullOrEmpty(component.Notes))
            {
                // Component notes are keyed by the context's line id with empty nested line number
                // and record id.
                newBom.PopulateNotes(_context, component.Notes, _context.AxLineItemId, string.Empty, string.Empty, _context.AxIdentifier.Company.Name);
            }
            return newBom;
        }

        // Inventory dimensions on lines not supported in AX
        public override void AddInventDimToBom(AxInventDim inventDim, MSAxEntity bom)
        {
            // Substitute dimension on a BoM line isn't valid in AX. 
        }

        /// <summary>
        /// Route counterpart of CreateBomVersion: default valid dates, from-quantity 1, RouteId
        /// from the existing header id, and approval fields only when ApproveRoutes is on.
        /// </summary>
        public override MSAxEntity CreateRouteVersion(AxAssembly assembly)
        {
            MSAxEntity newProperties = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.RouteVersion);

            newProperties.SetValue("ValidFromDate", default(DateTimeOffset));
            newProperties.SetValue("ValidToDate", default(DateTimeOffset));
            newProperties.SetValue("ItemNumber", assembly.ItemId);
            newProperties.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);
            newProperties.SetValue("ValidFromQuantity", 1.0M);
            newProperties.SetValue("VersionName", assembly.Name);
            // May be null or empty for a new route; the route table added afterwards gets ExpEmpty
            // in that case.
            newProperties.SetValue("RouteId", assembly.ExistingRouteHeaderId);
            if (_context.CompanySettings.ApproveRoutes)
            {
                newProperties.SetValue("ApproverPersonnelNumber", _context.HcmWorkerId);
                newProperties.SetValue("IsApproved", "Yes");
            }

            return newProperties;
        }

        public override DynamicEntity AddInventDimToRouteVersion(AxInventDim inventDim, MSAxEntity routeVersion)
        {
            // Same five dimension writes as AddInventDimToBomVersion, with null turned into "".
            routeVersion.SetValue("ProductConfigurationId", inventDim.ConfigId ?? string.Empty);
            routeVersion.SetValue("ProductionSiteId", inventDim.InventSiteId ?? string.Empty);
            routeVersion.SetValue("ProductColorId", inventDim.InventColorId ?? string.Empty);
            routeVersion.SetValue("ProductSizeId", inventDim.InventSizeId ?? string.Empty);
            routeVersion.SetValue("ProductStyleId", inventDim.InventStyleId ?? string.Empty);
            return routeVersion;
        }

        /// <summary>
        /// Attaches a new route table as the version's related entity; AddRouteToRouteVersion later
        /// reads it back from position 0. Approval fields follow ApproveRoutes.
        /// </summary>
        public override DynamicEntity AddRouteTableToRouteVersion(MSAxEntity routeVersion, AxAssembly assembly)
        {
            MSAxEntity routeTable = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.RouteTable);
            routeVersion.RelatedEntities.Add(routeTable);
            // An empty existing id is replaced with ExpEmpty, and operations added later copy this
            // value until the saved RouteId is applied.
            routeTable.SetValue("RouteId", string.IsNullOrEmpty(assembly.ExistingRouteHeaderId) ? ExpEmpty : assembly.ExistingRouteHeaderId);
            routeTable.SetValue("RouteName", assembly.Name);
            routeTable.SetValue("DataAreaId", Context.AxIdentifier.Company.Name);
            if (_context.CompanySettings.ApproveRoutes)
            {
                routeTable.SetValue("IsApproved", "Yes");
                routeTable.SetValue("ApproverPersonnelNumber", _context.HcmWorkerId);
            }

            return routeTable;
        }

        public override void ClearRouteTableFromRouteVersion(MSAxEntity routeVersion)
        {
            routeVersion.RelatedEntities.Clear();
        }

        /// <summary>
        /// Adds one route operation under the version's route table. The table must already be
        /// attached, because it is read from the version's first related entity.
        /// </summary>
        public override MSAxEntity AddRouteToRouteVersion(AxRoute axRoute, MSAxEntity routeVersion)
        {
            MSAxEntity newRoute = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.Route);

            // Position 0 is the route table attached by AddRouteTableToRouteVersion.
            MSAxEntity routeTable = routeVersion.RelatedEntities[0];
            routeTable.RelatedEntities.Add(newRoute);
            newRoute.SetValue("OperationId", axRoute.OperationId);
            newRoute.SetValue("OperationNumber", axRoute.OperationNum);
            newRoute.SetValue("DataAreaId", Context.AxIdentifier.Company.Name);
            // The operation copies the table's current RouteId, ExpEmpty for a new route.
            newRoute.SetValue("RouteId", routeTable.GetValue("RouteId"));

            if (!string.IsNullOrEmpty(axRoute.Notes))
            {
                newRoute.PopulateNotes(_context, axRoute.Notes, _context.AxLineItemId, string.Empty, string.Empty, _context.AxIdentifier.Company.Name); 
            }

            return newRoute;
        }

        /// <summary>
        /// Attaches operation properties under a route operation; the route operation description
        /// becomes a note on the properties entity when it is non-empty.
        /// </summary>
        public override MSAxEntity AddRoutePropertiesToRoute(AxRoute axRoute, MSAxEntity route)
        {
            MSAxEntity newRouteProperties = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.RouteOperationProperties);

            route.RelatedEntities.Add(newRouteProperties);
            newRouteProperties.SetValue("OperationId", axRoute.OperationId);
            newRouteProperties.SetValue("RouteId", route.GetValue("RouteId"));
            newRouteProperties.SetValue("DataAreaId", Context.AxIdentifier.Company.Name);

            if (!string.IsNullOrEmpty(axRoute.RouteOprDescription))
            {
                // These notes get the six-part natural key later in
                // ApplyRouteIdToRouteVersionsFromResults.
                newRouteProperties.PopulateNotes(_context, axRoute.RouteOprDescription, _context.AxLineItemId, string.Empty, string.Empty, _context.AxIdentifier.Company.Name);
            }

            return newRouteProperties;
        }

        /// <summary>
        /// Attaches a resource requirement under operation properties. The RouteId is taken from
        /// the route operation, not from the properties entity.
        /// </summary>
        public override MSAxEntity AddRouteResourceRequirementToRouteProperties(AxRoute axRoute, MSAxEntity route, MSAxEntity routeProps)
        {
            MSAxEntity newRouteProps = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.RouteOperationResourceRequirements);

            // Attached to routeProps, so it sits two levels below the route table.
            routeProps.RelatedEntities.Add(newRouteProps);

            newRouteProps.SetValue("RouteOperationId", axRoute.OperationId);
            newRouteProps.SetValue("RouteId", route.GetValue("RouteId"));
            newRouteProps.SetValue("DataAreaId", Context.AxIdentifier.Company.Name);
            return newRouteProps;
        }

        /// <summary>
        /// These four getters return the entity's related-entity collection directly, not a copy,
        /// so changes by the caller affect the entity tree.
        /// </summary>
        public override IEnumerable<DynamicEntity> GetBomTablesFromBomVersion(MSAxEntity savedBomVersion)
        {
            return savedBomVersion.RelatedEntities;
        }

        public override IEnumerable<DynamicEntity> GetBomsFromBomTable(MSAxEntity convertedBomTable)
        {
            return convertedBomTable.RelatedEntities;
        }

        public override IEnumerable<DynamicEntity> GetRouteTablesFromRouteVersion(MSAxEntity savedRouteVersion)
        {
            return savedRouteVersion.RelatedEntities;
        }

        public override IEnumerable<DynamicEntity> GetRoutesFromRouteTable(MSAxEntity convertedRouteTable)
        {
            return convertedRouteTable.RelatedEntities;
        }
        /// <summary>
        /// Looks up a single lean schedule entry by a seven-part key; null means none exists.
        /// </summary>
        public override MSAxEntity FindLeanScheduleItemSingleEntry(AxLeanScheduleItem leanScheduleItem)
        {
            // Key order is item, config, color, size, style, schedule group, work cell, and must
            // match the LeanScheduleSingle lookup used by AxProxiesManager.
            string[] leanScheuleItemCompoundKey = new[] { leanScheduleItem.ItemId, leanScheduleItem.ConfigId, leanScheduleItem.Color, leanScheduleItem.Size, leanScheduleItem.Style, leanScheduleItem.ScheduleGroupName, leanScheduleItem.WorkCell };
            
            MSAxEntity singleEntryLean = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.LeanScheduleSingle, leanScheuleItemCompoundKey);
            return singleEntryLean;
        }

        /// <summary>
        /// Builds an unsaved single lean schedule entry. Dimension, item and work cell nulls become
        /// "", while group id and throughput are written as given.
        /// </summary>
        public override MSAxEntity CreateLeanScheduleItemEntrySingle(AxLeanScheduleItem leanScheduleItem)
        {
            MSAxEntity singleLeanScheduleItem = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.LeanScheduleSingle);

            singleLeanScheduleItem.SetValue("ProductConfigurationId", leanScheduleItem.ConfigId ?? string.Empty);
            singleLeanScheduleItem.SetValue("ProductColorId", leanScheduleItem.Color ?? string.Empty);
            singleLeanScheduleItem.SetValue("ProductSizeId", leanScheduleItem.Size ?? string.Empty);
            singleLeanScheduleItem.SetValue("ProductStyleId", leanScheduleItem.Style ?? string.Empty);
            singleLeanScheduleItem.SetValue("ItemNumber", leanScheduleItem.ItemId ?? string.Empty);
            // Group id and throughput ratio are copied without null handling.
            singleLeanScheduleItem.SetValue("LeanScheduleGroupId", leanScheduleItem.ScheduleGroupName);
            singleLeanScheduleItem.SetValue("ThroughputRatio", leanScheduleItem.ThroughputRatio);
            singleLeanScheduleItem.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);
            singleLeanScheduleItem.SetValue("WorkCellOperationsResourceGroupId", leanScheduleItem.WorkCell ?? string.Empty);

            return singleLeanScheduleItem;
        }

        public override decimal GetLeanScheduleItemGroupEntryTroughput(MSAxEntity entryGroup)
        {
            // The cast unboxes the property value, so it throws InvalidCastException unless the
            // value is a boxed decimal.
            return (decimal)entryGroup.GetValue("ThroughputRatio");
        }

        public override void SetLeanScheduleItemGroupEntryThroughput(MSAxEntity entryGroup, decimal throughputRatio)
        {
            entryGroup.SetValue("ThroughputRatio", throughputRatio);
        }

        /// <summary>
        /// Builds an unsaved lean schedule group entry keyed by allocation key, group and work
        /// cell, the same three parts FindLeanScheduleItemGroupEntry looks up; values are written
        /// as given without null handling.
        /// </summary>
        public override MSAxEntity CreateLeanScheduleItemGroupSingle(AxLeanScheduleItem leanScheduleItem)
        {
            MSAxEntity groupLeanScheduleItem = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.LeanScheduleGroup);
            groupLeanScheduleItem.SetValue("ProductAllocationKeyId", leanScheduleItem.AllocationId);
            groupLeanScheduleItem.SetValue("ThroughputRatio", leanScheduleItem.ThroughputRatio);
            groupLeanScheduleItem.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);
            groupLeanScheduleItem.SetValue("LeanScheduleGroupId", leanScheduleItem.ScheduleGroupName);
            groupLeanScheduleItem.SetValue("WorkCellOperationsResourceGroupId", leanScheduleItem.WorkCell);

            return groupLeanScheduleItem;
        }

        public override decimal GetLeanScheduleItemSingleEntryTroughput(MSAxEntity entrySingle)
        {
            // Same unboxing as the group getter: the value must be a boxed decimal.
            return (decimal)entrySingle.GetValue("ThroughputRatio");
        }

        public override void SetLeanScheduleItemSingleEntryThroughput(MSAxEntity entrySingle, decimal throughputRatio)
        {
            entrySingle.SetValue("ThroughputRatio", throughputRatio);
        }

        /// <summary>
        /// Builds an unsaved product master from the item, with dimension, storage and tracking
        /// group names taken from the company's Product defaults.
        /// </summary>
        public override MSAxEntity CreateProductMaster(AxItem item)
        {
            MSAxEntity productMaster = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.ProductMaster);
            string productDimensionGroupName = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "ProductDimensionGroup");
            string storageDimensionGroupName = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "StorageDimensionGroup");
            string trackingDimensionGroupName = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "TrackingDimensionGroup");

            productMaster.SetValue("ProductNumber", item.ItemId);
            productMaster.SetValue("ProductType", "Item");
            productMaster.SetValue("ProductSubType", "ProductMaster");
            productMaster.SetValue("ProductDimensionGroupName", productDimensionGroupName);
            productMaster.SetValue("TrackingDimensionGroupName", trackingDimensionGroupName);
            productMaster.SetValue("StorageDimensionGroupName", storageDimensionGroupName);
            productMaster.SetValue("ProductDescription", item.DisplayName);
            // The product master also carries the item's variant configuration technology, which
            // the plain product built by CreateProduct does not.
            productMaster.SetValue("VariantConfigurationTechnology", item.VariantTechnology);
            productMaster.SetValue("ProductSearchName", item.SearchName);

            return productMaster;
        }

        /// <summary>
        /// Builds an unsaved plain product (sub type Product) with storage and tracking groups from
        /// company defaults; no product dimension group is set.
        /// </summary>
        public override MSAxEntity CreateProduct(AxItem item)
        {
            MSAxEntity product = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.Product);
            string storageDimensionGroupName = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "StorageDimensionGroup");
            string trackingDimensionGroupName = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "TrackingDimensionGroup");

            product.SetValue("ProductNumber", item.ItemId);
            product.SetValue("ProductType", "Item");
            product.SetValue("ProductSubType", "Product");
            product.SetValue("ProductSearchName", item.SearchName);
            product.SetValue("TrackingDimensionGroupName",trackingDimensionGroupName);
            product.SetValue("StorageDimensionGroupName", storageDimensionGroupName);
            product.SetValue("ProductDescription", item.DisplayName);

            return product;
        }

        /// <summary>
        /// Builds an unsaved released product master in the context's company. Item and product
        /// number both take the item id, and model and item groups come from company Product
        /// defaults.
        /// </summary>
        public override MSAxEntity CreateReleasedProductMaster(AxItem item)
        {
            MSAxEntity releasedProductMaster = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.ReleasedProductMaster);
            string unitId = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "UnitId");
            string defaultModelGroup = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventModelGroupItem");
            var defaultItemGroup = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventItemGroupItem");

            releasedProductMaster.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);
            releasedProductMaster.SetValue("ItemNumber", item.ItemId);
            releasedProductMaster.SetValue("ProductNumber", item.ItemId);
            releasedProductMaster.SetValue("SearchName", item.SearchName);
            releasedProductMaster.SetValue("DefaultOrderType", "Production");
            releasedProductMaster.SetValue("ProductionType", "BOM");
            // One default unit id is used for inventory, purchase and sales units alike.
            releasedProductMaster.SetValue("InventoryUnitSymbol", unitId);
            releasedProductMaster.SetValue("PurchaseUnitSymbol", unitId);
            releasedProductMaster.SetValue("SalesUnitSymbol", unitId);
            releasedProductMaster.SetValue("ItemModelGroupId", defaultModelGroup);
            releasedProductMaster.SetValue("ProductGroupId", defaultItemGroup);

            return releasedProductMaster;
        }

        /// <summary>
        /// Same field set as CreateReleasedProductMaster, for the released product entity type.
        /// </summary>
        public override MSAxEntity CreateReleasedProduct(AxItem item)
        {
            MSAxEntity releasedProduct = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.ReleasedProduct);
            string unitId = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "UnitId");
            string defaultModelGroup = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventModelGroupItem");
            var defaultItemGroup = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventItemGroupItem");

            releasedProduct.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);
            releasedProduct.SetValue("ItemNumber", item.ItemId);
            releasedProduct.SetValue("ProductNumber", item.ItemId);
            releasedProduct.SetValue("SearchName", item.SearchName);
            releasedProduct.SetValue("DefaultOrderType", "Production");
            releasedProduct.SetValue("ProductionType", "BOM");
            releasedProduct.SetValue("InventoryUnitSymbol", unitId);
            releasedProduct.SetValue("PurchaseUnitSymbol", unitId);
            releasedProduct.SetValue("SalesUnitSymbol", unitId);
            releasedProduct.SetValue("ItemModelGroupId", defaultModelGroup);
            releasedProduct.SetValue("ProductGroupId", defaultItemGroup);

            return releasedProduct;
        }

        /// <summary>
        /// Builds an unsaved variant combination for the item in the context's company, using
        /// variantId as both product name and search name.
        /// </summary>
        public override MSAxEntity CreateInventDimCombination(AxItem item, string variantId, string configId)
        {
            MSAxEntity newInventDim = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.InventDimCombination);

            newInventDim.SetValue("ProductDescription", item.CrmProductDesc);
            newInventDim.SetValue("ProductName", variantId);
            newInventDim.SetValue("ProductSearchName", variantId);
            newInventDim.SetValue("ItemNumber", item.ItemId);
            newInventDim.SetValue("ProductMasterNumber", item.ItemId);
            // An empty configId argument falls back to the item's own ConfigId.
            newInventDim.SetValue("ProductConfigurationId", string.IsNullOrEmpty(configId) ? item.ConfigId : configId);
            newInventDim.SetValue("ProductColorId", item.Color);
            newInventDim.SetValue("ProductSizeId", item.Size);
            newInventDim.SetValue("ProductStyleId", item.Style);    
            newInventDim.SetValue("DataAreaId", _context.AxIdentifier.Company.Name);

            return newInventDim;
        }

        /// <summary>
        /// Copies the record id returned by a create result onto the entity. Reads the first
        /// KeyData entry of the first result element; when that value is not a whole number that
        /// fits a long, RecId is left unchanged. A null result does nothing.
        /// </summary>
        public override void ApplyRecIdFromResult(MSAxEntity entity, MSAxEntity result)
        {
            if (result != null)
            {
                // Assumes the result has at least one array element carrying at least one KeyData
                // entry; only the first key is used.
                var keyValue = result.ArrayValues[0].GetDynamicValueList("KeyData")[0].GetValue("Value").ToString();
                long recId;
                // TryParse avoids an exception for non-numeric key text, e.g. "5637144576" is
                // applied while "abc" is ignored.
                if (long.TryParse(keyValue, out recId))
                {
                    entity.SetValue("RecId", recId);
                }
            }
        }

        /// <summary>
        /// Returns true when a variant combination with this company, variant id and item already
        /// exists.
        /// </summary>
        public override bool ValidateInventDimCombination(string formattedVariantId, AxItem item)
        {
            // Key order is company, variant id, item id.
            MSAxEntity inventDim = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.InventDimCombination, new [] { _context.AxIdentifier.Company.Name, formattedVariantId, item.ItemId});

            return (inventDim != null);
        }

        /// <summary>
        /// Returns true when a product variant with this variant id and product master already
        /// exists.
        /// </summary>
        public override bool ValidateProductVariant(string formattedVariantId, AxItem item)
        {
            MSAxEntity productVariant = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.ProductVariant, new[] { formattedVariantId, item.ItemId });

            return (productVariant != null);
        }

        /// <summary>
        /// Builds an unsaved product variant named and described by the formatted variant id;
        /// ProductVariantNumber is set to ExpEmpty rather than left empty.
        /// </summary>
        public override MSAxEntity CreateProductVariant(AxItem item, string formattedVariantId, string configId)
        {
            // Search name prefers CrmProductDesc and falls back to SearchName when it is null or
            // empty.
            string productSearchName = !string.IsNullOrEmpty(item.CrmProductDesc) ? item.CrmProductDesc : item.SearchName;
            MSAxEntity newProductVariant = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.ProductVariant);
            
            newProductVariant.SetValue("ProductDescription", formattedVariantId);
            newProductVariant.SetValue("ProductName", formattedVariantId);
            newProductVariant.SetValue("ProductMasterNumber", item.ItemId);
            newProductVariant.SetValue("ProductSearchName", productSearchName);
            newProductVariant.SetValue("ProductVariantNumber", ExpEmpty);
            newProductVariant.SetValue("ProductConfigurationId", configId);
            newProductVariant.SetValue("ProductColorId", item.Color);
            newProductVariant.SetValue("ProductSizeId", item.Size);
            newProductVariant.SetValue("ProductStyleId", item.Style);

            return newProductVariant;
        }

        /// <summary>
        /// Returns true when the item already has this configuration value. The third key part is
        /// the config dimension table id, so the first call may post to the service to fetch it.
        /// </summary>
        public override bool ValidateMasterDimensionConfig(string itemId, string configId)
        {
            // The table id is turned into text because all key parts are strings.
            MSAxEntity masterConfig = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.MasterDimensionConfig, new []{ itemId, configId, GetConfigDimensionTableId().ToString()});

            return (masterConfig != null);
        }

        /// <summary>
        /// Builds an unsaved configuration value for the item's product master; the dimension table
        /// id is fetched through the context's bridge and is cached after the first lookup.
        /// </summary>
        public override MSAxEntity CreateMasterDimensionConfig(string configId, AxItem item)
        {
            MSAxEntity newMasterConfig = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.MasterDimensionConfig);

            newMasterConfig.SetValue("ConfigEcoResProductMaster_DisplayProductNumber", item.ItemId);
            // Goes through _context.AxDataBridge rather than this instance; both read the same
            // static AxCache value once it is set.
            newMasterConfig.SetValue("ConfigEcoResProductDimensionAttribute_DimensionTableId", _context.AxDataBridge.GetConfigDimensionTableId());
            newMasterConfig.SetValue("InstanceRelationType", (long)0);
            newMasterConfig.SetValue("EcoResConfiguration_Name", configId);

            return newMasterConfig;
        }

        /// <summary>
        /// The style, color and size pairs below follow one pattern: Validate returns true when an
        /// entity with (item, value) exists, Create builds an unsaved entity for the item's master
        /// with that value.
        /// </summary>
        public override bool ValidateMasterDimensionStyle(string itemId, string styleId)
        {
            MSAxEntity masterStyle = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.MasterDimensionStyle, new [] { itemId, styleId});

            return (masterStyle != null);
        }

        /// <summary>
        /// Uses item.Style, so the item must carry the style that ValidateMasterDimensionStyle was
        /// checked with.
        /// </summary>
        public override MSAxEntity CreateMasterDimensionStyle(AxItem item)
        {
            MSAxEntity newMasterStyle = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.MasterDimensionStyle);

            newMasterStyle.SetValue("ProductMasterNumber", item.ItemId);
            newMasterStyle.SetValue("ProductStyleId", item.Style);

            return newMasterStyle;
        }

        public override bool ValidateMasterDimensionColor(string itemId, string colorId)
        {
            MSAxEntity masterColor = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.MasterDimensionColor, new [] { itemId, colorId});

            return (masterColor != null);
        }

        public override MSAxEntity CreateMasterDimensionColor(AxItem item)
        {
            MSAxEntity newMasterColor = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.MasterDimensionColor);

            newMasterColor.SetValue("ProductMasterNumber", item.ItemId);
            newMasterColor.SetValue("ProductColorId", item.Color);

            return newMasterColor;
        }

        public override bool ValidateMasterDimensionSize(string itemId, string sizeId)
        {
            MSAxEntity masterSize = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.MasterDimensionSize, new []{ itemId, sizeId});

            return (masterSize != null);
        }

        public override MSAxEntity CreateMasterDimensionSize(AxItem item)
        {
            MSAxEntity newMasterSize = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.MasterDimensionSize);

            newMasterSize.SetValue("ProductMasterNumber", item.ItemId);
            newMasterSize.SetValue("ProductSizeId", item.Size);

            return newMasterSize;
        }

        /// <summary>
        /// Looks up a lean schedule group entry; null means none exists.
        /// </summary>
        public override MSAxEntity FindLeanScheduleItemGroupEntry(AxLeanScheduleItem leanScheduleItem)
        {
            // Key order is allocation key, schedule group, work cell, matching the fields set by
            // CreateLeanScheduleItemGroupSingle.
            string[] leanScheuleItemCompoundKey = new[] { leanScheduleItem.AllocationId, leanScheduleItem.ScheduleGroupName, leanScheduleItem.WorkCell };
            MSAxEntity groupEntryLean = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.LeanScheduleGroup, leanScheuleItemCompoundKey);
            return groupEntryLean;
        }

        /// <summary>
        /// Returns null when BOMId is missing or not a string.
        /// </summary>
        public override string GetBomIdFromBomVersion(MSAxEntity bomVersion)
        {
            return bomVersion.GetValue("BOMId") as string;
        }

        /// <summary>
        /// Reads back the five dimension fields written by AddInventDimToBomVersion; the site comes
        /// from ProductionSiteId.
        /// </summary>
        public override AxInventDim GetInventDimFromBomVersion(MSAxEntity bomVersion)
        {
            AxInventDim returnValue = new AxInventDim();
            returnValue.InventSiteId = bomVersion.GetValue("ProductionSiteId") as string;
            returnValue.InventColorId = bomVersion.GetValue("ProductColorId") as string;
            returnValue.InventSizeId = bomVersion.GetValue("ProductSizeId") as string;
            returnValue.InventStyleId = bomVersion.GetValue("ProductStyleId") as string;
            returnValue.ConfigId = bomVersion.GetValue("ProductConfigurationId") as string;
            return returnValue;
        }

        
        /// <summary>
        /// Route counterpart of GetInventDimFromBomVersion, reading the same five fields.
        /// </summary>
        public override AxInventDim GetInventDimFromRouteVersion(MSAxEntity routeVersion)
        {
            AxInventDim returnValue = new AxInventDim();
            returnValue.InventSiteId = routeVersion.GetValue("ProductionSiteId") as string;
            returnValue.InventColorId = routeVersion.GetValue("ProductColorId") as string;
            returnValue.InventSizeId = routeVersion.GetValue("ProductSizeId") as string;
            returnValue.InventStyleId = routeVersion.GetValue("ProductStyleId") as string;
            returnValue.ConfigId = routeVersion.GetValue("ProductConfigurationId") as string;
            return returnValue;
        }

        public override string GetRouteIdFromRouteVersion(MSAxEntity routeVersion)
        {
            return routeVersion.GetValue("RouteId") as string;
        }

        public override void ActivateBomVersionsFromCreationResult(List<DynamicEntity> bomResults)
        {
            //Obsolete
        }

        /// <summary>
        /// Activation goes through the custom RenlerioServices endpoint, not OData. An empty reply
        /// means success, and any reply text is taken as the error and thrown.
        /// </summary>
        public override void ActivateBomVersion(string bomId, string itemId, AxInventDim dimensions)
        {
            // The endpoint is resolved against the AX web service address held by the context's AX
            // identifier.
            string url = _context.AxIdentifier.GetWebServiceUrl("api/services/Renlerio/RenlerioServices/activateBOMVersion");
            // The body is a flat JSON object of seven string fields built by concatenation; a null
            // id or dimension becomes an empty string, e.g. a null color gives "colorId":"".
            string data = "{\"itemId\":\"" + itemId + "\",\"bomId\":\"" + bomId + "\",\"configId\":\"" + dimensions.ConfigId + "\",\"colorId\":\"" + dimensions.InventColorId + "\",\"sizeId\":\"" + dimensions.InventSizeId + "\",\"styleId\":\"" + dimensions.InventStyleId + "\",\"siteId\":\"" + dimensions.InventSiteId + "\"}";
            // Posted with the context's OAuth header; the reply text decides success.
            string results = JsonHttpClient.Post(url, data, _context.UsedOAuthHeader);
            if (!string.IsNullOrEmpty(results))
            {
                throw new ApplicationException("Could not activate Bom: " + results);
            }
        }

        public override void ActivateBomVersions(List<MSAxEntity> bomVersions)
        {
            //    not needed for ax7.  the way the bom is created activates
        }

        public override void ActivateRouteVersionsFromCreationResult(List<DynamicEntity> routeResults)
        {
            //Obsolete
        }

        public override void ActivateRouteVersions(List<MSAxEntity> routeVersions)
        {
            //    not needed for ax7.  the way the route is created activates
        }

        /// <summary>
        /// Route counterpart of ActivateBomVersion: an empty reply means success, and any reply
        /// text is thrown as the error.
        /// </summary>
        public override void ActivateRouteVersion(string routeId, string itemId, AxInventDim dimensions)
        {            
            string url = _context.AxIdentifier.GetWebServiceUrl("api/services/Renlerio/RenlerioServices/activateRouteVersion");
            // Same seven-field body as the BOM activation, with routeId in place of bomId.
            string data = "{\"itemId\":\"" + itemId + "\",\"routeId\":\"" + routeId + "\",\"configId\":\"" + dimensions.ConfigId + "\",\"colorId\":\"" + dimensions.InventColorId + "\",\"sizeId\":\"" + dimensions.InventSizeId + "\",\"styleId\":\"" + dimensions.InventStyleId + "\",\"siteId\":\"" + dimensions.InventSiteId + "\"}";
            string results = JsonHttpClient.Post(url, data, _context.UsedOAuthHeader);
            if (!string.IsNullOrEmpty(results))
            {
                throw new ApplicationException("Could not activate Route: " + results);
            }
        }

        /// <summary>
        /// Fetches the available roles from a custom service endpoint. The reply is a list of
        /// records separated by "|", each record "name,description" with both parts Base64 encoded
        /// UTF-8; the description is optional. Records with an empty name are skipped and the
        /// result is sorted by Name. Example: "n1,d1|n2" gives two roles, the second with an empty
        /// description.
        /// </summary>
        public override List<AxRole> GetRoles()
        {
            var url = _context.AxIdentifier.GetWebServiceUrl("api/services/Renlerio/RenlerioServices/getAvailableRoles");
            // Strips any leading and trailing double quotes, so a reply wrapped as a JSON string
            // literal is split on its raw content.
            var results = JsonHttpClient.Post(url, string.Empty, _context.UsedOAuthHeader).Trim(new[] { '"' });
            if (string.IsNullOrEmpty(results))
            {
                throw new ApplicationException("Unable to retrieve roles.");
            }

            try
            {
                // Each "|" record becomes a list of its comma-separated parts; only the first two
                // parts are used.
                IEnumerable<List<string>> roleCollection = results
                    .Split(new[] {'|'})
                    .ToList()
                    .Select(x => x.Split(new[] {','}).ToList());

                var roles = new List<AxRole>();
                foreach (var role in roleCollection)
                {
                    var name = decode(role[0]);
                    // A record whose name decodes to empty is skipped; a trailing "|" produces
                    // such a record.
                    if(string.IsNullOrEmpty(name)) continue;

                    var desc = string.Empty;
                    // A record with no comma has no description and keeps "".
                    if (role.Count > 1)
                    {
                        desc = decode(role[1]);
                    }

                    roles.Add(new AxRole(desc, name));
                }
                // Roles are ordered by Name using the default string comparer.
                return roles.OrderBy(role => role.Name).ToList();
            }
            catch (Exception e)
            {
                // Any failure, including a part that is not valid Base64, is wrapped with the same
                // message as the empty-reply case and the original exception kept as inner.
                throw new ApplicationException("Unable to retrieve roles.", e);
            }
        }

        /// <summary>
        /// Turns Base64 text into a UTF-8 string; invalid Base64 throws FormatException, which
        /// GetRoles wraps.
        /// </summary>
        public static string decode(string text)
        {
            var base64EncodedBytes = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Adds a sub-assembly as a line under the version's BOM table, numbered in the same
        /// sequence as component lines. The line type is PeggedSupply and the consumption site is
        /// the sub-assembly's own site.
        /// </summary>
        public override MSAxEntity AddSubAssemblyToBomVersion(AxAssembly subAssembly, AxAssembly parentAssembly, MSAxEntity bomVersion)
        {
            MSAxEntity newBom = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.Bom);

            MSAxEntity bomTable = bomVersion.RelatedEntities[0];
            bomTable.RelatedEntities.Add(newBom);
            newBom.SetValue("LineNumber", (decimal)bomTable.RelatedEntities.Count);
            newBom.SetValue("Quantity", subAssembly.Quantity);
            newBom.SetValue("ItemNumber", subAssembly.ItemId);
            newBom.SetValue("DataAreaId", Context.AxIdentifier.Company.Name);
            newBom.SetValue("ProductUnitSymbol",
                _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Bom, "UnitId"));
            newBom.SetValue("BOMId", bomTable.GetValue("BOMId"));
            // PeggedSupply is what distinguishes a sub-assembly line from the component lines
            // built by AddBomToBomVersion.
            newBom.SetValue("LineType", "PeggedSupply");
            // Unlike component lines, the site comes from the sub-assembly, not from company Bom
            // defaults; AddInventDimToSubAssembly may overwrite it.
            newBom.SetValue("ConsumptionSiteId", subAssembly.SiteId);
            return newBom;
        }

        /// <summary>
        /// Writes a sub-assembly line's dimensions. Site and config are always written, even when
        /// null, while color, size and style are written only when non-empty.
        /// </summary>
        public override DynamicEntity AddInventDimToSubAssembly(AxAssembly subAssembly, AxInventDim inventDim, DynamicEntity bom)
        {
            // This overwrites the ConsumptionSiteId set in AddSubAssemblyToBomVersion with the
            // dimension's site.
            bom.SetValue("ConsumptionSiteId", inventDim.InventSiteId);
            bom.SetValue("ProductConfigurationId", inventDim.ConfigId);
            if (!string.IsNullOrEmpty(inventDim.InventColorId))
            {
                bom.SetValue("ProductColorId", inventDim.InventColorId);
            }
            if (!string.IsNullOrEmpty(inventDim.InventSizeId))
            {
                bom.SetValue("ProductSizeId", inventDim.InventSizeId);
            }
            if (!string.IsNullOrEmpty(inventDim.InventStyleId))
            {
                bom.SetValue("ProductStyleId", inventDim.InventStyleId);
            }
            return bom;
        }

        /// <summary>
        /// Attaches the single BOM table to a version; AddBomToBomVersion and
        /// AddSubAssemblyToBomVersion then read it from position 0. An empty existing header id
        /// becomes ExpEmpty.
        /// </summary>
        public override MSAxEntity AddBomTableToBomVersion(MSAxEntity bomVersion, AxAssembly assembly)
        {
            MSAxEntity bom = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.BomTable);

            bomVersion.RelatedEntities.Add(bom);
            // Child lines copy this BOMId, so they carry ExpEmpty until
            // ApplyBomIdToBomVersionsFromResults sets the saved id.
            bom.SetValue("BOMId", string.IsNullOrEmpty(assembly.ExistingBomHeaderId) ? ExpEmpty : assembly.ExistingBomHeaderId);
            bom.SetValue("BOMName", assembly.Name);
            bom.SetValue("DataAreaId", Context.AxIdentifier.Company.Name);
            bom.SetValue("ProductionSiteId", assembly.SiteId);
            // Approval fields follow ApproveBoms, the same switch CreateBomVersion uses.
            if (_context.CompanySettings.ApproveBoms)
            {
                bom.SetValue("IsApproved", "Yes");
                bom.SetValue("ApproverPersonnelNumber", _context.HcmWorkerId);
            }

            return bom;
        }

        private void ClearRecIds(object property)
        {
        }

        /// <summary>
        /// Returns the config dimension table id, fetched once from a custom endpoint and then
        /// served from the static AxCache for all bridges.
        /// </summary>
        public override int GetConfigDimensionTableId()
        {
            // Zero marks "not fetched yet", so a service reply of 0 would be fetched again on
            // every call.
            if (AxCache.ConfigDimensionTableId == 0)
            {
                var url = _context.AxIdentifier.GetWebServiceUrl("api/services/Renlerio/RenlerioServices/getConfigDimensionTableId");
                string data = string.Empty;
                var results = JsonHttpClient.Post(url, data, _context.UsedOAuthHeader);
                int configDimensionTableId;
                // The reply must parse as an int; otherwise the raw reply text is put into the
                // exception message.
                if (!int.TryParse(results, out configDimensionTableId))
                {
                    throw new Exception("Error occurred when retrieving config dimension table id : " + results + " ");
                }
                // Stored in shared static state so later calls, including those through other
                // bridge instances, skip the HTTP round trip.
                AxCache.ConfigDimensionTableId = configDimensionTableId;
            }
            return AxCache.ConfigDimensionTableId;
        }
        /// <summary>
        /// Marks the delivery address properties of a line as Modified so they are sent on save.
        /// Without a parent all sixteen are marked. With a parent, each property that is null or an
        /// empty string on the entity takes the parent's value, and all sixteen are marked
        /// Modified.
        /// </summary>
        public static void SetDeliveryPropertiesModified(MSAxEntity entity, MSAxEntity parentEntity)
        {
            // The sixteen delivery address property names handled as one set.
            var list = new[]
            {
                "DeliveryAddressName",
                "DeliveryAddressCity",
                "DeliveryAddressCountryRegionId",
                "DeliveryAddressCountyId",
                "DeliveryAddressDescription",
                "DeliveryAddressDistrictName",
                "DeliveryAddressDunsNumber",
                "DeliveryAddressLatitude",
                "DeliveryAddressLocationId",
                "DeliveryAddressLongitude",
                "DeliveryAddressPostBox",
                "DeliveryAddressStateId",
                "DeliveryAddressStreet",
                "DeliveryAddressStreetNumber",
                "DeliveryAddressTimeZone",
                "DeliveryAddressZipCode"
            };
            // Quotation lines pass null here, which marks the whole set without copying any
            // values.
            if (parentEntity == null)
            {
                entity.SetPropertiesState(list, DynamicPropertyState.Modified);
            }
            else
            {
                foreach (var name in list)
                {
                    // A value counts as missing when it is null or an empty string; non-string
                    // values such as coordinates are missing only when null.
                    if (entity.GetProperty(name).Value == null || entity.GetProperty(name).Value is string && string.IsNullOrEmpty(entity.GetProperty(name).Value.ToString()))
                    {
                        entity.GetProperty(name).Value = parentEntity.GetProperty(name).Value;
                        // Marks the whole set, not just the copied property, whenever at least one
                        // value is copied. Example: only the city is empty and the parent has a
                        // city, so the city is copied and all sixteen become Modified; with
                        // nothing missing, no states change.
                        entity.SetPropertiesState(list, DynamicPropertyState.Modified);
                    }
                }
            }
        }
    }
}
