/*
 * Declares the AX7 proxy through which callers read, create and update AX records, with every
 * entity passed as object so callers see no concrete entity types. Get methods look records up by
 * natural keys, most also by company, and Create methods take a filled object. The
 * Begin...ChangeTracking and Mark...ForCreate methods return nothing, so any effect they have
 * stays in the proxy's state until a later call acts on it. GetEntityTracker exposes the
 * EntityTracker from Microsoft.OData.Client, the library object that lists tracked entities and
 * their states.
 */
using Microsoft.OData.Client;
using System.Collections.Generic;

namespace Renlerio.MSAx.Core.Sdk.Ax7
{
    public interface IAx7ExtensionProxy
    {
        #region RenlerioTables
        #region ExpConfiguration
        object GetExpConfiguration(string configId, string configType, string company);
        void UpdateExpConfiguration(object config);
        void CreateExpConfiguration(object config);
        #endregion ExpConfiguration
        #endregion RenlerioTables

        #region SalesOrder
        object GetExpSalesOrder(string salesId, string company);
        object GetExpSalesLines(string salesId, string company);
        /// <summary>
        /// Header and line tracking are separate calls with different flags: the header call takes
        /// isExisting, the line call takes a List of line objects and isForPostOnlySetProperties;
        /// the quotation methods below mirror this pair.
        /// </summary>
        void BeginExpSalesOrderChangeTracking(object header, bool isExisting);
        void BeginExpSalesOrderLineChangeTracking(List<object> lines, bool isForPostOnlySetProperties);
        #endregion SalesOrder

        #region Quote
        object GetExpSalesQuotation(string quotationId, string company);
        object GetExpSalesQuotationLines(string quotationId, string company);
        void BeginExpSalesQuotationChangeTracking(object header, bool isExisting);
        void BeginExpSalesQuotationLineChangeTracking(List<object> lines, bool isForPostOnlySetProperties);
        #endregion Quote

        #region Session

        /// <summary>
        /// Returns the Microsoft.OData.Client tracker, through which callers can inspect the
        /// entities and links the client context tracks and their states.
        /// </summary>
        EntityTracker GetEntityTracker();
        #endregion

        #region Product
        /// <summary>
        /// Product, product master and released product are each looked up by product number alone;
        /// none of these takes a company.
        /// </summary>
        object GetExpEcoResProduct(string productNumber);
        object CreateExpEcoResProduct(object product);
        object GetExpEcoResProductMaster(string productNumber);
        object CreateExpEcoResProductMaster(object product);
        object GetExpEcoResReleasedProduct(string productNumber);
        void BeginExpEcoResReleasedProductChangeTracking(object product, bool isExisting);
        #endregion

        #region ProductSpec
        object CreateMasterDimensionConfig(object masterConfig);
        /// <summary>
        /// The config lookup needs a configDimensionTableId besides product number and config id,
        /// unlike the color, size and style lookups, which take only product number and dimension
        /// id.
        /// </summary>
        object GetMasterDimensionConfig(string productNumber, string configId, string configDimensionTableId);
        object CreateMasterDimensionColor(object masterColor);
        object GetMasterDimensionColor(string productNumber, string colorId);
        object CreateMasterDimensionSize(object masterSize);
        object GetMasterDimensionSize(string productNumber, string sizeId);
        object CreateMasterDimensionStyle(object masterStyle);
        object GetMasterDimensionStyle(string productNumber, string styleId);
        #endregion

        #region ProductVariant

        object GetProductVariant(string productName, string productMaster);
        object CreateProductVariant(object productVariant);
        #endregion

        #region ProductReleasedVariant
        /// <summary>
        /// Takes dataAreaId first, where most other lookups take the company last.
        /// </summary>
        object GetReleasedProductVariant(string dataAreaId, string productName, string itemNumber);
        object CreateReleasedProductVariant(object releasedProductVariant);
        #endregion

        #region Bom
        /// <summary>
        /// Retrieves an active Bom version for a product with the given product configuration.
        /// </summary>
        /// <param name="itemId">Item Id</param>
        /// <param name="configId">Config Id</param>
        /// <param name="color">Color</param>
        /// <param name="size">Size</param>
        /// <param name="style">Style</param>
        /// <param name="siteId">Site Id</param>
        /// <param name="company">Company</param>
        /// <returns></returns>
        object GetActiveBomVersion(string itemId, string configId, string color, string size, string style, string siteId, string company);

        /// <summary>
        /// Creates a BOM (along with its version)
        /// </summary>
        /// <param name="version">BOM Version</param>
        /// <param name="header">BOM Header</param>
        /// <param name="lines">BOM Lines</param>
        IEnumerable<object> CreateBom(object version, object header, object lines);

