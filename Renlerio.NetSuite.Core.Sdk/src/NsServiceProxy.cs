/*
 * Wraps a Svc.ServiceContext behind INsServiceProxy. SetCredentials must run first, because it
 * builds the context from the credential. Most operations call checkContext and then either call
 * the context directly or hand it to a repository that RepositoryFactory picks by record type;
 * repositories handle load, save, create, metadata and line items. Configuration data lives in the
 * custom record "customrecordexp_config". Its type id is resolved on first use by
 * GetCustomRecordTypeId and cached in a static, lock-guarded dictionary shared by every instance.
 * Disposing the proxy disposes the context when one exists.
 */
using Renlerio.NetSuite.Core.Reflection;
using Renlerio.NetSuite.Core.Sdk.Repository;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using Renlerio.Common.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using Renlerio.MPC.Common.Integration.NetSuite.Configuration;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility;

namespace Renlerio.NetSuite.Core.Sdk
{
    public class NsServiceProxy: INsServiceProxy, IDisposable
    {
        #region Locks

        /// <summary>
        /// Cache from custom record type name to internal id, matched ignoring case. It is static
        /// and keyed only by name, so an id resolved through one instance's context is reused by
        /// every other instance.
        /// </summary>
        private static CaseInsensitiveDictionary<string> _customRecordTypeIds = new CaseInsensitiveDictionary<string>();
        /// <summary>
        /// Guards _customRecordTypeIds. The remote lookup also runs while this lock is held, so
        /// concurrent callers for an uncached name wait for it.
        /// </summary>
        private static object _locker = new object();

        #endregion

        #region Initializers

        /// <summary>
        /// Stays null until SetCredentials assigns it. checkContext relies on this to detect an
        /// unconnected proxy.
        /// </summary>
        private Svc.ServiceContext _context = null;
        private NsServiceCredential _credential = null;

        /// <summary>
        /// Exposes the credential given to SetCredentials, which is null before that call.
        /// </summary>
        NsServiceCredential INsServiceProxy.Credential
        {
            get { return _credential; }
        }

        /// <summary>
        /// Returns the cached id when present. Otherwise it asks the context for all
        /// customRecordType customization ids and picks the first entry whose scriptId matches the
        /// name via AreEqual. That id is cached and returned. Unlike most operations, this method
        /// does not call checkContext.
        /// </summary>
        public string GetCustomRecordTypeId(string recordTypeName)
        {
            lock (_locker)
            {
                if (_customRecordTypeIds.ContainsKey(recordTypeName))
                {
                    return _customRecordTypeIds[recordTypeName];
                }

                var customizationType = new Svc.Proxy.CustomizationType();
                customizationType.getCustomizationType = Svc.Proxy.GetCustomizationType.customRecordType;
                // The XmlSerializer convention of a matching Specified flag is used here. Without
                // it the enum value would be left out of the request.
                customizationType.getCustomizationTypeSpecified = true;

                Svc.Proxy.GetCustomizationIdResult customzationTypeIds = null;
                customzationTypeIds = _context.GetCustomizationId(customizationType, false);
                // A null result, zero records or no matching scriptId all leave the cache
                // untouched and fall through to the exception. A later call therefore queries the
                // server again.
                if (customzationTypeIds != null && customzationTypeIds.totalRecords > 0)
                {
                    var elem = customzationTypeIds.customizationRefList
                        .FirstOrDefault(c => c.scriptId.AreEqual(recordTypeName));
                    if (elem != null)
                    {
                        var typeId = elem.internalId;
                        _customRecordTypeIds.Add(recordTypeName, typeId);
                        return typeId;
                    }
                }
            }

            // Thrown after the lock is released whenever no id was found.
            throw new ApplicationException(string.Format("Could not retrieve {0} record type id from NetSuite.", recordTypeName));
        }

        /// <summary>
        /// Delegates straight to the context without checkContext.
        /// </summary>
        public void RefreshToken(NsServiceCredential credential)
        {
            _context.RefreshToken(credential);
        }

