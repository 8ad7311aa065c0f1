/*
 * Implements the AX 2009 side of the data bridge: it builds and edits the dynamic entities for
 * sales lines, quotation lines, BOM and route versions, lean schedule entries, products and
 * dimension records, and reads or writes rows through the Exp configuration, BOM-config and query
 * services. Each service call opens a proxy from Ax2009ProxyGenerator using the AxIdentifier and
 * credentials of the shared IDynamicServiceContext, so Context must be assigned before any such
 * call. Entity builders mostly start from AxProxiesManager.GetDefaultEntityInstance and fill
 * fields by name, taking defaults and approval flags from the context's company settings.
 * GetConfigXml stores the found record's RecId and document hash on the context, and
 * SaveConfigurationXml relies on those to pick create or update.
 */
using Renlerio.Core.Utility;
using Renlerio.MSAx.Core.Ax2012RenlerioServices;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renlerio.MSAx.Core.Entities;
using Renlerio.Common;

namespace Renlerio.MSAx.Core.Sdk.Ax2009
{
    /// <summary>
    /// Line property names are fixed in the constructor from the entity type. The element types
    /// derived from them are looked up by reflection on first use and cached in the fields below.
    /// </summary>
    public class Ax2009DataBridge : AxDataBridge
    {
        /// <summary>
        /// Caches filled lazily by the three type properties. Once set they are returned without
        /// re-reading SalesEntityType, so a later change to SalesEntityType does not reach them.
        /// </summary>
        private Type _lineItemEntityType;
        private Type _lineNoteEntityCollectionType;
        private Type _lineNoteEntityType;
        /// <summary>
        /// Names of the array properties that hold lines on the sales entity and notes on a line.
        /// They stay null when the constructor receives a null identifier, and the type properties
        /// then throw ArgumentException.
        /// </summary>
        private string _lineItemPropertyName;
        private string _lineNotePropertyName;
        /// <summary>
        /// Shared per-call context: every service proxy, company default, worker id and line
        /// counter below is read from it; it is set through Context.
        /// </summary>
        private IDynamicServiceContext _context;
        /// <summary>
        /// Receives the DiagTiming measurements that wrap the service round trips.
        /// </summary>
        private Common.Diagnostics.DiagLog _diagLog = new Common.Diagnostics.DiagLog();
        private AxEntityIdentifier _entityIdentifier;

        public Ax2009DataBridge(AxEntityIdentifier entityIdentifier)
        {
            _entityIdentifier = entityIdentifier;
            if (entityIdentifier != null)
            {
                // Quotation kinds read their lines from SalesQuotationLine and all other kinds
                // from SalesLine; both use DocuRefLine for line notes. For example a
                // ProjectApprovedSalesQuotation gets SalesQuotationLine, while a SalesOrder or any
                // unlisted kind gets SalesLine.
                switch (entityIdentifier.Type)
                {
                    case MSAxConfigurableType.SalesQuotation:
                    case MSAxConfigurableType.ProjectQuotation:
                    case MSAxConfigurableType.ApprovedSalesQuotation:
                    case MSAxConfigurableType.ProjectApprovedSalesQuotation:
                        _lineItemPropertyName = "SalesQuotationLine";
                        _lineNotePropertyName = "DocuRefLine";
                        break;
                    default:
                        _lineItemPropertyName = "SalesLine";
                        _lineNotePropertyName = "DocuRefLine";
                        break;
                }
            }
        }