        IEnumerable<object> CreateBomVersion(object version);

        /// <summary>
        /// Retrieves the BomTable record with the given Bom Id
        /// </summary>
        /// <param name="bomId">Bom Version Bom Id</param>
        /// <param name="company">Company</param>
        /// <returns></returns>
        object GetBomHeader(string bomId, string company);

        /// <summary>
        /// Retrieves the BomLineEntity records with the given Bom Id
        /// </summary>
        /// <param name="bomId">Bom Version Bom Id</param>
        /// <param name="company">Company</param>
        /// <returns></returns>
        object GetBomLines(string bomId, string company);
        #endregion Bom

        #region Route
        /// <summary>
        /// Takes the same seven keys in the same order as GetActiveBomVersion: item, configuration,
        /// color, size, style, site, then company, here named dataAreaId.
        /// </summary>
        object GetActiveRouteVersion(string itemId, string productConfigurationId, string productColorId, string productSizeId, string productStyleId, string productionSiteId, string dataAreaId);

        /// <summary>
        /// Creates a route from five parts in one call, two more than CreateBom: operation
        /// properties and resource requirements besides version, header and lines.
        /// </summary>
        IEnumerable<object> CreateRoute(object version, object header, object lines, object properties, object resourceReqs);

        IEnumerable<object> CreateRouteVersion(object version);

        /// <summary>
        /// Route operation properties are the only route part with a change-tracking method in this
        /// interface; headers and lines are only read by the Get calls below.
        /// </summary>
        void BeginExpRouteOperationPropertiesChangeTracking(object routeOperationProperty);
        object GetRouteHeader(string routeId, string company);
        object GetRouteLines(string routeId, string company);
        object GetRouteProperties(string routeId, string company);
        #endregion Route

        #region Company

        IEnumerable<object> GetCompanies();
        #endregion

        #region BomConfig
        object GetExpBomConfig(string hash, string type, string configId, string itemId);


        void BeginExpBomConfigChangeTracking(object bomConfig, bool isExisting);
        #endregion

        #region Person
        /// <summary>
        /// User, person, worker and customer lookups are keyed by alias, name alias, party number
        /// and customer account, none of them with a company.
        /// </summary>
        object GetSystemUser(string alias);
        IEnumerable<object> GetSystemUsers();
        IEnumerable<object> GetSystemUserRoles(string userId);
        object GetPerson(string nameAlias);
        object GetWorker(string partyNumber);
        object GetCustomer(string customerAccount);
        #endregion

        #region ConfigDimension
        object GetExpConfigDimension(string configId);
        object CreateExpConfigDimension(object expConfigDim);
        #endregion

        #region Lean
        /// <summary>
        /// Needs the full product dimension set plus schedule group, work cell and company; the
        /// allocation key lookup below replaces the five dimensions with one key id.
        /// </summary>
        object GetLeanProductAssignment(string itemId, string configId, string colorId, string sizeId, string styleId, string scheduleGroup, string workCell, string company);
        object GetLeanAllocationKeyAssignment(string allocKeyId, string scheduleGroup, string workCell, string company);
        /// <summary>
        /// Takes no arguments, so it can only act on state the implementation already holds, such
        /// as objects passed to the Begin...ChangeTracking and Mark...ForCreate methods below.
        /// </summary>
        void UpdateLeanAssignments();
        void BeginExpLeanProductAssignmentsChangeTracking(object objToTrack);
        void BeginExpLeanAllocationKeyAssignmentsChangeTracking(object objToTrack);
        void MarkLeanProductAssignmentForCreate(object objToAdd);
        void MarkLeanAllocationKeyAssignmentForCreate(object objToAdd);
        #endregion Lean

        #region DocuRef
        /// <summary>
        /// Keyed by the three Exp_ values that Ax2012FieldNames lists as custom sales line fields,
        /// plus a natural key, a record type name and the company.
        /// </summary>
        IEnumerable<object> GetDocuRefsForExpOption(string exp_linenumber, string exp_nestedlinenumber, string exp_recordid, string naturalKey, string expRefRecTypeName, string dataAreaId);

        IEnumerable<object>  CreateDocuRefs(IEnumerable<object> docuRefs);

        /// <summary>
        /// Takes IEnumerable&lt;object&gt;, the type GetDocuRefsForExpOption and CreateDocuRefs
        /// return, so their results can be passed straight in.
        /// </summary>
        void DeleteDocuRefs(IEnumerable<object> docuRefs);
        #endregion
    }
}