        /// <summary>
        /// Stores the credential and builds the context by one of three paths. OAuth or single
        /// sign-on with user validation enabled uses the authorization header and SSO email. A
        /// credential with IsLoginReady set uses email, password and role. Any other case also uses
        /// email and password, routed through a NetworkCredential. When OAuth or SSO applies but
        /// validation is disabled, control falls through to the login paths.
        /// </summary>
        public void SetCredentials(NsServiceCredential credential)
        {
            if (credential == null) throw new ArgumentNullException("credential");
            _credential = credential;

            if (_credential.IsOAuthCredential ||
                MPC.Common.Integration.NetSuite.Configuration.NetSuiteSettings.WebServiceAuthType == WebServiceAuthType.SingleSignOn)
            {
                // validate sso
                if (MPC.Common.Integration.NetSuite.Configuration.NetSuiteSettings.ValidateNetSuiteUserEnabled)
                {
                    // Validation runs before the context exists, so whatever Validate produces on
                    // the credential is in place when the header and email are read below.
                    _credential.Validate();
                    _context = new Svc.ServiceContext(
                        _credential.Identifier,
                        _credential.NsOAuth.AuthorizationHeader,
                        _credential.SsoEmail);

                    // The context must be assigned first, because GetAvailableUserRoles calls it.
                    // A null role list leaves SsoRoles null through the ?. operator.
                    _credential.SsoRoles = GetAvailableUserRoles()?.ToList();

                    return;
                }
            }

            // login using credential
            if (_credential.IsLoginReady)
            {
                _context = new Svc.ServiceContext(
                    _credential.Identifier,
                    _credential.Email,
                    _credential.Password,
                    _credential.RoleId);

                return;
            }
            // The NetworkCredential only carries the same email and password. The resulting
            // context gets the same values the IsLoginReady branch would pass.
            var netCredential = new NetworkCredential(_credential.Email, _credential.Password);
            _context = new Svc.ServiceContext(
                _credential.Identifier,
                netCredential.UserName,
                netCredential.Password,
                _credential.RoleId);
        }

        /// <summary>
        /// Delegates to the context without checkContext.
        /// </summary>
        public int GetRenlerioUserCount()
        {
            return _context.GetRenlerioUserCount();
        }

        #endregion

        #region NsConfig

        string INsServiceProxy.GetConfigInternalId(NsRecord record)
        {
            // Resolves the config custom record type id first, then lets the record read its
            // config id for the credential's version.
            return record.GetConfigId(GetCustomRecordTypeId("customrecordexp_config"), _credential.Identifier.Version);
        }

        /// <summary>
        /// Returns the serialized NsConfig object.
        /// </summary>
        /// <param name="recordRef">The parent record reference (e.g. sales order)</param>
        /// <returns>Config xml</returns>
        public string GetConfig(NsRecordRef recordRef)
        {
            string configInternalId = string.Empty;
            // Discards the internal id returned by the overload below.
            return GetConfig(recordRef, out configInternalId);
        }

