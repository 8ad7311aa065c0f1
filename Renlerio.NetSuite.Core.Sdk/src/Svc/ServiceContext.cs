/*
 * Wraps one SOAP client for a NetSuite account behind a single object that first authenticates and
 * then loads, searches, saves and deletes records. A constructor picks the login path: an SSO
 * login with an OAuth header, or an email passport built from arguments or from the identifier's
 * stored credentials. After that, every remote call goes through one static LimitedAccessManager
 * that all instances share. State also lives on the client: passport, authentication header,
 * preferences and searchPreferences stay set between calls, so a search preference set by one
 * method is still in effect for the next search on the same context. Item searches return
 * ItemSearchRow objects, which getItemsAsNsObjects flattens into NsObject property bags with fixed
 * keys. Dispose logs the client out.
 */
namespace Renlerio.NetSuite.Core.Sdk.Svc
{
    using Renlerio.Common.Utility;
    using Renlerio.MPC.Common.Integration.NetSuite;
    using Renlerio.MPC.Common.Integration.NetSuite.Configuration;
    using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
using Renlerio.Core.Utility;

    /// <summary>
    /// Wraps a <see cref="NetSuiteService"/> and Provides services using the proxy class.
    /// </summary>
    internal class ServiceContext : IDisposable
    {
        #region 'Fields'
        /// <summary>
        /// The generated SOAP proxy. Its passport, AuthenticationHeader, preferences and
        /// searchPreferences are instance state that later calls reuse. Nothing resets them between
        /// operations.
        /// </summary>
        private NetSuiteService _client;
        /// <summary>
        /// Supplies the account, the stored service credentials and Version. Version decides
        /// whether custom fields are addressed by internalId or by scriptId, and whether Delete
        /// uses deleteOld or delete.
        /// </summary>
        private Renlerio.MPC.Common.Integration.NetSuite.INetSuiteIdentifier _identifier;
        /// <summary>
        /// Created at the end of both constructors, after authentication, from the same identifier.
        /// GetList and GetListReferences read from it.
        /// </summary>
        private ServiceData _serviceData;
        /// <summary>
        /// When non-null, Dispose disposes it and then logs out without catching exceptions.
        /// </summary>
        private OperationContextScope _contextScope;
        /// <summary>
        /// Cache of the roles returned by a login. Null means no login result has been stored yet,
        /// and GetAvailableUserRoles uses that to decide whether to log in.
        /// </summary>
        private IEnumerable<NsRoleRef> _availableUserRoles;
        /// <summary>
        /// Static, so one manager is shared by every ServiceContext in the process. The TimeSpan
        /// arguments are days, hours, minutes and seconds, so ConnectionTimeout counts minutes: a
        /// setting of 5 gives a five-minute span.
        /// </summary>
        private static readonly LimitedAccessManager _limitedAccessManager = new LimitedAccessManager(NetSuiteSettings.MaxConcurrentConnections, new TimeSpan(0, 0, NetSuiteSettings.ConnectionTimeout, 0));
        /// <summary>
        /// Script id of the saved search that startNsItemSearch runs when it gets no filters. In
        /// that case the result columns come from the saved search, not from addItemResultColumns.
        /// </summary>
        private const string _allItemSearch = "customsearchexp_itemsearch";
        /// <summary>
        /// Keys under which getItemsAsNsObjects stores each item property. Callers that read the
        /// resulting NsObject look values up by these names, so renaming a key changes the output
        /// contract.
        /// </summary>
        private const string DisplayNameKey = "DisplayName";
        private const string ItemIdKey = "ItemId";
        private const string ItemTypeKey = "ItemType";
        private const string SalesDescriptionKey = "SalesDescription";
        private const string InternalIdKey = "InternalId";
        private const string PriceKey = "Price";
        private const string UnformattedInternalIdKey = "UnformattedInternalId";
        /// <summary>
        /// Matched against NsSearchFilter.FieldName in addFilterToSearch. A filter whose field name
        /// matches none of these four is ignored.
        /// </summary>
        private const string DisplayNameSearchKey = "displayName";
        private const string ItemIdSearchKey = "itemId";
        private const string SalesDescriptionSearchKey = "salesDescription";
        private const string ItemTypeSearchKey = "type";
        #endregion

        #region 'Properties'
        /// <summary>
        /// Read-only access to the ServiceData built in the constructor.
        /// </summary>
        internal ServiceData ServiceData
        {
            get { return _serviceData; }
        }
        #endregion

        #region 'Ctor/Dispose'
        /// <summary>
        /// Constructor for use with SSO
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="oauthHeader"></param>
        /// <param name="ssoEmail"></param>
        public ServiceContext(Renlerio.MPC.Common.Integration.NetSuite.INetSuiteIdentifier identifier, string oauthHeader, string ssoEmail)
        {
            // Constructor for the SSO login path; the email passport below is also set when that
            // auth type is configured.
            _identifier = identifier;

            // Each context owns its own client, created from the identifier before any
            // authentication is attempted.
            _client = NetSuiteService.Create(identifier);

            // Read here so the email-passport branch further down can use the stored user name and
            // password.
            var networkCredential = _identifier.ServiceCredentials;

            // The SSO path runs only when both the header and the email are non-empty. Otherwise
            // only the email passport, if configured, is set on the client.
            if (!string.IsNullOrEmpty(oauthHeader) && !string.IsNullOrEmpty(ssoEmail))
            {
                // Set before any login call so that the logins below go out with the OAuth header.
                _client.AuthenticationHeader = oauthHeader;
                // The OAuth header doubles as the SSO authentication token, and the account comes
                // from the identifier.
                var ssoPassport = new SsoPassport
                {
                    partnerUserId = ssoEmail,
                    partnerAccount = identifier.Account,
                    authenticationToken = oauthHeader,
                    partnerId = NetSuiteSettings.PartnerId
                };
                // Tries the passport-based login first. If that yields no roles, for example
                // because the client has no passport yet, the SSO login below supplies them.
                _availableUserRoles = GetAvailableUserRoles();
                if (_availableUserRoles == null)
                {
                    // The roles returned by the SSO login are cached, so later
                    // GetAvailableUserRoles calls return them without logging in again.
                    _availableUserRoles = _limitedAccessManager.ExecuteFunc(() => _client.WebServiceSSOLogin(ssoPassport));
                }
                //Note: the client requires its authentication header to not be set if auth type not equal to partner id
                //if it is set (even as blank string) the sso login will not succeed!
                if (NetSuiteSettings.WebServiceAuthType != WebServiceAuthType.Partner)
                {
                    // Once cleared, later calls on this context go out without the OAuth header
                    // unless RefreshToken sets it again.
                    _client.AuthenticationHeader = string.Empty;
                }
            }
            // This runs whether or not the SSO branch ran. The passport gets no role, and no login
            // call is made here; GetAvailableUserRoles logs in later if the role cache is still
            // null.
            if (NetSuiteSettings.WebServiceAuthType == WebServiceAuthType.Email)
            {
                var passport = new Passport { account = _identifier.Account, email = networkCredential.UserName, password = networkCredential.Password };
                _client.passport = passport;
            }

            // Built last, so it is only created after the client has been set up and
            // authenticated.
            _serviceData = new ServiceData(_identifier);
        }

