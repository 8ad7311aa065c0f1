using Renlerio.Common.Diagnostics;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Renlerio.Common.Utility;
using System.Reflection;
using Renlerio.MSAx.Core.Ax2012RenlerioServices;

namespace Renlerio.MSAx.Core.Sdk.Ax2012
{
    /// <summary>
    /// Holds per-instance state: property names chosen once from the entity type in the
    /// constructor, reflection results cached on first use, the service context and a timing log.
    /// The cached types are never reset, so an instance is tied to the first SalesEntityType it
    /// resolves against.
    /// </summary>
    public class Ax2012DataBridge : AxDataBridge
    {
        /// <summary>
        /// Element type of the sales entity's line array, filled by the first read of
        /// LineItemEntityType and then reused on every later read.
        /// </summary>
        private Type _lineItemEntityType;
        /// <summary>
        /// Type of the note collection property on a line (the array type itself), cached by
        /// LineNoteEntityCollectionType.
        /// </summary>
        private Type _lineNoteEntityCollectionType;
        /// <summary>
        /// Element type of the note collection, cached by LineNoteEntityType and passed with the
        /// collection type when notes are written onto a line.
        /// </summary>
        private Type _lineNoteEntityType;

        /// <summary>
        /// Both names stay null when the constructor receives a null identifier; the type getters
        /// then throw ArgumentException instead of resolving anything.
        /// </summary>
        private string _lineItemPropertyName;
        private string _lineNotePropertyName;

        /// <summary>
        /// Backing field for Context; members that read _context and members that read this.Context
        /// see the same object, and the call context, credentials, company settings and saved
        /// configuration keys all come from it.
        /// </summary>
        private IDynamicServiceContext _context;
        private AxEntityIdentifier _entityIdentifier;

        /// <summary>
        /// One log per bridge instance; every DiagTiming block in this class writes its elapsed
        /// time here under a label carrying the service name and the call's MessageId.
        /// </summary>
        private DiagLog _diagLog = new DiagLog();

        /// <summary>
        /// Picks the names of the line and line-note collections on the sales entity from the
        /// entity type. A SalesQuotation identifier gives "SalesQuotationLine", while a SalesOrder,
        /// or any type not listed, falls to "SalesLine"; the note collection is "DocuRefLine" in
        /// both branches.
        /// </summary>
        public Ax2012DataBridge(AxEntityIdentifier entityIdentifier)
        {
            _entityIdentifier = entityIdentifier;

            if (entityIdentifier != null)
            {
                switch (entityIdentifier.Type)
                {
                    // All four quotation kinds share the quotation line collection name, so the
                    // quotation builders below work through the same reflection path as sales
                    // orders.
                    case MSAxConfigurableType.SalesQuotation:
                    case MSAxConfigurableType.CommerceQuotation:
                    case MSAxConfigurableType.PriceQuotation:
                    case MSAxConfigurableType.ProjQuotation:
                        {
                            _lineItemPropertyName = "SalesQuotationLine";
                            _lineNotePropertyName = "DocuRefLine";
                            break;
                        }
                    // Every other type, including unknown ones, is treated as an order with a
                    // "SalesLine" collection; nothing here rejects an unexpected type.
                    default:
                        {
                            _lineItemPropertyName = "SalesLine";
                            _lineNotePropertyName = "DocuRefLine";
                            break;
                        }
                }
            }
        }

        #region IAxDataBridge Members

