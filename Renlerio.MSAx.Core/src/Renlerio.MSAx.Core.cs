namespace Renlerio.MSAx.Core
{
    using global::System.Data;
    using global::System.Diagnostics;
    using global::System.Linq;
    using global::System.Text;
    using global::System.Xml;
    using global::System.Xml.Linq;
    using global::System.Xml.XPath;
    using global::System.Collections.Generic;
    using global::Renlerio.Core.Utility.Xml;
    using global::Renlerio.Core.Utility.Collections;
    using global::Renlerio.Common.Utility;
    using global::Renlerio.MPC.Common.Integration;
    using global::Renlerio.MPC.Common.Integration.MSAx;
    using global::Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
    using global::Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
    using global::Renlerio.Core.Network.Security;
    using Microsoft.Data.SqlClient;
    using Renlerio.MSAx.Core.Entities;
    using Renlerio.MPC.Common.Integration.MSAx.Configuration;
    using System;
    using Renlerio.MSAx.Core.Sdk;
    using Renlerio.MSAx.Core.Sdk.Ax2009;
    using Renlerio.MSAx.Core.Sdk.Ax2012;
    /// <summary>
    /// Generic service context, state object used by many methods
    /// </summary>
    public class DynamicServiceContext : IDynamicServiceContext
    {
        private AxEntityIdentifier _entityIdentifier;
        private readonly AxWebIntegratorExtensionBase _extension;
        private readonly WebIntegratorExecutionContext _executionContext;
        public AxDataBridge AxDataBridge{ get; set; }
        public AxIdentifier AxIdentifier { get; set; }
        public ISaveContext SaveContext { get; set; }
        public Type ParentEntityType { get; set; }

        private SaveProcessFlags _currentProcessFlags = SaveProcessFlags.None;
        public SaveProcessFlags ProcessFlags
        {
            get { return _currentProcessFlags; }
            set { _currentProcessFlags = value; }
        }


        private readonly List<ExpAxProcessedRecordResult> _processedRecords = new List<ExpAxProcessedRecordResult>();

        [Obsolete("Please use IDynamicServiceContext.WhoAmI instead.")]
        public string UserId
            => AxIdentifier.AxVersion == MSAxVersion.Ax7 ? WhoAmI?.FullName : WhoAmI?.UserId;
        public string PersonId { get; set; }
        public string HcmWorkerId { get; set; }

        public IAxCompanySettings CompanySettings { get; private set; }
        public long? ExpConfigRecId { get; set; }
        public string ExpConfigDocumentHash { get; set; }

        public WebIntegratorExecutionContext ExecutionContext
        {
            get { return _executionContext; }
        }

        public AxWhoAmI WhoAmI { get; set; }
        public string OAuthHeader { get; private set; }
        public string ServiceAccountOAuthHeader { get; private set; }

        /// <summary>
        /// The service account header wins whenever one was obtained, so the user header is only
        /// used when no service account credential produced a token.
        /// </summary>
        public string UsedOAuthHeader
            => !string.IsNullOrEmpty(ServiceAccountOAuthHeader) ? ServiceAccountOAuthHeader : OAuthHeader;
        private readonly CaseInsensitiveDictionary<AxMappedPropertyRegistry> _mappedPropertyRegistries = new CaseInsensitiveDictionary<AxMappedPropertyRegistry>();

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="extension"></param>
        /// <param name="executionContext"></param>
        /// <param name="identifier"></param>
        /// <param name="dataBridge"></param>
        /// <param name="connectParameters"></param>
        public DynamicServiceContext(AxWebIntegratorExtensionBase extension, WebIntegratorExecutionContext executionContext, AxIdentifier identifier, AxDataBridge dataBridge, AxConnectParameters connectParameters = null)
        {
            _extension = extension;
            _executionContext = executionContext;

            AxIdentifier = identifier;
            CompanySettings = AxSettings.GetCompanySettings(identifier.Company.Name);

            dataBridge.Context = this;
            this.AxDataBridge = dataBridge;
            ConnectParameters = connectParameters;
            // Bearer headers are built only for the Ax7 version; the service account header is
            // requested first, and either call throws MSAxIntegratorAuthenticationException if
            // token acquisition fails, so construction can fail for Ax7 only.
            if (AxIdentifier.AxVersion == MSAxVersion.Ax7)
            {
                GetServiceAccountOAuthHeader();
                GetUserAccountOAuthHeader();
            }

            // Default flags come from company settings, which are looked up from the identifier's
            // company name just above and must be loaded before this call.
            SetupDefaultProcessFlags();
        }
        public AxConnectParameters ConnectParameters;

        public AxEntityIdentifier EntityIdentifier
        {
            get { return _entityIdentifier; }
            set { _entityIdentifier = value; }
        }

        /// <summary>
        /// Gets a list of processed records and filters that are returned during certain operations
        /// </summary>
        /// <remarks>Integrations can add to these directly to provide detailed information back to WebIntegrator</remarks>
        public List<ExpAxProcessedRecordResult> ProcessedRecords
        {
            get { return _processedRecords; }
        }

        public int AxLineItemId { get; set; }
        public IEnumerable<MSAxEntity> ExistingLines { get; set; }
        public MSAxConfigurableType TypeId => EntityIdentifier.Type;

        public MSAxConfigurableType LineTypeId
        {
            get
            {
                switch (EntityIdentifier.Type)
                {
                    case MSAxConfigurableType.Order:
                        return MSAxConfigurableType.OrderLine;
                    case MSAxConfigurableType.Quotation:
                        return MSAxConfigurableType.QuotationLine;
                    case MSAxConfigurableType.ProjectQuotation:
                        return MSAxConfigurableType.ProjectQuotationLine;
                    case MSAxConfigurableType.Inventory:
                        return MSAxConfigurableType.InventoryLine;
                    case MSAxConfigurableType.Procurement:
                        return MSAxConfigurableType.ProcurementLine;
                }

                return MSAxConfigurableType.Unknown;
            }
        }

        /// <summary>
        /// Gets or creates the extension message channel for the current operation; can vary per type of operation executing
        /// </summary>
        /// <returns></returns>
        public WebIntegratorMessageChannels GetExtensionMessageChannel()
        {
            //If no execution context, there are no message channels
            return ExecutionContext?.MessageChannels.CreateForExtension();
        }

        public System.Net.NetworkCredential GetCredentials()
        {
            IAuthUserNamePasswordCredential namePasswordCredential = GetAuthCredentials() as IAuthUserNamePasswordCredential;
            return namePasswordCredential?.ToNetworkCredential();
        }

        public IAuthCredential GetAuthCredentials()
        {
            IAuthCredential creds = GetServiceAuthCredentials();
            // A service credential is preferred only when it is a valid, non-default user name and
            // password credential; otherwise a matching user credential is tried, and failing both
            // the service credential is returned as is, which may be null, invalid or a token
            // credential.
            if (creds != null && creds.IsValid && creds is IAuthUserNamePasswordCredential serviceUserCreds
                && !serviceUserCreds.IsDefault)
            {
                return creds;
            }

            IAuthCredential userCreds = GetUserAuthCredentials();
            if (userCreds != null && userCreds.IsValid && userCreds is IAuthUserNamePasswordCredential userNameCreds
                && !userNameCreds.IsDefault)
            {
                return userCreds;
            }

            return creds;
        }

        public IAuthCredential GetServiceAuthCredentials()
        {
            // Credentials on the identifier take precedence over the ones held in global settings.
            return AxIdentifier?.AuthCredentials != null
                ? AxIdentifier.AuthCredentials
                : AxSettings.GetAuthCredentials();
        }

        public IAuthCredential GetUserAuthCredentials()
        {
            IAuthCredential ret = null;
            if (ConnectParameters?.AuthCredentials != null)
            {
                ret = ConnectParameters.AuthCredentials;
            }

            return ret;
        }


        private void SetupDefaultProcessFlags()
        {
            //Create BOMs by default
            if (CompanySettings.CreateBoms)
                ProcessFlags |= SaveProcessFlags.CreateBoms;

            //Create Routes by default
            if (CompanySettings.CreateRoutes)
                ProcessFlags |= SaveProcessFlags.CreateRoutes;

            //Create Products by default
            if (CompanySettings.CreateProducts)
                ProcessFlags |= SaveProcessFlags.CreateProducts;

            //Skip WebIntegrator pricing by default; we take care of our own pricing
            ProcessFlags |= SaveProcessFlags.SkipPricing;
        }

        /// <summary>
        /// Adds a processed record for tracking so WebIntegrator API can be notified after a call
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="entityKey"></param>
        /// <param name="resultType"></param>
        /// <param name="success"></param>
        /// <param name="message"></param>
        public void AddProcessedRecord(MSAxEntity entity, string entityKey, ExpAxResultType resultType, bool success = true, string message = null)
        {
            var processedRecord = new ExpAxProcessedRecordResult(resultType, message, success);
            processedRecord.EntityKey = entityKey;
            processedRecord.EntityType = entity.ConcreteType.ToString();
            processedRecord.MSAxConfigurableTypeName = entity.ObjectType.ToString();

            // The record id is copied only when the entity declares a RecId property and it has a
            // value; otherwise RecId on the result stays unset.
            if (entity.Properties.Contains("RecId"))
            {
                var recIdValue = entity.GetValue("RecId");
                if (recIdValue != null)
                    processedRecord.RecId = entity.GetValue("RecId").ToString();
            }

            ProcessedRecords.Add(processedRecord);
        }

        public AxWebIntegratorExtensionBase Extension
        {
            get { return _extension; }
        }

        /// <summary>
        /// Loads the mapped property definitions for the specified series on the current context, if not loaded yet
        /// </summary>
        /// <param name="seriesId"></param>
        public void InitMappedPropertiesForSeries(string seriesId)
        {
            if (string.IsNullOrEmpty(seriesId)) return;
            AxMappedPropertyRegistry seriesReg = null;
            // Registries are cached per series id, case-insensitively, so a series is loaded at
            // most once per context.
            _mappedPropertyRegistries.TryGetValue(seriesId, out seriesReg);

            if (seriesReg == null)
            {
                seriesReg = new AxMappedPropertyRegistry(this);
                seriesReg.LoadProperties(seriesId);
                _mappedPropertyRegistries.Add(seriesId, seriesReg);
            }
        }

        public AxMappedPropertyRegistry GetMappedPropRegistryForSeries(string seriesId)
        {
            AxMappedPropertyRegistry seriesReg = null;
            _mappedPropertyRegistries.TryGetValue(seriesId, out seriesReg);
            // An unknown series gets a fresh empty registry that is not cached, so changes made to
            // it are not kept for later calls.
            return seriesReg ?? new AxMappedPropertyRegistry(this);
        }

        /// <summary>
        /// Used it AX 2012
        /// </summary>
        /// <returns></returns>
        public Ax2012RenlerioServices.CallContext GetCallContext()
        {
            var cc = new Ax2012RenlerioServices.CallContext();
            // EntityIdentifier must be set before this call or it throws; each call gets a new
            // message id.
            cc.Company = EntityIdentifier.Company;
            cc.MessageId = Guid.NewGuid().ToString();
            return cc;
        }

        public static DynamicServiceContext GenerateFromAxIdentifier(AxIdentifier identifier, IAuthCredential creds = null)
        {
            //get dataBridge instance
            AxDataBridge dataBridge = null;
            switch (identifier.AxVersion)
            {
                case MSAxVersion.Ax2009:
                    dataBridge = new Ax2009DataBridge(null);
                    break;
                // Any unrecognised version falls through to the 2012 bridge.
                case MSAxVersion.Ax2012:
                default:
                    dataBridge = new Ax2012DataBridge(null);
                    break;
                case MSAxVersion.Ax7:
                    dataBridge = new Sdk.Ax7.Ax7DataBridge(null);
                    break;
            }

            // The context is built without extension or execution context, so message channels are
            // null; connect parameters are passed to the constructor so for Ax7 the user header
            // is requested with the supplied user credentials.
            var connectParams = new AxConnectParameters();
            connectParams.Company  = identifier.Company.Name;
            connectParams.AuthCredentials = creds;
            var context = new DynamicServiceContext(null, null, identifier, dataBridge, connectParams);
            context.ConnectParameters = connectParams;
            return context;
        }

        protected string GetServiceAccountOAuthHeader()
        {
            var creds = GetServiceAuthCredentials();
            try
            {
                switch (creds)
                {
                    case IAuthTokenCredential authTokenAuthCredential:
                        ServiceAccountOAuthHeader = "Bearer " + authTokenAuthCredential.AccessToken;
                        break;
                    case IAuthClientCredential authClientService:
                        // The token provider is asked for the identifier's auth scopes; the false
                        // argument is passed through unchanged.
                        var token = authClientService.GetProvider()
                            .AcquireToken(AxIdentifier.AuthScopes, false);
                        ServiceAccountOAuthHeader = "Bearer " + token;
                        break;
                    // A missing or user name and password credential leaves the header null, which
                    // makes UsedOAuthHeader fall back to the user header.
                    default:
                        Log.WriteDiag(() =>
                            "Missing or invalid authentication credentials specified for service account; a service account will not be used.");
                        break;
                }
            }
            catch (Exception e)
            {
                throw new MSAxIntegratorAuthenticationException(
                    "Error authentication with Microsoft AX service account.  See inner exception for details.", e);
            }

            return ServiceAccountOAuthHeader;
        }

        protected string GetUserAccountOAuthHeader()
        {
            var creds = GetUserAuthCredentials();
            try
            {
                switch (creds)
                {
                    case IAuthTokenCredential authTokenAuthCredential:
                        OAuthHeader = "Bearer " + authTokenAuthCredential.AccessToken;
                        break;
                    case IAuthClientCredential authClientService:
                        var token = authClientService.GetProvider()
                            .AcquireToken(AxIdentifier.AuthScopes, false);
                        OAuthHeader = "Bearer " + token;
                        break;
                    default:
                        Log.WriteDiag(() =>
                            "Missing or invalid authentication credentials specified for user account; a user account will not be used.");
                        break;
                }
            }
            catch (Exception e)
            {
                throw new MSAxIntegratorAuthenticationException(
                    "Error authentication with Microsoft AX service account.  See inner exception for details.", e);
            }

            return OAuthHeader;
        }
    }


    internal static class ExpBomRouteConfigUtility
    {
        private const string BomType = "Bom";
        private const string RouteType = "Route";
        private const string ConfigIdType = "ConfigId";
        private const string ItemType = "Item";

        /// <summary>
        /// CreateMD5
        /// </summary>
        /// <param name="value">string to hash - BomHash, RouteHash or CombinedHash - XML of the Bom, Route or both</param>
        /// <returns></returns>
        internal static string HashValue(this string value)
        {
            // MD5 over the UTF-16 bytes gives a 16-byte digest, which encodes to a 24-character
            // Base64 string; the same XML text always maps to the same key, so stored setups can
            // be looked up by content.
            var md5 = System.Security.Cryptography.MD5.Create();
            var inputBytes = System.Text.Encoding.Unicode.GetBytes(value);
            var hash = md5.ComputeHash(inputBytes);

            // convert the byte array to a string and return it
            return Convert.ToBase64String(hash);
        }

        /// <summary>
        /// GetConfigId
        /// </summary>
        /// <remarks>use to create a ConfigId for KD generation - KD = CrmId + "-" + ConfigId</remarks>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="assemblyItem">CombinedHash and CombinedXml</param>
        /// <returns></returns>
        internal static string GetConfigId(IDynamicServiceContext dynamicServiceContext, AxAssembly assemblyItem)
        {
            var item = GetExpBomRouteConfig(dynamicServiceContext,
                assemblyItem.CombinedHash, assemblyItem.CombinedXml, ConfigIdType, null, assemblyItem.ItemId);

            // No stored match yields an empty string rather than null.
            if (item != null)
                return item.ConfigId;
            else
                return string.Empty;
        }

        /// <summary>
        /// GetBomConfig
        /// </summary>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="assemblyItem">BomHash and BomXml</param>
        /// <returns></returns>
        internal static ExpBomConfigTableResult GetBomConfig(IDynamicServiceContext dynamicServiceContext, AxAssembly assemblyItem)
        {
            return GetExpBomRouteConfig(dynamicServiceContext,
                assemblyItem.BomHash, assemblyItem.BomXml, BomType, assemblyItem.ConfigId, assemblyItem.ItemId);
        }

        /// <summary>
        /// GetRouteConfig
        /// </summary>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="assemblyItem">RouteHash and RouteXml</param>
        /// <returns></returns>
        internal static ExpBomConfigTableResult GetRouteConfig(IDynamicServiceContext dynamicServiceContext, AxAssembly assemblyItem)
        {
            return GetExpBomRouteConfig(dynamicServiceContext,
                assemblyItem.RouteHash, assemblyItem.RouteXml, RouteType, assemblyItem.ConfigId, assemblyItem.ItemId);
        }

        /// <summary>
        /// GetItemConfig
        /// </summary>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="hash">hash of the item xml</param>
        /// <param name="xml">xml of the item</param>
        /// <param name="itemId">itemId</param>
        /// <returns></returns>
        internal static ExpBomConfigTableResult GetItemConfig(this IDynamicServiceContext dynamicServiceContext, string hash, string xml, string itemId)
        {
            return GetExpBomRouteConfig(dynamicServiceContext,
                hash, xml, ItemType, null, itemId);
        }

        /// <summary>
        /// GetExpBomRouteConfig
        /// </summary>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="hash">hash combining BomHash + RouteHash or ProdHash</param>
        /// <param name="xml">xml of BomXml + RouteXml or ProdXml</param>
        /// <param name="type">Bom, Route, ConfigId or Item</param>
        /// <param name="configId">checks configId otherwise set to null and skip clause check in query</param>
        /// <param name="itemId">itemId</param>
        /// <returns></returns>
        internal static ExpBomConfigTableResult GetExpBomRouteConfig(IDynamicServiceContext dynamicServiceContext, string hash, string xml, string type, string configId, string itemId)
        {
            return dynamicServiceContext.AxDataBridge.GetExpBomRouteConfig(hash, xml, type, configId, itemId);
        }

        /// <summary>
        /// CreateBomConfigReference
        /// </summary>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="assemblyItem">assemblyItem</param>
        /// <param name="bomId">created Bom</param>
        /// <param name="inventDimConfigId">configId generated from ax</param>
        /// <param name="inventDimId">inventDimId</param>
        internal static void CreateBomConfigReference(IDynamicServiceContext dynamicServiceContext, AxAssembly assemblyItem, string bomId, string inventDimConfigId, string inventDimId)
        {
            // References are stored only for the two BOM and route config types; any other type
            // leaves nothing recorded.
            if (assemblyItem.UsedConfigTypeBom != ConfigType.BomRoute && assemblyItem.UsedConfigTypeBom != ConfigType.NoConfigIdBomRoute)
                return;

            createConfigReference(dynamicServiceContext, assemblyItem.BomHash, assemblyItem.BomXml, BomType, bomId, inventDimConfigId, inventDimId, assemblyItem.ItemId);
        }

        /// <summary>
        /// CreateRouteConfigReference
        /// </summary>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="assemblyItem">assemblyItem</param>
        /// <param name="routeId">created Route</param>
        /// <param name="inventDimConfigId">configId generated from ax</param>
        /// <param name="inventDimId">inventDimId</param>
        internal static void CreateRouteConfigReference(IDynamicServiceContext dynamicServiceContext, AxAssembly assemblyItem, string routeId, string inventDimConfigId, string inventDimId)
        {
            if (assemblyItem.UsedConfigTypeRoute != ConfigType.BomRoute && assemblyItem.UsedConfigTypeRoute != ConfigType.NoConfigIdBomRoute)
                return;

            createConfigReference(dynamicServiceContext, assemblyItem.RouteHash, assemblyItem.RouteXml, RouteType, routeId, inventDimConfigId, inventDimId, assemblyItem.ItemId);
        }

        /// <summary>
        /// CreateConfigIdConfigReference
        /// </summary>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="assemblyItem">assemblyItem</param>
        /// <param name="checkIfExists">Skip reference if it already exists</param>
        internal static void CreateConfigIdConfigReference(IDynamicServiceContext dynamicServiceContext, AxAssembly assemblyItem, bool checkIfExists)
        {
            //If required, check if the config already exists so we can skip it
            if (checkIfExists)
            {
                // With checkIfExists set, an existing entry for the same hash, XML, config id and
                // item is left alone so no duplicate is written.
                var existingConfig = GetExpBomRouteConfig(dynamicServiceContext, assemblyItem.CombinedHash, assemblyItem.CombinedXml, ConfigIdType,
                    assemblyItem.ConfigId, assemblyItem.ItemId);
                if (existingConfig != null) return;
            }
            // The combined entry carries no referenced record or inventory dimension, only the
            // config id.
            createConfigReference(dynamicServiceContext, assemblyItem.CombinedHash, assemblyItem.CombinedXml, ConfigIdType, string.Empty, assemblyItem.ConfigId, string.Empty, assemblyItem.ItemId);
        }

        /// <summary>
        /// CreateItemConfigReference
        /// </summary>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="itemInfo">itemInfo</param>
        /// <param name="checkIfExists">Skip reference if it already exists</param>
        internal static void CreateItemConfigReference(IDynamicServiceContext dynamicServiceContext, AxItem itemInfo, bool checkIfExists)
        {
            //If required, check if the config already exists so we can skip it
            if (checkIfExists)
            {
                var existingConfig = GetExpBomRouteConfig(dynamicServiceContext, itemInfo.ItemXmlHash, itemInfo.ItemXml, ItemType,
                    itemInfo.ConfigId, itemInfo.BaseItemId);
                if (existingConfig != null) return;
            }
            // For items the created item id is stored as the referenced record while the lookup
            // uses the base item id.
            createConfigReference(dynamicServiceContext, itemInfo.ItemXmlHash, itemInfo.ItemXml, ItemType, itemInfo.ItemId, itemInfo.ConfigId, string.Empty, itemInfo.BaseItemId);
        }

        /// <summary>
        /// createConfigReference
        /// </summary>
        /// <param name="dynamicServiceContext">dynamicServiceContext</param>
        /// <param name="configHash">Can be BomHash, RouteHash or CombinedHash</param>
        /// <param name="configXml">Can be BomXml, RouteXml or CombinedXml</param>
        /// <param name="type">Can be Bom, Route or ProdConfigId (CombinedHash/CombinedXml)</param>
        /// <param name="refRecId">Can be created BomId,RouteId or empty except CombinedType (CombinedHash/CombinedXml)</param>
        /// <param name="configId">configId generated from ax</param>
        /// <param name="inventDimId">inventDimId</param>
        /// <param name="itemId">itemId</param>
        private static void createConfigReference(IDynamicServiceContext dynamicServiceContext, string configHash, string configXml, string type, string refRecId, string configId, string inventDimId, string itemId)
        {
            dynamicServiceContext.AxDataBridge.CreateBomConfigTableReference(configHash, configXml, type, refRecId, configId, inventDimId, itemId);
        }

        /// <summary>
        /// BomXmlCleanup
        /// </summary>
        /// <param name="bomXml">The BOM XML</param>
        public static string BomXmlCleanup(this string bomXml)
        {
            string transform = GetTransform("Renlerio.MSAx.Core.Documents.BomXmlCleanup.xslt", AxSettings.BomCleanupXsl);
            return ApplyTransform(bomXml, transform);
        }

        /// <summary>
        /// BomXmlMaterialsOnly
        /// </summary>
        /// <param name="bomXml">The BOM XML</param>
        public static string BomXmlMaterialsOnly(string bomXml)
        {
            string transform = GetTransform("Renlerio.MSAx.Core.Documents.BomXmlMaterialsOnly.xslt", AxSettings.BomMaterialXsl);
            return ApplyTransform(bomXml, transform);
        }

        /// <summary>
        /// BomXmlOperationsOnly
        /// </summary>
        /// <param name="bomXml">The BOM XML</param>
        public static string BomXmlOperationsOnly(string bomXml)
        {
            string transform = GetTransform("Renlerio.MSAx.Core.Documents.BomXmlOperationsOnly.xslt", AxSettings.BomOperationXsl);
            return ApplyTransform(bomXml, transform);
        }

        /// <summary>
        /// BomXmlCleanupStandard
        /// </summary>
        /// <param name="bomXml">The BOM XML</param>
        public static string BomXmlCleanupStandard(string bomXml)
        {
            // The standard variants pass an empty override, so they always use the embedded
            // stylesheet even when a file override is configured.
            string transform = GetTransform("Renlerio.MSAx.Core.Documents.BomXmlCleanup.xslt", string.Empty);
            return ApplyTransform(bomXml, transform);
        }

        /// <summary>
        /// BomXmlMaterialsOnlyStandard
        /// </summary>
        /// <param name="bomXml">The BOM XML</param>
        public static string BomXmlMaterialsOnlyStandard(string bomXml)
        {
            string transform = GetTransform("Renlerio.MSAx.Core.Documents.BomXmlMaterialsOnly.xslt", string.Empty);
            return ApplyTransform(bomXml, transform);
        }

        /// <summary>
        /// BomXmlOperationsOnlyStandard
        /// </summary>
        /// <param name="bomXml">The BOM XML</param>
        public static string BomXmlOperationsOnlyStandard(string bomXml)
        {
            string transform = GetTransform("Renlerio.MSAx.Core.Documents.BomXmlOperationsOnly.xslt", string.Empty);
            return ApplyTransform(bomXml, transform);
        }

        /// <summary>
        /// ApplyTransform
        /// </summary>
        /// <param name="xml">The XML data</param>
        /// <param name="transform">The XSLT to apply</param>
        /// <returns></returns>
        private static string ApplyTransform(string xml, string transform)
        {
            string operations = null;
            try
            {
                // Transform failures are logged and swallowed, so callers get null instead of an
                // exception and must handle that.
                operations = Renlerio.Common.Xml.XmlTransformCommon.TransformDirect(xml, transform);
            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.WriteException(ex, "Error applying XSLT transformation.");
            }

            return operations;
        }

        /// <summary>
        /// GetTransform
        /// </summary>
        /// <param name="embeddedResource">The required embedded resource</param>
        /// <param name="fileOverride">The optional override file to use in place of the embedded</param>
        /// <returns></returns>
        private static string GetTransform(string embeddedResource, string fileOverride)
        {
            string transform;
            // A configured override file replaces the embedded stylesheet; if it is set but
            // missing, this throws rather than falling back.
            if (!string.IsNullOrEmpty(fileOverride))
            {
                string operationsXslPath = Renlerio.MPC.Common.Integration.WebPath.GetPath(Renlerio.MPC.Common.Integration.WebPathEntry.CoreEntry, fileOverride, Renlerio.MPC.Common.Integration.WebPathType.Physical);
                if (!System.IO.File.Exists(operationsXslPath))
                {
                    throw new Exception(string.Format("Xsl file could not be found: {0}", operationsXslPath));
                }

                transform = System.IO.File.ReadAllText(operationsXslPath);
            }
            else
            {
                transform = Renlerio.Core.Utility.EmbeddedResources.GetString(embeddedResource,
                    System.Reflection.Assembly.GetExecutingAssembly());
            }

            return transform;
        }
    }


    /// <summary>
    /// Assorted Extensions (naming them similar to the ExpertLinq ones so we don't end up with confusing method calls and require both to be
    /// referenced/imported in every required class, since now the types are the same)
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Forcibly convert a string to a typed object
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        /// <remarks>This method started out as part of ExpertLinq.Net, but WebIntegratorPages
        /// runs on 3.5 and ExpertLinq is built on 4.0, so we moved it here as an extension instead
        /// so WebIntegratorPages would require that assembly to be installed before it will work.
        /// </remarks>
        public static object ConvertStringToType(this string value, Type type)
        {
            if (type == typeof(short) ||
                type == typeof(long) ||
                type == typeof(int) ||
                type == typeof(decimal) ||
                type == typeof(double) ||
                type == typeof(float)
                )
            {
                // Empty or null text returns a zero of the requested numeric type; non-empty
                // text goes through Convert.ChangeType and keeps the requested type.
                if (string.IsNullOrEmpty(value))
                    return Convert.ChangeType(0, type);

                // Convert.ChangeType uses the current culture, so "1.5" and "1,5" parse
                // differently depending on the thread culture; text that does not parse throws
                // FormatException and out-of-range values throw OverflowException.
                return Convert.ChangeType(value, type);
            }
            else if (type == typeof(bool))
            {
                if (string.IsNullOrEmpty(value))
                    return false;

                return Convert.ChangeType(value, type);
            }
            else if (type == typeof(string))
            {
                if (string.IsNullOrEmpty(value))
                    return string.Empty;

                return Convert.ChangeType(value, type);
            }
            else
            {
                if (value == null)
                    return Activator.CreateInstance(type);

                var invokeInfo = Activator.CreateInstance(type);

                // Nullable bool is parsed only for non-empty text; an empty string falls through
                // to the empty-string test below and returns null.
                if (type == typeof(bool?) && !string.IsNullOrEmpty(value))
                {
                    invokeInfo = bool.Parse(value);
                    return invokeInfo;
                }

                // For the nullable numeric types below, empty text means "no value" and returns
                // null, while null text was already handled above.
                if (string.IsNullOrEmpty(value))
                    return null;

                if (type == typeof(short?))
                {
                    invokeInfo = short.Parse(value);
                    return invokeInfo;
                }
                if (type == typeof(long?))
                {
                    invokeInfo = long.Parse(value);
                    return invokeInfo;
                }
                if (type == typeof(int?))
                {
                    invokeInfo = int.Parse(value);
                    return invokeInfo;
                }
                if (type == typeof(decimal?))
                {
                    invokeInfo = decimal.Parse(value);
                    return invokeInfo;
                }
                if (type == typeof(double?))
                {
                    invokeInfo = double.Parse(value);
                    return invokeInfo;
                }
                if (type == typeof(float?))
                {
                    invokeInfo = float.Parse(value);
                    return invokeInfo;
                }
            }

            // Any type not listed above, including enums and DateTime, gets the original string
            // back unchanged, so callers must not assume the result has the requested type.
            return value;
        }

        /// <summary>
        /// Pass in the xml property element and you'll get its value or null otherwise
        /// </summary>
        /// <param name="element"></param>
        /// <param name="propId"></param>
        /// <returns></returns>
        public static string GetXmlPropertyValue(this XElement element, string propId)
        {
            // The lookup builds XPath from propId directly, so an id containing a single quote
            // breaks the expression; the long form "property" with the value as element text is
            // tried before the short form "prop" with a "val" attribute.
            var retEle = element.XPathSelectElement(string.Format("property[@id='{0}']", propId));
            if (retEle != null)
                return retEle.Value;

            retEle = element.XPathSelectElement(string.Format("prop[@id='{0}']", propId));
            if (retEle != null)
                return retEle.Attribute("val").Value;

            return null;
        }

        public static string GetXmlPropertyValue(this XElement element, string propId, string defaultValue)
        {
            string value = element.GetXmlPropertyValue(propId);
            // An empty value counts as missing, so an element that is present but blank also
            // yields the default.
            if (!string.IsNullOrEmpty(value))
                return value;

            return defaultValue;
        }

        public static CaseInsensitiveDictionary<string> GetXmlProperties(this XElement element)
        {
            CaseInsensitiveDictionary<string> properties = null;
            var propertyElements = element.XPathSelectElements("property");
            // When any "property" elements exist, "prop" elements are ignored entirely; a repeated
            // id among "property" elements makes Add throw, whereas repeated "prop" ids below let
            // the last one win.
            if (propertyElements != null && propertyElements.Any())
            {
                properties = new CaseInsensitiveDictionary<string>();
                foreach (var prop in propertyElements)
                {
                    properties.Add(prop.GetAttrValue("id"), prop.Value);
                }

                return properties;
            }

            var propElements = element.XPathSelectElements("prop");
            // XPathSelectElements never returns null, so this branch always runs and the method
            // returns an empty dictionary rather than null when neither form is present; the final
            // null return is not reached.
            if (propElements != null)
            {
                properties = new CaseInsensitiveDictionary<string>();
                foreach (var prop in propElements)
                {
                    var id = prop.GetAttrValue("id");
                    var val = prop.GetAttrValue("val");
                    if (!properties.ContainsKey(id))
                    {
                        properties.Add(id, val);
                    }
                    else
                    {
                        properties[id] = val;
                    }
                }
                return properties;
            }

            return null;
        }

        /// <summary>
        /// Cleans up a Mapped Prop name by removing the type and the brackets
        /// Example: Item.Name to Name, or [Item].Name to Name
        /// </summary>
        /// <param name="propName"></param>
        /// <returns></returns>
        public static string GetPropNameOnly(this string propName)
        {
            if (string.IsNullOrEmpty(propName))
            {
                return propName;
            }

            // Only the text after the first period is kept, so "[Item].Name" becomes "[Name" then
            // "Name" after trimming, and "A.B.C" becomes "B.C"; brackets are trimmed only at the
            // two ends.
            int periodExists = propName.IndexOf(".", StringComparison.InvariantCultureIgnoreCase);
            if (periodExists > -1)
            {
                propName = propName.Substring(periodExists + 1);
            }

            return propName.Trim('[', ']');
        }

        /// <summary>
        /// Generates the actual used PropId, by checking to see if the HostHeaderName is set
        /// </summary>
        /// <param name="mappedProp"></param>
        /// <returns></returns>
        public static string GetUsedPropId(this MappedOutboundProp mappedProp)
        {
            if (mappedProp == null)
                return string.Empty;

            // A host header name overrides the property id whenever one is set, so the same mapped
            // property can be addressed under a different key.
            if (!string.IsNullOrEmpty(mappedProp.HostHeaderName))
                return mappedProp.HostHeaderName;

            return mappedProp.PropID;
        }

        /// <summary>
        /// Reads a public property of an object of a run-time generated proxy by name: default(T)
        /// when the object has no such property, unless throwIfMissing is set.
        /// </summary>
        public static T GetPropertyValue<T>(this object obj, string propertyName, bool throwIfMissing = false)
        {
            var property = obj?.GetType().GetProperty(propertyName, global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance);
            if (property == null)
                return throwIfMissing ? throw new MissingMemberException(obj?.GetType().FullName, propertyName) : default(T);

            return (T)property.GetValue(obj, null);
        }

        /// <summary>
        /// Sets a public property of a proxy object by name (nothing happens when it lacks one). With
        /// setSpecified the companion "…Specified" flag XML serialization checks is set too.
        /// </summary>
        public static void SetPropertyValue(this object obj, string propertyName, object value, bool setSpecified = true)
        {
            var type = obj?.GetType();
            var property = type?.GetProperty(propertyName, global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance);
            if (property == null || !property.CanWrite)
                return;

            property.SetValue(obj, global::Renlerio.MPC.Utilities.DynamicServiceProxy.DynamicEntityUtil.ConvertValue(value, property.PropertyType), null);

            var specified = setSpecified ? type.GetProperty(propertyName + "Specified", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) : null;
            if (specified != null && specified.CanWrite && specified.PropertyType == typeof(bool))
                specified.SetValue(obj, true, null);
        }

        public static T ParseEnumValue<T>(this string value, T defaultEnumValue) where T:struct
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("The type specified must be an enum.");
            }

            // Parsing ignores case and also accepts numeric strings, so "5" succeeds even if no
            // member has that value; null or unparsable text returns the default.
            if (Enum.TryParse<T>(value, true, out var enumValue))
                return enumValue;

            return defaultEnumValue;
        }
    }
}

namespace Renlerio.MSAx.Core
{
    public class CreateBomsResponse
    {
        public string BomRouteNumber { get; set; }
        public string ItemId { get; set; }
        public CreateBomsResult Result { get; set; }
    }
}