        /// <summary>
        /// Constructor used for authenticating with email and password.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <param name="roleId"></param>
        public ServiceContext(Renlerio.MPC.Common.Integration.NetSuite.INetSuiteIdentifier identifier, string email, string password, string roleId)
        {
            // Constructor for email and password login, with an optional role.
            _client = NetSuiteService.Create(identifier);
            _identifier = identifier;
            // A null or empty argument falls back to the stored credential. For example, an email
            // of "" with a password of "x" logs in as the stored user with password "x".
            var useEmail = string.IsNullOrEmpty(email) ? identifier.ServiceCredentials.UserName : email;
            var usePassword = string.IsNullOrEmpty(password) ? identifier.ServiceCredentials.Password : password;

            // With any other auth type this constructor sets no passport and makes no login; it
            // only builds ServiceData.
            if (NetSuiteSettings.WebServiceAuthType == WebServiceAuthType.Email)
            {
                var passport = new Passport { account = _identifier.Account, email = useEmail, password = usePassword };
                // A null or empty roleId leaves passport.role null.
                passport.role = !string.IsNullOrEmpty(roleId) ? new RecordRef { internalId = roleId } : null;

                _client.passport = passport;

                // The login happens immediately, but its returned roles are not stored.
                // _availableUserRoles stays null, so a later GetAvailableUserRoles call logs in
                // once more.
                _limitedAccessManager.ExecuteFunc(() => _client.WebServiceLogin(passport));
            }

            _serviceData = new ServiceData(_identifier);
        }

        public void RefreshToken(NsServiceCredential credential)
        {
            // The header is replaced only after Validate returns, so if Validate throws, the
            // client keeps its previous header.
            credential.Validate();
            _client.AuthenticationHeader = credential.NsOAuth.AuthorizationHeader;
        }

        public int GetRenlerioUserCount()
        {
            // The comparer is case-insensitive, so internal ids that differ only in letter case
            // count once. For example, ids {"5","7"} from the first search and {"7","9"} from the
            // second give a count of 3.
            var set = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            Record[] records1 = this.getRenlerioUsers();
            Record[] records2 = this.getRenlerioTestUsers();
            foreach (Record Record in records1)
            {
                // The `as` cast means a record that is not an Employee is read through a null
                // reference here.
                Employee Employee = Record as Employee;
                set.Add(Employee.internalId);
            }
            foreach (Record Record in records2)
            {
                Employee Employee = Record as Employee;
                if (!set.Contains(Employee.internalId))
                    set.Add(Employee.internalId);
            }
            return set.Count;
        }

        public Record[] getRenlerioUsers()
        {
            // Basic employee search for records whose boolean custom entity field is true. Only
            // the first page of results is returned; this method does no searchMore paging.
            var searchAdvanced = new EmployeeSearchBasic();
            var checkboxCustomFieldSearchAdvanced = new SearchBooleanCustomField();

            // For the first two versions listed, the custom field is addressed by internalId; for
            // every other version, by scriptId.
            switch (_identifier.Version)
            {
                case NsVersion.Ns2010_2:
                case NsVersion.Ns2011_1:
                    checkboxCustomFieldSearchAdvanced.internalId = "CUSTENTITYRENLERIOUSER";
                    break;
                default:
                    checkboxCustomFieldSearchAdvanced.scriptId = "CUSTENTITYRENLERIOUSER";
                    break;
            }
            // The generated proxy sends searchValue only when searchValueSpecified is true.
            // Without the flag the criterion would be left out of the request.
            checkboxCustomFieldSearchAdvanced.searchValueSpecified = true;
            checkboxCustomFieldSearchAdvanced.searchValue = true;

            searchAdvanced.customFieldList = new SearchCustomField[] { checkboxCustomFieldSearchAdvanced };
            SearchResult searchResult = _limitedAccessManager.ExecuteFunc(() => _client.search(searchAdvanced));

            // On failure, only the first status detail goes into the exception message.
            if (!searchResult.status.isSuccess)
            {
                throw new ApplicationException(string.Format("Could not retrieve Renlerio User count.\r\n\r\n{0}", searchResult.status.statusDetail[0]));
            }

            return searchResult.recordList;
        }
        public Record[] getRenlerioTestUsers()
        {
            var searchAdvanced = new EmployeeSearchBasic();
            var checkboxCustomFieldSearchAdvanced = new SearchBooleanCustomField();

            // Same field, same value and same version rule as the preceding method; only the error
            // text below differs.
            switch (_identifier.Version)
            {
                case NsVersion.Ns2010_2:
                case NsVersion.Ns2011_1:
                    checkboxCustomFieldSearchAdvanced.internalId = "CUSTENTITYRENLERIOUSER";
                    break;
                default:
                    checkboxCustomFieldSearchAdvanced.scriptId = "CUSTENTITYRENLERIOUSER";
                    break;
            }
            checkboxCustomFieldSearchAdvanced.searchValueSpecified = true;
            checkboxCustomFieldSearchAdvanced.searchValue = true;

            searchAdvanced.customFieldList = new SearchCustomField[] { checkboxCustomFieldSearchAdvanced };
            // A single search call with no paging, like the preceding method.
            SearchResult searchResult = _limitedAccessManager.ExecuteFunc(() => _client.search(searchAdvanced));

            if (!searchResult.status.isSuccess)
            {
                throw new ApplicationException(string.Format("Could not retrieve Renlerio Test User count.\r\n\r\n{0}", searchResult.status.statusDetail[0]));
            }

            return searchResult.recordList;
        }

        /// <summary>
        /// Gets roles available to the current user, if that user has logged in 
        /// or if the username and password are already provided.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<NsRoleRef> GetAvailableUserRoles()
        {
            // Lazy login: it happens only when no roles are cached and the client has a passport.
            // If both are missing it returns null, and after one successful call it makes no
            // further remote calls.
            if (_availableUserRoles == null && _client.passport != null)
            {
                // The roles returned by WebServiceLogin are cached on the instance.
                _availableUserRoles = _limitedAccessManager.ExecuteFunc(() => _client.WebServiceLogin(_client.passport));
            }

            return _availableUserRoles;
        }