        /// <summary>
        /// Expose the CreateConfigHeader service call to the API for external use
        /// </summary>
        /// <param name="configId">ExpId to create in AX</param>
        /// <returns></returns>
        public override string CreateConfigHeader(string configId)
        {
            // The call context is taken first so its MessageId can go into the timing label, and
            // the same context object is then sent with the request, which lets the log line be
            // matched to the service call.
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"Ax2012DataBridge::CreateConfigHeader ServiceType:Exp_ConfigHeaderServiceClient MessageId: " + callContext.MessageId))
            using (Exp_ConfigHeaderServiceClient client = Ax2012ProxyGenerator.GenerateConfigHeaderProxy(_context.AxIdentifier, _context.GetCredentials()))
            {
                // The client is opened explicitly before the call and disposed by the using block
                // when the method returns, on success or on exception.
                client.Open();

                Exp_ConfigHeaderDataContract result = client.CreateConfigIfNotExist(callContext, configId);


                // Only the configId of the returned contract reaches the caller.
                return result.configId;
            }
        }

        /// <summary>
        /// The purchase and sales entities are universal between AX 2012 and Dynamics, but the other entities are not.
        /// So we are making these virtual, which allows us to have smaller inherited classes for these methods.
        /// </summary>

        public override Type SalesEntityType { get; set; }

        /// <summary>
        /// Exposes the collection name chosen in the constructor; it is null when the bridge was
        /// built without an identifier.
        /// </summary>
        public override string LineItemPropertyName { get { return this._lineItemPropertyName; } }

        public override string LineNotePropertyName { get { return this._lineNotePropertyName; } }

        /// <summary>
        /// The type of the individual lines of a Sales Quotation, Sales Order, Purchase Requisition, or Purchase Order.
        /// </summary>
        public override Type LineItemEntityType
        {
            // Resolves the line type by reflection: the property named by _lineItemPropertyName is
            // looked up on SalesEntityType, its type must be an array, and its element type is
            // cached. For example, a SalesLine property typed as an array of line entities yields
            // the line entity type. If SalesEntityType is unset or has no such property, the
            // lookup throws a NullReferenceException.
            get
            {
                if (this._lineItemEntityType != null)
                {
                    return this._lineItemEntityType;
                }
                else if (string.IsNullOrEmpty(this._lineItemPropertyName))
                {
                    throw new ArgumentException("LineItemPropertyName was not specified, cannot get LineItem Type");
                }
                else
                {
                    // GetElementType returns null for a non-array property type; a null result is
                    // not treated as cached, so the lookup would run again on the next read.
                    this._lineItemEntityType = this.SalesEntityType.GetProperty(this._lineItemPropertyName).PropertyType.GetElementType();
                    return this._lineItemEntityType;
                }
            }
        }

        public override Type LineNoteEntityCollectionType
        {
            // Resolves the note collection type by looking up _lineNotePropertyName on the line
            // type, so reading it first forces LineItemEntityType to resolve and inherits its
            // requirements on SalesEntityType.
            get
            {
                if (this._lineNoteEntityCollectionType != null)
                {
                    return this._lineNoteEntityCollectionType;
                }
                else if (string.IsNullOrEmpty(this._lineNotePropertyName))
                {
                    throw new ArgumentException("LineNotePropertyName was not specified, cannot get LineItemNotes Type");
                }
                else
                {
                    // Keeps the property type as declared (the array), not its element;
                    // LineNoteEntityType below takes the element from the same property.
                    this._lineNoteEntityCollectionType = this.LineItemEntityType.GetProperty(this._lineNotePropertyName).PropertyType;
                    return this._lineNoteEntityCollectionType;
                }
            }
        }

        public override Type LineNoteEntityType
        {
            // Resolves the single note type as the element type of the line's note collection
            // property; CreateOrUpdateSalesLine passes it together with the collection type to
            // UpdateNotes.
            get
            {
                if (this._lineNoteEntityType != null)
                {
                    return this._lineNoteEntityType;
                }
                else if (string.IsNullOrEmpty(this._lineNotePropertyName))
                {
                    throw new ArgumentException("LineNotePropertyName was not specified, cannot get LineItemNotes Type");
                }
                else
                {
                    this._lineNoteEntityType = this.LineItemEntityType.GetProperty(this._lineNotePropertyName).PropertyType.GetElementType();
                    return this._lineNoteEntityType;
                }
            }
        }

        /// <summary>
        /// Looks up a saved BOM/route configuration by asking the BOM config service for
        /// Exp_BomConfigurationTable rows whose hash, type and item id (and config id when given)
        /// equal the arguments. The hash only narrows the search: a row is returned only when its
        /// stored XML also matches the supplied XML through AreEqual, and the first such row wins.
        /// </summary>
        public override ExpBomConfigTableResult GetExpBomRouteConfig(string hash, string xml, string type, string configId, string itemId)
        {
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::GetExpBomRouteConfig ServiceType:Exp_BomConfigServiceClient MessageId: "+ callContext.MessageId))
            using (Exp_BomConfigServiceClient serviceClient = Ax2012ProxyGenerator.GenerateBomConfigProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
            {
                QueryCriteria queryCriteria = new QueryCriteria();
                List<CriteriaElement> criteriaElements = new List<CriteriaElement>();

                // Written at diagnostic level 1; the XML itself is left out of the message, only
                // the four key values are logged.
                Log.WriteDiagIf(1, string.Format("Hash: {0}, Type: {1}, ConfigId: {2}, ItemId: {3}", hash, type, configId, itemId));
                CriteriaElement configurationHashCE = new CriteriaElement();
                configurationHashCE.DataSourceName = "Exp_BomConfigurationTable";
                configurationHashCE.FieldName = "ExpBomRouteHash";
                configurationHashCE.Operator = Operator.Equal;
                configurationHashCE.Value1 = hash;
                criteriaElements.Add(configurationHashCE);

                CriteriaElement configurationTypeCE = new CriteriaElement();
                configurationTypeCE.DataSourceName = "Exp_BomConfigurationTable";
                configurationTypeCE.FieldName = "ExpBomRouteType";
                configurationTypeCE.Operator = Operator.Equal;
                configurationTypeCE.Value1 = type;
                criteriaElements.Add(configurationTypeCE);

                // A null or empty configId adds no ConfigId criterion, so rows with any config id
                // for the same hash, type and item can match.
                if (!string.IsNullOrEmpty(configId))
                {
                    CriteriaElement configurationIdCE = new CriteriaElement();
                    configurationIdCE.DataSourceName = "Exp_BomConfigurationTable";
                    configurationIdCE.FieldName = "ConfigId";
                    configurationIdCE.Operator = Operator.Equal;
                    configurationIdCE.Value1 = configId;
                    criteriaElements.Add(configurationIdCE);
                }

                // The item id criterion is added unconditionally, even when itemId is null or
                // empty.
                CriteriaElement configurationItemIdCE = new CriteriaElement();
                configurationItemIdCE.DataSourceName = "Exp_BomConfigurationTable";
                configurationItemIdCE.FieldName = "ItemId";
                configurationItemIdCE.Operator = Operator.Equal;
                configurationItemIdCE.Value1 = itemId;
                criteriaElements.Add(configurationItemIdCE);

                // All criteria are handed to find as one array in the order they were added.
                queryCriteria.CriteriaElement = criteriaElements.ToArray();

                var result = serviceClient.find(callContext, queryCriteria);

                // A null or empty result array skips the loop and ends at the null return.
                if (result.Exp_BomConfigurationTable != null && result.Exp_BomConfigurationTable.Length > 0)
                {
                    foreach (var configTableAxd in result.Exp_BomConfigurationTable)
                    {
                        // Compares the full stored XML with the caller's XML, so two
                        // configurations sharing a hash but differing in content are not confused.
                        if (configTableAxd.ExpBomRouteXml.AreEqual(xml))
                        {
                            // Copies the matched row into a plain result object so callers do not
                            // depend on the service contract type.
                            ExpBomConfigTableResult configResult = new ExpBomConfigTableResult();
                            configResult.ConfigId = configTableAxd.ConfigId;
                            configResult.ExpBomRouteHash = configTableAxd.ExpBomRouteHash;
                            configResult.ExpBomRouteType = configTableAxd.ExpBomRouteType;
                            configResult.ExpBomRouteXml = configTableAxd.ExpBomRouteXml;
                            configResult.InventDimId = configTableAxd.InventDimId;
                            configResult.ItemId = configTableAxd.ItemId;
                            configResult.RecId = configTableAxd.RecId;
                            configResult.RefRecId = configTableAxd.RefRecId;

                            return configResult;
                        }
                    }
                }

                // Null means no row matched, whether the service returned nothing or only rows
                // with different XML.
                return null;
            }
        }

        /// <summary>
        /// Writes one Exp_BomConfigurationTable row through the BOM config service's create call.
        /// Nothing here first checks for an existing row with the same hash, so callers are
        /// expected to look up with GetExpBomRouteConfig before creating.
        /// </summary>
        public override void CreateBomConfigTableReference(string configHash, string configXml, string type, string refRecId, string configId, string inventDimId, string itemId)
        {
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::CreateBomConfigTableReference ServiceType: Exp_BomConfigServiceClient MessageId: "+callContext.MessageId))
            using (Exp_BomConfigServiceClient serviceClient = Ax2012ProxyGenerator.GenerateBomConfigProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
            {
                AxdExp_BomConfig axdBomConfig = new AxdExp_BomConfig();

                AxdEntity_Exp_BomConfigurationTable configTable = new AxdEntity_Exp_BomConfigurationTable();
                configTable.RefRecId = refRecId;
                configTable.ExpBomRouteHash = configHash;
                configTable.ExpBomRouteXml = configXml;
                configTable.ExpBomRouteType = type;
                configTable.ConfigId = configId;
                configTable.InventDimId = inventDimId;
                configTable.ItemId = itemId;

                // The create document carries exactly one configuration row.
                axdBomConfig.Exp_BomConfigurationTable = new AxdEntity_Exp_BomConfigurationTable[] { configTable };

                // The keys returned by create are not read; the caller receives nothing from this
                // method.
                serviceClient.create(callContext, axdBomConfig);
            }
        }

        /// <summary>
        /// Finds the active BOM for an assembly in two steps: the item validation service returns
        /// the active BOM id for the item, company, config, color, size, style and site, then the
        /// query service reads the BomVersion table for that BOM id to get its InventDimId. Returns
        /// null when the service gives no id or the query finds no rows.
        /// </summary>
        public override BomVersionInfo GetBomVersionInfoByDimensions(AxAssembly assemblyItem)
        {
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::GetBomVersionInfoByDimensions ServiceType: Exp_ItemValidationService MessageId: "+callContext.MessageId))
            using (Exp_ItemValidationServiceClient serviceClient = Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
            {
                string bomId = serviceClient.getActiveBomVersionForItem(callContext, assemblyItem.ItemId, callContext.Company, assemblyItem.ConfigId, assemblyItem.Color, assemblyItem.Size, assemblyItem.Style, assemblyItem.SiteId);
                // A null or empty BOM id skips the query and falls through to the null return
                // after the client is disposed.
                if(!string.IsNullOrEmpty(bomId))
                {
                    // Then, get inventdimid from bomversion
                    var queryService = new Ax2012QueryProxy(this.Context.AxIdentifier, this.Context.GetAuthCredentials() as IAuthUserNamePasswordCredential);
                    // The first row is taken as is; unlike GetInventDimByBomId, rows are not
                    // filtered by ItemId here.
                    DataTable queryResults = queryService.GetQueryDataTable("BomVersion", "BOMId", bomId);
                    if (queryResults != null && queryResults.Rows.Count > 0)
                    {
                        return new BomVersionInfo() { BomId = bomId, InventDimId = queryResults.Rows[0]["InventDimId"].ToString() };
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A single service call; whatever string the service returns, including null or empty, is
        /// passed straight back.
        /// </summary>
        public override string GetRouteVersionByDimensions(AxAssembly assemblyItem)
        {
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::GetRouteVersionByDimensions ServiceType: Exp_ItemValidationService MessageId: "+ callContext.MessageId))
            using (Exp_ItemValidationServiceClient serviceClient = Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
            {
                return serviceClient.getActiveRouteVersionForItem(callContext, assemblyItem.ItemId, callContext.Company, assemblyItem.ConfigId, assemblyItem.Color, assemblyItem.Size, assemblyItem.Style, assemblyItem.SiteId);
            }
        }

        /// <summary>
        /// Retrieve the invent dim from AX for a BomVersion
        /// </summary>
        /// <param name="bomId">The BomId to get the dim for</param>
        /// <param name="assemblyItem">The assembly whose ItemId must match</param>
        /// <returns>The invent dim</returns>
        public override string GetInventDimByBomId(string bomId, AxAssembly assemblyItem)
        {
            // Reads all BomVersion rows for the BOM id through the query service with
            // username/password credentials; the `as` cast yields null when the context holds
            // another credential kind.
            var queryService = new Ax2012QueryProxy(this.Context.AxIdentifier, this.Context.GetAuthCredentials() as IAuthUserNamePasswordCredential);
            DataTable queryResults = queryService.GetQueryDataTable("BomVersion", "BOMId", bomId);

            // We might have multiple BomVersions to match, so iterate thru and make sure the one we match is for the same ItemId
            foreach (DataRow row in queryResults.Rows)
            {
                // Returns the InventDimId of the first row whose ItemId matches the assembly's.
                // For example, if BOM B1 has versions for items A and C and the assembly is C, C's
                // InventDimId is returned.
                if (row["ItemId"].ToString().AreEqual(assemblyItem.ItemId))
                {
                    return row["InventDimId"].ToString();
                }
            }

            // Null when no row carries the assembly's item id.
            return null;
        }

        /// <summary>
        /// Builds a dynamic proxy only to hand back its generated assembly. With proxyInfo, the
        /// proxy is built from the pre-cached assembly bytes and endpoint address; without it, the
        /// proxy obtains its assembly on its own. Both paths use the WsHttp binding.
        /// </summary>
        public override System.Reflection.Assembly GetDynamicProxyAssembly(PreCachedProxyInfo proxyInfo, MSAxConfigurableType objectType = MSAxConfigurableType.Item)
        {
            //create the dynamic proxy to get the metadata
            if (proxyInfo != null)
            {
                var dynamicProxy = new Ax2012DynamicProxy(this.Context.AxIdentifier, this.Context.GetCredentials(), proxyInfo.AssemblyBytes, proxyInfo.AssemblyEndpointAddress, DynamicProxyBindingType.WsHttp);
                return dynamicProxy.DynamicProxyAssembly;
            }
            else
            {
                var dynamicProxy = new Ax2012DynamicProxy(this.Context.AxIdentifier, this.Context.GetCredentials(), DynamicProxyBindingType.WsHttp);
                return dynamicProxy.DynamicProxyAssembly;
            }
        }

        /// <summary>
        /// Chooses the proxy kind by object type: quotation, item, product, BOM, route, dimension,
        /// lean schedule and sales customer types get an Ax2012DynamicProxy, while customer,
        /// vendor, order, requisition and production types get the query service proxy. Unknown
        /// throws InvalidOperationException; any enum value not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override IAxProxy CreateIAxProxy(MSAxConfigurableType objectType, PreCachedProxyInfo proxyInfo)
        {
            switch (objectType)
            {
                case MSAxConfigurableType.Unknown:
                    throw new InvalidOperationException("Cannot create proxies for unknown object types.");

                case MSAxConfigurableType.SalesQuotation:
                case MSAxConfigurableType.CommerceQuotation:
                case MSAxConfigurableType.PriceQuotation:
                case MSAxConfigurableType.ProjQuotation:
                case MSAxConfigurableType.Item:
                case MSAxConfigurableType.Purchase:
                case MSAxConfigurableType.Product:
                case MSAxConfigurableType.Bom:
                case MSAxConfigurableType.BomVersion:
                case MSAxConfigurableType.BomTable:
                case MSAxConfigurableType.Route:
                case MSAxConfigurableType.RouteVersion:
                case MSAxConfigurableType.RouteTable:
                case MSAxConfigurableType.ProductMaster:
                case MSAxConfigurableType.ReleasedProduct:
                case MSAxConfigurableType.ReleasedProductMaster:
                case MSAxConfigurableType.InventDimCombination:
                case MSAxConfigurableType.ProductVariant:
                case MSAxConfigurableType.MasterDimensionConfig:
                case MSAxConfigurableType.MasterDimensionStyle:
                case MSAxConfigurableType.MasterDimensionColor:
                case MSAxConfigurableType.MasterDimensionSize:
                case MSAxConfigurableType.LeanScheduleItemSingle:
                case MSAxConfigurableType.LeanScheduleItemGroup:
                case MSAxConfigurableType.SalesCustomer:
                    {
                        // Pre-cached assembly bytes and endpoint are used when supplied; otherwise
                        // the proxy is built from the context alone, as in
                        // GetDynamicProxyAssembly.
                        if (proxyInfo != null)
                        {
                            return new Ax2012DynamicProxy(this.Context.AxIdentifier, this.Context.GetCredentials(), proxyInfo.AssemblyBytes, proxyInfo.AssemblyEndpointAddress, DynamicProxyBindingType.WsHttp);
                        }
                        else
                        {
                            return new Ax2012DynamicProxy(this.Context.AxIdentifier, this.Context.GetCredentials(), DynamicProxyBindingType.WsHttp);
                        }
                    }

                case MSAxConfigurableType.Customer:
                case MSAxConfigurableType.Vendor:
                case MSAxConfigurableType.SalesOrder:
                case MSAxConfigurableType.PurchaseOrder:
                case MSAxConfigurableType.PurchaseRequisition:
                case MSAxConfigurableType.ProdTable:
                    {
                        // The query proxy needs username/password credentials; the `as` cast
                        // passes null when the context's credentials are of another kind.
                        return new Ax2012QueryProxy(this.Context.AxIdentifier, this.Context.GetAuthCredentials() as IAuthUserNamePasswordCredential);
                    }

                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// Uses the same grouping as CreateIAxProxy. Dynamic types build a fresh dynamic proxy,
        /// without pre-cached info, and return its generation results; query-service types throw
        /// InvalidOperationException because no proxy is generated for them.
        /// </summary>
        public override ProxyGenerationResults GetProxyGenerationResults(MSAxConfigurableType objectType)
        {
            switch (objectType)
            {
                case MSAxConfigurableType.Unknown:
                    throw new InvalidOperationException("Cannot create proxies for unknown object types.");

                case MSAxConfigurableType.SalesQuotation:
                case MSAxConfigurableType.CommerceQuotation:
                case MSAxConfigurableType.PriceQuotation:
                case MSAxConfigurableType.ProjQuotation:
                case MSAxConfigurableType.Item:
                case MSAxConfigurableType.Purchase:
                case MSAxConfigurableType.Product:
                case MSAxConfigurableType.Bom:
                case MSAxConfigurableType.BomVersion:
                case MSAxConfigurableType.BomTable:
                case MSAxConfigurableType.Route:
                case MSAxConfigurableType.RouteVersion:
                case MSAxConfigurableType.RouteTable:
                case MSAxConfigurableType.ProductMaster:
                case MSAxConfigurableType.ReleasedProduct:
                case MSAxConfigurableType.ReleasedProductMaster:
                case MSAxConfigurableType.InventDimCombination:
                case MSAxConfigurableType.ProductVariant:
                case MSAxConfigurableType.MasterDimensionConfig:
                case MSAxConfigurableType.MasterDimensionStyle:
                case MSAxConfigurableType.MasterDimensionColor:
                case MSAxConfigurableType.MasterDimensionSize:
                case MSAxConfigurableType.LeanScheduleItemSingle:
                case MSAxConfigurableType.LeanScheduleItemGroup:
                case MSAxConfigurableType.SalesCustomer:
                    {
                        var ax2012DynamicProxy = new Ax2012DynamicProxy(this.Context.AxIdentifier, this.Context.GetCredentials(), DynamicProxyBindingType.WsHttp);
                        return ax2012DynamicProxy.GetProxyGenerationResults();
                    }

                case MSAxConfigurableType.Customer:
                case MSAxConfigurableType.Vendor:
                case MSAxConfigurableType.SalesOrder:
                case MSAxConfigurableType.PurchaseOrder:
                case MSAxConfigurableType.PurchaseRequisition:
                case MSAxConfigurableType.ProdTable:
                    throw new InvalidOperationException("Cannot create dynamic proxy for AX QueryService.");

                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// Reports whether a proxy is ready for the object type. Dynamic types ask the shared
        /// DynamicProxyBase cache; query-service types return true without checking, matching
        /// GetProxyGenerationResults, which has nothing to generate for them.
        /// </summary>
        public override bool IsProxyCached(MSAxConfigurableType objectType)
        {
            switch (objectType)
            {
                case MSAxConfigurableType.Unknown:
                    throw new InvalidOperationException("Cannot cache proxies for unknown object types.");

                case MSAxConfigurableType.SalesQuotation:
                case MSAxConfigurableType.CommerceQuotation:
                case MSAxConfigurableType.PriceQuotation:
                case MSAxConfigurableType.ProjQuotation:
                case MSAxConfigurableType.Item:
                case MSAxConfigurableType.Purchase:
                case MSAxConfigurableType.Product:
                case MSAxConfigurableType.Bom:
                case MSAxConfigurableType.BomVersion:
                case MSAxConfigurableType.BomTable:
                case MSAxConfigurableType.Route:
                case MSAxConfigurableType.RouteVersion:
                case MSAxConfigurableType.RouteTable:
                case MSAxConfigurableType.ProductMaster:
                case MSAxConfigurableType.ReleasedProduct:
                case MSAxConfigurableType.ReleasedProductMaster:
                case MSAxConfigurableType.InventDimCombination:
                case MSAxConfigurableType.ProductVariant:
                case MSAxConfigurableType.MasterDimensionConfig:
                case MSAxConfigurableType.MasterDimensionStyle:
                case MSAxConfigurableType.MasterDimensionColor:
                case MSAxConfigurableType.MasterDimensionSize:
                case MSAxConfigurableType.LeanScheduleItemSingle:
                case MSAxConfigurableType.LeanScheduleItemGroup:
                case MSAxConfigurableType.SalesCustomer:
                    {
                        // The cache key is the AX identifier plus two fixed names, so every type
                        // in this group shares one cached answer.
                        return DynamicProxyBase<IAx2012ExtensionProxy>.IsProxyCached(this._context.AxIdentifier, "RenlerioServices", "DynamicAx2012Proxy");
                    }

                case MSAxConfigurableType.Customer:
                case MSAxConfigurableType.Vendor:
                case MSAxConfigurableType.SalesOrder:
                case MSAxConfigurableType.PurchaseOrder:
                case MSAxConfigurableType.PurchaseRequisition:
                case MSAxConfigurableType.ProdTable:
                    return true;

                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// Saves, replaces or removes the configuration XML for the context's entity through the
        /// configuration service. A fresh CallContext carries only the company, with no MessageId.
        /// GetConfigXml runs first so the context holds the current record id and document hash;
        /// the save then deletes, creates or updates depending on saveType and whether a record id
        /// is known.
        /// </summary>
        public override void SaveConfigurationXml(String xmlConfiguration, SaveType saveType)
        {
            using (var configClient = Ax2012ProxyGenerator.GenerateConfigurationProxy(_context.AxIdentifier, _context.GetCredentials()))
            {

            var callContext = new CallContext();
            callContext.Company = _context.EntityIdentifier.Company;

            // Only the side effect matters here: the returned XML is discarded, while the record
            // id and document hash are copied onto the context. When no record exists, the context
            // keeps whatever values it held before.
            GetConfigXml(); // refresh hash

            // Deletion happens only for UpdateConfigOnly with zero line items in the XML. For
            // example, an update whose XML holds no lines removes the AX record by RecId, while a
            // FullCreate with zero lines still falls to the save branch.
            if (saveType == SaveType.UpdateConfigOnly && ConfigXmlUtility.GetLineItemCount(xmlConfiguration) == 0)
            {
                // The lambda form means the message is only formatted when level-3 diagnostics are
                // on; the type is logged as its numeric enum value.
                Log.WriteDiagIf(3, () => string.Format("Removing configuration xml from AX (type={0}, id={1})", (int)_context.EntityIdentifier.Type, _context.EntityIdentifier.Id), "Removing Configuration");
                EntityKey configurationKey = new EntityKey();
                KeyField configurationRecord = new KeyField();
                configurationRecord.Field = "RecId";
                configurationRecord.Value = _context.ExpConfigRecId.ToString();
                // The delete key holds a single RecId field taken from the context.
                configurationKey.KeyData = new KeyField[] { configurationRecord };

                var entities = new EntityKey[] { configurationKey };
                configClient.delete(callContext, entities);
            }
            else
            {
                Log.WriteDiagIf(3, () => string.Format("Saving configuration xml to AX (type={0}, id={1})", (int)_context.EntityIdentifier.Type, _context.EntityIdentifier.Id), "Saving Configuration");
                var configuration = new AxdExp_Configuration();

                var configurationHeader = new AxdEntity_Exp_ConfigurationTable();
                // The record is keyed by the entity id and the enum name of the entity type;
                // GetConfigXml searches on the same two fields.
                configurationHeader.ConfigId = _context.EntityIdentifier.Id;
                configurationHeader.ConfigType = _context.EntityIdentifier.Type.ToString();
                // Compression is controlled by AxSettings; GetConfigXml detects base64 content and
                // decompresses it, so records saved under either setting can be read back.
                configurationHeader.ConfigXml = AxSettings.CompressConfigXmlEnabled ? this.doCompress(xmlConfiguration) : xmlConfiguration;

                configuration.Exp_ConfigurationTable = new AxdEntity_Exp_ConfigurationTable[] { configurationHeader };

                // A create is sent only for FullCreate when no record id is known. A FullCreate
                // for an entity whose record GetConfigXml has just found therefore becomes an
                // update of that record instead of a second record.
                if (saveType == SaveType.FullCreate && !_context.ExpConfigRecId.HasValue)
                {
                    var result = configClient.create(callContext, configuration);
                    // The new record id is read from the first key's first field; Int64.Parse
                    // throws if that value is not numeric.
                    _context.ExpConfigRecId = Int64.Parse(result[0].KeyData[0].Value);
                }
                else
                {
                    EntityKey configurationKey = new EntityKey();
                    KeyField configurationRecord = new KeyField();
                    configurationRecord.Field = "RecId";
                    configurationRecord.Value = _context.ExpConfigRecId.ToString();
                    configurationKey.KeyData = new KeyField[] { configurationRecord };

                    // The document hash read by GetConfigXml travels with the update together with
                    // the RecId key.
                    configuration.Exp_ConfigurationTable[0]._DocumentHash = _context.ExpConfigDocumentHash;
                    var entities = new EntityKey[] { configurationKey };
                    configClient.update(callContext, entities, configuration);
                    _context.ExpConfigRecId = configuration.Exp_ConfigurationTable[0].RecId;
                }

            }
            }
        }

        /// <summary>
        /// Shared by every service and builder member; it must be set before they are called, and
        /// replacing it changes the target of all later calls.
        /// </summary>
        public override IDynamicServiceContext Context
        {
            get { return this._context; }
            set
            {
                this._context = value;
            }
        }

        /// <summary>
        /// Reads back the record id stored by CreateOrUpdateSalesLine (Exp_recordid holds the sales
        /// line's Rid); the `as` cast returns null when the value is not a string.
        /// </summary>
        public override string GetSalesLineExpRecordId(DynamicEntity salesLine)
        {
            return salesLine.Properties["Exp_recordid"] as string;
        }

        /// <summary>
        /// Reads the line number stored from the context's AxLineItemId; the `as int?` cast returns
        /// null for a missing value and also for a boxed value of another numeric type, such as a
        /// long.
        /// </summary>
        public override int? GetSalesLineExpConfigLine(DynamicEntity salesLine)
        {
            return salesLine.Properties["Exp_linenumber"] as int?;
        }

        /// <summary>
        /// Reads the nested line number stored from the sales line's NestedLineNo; null when absent
        /// or not a string.
        /// </summary>
        public override string GetSalesLineExpNestedLineNumber(DynamicEntity salesLine)
        {
            return salesLine.Properties["Exp_nestedlinenumber"] as string;
        }

        /// <summary>
        /// Builds the AX line entity for a sales line. It starts from a fresh entity filled with a
        /// default instance of LineItemEntityType and marked "create". If an existing line has a
        /// different item, the fresh entity is kept and its record ids are marked unspecified; if
        /// the item is unchanged, the existing entity itself is reused and marked "update". Price,
        /// quantity, unit, line keys, dimensions and notes are then written onto whichever entity
        /// was chosen.
        /// </summary>
        public override MSAxEntity CreateOrUpdateSalesLine(AxSalesLine salesLine)
        {
            // The entity's type comes from the identifier's line type, while its default values
            // come from LineItemEntityType, so SalesEntityType must already be set.
            var entity = new MSAxEntity(this.Context.EntityIdentifier.GetLineType());

            DynamicEntityUtil.PopulateDynamicEntityFromObject(entity, Activator.CreateInstance(this.LineItemEntityType));
            entity.SetValue("action", "create", true);

            // The axLine here is an update, in which we should avoid clearing the existing line and instead update it
            if (salesLine.ExistingLine != null)
            {
                // If the ItemId has changed between an update, then we MUST clear all the RecIDs for the record.
                if (!salesLine.ItemId.AreEqual((salesLine.ExistingLine.Properties["ItemId"]).ToString()))
                {
                    // Together with the child collections cleared below, this keeps the rebuilt
                    // line from carrying record ids when the item changes.
                    entity.Properties["RecId"] = null;
                    entity.Properties["RecIdSpecified"] = false;

                    // Each child collection is passed to ClearRecIds, which marks the record id of
                    // every element unspecified rather than removing the elements.
                    this.ClearRecIds(entity.Properties["InventDim"]);
                    this.ClearRecIds(entity.Properties["LineDlvAddr"]);
                    this.ClearRecIds(entity.Properties["DocuRefLine"]);
                    this.ClearRecIds(entity.Properties["MarkupTransLine"]);

                    // LineCarrierAddr property isn't available in 2012
                    if (entity.Properties.Contains("LineCarrierAddr"))
                    {
                        this.ClearRecIds(entity.Properties["LineCarrierAddr"]);
                    }
                }
                else
                {
                    // The existing line is changed in place: every property write below lands on
                    // salesLine.ExistingLine itself, not on a copy.
                    entity = salesLine.ExistingLine;
                    entity.SetValue("action", "update", true);

                    // There are cases where we store RecIDs on new objects and then AX "automagically" generates the RecID, 
                    // despite the fact that it is a public field. This results in an exception when trying to update recordids
                    //for which recId is null
                    entity.GetDynamicValueList("InventDim").SetAction("update");
                    entity.GetDynamicValueList("LineDlvAddr").SetAction("update");
                    entity.GetDynamicValueList("DocuRefLine").SetAction("update");
                    entity.GetDynamicValueList("MarkupTransLine").SetAction("update");
                    if (entity.Properties.Contains("LineCarrierAddr"))
                    {
                        entity.GetDynamicValueList("LineCarrierAddr").SetAction("update");
                    }
                }
            }

            // An empty item id keeps the item already on the entity, the existing line's item on
            // update or the default otherwise.
            if (!String.IsNullOrEmpty(salesLine.ItemId))
            {
                entity.Properties["ItemId"] = salesLine.ItemId;
            }

            // Each value that must be sent gets its paired Specified flag set to true alongside
            // it.
            entity.Properties["SalesPrice"] = salesLine.Price;
            entity.Properties["SalesPriceSpecified"] = true;

            entity.Properties["SalesQty"] = salesLine.Quantity;
            // When the line has no unit, the company's default UnitId for products is used.
            entity.Properties["SalesUnit"] = String.IsNullOrEmpty(salesLine.UOM) ? this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "UnitId") : salesLine.UOM;

            // The line amount is marked as not given, so only price and quantity are supplied for
            // the line.
            entity.Properties["LineAmountSpecified"] = false;

            // The line number comes from the context, not from the sales line, so callers must set
            // AxLineItemId for each line before building it.
            entity.Properties["Exp_linenumber"] = this._context.AxLineItemId;
            entity.Properties["Exp_linenumberSpecified"] = true;
            entity.Properties["Exp_recordid"] = salesLine.Rid;
            entity.Properties["Exp_nestedlinenumber"] = salesLine.NestedLineNo;

            // Dimensions are applied when any of config, color, style or size is non-empty. A line
            // with only a site id set skips this block, because the site alone does not enter the
            // condition.
            if (!(String.IsNullOrEmpty(salesLine.ConfigId) && String.IsNullOrEmpty(salesLine.Color)
                  && String.IsNullOrEmpty(salesLine.Style)) || !String.IsNullOrEmpty(salesLine.Size))
            {
                ApplyInventDimToSalesLine(entity, salesLine.ConfigId, salesLine.ConfigSiteId, salesLine.Color, salesLine.Style, salesLine.Size);
                // After ApplyInventDimToSalesLine at least one InventDim entry exists; the first
                // one is given the line's own action, so a created line creates its dimension and
                // an updated line updates it.
                entity.GetDynamicValueFromList("InventDim", 0).SetValue("action", entity.GetValue("action"), true);
            }

            // Notes are written only when present. UpdateNotes receives the existing line (null
            // for new lines), both note types resolved by reflection, the note collection name and
            // the context's line number.
            if (!String.IsNullOrEmpty(salesLine.Notes))
            {
                Log.WriteDiagIf(1, () => "Updating DocuRef. Notes Value: " + salesLine.Notes);

                entity.UpdateNotes(salesLine.ExistingLine, LineNoteEntityCollectionType, LineNoteEntityType, this._lineNotePropertyName, salesLine.Notes, this._context.AxLineItemId);

                Log.WriteDiagIf(1, "Done Updating DocuRef.");
            }

            return entity;
        }

        /// <summary>
        /// Quotation lines are built exactly like sales lines; the constructor has already pointed
        /// the line collection at the quotation line property.
        /// </summary>
        public override MSAxEntity CreateOrUpdateQuotationLine(AxSalesLine salesLine)
        {
            return this.CreateOrUpdateSalesLine(salesLine);
        }

        /// <summary>
        /// Builds a normal sales line first, then turns it into a project line: the item is
        /// replaced by the project quotation item even if the sales line named another, and account
        /// type, transaction type and category are set. ProjCategoryId is written without a
        /// Specified flag.
        /// </summary>
        public override MSAxEntity CreateOrUpdateProjectQuotationLine(AxSalesLine salesLine)
        {
            var entity = this.CreateOrUpdateSalesLine(salesLine);

            entity.Properties["ItemId"] = salesLine.AXProjQuote_Item;
            entity.Properties["AccountType"] = "Project";
            entity.Properties["AccountTypeSpecified"] = true;
            entity.Properties["ProjTransType"] = salesLine.AXProjQuote_TransType;
            entity.Properties["ProjTransTypeSpecified"] = true;
            entity.Properties["ProjCategoryId"] = salesLine.AXProjQuote_Category;

            return entity;
        }

        /// <summary>
        /// Writes the five inventory dimension values onto the line's first InventDim entry, adding
        /// one when the list is empty, and does nothing when all five are empty. Every value is
        /// written, empty ones included, so a call with only a color clears the entry's existing
        /// config, site, style and size.
        /// </summary>
        public override void ApplyInventDimToSalesLine(DynamicEntity salesLine, string configId, string siteId, string color, string style, string size)
        {
            if (string.IsNullOrEmpty(configId) &&
                 string.IsNullOrEmpty(siteId) &&
                 string.IsNullOrEmpty(color) &&
                 string.IsNullOrEmpty(style) &&
                 string.IsNullOrEmpty(size))
            {
                //if all values are null or emptystring then do nothing
                return;
            }
            // A null list is handled the same as an empty one: a new entry is added.
            List<DynamicEntity> inventDims = salesLine.GetDynamicValueList("InventDim");
            DynamicEntity dynamicEntity = null;
            if (inventDims != null && inventDims.Count > 0)
            {
                //If AX already has an inventdim value, then we'll used it.
                dynamicEntity = inventDims[0];
            }
            else
            {
                dynamicEntity = salesLine.AddDynamicValueToList("InventDim");
            }

            dynamicEntity.SetValue("action", dynamicEntity.GetValue("action"), true);

            dynamicEntity.SetValue("ConfigId", configId, true);
            dynamicEntity.SetValue("InventSiteId", siteId, true);
            dynamicEntity.SetValue("InventColorId", color, true);
            dynamicEntity.SetValue("InventStyleId", style, true);
            dynamicEntity.SetValue("InventSizeId", size, true);
        }

        /// <summary>
        /// Sets the raw route id on the line; no Specified flag is written alongside it.
        /// </summary>
        public override void ApplyRouteIdToSalesLine(DynamicEntity salesLine, string routeVersionId)
        {
            salesLine.Properties["ItemRouteId"] = routeVersionId;
        }

        /// <summary>
        /// Sets the raw BOM id on the line; no Specified flag is written alongside it.
        /// </summary>
        public override void ApplyBomIdToSalesLine(DynamicEntity salesLine, string bomVersionId)
        {
            salesLine.Properties["ItemBOMId"] = bomVersionId;
        }

        /// <summary>
        /// Creates the BOM version from the default BomVersion instance and names it after the
        /// item. The BOM id is the assembly's existing header id, which may be empty until
        /// ApplyBomIdToBomVersionsFromResults copies the id from the create results. Approval
        /// fields are filled only when the company settings approve BOMs.
        /// </summary>
        public override MSAxEntity CreateBomVersion(AxAssembly assembly)
        {
            MSAxEntity bomVersion = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.BomVersion);

            bomVersion.SetValue("BOMId", assembly.ExistingBomHeaderId, true);
            bomVersion.SetValue("ItemId", assembly.ItemId, true);
            bomVersion.SetValue("Name", assembly.ItemId, true);

            if (this.Context.CompanySettings.ApproveBoms)
            {
                bomVersion.SetValue("Approved", "Yes", true);
                // The approver is the worker id held on the context.
                bomVersion.SetValue("Approver", this.Context.HcmWorkerId, true);
            }

            return bomVersion;
        }

        /// <summary>
        /// Adds a dimension entry to a BOM version. ConfigId is always forced empty here, whatever
        /// the dimension holds; the site is always written, and color, size and style only when
        /// non-empty, so unset ones keep their defaults.
        /// </summary>
        public override DynamicEntity AddInventDimToBomVersion(AxInventDim inventDim, MSAxEntity bomVersion)
        {
            DynamicEntity inventDimBomVersionLine = bomVersion.AddDynamicValueToList("InventDim");

            inventDimBomVersionLine.SetValue("ConfigId", string.Empty, true);
            inventDimBomVersionLine.SetValue("InventSiteId", inventDim.InventSiteId, true);

            if (!string.IsNullOrEmpty(inventDim.InventColorId))
            {
                inventDimBomVersionLine.SetValue("InventColorId", inventDim.InventColorId, true);
            }

            if (!string.IsNullOrEmpty(inventDim.InventSizeId))
            {
                inventDimBomVersionLine.SetValue("InventSizeId", inventDim.InventSizeId, true);
            }

            if (!string.IsNullOrEmpty(inventDim.InventStyleId))
            {
                inventDimBomVersionLine.SetValue("InventStyleId", inventDim.InventStyleId, true);
            }

            return inventDimBomVersionLine;
        }

        /// <summary>
        /// Adds a component line to the version's first BOM table, so AddBomTableToBomVersion must
        /// have run first or the [0] index fails. The line copies the table's BOM id and uses the
        /// company default BOM unit rather than a unit from the component.
        /// </summary>
        public override MSAxEntity AddBomToBomVersion(AxBom component, MSAxEntity bomVersion)
        {
            MSAxEntity bomTable = bomVersion.GetMSAxDynamicValueList("BOMTable")[0];
            MSAxEntity bomLine = bomTable.AddMSAxDynamicValueToList("BOM", MSAxConfigurableType.Bom);

            bomLine.SetValue("BOMId", bomTable.GetValue("BOMId"), true);
            bomLine.SetValue("ItemId", component.ItemId, true);
            bomLine.SetValue("UnitId", this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Bom, "UnitId"), true);
            bomLine.SetValue("BOMQty", component.Quantity, true);

            // Notes are split with the configured delimiter into name/note pairs; each pair
            // becomes one external DocuRefLine of type Note with ExpConfigLineId 0.
            if (!string.IsNullOrEmpty(component.Notes))
            {
                List<ExpDocuRef> expDocuRefs = ExpDocuRef.Parse(component.Notes, AxSettings.NoteDelimiter);
                foreach (ExpDocuRef expDocuRef in expDocuRefs)
                {
                    DynamicEntity expDocuRefLine = bomLine.AddDynamicValueToList("DocuRefLine");
                    expDocuRefLine.SetValue("Name", expDocuRef.Name, true);
                    expDocuRefLine.SetValue("Notes", expDocuRef.Note, true);
                    expDocuRefLine.SetValue("Restriction", "External", true);
                    expDocuRefLine.SetValue("ExpConfigLineId", 0, true);
                    expDocuRefLine.SetValue("TypeId", "Note", true);
                }
            }

            return bomLine;
        }

        /// <summary>
        /// Creates a route version instance and initializes it with the basic info.
        /// </summary>
        /// <param name="assembly">The assembly for which to create a route version.</param>
        /// <returns>The created route version instance.</returns>
        public override MSAxEntity CreateRouteVersion(AxAssembly assembly)
        {
            // Creates the route version from the default RouteVersion instance. When the assembly
            // has no existing route header id, the literal "ExpEmpty" is written as the RouteId.
            // With route approval enabled, the version is also marked active, which BOM versions
            // are not.
            MSAxEntity routeVersion = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.RouteVersion);

            routeVersion.SetValue("RouteId", !String.IsNullOrEmpty(assembly.ExistingRouteHeaderId) ? assembly.ExistingRouteHeaderId : "ExpEmpty", true);
            routeVersion.SetValue("Name", assembly.Name, true);
            routeVersion.SetValue("ItemId", assembly.ItemId, true);

            if (this.Context.CompanySettings.ApproveRoutes)
            {
                routeVersion.SetValue("Approved", "Yes", true);
                routeVersion.SetValue("Approver", this.Context.HcmWorkerId, true);
                routeVersion.SetValue("Active", "Yes", true);
                routeVersion.SetValue("ActiveSpecified", true, true);
            }
            return routeVersion;
        }

        /// <summary>
        /// Mirrors AddInventDimToBomVersion for route versions: ConfigId forced empty, the site
        /// always written, and color, size and style only when non-empty.
        /// </summary>
        public override DynamicEntity AddInventDimToRouteVersion(AxInventDim inventDim, MSAxEntity routeVersion)
        {
            DynamicEntity inventDimRouteVersionLine = routeVersion.AddDynamicValueToList("InventDim");

            inventDimRouteVersionLine.SetValue("ConfigId", string.Empty, true);
            inventDimRouteVersionLine.SetValue("InventSiteId", inventDim.InventSiteId, true);

            if (!string.IsNullOrEmpty(inventDim.InventColorId))
            {
                inventDimRouteVersionLine.SetValue("InventColorId", inventDim.InventColorId, true);
            }

            if (!string.IsNullOrEmpty(inventDim.InventSizeId))
            {
                inventDimRouteVersionLine.SetValue("InventSizeId", inventDim.InventSizeId, true);
            }

            if (!string.IsNullOrEmpty(inventDim.InventStyleId))
            {
                inventDimRouteVersionLine.SetValue("InventStyleId", inventDim.InventStyleId, true);
            }

            return inventDimRouteVersionLine;
        }

        /// <summary>
        /// Creates a RouteTable instance and initializes it with the basic info.
        /// </summary>
        /// <param name="routeVersion">The RouteVersion to which to add the RouteTable.</param>
        /// <param name="assembly">The assembly the RouteVersion belongs to.</param>
        /// <returns>The created RouteTable instance.</returns>
        public override DynamicEntity AddRouteTableToRouteVersion(MSAxEntity routeVersion, AxAssembly assembly)
        {
            // The table copies RouteId and Name from the version, so it must be added after
            // CreateRouteVersion has set them; approval follows the same company setting as the
            // version.
            MSAxEntity routeTable = routeVersion.AddMSAxDynamicValueToList("RouteTable", MSAxConfigurableType.RouteTable);

            routeTable.SetValue("RouteId", routeVersion.GetValue("RouteId"), true);
            routeTable.SetValue("Name", routeVersion.GetValue("Name"), true);

            if (this.Context.CompanySettings.ApproveRoutes)
            {
                routeTable.SetValue("Approved", "Yes", true);
                routeTable.SetValue("Approver", this.Context.HcmWorkerId, true);
            }

            return routeTable;
        }

        /// <summary>
        /// Always returns null; callers receive no route-properties entity from this bridge.
        /// </summary>
        public override MSAxEntity AddRoutePropertiesToRoute(AxRoute axRoute, MSAxEntity route)
        {
            return null;
        }

        /// <summary>
        /// Always returns null as well; no resource requirement is built.
        /// </summary>
        public override MSAxEntity AddRouteResourceRequirementToRouteProperties(AxRoute axRoute, MSAxEntity route, MSAxEntity routeProps)
        {
            //No op.

            return null;
        }

        /// <summary>
        /// Empties the version's RouteTable list in place; AddRouteToRouteVersion then fails on its
        /// [0] index until a table is added again.
        /// </summary>
        public override void ClearRouteTableFromRouteVersion(MSAxEntity routeVersion)
        {
            routeVersion.GetDynamicValueList("RouteTable").Clear();
        }

        /// <summary>
        /// Creates a Route instance and initializes it with the basic info.
        /// </summary>
        /// <param name="axRoute">The calculated route operation.</param>
        /// <param name="routeVersion">The RouteVersion to which to add the Route.</param>
        /// <returns>The created Route instance.</returns>
        public override MSAxEntity AddRouteToRouteVersion(AxRoute axRoute, MSAxEntity routeVersion)
        {
            // Routes go into the version's first RouteTable, so a table must already exist.
            MSAxEntity routeTable = routeVersion.GetMSAxDynamicValueList("RouteTable")[0];
            MSAxEntity route = routeTable.AddMSAxDynamicValueToList("Route", MSAxConfigurableType.Route);

            // RouteId is left empty on each route; applyKeysToVersions later writes the id onto
            // the version, its related entities and their related entities.
            route.SetValue("RouteId", string.Empty, true);
            route.SetValue("OprId", axRoute.OperationId, true);
            route.SetValue("OprNum", axRoute.OperationNum, true);

            // Same note parsing as BOM lines: one external DocuRefLine of type Note per parsed
            // pair.
            if (!string.IsNullOrEmpty(axRoute.Notes))
            {
                List<ExpDocuRef> expDocuRefs = ExpDocuRef.Parse(axRoute.Notes, AxSettings.NoteDelimiter);
                foreach (ExpDocuRef expDocuRef in expDocuRefs)
                {
                    DynamicEntity expDocuRefLine = route.AddDynamicValueToList("DocuRefLine");
                    expDocuRefLine.SetValue("Name", expDocuRef.Name, true);
                    expDocuRefLine.SetValue("Notes", expDocuRef.Note, true);
                    expDocuRefLine.SetValue("Restriction", "External", true);
                    expDocuRefLine.SetValue("ExpConfigLineId", 0, true);
                    expDocuRefLine.SetValue("TypeId", "Note", true);
                }
            }

            return route;
        }

        public override IEnumerable<DynamicEntity> GetBomTablesFromBomVersion(MSAxEntity savedBomVersion)
        {
            // Returns the live list, so changes made by the caller affect the version itself.
            return savedBomVersion.GetDynamicValueList("BOMTable");
        }

        public override IEnumerable<DynamicEntity> GetBomsFromBomTable(MSAxEntity convertedBomTable)
        {
            // Live BOM line list of the given table.
            return convertedBomTable.GetDynamicValueList("BOM");
        }

        public override IEnumerable<DynamicEntity> GetRouteTablesFromRouteVersion(MSAxEntity savedRouteVersion)
        {
            // Live route table list of the version.
            return savedRouteVersion.GetDynamicValueList("RouteTable");
        }

        public override IEnumerable<DynamicEntity> GetRoutesFromRouteTable(MSAxEntity convertedRouteTable)
        {
            // Live route list of the given table.
            return convertedRouteTable.GetDynamicValueList("Route");
        }

        #region Lean Schedule Items
        /// <summary>
        /// Returns the AX LeanScheduleItem that matches the given lean schedule single line entry.
        /// </summary>
        /// <param name="leanScheduleItem">An object representing the data of the lean schedule item line.</param>
        /// <returns>An object representing the AX LeanScheduledItem.</returns>
        public override MSAxEntity FindLeanScheduleItemSingleEntry(AxLeanScheduleItem leanScheduleItem)
        {
            // The values are positional; GetEntity receives them in this order: group name, work
            // cell, dimension id, item id, config id.
            string[] criteriaValues = new string[] 
                    { leanScheduleItem.ScheduleGroupName, 
                        leanScheduleItem.WorkCell, 
                        leanScheduleItem.InventDimId, 
                        leanScheduleItem.ItemId, 
                        leanScheduleItem.ConfigId };

            return AxProxiesManager.GetEntity(this.Context, MSAxConfigurableType.LeanScheduleItemSingle, criteriaValues);
        }

        /// <summary>
        /// Creates a new lean schedule item from a lean schedule item that the user finished working with.
        /// </summary>
        /// <param name="leanScheduleItem">The lean schedule item changed by the user.</param>
        /// <returns>A newly created representation of lean schedule item that, when passed to create, will create a new single entry lean schedule item in AX.</returns>
        public override MSAxEntity CreateLeanScheduleItemEntrySingle(AxLeanScheduleItem leanScheduleItem)
        {
            // Builds a single-item lean schedule entry from the default instance. A known
            // InventDimId is referenced directly; otherwise a new InventDim entry carries the
            // config id with an empty site.
            MSAxEntity entrySingle = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.LeanScheduleItemSingle);

            if (!String.IsNullOrEmpty(leanScheduleItem.InventDimId))
            {
                entrySingle.SetValue("InventDimId", leanScheduleItem.InventDimId, true);
            }
            else
            {
                DynamicEntity inventDim = entrySingle.AddDynamicValueToList("InventDim");
                inventDim.SetValue("ConfigId", leanScheduleItem.ConfigId, true);
                inventDim.SetValue("InventSiteId", string.Empty, true);
            }

            entrySingle.SetValue("ItemId", leanScheduleItem.ItemId, true);

            // Exactly one GroupItem is added, with EntryType "Item"; the throughput getters and
            // setters below always read and write entry 0.
            DynamicEntity line = entrySingle.AddDynamicValueToList("GroupItem");
            line.SetValue("ThroughputRatio", leanScheduleItem.ThroughputRatio, true);
            line.SetValue("EntryType", "Item", true);
            // Creates the ScheduleGroup value first so the next GetDynamicValue returns an
            // instance to fill with the group name and work cell.
            line.MakeValueEmptyInstance("ScheduleGroup");

            DynamicEntity scheduleGroup = line.GetDynamicValue("ScheduleGroup");
            scheduleGroup.SetValue("Name", leanScheduleItem.ScheduleGroupName, true);
            scheduleGroup.SetValue("WorkCell_WrkCtrId", leanScheduleItem.WorkCell, true);

            return entrySingle;
        }

        /// <summary>
        /// Returns the current throughput of the lean schedule group entry.
        /// </summary>
        /// <param name="entryGroup">An object representing the MSAxEntity lean schedule group entry.</param>
        /// <returns>A decimal representing the value of the throughput ratio.</returns>
        public override decimal GetLeanScheduleItemGroupEntryTroughput(MSAxEntity entryGroup)
        {
            // Unboxes the first GroupItem's ratio; the cast throws InvalidCastException if the
            // stored value is not a boxed decimal.
            return (decimal)entryGroup.GetDynamicValueFromList("GroupItem", 0).GetValue("ThroughputRatio");
        }

        /// <summary>
        /// Returns a lean schedule group entry with an adjusted throughput ratio.
        /// </summary>
        /// <param name="entryGroup">An object representing the MSAxEntity lean schedule group entry.</param>
        /// <param name="throughputRatio">The decimal value to assign to the ThroughputRatio of the LeanSchedulerGroupEntry.</param>
        public override void SetLeanScheduleItemGroupEntryThroughput(MSAxEntity entryGroup, decimal throughputRatio)
        {
            // Overwrites the ratio on the first GroupItem in place; the entity passed in is
            // modified, and nothing is returned.
            entryGroup.GetDynamicValueFromList("GroupItem", 0).SetValue("ThroughputRatio", throughputRatio, true);
        }

        /// <summary>
        /// Creates a new lean schedule group from a lean schedule item that the user finished working with.
        /// </summary>
        /// <param name="leanScheduleItem">The lean schedule item changed by the user.</param>
        /// <returns>A newly created representation of lean schedule item that, when passed to create, will create a new group lean schedule item in AX.</returns>
        public override MSAxEntity CreateLeanScheduleItemGroupSingle(AxLeanScheduleItem leanScheduleItem)
        {
            // Builds a group lean schedule entry keyed by allocation id instead of item and
            // dimension, with EntryType "Group"; the rest mirrors the single-item builder.
            MSAxEntity entrySingle = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.LeanScheduleItemGroup);

            entrySingle.SetValue("AllocationId", leanScheduleItem.AllocationId, true);

            DynamicEntity line = entrySingle.AddDynamicValueToList("GroupItem");
            line.SetValue("ThroughputRatio", leanScheduleItem.ThroughputRatio, true);
            line.SetValue("EntryType", "Group", true);
            line.MakeValueEmptyInstance("ScheduleGroup");

            DynamicEntity scheduleGroup = line.GetDynamicValue("ScheduleGroup");
            scheduleGroup.SetValue("Name", leanScheduleItem.ScheduleGroupName, true);
            scheduleGroup.SetValue("WorkCell_WrkCtrId", leanScheduleItem.WorkCell, true);
            return entrySingle;
        }

        /// <summary>
        /// Returns the current throughput of the lean schedule single entry.
        /// </summary>
        /// <param name="entrySingle">An object representing the MSAxEntity lean schedule single entry.</param>
        /// <returns>A decimal representing the value of the throughput ratio.</returns>
        public override decimal GetLeanScheduleItemSingleEntryTroughput(MSAxEntity entrySingle)
        {
            // Same unboxing rule as the group getter: the value must be a boxed decimal.
            return (decimal)entrySingle.GetDynamicValueFromList("GroupItem", 0).GetValue("ThroughputRatio");
        }

        /// <summary>
        /// Returns a lean schedule single entry with an adjusted throughput ratio.
        /// </summary>
        /// <param name="entrySingle">An object representing the MSAxEntity lean schedule single entry.</param>
        /// <param name="throughputRatio">The decimal value to assign to the ThroughputRatio of the LeanSchedulerSingleEntry.</param>
        public override void SetLeanScheduleItemSingleEntryThroughput(MSAxEntity entrySingle, decimal throughputRatio)
        {
            // Overwrites the first GroupItem's ratio in place.
            entrySingle.GetDynamicValueFromList("GroupItem", 0).SetValue("ThroughputRatio", throughputRatio, true);
        }
        #endregion

        public override MSAxEntity CreateProductMaster(AxItem item)
        {
            // Builds a product master from the default instance plus four company defaults read
            // under the Product type. The item id serves as display number, identifier and the
            // product key of each dimension group entry, and one entry is added to each child
            // list.
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.ProductMaster);
            string storageDimensionGroup = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "StorageDimensionGroup");
            string trackingDimensionGroup = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "TrackingDimensionGroup");
            string productDimensionGroup = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "ProductDimensionGroup");
            string language = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "Language");

            entity.SetValue("DisplayProductNumber", item.ItemId, true);
            entity.SetValue("ProductType", "Item", true);
            entity.SetValue("SearchName", item.SearchName, true);
            // Only the master sets the variant configuration technology; CreateProduct leaves it
            // out.
            entity.SetValue("VariantConfigurationTechnology", item.VariantTechnology, true);

            DynamicEntity identifier = entity.AddDynamicValueToList("Identifier");
            identifier.SetValue("ProductNumber", item.ItemId, true);


            DynamicEntity storageDimGroup = entity.AddDynamicValueToList("StorageDimGroup");
            storageDimGroup.SetValue("Product", item.ItemId, true);
            storageDimGroup.SetValue("StorageDimensionGroup", storageDimensionGroup, true);

            DynamicEntity trackingDimGroup = entity.AddDynamicValueToList("TrackingDimGroup");
            trackingDimGroup.SetValue("Product", item.ItemId, true);
            trackingDimGroup.SetValue("TrackingDimensionGroup", trackingDimensionGroup, true);

            DynamicEntity productDimGroup = entity.AddDynamicValueToList("ProductDimGroup");
            productDimGroup.SetValue("Product", item.ItemId, true);
            productDimGroup.SetValue("ProductDimensionGroup", productDimensionGroup, true);

            // The display name goes into a translation for the company's default language.
            DynamicEntity translation = entity.AddDynamicValueToList("Translation");
            translation.SetValue("LanguageId", language, true);
            translation.SetValue("Name", item.DisplayName, true);

            return entity;
        }

        public override MSAxEntity CreateProduct(AxItem item)
        {
            // Same shape as CreateProductMaster, without the product dimension group and without
            // the variant technology.
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.Product);
            string storageDimensionGroup = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "StorageDimensionGroup");
            string trackingDimensionGroup = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "TrackingDimensionGroup");
            string language = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "Language");

            entity.SetValue("DisplayProductNumber", item.ItemId, true);
            entity.SetValue("ProductType", "Item", true);
            entity.SetValue("SearchName", item.SearchName, true);

            DynamicEntity identifier = entity.AddDynamicValueToList("Identifier");
            identifier.SetValue("ProductNumber", item.ItemId, true);


            DynamicEntity storageDimGroup = entity.AddDynamicValueToList("StorageDimGroup");
            storageDimGroup.SetValue("Product", item.ItemId, true);
            storageDimGroup.SetValue("StorageDimensionGroup", storageDimensionGroup, true);

            DynamicEntity trackingDimGroup = entity.AddDynamicValueToList("TrackingDimGroup");
            trackingDimGroup.SetValue("Product", item.ItemId, true);
            trackingDimGroup.SetValue("TrackingDimensionGroup", trackingDimensionGroup, true);

            DynamicEntity translation = entity.AddDynamicValueToList("Translation");
            translation.SetValue("LanguageId", language, true);
            translation.SetValue("Name", item.DisplayName, true);

            return entity;
        }

        public override MSAxEntity CreateReleasedProductMaster(AxItem item)
        {
            // Builds a released product master from five company defaults. PmfProductType is set
            // only when the entity type has that property, the default order type is Production,
            // and the same unit id is used for inventory, purchase and sales.
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.ReleasedProductMaster);
            string storageDimensionGroup = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "StorageDimensionGroup");
            string trackingDimensionGroup = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "TrackingDimensionGroup");
            string unitId = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "UnitId");
            string modelGroupItem = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventModelGroupItem");
            string itemGroupItem = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventItemGroupItem");
            entity.SetValue("ItemId", item.ItemId, true);
            entity.SetValue("Product", item.ItemId, true);
            // The property check keeps entity types without PmfProductType from receiving it.
            if (entity.Properties.Contains("PmfProductType"))
            {
                entity.SetValue("PmfProductType", "BOM", true);
            }

            #region Supply Type
            DynamicEntity inventItemSetupSupplyType = entity.AddDynamicValueToList("InventItemSetupSupplyType");
            inventItemSetupSupplyType.SetValue("ItemId", item.ItemId, true);
            inventItemSetupSupplyType.SetValue("DefaultOrderType", "Production", true);
            #endregion

            #region Storage

            DynamicEntity storageDimGroup = entity.AddDynamicValueToList("StorageDimensionGroup");
            storageDimGroup.SetValue("ItemId", item.ItemId, true);
            storageDimGroup.SetValue("StorageDimensionGroup", storageDimensionGroup, true);

            DynamicEntity trackingDimGroup = entity.AddDynamicValueToList("TrackingDimensionGroup");
            trackingDimGroup.SetValue("ItemId", item.ItemId, true);
            trackingDimGroup.SetValue("TrackingDimensionGroup", trackingDimensionGroup, true);
            #endregion

            #region Units
            // One unit entry per module, each keyed by the item id and sharing the company default
            // unit.
            DynamicEntity invent = entity.AddDynamicValueToList("Invent");
            invent.SetValue("ItemId", item.ItemId, true);
            invent.SetValue("UnitId", unitId, true);

            DynamicEntity purch = entity.AddDynamicValueToList("Purch");
            purch.SetValue("ItemId", item.ItemId, true);
            purch.SetValue("UnitId", unitId, true);

            DynamicEntity sales = entity.AddDynamicValueToList("Sales");
            sales.SetValue("ItemId", item.ItemId, true);
            sales.SetValue("UnitId", unitId, true);
            #endregion

            #region Grouping
            // Model group and item group come from company defaults, not from the item.
            DynamicEntity inventModelGroupItem = entity.AddDynamicValueToList("InventModelGroupItem");
            inventModelGroupItem.SetValue("ItemId", item.ItemId, true);
            inventModelGroupItem.SetValue("ModelGroupId", modelGroupItem, true);

            DynamicEntity inventItemGroupItem = entity.AddDynamicValueToList("InventItemGroupItem");
            inventItemGroupItem.SetValue("ItemId", item.ItemId, true);
            inventItemGroupItem.SetValue("ItemGroupId", itemGroupItem, true);
            #endregion
            return entity;
        }

        public override MSAxEntity CreateReleasedProduct(AxItem item)
        {
            // Like CreateReleasedProductMaster but without supply type or storage and tracking
            // groups; here PmfProductType is set with no property check.
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.ReleasedProduct);
            string unitId = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "UnitId");
            string modelGroupItem = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventModelGroupItem");
            string itemGroupItem = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "InventItemGroupItem");
            entity.SetValue("ItemId", item.ItemId, true);
            entity.SetValue("Product", item.ItemId, true);
            entity.SetValue("PmfProductType", "BOM", true);

            #region Units
            DynamicEntity invent = entity.AddDynamicValueToList("Invent");
            invent.SetValue("ItemId", item.ItemId, true);
            invent.SetValue("UnitId", unitId, true);

            DynamicEntity purch = entity.AddDynamicValueToList("Purch");
            purch.SetValue("ItemId", item.ItemId, true);
            purch.SetValue("UnitId", unitId, true);

            DynamicEntity sales = entity.AddDynamicValueToList("Sales");
            sales.SetValue("ItemId", item.ItemId, true);
            sales.SetValue("UnitId", unitId, true);
            #endregion

            #region Grouping
            DynamicEntity inventModelGroupItem = entity.AddDynamicValueToList("InventModelGroupItem");
            inventModelGroupItem.SetValue("ItemId", item.ItemId, true);
            inventModelGroupItem.SetValue("ModelGroupId", modelGroupItem, true);

            DynamicEntity inventItemGroupItem = entity.AddDynamicValueToList("InventItemGroupItem");
            inventItemGroupItem.SetValue("ItemId", item.ItemId, true);
            inventItemGroupItem.SetValue("ItemGroupId", itemGroupItem, true);
            #endregion
            return entity;
        }

        public override MSAxEntity CreateInventDimCombination(AxItem item, string variantId, string configId)
        {
            // Only the distinct variant id and item id are written; everything else comes from the
            // default instance.
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.InventDimCombination);

            entity.SetValue("DistinctProductVariant", variantId, true);
            entity.SetValue("ItemId", item.ItemId, true);

            return entity;
        }

        public override void ApplyRecIdFromResult(MSAxEntity entity, MSAxEntity result)
        {
            // Copies the record id from a create result: the first array value's first KeyData
            // entry is read and its Value parsed as a long. For example "12345" becomes 12345L and
            // is stored as RecId; a null result or an unparsable value leaves the entity
            // unchanged.
            if (result != null)
            {
                var value = (result.ArrayValues[0].GetDynamicValueList("KeyData")[0].GetValue("Value")).ToString();
                long recId = 0;
                if (long.TryParse(value, out recId))
                {
                    entity.SetValue("RecId", recId, true);
                }
            }
        }

        public override bool ValidateInventDimCombination(string formattedVariantId, AxItem item)
        {
            // Asks the item validation service about the variant id within the company named on
            // the AX identifier; the service's answer is returned as is.
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::ValidateInventDimCombination ServiceType: Exp_ItemValidationService MessageId: "+ callContext.MessageId))
                using (Exp_ItemValidationServiceClient serviceClient = Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials())) {
                    return serviceClient.validateInventDimCombination(callContext, formattedVariantId, this.Context.AxIdentifier.Company.Name);
                }
        }

        public override bool ValidateProductVariant(string formattedVariantId, AxItem item)
        {
            // Validates the variant against the item's id; the boolean comes straight from the
            // service.
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::ValidateProductVariant ServiceType: Exp_ItemValidationService MessageId: "+callContext.MessageId))
                using (Exp_ItemValidationServiceClient serviceClient = Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
                {
                    return serviceClient.validateDistinctProductVariant(callContext, formattedVariantId, item.ItemId);
                }
        }

        /// <summary>
        /// Builds a product variant with one VariantDimValue entry per non-empty dimension among
        /// config, color, style and size. CrmProductDesc, when present, is used both as search name
        /// and display name; otherwise the item's search name and the variant id are used.
        /// </summary>
        public override MSAxEntity CreateProductVariant(AxItem item, string formattedVariantId, string configId)
        {
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.ProductVariant);
            string language = this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Product, "Language");

            string searchName = !string.IsNullOrEmpty(item.CrmProductDesc) ? item.CrmProductDesc : item.SearchName;
            entity.SetValue("DisplayProductNumber", formattedVariantId, true);
            entity.SetValue("ProductType", "Item", true);
            entity.SetValue("SearchName", searchName, true);
            entity.SetValue("ProductMaster", item.ItemId, true);

            DynamicEntity translation = entity.AddDynamicValueToList("Translation");
            translation.SetValue("LanguageId", language, true);
            string displayName = !string.IsNullOrEmpty(item.CrmProductDesc) ? item.CrmProductDesc : formattedVariantId;
            translation.SetValue("Name", displayName, true);

            if (!string.IsNullOrEmpty(configId))
            {
                // The second argument names the concrete entity type of the list element, which
                // differs per dimension.
                DynamicEntity configDimValue = entity.AddDynamicValueToList("VariantDimValue", "AxdEntity_VariantDimValue_EcoResProductVariantConfiguration");
                configDimValue.SetValue("DistinctProductVariant", formattedVariantId, true);
                // The attribute number is a literal for config, color and size, while style takes
                // its number from AxSettings.StyleDimensionId.
                configDimValue.SetValue("ProductDimensionAttribute", 3170, true);
                configDimValue.SetValue("Configuration", configId, true);

                DynamicEntity config = configDimValue.AddDynamicValueToList("EcoResConf");
                config.SetValue("Name", configId, true);
            }

            if (!string.IsNullOrEmpty(item.Color))
            {
                DynamicEntity colorDimValue = entity.AddDynamicValueToList("VariantDimValue", "AxdEntity_VariantDimValue_EcoResProductVariantColor");
                colorDimValue.SetValue("DistinctProductVariant", formattedVariantId, true);
                colorDimValue.SetValue("ProductDimensionAttribute", 3169, true);
                colorDimValue.SetValue("Color", item.Color, true);

                DynamicEntity color = colorDimValue.AddDynamicValueToList("EcoResColor");
                color.SetValue("Name", item.Color, true);
            }

            if (!string.IsNullOrEmpty(item.Style))
            {
                // A style without a configured StyleDimensionId throws ArgumentException; entries
                // added for config and color before this point are left on an entity the caller
                // never receives.
                if (!AxSettings.StyleDimensionId.HasValue)
                {
                    throw new ArgumentException(string.Format("You have provided a style for product '{0}' but the StyleDimensionId has not been set in the Renlerio Web.Config file. Please provide the correct Product Dimension Attribute value for Style and try again.", formattedVariantId));
                }

                DynamicEntity styleDimValue = entity.AddDynamicValueToList("VariantDimValue", "AxdEntity_VariantDimValue_EcoResProductVariantStyle");
                styleDimValue.SetValue("DistinctProductVariant", formattedVariantId, true);
                styleDimValue.SetValue("ProductDimensionAttribute", AxSettings.StyleDimensionId, true);
                styleDimValue.SetValue("Style", item.Style, true);

                DynamicEntity style = styleDimValue.AddDynamicValueToList("EcoResStyle");
                style.SetValue("Name", item.Style, true);
            }

            if (!string.IsNullOrEmpty(item.Size))
            {
                DynamicEntity sizeDimValue = entity.AddDynamicValueToList("VariantDimValue", "AxdEntity_VariantDimValue_EcoResProductVariantSize");
                sizeDimValue.SetValue("DistinctProductVariant", formattedVariantId, true);
                sizeDimValue.SetValue("ProductDimensionAttribute", 3173, true);
                sizeDimValue.SetValue("Size", item.Size, true);

                DynamicEntity size = sizeDimValue.AddDynamicValueToList("EcoResSize");
                size.SetValue("Name", item.Size, true);
            }

            return entity;
        }

        public override bool ValidateMasterDimensionConfig(string itemId, string configId)
        {
            // Returns the service's answer on whether the configuration already exists for the
            // product master.
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::ValidateMasterDimensionConfig ServiceType: Exp_ItemValidationService MessageId: "+ callContext.MessageId))
                using (Exp_ItemValidationServiceClient serviceClient = Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials())) {
                    return serviceClient.validateProductMasterConfiguration(callContext, itemId, configId);
                }
        }

        public override MSAxEntity CreateMasterDimensionConfig(string configId, AxItem item)
        {
            // Builds a master-dimension configuration entry for the item and adds an EcoResConf
            // entry named after the config id.
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.MasterDimensionConfig);

            entity.SetValue("ConfigProductMaster", item.ItemId, true);
            entity.SetValue("Configuration", configId, true);

            // The attribute is written only when the entity type has the property.
            if (entity.Properties.Contains("ConfigProductDimensionAttribute"))
            {
                entity.SetValue("ConfigProductDimensionAttribute", 3170, true);
            }
            DynamicEntity config = entity.AddDynamicValueToList("EcoResConf");
            config.SetValue("Name", configId, true);

            return entity;
        }

        public override bool ValidateMasterDimensionStyle(string itemId, string styleId)
        {
            // Returns the service's answer for the style value on this master.
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::ValidateMasterDimensionStyle ServiceType: Exp_ItemValidationService MessageId: "+ callContext.MessageId))
                using (Exp_ItemValidationServiceClient serviceClient = Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
                {
                    return serviceClient.validateProductMasterStyle(callContext, itemId, styleId);
                }
        }

        public override MSAxEntity CreateMasterDimensionStyle(AxItem item)
        {
            // Builds a style entry and its EcoResStyle name; the attribute is written only when
            // the property exists.
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.MasterDimensionStyle);

            entity.SetValue("StyleProductMaster", item.ItemId, true);
            entity.SetValue("Style", item.Style, true);

            if (entity.Properties.Contains("StyleProductDimensionAttribute"))
            {
                entity.SetValue("StyleProductDimensionAttribute", 100605, true);
            }
            DynamicEntity style = entity.AddDynamicValueToList("EcoResStyle");
            style.SetValue("Name", item.Style, true);

            return entity;
        }

        public override bool ValidateMasterDimensionColor(string itemId, string colorId)
        {
            // Returns the service's answer for the color value on this master.
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::ValidateMasterDimensionColor ServiceType: Exp_ItemValidationService MessageId: "+ callContext.MessageId))
                using (Exp_ItemValidationServiceClient serviceClient = Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
                {
                    return serviceClient.validateProductMasterColor(callContext, itemId, colorId);
                }
        }

        public override MSAxEntity CreateMasterDimensionColor(AxItem item)
        {
            // Builds a color entry and its EcoResColor name; the attribute is written only when
            // the property exists.
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.MasterDimensionColor);

            entity.SetValue("ColorProductMaster", item.ItemId, true);
            entity.SetValue("Color", item.Color, true);

            if (entity.Properties.Contains("ColorProductDimensionAttribute"))
            {
                entity.SetValue("ColorProductDimensionAttribute", 100605, true);
            }
            DynamicEntity color = entity.AddDynamicValueToList("EcoResColor");
            color.SetValue("Name", item.Color, true);

            return entity;
        }

        public override bool ValidateMasterDimensionSize(string itemId, string sizeId)
        {
            // Returns the service's answer for the size value on this master.
            CallContext callContext = this._context.GetCallContext();
            using(new DiagTiming(_diagLog,"AX2012DataBridge::ValidateMasterDimensionSize ServiceType: Exp_ItemValidationService MessageId: "+ callContext.MessageId))
                using (Exp_ItemValidationServiceClient serviceClient = Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials())) {
                    return serviceClient.validateProductMasterSize(callContext, itemId, sizeId);
                }
        }

        public override MSAxEntity CreateMasterDimensionSize(AxItem item)
        {
            // Builds a size entry and its EcoResSize name; the attribute is written only when the
            // property exists.
            MSAxEntity entity = AxProxiesManager.GetDefaultEntityInstance(this.Context, MSAxConfigurableType.MasterDimensionSize);

            entity.SetValue("SizeProductMaster", item.ItemId, true);
            entity.SetValue("Size", item.Size, true);

            if (entity.Properties.Contains("SizeProductDimensionAttribute"))
            {
                entity.SetValue("SizeProductDimensionAttribute", 100605, true);
            }
            DynamicEntity size = entity.AddDynamicValueToList("EcoResSize");
            size.SetValue("Name", item.Size, true);

            return entity;
        }

        /// <summary>
        /// Reads the configuration record for the context's entity id and type, records its RecId
        /// and document hash on the context, and returns the XML, decompressed when stored as
        /// base64. Returns an empty string when no record is found or its XML is empty;
        /// SaveConfigurationXml depends on the context side effects.
        /// </summary>
        public override string GetConfigXml()
        {
            using (var configClient = Ax2012ProxyGenerator.GenerateConfigurationProxy(_context.AxIdentifier, _context.GetCredentials()))
            {
            configClient.Open();
            var callContext = new CallContext();
            // The call context carries only the company, as in SaveConfigurationXml.
            callContext.Company = _context.EntityIdentifier.Company;

            QueryCriteria queryCriteria = new QueryCriteria();

            CriteriaElement configIdCriteria = new CriteriaElement();
            configIdCriteria.DataSourceName = "Exp_ConfigurationTable";
            configIdCriteria.FieldName = "ConfigId";
            configIdCriteria.Operator = Operator.Equal;
            // Matches the entity id exactly; the type criterion below uses the enum name.
            configIdCriteria.Value1 = _context.EntityIdentifier.Id;

            CriteriaElement configTypeCriteria = new CriteriaElement();
            configTypeCriteria.DataSourceName = "Exp_ConfigurationTable";
            configTypeCriteria.FieldName = "ConfigType";
            configTypeCriteria.Operator = Operator.GreaterOrEqual; // ConfigType enum in AX is set to Value of -1, should consider adding this to BaseDataAccess in Renlerio framework and using it there instead
            configTypeCriteria.Value1 = _context.EntityIdentifier.Type.ToString();
            queryCriteria.CriteriaElement = new CriteriaElement[] { configIdCriteria, configTypeCriteria };
            AxdExp_Configuration result = configClient.find(callContext, queryCriteria);

            // Only the first returned record is used; its RecId and hash replace what the context
            // held.
            if (result != null && result.Exp_ConfigurationTable != null)
            {
                _context.ExpConfigRecId = result.Exp_ConfigurationTable[0].RecId;
                _context.ExpConfigDocumentHash = result.Exp_ConfigurationTable[0]._DocumentHash;
                var configXml = result.Exp_ConfigurationTable[0].ConfigXml;
                if (string.IsNullOrEmpty(configXml)) return string.Empty;

                // Stored plain XML starts with '<', which is not a base64 character, so it passes
                // through unchanged; only values compressed by SaveConfigurationXml are
                // decompressed.
                if (AxUtility.IsBase64(configXml))
                    CompressionUtil.DecompressFromBase64(configXml, out configXml);

                return configXml;
            }

            return string.Empty;
            }
        }

        /// <summary>
        /// Returns the AX LeanScheduleItem that matches the given lean schedule group line entry.
        /// </summary>
        /// <param name="leanScheduleItem">An object representing the data of the lean schedule item line.</param>
        /// <returns>An object representing the AX LeanScheduledItem.</returns>
        public override MSAxEntity FindLeanScheduleItemGroupEntry(AxLeanScheduleItem leanScheduleItem)
        {
            // Positional criteria for group entries: group name, work cell, allocation id.
            string[] criteriaValues = new string[] 
                    { leanScheduleItem.ScheduleGroupName, 
                        leanScheduleItem.WorkCell, 
                        leanScheduleItem.AllocationId };

            return AxProxiesManager.GetEntity(this.Context, MSAxConfigurableType.LeanScheduleItemGroup, criteriaValues);
        }

        public override string GetBomIdFromBomVersion(MSAxEntity bomVersion)
        {
            // Null when the BOM id is missing or not a string.
            return bomVersion.GetValue("BOMId") as string;
        }

        public override AxInventDim GetInventDimFromBomVersion(MSAxEntity bomVersion)
        {
            // Combines the version's own InventDimId with the values of its first InventDim entry,
            // which must exist or the read fails.
            var inventDim = new AxInventDim();

            DynamicEntity inventDimEntity = bomVersion.GetDynamicValueFromList("InventDim", 0);

            inventDim.InventDimId = bomVersion.GetValue("InventDimId") as string;
            inventDim.InventSiteId = inventDimEntity.GetValue("InventSiteId") as string;
            inventDim.InventColorId = inventDimEntity.GetValue("InventColorId") as string;
            inventDim.InventSizeId = inventDimEntity.GetValue("InventSizeId") as string;
            inventDim.InventStyleId = inventDimEntity.GetValue("InventStyleId") as string;
            inventDim.ConfigId = inventDimEntity.GetValue("ConfigId") as string;

            return inventDim;
        }

        public override AxInventDim GetInventDimFromRouteVersion(MSAxEntity routeVersion)
        {
            // Same mapping as for BOM versions: dimension id from the version, the rest from its
            // first InventDim entry.
            var inventDim = new AxInventDim();

            DynamicEntity inventDimEntity = routeVersion.GetDynamicValueFromList("InventDim", 0);

            inventDim.InventDimId = routeVersion.GetValue("InventDimId") as string;
            inventDim.InventSiteId = inventDimEntity.GetValue("InventSiteId") as string;
            inventDim.InventColorId = inventDimEntity.GetValue("InventColorId") as string;
            inventDim.InventSizeId = inventDimEntity.GetValue("InventSizeId") as string;
            inventDim.InventStyleId = inventDimEntity.GetValue("InventStyleId") as string;
            inventDim.ConfigId = inventDimEntity.GetValue("ConfigId") as string;

            return inventDim;
        }

        public override string GetRouteIdFromRouteVersion(MSAxEntity routeVersion)
        {
            // Null when the route id is missing or not a string.
            return routeVersion.GetValue("RouteId") as string;
        }

        /// <summary>
        /// Activates the Bom versions from their creation Result information.
        /// </summary>
        /// <param name="bomResults">The creation Result information.</param>
        public override void ActivateBomVersionsFromCreationResult(List<DynamicEntity> bomResults)
        {
            // Get the RecIDs from the create bom version results.
            using (Exp_BomBillsofMaterialsServiceClient client = Ax2012ProxyGenerator.GenerateBomProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
            {
                // One opened client serves every activation in the loop and is disposed after the
                // last one.
                client.Open();

                foreach (DynamicEntity result in bomResults)
                {
                    List<DynamicEntity> keyDataList = result.GetDynamicValueList("KeyData");

                    foreach (DynamicEntity keyData in keyDataList)
                    {
                        // Only key fields named RecId are used; other key fields in a result are
                        // skipped.
                        if ((keyData.GetValue("Field") as string).AreEqual("RecId"))
                        {
                            string recId = keyData.GetValue("Value") as string;

                            if (!string.IsNullOrEmpty(recId))
                            {
                                // Each activation gets its own call context with the AX
                                // identifier's company and a new GUID MessageId, so each timing
                                // line can be matched to one call.
                                CallContext callContext = new CallContext();
                                callContext.Company = this.Context.AxIdentifier.Company.Name;
                                callContext.MessageId = Guid.NewGuid().ToString();

                                using(new DiagTiming(_diagLog,"SalesLineBomRouteWorker::ActivateBoms ServiceType: Exp_BomBillsofMaterialsServiceClient MessageId: "+ callContext.MessageId))
                                    client.activate(callContext, long.Parse(recId));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing; single versions are activated through the list-based methods.
        /// </summary>
        public override void ActivateBomVersion(string bomId, string itemId, AxInventDim dimensions)
        {
            //NO OP
        }

        /// <summary>
        /// Activates saved BOM versions by their RecId. A version qualifies only when RecId holds a
        /// boxed long, as written by ApplyRecIdFromResult and applyKeysToVersions; a RecId stored
        /// as a string or not set is skipped without error.
        /// </summary>
        public override void ActivateBomVersions(List<MSAxEntity> bomVersions)
        {
            using(Exp_BomBillsofMaterialsServiceClient client = Ax2012ProxyGenerator.GenerateBomProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
            {
                client.Open();
                foreach(MSAxEntity bomVersion in bomVersions)
                {
                    var recIdProperty = bomVersion.Properties.GetProperty("RecId");
                    long bomVersionRecId;
                    if(recIdProperty != null && recIdProperty.Value is long)
                    {
                        bomVersionRecId = (long)recIdProperty.Value;
                        var callContext = new CallContext() {
                            Company = this.Context.AxIdentifier.Company.Name,
                            MessageId = Guid.NewGuid().ToString()
                        };
                        using(new DiagTiming(_diagLog,"SalesLineBomRouteWorker::ActivateBoms ServiceType: Exp_BomBillsofMaterialsServiceClient MessageId: "+callContext.MessageId))
                        {
                            client.activate(callContext, bomVersionRecId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Activates the Route versions from their creation Result information.
        /// </summary>
        /// <param name="routeResults">The creation Result information.</param>
        public override void ActivateRouteVersionsFromCreationResult(List<DynamicEntity> routeResults)
        {
            // Get the RecIDs from the create route version results.
            using (Exp_ItemValidationServiceClient client =  Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
            {
                // Route activation goes through the item validation client's ActivateRoute, which
                // also receives the company name as an argument.
                client.Open();

                foreach (DynamicEntity result in routeResults)
                {
                    List<DynamicEntity> keyDataList = result.GetDynamicValueList("KeyData");

                    foreach (DynamicEntity keyData in keyDataList)
                    {
                        // As for BOMs, only RecId key fields with a non-empty value lead to an
                        // activation call.
                        if ((keyData.GetValue("Field") as string).AreEqual("RecId"))
                        {
                            string recId = keyData.GetValue("Value") as string;

                            if (!string.IsNullOrEmpty(recId))
                            {
                                CallContext callContext = new CallContext();
                                callContext.Company = this.Context.AxIdentifier.Company.Name;
                                callContext.MessageId = Guid.NewGuid().ToString();

                                using(new DiagTiming(_diagLog,"SalesLineBomRouteWorker::ActivateRoutes ServiceType:Exp_RoutesServiceClient MessageId: " + callContext.MessageId))
                                    client.ActivateRoute(callContext, long.Parse(recId), this.Context.AxIdentifier.Company.Name);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Activates route versions whose RecId is a boxed long, skipping the rest, with a fresh
        /// MessageId per call.
        /// </summary>
        public override void ActivateRouteVersions(List<MSAxEntity> routeVersions)
        {
            using(Exp_ItemValidationServiceClient client = Ax2012ProxyGenerator.GenerateItemValidationProxy(this.Context.AxIdentifier, this.Context.GetCredentials()))
            {
                client.Open();
                foreach(MSAxEntity routeVersion in routeVersions)
                {
                    var recIdProperty = routeVersion.Properties.GetProperty("RecId");
                    long routeVersionRecId;
                    if(recIdProperty != null && recIdProperty.Value is long)
                    {
                        routeVersionRecId = (long)recIdProperty.Value;
                        var callContext = new CallContext() {
                            Company = this.Context.AxIdentifier.Company.Name,
                            MessageId = Guid.NewGuid().ToString()
                        };
                        using(new DiagTiming(_diagLog,"SalesLineBomRouteWorker::ActivateRoutes ServiceType:Exp_RoutesServiceClient MessageId: "+callContext.MessageId))
                        {
                            client.ActivateRoute(callContext, routeVersionRecId, this.Context.AxIdentifier.Company.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing; route versions are activated through the list-based methods.
        /// </summary>
        public override void ActivateRouteVersion(string routeId, string itemId, AxInventDim dimensions)
        {
            //NO OP
        }

        /// <summary>
        /// Like AddBomToBomVersion, but the line is a sub-assembly marked with BOMType
        /// "PeggedSupply"; it also needs an existing first BOM table.
        /// </summary>
        public override MSAxEntity AddSubAssemblyToBomVersion(AxAssembly subAssembly, AxAssembly parentAssembly, MSAxEntity bomVersion)
        {
            MSAxEntity bomTable = bomVersion.GetMSAxDynamicValueList("BOMTable")[0];

            MSAxEntity bomLine = bomTable.AddMSAxDynamicValueToList("BOM", MSAxConfigurableType.Bom);

            bomLine.SetValue("BOMType", "PeggedSupply", true);
            bomLine.SetValue("BOMId", bomTable.GetValue("BOMId"), true);
            bomLine.SetValue("ItemId", subAssembly.ItemId, true);
            bomLine.SetValue("UnitId", this.Context.CompanySettings.GetDefaultValue(MSAxConfigurableType.Bom, "UnitId"), true);
            bomLine.SetValue("BOMQty", subAssembly.Quantity, true);

            if (!string.IsNullOrEmpty(subAssembly.Notes))
            {
                List<ExpDocuRef> expDocuRefs = ExpDocuRef.Parse(subAssembly.Notes, AxSettings.NoteDelimiter);
                foreach (ExpDocuRef expDocuRef in expDocuRefs)
                {
                    DynamicEntity expDocuRefLine = bomLine.AddDynamicValueToList("DocuRefLine");
                    expDocuRefLine.SetValue("Name", expDocuRef.Name, true);
                    expDocuRefLine.SetValue("Notes", expDocuRef.Note, true);
                    expDocuRefLine.SetValue("Restriction", "External", true);
                    expDocuRefLine.SetValue("ExpConfigLineId", 0, true);
                    expDocuRefLine.SetValue("TypeId", "Note", true);
                }
            }
            return bomLine;
        }

        public override DynamicEntity AddInventDimToSubAssembly(AxAssembly subAssembly, AxInventDim inventDim, DynamicEntity bom)
        {
            // Sub-assembly dimensions go into the line's InventDimBOM list; unlike version
            // dimensions, the config id is copied through rather than forced empty.
            DynamicEntity inventDimBomLine = bom.AddDynamicValueToList("InventDimBOM");

            inventDimBomLine.SetValue("InventSiteId", inventDim.InventSiteId, true);
            inventDimBomLine.SetValue("ConfigId", inventDim.ConfigId, true);

            if (!string.IsNullOrEmpty(inventDim.InventColorId))
            {
                inventDimBomLine.SetValue("InventColorId", inventDim.InventColorId, true);
            }

            if (!string.IsNullOrEmpty(inventDim.InventSizeId))
            {
                inventDimBomLine.SetValue("InventSizeId", inventDim.InventSizeId, true);
            }

            if (!string.IsNullOrEmpty(inventDim.InventStyleId))
            {
                inventDimBomLine.SetValue("InventStyleId", inventDim.InventStyleId, true);
            }
            return inventDimBomLine;
        }

        public override void AddInventDimToBom(AxInventDim inventDim, MSAxEntity bom)
        {
            // Writes only the site onto a new InventDimBOM entry of the line.
            DynamicEntity inventDimBomLine = bom.AddDynamicValueToList("InventDimBOM");
            inventDimBomLine.SetValue("InventSiteId", inventDim.InventSiteId, true);
        }

        public override MSAxEntity AddBomTableToBomVersion(MSAxEntity bomVersion, AxAssembly assembly)
        {
            // The table copies the version's BOM id, so the version must be created first; site
            // and name come from the assembly, and approval follows the company setting.
            MSAxEntity bomTable = bomVersion.AddMSAxDynamicValueToList("BOMTable", MSAxConfigurableType.BomTable);
            bomTable.SetValue("BOMId", bomVersion.GetValue("BOMId"), true);
            bomTable.SetValue("SiteId", assembly.SiteId, true);
            bomTable.SetValue("Name", assembly.Name, true);

            if (this.Context.CompanySettings.ApproveBoms)
            {
                bomTable.SetValue("Approved", "Yes", true);
                bomTable.SetValue("Approver", this.Context.HcmWorkerId, true);
            }
            return bomTable;
        }

        public override void ClearBomTableFromBomVersion(MSAxEntity bomVersion)
        {
            // Empties the BOMTable list in place; the builders that index [0] fail until a table
            // is added again.
            bomVersion.GetDynamicValueList("BOMTable").Clear();
        }

        /// <summary>
        /// Marks record ids as unspecified without removing them. A null value is ignored, an array
        /// has RecIdSpecified set to false on each element, and any other object has it set on
        /// itself.
        /// </summary>
        private void ClearRecIds(object property)
        {
            if (property != null)
            {
                Type propertyType = property.GetType();
                if (propertyType.IsArray)
                {
                    //if this isn't a MSAxValue and is just an array, then it IS an ienumerable
                    var castedProperty = property as IEnumerable<object>;

                    foreach (var arrayElement in castedProperty)
                    {
                        arrayElement.SetPropertyValue("RecIdSpecified", false, false);
                    }
                }
                else
                {
                    property.SetPropertyValue("RecIdSpecified", false, false);
                }
            }
        }

        /// <summary>
        /// Writes the five dimension values from the plain object back onto its wrapped InventDim
        /// entity; empty values overwrite what the entity held, and a null entity leaves nothing to
        /// do.
        /// </summary>
        public override void ReapplyInventDimValues(AxInventDim axInventDim)
        {
            if (axInventDim.InventDim != null)
            {
                axInventDim.InventDim.Properties["ConfigId"] = axInventDim.ConfigId;
                axInventDim.InventDim.Properties["InventSiteId"] = axInventDim.InventSiteId;
                axInventDim.InventDim.Properties["InventColorId"] = axInventDim.InventColorId;
                axInventDim.InventDim.Properties["InventSizeId"] = axInventDim.InventSizeId;
                axInventDim.InventDim.Properties["InventStyleId"] = axInventDim.InventStyleId;
            }
        }

        public override void MarkSalesEntityForUpdate(MSAxEntity salesEntity)
        {
            // Marks a sales header and its address and charge lists for update, handling the
            // carrier address list only when the type has it.
            salesEntity.SetValue("action", "update", true);

            salesEntity.GetDynamicValueList("TableDlvAddr").SetAction("update");
            // TableCarrierAddr property isn't available in 2012
            if (salesEntity.Properties.Contains("TableCarrierAddr"))
            {
                salesEntity.GetDynamicValueList("TableCarrierAddr").SetAction("update");
            }
            salesEntity.GetDynamicValueList("MarkupTransHeader").SetAction("update");
        }

        public override void MarkSalesLineForUpdate(DynamicEntity line)
        {
            // Unlike the update branch in CreateOrUpdateSalesLine, this also sets actionSpecified
            // to true.
            line.SetValue("action", "update", true);
            line.SetValue("actionSpecified", true, true);

            line.GetDynamicValueList("InventDim").SetAction("update");
            line.GetDynamicValueList("LineDlvAddr").SetAction("update");
            line.GetDynamicValueList("DocuRefLine").SetAction("update");
            line.GetDynamicValueList("MarkupTransLine").SetAction("update");
            // LineCarrierAddr property isn't available in 2012
            if (line.Properties.Contains("LineCarrierAddr"))
            {
                line.GetDynamicValueList("LineCarrierAddr").SetAction("update");
            }
        }

        public override int GetConfigDimensionTableId()
        {
            // Always returns 0.
            return 0;
        }

        /// <summary>
        /// AX 2012 keeps its roles in the SecurityRole table, read through the query service: the
        /// AOT name is the id, the label the name.
        /// </summary>
        public override List<AxRole> GetRoles()
        {
            var queryService = new Ax2012QueryProxy(this.Context.AxIdentifier, this.Context.GetAuthCredentials() as IAuthUserNamePasswordCredential);
            // The query has no filter, so every SecurityRole row becomes one AxRole, in the order
            // the query returns them.
            DataTable roles = queryService.GetQueryDataTable("SecurityRole");
            return roles.Rows.Cast<DataRow>().Select(row => new AxRole(row["AotName"].ToString(), row["Name"].ToString())).ToList();
        }

        public override void ApplyBomIdToBomVersionsFromResults(MSAxEntity savedBomResults, Dictionary<MSAxEntity, AxAssembly> bomVersions)
        {
            // Versions are taken in the dictionary's key order and paired by index with the create
            // results.
            applyKeysToVersions(savedBomResults, bomVersions.Keys.ToList(), "BOMId");
        }

        public override void ApplyRouteIdToRouteVersionsFromResults(MSAxEntity savedRouteResults, Dictionary<MSAxEntity, AxAssembly> routeVersions)
        {
            // Same pairing as for BOMs, copying RouteId instead.
            applyKeysToVersions(savedRouteResults, routeVersions.Keys.ToList(), "RouteId");
        }

        /// <summary>
        /// A create answers with one entity key a saved version, in the order they were sent. The
        /// key's RecId goes onto the version as a long (what the activation needs); an id field the
        /// key carries goes onto the version, its tables and their lines.
        /// </summary>
        private void applyKeysToVersions(MSAxEntity results, List<MSAxEntity> versions, string idField)
        {
            // A null result set leaves every version untouched.
            if (results == null)
                return;

            // Result i belongs to version i, and the loop stops at the shorter list; for example,
            // three results and two versions leave the third result unused.
            for (var i = 0; i < results.ArrayValues.Count && i < versions.Count; i++)
            {
                var version = versions[i];
                // A result without a KeyData list is treated as having no keys.
                foreach (DynamicEntity keyField in results.ArrayValues[i].GetDynamicValueList("KeyData") ?? new List<DynamicEntity>())
                {
                    var field = keyField.GetValue("Field") as string;
                    var value = keyField.GetValue("Value") as string;
                    // RecId is stored as a long so that the `is long` check in ActivateBomVersions
                    // and ActivateRouteVersions accepts it; a value such as "12345" becomes
                    // 12345L, and an unparsable one is skipped.
                    if (field.AreEqual("RecId") && long.TryParse(value, out var recId))
                    {
                        version.SetValue("RecId", recId, true);
                    }
                    else if (field.AreEqual(idField) && !string.IsNullOrEmpty(value))
                    {
                        version.SetValue(idField, value, true);
                        // The id is copied onto every related entity of the version and onto every
                        // related entity of those, two levels deep.
                        foreach (var table in version.RelatedEntities)
                        {
                            table.SetValue(idField, value, true);
                            foreach (var line in table.RelatedEntities)
                                line.SetValue(idField, value, true);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