        /// <summary>
        /// A non-empty configId is returned unchanged with no service call. Otherwise the query
        /// service's CreateConfigIfNotExist is called with the empty or null value it received, and
        /// an empty reply is raised as ArgumentException, since AX then produced no number from its
        /// configuration sequence.
        /// </summary>
        public override string CreateConfigHeader(string configId)
        {
            if (!string.IsNullOrEmpty(configId))
            {
                return configId;
            }
            else
            {
                // The call context is read only to tag the timing entry with its MessageId.
                CallContext ctx = _context.GetCallContext();

                using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "Ax2009DataBridge::CreateConfigHeader ServiceType:Exp_ConfigHeaderServiceClient MessageId: " + ctx.MessageId))
                {
                    using (var queryService = Ax2009ProxyGenerator.GenerateExpQueryServiceProxy(_context.AxIdentifier, _context.GetCredentials()))
                    {
                        // The proxy is opened explicitly before the call and disposed by the using
                        // block once the reply is checked, including when the exception is thrown.
                        queryService.Open();
                        var addData = queryService.CreateConfigIfNotExist(configId);
                        if (string.IsNullOrEmpty(addData))
                        {
                            throw new ArgumentException("Could not generate a new config id from Configuration number sequence in AX. Please ensure that \"Manual\" is not checked on the sequence or provide a config id.");
                        }
                        else
                        {
                            return addData;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must be set to the sales header entity type before LineItemEntityType is first read,
        /// since that lookup reflects over it and caches the result.
        /// </summary>
        public override Type SalesEntityType { get; set; }

        public override string LineItemPropertyName
        {
            get { return _lineItemPropertyName; }
        }

        public override string LineNotePropertyName
        {
            get { return _lineNotePropertyName; }
        }

        public override Type LineItemEntityType
        {
            get
            {
                if (_lineItemEntityType != null)
                {
                    return _lineItemEntityType;
                }
                if (string.IsNullOrEmpty(_lineItemPropertyName))
                {
                    throw new ArgumentException("LineItemPropertyName was not specified, cannot get LineItem Type");
                }
                // The line property is an array on the header type, and its element type is the
                // line entity type; for a sales order, a SalesLine property of type X[] yields X.
                // GetProperty returns null for a name the type lacks, so a missing name ends in a
                // NullReferenceException here.
                _lineItemEntityType = SalesEntityType.GetProperty(_lineItemPropertyName).PropertyType.GetElementType();
                return _lineItemEntityType;
            }
        }

        /// <summary>
        /// Returns the declared type of the notes property on the line type, that is the array
        /// type, whereas LineNoteEntityType returns its element type; UpdateNotes receives both.
        /// </summary>
        public override Type LineNoteEntityCollectionType
        {
            get
            {
                if (_lineNoteEntityCollectionType != null)
                {
                    return _lineNoteEntityCollectionType;
                }
                if (string.IsNullOrEmpty(_lineNotePropertyName))
                {
                    throw new ArgumentException("LineNotePropertyName was not specified, cannot get LineItemNotes Type");
                }
                _lineNoteEntityCollectionType = LineItemEntityType.GetProperty(_lineNotePropertyName).PropertyType;
                return _lineNoteEntityCollectionType;
            }
        }

        public override Type LineNoteEntityType
        {
            get
            {
                if (_lineNoteEntityType != null)
                {
                    return _lineNoteEntityType;
                }
                if (string.IsNullOrEmpty(_lineNotePropertyName))
                {
                    throw new ArgumentException("LineNotePropertyName was not specified, cannot get LineItemNotes Type");
                }
                // Same lookup as the collection type but unwrapped with GetElementType. Both go
                // through LineItemEntityType and so share its precondition on SalesEntityType.
                _lineNoteEntityType = LineItemEntityType.GetProperty(_lineNotePropertyName).PropertyType.GetElementType();
                return _lineNoteEntityType;
            }
        }

        /// <summary>
        /// Finds a stored BOM/route configuration matching a hash, a type, an item and, when given,
        /// a config id, then picks the first returned row whose stored XML equals xml by AreEqual.
        /// The hash narrows the search and the XML compare settles it, so rows sharing a hash but
        /// holding other XML are passed over. Returns null when nothing matches.
        /// </summary>
        public override ExpBomConfigTableResult GetExpBomRouteConfig(string hash, string xml, string type, string configId, string itemId)
        {
            using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "Ax2009DataBridge::GetExpBomRouteConfig ServiceType:Exp_BomConfigServiceClient"))
            {
                using (var service = Ax2009ProxyGenerator.GenerateBomConfigProxy(_context.AxIdentifier, _context.GetCredentials()))
                {
                    var queryCriteria = new Ax2009Exp_BomConfigService.QueryCriteria();
                    var criteriaElements = new List<Ax2009Exp_BomConfigService.CriteriaElement>();

                    // Logged at diagnostic level 1; the XML itself is left out of the message.
                    Common.Utility.Log.WriteDiagIf(1, string.Format("Hash: {0}, Type: {1}, ConfigId: {2}, ItemId: {3}", hash, type, configId, itemId));

                    var criteriaElement1 = new Ax2009Exp_BomConfigService.CriteriaElement();
                    criteriaElement1.DataSourceName = "Exp_BomConfigurationTable";
                    criteriaElement1.FieldName = "ExpBomRouteHash";
                    criteriaElement1.Operator = Ax2009Exp_BomConfigService.Operator.Equal;
                    criteriaElement1.Value1 = hash;
                    criteriaElements.Add(criteriaElement1);

                    var criteriaElement2 = new Ax2009Exp_BomConfigService.CriteriaElement();
                    criteriaElement2.DataSourceName = "Exp_BomConfigurationTable";
                    criteriaElement2.FieldName = "ExpBomRouteType";
                    criteriaElement2.Operator = Ax2009Exp_BomConfigService.Operator.Equal;
                    criteriaElement2.Value1 = type;
                    criteriaElements.Add(criteriaElement2);

                    // An empty configId adds no criterion, so rows with any config id for this
                    // hash, type and item become candidates.
                    if (!string.IsNullOrEmpty(configId))
                    {
                        var criteriaElement3 = new Ax2009Exp_BomConfigService.CriteriaElement();
                        criteriaElement3.DataSourceName = "Exp_BomConfigurationTable";
                        criteriaElement3.FieldName = "ConfigId";
                        criteriaElement3.Operator = Ax2009Exp_BomConfigService.Operator.Equal;
                        criteriaElement3.Value1 = configId;
                        criteriaElements.Add(criteriaElement3);
                    }

                    var criteriaElement4 = new Ax2009Exp_BomConfigService.CriteriaElement();
                    criteriaElement4.DataSourceName = "Exp_BomConfigurationTable";
                    criteriaElement4.FieldName = "ItemId";
                    criteriaElement4.Operator = Ax2009Exp_BomConfigService.Operator.Equal;
                    criteriaElement4.Value1 = itemId;
                    criteriaElements.Add(criteriaElement4);

                    // All criteria share one data source and use Equal, and they are sent together
                    // as one query.
                    queryCriteria.CriteriaElement = criteriaElements.ToArray();

                    var addData = service.find(queryCriteria);

                    // A null or empty result array falls through to the null return at the end.
                    if (addData.Exp_BomConfigurationTable != null
                        && addData.Exp_BomConfigurationTable.Length > 0)
                    {
                        foreach (var item in addData.Exp_BomConfigurationTable)
                        {
                            // Rows are compared in the order the service returns them; the first
                            // equal XML wins and the rest are not examined.
                            if (item.ExpBomRouteXml.AreEqual(xml))
                            {
                                return new ExpBomConfigTableResult
                                {
                                    ConfigId = item.ConfigId,
                                    ExpBomRouteHash = item.ExpBomRouteHash,
                                    ExpBomRouteType = item.ExpBomRouteType,
                                    ExpBomRouteXml = item.ExpBomRouteXml,
                                    InventDimId = item.InventDimId,
                                    ItemId = item.ItemId,
                                    RecId = item.RecId,
                                    RefRecId = item.RefRecId
                                };
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates one Exp_BomConfigurationTable row holding the hash, the XML and the item and
        /// dimension references, so a later GetExpBomRouteConfig with the same hash, type, item and
        /// XML can find it. The service reply is not read.
        /// </summary>
        public override void CreateBomConfigTableReference(string configHash, string configXml, string type, string refRecId, string configId,
            string inventDimId,
            string itemId)
        {
            using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "Ax2009DataBridge::CreateBomConfigTableReference ServiceType: Exp_BomConfigServiceClient"))
            {
                using (var bomConfigService = Ax2009ProxyGenerator.GenerateBomConfigProxy(_context.AxIdentifier, _context.GetCredentials()))
                {
                    var entity = new Ax2009Exp_BomConfigService.AxdExp_BomConfig();
                    var record = new Ax2009Exp_BomConfigService.AxdEntity_Exp_BomConfigurationTable();
                    record.RefRecId = refRecId;
                    record.ExpBomRouteHash = configHash;
                    record.ExpBomRouteXml = configXml;
                    record.ExpBomRouteType = type;
                    record.ConfigId = configId;
                    record.InventDimId = inventDimId;
                    record.ItemId = itemId;
                    entity.Exp_BomConfigurationTable = new Ax2009Exp_BomConfigService.AxdEntity_Exp_BomConfigurationTable[] { record };
                    bomConfigService.create(entity);
                }
            }
        }

        /// <summary>
        /// Asks the query service for the active BOM version of the item under the context's
        /// company and the assembly's config, color, size and site. A null ConfigId is sent as an
        /// empty string; an empty or null reply gives null instead of a BomVersionInfo.
        /// </summary>
        public override BomVersionInfo GetBomVersionInfoByDimensions(AxAssembly assemblyItem)
        {
            var ctx = _context.GetCallContext();

            using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "Ax2009DataBridge::GetBomVersionInfoByDimensions ServiceType: Exp_ItemValidationService MessageId: " + ctx.MessageId))
            {
                using (var service = Ax2009ProxyGenerator.GenerateExpQueryServiceProxy(_context.AxIdentifier, _context.GetCredentials()))
                {
                    var bomId = service.getActiveBomVersionForItem(assemblyItem.ItemId, ctx.Company, assemblyItem.ConfigId ?? string.Empty, assemblyItem.Color, assemblyItem.Size, assemblyItem.SiteId);
                    if (!string.IsNullOrEmpty(bomId))
                    {
                        return new BomVersionInfo { BomId = bomId };
                    }
                }
            }
            return null;
        }

        public override string GetRouteVersionByDimensions(AxAssembly assemblyItem)
        {
            // NOT supported in Ax2009
            return null;
        }

        public override string GetInventDimByBomId(string bomId, AxAssembly assemblyItem)
        {
            return null;
        }

        /// <summary>
        /// Maps an entity kind to the proxy definition used to generate its dynamic proxy.
        /// Quotation kinds share one definition, as do order kinds, product kinds and BOM kinds.
        /// Route, style, variant and lean schedule kinds get null; Undefined and any kind not
        /// listed, such as the two OperationsActivity kinds, throw.
        /// </summary>
        private AxDynamicProxyDef getProxyDefByMSAxConfigurableType(MSAxConfigurableType objectType)
        {
            switch (objectType)
            {
                case MSAxConfigurableType.Undefined:
                    throw new InvalidOperationException("Cannot create proxies for unknown object types.");

                case MSAxConfigurableType.SalesQuotation:
                case MSAxConfigurableType.ProjectQuotation:
                case MSAxConfigurableType.ApprovedSalesQuotation:
                case MSAxConfigurableType.ProjectApprovedSalesQuotation:
                    return new SalesQuotationProxyDef();

                case MSAxConfigurableType.SalesOrder:
                case MSAxConfigurableType.ProjectOrder:
                    return new SalesOrderProxyDef();

                case MSAxConfigurableType.Product:
                case MSAxConfigurableType.ReleasedProduct:
                case MSAxConfigurableType.ProductDefinition:
                case MSAxConfigurableType.ProductMaster:
                case MSAxConfigurableType.ReleasedProductMaster:
                    return new InventTableProxyDef();

                case MSAxConfigurableType.InventDimCombination:
                    return new InventDimCombinationProxy();

                case MSAxConfigurableType.MasterDimensionConfig:
                    return new MasterDimensionConfigProxyDef();

                case MSAxConfigurableType.MasterDimensionColor:
                    return new MasterDimensionColorProxyDef();

                case MSAxConfigurableType.MasterDimensionSize:
                    return new MasterDimensionSizeProxyDef();

                case MSAxConfigurableType.BillOfMaterials:
                case MSAxConfigurableType.BillOfMaterialsVersion:
                case MSAxConfigurableType.BillOfMaterialsTable:
                    return new BomProxyDef();

                case MSAxConfigurableType.Route:
                case MSAxConfigurableType.RouteVersion:
                case MSAxConfigurableType.RouteTable:
                case MSAxConfigurableType.MasterDimensionStyle:
                case MSAxConfigurableType.ProductVariant:
                case MSAxConfigurableType.LeanScheduleItemGroup:
                case MSAxConfigurableType.LeanScheduleItemSingle:
                    return null;

                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// With precached proxyInfo the assembly is loaded from its bytes and endpoint over a
        /// NetTcp binding; without it a proxy is built over Http. Either way only the generated
        /// assembly is returned, and an omitted objectType means SalesOrder.
        /// </summary>
        public override Assembly GetDynamicProxyAssembly(PreCachedProxyInfo proxyInfo, MSAxConfigurableType objectType = MSAxConfigurableType.SalesOrder)
        {
            if (proxyInfo != null)
            {
                return new Ax2009DynamicProxy(
                        _context.AxIdentifier,
                        _context.GetCredentials(),
                        proxyInfo.AssemblyBytes,
                        proxyInfo.AssemblyEndpointAddress,
                        DynamicProxyBindingType.NetTcp,
                        getProxyDefByMSAxConfigurableType(objectType)
                    ).DynamicProxyAssembly;
            }
            else
            {
                return new Ax2009DynamicProxy(
                    _context.AxIdentifier,
                    _context.GetCredentials(),
                    DynamicProxyBindingType.Http,
                    getProxyDefByMSAxConfigurableType(objectType)
                ).DynamicProxyAssembly;
            }
        }

        /// <summary>
        /// Returns the proxy object itself, built anew on each call over an Http binding.
        /// </summary>
        public override IAxProxy CreateIAxProxy(MSAxConfigurableType objectType, PreCachedProxyInfo proxyInfo)
        {
            return new Ax2009DynamicProxy(
                     _context.AxIdentifier,
                     _context.GetCredentials(),
                     DynamicProxyBindingType.Http,
                     getProxyDefByMSAxConfigurableType(objectType)
                 );
        }
        /// <summary>
        /// Builds an Http proxy for the kind only to return its generation results.
        /// </summary>
        public override ProxyGenerationResults GetProxyGenerationResults(MSAxConfigurableType objectType)
        {
            return new Ax2009DynamicProxy(
                    _context.AxIdentifier,
                    _context.GetCredentials(),
                    DynamicProxyBindingType.Http,
                    getProxyDefByMSAxConfigurableType(objectType)
                ).GetProxyGenerationResults();
        }

        /// <summary>
        /// Checks the dynamic proxy cache for the AX service that backs each kind under the
        /// DynamicAx2009Proxy name, e.g. ItemService.svc for any product kind. Kinds with no AX
        /// 2009 service here report true without any lookup; Undefined and unlisted kinds throw.
        /// </summary>
        public override bool IsProxyCached(MSAxConfigurableType objectType)
        {
            switch (objectType)
            {
                case MSAxConfigurableType.Undefined:
                    throw new InvalidOperationException("Cannot cache proxies for unknown object types.");

                case MSAxConfigurableType.SalesQuotation:
                case MSAxConfigurableType.ProjectQuotation:
                case MSAxConfigurableType.ApprovedSalesQuotation:
                case MSAxConfigurableType.ProjectApprovedSalesQuotation:
                    return DynamicProxyBase<IAx2009ExtensionProxy>.IsProxyCached(_context.AxIdentifier, "ExpSalesQuotationService.svc", "DynamicAx2009Proxy");

                case MSAxConfigurableType.SalesOrder:
                case MSAxConfigurableType.ProjectOrder:
                    return DynamicProxyBase<IAx2009ExtensionProxy>.IsProxyCached(_context.AxIdentifier, "SalesOrderService.svc", "DynamicAx2009Proxy");

                case MSAxConfigurableType.Product:
                case MSAxConfigurableType.ReleasedProduct:
                case MSAxConfigurableType.ProductDefinition:
                case MSAxConfigurableType.ProductMaster:
                case MSAxConfigurableType.ReleasedProductMaster:
                    return DynamicProxyBase<IAx2009ExtensionProxy>.IsProxyCached(_context.AxIdentifier, "ItemService.svc", "DynamicAx2009Proxy");

                case MSAxConfigurableType.InventDimCombination:
                    return DynamicProxyBase<IAx2009ExtensionProxy>.IsProxyCached(_context.AxIdentifier, "InventDimCombinationService.svc", "DynamicAx2009Proxy");

                case MSAxConfigurableType.MasterDimensionConfig:
                    return DynamicProxyBase<IAx2009ExtensionProxy>.IsProxyCached(_context.AxIdentifier, "ConfigTableService.svc", "DynamicAx2009Proxy");

                case MSAxConfigurableType.MasterDimensionColor:
                    return DynamicProxyBase<IAx2009ExtensionProxy>.IsProxyCached(_context.AxIdentifier, "InventColorService.svc", "DynamicAx2009Proxy");

                case MSAxConfigurableType.MasterDimensionSize:
                    return DynamicProxyBase<IAx2009ExtensionProxy>.IsProxyCached(_context.AxIdentifier, "InventSizeService.svc", "DynamicAx2009Proxy");

                case MSAxConfigurableType.BillOfMaterials:
                case MSAxConfigurableType.BillOfMaterialsVersion:
                case MSAxConfigurableType.BillOfMaterialsTable:
                    return DynamicProxyBase<IAx2009ExtensionProxy>.IsProxyCached(_context.AxIdentifier, "BillsOfMaterialsService.svc", "DynamicAx2009Proxy");

                case MSAxConfigurableType.Route:
                case MSAxConfigurableType.RouteVersion:
                case MSAxConfigurableType.RouteTable:
                case MSAxConfigurableType.MasterDimensionStyle:
                case MSAxConfigurableType.ProductVariant:
                case MSAxConfigurableType.LeanScheduleItemGroup:
                case MSAxConfigurableType.LeanScheduleItemSingle:
                case MSAxConfigurableType.OperationsActivityChild:
                case MSAxConfigurableType.OperationsActivityParent:
                    return true;

                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// Writes the configuration XML for the context's entity id and type to
        /// Exp_ConfigurationTable, creating the row when none is known and updating it otherwise.
        /// </summary>
        public override void SaveConfigurationXml(string xmlConfiguration, SaveType saveType)
        {
            using (var configService = Ax2009ProxyGenerator.GenerateConfigurationProxy(_context.AxIdentifier, _context.GetCredentials()))
            {

            // Reading first refreshes ExpConfigRecId and ExpConfigDocumentHash on the context from
            // AX; the branch below chooses create or update from that RecId and sends that hash.
            var currentConfigXml = GetConfigXml();
            // The message is passed as a lambda, so it is built only when WriteDiagIf invokes it.
            Common.Utility.Log.WriteDiagIf(3,
                () => string.Format("Saving configuration xml to AX (type={0}, id={1})", (int)_context.EntityIdentifier.Type, _context.EntityIdentifier.Id), "Saving Configuration");

            var entity = new Ax2009Exp_ConfigurationService.AxdExp_Configuration();
            var record = new Ax2009Exp_ConfigurationService.AxdEntity_Exp_ConfigurationTable();
            record.ConfigId = _context.EntityIdentifier.Id;
            record.ConfigType = _context.EntityIdentifier.Type.ToString();
            record.ConfigXml = xmlConfiguration;
            // When compression is enabled the Base64 output replaces the raw XML; on any result
            // other than Success the raw XML stays. GetConfigXml tells the two forms apart by
            // testing for Base64.
            if (AxSettings.CompressConfigXmlEnabled)
            {
                string compressedConfigXml;
                var resultCompression = Common.Utility.CompressionUtil.CompressToBase64(xmlConfiguration, out compressedConfigXml);
                if (resultCompression == Common.Utility.CompressionResult.Success)
                {
                    record.ConfigXml = compressedConfigXml;
                }
            }
            entity.Exp_ConfigurationTable = new Ax2009Exp_ConfigurationService.AxdEntity_Exp_ConfigurationTable[]
            {
                record
            };

            // A null RecId means GetConfigXml found no row for this id and type, so a new row is
            // created and the RecId key field of the reply is parsed and kept. The reply must
            // carry that key with a value that parses as Int64, or Int64.Parse throws.
            if(_context.ExpConfigRecId == null)
            {
                var result = configService.create(entity);
                _context.ExpConfigRecId = Int64.Parse(result[0].KeyData.FirstOrDefault(k => k.Field.AreEqual("RecId"))?.Value);
            }
            else
            {
                // The update is addressed by three key fields, RecId, ConfigId and ConfigType,
                // taken from the context and from the record built above.
                var keyData = new Ax2009Exp_ConfigurationService.EntityKey();
                var recIdKey = new Ax2009Exp_ConfigurationService.KeyField();
                recIdKey.Field = "RecId";
                recIdKey.Value = _context.ExpConfigRecId.ToString();
                var configIdKey = new Ax2009Exp_ConfigurationService.KeyField();
                configIdKey.Field = "ConfigId";
                configIdKey.Value = record.ConfigId;
                var configTypeKey = new Ax2009Exp_ConfigurationService.KeyField();
                configTypeKey.Field = "ConfigType";
                configTypeKey.Value = record.ConfigType;
                keyData.KeyData = new Ax2009Exp_ConfigurationService.KeyField[] { recIdKey, configIdKey, configTypeKey };
                // The hash comes from the GetConfigXml call at the start of this method.
                entity.Exp_ConfigurationTable[0]._DocumentHash = _context.ExpConfigDocumentHash;
                var keys = new Ax2009Exp_ConfigurationService.EntityKey[] { keyData };
                configService.update(keys, entity);
                _context.ExpConfigRecId = entity.Exp_ConfigurationTable[0].RecId;
            }
            }
        }

        /// <summary>
        /// Must be assigned before any member that calls a service or reads company settings, as
        /// those dereference the context.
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

        #region Sales (Line & Header) Modifications

        /// <summary>
        /// Reads the Exp_recordid value that the line builders below store; as yields null when the
        /// stored value is not a string.
        /// </summary>
        public override string GetSalesLineExpRecordId(DynamicEntity salesLine)
        {
            return salesLine.Properties["Exp_recordid"] as string;
        }

        /// <summary>
        /// Exp_linenumber holds the context's AxLineItemId written at build time; as int? yields
        /// null for a value of another type.
        /// </summary>
        public override int? GetSalesLineExpConfigLine(DynamicEntity salesLine)
        {
            return salesLine.Properties["Exp_linenumber"] as int?;
        }

        public override string GetSalesLineExpNestedLineNumber(DynamicEntity salesLine)
        {
            return salesLine.Properties["Exp_nestedlinenumber"] as string;
        }
        
        /// <summary>
        /// Builds the line entity for a configured sales line. With no existing line, or one whose
        /// ItemId differs from the requested item, the result is a fresh default line marked
        /// create; with the same item the existing line is reused and marked update along with its
        /// child lists. Price, quantity, unit, line number and record ids are written next,
        /// dimensions are applied when any of config, color, style or size is set, and notes are
        /// merged last.
        /// </summary>
        public override MSAxEntity CreateOrUpdateSalesLine(AxSalesLine salesLine)
        {
            // A new line starts from a default instance of the reflected line type, so the
            // property names written below exist on it.
            var newLine = new MSAxEntity(Context.EntityIdentifier.GetLineType());
            newLine.PopulateDynamicEntityFromObject(Activator.CreateInstance(LineItemEntityType));
            newLine.SetValue("action", "create", true);

            if (salesLine.ExistingLine != null)
            {
                // E.g. existing ItemId "A" and requested "B": the comparison fails and the fresh
                // line is kept, so AX receives a new line for B. ExistingLine must hold an ItemId
                // here, since ToString is called on it.
                if (!salesLine.ItemId.AreEqual(salesLine.ExistingLine.Properties["ItemId"].ToString()))
                {
                    // RecId is nulled and marked unspecified on the fresh line, and each child
                    // record has RecIdSpecified cleared, so none of them carries a record id.
                    newLine.Properties["RecId"] = null;
                    newLine.Properties["RecIdSpecified"] = false;

                    ClearRecIds(newLine.Properties["InventDim"]);
                    ClearRecIds(newLine.Properties["DocuRefLine"]);
                    ClearRecIds(newLine.Properties["MarkupTransLine"]);
                    // LineCarrierAddr exists on some line types only, hence the Contains check
                    // here and in the update branch.
                    if (newLine.Properties.Contains("LineCarrierAddr"))
                        ClearRecIds(newLine.Properties["LineCarrierAddr"]);
                }
                else
                {
                    // The same item keeps the existing line object, so every write below changes
                    // it in place.
                    newLine = salesLine.ExistingLine;
                    newLine.SetValue("action", "update", true);
                    newLine.GetDynamicValueList("InventDim").SetAction("update");
                    newLine.GetDynamicValueList("DocuRefLine").SetAction("update");
                    newLine.GetDynamicValueList("MarkupTransLine").SetAction("update");
                    if (newLine.Properties.Contains("LineCarrierAddr"))
                        newLine.GetDynamicValueList("LineCarrierAddr").SetAction("update");
                }
            }

            // An empty requested ItemId leaves whatever ItemId the line already had.
            if (!string.IsNullOrEmpty(salesLine.ItemId))
            {
                newLine.Properties["ItemId"] = salesLine.ItemId;
            }

            newLine.Properties["SalesPrice"] = salesLine.Price;
            newLine.Properties["SalesPriceSpecified"] = true;
            newLine.Properties["SalesQty"] = salesLine.Quantity;
            // The Specified flag is set only where the line type defines it.
            if (newLine.Properties.Contains("SalesQtySpecified"))
                newLine.Properties["SalesQtySpecified"] = true;
            // An empty UOM falls back to the company default unit for products.
            newLine.Properties["SalesUnit"] = string.IsNullOrEmpty(salesLine.UOM) ? _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "UnitId") : salesLine.UOM;
            // LineAmount is marked unspecified so the line amount is not sent with the line.
            newLine.Properties["LineAmountSpecified"] = false;
            // The line number comes from the context's AxLineItemId, not from the incoming line.
            newLine.Properties["Exp_linenumber"] = _context.AxLineItemId;
            newLine.Properties["Exp_linenumberSpecified"] = true;
            newLine.Properties["Exp_recordid"] = salesLine.Rid;
            newLine.Properties["Exp_nestedlinenumber"] = salesLine.NestedLineNo;

            // The site comes from the line's own ConfigSiteId, or else from the company default
            // for sales orders.
            var siteId = !string.IsNullOrEmpty(salesLine.ConfigSiteId) ? salesLine.ConfigSiteId :
                _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.SalesOrder, "InventSiteId");

            // A site alone does not trigger dimension writing; at least one of config, color,
            // style or size must be present. E.g. color "RED" with no config still writes the site
            // and the color.
            if (!string.IsNullOrEmpty(salesLine.ConfigId) || !string.IsNullOrEmpty(salesLine.Color) || !string.IsNullOrEmpty(salesLine.Style) || !string.IsNullOrEmpty(salesLine.Size))
            {
                ApplyInventDimToSalesLine(newLine, salesLine.ConfigId, siteId, salesLine.Color, salesLine.Style, salesLine.Size);
                // The first InventDim record then takes the line's action, create or update.
                newLine.GetDynamicValueFromList("InventDim", 0).SetValue("action", newLine.GetValue("action"), true);
            }

            // Notes are merged against the existing line, if any, using both note types, the note
            // property name and the current line number.
            if (!string.IsNullOrEmpty(salesLine.Notes))
            {
                Common.Utility.Log.WriteDiagIf(1,
                    () => "Updating DocuRef. Notes Value: " + salesLine.Notes);
                newLine.UpdateNotes(salesLine.ExistingLine, LineNoteEntityCollectionType, LineNoteEntityType, _lineNotePropertyName, salesLine.Notes, _context.AxLineItemId);
                Common.Utility.Log.WriteDiagIf(1, "Done Updating DocuRef.");
            }
            return newLine;
        }

        /// <summary>
        /// Sales quotation lines are built exactly as sales order lines; the line property name
        /// chosen in the constructor decides which type is instantiated.
        /// </summary>
        public override MSAxEntity CreateOrUpdateQuotationLine(AxSalesLine salesLine)
        {
            return CreateOrUpdateSalesLine(salesLine);
        }

        /// <summary>
        /// Builds a project quotation line. An existing line is reused and marked update whatever
        /// its item, without touching its child lists; otherwise a fresh default line marked create
        /// is used. The item comes from AXProjQuote_Item, the account type is fixed to Project with
        /// the project transaction type and category, and no dimensions or nested line number are
        /// written.
        /// </summary>
        public override MSAxEntity CreateOrUpdateProjectQuotationLine(AxSalesLine salesLine)
        {
            var newLine = new MSAxEntity(Context.EntityIdentifier.GetLineType());
            newLine.PopulateDynamicEntityFromObject(Activator.CreateInstance(LineItemEntityType));
            newLine.SetValue("action", "create", true);

            if (salesLine.ExistingLine != null)
            {
                newLine = salesLine.ExistingLine;
                newLine.SetValue("action", "update", true);
            }

            newLine.Properties["ItemId"] = salesLine.AXProjQuote_Item;
            newLine.Properties["SalesPrice"] = salesLine.Price;
            newLine.Properties["SalesPriceSpecified"] = true;
            newLine.Properties["SalesQty"] = salesLine.Quantity;
            if (newLine.Properties.Contains("SalesQtySpecified"))
                newLine.Properties["SalesQtySpecified"] = true;
            // Same unit fallback as for sales lines: an empty UOM takes the company default
            // product unit.
            newLine.Properties["SalesUnit"] = string.IsNullOrEmpty(salesLine.UOM) ? _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "UnitId") : salesLine.UOM;
            newLine.Properties["AccountType"] = "Project";
            newLine.Properties["AccountTypeSpecified"] = true;
            newLine.Properties["ProjTransType"] = salesLine.AXProjQuote_TransType;
            newLine.Properties["ProjTransTypeSpecified"] = true;
            newLine.Properties["ProjCategoryId"] = salesLine.AXProjQuote_Category;
            newLine.Properties["Exp_linenumber"] = _context.AxLineItemId;
            newLine.Properties["Exp_linenumberSpecified"] = true;

            newLine.Properties["Exp_recordid"] = salesLine.Rid;

            if (!string.IsNullOrEmpty(salesLine.Notes))
            {
                Common.Utility.Log.WriteDiagIf(1,
                    () => "Updating DocuRef. Notes Value: " + salesLine.Notes);
                newLine.UpdateNotes(salesLine.ExistingLine, LineNoteEntityCollectionType, LineNoteEntityType, _lineNotePropertyName, salesLine.Notes, _context.AxLineItemId);
                Common.Utility.Log.WriteDiagIf(1, "Done Updating DocuRef.");
            }
            return newLine;
        }

        /// <summary>
        /// When every argument is empty the line is left unchanged. Otherwise the first InventDim
        /// record is reused, or one is added, and config, site, color and size are written to it;
        /// the style argument has no field written here. Afterwards both the dimension's
        /// inventDimId and the line's InventDimId are set to null.
        /// </summary>
        public override void ApplyInventDimToSalesLine(DynamicEntity salesLine, string configId, string siteId, string color, string style, string size)
        {
            if (string.IsNullOrEmpty(configId) && string.IsNullOrEmpty(siteId) && string.IsNullOrEmpty(color) && string.IsNullOrEmpty(style) && string.IsNullOrEmpty(size))
            {
            }
            else
            {
                var inventDims = salesLine.GetDynamicValueList("InventDim");
                DynamicEntity newOrExistingInventDim = null;
                if (inventDims != null && inventDims.Count > 0)
                {
                    newOrExistingInventDim = inventDims[0];
                }
                else
                {
                    newOrExistingInventDim = salesLine.AddDynamicValueToList("InventDim");
                }

                newOrExistingInventDim.SetValue("action", newOrExistingInventDim.GetValue("action"), true);
                newOrExistingInventDim.SetValue("configId", configId, true);
                newOrExistingInventDim.SetValue("InventSiteId", siteId, true);
                newOrExistingInventDim.SetValue("InventColorId", color, true);
                newOrExistingInventDim.SetValue("InventSizeId", size, true);

                newOrExistingInventDim.SetValue("inventDimId", null, true);
                salesLine.SetValue("InventDimId", null, true);
            }
        }

        #endregion Sales (Line & Header) Modifications

        #region Assemblies

        public override void ApplyRouteIdToSalesLine(DynamicEntity salesLine, string routeVersionId)
        {
            // Writes the route version id straight into the line's ItemRouteId property.
            salesLine.Properties["ItemRouteId"] = routeVersionId;
        }

        public override void ApplyBomIdToSalesLine(DynamicEntity salesLine, string bomVersionId)
        {
            // Writes the BOM version id straight into the line's ItemBOMId property.
            salesLine.Properties["ItemBOMId"] = bomVersionId;
        }

        /// <summary>
        /// Starts a BOM version from the default BillOfMaterialsVersion instance. BOMId is the
        /// existing header id when there is one, else the literal "ExpEmpty", and Name is the item
        /// id. Approval fields are set only when the company settings ask to approve BOMs, with the
        /// context's HcmWorkerId as approver.
        /// </summary>
        public override MSAxEntity CreateBomVersion(AxAssembly assembly)
        {
            var bomVersion = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.BillOfMaterialsVersion);

            bomVersion.SetValue("BOMId",
                   !string.IsNullOrEmpty(assembly.ExistingBomHeaderId)
                       ? assembly.ExistingBomHeaderId
                       : "ExpEmpty", true);
            bomVersion.SetValue("ItemId", assembly.ItemId, true);
            bomVersion.SetValue("Name", assembly.ItemId, true);
            
            if (_context.CompanySettings.ApproveBoms)
            {
                bomVersion.SetValue("Approved", "Yes", true);
                bomVersion.SetValue("ApprovedBy", _context.HcmWorkerId, true);
            }
            
            return bomVersion;
        }

        /// <summary>
        /// Adds a new InventDim record to the version with an empty configId and the site, and
        /// writes color, size and style only when they are non-empty, so empty values are not
        /// stored at all.
        /// </summary>
        public override DynamicEntity AddInventDimToBomVersion(AxInventDim inventDim, MSAxEntity bomVersion)
        {
            var inventDimDynamicEntity = bomVersion.AddDynamicValueToList("InventDim");
            inventDimDynamicEntity.SetValue("configId", string.Empty, true);
            inventDimDynamicEntity.SetValue("InventSiteId", inventDim.InventSiteId, true);
            if (!string.IsNullOrEmpty(inventDim.InventColorId))
                inventDimDynamicEntity.SetValue("InventColorId", inventDim.InventColorId, true);
            if (!string.IsNullOrEmpty(inventDim.InventSizeId))
                inventDimDynamicEntity.SetValue("InventSizeId", inventDim.InventSizeId, true);
            if (!string.IsNullOrEmpty(inventDim.InventStyleId))
                inventDimDynamicEntity.SetValue("InventStyleId", inventDim.InventStyleId, true);
            return inventDimDynamicEntity;
        }

        /// <summary>
        /// Adds a component line under the first BOMTable of the version, so
        /// AddBomTableToBomVersion must have run first; with an empty BOMTable list the index
        /// fails. The component inherits the table's BOMId, the company default BOM unit and the
        /// component quantity.
        /// </summary>
        public override MSAxEntity AddBomToBomVersion(AxBom component, MSAxEntity bomVersion)
        {
            var bomTable = bomVersion.GetMSAxDynamicValueList("BOMTable")[0];
            var newBomEntity = bomTable.AddMSAxDynamicValueToList("BOM", MSAxConfigurableType.BillOfMaterials);
            newBomEntity.SetValue("BOMId", bomTable.GetValue("BOMId"), true);
            newBomEntity.SetValue("ItemId", component.ItemId, true);
            newBomEntity.SetValue("UnitId", _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.BillOfMaterials, "UnitId"), true);
            newBomEntity.SetValue("BOMQty", component.Quantity, true);

            // Notes are split by AxSettings.NoteDelimiter into name and note pairs, each stored as
            // an external Note document reference with config line id 0.
            if (!string.IsNullOrEmpty(component.Notes))
            {
                var noteList = ExpDocuRef.Parse(component.Notes, AxSettings.NoteDelimiter);
                foreach (var d in noteList)
                {
                    var noteLineItem = newBomEntity.AddDynamicValueToList("DocuRefLine");

                    noteLineItem.SetValue("Name", d.Name, true);
                    noteLineItem.SetValue("Notes", d.Note, true);
                    noteLineItem.SetValue("Restriction", "External", true);
                    noteLineItem.SetValue("ExpConfigLineId", 0, true);
                    noteLineItem.SetValue("TypeId", "Note", true);
                }
            }

            return newBomEntity;
        }

        /// <summary>
        /// Starts a route version the way CreateBomVersion starts a BOM version, with the existing
        /// route header id or "ExpEmpty". When routes are approved it is also marked active with
        /// ActiveSpecified set.
        /// </summary>
        public override MSAxEntity CreateRouteVersion(AxAssembly assembly)
        {
            var routeVersion = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.RouteVersion);

            routeVersion.SetValue("RouteId",
                    !string.IsNullOrEmpty(assembly.ExistingRouteHeaderId)
                        ? assembly.ExistingRouteHeaderId
                        : "ExpEmpty", true);
            
            routeVersion.SetValue("Name", assembly.Name, true);
            routeVersion.SetValue("ItemId", assembly.ItemId, true);
            
            if (_context.CompanySettings.ApproveRoutes)
            {
                routeVersion.SetValue("Approved", "Yes", true);
                routeVersion.SetValue("ApprovedBy", _context.HcmWorkerId, true);
                routeVersion.SetValue("Active", "Yes", true);
                routeVersion.SetValue("ActiveSpecified", true, true);
            }

            return routeVersion;
        }

        /// <summary>
        /// Same dimension rules as AddInventDimToBomVersion: empty configId, the site as given, and
        /// color, size and style only when non-empty.
        /// </summary>
        public override DynamicEntity AddInventDimToRouteVersion(AxInventDim inventDim, MSAxEntity routeVersion)
        {
            var inventDimDynamicEntity = routeVersion.AddDynamicValueToList("InventDim");
            inventDimDynamicEntity.SetValue("configId", string.Empty, true);
            inventDimDynamicEntity.SetValue("InventSiteId", inventDim.InventSiteId, true);
            if (!string.IsNullOrEmpty(inventDim.InventColorId))
                inventDimDynamicEntity.SetValue("InventColorId", inventDim.InventColorId, true);
            if (!string.IsNullOrEmpty(inventDim.InventSizeId))
                inventDimDynamicEntity.SetValue("InventSizeId", inventDim.InventSizeId, true);
            if (!string.IsNullOrEmpty(inventDim.InventStyleId))
                inventDimDynamicEntity.SetValue("InventStyleId", inventDim.InventStyleId, true);
            return inventDimDynamicEntity;
        }

        /// <summary>
        /// Adds a RouteTable that copies RouteId and Name from the version, so CreateRouteVersion's
        /// values must be in place first; approval follows the same company setting as the version.
        /// </summary>
        public override DynamicEntity AddRouteTableToRouteVersion(MSAxEntity routeVersion, AxAssembly assembly)
        {
            var routeTable = routeVersion.AddMSAxDynamicValueToList("RouteTable", MSAxConfigurableType.RouteTable);
            routeTable.SetValue("RouteId", routeVersion.GetValue("RouteId"), true);
            routeTable.SetValue("Name", routeVersion.GetValue("Name"), true);
            if (_context.CompanySettings.ApproveRoutes)
            {
                routeTable.SetValue("Approved", "Yes", true);
                routeTable.SetValue("ApprovedBy", _context.HcmWorkerId, true);
            }
            return routeTable;
        }

        /// <summary>
        /// Removes every RouteTable; AddRouteToRouteVersion then needs AddRouteTableToRouteVersion
        /// again before it can find table 0.
        /// </summary>
        public override void ClearRouteTableFromRouteVersion(MSAxEntity routeVersion)
        {
            var routeTables = routeVersion.GetDynamicValueList("RouteTable");
            routeTables.Clear();
        }

        /// <summary>
        /// Adds an operation under the first RouteTable with an empty RouteId plus the operation id
        /// and number; notes become document references as for BOM lines.
        /// </summary>
        public override MSAxEntity AddRouteToRouteVersion(AxRoute axRoute, MSAxEntity routeVersion)
        {
            var routeTable = routeVersion.GetMSAxDynamicValueList("RouteTable")[0];
            var newRoute = routeTable.AddMSAxDynamicValueToList("Route", MSAxConfigurableType.Route);
            newRoute.SetValue("RouteId", string.Empty, true);
            newRoute.SetValue("OprId", axRoute.OperationId, true);
            newRoute.SetValue("OprNum", axRoute.OperationNum, true);
            if (!string.IsNullOrEmpty(axRoute.Notes))
            {
                var noteList = ExpDocuRef.Parse(axRoute.Notes, AxSettings.NoteDelimiter);
                foreach (var d in noteList)
                {
                    var noteLineItem = newRoute.AddDynamicValueToList("DocuRefLine");

                    noteLineItem.SetValue("Name", d.Name, true);
                    noteLineItem.SetValue("Notes", d.Note, true);
                    noteLineItem.SetValue("Restriction", "External", true);
                    noteLineItem.SetValue("ExpConfigLineId", 0, true);
                    noteLineItem.SetValue("TypeId", "Note", true);
                }
            }
            return newRoute;
        }

        public override MSAxEntity AddRoutePropertiesToRoute(AxRoute axRoute, MSAxEntity route)
        {
            // NOT supported in Ax2009
            return null;
        }

        public override MSAxEntity AddRouteResourceRequirementToRouteProperties(AxRoute axRoute, MSAxEntity route, MSAxEntity routeProps)
        {
            // NOT supported in Ax2009
            return null;
        }

        #region ASSEMBLY TREE METHODS

        /// <summary>
        /// The four accessors below return the child lists of saved or converted entities by their
        /// AX property names for walking the assembly tree: versions hold tables, and tables hold
        /// BOM or Route lines.
        /// </summary>
        public override IEnumerable<DynamicEntity> GetBomTablesFromBomVersion(MSAxEntity savedBomVersion)
        {
            return savedBomVersion.GetDynamicValueList("BOMTable");
        }

        public override IEnumerable<DynamicEntity> GetBomsFromBomTable(MSAxEntity convertedBomTable)
        {
            return convertedBomTable.GetDynamicValueList("BOM");
        }

        public override IEnumerable<DynamicEntity> GetRouteTablesFromRouteVersion(MSAxEntity savedRouteVersion)
        {
            return savedRouteVersion.GetDynamicValueList("RouteTable");
        }

        public override IEnumerable<DynamicEntity> GetRoutesFromRouteTable(MSAxEntity convertedRouteTable)
        {
            return convertedRouteTable.GetDynamicValueList("Route");
        }
        #endregion

        #endregion Assemblies

        #region Lean Scheduling (Using BOM UOM For More Accurate Results)

        /// <summary>
        /// Looks up a single-item lean schedule entry by five keys in this order: schedule group,
        /// work cell, dimension id, item id and config id. GetEntity receives them positionally, so
        /// the order carries their meaning.
        /// </summary>
        public override MSAxEntity FindLeanScheduleItemSingleEntry(Entities.AxLeanScheduleItem leanScheduleItem)
        {
            var keys = new[] { leanScheduleItem.ScheduleGroupName, leanScheduleItem.WorkCell, leanScheduleItem.InventDimId, leanScheduleItem.ItemId, leanScheduleItem.ConfigId };
            var results = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.LeanScheduleItemSingle, keys);
            return results;
        }