        /// <summary>
        /// Loads a record from NetSuite.
        /// </summary>
        /// <typeparam name="T">RecordType to load.</typeparam>
        /// <param name="id">Id to load.</param>
        /// <param name="customTypeId">RecordTypeId to load.</param>
        /// <returns></returns>
        public RecordWrapper<T> Load<T>(string id, string customTypeId = null) where T : Record
        {
            ReadResponse resp = null;
            // Chosen before any remote call. A CustomRecord with a customTypeId gets a
            // CustomRecordRef; any other T goes through getSupportedRecordTypeFor, which throws
            // for unsupported types.
            BaseRef recRef = this.getBaseRef<T>(id, customTypeId);

            resp = _limitedAccessManager.ExecuteFunc(() => _client.get(recRef));

            if (!resp.status.isSuccess)
            {
                // The server's error messages become the exception text.
                throw new ApplicationException(resp.status.GetErrorMessages());
            }

            // If the returned record is not a T, the `as` cast makes the wrapped record null.
            return new RecordWrapper<T>(resp.record as T, false);
        }

        /// <summary>
        /// Loads a custom record from NetSuite.
        /// </summary>
        /// <param name="recordRef">Reference of the custom record to load.</param>
        /// <returns></returns>
        public CustomRecord LoadCustom(CustomRecordRef recordRef)
        {
            // Unlike Load, this method does not check the response status. The result is null
            // whenever the returned record is not a CustomRecord.
            ReadResponse resp = _limitedAccessManager.ExecuteFunc(() => _client.get(recordRef));
            return resp.record as CustomRecord;
        }

        /// <summary>
        /// Loads a default ERP record.
        /// </summary>
        /// <param name="nsBaseRef"></param>
        /// <returns></returns>
        public Record LoadDefault(NsBaseRef nsBaseRef)
        {
            // Converts the NsBaseRef's type through ToRecordType. typeSpecified must be true for
            // the type to be sent.
            var recRef = new RecordRef
            {
                internalId = nsBaseRef.InternalId,
                type = nsBaseRef.RecordType.ToRecordType(),
                typeSpecified = true
            };

            // No status check here: the record from the response is returned as it is.
            var resp = _limitedAccessManager.ExecuteFunc(() => _client.get(recRef));
            return resp.record;
        }

        /// <summary>
        /// Searches for a custom record that is an EXP configurarion.
        /// </summary>
        /// <param name="configId"></param>
        /// <param name="recordType"></param>
        /// <param name="configTypeId"></param>
        /// <returns></returns>
        public CustomRecord LoadExpConfig(string configId, string recordType, string configTypeId)
        {
            // Searches custom records of the given custom record type whose two string custom
            // fields are exactly equal (operator `is`) to configId and recordType.
            RecordRef configTypeRef = new RecordRef();
            configTypeRef.type = RecordType.customRecordType;
            configTypeRef.typeSpecified = true;
            configTypeRef.internalId = configTypeId;

            CustomRecordSearchBasic customSearch = new CustomRecordSearchBasic();
            customSearch.recType = configTypeRef;

            // Same version rule as elsewhere: internalId for the two listed versions, scriptId for
            // the others.
            switch (_identifier.Version)
            {
                case NsVersion.Ns2010_2:
                case NsVersion.Ns2011_1:
                    customSearch.customFieldList = new SearchCustomField[] {
                        new SearchStringCustomField() { internalId = "custrecordexp_configid", @operator = SearchStringFieldOperator.@is, operatorSpecified = true, searchValue = configId},
                        new SearchStringCustomField() { internalId = "custrecordexp_configtype", @operator = SearchStringFieldOperator.@is, operatorSpecified = true, searchValue = recordType}
                    };
                    break;
                default:
                    customSearch.customFieldList = new SearchCustomField[] {
                        new SearchStringCustomField() { scriptId = "custrecordexp_configid", @operator = SearchStringFieldOperator.@is, operatorSpecified = true, searchValue = configId},
                        new SearchStringCustomField() { scriptId = "custrecordexp_configtype", @operator = SearchStringFieldOperator.@is, operatorSpecified = true, searchValue = recordType}
                    };
                    break;
            }

            SearchResult result = _limitedAccessManager.ExecuteFunc(() => _client.search(customSearch));
            Record[] records = result.recordList;
            // A failed status is written to the log instead of being thrown.
            if (!result.status.isSuccess)
            {
                Log.Write(result.status.GetErrorMessages());
            }
            // When several records match, only the first one in the server's order is returned.
            // When none match, the result is null.
            if (records.Length > 0)
            {
                return records[0] as CustomRecord;
            }
            return null;
        }

        /// <summary>
        /// Saves or creates a new custom Expl configuration record.
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public string SaveCustom(CustomRecord record, bool isCreate = false)
        {
            WriteResponse resp = null;
            // isCreate picks add for a new record and update for an existing one.
            if (isCreate)
            {
                resp = _limitedAccessManager.ExecuteFunc(() => _client.add(record));
            }
            else
            {
                resp = _limitedAccessManager.ExecuteFunc(() => _client.update(record));
            }
            if (!resp.status.isSuccess)
            {
                // A failed write throws with the server's messages, and no id is returned.
                throw new ApplicationException(resp.status.GetErrorMessages());
            }
            // Only a CustomRecordRef in the response gives back the saved record's internal id.
            // Any other reference type, or a missing one, throws even though the status was
            // successful.
            if (resp.baseRef is CustomRecordRef)
            {
                return (resp.baseRef as CustomRecordRef).internalId;
            }
            else
            {
                throw new ApplicationException("Could not retrieve saved record id, not saved.");
            }
        }

        /// <summary>
        /// Deletes a record.
        /// </summary>
        /// <param name="record"></param>
        public void Delete(BaseRef record)
        {
            WriteResponse resp = null;
            // The version decides which delete call is used: deleteOld for the listed versions,
            // delete with a reason for all others.
            switch (_identifier.Version)
            {
                case NsVersion.Ns2010_2:
                case NsVersion.Ns2011_1:
                case NsVersion.Ns2011_2:
                case NsVersion.Ns2012_1:
                case NsVersion.Ns2012_2:
                case NsVersion.Ns2014_1:
                case NsVersion.Ns2015_1:
                    resp = _limitedAccessManager.ExecuteFunc(() => _client.deleteOld(record));
                    break;
                default:
                    // The same reason code and memo are sent with every delete on the newer call,
                    // whatever kind of record is being deleted.
                    var reason = new DeletionReason
                    {
                        deletionReasonCode = new RecordRef { internalId = "1" },
                        deletionReasonMemo = "Renlerio automatic work order cleanup"
                    };


                    resp = _limitedAccessManager.ExecuteFunc(() => _client.delete(record, reason));
                    break;
            }

            // Both delete paths share this check, so a failure throws with the server's messages.
            if (!resp.status.isSuccess)
            {
                throw new ApplicationException(resp.status.GetErrorMessages());
            }
        }

