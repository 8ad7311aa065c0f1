/*
 * Exposes a dynamically generated OData client for the "data" service through the AxDynamicProxy
 * contract. Each MSAxConfigurableType maps to a call on IAx7ExtensionProxy. The constructor fills
 * base-class lists of entity definitions and entity set names and may generate the proxy. Every
 * operation resolves a definition with GetProxyByType, gets the client with GetProxy, and switches
 * on the type. Reads wrap returned native objects in MSAxEntity, while writes convert back with
 * GetEntityAsNativeObject and then either call a proxy method or start change tracking and save
 * through the DataServiceContext. Line updates chain through UpdateEntities, updateLineNotes,
 * deleteNotesOnEntities (which reads DocuRefs and re-enters UpdateEntities) and CreateEntities.
 */
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Microsoft.OData.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    /// <summary>
    /// Maps each supported MSAxConfigurableType to a typed call on the generated IAx7ExtensionProxy
    /// client. Most methods handle only the types listed in their own switch, and any other type
    /// gets a null, empty or false result, or no action at all.
    /// </summary>
    public class Ax7DynamicODataProxy : AxDynamicProxy<IAx7ExtensionProxy>
    {
        /// <summary>
        /// Returned by ProxyAssemblyName, and through that also by DynamicProxyAssemblyName, so
        /// both names of the generated assembly are the same value.
        /// </summary>
        public const string ProxyAssemblyNameValue = "DynamicAx7";
        /// <summary>
        /// Returned by the ProxyIdentifier override.
        /// </summary>
        public const string ProxyIdentifierValue = "DynamicAx7Proxy";

        private const string ODataQueryStringValue = "";
        /// <summary>
        /// Set only by the first constructor. Instances built with prebuilt assembly bytes leave it
        /// null, so ODataAuthorizationHeader returns null for them.
        /// </summary>
        private string _odataAuthorizationHeader;

        public override string ProxyAssemblyName
        {
            get { return ProxyAssemblyNameValue; }
        }

        public override string ProxyIdentifier
        {
            get { return ProxyIdentifierValue; }
        }

        protected override string DynamicProxyAssemblyName
        {
            // Delegates to ProxyAssemblyName rather than to the constant directly, so a subclass
            // overriding ProxyAssemblyName changes this value as well.
            get { return ProxyAssemblyName; }
        }

        protected override string ODataQueryString
        {
            get { return ODataQueryStringValue; }
        }

        protected override string ODataAuthorizationHeader
        {
            get { return _odataAuthorizationHeader; }
        }

        protected override string ServiceName
        {
            // Name of the service the dynamic proxy targets. Together with ServiceType it tells
            // the base class to treat the target as an OData service.
            get { return "data"; }
        }

        protected override DynamicServiceType ServiceType
        {
            get { return DynamicServiceType.Odata; }
        }

        /// <summary>
        /// Builds the proxy from a credential and binding alone, registering every entity
        /// definition and entity set the switches below depend on before any generation happens.
        /// </summary>
        public Ax7DynamicODataProxy(AxIdentifier identifier, NetworkCredential credential, DynamicProxyBindingType bindingType, string oauthHeader)
            : base(identifier, credential, bindingType)
        {
            // Adds this assembly's file location to the include list, presumably so the generated
            // proxy can reference the IAx7ExtensionProxy contract and definition types declared
            // alongside it.
            this._includeAssemblies.Add(Assembly.GetExecutingAssembly().Location);

            //add the entity definitions which will be used as part of dynamic entity creation and manipulation
            this._proxyInfos.Add(new Ax7HelperDef());
            // GetProxyByType looks definitions up from this list, so a type with no definition
            // registered here cannot be served by any method below.
            this._proxyInfos.Add(new SalesQuotationProxyDef());
            this._proxyInfos.Add(new SalesOrderProxyDef());
            this._proxyInfos.Add(new ExpConfigurationProxyDef());
            this._proxyInfos.Add(new ExpBomConfigurationProxyDef());
            this._proxyInfos.Add(new CompanyProxyDef());
            this._proxyInfos.Add(new ProductProxyDef());
            this._proxyInfos.Add(new ReleasedProductProxyDef());
            this._proxyInfos.Add(new ProductMasterProxyDef());
            this._proxyInfos.Add(new ReleasedProductMasterProxyDef());
            this._proxyInfos.Add(new MasterDimensionConfigProxyDef());
            this._proxyInfos.Add(new ProductVariantProxyDef());
            this._proxyInfos.Add(new ReleasedProductVariantProxy());
            this._proxyInfos.Add(new MasterDimensionColorProxyDef());
            this._proxyInfos.Add(new MasterDimensionSizeProxyDef());
            this._proxyInfos.Add(new MasterDimensionStyleProxyDef());
            this._proxyInfos.Add(new BomProxyDef());
            this._proxyInfos.Add(new RouteProxyDef());
            this._proxyInfos.Add(new LeanAssignmentProxyDef());
            this._proxyInfos.Add(new SystemUserProxyDef());
            this._proxyInfos.Add(new PersonProxyDef());
            this._proxyInfos.Add(new WorkerProxyDef());
            this._proxyInfos.Add(new ExpConfigDimensionProxyDef());
            this._proxyInfos.Add(new CustomerProxyDef());
            this._proxyInfos.Add(new DocuRefProxyDef());

            // Entity set names recorded for the base class. Keep them in step with the definitions
            // above when an entity is added or removed.
            this._usedEntitySets.Add("ExpSalesQuotationHeaders");
            this._usedEntitySets.Add("ExpSalesQuotationLines");
            this._usedEntitySets.Add("ExpSalesOrderHeaders");
            this._usedEntitySets.Add("ExpSalesOrderLines");
            this._usedEntitySets.Add("ExpBomConfigurations");             // quote/order config
            this._usedEntitySets.Add("ExpBomHeaders");
            this._usedEntitySets.Add("BillOfMaterialsLines");
            this._usedEntitySets.Add("ExpBomVersions");
            this._usedEntitySets.Add("ExpCompanyInfos");
            this._usedEntitySets.Add("ExpConfigurations");
            this._usedEntitySets.Add("ExpEcoResProducts");
            this._usedEntitySets.Add("ExpEcoResProductMasterConfigurations");
            this._usedEntitySets.Add("ProductMasterColors");
            this._usedEntitySets.Add("ProductMasterStyles");
            this._usedEntitySets.Add("ProductMasterSizes");
            this._usedEntitySets.Add("ExpEcoResProductMasters");
            this._usedEntitySets.Add("ExpEcoResProductVariants");
            this._usedEntitySets.Add("ExpEcoResReleasedProducts");
            this._usedEntitySets.Add("ExpEcoResReleasedProductVariants");
            this._usedEntitySets.Add("ExpRouteHeaders");
            this._usedEntitySets.Add("ExpRouteRouteOperations");
            this._usedEntitySets.Add("ExpRouteVersions");
            this._usedEntitySets.Add("ExpSystemUsers");
            this._usedEntitySets.Add("People");
            this._usedEntitySets.Add("Workers");
            this._usedEntitySets.Add("ExpConfigDimensions");
            this._usedEntitySets.Add("ExpLeanAllocationKeyAssignments");
            this._usedEntitySets.Add("ExpLeanProductAssignments");
            this._usedEntitySets.Add("Customers");
            this._usedEntitySets.Add("ExpDocuRefs");
            this._usedEntitySets.Add("ExpRouteOperationProperties");
            this._usedEntitySets.Add("SecurityUserRoles");
            this._usedEntitySets.Add("ExpRouteResourceRequirements");

            // Stored before GenerateProxy so the ODataAuthorizationHeader override already returns
            // the header if generation reads it.
            this._odataAuthorizationHeader = oauthHeader;

            // Both fields belong to the base class and this constructor never assigns them.
            // Generation runs here only if they are both already non-null at this point; otherwise
            // no proxy is generated by this constructor.
            if (_assemblyBytes != null && _assemblyEndpoint != null)
            {
                base.GenerateProxy();
            }
        }



        /// <summary>
        /// Builds the proxy from an already compiled assembly and its endpoint. It registers no
        /// entity definitions, no entity sets and no authorization header here.
        /// </summary>
        public Ax7DynamicODataProxy(AxIdentifier identifier, NetworkCredential credential, byte[] assemblyBytes, EndpointAddress assembyEndpoint, DynamicProxyBindingType bindingType)
            : base(identifier, credential, assemblyBytes, assembyEndpoint, bindingType)
        { }

        /// <summary>
        /// Fetches a single record by positional search parameters and wraps it in MSAxEntity. If
        /// the type has no case, or the lookup finds nothing, the method returns null.
        /// </summary>
        public override MSAxEntity GetEntity(string[] searchParams, MSAxConfigurableType entityType)
        {
            object entity = null;
            AxDynamicProxyDef entityInfo = GetProxyByType(entityType);
            // The timing label reads searchParams[0], so every call needs at least one parameter.
            // Each case also indexes as many parameters as its lookup takes; for example
            // LeanScheduleSingle needs seven.
            using (var timer = new DiagTiming(this._log, $"Ax7DynamicODataProxy::GetEntity(entityId:{searchParams[0]}, type:{entityType})"))
            {
                // The client is resolved by the definition's ClientTypeName, so every case in the
                // switch talks to the client that belongs to the requested type's definition.
                IAx7ExtensionProxy proxy = GetProxy(entityInfo.ClientTypeName);
                switch (entityType)
                {
                    case MSAxConfigurableType.Customer:
                        entity = proxy.GetCustomer(searchParams[0]);
                        break;
                    case MSAxConfigurableType.Exp_MSP:
                        // Where a call passes the configured company name, the caller supplies
                        // only the key fields and the company always comes from _axIdentifier. A
                        // value for the company placed in searchParams would not be used.
                        entity = proxy.GetExpConfiguration(searchParams[0], searchParams[1], _axIdentifier.Company.Name);
                        break;
                    case MSAxConfigurableType.Exp_BomConfigTable:
                        // Unlike the Exp_BomConfigTable branch in GetEntities, the first parameter
                        // is passed here without URI escaping.
                        entity = proxy.GetExpBomConfig(searchParams[0], searchParams[1], searchParams[2], searchParams[3]);
                        break;
                    case MSAxConfigurableType.SalesOrder:
                        entity = proxy.GetExpSalesOrder(searchParams[0], _axIdentifier.Company.Name);
                        break;
                    case MSAxConfigurableType.SalesQuotation:
                    // Project quotations share the sales quotation lookup, so both types read from
                    // the same source.
                    case MSAxConfigurableType.ProjectQuotation:
                        entity = proxy.GetExpSalesQuotation(searchParams[0], _axIdentifier.Company.Name);
                        break;
                    case MSAxConfigurableType.MasterDimensionConfig:
                        entity = proxy.GetMasterDimensionConfig(searchParams[0], searchParams[1], searchParams[2]);
                        break;
                    case MSAxConfigurableType.MasterDimensionColor:
                        entity = proxy.GetMasterDimensionColor(searchParams[0], searchParams[1]);
                        break;
                    case MSAxConfigurableType.MasterDimensionSize:
                        entity = proxy.GetMasterDimensionSize(searchParams[0], searchParams[1]);
                        break;
                    case MSAxConfigurableType.MasterDimensionStyle:
                        entity = proxy.GetMasterDimensionStyle(searchParams[0], searchParams[1]);
                        break;
                    case MSAxConfigurableType.ProductVariant:
                        entity = proxy.GetProductVariant(searchParams[0], searchParams[1]);
                        break;
                    case MSAxConfigurableType.InventDimCombination:
                        entity = proxy.GetReleasedProductVariant(searchParams[0], searchParams[1], searchParams[2]);
                        break;
                    case MSAxConfigurableType.SystemUser:
                    // SystemUserRole returns the same single system user record as SystemUser. The
                    // role list is only available through GetEntities.
                    case MSAxConfigurableType.SystemUserRole:
                        entity = proxy.GetSystemUser(searchParams[0]);
                        break;
                    case MSAxConfigurableType.Person:
                        entity = proxy.GetPerson(searchParams[0]);
                        break;
                    case MSAxConfigurableType.Worker:
                        entity = proxy.GetWorker(searchParams[0]);
                        break;
                    case MSAxConfigurableType.Exp_Dim_Config:
                        entity = proxy.GetExpConfigDimension(searchParams[0]);
                        break;
                    case MSAxConfigurableType.LeanScheduleSingle:
                        entity = proxy.GetLeanProductAssignment(searchParams[0], searchParams[1], searchParams[2], searchParams[3], searchParams[4], searchParams[5], searchParams[6], this._axIdentifier.Company.Name);
                        break;
                    case MSAxConfigurableType.LeanScheduleGroup:
                        entity = proxy.GetLeanAllocationKeyAssignment(searchParams[0], searchParams[1], searchParams[2], this._axIdentifier.Company.Name);
                        break;
                    case MSAxConfigurableType.BomVersion:
                        entity = proxy.GetActiveBomVersion(searchParams[0], searchParams[1], searchParams[2], searchParams[3], searchParams[4], searchParams[5], this._axIdentifier.Company.Name);
                        break;
                    case MSAxConfigurableType.BomTable:
                        entity = proxy.GetBomHeader(searchParams[0], this._axIdentifier.Company.Name);
                        break;
                    case MSAxConfigurableType.RouteVersion:
                        entity = proxy.GetActiveRouteVersion(searchParams[0], searchParams[1], searchParams[2], searchParams[3], searchParams[4], searchParams[5], this._axIdentifier.Company.Name);
                        break;
                    case MSAxConfigurableType.RouteTable:
                        entity = proxy.GetRouteHeader(searchParams[0], this._axIdentifier.Company.Name);
                        break;
                }
            }

            // A type with no case in the switch leaves entity null, so it returns null just as a
            // lookup that found nothing does.
            return entity == null
                ? null
                : new MSAxEntity(entityType, entity);
        }

        /// <summary>
        /// Returns a list of wrapped records for the collection types in the switch, and an empty
        /// list for any other type. Unlike the single-entity methods, this one has no timing
        /// wrapper.
        /// </summary>
        public override IEnumerable<MSAxEntity> GetEntities(MSAxConfigurableType entityType, string[] searchParams)
        {
            object entities = null;

            //build up the native dynamic entity
            AxDynamicProxyDef entityInfo = this.GetProxyByType(entityType);

            IAx7ExtensionProxy proxy = this.GetProxy(entityInfo.ClientTypeName);
            switch (entityType)
            {
                case MSAxConfigurableType.Company:
                    entities = proxy.GetCompanies();
                    break;
                case MSAxConfigurableType.SalesOrderLine:
                    entities = proxy.GetExpSalesLines(searchParams[0], this._axIdentifier.Company.Name);
                    break;
                case MSAxConfigurableType.SalesQuotationLine:
                case MSAxConfigurableType.ProjectQuotationLine:
                    entities = proxy.GetExpSalesQuotationLines(searchParams[0], this._axIdentifier.Company.Name);
                    break;
                case MSAxConfigurableType.Exp_BomConfigTable:
                    // The item id is URI-escaped before the lookup, for example "A/B 1" becomes
                    // "A%2FB%201". Callers pass the raw id.
                    var itemIdEncoded = Uri.EscapeDataString(searchParams[0]);
                    entities = proxy.GetExpBomConfig(itemIdEncoded, searchParams[1], searchParams[2], searchParams[3]);
                    break;
                case MSAxConfigurableType.DocuRef:
                    // The six parameters are passed straight through in order.
                    // deleteNotesOnEntities builds its parameter array to match this order.
                    entities = proxy.GetDocuRefsForExpOption(searchParams[0], searchParams[1], searchParams[2], searchParams[3], searchParams[4], searchParams[5]);
                    break;
                case MSAxConfigurableType.Bom:
                    entities = proxy.GetBomLines(searchParams[0], this._axIdentifier.Company.Name);
                    break;
                case MSAxConfigurableType.Route:
                    entities = proxy.GetRouteLines(searchParams[0], this._axIdentifier.Company.Name);
                    break;
                case MSAxConfigurableType.SystemUserRole:
                    // The length check lets callers pass an empty array or an empty first value to
                    // get all system users. Any non-empty first value instead returns the roles
                    // for that user.
                    entities = searchParams.Length > 0 && string.IsNullOrEmpty(searchParams[0]) == false
                        ? proxy.GetSystemUserRoles(searchParams[0])
                        : proxy.GetSystemUsers();
                    break;
                case MSAxConfigurableType.RouteOperationProperties:
                    entities = proxy.GetRouteProperties(searchParams[0], this._axIdentifier.Company.Name);
                    break;
            }

            List<MSAxEntity> entityList = new List<MSAxEntity>();

            // Only results that are reference-type sequences are wrapped. A null result, or a
            // single object returned by a proxy call, produces an empty list.
            IEnumerable<object> iEntities = entities as IEnumerable<object>;
            if (iEntities != null)
            {
                foreach (var entity in iEntities)
                {
                    entityList.Add(new MSAxEntity(entityType, entity));
                }
            }

            return entityList;
        }

        /// <summary>
        /// Writes changes to one existing record. Each tracked case starts change tracking on
        /// entity.SourceObject before copying values with GetEntityAsNativeObject, then persists
        /// them. Types with no case are ignored.
        /// </summary>
        public override void UpdateEntity(MSAxEntity entity)
        {
            var entityInfo = GetProxyByType(entity.ObjectType);

            using (var timer = new DiagTiming(this._log, $"Ax7DynamicODataProxy::UpdateEntity(type:{entity.ObjectType})"))
            {
                IAx7ExtensionProxy proxy = this.GetProxy(entityInfo.ClientTypeName);
                // The generated client must be a DataServiceContext, or this cast throws
                // InvalidCastException for every type, including those handled through proxy
                // methods.
                DataServiceContext context = (DataServiceContext)proxy;
                object entityNative;

                switch (entity.ObjectType)
                {
                    case MSAxConfigurableType.Exp_MSP:
                        // Exp_MSP takes the untracked route: the converted object is handed to a
                        // proxy update method instead of being saved through the context.
                        entityNative = entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);
                        proxy.UpdateExpConfiguration(entityNative);
                        break;
                    case MSAxConfigurableType.SalesOrder:
                        //Note: Line changes will be saved by line
                        proxy.BeginExpSalesOrderChangeTracking(entity.SourceObject, true);
                        // The return value is discarded, so the call matters only for its effect.
                        // It sits between starting tracking and SaveChanges, and
                        // PostOnlySetProperties posts only the properties set on tracked entities.
                        entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);
                        context.SaveChanges(SaveChangesOptions.PostOnlySetProperties);
                        break;
                    case MSAxConfigurableType.SalesQuotation:
                    case MSAxConfigurableType.ProjectQuotation:
                        //Note: Line changes will be saved by line
                        proxy.BeginExpSalesQuotationChangeTracking(entity.SourceObject, true);
                        entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);
                        context.SaveChanges(SaveChangesOptions.PostOnlySetProperties);
                        break;
                    case MSAxConfigurableType.SalesQuotationLine:
                    case MSAxConfigurableType.SalesOrderLine:
                    case MSAxConfigurableType.ProjectQuotationLine:
                    case MSAxConfigurableType.QuotationLine:
                    case MSAxConfigurableType.OrderLine:
                        {
                            // A single line goes through the list path, so it receives the same
                            // line processing and note handling as a batch.
                            var entityList = new List<MSAxEntity> { entity };
                            this.UpdateEntities(entityList);
                        }
                        break;
                    case MSAxConfigurableType.LeanScheduleSingle:
                        proxy.BeginExpLeanProductAssignmentsChangeTracking(entity.SourceObject);
                        entityNative = entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);
                        // Lean assignments are persisted by the proxy's own update call rather
                        // than by SaveChanges on the context.
                        proxy.UpdateLeanAssignments();
                        break;
                    case MSAxConfigurableType.LeanScheduleGroup:
                        proxy.BeginExpLeanAllocationKeyAssignmentsChangeTracking(entity.SourceObject);
                        entityNative = entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);
                        proxy.UpdateLeanAssignments();
                        break;
                    case MSAxConfigurableType.RouteOperationProperties:
                        proxy.BeginExpRouteOperationPropertiesChangeTracking(entity.SourceObject);
                        entityNative = entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);
                        context.SaveChanges(SaveChangesOptions.PostOnlySetProperties);
                        break;
                }
            }
        }

        /// <summary>
        /// Batch update keyed on the first entity's type. Every entity in the list is handled as
        /// that type, using the definition and client resolved for it. An empty input returns
        /// before any timing or lookup happens.
        /// </summary>
        public override void UpdateEntities(IEnumerable<MSAxEntity> entities)
        {
            var entityList = entities.ToList();
            if (!entityList.Any())
            {
                return;
            }

            // FirstOrDefault cannot return null here, because the empty case has already returned.
            var objectType = entityList.FirstOrDefault().ObjectType;

            var entityInfo = GetProxyByType(objectType);

            using (var timer = new DiagTiming(this._log, $"Ax7DynamicODataProxy::UpdateEntity(type:{objectType})"))
            {
                var proxy = GetProxy(entityInfo.ClientTypeName);
                switch (objectType)
                {
                    case MSAxConfigurableType.SalesQuotationLine:
                    case MSAxConfigurableType.SalesOrderLine:
                    case MSAxConfigurableType.ProjectQuotationLine:
                    case MSAxConfigurableType.QuotationLine:
                    case MSAxConfigurableType.OrderLine:
                        var lineProcessor = new LineEntitiesProcessor(objectType, proxy, entityInfo, this.DynamicProxyAssembly);
                        // The processor handles the whole batch first, and note handling then runs
                        // only for lines whose IsSaveContextTarget flag is set at that point.
                        lineProcessor.Process(entityList);

                        var modifiedLines = entityList.Where(entity => entity.IsSaveContextTarget).ToList();

                        this.updateLineNotes(modifiedLines, objectType);

                        break;

                    case MSAxConfigurableType.DocuRef:
                        // Only DocuRefs marked for delete are acted on. Their SourceObject values
                        // are passed for deletion and the other entities in the list are ignored.
                        var entitiesToRemove = entityList.Where(e => e.MarkedForDelete).Select(e => e.SourceObject).ToList();
                        proxy.DeleteDocuRefs(entitiesToRemove);
                        break;
                }
            }
        }

        /// <summary>
        /// Splits the lines into three groups. Lines marked for delete form one group. Kept lines
        /// with an empty InventoryLotId form the second, and kept lines with a lot id form the
        /// third. Existing notes are removed for the first and third groups, and each kept line's
        /// Notes are then created in a single CreateEntities call.
        /// </summary>
        private void updateLineNotes(List<MSAxEntity> entityList, MSAxConfigurableType entityType)
        {
            // Delete all notes associated with deleted lines
            // Delete all notes associated with lines which had their Lot ID added as a serialized item
            // Gen new notes for lines with line notes
            // Gen new notes for lines with Lot ID as serialized item

            var lineNotesToRemoveList = entityList.Where(line => line.MarkedForDelete).ToList();
            // Lines in this group keep their existing notes. Their Notes collections are created
            // without any deletion first.
            var lineAddNotesList = entityList.Where(line => line.MarkedForDelete == false && string.IsNullOrEmpty(line.Properties.GetProperty("InventoryLotId").Value as string)).ToList();
            var lotIDNotesList = entityList.Where(line => line.MarkedForDelete == false && string.IsNullOrEmpty(line.Properties.GetProperty("InventoryLotId").Value as string) == false).ToList();

            // Deletion runs before creation, so notes about to be recreated for lot-id lines are
            // not found and removed again by the search.
            this.deleteNotesOnEntities(lineNotesToRemoveList.Concat(lotIDNotesList), entityType);

            var notesList = new List<MSAxEntity>();

            foreach (var line in lineAddNotesList.Concat(lotIDNotesList))
            {
                notesList.AddRange(line.Notes);
            }

            // CreateEntities is skipped when there is nothing to create. Its first-item access
            // would otherwise fail on an empty list. The entity it returns is not used.
            if (notesList.Any())
            {
                this.CreateEntities(notesList);
            }
        }

        /// <summary>
        /// Looks up the DocuRef notes for each line through GetEntities, marks every note found for
        /// delete, and passes them all to UpdateEntities, whose DocuRef branch deletes them. That
        /// call does not recurse further, because the DocuRef branch never reaches note handling.
        /// </summary>
        private void deleteNotesOnEntities(IEnumerable<MSAxEntity> entities, MSAxConfigurableType entityType)
        {
            // Every line type except the order lines (SalesOrderLine, OrderLine), including
            // ProjectQuotationLine, searches for notes under "SalesLine"'s quotation counterpart
            // "SalesQuotationLine".
            var linetype = entityType == MSAxConfigurableType.SalesOrderLine || entityType == MSAxConfigurableType.OrderLine ? "SalesLine" : "SalesQuotationLine";

            var notesSearchList = new List<MSAxEntity>();
            foreach (var entity in entities)
            {
                // The order of these values must match the parameters of GetDocuRefsForExpOption
                // in the DocuRef branch of GetEntities. The lot id may be null; a null value for
                // any of the other keys throws here.
                var searchParams = new[]{
                    entity.GetValue("Exp_linenumber").ToString(),
                    entity.GetValue("Exp_nestedlinenumber").ToString(),
                    entity.GetValue("Exp_recordid").ToString(),
                    entity.GetValue("InventoryLotId")?.ToString(),
                    linetype,
                    entity.GetValue("DataAreaId").ToString(),
                };

                // Each line is searched separately, so N lines cost N DocuRef lookups before the
                // single delete call.
                var notesSearch = this.GetEntities(MSAxConfigurableType.DocuRef, searchParams);

                if (notesSearch != null && notesSearch.Any())
                {
                    notesSearchList.AddRange(notesSearch);
                }
            }

            // When no notes are found, UpdateEntities is never called.
            if (notesSearchList.Any() == false)
            {
                return;
            }

            foreach (var noteToAlter in notesSearchList)
            {
                noteToAlter.MarkedForDelete = true;
            }

            this.UpdateEntities(notesSearchList);
        }


        /// <summary>
        /// Creates one record and returns it wrapped where a result is available. Conversion to the
        /// native object happens outside the try block, so a conversion failure is not logged and
        /// wrapped like a failure from a proxy or SaveChanges call.
        /// </summary>
        public override MSAxEntity CreateEntity(MSAxEntity entity)
        {
            var entityInfo = GetProxyByType(entity.ObjectType);

            using (var timer = new DiagTiming(this._log, $"Ax7DynamicODataProxy::CreateEntity(type:{entity.ObjectType})"))
            {
                var entityNative = entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);
                object response = null;

                IAx7ExtensionProxy proxy = this.GetProxy(entityInfo.ClientTypeName);
                DataServiceContext context = (DataServiceContext)proxy;

                try
                {
                    // Any type with no case falls through without a call to the service and ends
                    // with a null return, as does ProjectQuotation, which has no case here.
                    switch (entity.ObjectType)
                    {
                        case MSAxConfigurableType.Exp_MSP:
                            proxy.CreateExpConfiguration(entityNative);
                            break;
                        case MSAxConfigurableType.Product:
                            proxy.CreateExpEcoResProduct(entityNative);
                            break;
                        case MSAxConfigurableType.ProductMaster:
                            proxy.CreateExpEcoResProductMaster(entityNative);
                            break;
                        case MSAxConfigurableType.ReleasedProduct:
                        case MSAxConfigurableType.ReleasedProductMaster: //create product master is release
                            // Tracking starts on the freshly converted object, and the same entity
                            // is then converted a second time before saving. The second result is
                            // discarded, so that call matters only for its effect.
                            proxy.BeginExpEcoResReleasedProductChangeTracking(entityNative, false);
                            entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);
                            context.SaveChanges(SaveChangesOptions.PostOnlySetProperties);
                            break;
                        case MSAxConfigurableType.MasterDimensionConfig:
                            proxy.CreateMasterDimensionConfig(entityNative);
                            break;
                        case MSAxConfigurableType.MasterDimensionColor:
                            proxy.CreateMasterDimensionColor(entityNative);
                            break;
                        case MSAxConfigurableType.MasterDimensionSize:
                            proxy.CreateMasterDimensionSize(entityNative);
                            break;
                        case MSAxConfigurableType.MasterDimensionStyle:
                            proxy.CreateMasterDimensionStyle(entityNative);
                            break;
                        case MSAxConfigurableType.ProductVariant:
                            proxy.CreateProductVariant(entityNative);
                            break;
                        case MSAxConfigurableType.InventDimCombination:
                            proxy.CreateReleasedProductVariant(entityNative);
                            break;
                        case MSAxConfigurableType.Exp_BomConfigTable:
                            proxy.BeginExpBomConfigChangeTracking(entityNative, false);
                            entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);

                            // This case saves with the default SaveChanges options, not
                            // PostOnlySetProperties as the sales cases do.
                            context.SaveChanges();
                            break;
                        case MSAxConfigurableType.Exp_Dim_Config:
                            // This is the only case that stores the service's response, and that
                            // response becomes the returned entity.
                            response = proxy.CreateExpConfigDimension(entityNative);
                            break;
                        case MSAxConfigurableType.LeanScheduleSingle:
                            proxy.MarkLeanProductAssignmentForCreate(entityNative);
                            // Each lean create marks the object and then persists it immediately,
                            // so there is one update call per created entity.
                            proxy.UpdateLeanAssignments();
                            break;
                        case MSAxConfigurableType.LeanScheduleGroup:
                            proxy.MarkLeanAllocationKeyAssignmentForCreate(entityNative);
                            proxy.UpdateLeanAssignments();
                            break;
                        case MSAxConfigurableType.SalesOrder:
                            proxy.BeginExpSalesOrderChangeTracking(entityNative, false);
                            entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);

                            context.SaveChanges(SaveChangesOptions.PostOnlySetProperties);

                            // Sales orders and quotations return the tracked native object
                            // straight away, bypassing the response check below.
                            return new MSAxEntity(entity.ObjectType, entityNative);
                        case MSAxConfigurableType.SalesQuotation:
                            proxy.BeginExpSalesQuotationChangeTracking(entityNative, false);
                            entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);

                            context.SaveChanges(SaveChangesOptions.PostOnlySetProperties);

                            return new MSAxEntity(entity.ObjectType, entityNative);
                    }
                }
                catch (Exception ex)
                {
                    // The inner exception message is appended when present. The null-conditional
                    // operator leaves that part empty when there is no inner exception.
                    string message = ex.Message + " \n\r\n\r " + ex.InnerException?.Message;

                    Log.WriteError(message, $"Unable to create entity for {entity.ObjectType}");
                    // The original exception is kept as the inner exception, so callers can still
                    // reach the service error after the log entry is written.
                    throw new MSAxIntegratorException($"Unable to create entity for {entity.ObjectType}", ex);
                }

                // Only Exp_Dim_Config sets response, so every other type that reaches this
                // point returns null even when the create succeeded.
                if (response != null)
                {
                    return new MSAxEntity(entity.ObjectType, response);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Checks existence only for Product and ReleasedProduct, by testing whether the lookup
        /// returns non-null. Every other type returns false without contacting the service.
        /// </summary>
        public override bool EntityExists(string entityId, MSAxConfigurableType entityType)
        {
            AxDynamicProxyDef entityInfo = GetProxyByType(entityType);
            using (var timer = new DiagTiming(this._log, $"Ax7DynamicODataProxy::EntityExists(entityId:{entityId}, type:{entityType})"))
            {
                IAx7ExtensionProxy proxy = GetProxy(entityInfo.ClientTypeName);
                switch (entityType)
                {
                    case MSAxConfigurableType.Product:
                        return proxy.GetExpEcoResProduct(entityId) != null;
                    case MSAxConfigurableType.ReleasedProduct:
                        return proxy.GetExpEcoResReleasedProduct(entityId) != null;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates records that need several native objects at once, such as a BOM or route with
        /// its version and lines. All results are gathered into one composite MSAxEntity. An empty
        /// input throws when the timing label reads the first item.
        /// </summary>
        public override MSAxEntity CreateEntities(IEnumerable<MSAxEntity> entities)
        {
            var entityList = entities.ToList();
            var collection = new List<object>();

            using (var timer = new DiagTiming(this._log, $"Ax7DynamicODataProxy::CreateEntities(type:{entityList[0].ObjectType})"))
            {
                foreach (var entity in entities)
                {
                    // The definition and client are resolved per entity, so a mixed batch uses the
                    // matching client for each item.
                    var entityInfo = GetProxyByType(entity.ObjectType);
                    IAx7ExtensionProxy proxy = GetProxy(entityInfo.ClientTypeName);

                    switch (entity.ObjectType)
                    {
                        case MSAxConfigurableType.BomVersion:
                            // The version and every related entity are converted with the
                            // BomVersion definition, including the parent header and its lines.
                            var bomVersionEntity = entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);

                            //currently use the entity container to determine if a new bom is also being created. If the 
                            //related entities is populated then we assume we should create the bom and bom version
                            if (entity.RelatedEntities.Any())
                            {
                                // The first related entity is taken as the parent BOM header, and
                                // that header's own related entities are its component lines.
                                var parentBom = entity.RelatedEntities[0];
                                var parentBomNative = entityInfo.GetEntityAsNativeObject(parentBom, this.DynamicProxyAssembly);
                                var componentLines = parentBom.RelatedEntities;
                                var componentLinesNative = entityInfo.GetEntitiesAsNativeObject(componentLines, this.DynamicProxyAssembly);

                                collection.AddRange(proxy.CreateBom(bomVersionEntity, parentBomNative, componentLinesNative));

                            }
                            else
                            {
                                // With no related entities, only a version is created under an
                                // existing BOM.
                                collection.AddRange(proxy.CreateBomVersion(bomVersionEntity));

                            }

                            break;
                        case MSAxConfigurableType.RouteVersion:
                            var routeVersionEntity = entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly);
                            if (entity.RelatedEntities.Any())
                            {
                                var parentRoute = entity.RelatedEntities[0];
                                var parentRouteNative = entityInfo.GetEntityAsNativeObject(parentRoute, this.DynamicProxyAssembly);
                                var componentLines = parentRoute.RelatedEntities;
                                var componentLinesNative = entityInfo.GetEntitiesAsNativeObject(componentLines, this.DynamicProxyAssembly);

                                // These lists are flat and not keyed by line. For lines L1
                                // (property P1 with requirements R1 and R2), L2 (no related
                                // entities) and L3 (P3 with R3), the properties become [P1, P3]
                                // and the requirements [R1, R2, R3].
                                List<object> componentPropertyLines = new List<object>();
                                List<object> componentResourceRequirementLines = new List<object>();
                                foreach (var componentLine in componentLines)
                                {
                                    // Only this level checks for a null RelatedEntities. The route
                                    // version and the parent route are read without a null check.
                                    if (componentLine.RelatedEntities != null && componentLine.RelatedEntities.Any())
                                    {
                                        // Only the first related entity of each line is used as
                                        // its property record. Any further related entities on a
                                        // line are ignored.
                                        var propertyEntity = componentLine.RelatedEntities[0];
                                        componentPropertyLines.Add(entityInfo.GetEntityAsNativeObject(propertyEntity, this.DynamicProxyAssembly));
                                        if (propertyEntity.RelatedEntities != null && propertyEntity.RelatedEntities.Any())
                                        {
                                            foreach (var resourceRequirementEntity in propertyEntity.RelatedEntities)
                                            {
                                                componentResourceRequirementLines.Add(entityInfo.GetEntityAsNativeObject(resourceRequirementEntity, this.DynamicProxyAssembly));
                                            }
                                        }
                                    }
                                }

                                collection.AddRange(proxy.CreateRoute(routeVersionEntity, parentRouteNative, componentLinesNative, componentPropertyLines, componentResourceRequirementLines));
                            }
                            else
                            {
                                collection.AddRange(proxy.CreateRouteVersion(routeVersionEntity));
                            }
                            break;
                        case MSAxConfigurableType.DocuRef:
                            // DocuRefs are converted and sent one per call, so a batch of N notes
                            // makes N create calls.
                            var docuRefEntity = new List<object> { entityInfo.GetEntityAsNativeObject(entity, this.DynamicProxyAssembly) };
                            collection.AddRange(proxy.CreateDocuRefs(docuRefEntity));
                            break;
                    }
                }
            }

            // Types with no case contribute nothing, so a batch made up only of such types returns
            // a composite built from an empty array.
            return new MSAxEntity(collection.ToArray());
        }

        /// <summary>
        /// Key-based lookup is not implemented for this proxy. It always returns a new empty list,
        /// whatever the key or type.
        /// </summary>
        public override IEnumerable<MSAxEntity> GetEntitiesByEntityKey(MSAxEntity keyEntity, MSAxConfigurableType entityType)
        {
            return new List<MSAxEntity>();
        }
    }
}