        /// <summary>
        /// A known InventDimId is used directly; without one an InventDim record is added with the
        /// config id and an empty site. One GroupItem of type Item carries the throughput ratio and
        /// a new ScheduleGroup sub-entity with the group name and work cell.
        /// </summary>
        public override MSAxEntity CreateLeanScheduleItemEntrySingle(AxLeanScheduleItem leanScheduleItem)
        {
            var singleEntry = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.LeanScheduleItemSingle);

            if (!string.IsNullOrEmpty(leanScheduleItem.InventDimId))
            {
                singleEntry.SetValue(
                   "InventDimId",
                   leanScheduleItem.InventDimId, true);
            }
            else
            {
                var inventDim = singleEntry.AddDynamicValueToList("InventDim");
                inventDim.SetValue("configId", leanScheduleItem.ConfigId, true);
                inventDim.SetValue("InventSiteId", string.Empty, true);
            }
            singleEntry.SetValue(
                    "ItemId",
                    leanScheduleItem.ItemId, true);
            var groupEntry = singleEntry.AddDynamicValueToList("GroupItem");
            groupEntry.SetValue("ThroughputRatio", leanScheduleItem.ThroughputRatio, true);
            groupEntry.SetValue("EntryType", "Item", true);

            // The ScheduleGroup value is created empty first so that GetDynamicValue has an entity
            // to fill.
            groupEntry.MakeValueEmptyInstance("ScheduleGroup");
            var scheduleGroupEntity = groupEntry.GetDynamicValue("ScheduleGroup");
            scheduleGroupEntity.SetValue("Name", leanScheduleItem.ScheduleGroupName, true);
            scheduleGroupEntity.SetValue("WorkCell_WrkCtrId", leanScheduleItem.WorkCell, true);