        /// <summary>
        /// Saves new or updated records.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="record"></param>
        public NsRecordRef SaveChanges<T>(RecordWrapper<T> record) where T : Record
        {
            WriteResponse resp = null;

            // Must run before the write, because the add or update call sends the preferences
            // stored on _client.
            VerifyClientPreferences();

            // IsNew decides between add and update. Either way, the wrapper's Updated record is
            // what gets sent.
            if (record.IsNew)
            {
                resp = _limitedAccessManager.ExecuteFunc(() => _client.add(record.Updated));
            }
            else
            {
                resp = _limitedAccessManager.ExecuteFunc(() => _client.update(record.Updated));
            }

            if (!resp.status.isSuccess)
            {
                throw new ApplicationException(resp.status.GetErrorMessages());
            }
            else if (resp.baseRef != null)
            {
                // The response reference is cast to RecordRef and its type converted with
                // ToNsRecordType. The other two constructor arguments are passed as null.
                var resultRef = resp.baseRef as RecordRef;
                return new NsRecordRef(resultRef.type.ToNsRecordType(), resultRef.internalId, null, null);
            }
            else
            {
                // A successful write without a reference gives null rather than an exception.
                return null;
            }
        }

        /// <summary>
        /// Updates settings required for saving records.
        /// </summary>
        private void VerifyClientPreferences()
        {
            //   Older versions of the SOAP API required certain custom fields to be set to null in order to clear the fields, this is no longer supported in NetSuite 2020.2
            //   Setting the ignoreReadOnlyFields and ignoreReadOnlyFieldsSpecified flags to true will ignore the custom fields during the update and avoid this issue for queries coming through SOAP web services.
            if (_client.preferences == null) { _client.preferences = new Preferences(); }
            // The Preferences object is created once per client and then reused. These flags stay
            // set for every later call on this context, including calls that never run this
            // method.
            _client.preferences.ignoreReadOnlyFields = true;
            _client.preferences.ignoreReadOnlyFieldsSpecified = true;
        }

