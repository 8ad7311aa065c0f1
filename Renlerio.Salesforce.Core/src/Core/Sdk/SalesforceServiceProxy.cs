/*
 * Wraps the Salesforce REST API for one user identified by SalesforceIdentifier. Calls build a
 * versioned service URL through getUri, which signs in on demand through Authenticate, and then
 * run the injected helper's HTTP call through executeRequest, which throttles it through a
 * per-session RequestQueue and unwraps AggregateException. On top of that sit SOQL and SOSL
 * queries, entity get, save and delete, object metadata with a per-instance cache, license counts
 * and a static cache of price book entry lookups shared by every instance. Configurations are
 * stored as one header record plus numbered chunk records. SaveConfig deletes the old chunks
 * before creating new ones, and GetConfig joins them in sequence order and decompresses them when
 * compression is enabled.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.Integration.ConfigurableEntities;
using Renlerio.MPC.Common.Integration.ConfigObjects;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.MPC.Common.Integration.Salesforce.Configuration;
using Renlerio.Salesforce.Core.Contracts;
using Renlerio.Salesforce.Core.Exceptions;
using Renlerio.Salesforce.Core.Sdk.Contracts;
using Renlerio.Salesforce.Core.Sdk.Inject;
using Renlerio.Salesforce.Core.Sdk.Products;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility;

namespace Renlerio.Salesforce.Core.Sdk {

  /// <summary>
  /// Holds the instance URL and user-info URL that Authenticate returns. Both stay null until a
  /// sign-in succeeds, so every request path goes through getUri to sign in first.
  /// </summary>
  public class SalesforceServiceProxy : ISalesforceServiceProxy, IDisposable {
    #region Internal Constants -----------------------------------------------
    /// <summary>
    /// Logged at diagnostic level 1 whenever getRequestQueue returns null and a request runs
    /// directly.
    /// </summary>
    private const String NoRequestQueueMessage = "RequestQueue not found, requests will execute without queueing " +
                                                 "and the concurrent limit may be reached/exceeded.";
    #endregion Internal Constants --------------------------------------------

    /// <summary>
    /// The constructor ORs this flag into the process-wide ServicePointManager protocols.
    /// </summary>
    private static SecurityProtocolType salesforceSecurityProtocolType = SecurityProtocolType.Tls12;

    #region Private Fields ---------------------------------------------------

    /// <summary>
    /// Set from the token response's instance_url by Authenticate. getUri appends "/services/data/"
    /// and the version to it.
    /// </summary>
    private Uri _baseUrl;
    /// <summary>
    /// Set from the token response's id by Authenticate. GetUserInfo returns null while it is empty
    /// or whitespace.
    /// </summary>
    private String _currentUserInfoUrl;
    /// <summary>
    /// Describe results keyed by object name without regard to case. GetCachedObjectMetadata fills
    /// it, and entries last as long as this proxy.
    /// </summary>
    private readonly CaseInsensitiveDictionary<SalesforceEntityMetadata> _objectMetadataCache = new CaseInsensitiveDictionary<SalesforceEntityMetadata>();
    /// <summary>
    /// Static, so all proxies and all users share it. Keys come from buildKey. Nothing in this
    /// class removes entries, and null lookups are never stored.
    /// </summary>
    private static readonly ConcurrentCaseInsensitiveDictionary<ProductLookupItem> _productLookupItemsCache = new ConcurrentCaseInsensitiveDictionary<ProductLookupItem>();

    #region Support for IDisposable System.IDisposable --------------------
    private bool disposedValue = false; // To detect redundant calls
    #endregion

    #endregion Private Fields ------------------------------------------

    #region Static Constructor -----------------------------------------------
    /// <summary>
    /// Runs once per process before the first instance or static member is used, so default
    /// dependencies are registered before any instance exists.
    /// </summary>
    static SalesforceServiceProxy() {
      Inject.Helpers.RegisterDefaultDependencies();
    }
    #endregion Static Constructor --------------------------------------------

    #region Constructor -----------------------------------------------------
    public SalesforceServiceProxy(ISalesforceIdentifier salesforceIdentifier = null) {
      // Only adds TLS 1.2 and keeps any protocols already enabled. The setting is process-wide, so
      // it affects every other outgoing connection too.
      if ((ServicePointManager.SecurityProtocol & salesforceSecurityProtocolType) != salesforceSecurityProtocolType) {
        ServicePointManager.SecurityProtocol |= salesforceSecurityProtocolType;
      }
      // May be null here. getUri and Authenticate throw IntegrationException until it is set.
      SalesforceIdentifier = salesforceIdentifier;
    }
    #endregion Constructor --------------------------------------------------

    #region Properties --------------------------------------------------------
    /// <summary>
    /// Performs every HTTP call in this class. It is set by injection, not by the constructor.
    /// </summary>
    [Framework.Inject]
    private IHttpHelper httpHelper { get; set; }
    /// <summary>
    /// Supplies the session id that picks the request queue. When it is null, getRequestQueue uses
    /// String.Empty as the key.
    /// </summary>
    [Framework.Inject]
    private IUserSessionState sessionState { get; set; }

    /// <summary>
    /// Null until Authenticate succeeds.
    /// </summary>
    Uri ISalesforceServiceProxy.OrgUri {
      get {
        return _baseUrl;
      }
    }

    public ISalesforceIdentifier SalesforceIdentifier { get; set; }
    #endregion Properties --------------------------------------------------

    #region Public Methods ---------------------------------------------------

    #region Product Information Methods --------------------------------------
    /// <summary>
    /// A cache hit needs no request. On a miss the result comes from loadProductLookupItem, which
    /// returns null when no entry matches. Null results are not cached, so an unknown option code
    /// is queried again on every call.
    /// </summary>
    public ProductLookupItem GetProductLookupItem(String priceBook2Id, String optionId) {
      ProductLookupItem item;
      if (!_productLookupItemsCache.TryGetValue(buildKey(priceBook2Id, optionId), out item)) {
        item = loadProductLookupItem(priceBook2Id, optionId);
      }

      return item;
    }

    /// <summary>
    /// For example, priceBook2Id "PB1" and optionId "OPT7" give the key "PB1:OPT7".
    /// </summary>
    private String buildKey(String priceBook2Id, String optionId) {
      return priceBook2Id + ":" + optionId;
    }

    /// <summary>
    /// Collects every option id of every category, skips ids already cached for this price book,
    /// and runs one query per remaining id. Ids with no matching entry stay uncached.
    /// </summary>
    public void CacheProductLookupItems(String priceBook2Id, IList<ConfigCategory> lineCats) {
      foreach (var uncachedOptionId in lineCats.SelectMany(category => category.CatOptions).Select(option => option.OptionId).Where(optionId => !_productLookupItemsCache.ContainsKey(buildKey(priceBook2Id, optionId)))) {
        loadProductLookupItem(priceBook2Id, uncachedOptionId);
      }
    }

    /// <summary>
    /// Both values are escaped before they are embedded in the SOQL text. Only the first returned
    /// row is used, and a missing Id or Product2Id becomes "".
    /// </summary>
    private ProductLookupItem loadProductLookupItem(String priceBook2Id, String optionId) {
      ProductLookupItem item = null;
      var productResult = GetSoqlResults(@"SELECT Id, Product2Id FROM PricebookEntry WHERE Pricebook2Id = '" + escapeSoql(priceBook2Id) + "' AND ProductCode = '" + escapeSoql(optionId) + "'");

      if (productResult?.records != null && productResult.records.Length != 0) {
        item = productResult.records.Select(entity => new ProductLookupItem(entity.GetString("Id", ""), entity.GetString("Product2Id", ""))).FirstOrDefault();

        if (item != null) {
          _productLookupItemsCache.Add(buildKey(priceBook2Id, optionId), item);
        }
      }

      return item;
    }
    #endregion Product Information Methods -----------------------------------

    #region License Management Methods ---------------------------------------
    /// <summary>
    /// Each of the three steps logs which step failed and falls back to LicenseInfo.Unlicensed on
    /// any exception. A missing permission set does not throw, because GetRenlerioUserCount returns
    /// 0 in that case and a LicenseInfo is still built.
    /// </summary>
    public LicenseInfo GetLicense() {
      int renlerioUserCount;
      try {
        renlerioUserCount = GetRenlerioUserCount();
      } catch (Exception ex) {
        Log.WriteException(ex, "Unable to retrieve the Renlerio user count.");
        return LicenseInfo.Unlicensed;
      }

      int availableLicenseCount;

      try {
        availableLicenseCount = getAvailableLicenseCount();
      } catch (Exception ex) {
        Log.WriteException(ex, "Unable to retrieve the available total Renlerio license count.");
        return LicenseInfo.Unlicensed;
      }

      try {
        // getTotalUserCount runs inside this try, so both its failures and failures of the
        // LicenseInfo constructor are caught by the handler below.
        return new LicenseInfo(getTotalUserCount(), renlerioUserCount, availableLicenseCount);
      } catch (Exception ex) {
        Log.WriteException(ex, "Unable to retrieve Salesforce license information.");
        return LicenseInfo.Unlicensed;
      }
    }

    /// <summary>
    /// Runs two queries: it finds the permission set by name, then reads its assignments. Either
    /// empty result logs an error and returns 0 rather than throwing.
    /// </summary>
    public int GetRenlerioUserCount() {
      var soqlUri = getUri(SalesforceRestUriType.Query);
      var permissionSetQuery = "SELECT Id, Name FROM PermissionSet WHERE Name = 'Renlerio_Configurator_User'";
      // The query URL is built once, which may sign in, and is reused for both queries.
      var result = executeRequest(wrapTask(() => httpHelper.GetSoqlResultSet(soqlUri, permissionSetQuery)));

      if (result?.records == null || result.records.Length == 0) {
        Log.WriteError(
          "Please ensure that you have installed the Renlerio package and that you have assigned users to the Permission Set with name 'Renlerio_Configurator_User'",
          "Renlerio Configurator Permission Not Found"
        );
        return 0;
      }

      var permissionSetId = result.records.First().Id;
      // The Id comes back from Salesforce but is still escaped before it goes into the query text.
      var userCountQuery = "SELECT AssigneeId, Id, PermissionSetId FROM PermissionSetAssignment WHERE PermissionSetId = '" + escapeSoql(permissionSetId) + "'";
      var setResult = executeRequest(wrapTask(() => httpHelper.GetSoqlResultSet(soqlUri, userCountQuery)));

      if (setResult?.records == null || setResult.records.Length == 0) {
        Log.WriteError(
          "Please ensure that you have installed the Renlerio package and that you have assigned users to the Permission Set with name 'Renlerio_Configurator_User'",
          "Renlerio Configurator Users Not Found"
        );
        return 0;
      }

      // totalSize is the number of PermissionSetAssignment rows, meaning one per assigned user.
      // Only the first PermissionSet named Renlerio_Configurator_User is used.
      return setResult.totalSize;
    }

    /// <summary>
    /// A count() query returns no records, only totalSize, which here is the number of UserLogin
    /// rows that are not frozen.
    /// </summary>
    private int getTotalUserCount() {
      var soqlUri = getUri(SalesforceRestUriType.Query);
      var userCountQuery = "SELECT count() FROM UserLogin WHERE IsFrozen = false";
      var result = executeRequest(wrapTask(() => httpHelper.GetSoqlResultSet(soqlUri, userCountQuery)));

      // A null result throws here, and GetLicense turns that into Unlicensed.
      return result.totalSize;
    }

    /// <summary>
    /// Does not query the org: it builds LicenseData from LicenseInfo.Unlimited and returns its
    /// MaxRegisteredUserCount, so the value does not depend on the org.
    /// </summary>
    private int getAvailableLicenseCount() {
      var licenseData = new LicenseData(LicenseInfo.Unlimited);
      return licenseData.MaxRegisteredUserCount;
    }
    #endregion License Management Methods ------------------------------------

    #region SalesforceEntity Query Methods and Support -----------------------
    /// <summary>
    /// The text is sent to the search endpoint unchanged, so callers must escape any values
    /// embedded in it.
    /// </summary>
    public SalesforceQueryResult GetSoslResults(String queryText) {
      var url = getUri(SalesforceRestUriType.Search);
      return executeRequest(wrapTask(() => httpHelper.GetSoslResultSet(url, queryText)));
    }

    /// <summary>
    /// The text goes to the query endpoint unchanged. Methods in this class escape embedded values
    /// with escapeSoql first.
    /// </summary>
    public SalesforceQueryResult GetSoqlResults(String queryText) {
      var url = getUri(SalesforceRestUriType.Query);
      return executeRequest(wrapTask(() => httpHelper.GetSoqlResultSet(url, queryText)));
    }
    #endregion SalesforceEntity Query Methods --------------------------------

    #region SalesforceEntity Get, Save, and Delete Methods -------------------
    /// <summary>
    /// Builds a URL of the form sobjects/{entityName}/{entityId}. Name is set to the requested
    /// type, because SaveEntities, DeleteEntities and the configuration methods build their URLs
    /// from Name.
    /// </summary>
    public SalesforceEntity GetEntity(String entityName, String entityId) {
      var url = uriCombine(getUri(SalesforceRestUriType.SObjects), entityName, entityId);
      var entity = executeRequest(wrapTask(() => httpHelper.GetEntity(url)));
      entity.Name = entityName;

      return entity;
    }

    /// <summary>
    /// Builds sobjects/{entityName}/{entityId}/{relationshipName}. The result is tagged with the
    /// parent type entityName, not the related object's type.
    /// </summary>
    public SalesforceEntity GetEntity(String entityName, String entityId, String relationshipName) {
      var url = uriCombine(getUri(SalesforceRestUriType.SObjects), entityName, entityId, relationshipName);
      var entity = executeRequest(wrapTask(() => httpHelper.GetEntity(url)));
      entity.Name = entityName;

      return entity;
    }

    /// <summary>
    /// Every returned entity is tagged with entityName, and the index is ignored.
    /// </summary>
    public SalesforceEntity[] GetEntities(String entityName) {
      var url = uriCombine(getUri(SalesforceRestUriType.SObjects), entityName);
      var entities = executeRequest(wrapTask(() => httpHelper.GetEntities(url)));
      entities.ForEachWithIndex((e, i) => e.Name = entityName);

      return entities;
    }

    /// <summary>
    /// Related records are tagged with the parent type. loadConfigChunks, which reads related
    /// records the same way, overrides the tag with the chunk type.
    /// </summary>
    public SalesforceEntity[] GetEntities(String entityName, String entityId, String relationshipName) {
      var url = uriCombine(getUri(SalesforceRestUriType.SObjects), entityName, entityId, relationshipName);
      var entities = executeRequest(wrapTask(() => httpHelper.GetEntities(url)));
      entities.ForEachWithIndex((e, i) => e.Name = entityName);

      return entities;
    }

    /// <summary>
    /// Entities are sent one request at a time, in order. A read-only entity throws midway, and the
    /// entities before it stay saved.
    /// </summary>
    public void SaveEntities(IEnumerable<SalesforceEntity> entities) {
      if (entities == null) {
        throw new ArgumentNullException("entities");
      }

      foreach (var entity in entities) {
        if (entity.IsReadOnly) {
          throw new ArgumentException("Unable to save a readonly SalesforceEntity. A new instance must be created.");
        }

        if (entity.IsNew) {
          // CleanForCreate gets the object's describe metadata, which is fetched once per type
          // through the instance cache.
          entity.CleanForCreate(GetCachedObjectMetadata(entity.Name));
          var createUrl = uriCombine(getUri(SalesforceRestUriType.SObjects), entity.Name);

          // The Id returned by the create call is written back onto the entity.
          entity.Id = executeRequest(wrapTask(() => httpHelper.Create(createUrl, entity)));
        } else {
          entity.CleanForUpdate(GetCachedObjectMetadata(entity.Name));
          var updateUrl = uriCombine(getUri(SalesforceRestUriType.SObjects), entity.Name, entity.Id);

          // Update returns no value, so it goes through the non-generic executeRequest, wrapped in
          // a started task.
          executeRequest(() => Task.Factory.StartNew(() => httpHelper.Update(updateUrl, entity)));
        }
      }
    }

    /// <summary>
    /// Sends one delete request per entity, addressed by Name and Id. There is no read-only check
    /// here.
    /// </summary>
    public void DeleteEntities(IEnumerable<SalesforceEntity> entities) {
      if (entities == null) {
        throw new ArgumentNullException("entities");
      }

      foreach (var entity in entities) {
        var deleteUri = uriCombine(getUri(SalesforceRestUriType.SObjects), entity.Name, entity.Id);

        executeRequest(() => Task.Factory.StartNew(() => httpHelper.Delete(deleteUri)));
      }
    }

    #region SalesforceEntity Configuration Methods ---------------------------
    /// <summary>
    /// Same as the overload below, with the internal header id discarded.
    /// </summary>
    public String GetConfig(SalesforceEntity entity) {
      String cfgInternalId;
      return GetConfig(entity, out cfgInternalId);
    }

    /// <summary>
    /// Returns null for a new entity, when no header exists, or when the header has no chunks.
    /// configInternalId is set as soon as a header is found, even if no chunks follow.
    /// </summary>
    public String GetConfig(SalesforceEntity entity, out String configInternalId) {
      if (entity == null) {
        throw new ArgumentNullException("entity");
      }

      // Read on each call. It decides whether decompression is attempted.
      var compress = SalesforceSettings.CompressConfigurations;
      configInternalId = null;

      if (entity.IsNew) {
        return null;
      }

      var cfgHeader = loadConfigHeader(entity);
      if (cfgHeader == null) {
        return null;
      }

      configInternalId = cfgHeader.Id;
      var chunks = loadConfigChunks(cfgHeader);

      if (chunks == null || chunks.Length == 0) {
        return null;
      }

      // Chunks are joined in SeqNo__c order. An empty ChunkData__c field adds nothing to the
      // joined text.
      var xml = chunks.OrderBy(chunk => chunk.GetDouble("Renlerio__SeqNo__c", 0d)).Aggregate(String.Empty, (current, chunk) => current + chunk.GetString("Renlerio__ChunkData__c", ""));
      // For example, chunks with SeqNo 1 holding "CD" and SeqNo 0 holding "AB" join to "ABCD".
      var configuration = xml;

      // Text that does not decompress (stored uncompressed, e.g. while compression was off or
      // after compression failed) is returned as it is stored.
      if (compress && !CompressionUtil.DecompressFromBase64(xml, out configuration)) {
        configuration = xml;
      }

      return configuration;
    }

    /// <summary>
    /// Reads the chunks through the header's child relationship. Each chunk is tagged with the
    /// chunk object type so that the delete URLs built from chunk.Name in SaveConfig address the
    /// right object.
    /// </summary>
    private SalesforceEntity[] loadConfigChunks(SalesforceEntity cfgHeader) {
      var chunkUrl = uriCombine(getUri(SalesforceRestUriType.SObjects),
                                cfgHeader.Name,
                                cfgHeader.Id,
                                "Renlerio__ConfigurationChunks__r"
                               );
      var chunks = executeRequest(wrapTask(() => httpHelper.GetEntities(chunkUrl)));

      foreach (var chunk in chunks) {
        chunk.Name = "Renlerio__ConfigurationChunk__c";
      }

      return chunks;
    }

    /// <summary>
    /// Looks up the header by the owning record's Id and type name, both escaped, and keeps the
    /// first match. Only the INVALID_TYPE and INVALID_FIELD errors are turned into null.
    /// </summary>
    private SalesforceEntity loadConfigHeader(SalesforceEntity entity) {
      try {
        var cfgHeaderSoqlQuery =
          String.Concat("SELECT Id, Renlerio__ChunkCount__c, Renlerio__CompressedLength__c, Renlerio__ConfigCount__c, Renlerio__RevisionNumber__c, Renlerio__TotalLength__c, Renlerio__ObjectId__c, Renlerio__ObjectType__c FROM Renlerio__Configuration__c WHERE Renlerio__ObjectId__c = '",
                        escapeSoql(entity.Id), "' AND Renlerio__ObjectType__c = '", escapeSoql(entity.Name), "'");
        Log.WriteDiagIf(2,
                        () => "Loading configuration for entity. Type: '" + entity.Name + "' Id: '" + entity.Id + "'");
        Log.WriteDiagIf(3, () => "Configuration Query: \r\n" + cfgHeaderSoqlQuery);
        // A null result or an empty record array gives null.
        var cfgHeader = this.GetSoqlResults(cfgHeaderSoqlQuery)?.records?.FirstOrDefault();

        if (cfgHeader != null) {
          cfgHeader.Name = "Renlerio__Configuration__c";
        }

        return cfgHeader;
      } catch (SalesforceException e) when (e.ErrorCode == "INVALID_TYPE" || e.ErrorCode == "INVALID_FIELD") {
        // The org lacks the configuration object or its fields, so it holds no configuration.
        // Other failures, such as a failed sign-in or an unavailable service, reach the caller.
        return null;
      }
    }

    /// <summary>
    /// Steps, in order: load the header or start a new one, delete the old chunks, compress if
    /// enabled, split the text, raise the revision, create or update the header, then create one
    /// chunk record per piece. Each step is a separate request. The header's Id is returned.
    /// </summary>
    public String SaveConfig(String configXml, SalesforceEntity entity) {
      var compress = SalesforceSettings.CompressConfigurations;
      var isNew = false;

      Log.WriteDiagIf(3,
                      () => "Saving configuration for entity. Type: '" + entity.Name + "' Id: '" + entity.Id + "'");

      var cfgHeader = loadConfigHeader(entity);

      if (cfgHeader == null) {
        isNew = true;
        cfgHeader = new SalesforceEntity("Renlerio__Configuration__c", null);
      } else {
        // The header is rebuilt from a copy, so only the Id and the five numeric fields carry
        // over, with missing values read as 0.
        cfgHeader = new SalesforceEntity("Renlerio__Configuration__c", cfgHeader.Id) {
                      ["Renlerio__CompressedLength__c"] = cfgHeader.GetDouble("Renlerio__CompressedLength__c", 0d),
                      ["Renlerio__TotalLength__c"] = cfgHeader.GetDouble("Renlerio__TotalLength__c", 0d),
                      ["Renlerio__RevisionNumber__c"] = cfgHeader.GetDouble("Renlerio__RevisionNumber__c", 0d),
                      ["Renlerio__ChunkCount__c"] = cfgHeader.GetDouble("Renlerio__ChunkCount__c", 0d),
                      ["Renlerio__ConfigCount__c"] = cfgHeader.GetDouble("Renlerio__ConfigCount__c", 0d)
                    };
      }

      // The owner fields are written on both paths, so a new header links to the entity's Id and
      // type.
      cfgHeader["Renlerio__ObjectId__c"] = entity.Id;
      cfgHeader["Renlerio__ObjectType__c"] = entity.Name;

      if (!isNew) {
        // remove configuration chunks
        var cfgChunks = loadConfigChunks(cfgHeader);
        foreach (var chunk in cfgChunks) {
          var deleteUri = uriCombine(getUri(SalesforceRestUriType.SObjects), chunk.Name, chunk.Id);
          executeRequest(() => Task.Factory.StartNew(() => httpHelper.Delete(deleteUri)));
        }
      }

      // When compression fails, doCompress returns the uncompressed text.
      var compressedConfigXml = compress ? doCompress(configXml) : configXml;
      // StringExt.Split with 100000 sets the piece size, and ChunkCount__c records how many pieces
      // come back.
      var chunkData = compressedConfigXml != null ? StringExt.Split(compressedConfigXml, 100000) : new String[]{};
      // A new header starts at revision 1. An existing header at revision 4 becomes 5.
      var configRevisionNo = isNew ? 1 : getCurrentRevisionNo(cfgHeader) + 1;

      // When compression is enabled this is the length of whatever text was stored, including the
      // uncompressed fallback. It is 0 when compression is off.
      cfgHeader["Renlerio__CompressedLength__c"] = compress && compressedConfigXml != null ? compressedConfigXml.Length : 0;
      // Always the length of the original text, before compression.
      cfgHeader["Renlerio__TotalLength__c"] = configXml.Length;
      cfgHeader["Renlerio__RevisionNumber__c"] = configRevisionNo;
      cfgHeader["Renlerio__ChunkCount__c"] = chunkData.Length;
      cfgHeader["Renlerio__ConfigCount__c"] = MPC.Common.Documents.Configuration.GetLineItemCount(configXml);

      if (isNew) {
        var createCfgUrl = uriCombine(getUri(SalesforceRestUriType.SObjects), cfgHeader.Name);
        executeRequest(wrapTask(() => httpHelper.Create(createCfgUrl, cfgHeader)));
      } else {
        var updateCfgUrl = uriCombine(getUri(SalesforceRestUriType.SObjects), cfgHeader.Name, cfgHeader.Id);
        // Id is taken out of the update body. The record is addressed by the URL built above,
        // which already holds the Id.
        cfgHeader.Remove("Id");
        executeRequest(() => Task.Factory.StartNew(() => httpHelper.Update(updateCfgUrl, cfgHeader)));
      }

      var chunks = new List<SalesforceEntity>();
      // SeqNo__c is the piece index, which GetConfig sorts on when rejoining. Each chunk is
      // stamped with the new revision number.
      for (var index = 0; index < chunkData.Length; index++) {
        var chunk = new SalesforceEntity("Renlerio__ConfigurationChunk__c", null) {
                      ["Renlerio__Configuration__c"] = cfgHeader.Id,
                      ["Renlerio__RevisionNumber__c"] = configRevisionNo,
                      ["Renlerio__SeqNo__c"] = index,
                      ["Renlerio__ChunkData__c"] = chunkData[index]
                    };

        chunks.Add(chunk);
      }

      var createChunkUrl = uriCombine(getUri(SalesforceRestUriType.SObjects), "Renlerio__ConfigurationChunk__c");

      // Sends one create request per chunk, in sequence order.
      foreach (var chunk in chunks) {
        executeRequest(wrapTask(() => httpHelper.Create(createChunkUrl, chunk)));
      }

      return cfgHeader.Id;
    }

    /// <summary>
    /// Returns Base64 compressed text, or the input unchanged when compression reports Failure.
    /// </summary>
    private String doCompress(String configuration) {
      String compressedConfiguration;
      // When compression fails, the uncompressed text is stored instead. The header's
      // CompressedLength__c still records its length whenever compression is enabled.
      return CompressionUtil.CompressToBase64(configuration, out compressedConfiguration) == CompressionResult.Failure ? configuration : compressedConfiguration;
    }

    /// <summary>
    /// A missing or null field gives 0. Convert.ToInt32 turns the stored double into an int, so 4.0
    /// gives 4.
    /// </summary>
    private Int32 getCurrentRevisionNo(SalesforceEntity cfgHeader) {
      Object revisionNoValue;
      if (cfgHeader.TryGetValue("Renlerio__RevisionNumber__c", out revisionNoValue) && revisionNoValue != null) {
        return Convert.ToInt32(revisionNoValue);
      }

      return 0;
    }

    /// <summary>
    /// Only the header record is deleted here, and no chunk request is made. Nothing happens when
    /// the entity has no header.
    /// </summary>
    public void RemoveConfigReference(SalesforceEntity entity) {
      var cfgHeader = loadConfigHeader(entity);

      if (cfgHeader != null) {
        var hdrDeleteUrl = uriCombine(getUri(SalesforceRestUriType.SObjects), cfgHeader.Name, cfgHeader.Id);
        executeRequest(() => Task.Factory.StartNew(() => httpHelper.Delete(hdrDeleteUrl)));
      }
    }
    #endregion SalesforceEntity Configuration Methods ------------------------
    #endregion SalesforceEntity Get, Save, and Delete Methods ----------------

    #region Object Metadata Methods ------------------------------------------
    /// <summary>
    /// Returns false when the metadata or its field list is null. Every requested field must be
    /// found, by its plain name or its prefixed name.
    /// </summary>
    private Boolean hasFields(SalesforceEntityMetadata entityMetadata, params String[] fields) {
      if (entityMetadata?.fields == null) {
        return false;
      }

      foreach (var fieldName in fields) {
        // Keeps the first field whose name matches, or null when none does.
        var foundFieldName = entityMetadata.fields.Where(itm => fieldName.IsEqualTo(itm.GetString("name", ""))).Select(itm => itm.GetString("name", "")).FirstOrDefault();

        // A field matches its exact name first, then its "Renlerio__"-prefixed name. Matching the
        // prefixed form sets the global Constants.IsRenlerioNamespace flag, which affects every
        // later caller. Case-insensitive matches that differ only in case fall through to the
        // prefixed lookup.
        if (foundFieldName == null || foundFieldName != fieldName) {
          var tmpField = "Renlerio__" + fieldName;
          foundFieldName =
            entityMetadata.fields.Where(itm => tmpField.IsEqualTo(itm.GetString("name", ""))).Select(itm => itm.GetString("name", "")).FirstOrDefault();

          if (foundFieldName != null && foundFieldName == tmpField) {
            Constants.IsRenlerioNamespace = true;
          }
        }

        if (foundFieldName == null) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Both objects must be described successfully. The header must be enabled in the master cache,
    /// and the detail object must carry the record id, line number and nested line number fields.
    /// </summary>
    public Boolean IsEntityConfigurable(String headerApiName, String detailApiName, Boolean allowCache = true) {
      var headerEntityMetadata = GetCachedObjectMetadata(headerApiName, allowCache);
      var detailEntityMetadata = GetCachedObjectMetadata(detailApiName, allowCache);

      if (headerEntityMetadata == null || detailEntityMetadata == null) {
        return false;
      }

      IConfigurableEntity configurableEntity = null;

      // Outside a request with an HTTP cache, configurableEntity stays null, so isEnabled is false
      // and the result is false.
      if (HttpContext.Current?.Cache != null) {
        configurableEntity = MPC.Common.StateManagement.MasterCacheUtil.GetConfigurableEntity("SF", headerApiName);
      }

      var isEnabled = configurableEntity?.IsEnabled ?? false;
      // hasFields runs even when isEnabled is false, so it can still set the namespace flag.
      var fieldsConfigured = hasFields(detailEntityMetadata, Constants.RecordId__c, Constants.LineNumber__c, Constants.NestedLineNumber__c);

      return fieldsConfigured && isEnabled;
    }

    /// <summary>
    /// With allowCache false, the cache is neither read nor written. Null describe results are
    /// never cached, so a failed describe is retried on the next call.
    /// </summary>
    public SalesforceEntityMetadata GetCachedObjectMetadata(String entityName, Boolean allowCache = true) {
      SalesforceEntityMetadata describeResult;

      if (allowCache && _objectMetadataCache.TryGetValue(entityName, out describeResult)) {
        return describeResult;
      }

      describeResult = GetPropertyMetadata(entityName);

      if (allowCache && describeResult != null) {
        _objectMetadataCache[entityName] = describeResult;
      }

      return describeResult;
    }

    /// <summary>
    /// Calls sobjects/{entityName}/describe every time, without the cache.
    /// </summary>
    public SalesforceEntityMetadata GetPropertyMetadata(String entityName) {
      var url = uriCombine(getUri(SalesforceRestUriType.SObjects), entityName, "describe");
      return executeRequest(wrapTask(() => httpHelper.GetEntityMetadata(url)));
    }

    /// <summary>
    /// Calls the sobjects root, which lists the org's objects.
    /// </summary>
    public SalesforceEntityMetadataSet GetEntityMetadataSet() {
      var url = getUri(SalesforceRestUriType.SObjects);
      return executeRequest(wrapTask(() => httpHelper.GetEntityMetadataSet(url)));
    }
    #endregion Object Metadata Methods ---------------------------------------

    /// <summary>
    /// Signs in if needed and returns null when still unauthenticated or when no user-info URL was
    /// received. At diagnostic level three it makes one extra request and logs the current API
    /// limits first.
    /// </summary>
    public SalesforceUserInfo GetUserInfo() {

      if (!httpHelper.IsAuthenticated()) {
        Authenticate();
      }

      if (!httpHelper.IsAuthenticated() || string.IsNullOrWhiteSpace(_currentUserInfoUrl)) {
        return null;
      }

      if (ExpSettings.Diagnostics.IsLevelThree()) {
        var limitsUri = getUri(SalesforceRestUriType.Limits);
        var limits = executeRequest(wrapTask(() => httpHelper.GetEntity(limitsUri)));
        Log.WriteDiag(() => string.Format("Current API Limits: {0}{1}", Environment.NewLine, limits.ToDiagString()));
      }

      return executeRequest(wrapTask(() => httpHelper.GetUserInfo(_currentUserInfoUrl)));
    }

    /// <summary>
    /// Throws without an identifier. Returns true only when the token response is not
    /// TokenResponse.Empty and its instance_url parses. Other exceptions from the request reach the
    /// caller.
    /// </summary>
    public Boolean Authenticate() {
      if (SalesforceIdentifier == null) {
        throw new IntegrationException("Please supply a user specific SalesforceIdentifier before attempting to use this functionality.");
      }

      try {
        var tokenResponse = executeRequest(wrapTask(() => httpHelper.Authenticate(SalesforceIdentifier)));

        if (tokenResponse != TokenResponse.Empty) {
          // If the Uri constructor throws, neither field changes, and the catch below logs the
          // error and returns false.
          _baseUrl = new Uri(tokenResponse.instance_url);
          _currentUserInfoUrl = tokenResponse.id;
          return true;
        }
      } catch (UriFormatException ex) {
        Log.WriteException(ex, "Unable to determine Salesforce instance URL.");
        return false;
      }

      return false;
    }

    /// <summary>
    /// Signs in if needed, then builds base URL + "/services/data/" + VersionString + the
    /// lowercased type name. Root leaves the type segment empty, giving the versioned root.
    /// </summary>
    private String getUri(SalesforceRestUriType uriType) {
      if (SalesforceIdentifier == null) {
        throw new IntegrationException("Please supply a user specific SalesforceIdentifier before attempting to use this functionality.");
      }

      if (!httpHelper.IsAuthenticated()) {
        Authenticate();
      }

      var type = String.Empty;

      if (uriType != SalesforceRestUriType.Root) {
        type = uriType.ToStringValue().ToLowerInvariant();
      }

      return WebCommon.UriCombine(_baseUrl, "/services/data/", SalesforceIdentifier.VersionString, type);
    }

    private String uriCombine(String baseUri, params String[] relativeUris) {
      return WebCommon.UriCombine(baseUri, relativeUris);
    }
    #endregion Public Methods ------------------------------------------------

    #region IDisposable Support ----------------------------------------------
    /// <summary>
    /// Sets the flag once. Repeated calls do nothing further.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (!disposedValue) {
        disposedValue = true;
      }
    }

    public void Dispose() {
      Dispose(true);
    }
    #endregion IDisposable Support -------------------------------------------

    #region Private Methods --------------------------------------------------

    /// <summary>
    /// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes are
    /// not doubled again. For example, O'Brien becomes O\'Brien. Null stays null.
    /// </summary>
    private static String escapeSoql(String value) {
      return value?.Replace("\\", "\\\\").Replace("'", "\\'");
    }

    /// <summary>
    /// Picks a queue by session id, or by String.Empty when no session exists, and logs only when
    /// running inside an HTTP request. The limit is 10 when the settings section is missing and 5
    /// when the configured value is 0 or negative.
    /// </summary>
    private RequestQueue getRequestQueue() {
      var sessionId = sessionState?.GetSessionId() ?? String.Empty;

      if (String.IsNullOrWhiteSpace(sessionId) && HttpContext.Current != null) {
        Log.WriteDiagIf(0, "Unable to locate session identifier for the Salesforce API request queue. Using the default request queue for the server.");
      }

      var maximumRequestLimit = SalesforceSettings.SectionExists ? SalesforceSettings.MaxConcurrentRequestLimit : 10;

      if (maximumRequestLimit <= 0) {
        maximumRequestLimit = 5;
      }

      return RequestQueue.Get(sessionId, maximumRequestLimit);
    }

    /// <summary>
    /// Returns a factory rather than a started task, so the queue decides when the task starts.
    /// </summary>
    private Func<Task<T>> wrapTask<T>(Func<T> taskFunc) {
      return () => Task<T>.Factory.StartNew(taskFunc);
    }

    /// <summary>
    /// Without a queue, the task is started and awaited directly. With a queue, Execute supplies
    /// the task. Either way, task.Result blocks until completion.
    /// </summary>
    private T executeRequest<T>(Func<Task<T>> taskFunc) {
      try {
        var requestQueue = getRequestQueue();

        Task<T> task;

        if (requestQueue == null) {
          Log.WriteDiagIf(1, NoRequestQueueMessage);
          task = taskFunc.Invoke();
          task.Wait();
        } else {
          task = requestQueue.Execute(taskFunc);
        }

        return task.Result;
      } catch (AggregateException ae) {
        // Rethrows the first inner exception so callers see the underlying exception type, such as
        // the SalesforceException that loadConfigHeader filters on.
        var inner = ae.Flatten().InnerExceptions.FirstOrDefault();

        if (inner != null) {
          throw inner;
        }

        throw;
      }
    }

    /// <summary>
    /// Unlike the generic overload, this one reads no task result. On the queued path, completion
    /// and errors depend on RequestQueue.Execute.
    /// </summary>
    private void executeRequest(Func<Task> taskFunc) {
      try {
        var requestQueue = getRequestQueue();

        if (requestQueue == null) {
          Log.WriteDiagIf(1, NoRequestQueueMessage);
          taskFunc.Invoke().Wait();
        } else {
          requestQueue.Execute(taskFunc);
        }
      } catch (AggregateException ae) {
        // Unwraps to the first inner exception, as in the generic overload.
        var inner = ae.Flatten().InnerExceptions.FirstOrDefault();

        if (inner != null) {
          throw inner;
        }

        throw;
      }
    }
    #endregion Private Methods -----------------------------------------------
  }
}