            return singleEntry;
        }

        public override decimal GetLeanScheduleItemGroupEntryTroughput(MSAxEntity entryGroup)
        {
            // Reads the ratio from GroupItem 0. The cast unboxes, so the stored value must be a
            // boxed decimal; a boxed value of another numeric type throws InvalidCastException.
            decimal throughput = (decimal)entryGroup.GetDynamicValueFromList("GroupItem", 0).GetValue("ThroughputRatio");
            return throughput;
        }

        public override void SetLeanScheduleItemGroupEntryThroughput(MSAxEntity entryGroup, decimal throughputRatio)
        {
            entryGroup.GetDynamicValueFromList("GroupItem", 0).SetValue("ThroughputRatio", throughputRatio, true);
        }

        /// <summary>
        /// Group entries are keyed by AllocationId instead of item and dimensions, and their
        /// GroupItem has EntryType Group; the schedule group is built as for single entries.
        /// </summary>
        public override MSAxEntity CreateLeanScheduleItemGroupSingle(AxLeanScheduleItem leanScheduleItem)
        {
            var singleEntry = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.LeanScheduleItemGroup);
            singleEntry.SetValue(
                "AllocationId",
                leanScheduleItem.AllocationId, true);

            var groupEntry = singleEntry.AddDynamicValueToList("GroupItem");
            groupEntry.SetValue("ThroughputRatio", leanScheduleItem.ThroughputRatio, true);
            groupEntry.SetValue("EntryType", "Group", true);