        /// <summary>
        /// Saves new or updated records.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="record"></param>
        public NsRecordRef Save<T>(T record) where T : Record
        {
            WriteResponse resp = null;
            VerifyClientPreferences();
            // Always calls update, never add, whatever state the record is in.
            resp = _limitedAccessManager.ExecuteFunc(() => _client.update(record));

            if (!resp.status.isSuccess)
            {
                throw new ApplicationException(resp.status.GetErrorMessages());
            }
            else if (resp.baseRef != null)
            {
                var resultRef = resp.baseRef as RecordRef;
                return new NsRecordRef(resultRef.type.ToNsRecordType(), resultRef.internalId, null, null);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Saves new or updated records.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="record"></param>
        public NsRecordRef Add<T>(T record) where T : Record
        {
            WriteResponse resp = null;
            // Does not call VerifyClientPreferences, so ignoreReadOnlyFields applies here only if
            // an earlier Save or SaveChanges on this context already set it.
            resp = _limitedAccessManager.ExecuteFunc(() => _client.add(record));

            if (!resp.status.isSuccess)
            {
                throw new ApplicationException(resp.status.GetErrorMessages());
            }
            else if (resp.baseRef != null)
            {
                var resultRef = resp.baseRef as RecordRef;
                return new NsRecordRef(resultRef.type.ToNsRecordType(), resultRef.internalId, null, null);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the CustomListType references from the NetSuite instance.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CustomList> GetListReferences()
        {
            // The `as` cast gives null when the bag is not an IList<CustomList>.
            return this.ServiceData.CustomListBag as IList<CustomList>;
        }

        /// <summary>
        /// Gets the list detail which correlates with the list id given.
        /// </summary>
        /// <param name="listId"></param>
        /// <returns></returns>
        public CustomList GetList(string listId)
        {
            // Delegates the lookup by list id to ServiceData.
            return this.ServiceData.GetList(listId);
        }

        /// <summary>
        /// Gets an inventory item by the base reference.
        /// </summary>
        /// <param name="baseRef"></param>
        /// <returns></returns>
        public Record GetItem(NsBaseRef baseRef)
        {
            // Runs the exact item-id search with the reference's InternalId as the value and
            // returns the first record, or null when nothing matches.
            return this.searchItemsByItemId(baseRef.InternalId).FirstOrDefault();
        }

        /// <summary>
        /// Gets an item by the item id.
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public Record GetItem(string itemId)
        {
            // Exact match on itemId; only the first record of the first page is returned.
            return this.searchItemsByItemId(itemId).FirstOrDefault();
        }

        private IEnumerable<ItemSearchRow> getAllNsItems(IEnumerable<NsSearchFilter> filters)
        {
            // Collects every row across all pages. The first request uses a page size of 1000, and
            // the rest follow through searchMoreWithId.
            List<ItemSearchRow> rows = new List<ItemSearchRow>();

            //start the search
            SearchResult searchResult = startNsItemSearch(1000, filters);
            // The first response also carries totalPages and searchId, which drive the loop below.
            rows.AddRange(searchResult.searchRowList.Cast<ItemSearchRow>());

            //get the rest of the pages
            for (int page = 2; page <= searchResult.totalPages; page++)
            {
                // Copies the loop variable so the lambda captures its own value; a for-loop
                // variable is one variable shared by every iteration. For example, totalPages 3
                // fetches pages 2 and 3, and totalPages 1 skips the loop.
                int currentIndex = page;
                // searchId from the first response ties each later page to the same server-side
                // search.
                SearchResult pagedSearchResult = _limitedAccessManager.ExecuteFunc(() => _client.searchMoreWithId(searchResult.searchId, currentIndex));
                rows.AddRange(pagedSearchResult.searchRowList.Cast<ItemSearchRow>());
            }

            return rows;
        }

        private SearchResult startNsItemSearch(int pageSize, IEnumerable<NsSearchFilter> filters)
        {
            // Columns must come back, since the rows are read column by column in
            // getItemsAsNsObjects.
            var prefs = new SearchPreferences
            {
                bodyFieldsOnly = false,
                returnSearchColumns = true
            };
            // A pageSize of -1 leaves the page size out of the request.
            if (pageSize != -1)
            {
                prefs.pageSize = pageSize;
                prefs.pageSizeSpecified = true;
            }

            var itemSearch = new ItemSearchAdvanced();

            // With no filters, or an empty list, the saved search defines both the criteria and
            // the columns. Otherwise the fixed column set is used, plus one criterion per
            // recognised filter.
            if (filters == null || !filters.Any())
            {
                itemSearch.savedSearchScriptId = ServiceContext._allItemSearch;
            }
            else
            {
                addItemResultColumns(itemSearch);

                foreach (var filter in filters)
                {
                    this.addFilterToSearch(itemSearch, filter);
                }
            }

            SearchResult results = null;
            // Stored on the client, so these preferences stay in effect for later searches on this
            // context that do not set their own.
            _client.searchPreferences = prefs;
            results = _limitedAccessManager.ExecuteFunc(() => _client.search(itemSearch));


            if (!results.status.isSuccess)
            {
                // A failed search throws before the result reaches paging or conversion.
                throw new ApplicationException(results.status.GetErrorMessages());
            }

            return results;
        }

        private void addFilterToSearch(ItemSearchAdvanced itemSearch, NsSearchFilter filter)
        {
            // A null search or a null filter is skipped silently.
            if (itemSearch == null || filter == null)
            {
                return;
            }

            // The criteria objects are created on the first filter only, so later filters add
            // fields to the same ItemSearchBasic.
            if (itemSearch.criteria == null)
            {
                itemSearch.criteria = new ItemSearch();
                itemSearch.criteria.basic = new ItemSearchBasic();
            }

            // Field names are matched with AreEqual. A second filter on the same field replaces
            // the first one's criterion.
            if (filter.FieldName.AreEqual(ServiceContext.DisplayNameSearchKey))
            {
                itemSearch.criteria.basic.displayName = new SearchStringField();
                itemSearch.criteria.basic.displayName.operatorSpecified = true;
                // IsContainsSearch picks contains; otherwise the match is startsWith.
                itemSearch.criteria.basic.displayName.@operator = (filter.IsContainsSearch) ? SearchStringFieldOperator.contains : SearchStringFieldOperator.startsWith;
                itemSearch.criteria.basic.displayName.searchValue = filter.SearchValue;
            }
            else if (filter.FieldName.AreEqual(ServiceContext.ItemIdSearchKey))
            {
                itemSearch.criteria.basic.itemId = new SearchStringField();
                itemSearch.criteria.basic.itemId.operatorSpecified = true;
                itemSearch.criteria.basic.itemId.@operator = (filter.IsContainsSearch) ? SearchStringFieldOperator.contains : SearchStringFieldOperator.startsWith;
                itemSearch.criteria.basic.itemId.searchValue = filter.SearchValue;
            }
            else if (filter.FieldName.AreEqual(ServiceContext.SalesDescriptionSearchKey))
            {
                itemSearch.criteria.basic.salesDescription = new SearchStringField();
                itemSearch.criteria.basic.salesDescription.operatorSpecified = true;
                itemSearch.criteria.basic.salesDescription.@operator = (filter.IsContainsSearch) ? SearchStringFieldOperator.contains : SearchStringFieldOperator.startsWith;
                itemSearch.criteria.basic.salesDescription.searchValue = filter.SearchValue;
            }
            else if (filter.FieldName.AreEqual(ServiceContext.ItemTypeSearchKey))
            {
                // The item type uses an anyOf enum criterion that holds a single value.
                itemSearch.criteria.basic.type = new SearchEnumMultiSelectField();
                itemSearch.criteria.basic.type.@operator = SearchEnumMultiSelectFieldOperator.anyOf;
                itemSearch.criteria.basic.type.operatorSpecified = true;
                // The value is given a leading underscore if it lacks one: "inventoryItem" becomes
                // "_inventoryItem", while "_inventoryItem" stays as it is. getItemsAsNsObjects
                // trims the same underscore on the way out.
                itemSearch.criteria.basic.type.searchValue = new string[] {
                    (filter.SearchValue.StartsWith("_")) ? filter.SearchValue : "_" + filter.SearchValue
                };
            }
        }

        /// <summary>
        /// Static column definitions shared by every search built through addItemResultColumns.
        /// They are shared instances, so changing one would affect all later searches.
        /// </summary>
        private static SearchColumnStringField[] _displayNameColumnDef = new SearchColumnStringField[] { new SearchColumnStringField { customLabel = "displayName" } };
        private static SearchColumnStringField[] _itemIdColumnDef = new SearchColumnStringField[] { new SearchColumnStringField { customLabel = "itemId" } };
        private static SearchColumnEnumSelectField[] _itemTypeColumnDef = new SearchColumnEnumSelectField[] { new SearchColumnEnumSelectField { customLabel = "type" } };
        private static SearchColumnStringField[] _salesDescriptionColumnDef = new SearchColumnStringField[] { new SearchColumnStringField { customLabel = "salesDescription" } };
        private static SearchColumnStringField[] _purchaseDescriptionColumnDef = new SearchColumnStringField[] { new SearchColumnStringField { customLabel = "purchaseDescription" } };
        private static SearchColumnSelectField[] _internalIdColumnDef = new SearchColumnSelectField[] { new SearchColumnSelectField { customLabel = "internalId" } };
        private static SearchColumnDoubleField[] _basePriceColumnDef = new SearchColumnDoubleField[] { new SearchColumnDoubleField { customLabel = "basePrice" } };

        private void addItemResultColumns(ItemSearchAdvanced itemSearch)
        {
            // Replaces any existing column set with these seven columns.
            itemSearch.columns = new ItemSearchRow();
            itemSearch.columns.basic = new ItemSearchRowBasic();

            itemSearch.columns.basic.displayName = ServiceContext._displayNameColumnDef;
            itemSearch.columns.basic.itemId = ServiceContext._itemIdColumnDef;
            itemSearch.columns.basic.type = ServiceContext._itemTypeColumnDef;
            itemSearch.columns.basic.salesDescription = ServiceContext._salesDescriptionColumnDef;
            itemSearch.columns.basic.purchaseDescription = ServiceContext._purchaseDescriptionColumnDef;
            itemSearch.columns.basic.internalId = ServiceContext._internalIdColumnDef;
            itemSearch.columns.basic.basePrice = ServiceContext._basePriceColumnDef;
        }

        /// <summary>
        /// Exact-match search on itemId with the fixed columns, costing one remote call per id. It
        /// returns the first row, or null when there are no rows.
        /// </summary>
        private ItemSearchRow GetItemSearchRowByItemId(string itemId)
        {
            var itemSearch = new ItemSearchAdvanced();
            itemSearch.criteria = new ItemSearch();
            itemSearch.criteria.basic = new ItemSearchBasic();

            //use the item id search criteria
            itemSearch.criteria.basic.itemId = new SearchStringField();
            itemSearch.criteria.basic.itemId.@operator = SearchStringFieldOperator.@is;
            itemSearch.criteria.basic.itemId.operatorSpecified = true;
            itemSearch.criteria.basic.itemId.searchValue = itemId;

            addItemResultColumns(itemSearch);

            SearchResult results = null;

            results = _limitedAccessManager.ExecuteFunc(() => _client.search(itemSearch));


            if (!results.status.isSuccess)
            {
                throw new ApplicationException(results.status.GetErrorMessages());
            }

            if (results.searchRowList != null && results.searchRowList.Any())
            {
                return results.searchRowList[0] as ItemSearchRow;
            }
            else
            {
                return null;
            }
        }

        private IEnumerable<ItemSearchRow> GetItemSearchRowsByInternalIds(IEnumerable<string> internalIds)
        {
            var itemSearch = new ItemSearchAdvanced();
            itemSearch.criteria = new ItemSearch();
            itemSearch.criteria.basic = new ItemSearchBasic();

            // Select is lazy; the ToArray call below turns all the ids into references.
            var recordRefs = internalIds.Select(internalId => new RecordRef { internalId = internalId });

            //use the internal id search criteria
            itemSearch.criteria.basic.internalId = new SearchMultiSelectField();
            // anyOf over every internal id, so a single search covers the whole list.
            itemSearch.criteria.basic.internalId.@operator = SearchMultiSelectFieldOperator.anyOf;
            itemSearch.criteria.basic.internalId.operatorSpecified = true;
            itemSearch.criteria.basic.internalId.searchValue = recordRefs.ToArray();

            addItemResultColumns(itemSearch);

            SearchResult results = null;

            results = _limitedAccessManager.ExecuteFunc(() => _client.search(itemSearch));


            if (!results.status.isSuccess)
            {
                throw new ApplicationException(results.status.GetErrorMessages());
            }

            // The rows are returned as a lazy cast. With no rows the result is null, not an empty
            // sequence.
            if (results.searchRowList != null && results.searchRowList.Any())
            {
                return results.searchRowList.Cast<ItemSearchRow>();
            }

            return null;
        }

        public IEnumerable<NsObject> GetAllItems(IEnumerable<NsSearchFilter> filters)
        {
            // Every page is loaded into memory before conversion.
            var rows = this.getAllNsItems(filters);
            return this.getItemsAsNsObjects(rows);
        }

        public IEnumerable<NsObject> GetItemsPage(bool isFirst, int pageSize, int pageIndex, ref string searchId, IEnumerable<NsSearchFilter> filters)
        {
            // A ref parameter cannot be captured in a lambda, so the id is copied first. For
            // example: call with isFirst true and searchId null, keep the returned searchId, then
            // call with isFirst false, pageIndex 2 and that id. pageSize only takes effect on the
            // first call.
            string localSearchId = searchId;
            SearchResult nextResult = (isFirst) ? this.startNsItemSearch(pageSize, filters) : _limitedAccessManager.ExecuteFunc(() => _client.searchMoreWithId(localSearchId, pageIndex));
            var rows = (nextResult.searchRowList).Cast<ItemSearchRow>();
            // The caller's searchId is overwritten with the id from this response.
            searchId = nextResult.searchId;
            return this.getItemsAsNsObjects(rows);
        }

        internal IEnumerable<NsObject> GetItemsByItemId(IEnumerable<string> itemIds)
        {
            // Ids with no match are skipped; the others keep the input order.
            var rows = new List<ItemSearchRow>();

            foreach (var itemId in itemIds)
            {
                var row = this.GetItemSearchRowByItemId(itemId);
                if (row != null)
                {
                    rows.Add(row);
                }
            }

            return this.getItemsAsNsObjects(rows);
        }

        internal IEnumerable<NsObject> GetItemsByInternalId(IEnumerable<string> internalIds)
        {
            List<string> searchInternalIds = new List<string>();
            foreach (string internalId in internalIds)
            {
                // LastIndexOf keeps only the part after the final bar. "inventoryItem|42" becomes
                // "42", "a|b|42" becomes "42", and "42" is used as given. This undoes the
                // "type|id" form built in getItemsAsNsObjects.
                int lastIndex = internalId.LastIndexOf("|", StringComparison.InvariantCultureIgnoreCase);
                if (lastIndex > -1)
                {
                    // cull out the item type from the id that gets passed in
                    searchInternalIds.Add(internalId.Substring(lastIndex + 1));
                }
                else
                {
                    // this is not a ns event detail id, so go ahead and add it
                    searchInternalIds.Add(internalId);
                }
            }

            var rows = this.GetItemSearchRowsByInternalIds(searchInternalIds);

            return this.getItemsAsNsObjects(rows);
        }

        /// <summary>
        /// Obtains a collection of "ItemSearchRow" which contains the fewest properties possible to obtain an item by external id primitive values.
        /// </summary>
        /// <param name="externalIds"></param>
        /// <returns></returns>
        public IEnumerable<NsObject> GetItemsByExternalId(IEnumerable<string> externalIds)
        {
            // One anyOf search over all external ids, returning only the first page of results.
            var itemSearch = new ItemSearchAdvanced();
            itemSearch.criteria = new ItemSearch();
            itemSearch.criteria.basic = new ItemSearchBasic();

            var recordRefs = externalIds.Select(externalId => new RecordRef { externalId = externalId });

            //use the external id search criteria
            itemSearch.criteria.basic.externalId = new SearchMultiSelectField();
            itemSearch.criteria.basic.externalId.@operator = SearchMultiSelectFieldOperator.anyOf;
            itemSearch.criteria.basic.externalId.operatorSpecified = true;
            itemSearch.criteria.basic.externalId.searchValue = recordRefs.ToArray();

            //set the columns to the minimum set we need
            itemSearch.columns = new ItemSearchRow();
            itemSearch.columns.basic = new ItemSearchRowBasic();
            // Only itemId, internalId and type are requested. basePrice is then null, and
            // getItemsAsNsObjects falls back to 0.0 for it.
            itemSearch.columns.basic.itemId = new SearchColumnStringField[] { new SearchColumnStringField { } };
            itemSearch.columns.basic.internalId = new SearchColumnSelectField[] { new SearchColumnSelectField { } };
            itemSearch.columns.basic.type = new SearchColumnEnumSelectField[] { new SearchColumnEnumSelectField { } };

            SearchResult results = null;
            // The response status is not checked here.
            results = _limitedAccessManager.ExecuteFunc(() => _client.search(itemSearch));

            if (results.searchRowList != null && results.searchRowList.Any())
            {
                return this.getItemsAsNsObjects(results.searchRowList.Cast<ItemSearchRow>());
            }

            // No rows gives an empty list rather than null.
            return new List<NsObject>();
        }

        #region 'Helper Members'
        private IEnumerable<NsObject> getItemsAsNsObjects(IEnumerable<ItemSearchRow> records)
        {
            // Each row becomes one NsObject with the same seven properties in a fixed order.
            var results = new List<NsObject>();
            foreach (ItemSearchRow item in records)
            {
                var nsItem = new NsObject();

                var displayNameProp = new NsProperty(NsPropType.String, DisplayNameKey, string.Empty);
                var itemIdProp = new NsProperty(NsPropType.String, ItemIdKey, string.Empty);
                var itemTypeProp = new NsProperty(NsPropType.String, ItemTypeKey, string.Empty);
                var salesDescProp = new NsProperty(NsPropType.String, SalesDescriptionKey, string.Empty);
                var internalIdProp = new NsProperty(NsPropType.String, InternalIdKey, string.Empty);
                var basePriceProp = new NsProperty(NsPropType.Decimal, PriceKey, 0.0);

                // Display name falls back to the item id, and sales description falls back to the
                // purchase description.
                displayNameProp.Value = ServiceExtensions.GetSearchValue(item.basic.displayName) ?? ServiceExtensions.GetSearchValue(item.basic.itemId);
                itemIdProp.Value = ServiceExtensions.GetSearchValue(item.basic.itemId);
                // type[0] and internalId[0] are indexed directly, so every row must carry these
                // two columns.
                itemTypeProp.Value = item.basic.type[0].searchValue.TrimStart('_');
                salesDescProp.Value = ServiceExtensions.GetSearchValue(item.basic.salesDescription) ?? ServiceExtensions.GetSearchValue(item.basic.purchaseDescription);
                internalIdProp.Value = item.basic.internalId[0].searchValue.internalId;
                // A missing basePrice column becomes 0.0.
                basePriceProp.Value = (item.basic.basePrice != null) ? item.basic.basePrice[0].searchValue : 0.0;

                nsItem.Add(displayNameProp);
                nsItem.Add(itemIdProp);
                nsItem.Add(itemTypeProp);
                nsItem.Add(salesDescProp);
                nsItem.Add(basePriceProp);
                // Added before internalIdProp is rewritten, so it keeps the raw id. For example,
                // type "_inventoryItem" and id "42" give ItemType "inventoryItem",
                // UnformattedInternalId "42" and InternalId "inventoryItem|42".
                nsItem.Add(new NsProperty(NsPropType.String, UnformattedInternalIdKey, internalIdProp.Value));
                internalIdProp.Value = $"{itemTypeProp.Value}|{internalIdProp.Value}";
                nsItem.Add(internalIdProp);



                results.Add(nsItem);
            }

            return results;
        }

        private BaseRef getBaseRef<T>(string id, string customTypeId = null) where T : Record
        {
            BaseRef recRef = null;

            // Matching is on the simple type name. A CustomRecord with a null customTypeId falls
            // through to the RecordRef branch.
            if (typeof(T).Name == "CustomRecord" && customTypeId != null)
            {
                recRef = new CustomRecordRef
                {
                    internalId = id,
                    typeId = customTypeId
                };
            }
            else
            {
                recRef = new RecordRef
                {
                    internalId = id,
                    type = this.getSupportedRecordTypeFor<T>(),
                    typeSpecified = true
                };
            }
            return recRef;
        }

        private RecordType getSupportedRecordTypeFor<T>()
        {
            var typeName = typeof(T).Name;
            // Parsing ignores case, so a class named Employee maps to RecordType.employee. A name
            // that is not a RecordType member makes Enum.Parse throw ArgumentException before the
            // supported-types check is reached.
            var recordType = (RecordType)Enum.Parse(typeof(RecordType), typeName, true);

            // The parsed type must also be in Globals.SupportedRecordTypes; otherwise the call
            // throws NotSupportedException.
            if (Globals.SupportedRecordTypes.Contains(recordType))
            {
                return recordType;
            }
            else
            {
                throw new NotSupportedException("Type not supported.");
            }
        }

        private IEnumerable<Record> searchItemsByItemId(string itemId)
        {
            // Page size 300, and only the first page's records are returned.
            var prefs = new SearchPreferences
            {
                bodyFieldsOnly = false,
                pageSize = 300,
                pageSizeSpecified = true,
                returnSearchColumns = true
            };
            var itemSearch = new ItemSearchBasic
            {
                itemId = new SearchStringField
                {
                    @operator = SearchStringFieldOperator.@is,
                    operatorSpecified = true,
                    searchValue = itemId
                }
            };

            SearchResult results = null;
            // Overwrites whatever search preferences an earlier call left on the client.
            _client.searchPreferences = prefs;
            results = _limitedAccessManager.ExecuteFunc(() => _client.search(itemSearch));


            if (!results.status.isSuccess)
            {
                throw new ApplicationException(results.status.GetErrorMessages());
            }

            return results.recordList;
        }
        #endregion

        /// <summary>
        /// Pulls the employee roles down and populates the roles available on the given credential.
        /// </summary>
        /// <param name="credential"></param>
        public void RetrieveRoles(NsServiceCredential credential)
        {
            // Without an SSO internal id, the method logs and returns, leaving the credential
            // unchanged.
            if (string.IsNullOrEmpty(credential.SsoInternalId))
            {
                Log.WriteDiagIf(1, "User ID could not be determined, cannot retrieve roles.");
                return;
            }

            // Loads the employee record directly by internal id.
            var employeeId = new RecordRef { internalId = credential.SsoInternalId, type = RecordType.employee, typeSpecified = true };

            var resp = _limitedAccessManager.ExecuteFunc(() => _client.get(employeeId));
            if (!resp.status.isSuccess)
            {
                if (resp.status != null && resp.status.statusDetail != null && resp.status.statusDetail.Any())
                {
                    // The first status detail's message is included in the exception when one is
                    // present.
                    throw new ApplicationException($"could not load user, NetSuite search for user {credential.SsoInternalId} failed. NetSuite Message:{resp.status.statusDetail[0].message}");
                }
                else
                {
                    throw new ApplicationException($"could not load user, NetSuite search for user {credential.SsoInternalId} failed.");
                }
            }

            var roles = resp.record as Employee;
            if (roles != null)
            {
                // Roles are added to the credential's existing SsoRoles collection, which is not
                // cleared first.
                if (roles.rolesList != null)
                {
                    foreach (var aRole in roles.rolesList.roles)
                    {
                        credential.SsoRoles.Add(new NsRoleRef(aRole.selectedRole.internalId, aRole.selectedRole.name));
                    }
                }
            }
        }

        /// <summary>
        /// Gets transactions that are linked to the transaction you pass in.
        /// </summary>
        /// <param name="internalId"></param>
        /// <param name="recordType"></param>
        /// <returns></returns>
        public IEnumerable<string> GetLinkedTransactions(string internalId, string recordType)
        {
            // Finds transactions created from the given work order and returns their internal ids
            // from the first page of results.
            Log.WriteDiagIf(1, "Performing linked transaction search.");


            // No page size is set, so none is sent. These preferences also stay on the client for
            // later searches.
            _client.searchPreferences =
                  new SearchPreferences
                  {
                      bodyFieldsOnly = false,
                      returnSearchColumns = true
                  };


            TransactionSearchAdvanced search = new TransactionSearchAdvanced();
            search.columns = new TransactionSearchRow();
            search.columns.basic = new TransactionSearchRowBasic();
            search.columns.basic.internalId = new SearchColumnSelectField[] { new SearchColumnSelectField { customLabel = "internalId" } };
            // The join reaches the created-from transaction, for both the columns and the
            // criteria.
            search.columns.createdFromJoin = new TransactionSearchRowBasic();
            search.columns.createdFromJoin.recordType = new SearchColumnStringField[] { new SearchColumnStringField { customLabel = "recordType" } };
            search.criteria = new TransactionSearch();
            search.criteria.createdFromJoin = new TransactionSearchBasic();
            search.criteria.createdFromJoin.internalId = new SearchMultiSelectField()
            {
                @operator = SearchMultiSelectFieldOperator.anyOf,
                operatorSpecified = true,
                searchValue = new RecordRef[] { new RecordRef() { internalId = internalId } }
            };
            // The created-from record type is fixed to "workOrder".
            search.criteria.createdFromJoin.recordType = new SearchStringField()
            {
                @operator = SearchStringFieldOperator.@is,
                operatorSpecified = true,
                searchValue = "workOrder"
            };

            var resp = _limitedAccessManager.ExecuteFunc(() => _client.search(search));
            if (!resp.status.isSuccess)
            {

                // The server's messages are wrapped in the exception text.
                throw new ApplicationException($"Could not perform transaction search: {resp.status.GetErrorMessages()}");
            }

            List<string> transactions = new List<string>();
            foreach (var row in resp.searchRowList)
            {
                var transRow = row as TransactionSearchRow;
                // Rows that are not TransactionSearchRow, or that have no internal id column
                // value, are skipped.
                if ((transRow != null) && transRow.basic.internalId.Any())
                {
                    transactions.Add(transRow.basic.internalId[0].searchValue.internalId);
                }
            }

            Log.WriteDiagIf(1, "Linked transaction search complete.");
            return transactions;
        }
        #endregion

        #region 'IDisposable Impl'
        /// <summary>
        /// Returns an empty string when there is no client.
        /// </summary>
        public string NetSuiteUrl
        {
            get
            {
                if (_client != null)
                {
                    return _client.Url;
                }
                return string.Empty;
            }
        }

        public void Dispose()
        {
            // When a context scope exists, it is disposed first, then the client logs out, and any
            // exception from logout propagates.
            if (_contextScope != null)
            {
                _contextScope.Dispose();
                if (_client != null)
                {
                    _client.logout();
                }
                return;
            }
            // Without a scope, errors from logout are swallowed.
            if (_client != null)
            {
                try
                {
                    _client.logout();
                }
                catch (Exception)
                {
                    // we're in a dispose, ignore exceptions
                }
            }
        }
        #endregion

        internal GetCustomizationIdResult GetCustomizationId(CustomizationType customizationType, bool includeInactives)
        {
            // Calls the client directly, not through _limitedAccessManager.
            return _client.getCustomizationId(customizationType, includeInactives);
        }

        public void ExecuteAction(Action action)
        {
            // Lets callers run their own work under the shared manager, alongside this class's
            // calls.
            _limitedAccessManager.ExecuteAction(action);
        }

        public T ExecuteFunc<T>(Func<T> function)
        {
            return _limitedAccessManager.ExecuteFunc(function);
        }

        /// <summary>
        /// Gets a manufacturing route id from a given item and route name.
        /// </summary>
        /// <param name="itemInternalId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetRouteIdByItemInternalIdAndName(string itemInternalId, string name)
        {
            // Page size 10; only the first matching routing is used.
            var prefs = new SearchPreferences
            {
                bodyFieldsOnly = false,
                pageSize = 10,
                pageSizeSpecified = true,
                returnSearchColumns = true
            };
            var routeSearch = new ManufacturingRoutingSearchBasic();

            RecordRef itemRef = new RecordRef
            {
                internalId = itemInternalId
            };

            // anyOf with a single item reference, combined with an exact name match.
            routeSearch.item = new SearchMultiSelectField
            {
                @operator = SearchMultiSelectFieldOperator.anyOf,
                operatorSpecified = true
            };
            routeSearch.item.searchValue = new RecordRef[] { itemRef };

            routeSearch.name = new SearchStringField()
            {
                @operator = SearchStringFieldOperator.@is,
                operatorSpecified = true,
                searchValue = name
            };

            SearchResult results = null;
            _client.searchPreferences = prefs;
            results = _limitedAccessManager.ExecuteFunc(() => _client.search(routeSearch));


            if (!results.status.isSuccess)
            {
                throw new ApplicationException(results.status.GetErrorMessages());
            }
            else if (results.recordList != null && results.recordList.Any())
            {
                // Returns the first routing's internal id, or null when nothing matches.
                return (results.recordList[0] as ManufacturingRouting).internalId;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Updates the work order with the manufacturing route information and sets it to in progress in order to apply the changes.
        /// </summary>
        /// <param name="workOrderId"></param>
        /// <param name="routeId"></param>
        public void ApplyManufacturingRoutingToWorkOrder(string workOrderId, string routeId)
        {
            // A new WorkOrder with only internalId, routing and isWip set, so the update sends
            // just those fields.
            WorkOrder wo = new WorkOrder();
            wo.internalId = workOrderId;
            wo.manufacturingRouting = new RecordRef()
            {
                internalId = routeId
            };
            wo.isWip = true;
            // Without the Specified flag, isWip would not be sent.
            wo.isWipSpecified = true;
            // A failed update throws with the server's error messages.
            var resp = _limitedAccessManager.ExecuteFunc(() => _client.update(wo));
            if (!resp.status.isSuccess)
            {
                throw new ApplicationException(resp.status.GetErrorMessages());
            }
        }
    }
}