        /// <summary>
        /// Returns null for a null recordRef, an empty string when no config record is found, and
        /// otherwise the text that ReadConfig gives. configInternalId stays empty unless a record
        /// is found.
        /// </summary>
        public string GetConfig(NsRecordRef recordRef, out string configInternalId)
        {
            checkContext();

            configInternalId = string.Empty;
            if (recordRef == null) return null;
            
            // Looks up the config record by the parent's internal id and record type name, scoped
            // to the config custom record type.
            var record = _context.LoadExpConfig(
                recordRef.InternalId,
                recordRef.RecordType.ToString(),
                GetCustomRecordTypeId("customrecordexp_config"));

            if (record != null)
            {
                configInternalId = record.internalId;
                return record.ReadConfig();
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a customrecordexp_config custom record, fills its fields from the config text and
        /// parent reference, and saves it. The second SaveCustom argument is true exactly when
        /// configInternalId is null or empty, which tells SaveCustom apart a record without an id
        /// from an existing one. Returns SaveCustom's result.
        /// </summary>
        string INsServiceProxy.SaveConfig(string configXml, string configInternalId, NsRecordRef parentRecordRef)
        {
            checkContext();

            // checkContext runs first because GetCustomRecordTypeId below calls the context
            // without checking it.
            var customRecord = new Svc.Proxy.CustomRecord();
            customRecord.recType = new Svc.Proxy.RecordRef
            {
                type = Svc.Proxy.RecordType.customRecordType,
                typeSpecified = true,
                name = "customrecordexp_config",
                internalId = GetCustomRecordTypeId("customrecordexp_config")
            };

            customRecord.internalId = configInternalId;

            // Write properties for custom record representation
            customRecord.WriteConfigInfo(
                _credential.Identifier.Version,
                configXml,
                parentRecordRef.InternalId,
                parentRecordRef.RecordType.ToString()
                );

            var result = _context.SaveCustom(customRecord, string.IsNullOrEmpty(configInternalId));

            return result;
        }

        /// <summary>
        /// Resolves the config type id and passes it with the id and version to the record's own
        /// update, so the reference is changed on the record object.
        /// </summary>
        void INsServiceProxy.UpdateConfigReference(NsRecord record, string configId)
        {
            record.UpdateConfigReference(
                configId,
                GetCustomRecordTypeId("customrecordexp_config"),
                _credential.Identifier.Version);
        }

        void INsServiceProxy.RemoveConfigReference(NsRecord record)
        {
            record.RemoveConfigReference(
                GetCustomRecordTypeId("customrecordexp_config"),
                _credential.Identifier.Version);
        }

        #endregion

        #region Get Operations

        NsRecord INsServiceProxy.Load(NsBaseRef baseRef)
        {
            checkContext();

            // The repository is chosen from baseRef.RecordType and given this context.
            return RepositoryFactory.GetRepository(baseRef.RecordType).Load(_context, baseRef);
        }

        /// <summary>
        /// Retrieves item data by netsuite internal id
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        NsRecord INsServiceProxy.GetItem(string itemId)
        {
            checkContext();
            var record = _context.GetItem(itemId);
            if (record != null)
            {
                var recordRef = getRefForRecord(record);
                return record.ToNsRecord(recordRef);
            }
            return null;
        }

        /// <summary>
        /// Parses the record's runtime class name, ignoring case, as a proxy RecordType; for
        /// example, a class named SalesOrder gives RecordType.salesOrder. It then reads internalId
        /// through reflection. Enum.Parse throws ArgumentException when no member matches, and a
        /// null internalId makes ToString throw.
        /// </summary>
        private NsRecordRef getRefForRecord(Svc.Proxy.Record record)
        {
            var type = record.GetType().Name;
            var t = (Renlerio.NetSuite.Core.Sdk.Svc.Proxy.RecordType)Enum.Parse(typeof(Renlerio.NetSuite.Core.Sdk.Svc.Proxy.RecordType), type, true);
            var id = record.GetType().GetProperty("internalId").GetValue(record, null).ToString();
            var recordRef = new NsRecordRef(t.ToNsRecordType(), id);
            return recordRef;
        }

        /// <summary>
        /// Maps an NsRecordType to the proxy RecordType by member name, ignoring case, so both
        /// enums must share names for any type passed here. typeSpecified is set so the type is
        /// serialized.
        /// </summary>
        private Svc.Proxy.BaseRef getRefForNsBaseRef(NsBaseRef baseRef)
        {
            var type = baseRef.RecordType.ToString();
            var t = (Renlerio.NetSuite.Core.Sdk.Svc.Proxy.RecordType)Enum.Parse(typeof(Renlerio.NetSuite.Core.Sdk.Svc.Proxy.RecordType), type, true);
            var id = baseRef.InternalId;
            return new Svc.Proxy.RecordRef()
            {
                type = t,
                typeSpecified = true,
                internalId = id
            };
        }

        #endregion

        #region GetAll

        NsObject[] INsServiceProxy.GetItems()
        {
            checkContext();
            // A null filter set is passed on to the context.
            var records = _context.GetAllItems(null);
            return records.ToArray();
        }

        NsObject[] INsServiceProxy.GetItems(IEnumerable<NsSearchFilter> filters)
        {
            checkContext();
            var records = _context.GetAllItems(filters);
            return records.ToArray();
        }


        /// <summary>
        /// pageIndex of 1 or lower passes true as the first argument, and 2 or higher passes false.
        /// searchId is passed by ref so the value the context sets can be handed back on the next
        /// page call.
        /// </summary>
        NsObject[] INsServiceProxy.GetItemsPage(int pageSize, int pageIndex, ref string searchId)
        {
            checkContext();
            var records = _context.GetItemsPage(pageIndex <= 1, pageSize, pageIndex, ref searchId, null);
            return records.ToArray();
        }

        NsObject[] INsServiceProxy.GetItemsPage(int pageSize, int pageIndex, ref string searchId, IEnumerable<NsSearchFilter> filters)
        {
            checkContext();
            var records = _context.GetItemsPage(pageIndex <= 1, pageSize, pageIndex, ref searchId, filters);
            return records.ToArray();
        }

        public NsObject[] GetItemsByItemId(IEnumerable<string> itemIds)
        {
            checkContext();
            var records = _context.GetItemsByItemId(itemIds);
            return records.ToArray();
        }

        public NsObject[] GetItemsByInternalId(IEnumerable<string> internalIds)
        {
            checkContext();
            var records = _context.GetItemsByInternalId(internalIds);
            return records.ToArray();
        }

        public NsObject[] GetItemsByExternalId(IEnumerable<string> externalIds)
        {
            checkContext();
            var records = _context.GetItemsByExternalId(externalIds);
            return records.ToArray();
        }

        #endregion

        #region Manufacturing Operations

        /// <summary>
        /// The manufacturing calls go straight to the context without checkContext.
        /// </summary>
        public string GetRouteIdByItemInternalIdAndName(string itemInternalId, string name)
        {
            return _context.GetRouteIdByItemInternalIdAndName(itemInternalId, name);
        }

        public void ApplyManufacturingRoutingToWorkOrder(string workOrderId, string routeId)
        {
            _context.ApplyManufacturingRoutingToWorkOrder(workOrderId, routeId);
        }

        #endregion

        #region Other Execution Methods

        /// <summary>
        /// Runs the delegate through the context. Any handling the context applies around it is
        /// decided there.
        /// </summary>
        public void ExecuteAction(Action action)
        {
            _context.ExecuteAction(action);
        }

        public T ExecuteFunc<T>(Func<T> function)
        {
            return _context.ExecuteFunc(function);
        }

        #endregion

        #region Delete Operations

        public void Delete(NsBaseRef baseRef)
        {
            checkContext();
            // Converts the reference to a proxy RecordRef first, so an unmatched record type fails
            // in Enum.Parse before any delete is sent.
            _context.Delete(getRefForNsBaseRef(baseRef));
        }

        #endregion

        #region Save Operations

        NsRecordRef INsServiceProxy.Save(NsRecord record)
        {
            checkContext();

            // The repository is chosen from the record's own reference type, so record.RecordRef
            // must be set.
            return RepositoryFactory.GetRepository(record.RecordRef.RecordType).Save(_context, record);
        }

        #endregion

        #region Metadata

        NsMetaDataRecord INsServiceProxy.GetPropertyMetaData(NsRecordType nsRecordType)
        {
            checkContext();
            return RepositoryFactory.GetRepository(nsRecordType).GetCustomMetaData(_context);
        }

        #endregion

        #region Line Item Operations

        NsProperty INsServiceProxy.CreateLineItem(NsRecordType nsRecordType, NsRecordRef nsRecordRef, long expLineNumber, string expNestedLineNumber, string expRecordId, string propertyName)
        {
            checkContext();

            // The credential's version is passed along, so SetCredentials must have stored a
            // credential with an Identifier.
            return RepositoryFactory.GetRepository(nsRecordType).CreateLineItem(
                _context,
                nsRecordRef,
                expLineNumber,
                expNestedLineNumber,
                expRecordId,
                propertyName,
                _credential.Identifier.Version
                );
        }

        #endregion

        #region Creation Operations

        NsRecord INsServiceProxy.CreateRecord(NsRecordType recordType)
        {
            checkContext();

            // Creation is left entirely to the repository for the requested type.
            return RepositoryFactory.GetRepository(recordType).Create(_context, recordType);
        }

        #endregion

        #region custom list

        /// <summary>
        /// Retrieves a list of custom lists from the server.
        /// Reference here, does not include custom list values.
        /// </summary>
        public IEnumerable<NsListOrRecordRef> GetListReferences()
        {
            // Maps each reference to an NsListOrRecordRef, carrying the reference's name as
            // script_id. Values are not loaded here.
            var cs = _context.GetListReferences();
            var refs = new List<NsListOrRecordRef>();
            foreach (var c in cs)
            {
                refs.Add(new NsListOrRecordRef(c.internalId, script_id: c.name));
            }
            return refs;
        }

        /// <summary>
        /// Retrieve a custom list by reference for local processing.
        /// </summary>
        /// <param name="listRef">custom list reference</param>
        public NsList GetList(NsListOrRecordRef listRef)
        {
            // Copies every value and valueId pair from the fetched list into a new NsList tied to
            // listRef.
            var c = _context.GetList(listRef.InternalId);
            var value = new NsList(listRef);
            foreach (var v in c.customValueList.customValue)
                value.Values.Add(new NsListValue(v.value, v.valueId));
            return value;
        }

        #endregion

        #region Netsuite search

        /// <summary>
        /// Gets a list of transaction ids for the specified transaction type.
        /// </summary>
        /// <param name="internalId">id of transaction in netsuite</param>
        /// <param name="recordType">logical transaction type</param>
        public IEnumerable<string> GetLinkedTransactions(string internalId, string recordType)
        {
            // Delegates to the context without checkContext.
            return _context.GetLinkedTransactions(internalId, recordType);
        }
        
        #endregion

        #region Ensure context

        /// <summary>
        /// Called at the start of most operations to fail with a clear message when SetCredentials
        /// has not built a context.
        /// </summary>
        private void checkContext()
        {
            if (_context == null) throw new NullReferenceException("Context is null. Connection failed.");
        }

        #endregion Ensure context

        #region IDisposable

        /// <summary>
        /// Explicit implementation, so it is reached only through an IDisposable reference. It does
        /// nothing when no context was created.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_context != null) _context.Dispose();
        }

        #endregion IDisposable

        #region Validate SSO

        public void ValidateSso()
        {
            // Validates the credential stored by SetCredentials.
            _credential.Validate();
        }

        #endregion

        public IEnumerable<NsRoleRef> GetAvailableUserRoles()
        {
            // Also used by SetCredentials to fill SsoRoles once the context exists.
            return _context.GetAvailableUserRoles();
        }

        public string GetNetSuiteUrl()
        {
            // Unlike the operations above, this returns an empty string instead of throwing when
            // no context exists.
            if (_context != null)
                return _context.NetSuiteUrl;
            return string.Empty;
        }
    }
}