            groupEntry.MakeValueEmptyInstance("ScheduleGroup");
            var scheduleGroupEntity = groupEntry.GetDynamicValue("ScheduleGroup");
            scheduleGroupEntity.SetValue("Name", leanScheduleItem.ScheduleGroupName, true);
            scheduleGroupEntity.SetValue("WorkCell_WrkCtrId", leanScheduleItem.WorkCell, true);

            return singleEntry;
        }

        public override decimal GetLeanScheduleItemSingleEntryTroughput(MSAxEntity entrySingle)
        {
            // Same unboxing rule as the group read: GroupItem 0 must hold a boxed decimal.
            decimal throughput = (decimal)entrySingle.GetDynamicValueFromList("GroupItem", 0).GetValue("ThroughputRatio");
            return throughput;
        }

        public override void SetLeanScheduleItemSingleEntryThroughput(MSAxEntity entrySingle, decimal throughputRatio)
        {
            entrySingle.GetDynamicValueFromList("GroupItem", 0).SetValue("ThroughputRatio", throughputRatio, true);
        }

        #endregion Lean Scheduling (Using BOM UOM For More Accurate Results)

        /// <summary>
        /// Builds a product master with ItemType BOM, no automatic dimension combinations, zero
        /// cost price and the company default dimension group.
        /// </summary>
        public override MSAxEntity CreateProductMaster(AxItem item)
        {
            var product = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.ProductMaster);
            var productDimensionGroup = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "ProductDimensionGroup");

            product.SetValue("ItemType", "BOM", true);
            product.SetValue("ItemDimCombinationAutoCreate", "No", true);
            product.SetValue("ItemDimCostPrice", 0, true);
            product.SetValue("DimGroupId", productDimensionGroup, true);
            return product;
        }

        public override MSAxEntity CreateProduct(AxItem item)
        {
            // A plain product is the master with ItemType switched to Item; every other field is
            // shared.
            var product = CreateProductMaster(item);
            product.SetValue("ItemType", "Item", true);
            return product;
        }

        /// <summary>
        /// Like CreateProductMaster, but also sets ItemId and the company default item and model
        /// groups.
        /// </summary>
        public override MSAxEntity CreateReleasedProductMaster(AxItem item)
        {
            var product = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.ReleasedProductMaster);
            var productDimensionGroup = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "ProductDimensionGroup");
            var modelGroupItem = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventModelGroupItem");
            var itemGroupItem = _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventItemGroupItem");

            product.SetValue("ItemId", item.ItemId, true);
            product.SetValue("ItemType", "BOM", true);
            product.SetValue("DimGroupId", productDimensionGroup, true);
            product.SetValue("ItemGroupId", itemGroupItem, true);
            product.SetValue("ModelGroupId", modelGroupItem, true);
            product.SetValue("ItemDimCombinationAutoCreate", "No", true);
            product.SetValue("ItemDimCostPrice", 0, true);
            return product;
        }

        public override MSAxEntity CreateReleasedProduct(AxItem item)
        {
            var product = CreateReleasedProductMaster(item);
            product.SetValue("ItemType", "Item", true);
            return product;
        }

        public override MSAxEntity CreateInventDimCombination(AxItem item, string variantId, string configId)
        {
            var entity = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.InventDimCombination);

            // The item's own ConfigId wins over the configId argument. Name joins item, config,
            // color and size with " : ", e.g. item "CHAIR", config "C1", color "RED" and size "L"
            // give "CHAIR : C1 : RED : L".
            var newConfigId = string.IsNullOrEmpty(item.ConfigId) ? configId : item.ConfigId;
            entity.SetValue("ItemId", item.ItemId, true);
            entity.SetValue("ConfigId", newConfigId, true);
            entity.SetValue("InventColorId", item.Color, true);
            entity.SetValue("InventSizeId", item.Size, true);
            entity.SetValue("Name", item.ItemId + " : " + newConfigId + " : " + item.Color + " : " + item.Size, true);

            return entity;
        }

        /// <summary>
        /// Takes the key value from KeyData 0 of the first array value in the result and writes it
        /// as RecId only if it parses as a long, e.g. "5637144577" becomes 5637144577. A null
        /// result or a non-numeric value leaves the entity unchanged.
        /// </summary>
        public override void ApplyRecIdFromResult(MSAxEntity entity, MSAxEntity result)
        {
            if (result != null)
            {
                var keyValue = result.ArrayValues[0].GetDynamicValueList("KeyData")[0].GetValue("Value").ToString();
                long longValue = 0;
                if (long.TryParse(keyValue, out longValue))
                {
                    entity.SetValue("RecId", longValue, true);
                }
            }
        }

        public override bool ValidateInventDimCombination(string formattedVariantId, AxItem item)
        {
            using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "Ax2009DataBridge::ValidateInventDimCombination " + item.ItemId + " : " + item.ConfigId + " : " + item.Color + " : " + item.Size))
            {
                // A combination exists when GetEntity finds one for config, color, size and item
                // in that key order; the timing label lists the same values item first.
                var combination = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.InventDimCombination, item.ConfigId, item.Color, item.Size, item.ItemId);
                return combination != null;
            }
        }

        public override bool ValidateProductVariant(string formattedVariantId, AxItem item)
        {
            // Variants are not handled here: validation reports true and CreateProductVariant
            // returns null.
            return true;
        }

        public override MSAxEntity CreateProductVariant(AxItem item, string formattedVariantId, string configId)
        {
            return null;
        }

        public override bool ValidateMasterDimensionConfig(string itemId, string configId)
        {
            using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "Ax2009DataBridge::ValidateMasterDimensionConfig " + itemId + " : " + configId))
            {
                // Existence check with the config id first and the item id second.
                var entity = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.MasterDimensionConfig, configId, itemId);
                return entity != null;
            }
        }

        /// <summary>
        /// Builds a config record for the item with the given config id; nothing is sent to AX
        /// here.
        /// </summary>
        public override MSAxEntity CreateMasterDimensionConfig(string configId, AxItem item)
        {
            var entity = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.MasterDimensionConfig);

            entity.SetValue("ItemId", item.ItemId, true);
            entity.SetValue("ConfigId", configId, true);

            return entity;
        }

        public override bool ValidateMasterDimensionStyle(string itemId, string styleId)
        {
            // NOT supported in Ax2009
            return false;
        }

        public override MSAxEntity CreateMasterDimensionStyle(AxItem item)
        {
            // NOT supported in Ax2009
            return null;
        }

        public override bool ValidateMasterDimensionColor(string itemId, string colorId)
        {
            using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "Ax2009DataBridge::ValidateMasterDimensionColor " + itemId + " : " + colorId))
            {
                // Existence check with the color id first and the item id second.
                var entity = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.MasterDimensionColor, colorId, itemId);
                return entity != null;
            }
        }

        public override MSAxEntity CreateMasterDimensionColor(AxItem item)
        {
            var entity = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.MasterDimensionColor);

            entity.SetValue("ItemId", item.ItemId, true);
            entity.SetValue("InventColorId", item.Color, true);

            return entity;
        }

        public override bool ValidateMasterDimensionSize(string itemId, string sizeId)
        {
            using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "Ax2009DataBridge::ValidateMasterDimensionSize " + itemId + " : " + sizeId))
            {
                // Existence check with the size id first and the item id second.
                var entity = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.MasterDimensionSize, sizeId, itemId);
                return entity != null;
            }
        }

        public override MSAxEntity CreateMasterDimensionSize(AxItem item)
        {
            var entity = AxProxiesManager.GetDefaultEntityInstance(_context, MSAxConfigurableType.MasterDimensionSize);

            entity.SetValue("ItemId", item.ItemId, true);
            entity.SetValue("InventSizeId", item.Size, true);

            return entity;
        }

        /// <summary>
        /// Loads the configuration XML stored for the context's entity id and type. On a hit it
        /// records the row's RecId and document hash on the context for SaveConfigurationXml,
        /// decompresses Base64 content, and returns the text, or an empty string when it is null. A
        /// miss logs and returns an empty string, leaving the context's RecId as it was.
        /// </summary>
        public override string GetConfigXml()
        {
            string result = null;
            using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "Ax2009DataBridge::GetConfigXml ServiceType:Exp_ConfigurationService MessageId: "))
            {
                using (var configService = Ax2009ProxyGenerator.GenerateConfigurationProxy(_context.AxIdentifier, _context.GetCredentials()))
                {
                configService.Open();
                var queryCriteria = new Ax2009Exp_ConfigurationService.QueryCriteria();
                var criteriaElement = new Ax2009Exp_ConfigurationService.CriteriaElement();
                criteriaElement.DataSourceName = "Exp_ConfigurationTable";
                criteriaElement.FieldName = "ConfigId";
                criteriaElement.Operator = Ax2009Exp_ConfigurationService.Operator.Equal;
                criteriaElement.Value1 = _context.EntityIdentifier.Id;

                var criteriaElement2 = new Ax2009Exp_ConfigurationService.CriteriaElement();
                criteriaElement2.DataSourceName = "Exp_ConfigurationTable";
                criteriaElement2.FieldName = "ConfigType";
                criteriaElement2.Operator = Ax2009Exp_ConfigurationService.Operator.Equal;
                criteriaElement2.Value1 = _context.EntityIdentifier.Type.ToString();

                queryCriteria.CriteriaElement = new Ax2009Exp_ConfigurationService.CriteriaElement[]{
                    criteriaElement,
                    criteriaElement2
                };

                // Only the first returned row is read.
                var results = configService.find(queryCriteria);
			
                if (results != null && results.Exp_ConfigurationTable != null)
                {
                    Common.Utility.Log.WriteDiagIf(3, "Found configuration for Type:" + _context.EntityIdentifier.Type.ToString() + ", ConfigId:" + _context.EntityIdentifier.Id);
                    // These two values are what SaveConfigurationXml uses to choose and address
                    // its update.
                    _context.ExpConfigRecId = results.Exp_ConfigurationTable[0].RecId;
					_context.ExpConfigDocumentHash = results.Exp_ConfigurationTable[0]._DocumentHash;
                    result = results.Exp_ConfigurationTable[0].ConfigXml;

                    if (!string.IsNullOrEmpty(result))
                    {
                        // Plain XML starts with '<', which is outside the Base64 alphabet, so it
                        // fails the test, while text written with compression passes it and is
                        // decompressed in place.
                        if (result.IsBase64())
                        {
                            Common.Utility.CompressionUtil.DecompressFromBase64(result, out result);
                        }
                    }
                    // A row whose ConfigXml is null yields an empty string, the same as a miss.
                    return result ?? string.Empty;
                }

                Common.Utility.Log.WriteDiagIf(3, "Could not find configuration for Type:" + _context.EntityIdentifier.Type.ToString() + ", ConfigId:" + _context.EntityIdentifier.Id);
                return string.Empty;
                }
            }
        }

        public override MSAxEntity FindLeanScheduleItemGroupEntry(AxLeanScheduleItem leanScheduleItem)
        {
            // Group entries are found by schedule group, work cell and allocation id, in that
            // order.
            var keys = new[] { leanScheduleItem.ScheduleGroupName, leanScheduleItem.WorkCell, leanScheduleItem.AllocationId };
            var results = AxProxiesManager.GetEntity(_context, MSAxConfigurableType.LeanScheduleItemGroup, keys);
            return results;
        }

        public override string GetBomIdFromBomVersion(MSAxEntity bomVersion)
        {
            return bomVersion.GetValue("BOMId") as string;
        }

        /// <summary>
        /// InventDimId comes from the version itself and the other values from its first InventDim
        /// record; style is not read.
        /// </summary>
        public override AxInventDim GetInventDimFromBomVersion(MSAxEntity bomVersion)
        {
            var inventDim = new AxInventDim();
            var inventDimTableEntry = bomVersion.GetDynamicValueFromList("InventDim", 0);
            inventDim.InventDimId = bomVersion.GetValue("InventDimId") as string;
            inventDim.InventSiteId = inventDimTableEntry.GetValue("InventSiteId") as string;
            inventDim.InventColorId = inventDimTableEntry.GetValue("InventColorId") as string;
            inventDim.InventSizeId = inventDimTableEntry.GetValue("InventSizeId") as string;
            inventDim.ConfigId = inventDimTableEntry.GetValue("configId") as string;
            return inventDim;
        }

        /// <summary>
        /// Same reads as for a BOM version: InventDimId from the route version, the rest from
        /// InventDim record 0, and no style.
        /// </summary>
        public override AxInventDim GetInventDimFromRouteVersion(MSAxEntity routeVersion)
        {
            var inventDim = new AxInventDim();
            var inventDimTableEntry = routeVersion.GetDynamicValueFromList("InventDim", 0);
            inventDim.InventDimId = routeVersion.GetValue("InventDimId") as string;
            inventDim.InventSiteId = inventDimTableEntry.GetValue("InventSiteId") as string;
            inventDim.InventColorId = inventDimTableEntry.GetValue("InventColorId") as string;
            inventDim.InventSizeId = inventDimTableEntry.GetValue("InventSizeId") as string;
            inventDim.ConfigId = inventDimTableEntry.GetValue("configId") as string;
            return inventDim;
        }

        public override string GetRouteIdFromRouteVersion(MSAxEntity routeVersion)
        {
            return routeVersion.GetValue("RouteId") as string;
        }

        public override List<AxRole> GetRoles()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Activates every BOM version whose RecId appears in the creation results, over one opened
        /// query service connection. Within each result's KeyData only fields named RecId are used;
        /// an empty value is skipped and any other value must parse as a long.
        /// </summary>
        public override void ActivateBomVersionsFromCreationResult(List<DynamicEntity> bomResults)
        {
            using (var queryService = Ax2009ProxyGenerator.GenerateExpQueryServiceProxy(_context.AxIdentifier, _context.GetCredentials()))
            {
                queryService.Open();
                foreach (var result in bomResults)
                {
                    var keyData = result.GetDynamicValueList("KeyData");
                    foreach (var entityKey in keyData)
                    {
                        if ((entityKey.GetValue("Field") as string).AreEqual("RecId"))
                        {
                            var bomRecId = entityKey.GetValue("Value") as string;

                            if (!string.IsNullOrEmpty(bomRecId))
                            {
                                using (var timing = new Common.Diagnostics.DiagTiming(_diagLog, "SalesLineBomRouteWorker::ActivateBoms ServiceType: ExpQueryService.ActivateBomVersion"))
                                {
                                    // One activation call per RecId found, each timed separately.
                                    queryService.activateBomVersion(long.Parse(bomRecId));   
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void ActivateBomVersion(string bomId, string itemId, AxInventDim dimensions)
        {
            // Not supported in Ax2009
        }

        public override void ActivateBomVersions(List<MSAxEntity> bomVersions)
        {
            throw new NotSupportedException();
        }

        public override void ActivateRouteVersionsFromCreationResult(List<DynamicEntity> routeResults)
        {
            // Not supported in Ax2009
        }

        public override void ActivateRouteVersions(List<MSAxEntity> routeVersions)
        {
            // Not supported in Ax2009
        }

        public override void ActivateRouteVersion(string routeId, string itemId, AxInventDim dimensions)
        {
            // Not supported in Ax2009
        }

        /// <summary>
        /// Adds a sub-assembly as a Production-type BOM line under the first BOMTable, inheriting
        /// its BOMId; unit, quantity and notes are handled as for plain components.
        /// </summary>
        public override MSAxEntity AddSubAssemblyToBomVersion(AxAssembly subAssembly, AxAssembly parentAssembly, MSAxEntity bomVersion)
        {
            var bomProxy = bomVersion.GetMSAxDynamicValueList("BOMTable")[0];
            var bom = bomProxy.AddMSAxDynamicValueToList("BOM", MSAxConfigurableType.BillOfMaterials);
            bom.SetValue("BOMType", "Production", true);
            bom.SetValue("BOMId",
                    bomProxy.GetValue("BOMId"), true);
            bom.SetValue("ItemId", subAssembly.ItemId, true);
            bom.SetValue("UnitId", _context.CompanySettings.GetDefaultValue(MSAxConfigurableType.BillOfMaterials, "UnitId"), true);
            bom.SetValue("BOMQty", subAssembly.Quantity, true);

            if (!string.IsNullOrEmpty(subAssembly.Notes))
            {
                var noteList = ExpDocuRef.Parse(subAssembly.Notes, AxSettings.NoteDelimiter);
                foreach (var d in noteList)
                {
                    var noteLineItem = bom.AddDynamicValueToList("DocuRefLine");

                    noteLineItem.SetValue("Name", d.Name, true);
                    noteLineItem.SetValue("Notes", d.Note, true);
                    noteLineItem.SetValue("Restriction", "External", true);
                    noteLineItem.SetValue("ExpConfigLineId", 0, true);
                    noteLineItem.SetValue("TypeId", "Note", true);
                }
            }

            return bom;
        }

        /// <summary>
        /// Sub-assembly dimensions go into the InventDimBOM list and, unlike version dimensions,
        /// carry the dimension's config id; color and size are written only when non-empty.
        /// </summary>
        public override DynamicEntity AddInventDimToSubAssembly(
            AxAssembly subAssembly, AxInventDim inventDim, DynamicEntity bom)
        {
            var inventDimDynamicEntity = bom.AddDynamicValueToList("InventDimBOM");
            inventDimDynamicEntity.SetValue("InventSiteId", inventDim.InventSiteId, true);
            inventDimDynamicEntity.SetValue("configId", inventDim.ConfigId, true);
            if (!string.IsNullOrEmpty(inventDim.InventColorId))
                inventDimDynamicEntity.SetValue("InventColorId", inventDim.InventColorId, true);
            if (!string.IsNullOrEmpty(inventDim.InventSizeId))
                inventDimDynamicEntity.SetValue("InventSizeId", inventDim.InventSizeId, true);
            return inventDimDynamicEntity;
        }

        public override void AddInventDimToBom(AxInventDim inventDim, MSAxEntity bom)
        {
        }

        /// <summary>
        /// Adds the BOMTable that AddBomToBomVersion and AddSubAssemblyToBomVersion write into,
        /// copying the version's BOMId and taking the assembly name; approval mirrors
        /// CreateBomVersion.
        /// </summary>
        public override MSAxEntity AddBomTableToBomVersion(MSAxEntity bomVersion, AxAssembly assembly)
        {
            var bomTable = bomVersion.AddMSAxDynamicValueToList("BOMTable", MSAxConfigurableType.BillOfMaterialsTable);
            bomTable.SetValue("BOMId", bomVersion.GetValue("BOMId"), true);
            bomTable.SetValue("Name", assembly.Name, true);

            if (_context.CompanySettings.ApproveBoms)
            {
                bomTable.SetValue("Approved", "Yes", true);
                bomTable.SetValue("ApprovedBy", _context.HcmWorkerId, true);
            }

            return bomTable;
        }

        /// <summary>
        /// Removes every BOMTable, after which a new one must be added before any component or
        /// sub-assembly.
        /// </summary>
        public override void ClearBomTableFromBomVersion(MSAxEntity bomVersion)
        {
            var bomTables = bomVersion.GetDynamicValueList("BOMTable");
            bomTables.Clear();
        }

        /// <summary>
        /// Sets RecIdSpecified to false by reflection, on each element of an array or on the object
        /// itself otherwise; a null property is skipped. The IEnumerable&lt;object&gt; cast relies
        /// on array covariance, which holds for arrays of reference types.
        /// </summary>
        private void ClearRecIds(object property)
        {
            if (property != null)
            {
                var propType = property.GetType();
                if (propType.IsArray)
                {
                    var propertyAsEnumerator = property as IEnumerable<object>;
                    foreach (var p in propertyAsEnumerator)
                    {
                        p.SetPropertyValue("RecIdSpecified", false, false);
                    }
                }
                else
                {
                    property.SetPropertyValue("RecIdSpecified", false, false);
                }
            }
        }

        /// <summary>
        /// Writes the config, site, color and size held on the AxInventDim back into its underlying
        /// InventDim entity when it has one; style is not written.
        /// </summary>
        public override void ReapplyInventDimValues(AxInventDim axInventDim)
        {
            if (axInventDim.InventDim != null)
            {
                axInventDim.InventDim.Properties["configId"] = axInventDim.ConfigId;
                axInventDim.InventDim.Properties["InventSiteId"] = axInventDim.InventSiteId;
                axInventDim.InventDim.Properties["InventColorId"] = axInventDim.InventColorId;
                axInventDim.InventDim.Properties["InventSizeId"] = axInventDim.InventSizeId;
            }
        }

        /// <summary>
        /// Marks the sales header for update along with its delivery address and header markup
        /// lists; the carrier address list is touched only when the header type has it.
        /// </summary>
        public override void MarkSalesEntityForUpdate(MSAxEntity salesEntity)
        {
            salesEntity.SetValue("action", "update", true);
            salesEntity.GetDynamicValueList("TableDlvAddr").SetAction("update");
            if (salesEntity.Properties.Contains("TableCarrierAddr"))
                salesEntity.GetDynamicValueList("TableCarrierAddr").SetAction("update");
            salesEntity.GetDynamicValueList("MarkupTransHeader").SetAction("update");

        }

        /// <summary>
        /// Unlike the update path in CreateOrUpdateSalesLine, this also sets actionSpecified to
        /// true before marking the child lists.
        /// </summary>
        public override void MarkSalesLineForUpdate(DynamicEntity line)
        {
            line.SetValue("action", "update", true);
            line.SetValue("actionSpecified", true, true);
            line.GetDynamicValueList("InventDim").SetAction("update");
            line.GetDynamicValueList("DocuRefLine").SetAction("update");
            line.GetDynamicValueList("MarkupTransLine").SetAction("update");
            if (line.Properties.Contains("LineCarrierAddr"))
                line.GetDynamicValueList("LineCarrierAddr").SetAction("update");
        }

        public override void ApplyBomIdToBomVersionsFromResults(MSAxEntity savedBomResults, Dictionary<MSAxEntity, AxAssembly> bomVersions)
        {
            throw new NotSupportedException();
        }

        public override void ApplyRouteIdToRouteVersionsFromResults(MSAxEntity savedRouteResults, Dictionary<MSAxEntity, AxAssembly> routeVersions)
        {
            throw new NotSupportedException();
        }

        public override int GetConfigDimensionTableId()
        {
            // Not supported for Ax2009
            return 0;
        }
    }
}
