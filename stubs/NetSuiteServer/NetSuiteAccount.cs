// Stands for one NetSuite account behind SuiteTalk: its users, roles and access tokens, records and
// custom records, customizations (custom record types, custom lists, custom fields) and saved
// searches, all kept in memory, with the login, add/update/get/getList/delete, getCustomizationId,
// search and searchMoreWithId operations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace NetSuiteServer
{
    public sealed class NetSuiteAccount
    {
        private readonly object _lock = new object();
        private readonly List<User> _users = new List<User>();
        private readonly List<Token> _tokens = new List<Token>();
        private readonly Dictionary<string, User> _sessions = new Dictionary<string, User>();
        private readonly Dictionary<string, Record> _records = new Dictionary<string, Record>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Record> _customizations = new Dictionary<string, Record>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _savedItemSearches = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, PagedSearch> _searches = new Dictionary<string, PagedSearch>();
        private int _nextId = 100;

        public NetSuiteAccount(string accountId)
        {
            AccountId = accountId;
        }

        public string AccountId { get; }

        /// <summary>The partner id single sign-on logins must name.</summary>
        public string PartnerId { get; set; }

        /// <summary>Every operation received, in order.</summary>
        public List<string> Calls { get; } = new List<string>();

        #region Set-up

        public void AddUser(string email, string password, params WsRole[] roles)
        {
            _users.Add(new User { Email = email, Password = password, Roles = roles });
        }

        public void AddToken(string email, string consumerKey, string consumerSecret, string tokenId, string tokenSecret)
        {
            _tokens.Add(new Token { Email = email, ConsumerKey = consumerKey, ConsumerSecret = consumerSecret, TokenId = tokenId, TokenSecret = tokenSecret });
        }

        /// <summary>Stores a record (items, customers, employees, transactions...) and returns its internal id.</summary>
        public string AddRecord(Record record)
        {
            lock (_lock) return store(record, (string)get(record, "internalId"));
        }

        /// <summary>Stores a custom record type, custom list or custom field and returns its internal id.</summary>
        public string AddCustomization(Record customization)
        {
            lock (_lock)
            {
                var id = (_nextId++).ToString();
                set(customization, "internalId", id);
                _customizations[customizationTypeOf(customization) + ":" + id] = customization;
                return id;
            }
        }

        /// <summary>A saved item search returning every item with the standard item columns.</summary>
        public void AddSavedItemSearch(string scriptId)
        {
            _savedItemSearches.Add(scriptId);
        }

        public Record GetRecord(string type, string internalId)
        {
            lock (_lock)
            {
                Record record;
                return _records.TryGetValue(type + ":" + internalId, out record) ? record : null;
            }
        }

        public IEnumerable<Record> Records
        {
            get { lock (_lock) return _records.Values.ToList(); }
        }

        #endregion

        public object Invoke(NetSuiteCall call)
        {
            lock (_lock)
            {
                Calls.Add(call.Operation);
                var args = call.Arguments;
                switch (call.Operation)
                {
                    case "login": return login(call, (Passport)args[0]);
                    case "ssoLogin": return ssoLogin(call, (SsoPassport)args[0]);
                    case "logout":
                        if (call.SessionId != null) _sessions.Remove(call.SessionId);
                        return new SessionResponse { status = ok() };
                }
                authenticate(call);
                switch (call.Operation)
                {
                    case "add": return add((Record)args[0]);
                    case "update": return update((Record)args[0]);
                    case "delete": return delete((BaseRef)args[0]);
                    case "get": return get((BaseRef)args[0]);
                    case "getList": return new ReadResponseList { status = ok(), readResponse = ((BaseRef[])args[0]).Select(get).ToArray() };
                    case "getCustomizationId": return getCustomizationId((CustomizationType)args[0], (bool)args[1]);
                    case "search": return search((SearchRecord)args[0], call.SearchPreferences);
                    case "searchMoreWithId": return searchMore((string)args[0], (int)args[1]);
                }
                // Only the operations in the two switches are answered. Other SuiteTalk
                // operations, such as upsert, addList or getAll, which NetSuite provides, end here
                // in an INVALID_OPERATION fault.
                throw new NetSuiteFault("INVALID_OPERATION", call.Operation);
            }
        }

        #region Authentication

        private SessionResponse login(NetSuiteCall call, Passport passport)
        {
            var user = checkPassport(passport);
            return startSession(call, user);
        }

        private SessionResponse ssoLogin(NetSuiteCall call, SsoPassport passport)
        {
            if (passport.partnerAccount != AccountId || (PartnerId != null && passport.partnerId != PartnerId))
                throw new NetSuiteFault("INVALID_LOGIN_CREDENTIALS", "Unknown partner or account.");
            var user = checkOAuth(passport.authenticationToken);
            if (!string.Equals(user.Email, passport.partnerUserId, StringComparison.OrdinalIgnoreCase))
                throw new NetSuiteFault("INVALID_LOGIN_CREDENTIALS", "The token does not belong to " + passport.partnerUserId);
            return startSession(call, user);
        }

        private SessionResponse startSession(NetSuiteCall call, User user)
        {
            call.NewSessionId = Guid.NewGuid().ToString("N");
            _sessions[call.NewSessionId] = user;
            return new SessionResponse { status = ok(), wsRoleList = user.Roles };
        }

        private void authenticate(NetSuiteCall call)
        {
            if (call.Passport != null) { checkPassport(call.Passport); return; }
            if (!string.IsNullOrEmpty(call.Authorization)) { checkOAuth(call.Authorization); return; }
            if (call.SessionId != null && _sessions.ContainsKey(call.SessionId)) return;
            throw new NetSuiteFault("SESSION_TIMED_OUT", "Your connection has timed out. Please log in again.");
        }

        private User checkPassport(Passport passport)
        {
            var user = _users.FirstOrDefault(u => string.Equals(u.Email, passport.email, StringComparison.OrdinalIgnoreCase) && u.Password == passport.password);
            if (user == null || passport.account != AccountId)
                throw new NetSuiteFault("INVALID_LOGIN_CREDENTIALS", "You have entered an invalid email address or account number.");
            if (passport.role?.internalId != null && user.Roles.All(r => r.role.internalId != passport.role.internalId))
                throw new NetSuiteFault("INVALID_LOGIN_CREDENTIALS", "You do not have access to role " + passport.role.internalId);
            return user;
        }

        /// <summary>
        /// Token-based authentication with the PLAINTEXT signature: consumer secret and token
        /// secret, percent-encoded and joined by "&amp;".
        /// </summary>
        private User checkOAuth(string header)
        {
            var values = Regex.Matches(header ?? string.Empty, "(\\w+)=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => Uri.UnescapeDataString(m.Groups[2].Value));
            string token, consumer, signature;
            values.TryGetValue("oauth_token", out token);
            values.TryGetValue("oauth_consumer_key", out consumer);
            values.TryGetValue("oauth_signature", out signature);
            // The token check differs from NetSuite, which signs a base string with HMAC-SHA256
            // and checks nonce, timestamp and realm. Here the token and consumer key must match a
            // stored token, and the signature must equal the two percent-encoded secrets joined by
            // "&". No nonce, timestamp or realm is read, so the account in the realm is never
            // compared with AccountId.
            var match = _tokens.FirstOrDefault(t => t.TokenId == token && t.ConsumerKey == consumer
                && signature == Uri.EscapeDataString(t.ConsumerSecret) + "&" + Uri.EscapeDataString(t.TokenSecret));
            if (match == null || !header.StartsWith("OAuth ", StringComparison.Ordinal))
                throw new NetSuiteFault("INVALID_LOGIN_ATTEMPT", "Invalid login attempt.");
            return _users.First(u => string.Equals(u.Email, match.Email, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Records

        private WriteResponse add(Record record)
        {
            var missing = missingFields(record);
            if (missing != null) return new WriteResponse { status = error("USER_ERROR", "Please enter value(s) for: " + missing) };
            var id = store(record, null);
            return new WriteResponse { status = ok(), baseRef = refOf(record, id) };
        }

        private WriteResponse update(Record record)
        {
            var id = (string)get(record, "internalId");
            Record stored;
            if (id == null || !_records.TryGetValue(keyOf(record, id), out stored))
                return new WriteResponse { status = error("RCRD_DSNT_EXIST", "That record does not exist.") };
            merge(stored, record);
            return new WriteResponse { status = ok(), baseRef = refOf(stored, id) };
        }

        private WriteResponse delete(BaseRef baseRef)
        {
            var key = keyOf(baseRef);
            if (key == null || !_records.Remove(key))
                return new WriteResponse { status = error("RCRD_DSNT_EXIST", "That record does not exist.") };
            return new WriteResponse { status = ok(), baseRef = baseRef };
        }

        private ReadResponse get(BaseRef baseRef)
        {
            Record record = null;
            var customization = baseRef as CustomizationRef;
            if (customization != null)
                _customizations.TryGetValue(customization.type + ":" + customization.internalId, out record);
            else if (keyOf(baseRef) != null)
                _records.TryGetValue(keyOf(baseRef), out record);
            return record == null
                ? new ReadResponse { status = error("RCRD_DSNT_EXIST", "That record does not exist.") }
                : new ReadResponse { status = ok(), record = record };
        }

        /// <summary>Keeps the record under the given id, or a new one (as every add gets).</summary>
        private string store(Record record, string id)
        {
            id = string.IsNullOrEmpty(id) ? (_nextId++).ToString() : id;
            set(record, "internalId", id);
            _records[keyOf(record, id)] = record;
            return id;
        }

        /// <summary>Transactions need a customer, custom records a type, items an item id.</summary>
        private static string missingFields(Record record)
        {
            // These three rules are the only mandatory-field checks made on add. NetSuite enforces
            // every field the record type or form marks as required, so records that NetSuite
            // would refuse are stored here.
            if (record.GetType().GetProperty("entity") != null && !(record is WorkOrder) && get(record, "entity") == null) return "Customer";
            if (record is CustomRecord && ((CustomRecord)record).recType?.internalId == null) return "Custom Record Type";
            if (record.GetType().Namespace == typeof(Record).Namespace && record.GetType().GetProperty("itemId") != null && string.IsNullOrEmpty((string)get(record, "itemId"))) return "Item Name/Number";
            return null;
        }

        /// <summary>
        /// Sets the fields the request carries: references and texts that are present, values whose
        /// Specified flag is set, custom fields one by one (a select without value clears one) and
        /// line lists as a whole.
        /// </summary>
        private static void merge(Record stored, Record changes)
        {
            foreach (var property in changes.GetType().GetProperties())
            {
                if (property.Name.EndsWith("Specified") || property.Name == "internalId") continue;
                var value = property.GetValue(changes, null);
                var specified = changes.GetType().GetProperty(property.Name + "Specified");
                if (specified != null)
                {
                    if ((bool)specified.GetValue(changes, null))
                    {
                        property.SetValue(stored, value, null);
                        specified.SetValue(stored, true, null);
                    }
                }
                else if (property.Name == "customFieldList" && value != null)
                {
                    var fields = ((CustomFieldRef[])property.GetValue(stored, null) ?? new CustomFieldRef[0]).ToList();
                    foreach (var field in (CustomFieldRef[])value)
                    {
                        fields.RemoveAll(f => sameField(f, field));
                        if (!(field is SelectCustomFieldRef && ((SelectCustomFieldRef)field).value == null)) fields.Add(field);
                    }
                    property.SetValue(stored, fields.ToArray(), null);
                }
                else if (value != null)
                {
                    property.SetValue(stored, value, null);
                }
            }
        }

        private static bool sameField(CustomFieldRef a, CustomFieldRef b) =>
            string.Equals(a.scriptId ?? a.internalId, b.scriptId ?? b.internalId, StringComparison.OrdinalIgnoreCase);

        private static string typeName(Type type) => char.ToLowerInvariant(type.Name[0]) + type.Name.Substring(1);

        private static string keyOf(Record record, string id) =>
            record is CustomRecord ? "customRecord/" + ((CustomRecord)record).recType.internalId + ":" + id : typeName(record.GetType()) + ":" + id;

        private static string keyOf(BaseRef baseRef)
        {
            var recordRef = baseRef as RecordRef;
            if (recordRef != null && recordRef.typeSpecified) return recordRef.type + ":" + recordRef.internalId;
            var customRef = baseRef as CustomRecordRef;
            if (customRef != null) return "customRecord/" + customRef.typeId + ":" + customRef.internalId;
            return null;
        }

        private static BaseRef refOf(Record record, string id)
        {
            var custom = record as CustomRecord;
            if (custom != null) return new CustomRecordRef { internalId = id, typeId = custom.recType.internalId };
            return new RecordRef { internalId = id, type = (RecordType)Enum.Parse(typeof(RecordType), record.GetType().Name, true), typeSpecified = true };
        }

        private static object get(object target, string property) => target.GetType().GetProperty(property)?.GetValue(target, null);

        private static void set(object target, string property, object value) => target.GetType().GetProperty(property)?.SetValue(target, value, null);

        #endregion

        #region Customizations

        private static string customizationTypeOf(Record customization) => typeName(customization.GetType());

        private GetCustomizationIdResult getCustomizationId(CustomizationType type, bool includeInactives)
        {
            var refs = _customizations.Where(c => c.Key.StartsWith(type.getCustomizationType + ":"))
                .Select(c => c.Value)
                .Where(c => includeInactives || !(get(c, "isInactive") as bool? ?? false))
                .Select(c => new CustomizationRef
                {
                    internalId = (string)get(c, "internalId"),
                    scriptId = (string)get(c, "scriptId"),
                    name = (string)(get(c, "recordName") ?? get(c, "name") ?? get(c, "label")),
                    type = (RecordType)Enum.Parse(typeof(RecordType), customizationTypeOf(c)),
                    typeSpecified = true
                }).ToArray();
            return new GetCustomizationIdResult { status = ok(), totalRecords = refs.Length, customizationRefList = refs };
        }

        #endregion

        #region Search

        private SearchResult search(SearchRecord search, SearchPreferences preferences)
        {
            var pageSize = preferences != null && preferences.pageSizeSpecified ? preferences.pageSize : 1000;
            List<object> hits;
            if (search is CustomRecordSearchBasic) hits = searchCustom((CustomRecordSearchBasic)search);
            else if (search is EmployeeSearchBasic) hits = records<Employee>().Where(e => matches(e.customFieldList, ((EmployeeSearchBasic)search).customFieldList)).Cast<object>().ToList();
            else if (search is ItemSearchBasic) hits = items().Where(i => matches(i, (ItemSearchBasic)search)).Cast<object>().ToList();
            else if (search is ItemSearchAdvanced) hits = searchItemRows((ItemSearchAdvanced)search);
            else if (search is ManufacturingRoutingSearchBasic) hits = searchRoutings((ManufacturingRoutingSearchBasic)search);
            else if (search is TransactionSearchAdvanced) hits = searchCreatedFrom((TransactionSearchAdvanced)search);
            else return new SearchResult { status = error("INVALID_SEARCH", search.GetType().Name + " is not supported.") };
            if (hits == null) return new SearchResult { status = error("INVALID_SEARCH", "That saved search does not exist.") };

            var paged = new PagedSearch { Id = Guid.NewGuid().ToString("N"), Hits = hits, PageSize = pageSize };
            _searches[paged.Id] = paged;
            return page(paged, 1);
        }

        private SearchResult searchMore(string searchId, int pageIndex)
        {
            PagedSearch paged;
            // Stored searches are never dropped from _searches, so a search id stays valid for as
            // long as the account object lives. NetSuite search ids expire after a while.
            if (searchId == null || !_searches.TryGetValue(searchId, out paged))
                return new SearchResult { status = error("INVALID_SEARCH_MORE", "The search has expired.") };
            return page(paged, pageIndex);
        }

        private static SearchResult page(PagedSearch paged, int pageIndex)
        {
            var totalPages = Math.Max(1, (paged.Hits.Count + paged.PageSize - 1) / paged.PageSize);
            if (pageIndex < 1 || pageIndex > totalPages)
                return new SearchResult { status = error("INVALID_PAGE_INDEX", "Page " + pageIndex + " is out of range.") };
            var hits = paged.Hits.Skip((pageIndex - 1) * paged.PageSize).Take(paged.PageSize).ToList();
            return new SearchResult
            {
                status = ok(),
                searchId = paged.Id,
                totalRecords = paged.Hits.Count,
                pageSize = paged.PageSize,
                totalPages = totalPages,
                pageIndex = pageIndex,
                recordList = hits.OfType<Record>().ToArray(),
                searchRowList = hits.OfType<SearchRow>().ToArray()
            };
        }

        private IEnumerable<T> records<T>() => _records.Values.OfType<T>();

        private IEnumerable<Record> items() => _records.Values.Where(r => r.GetType().GetProperty("itemId") != null);

        private List<object> searchCustom(CustomRecordSearchBasic search) =>
            records<CustomRecord>().Where(r => r.recType.internalId == search.recType?.internalId && matches(r.customFieldList, search.customFieldList)).Cast<object>().ToList();

        private static bool matches(CustomFieldRef[] fields, SearchCustomField[] criteria)
        {
            foreach (var criterion in criteria ?? new SearchCustomField[0])
            {
                var field = (fields ?? new CustomFieldRef[0]).FirstOrDefault(f => string.Equals(f.scriptId ?? f.internalId, criterion.scriptId ?? criterion.internalId, StringComparison.OrdinalIgnoreCase));
                var text = criterion as SearchStringCustomField;
                var check = criterion as SearchBooleanCustomField;
                if (text != null && !matches((field as StringCustomFieldRef)?.value, text.@operator, text.searchValue)) return false;
                if (check != null && ((field as BooleanCustomFieldRef)?.value ?? false) != check.searchValue) return false;
            }
            return true;
        }

        private static bool matches(string value, SearchStringFieldOperator op, string searchValue)
        {
            value = value ?? string.Empty;
            switch (op)
            {
                case SearchStringFieldOperator.@is: return string.Equals(value, searchValue, StringComparison.OrdinalIgnoreCase);
                case SearchStringFieldOperator.startsWith: return value.StartsWith(searchValue, StringComparison.OrdinalIgnoreCase);
                case SearchStringFieldOperator.contains: return value.IndexOf(searchValue, StringComparison.OrdinalIgnoreCase) >= 0;
                case SearchStringFieldOperator.isNot: return !string.Equals(value, searchValue, StringComparison.OrdinalIgnoreCase);
                case SearchStringFieldOperator.empty: return value.Length == 0;
                case SearchStringFieldOperator.notEmpty: return value.Length > 0;
                // Only six string operators are handled. Operators that NetSuite supports, such as
                // doesNotContain or doesNotStartWith, fall through to this fault.
                default: throw new NetSuiteFault("INVALID_SEARCH_OPERATOR", op.ToString());
            }
        }

        private static bool matches(SearchStringField field, object value) =>
            field == null || matches(value as string, field.@operator, field.searchValue);

        private static bool matches(SearchMultiSelectField field, string value, Func<RecordRef, string> key) =>
            field == null || (field.searchValue ?? new RecordRef[0]).Any(r => key(r) == value) == (field.@operator == SearchMultiSelectFieldOperator.anyOf);

        private static bool matches(Record item, ItemSearchBasic basic)
        {
            if (basic == null) return true;
            var type = "_" + typeName(item.GetType());
            // Only displayName, itemId, salesDescription, internalId, externalId and type are
            // tested. Any other criterion set in the ItemSearchBasic is ignored here, whereas
            // NetSuite applies it.
            return matches(basic.displayName, get(item, "displayName"))
                && matches(basic.itemId, get(item, "itemId"))
                && matches(basic.salesDescription, get(item, "salesDescription"))
                && matches(basic.internalId, (string)get(item, "internalId"), r => r.internalId)
                && matches(basic.externalId, (string)get(item, "externalId"), r => r.externalId)
                && (basic.type == null || basic.type.searchValue.Contains(type) == (basic.type.@operator == SearchEnumMultiSelectFieldOperator.anyOf));
        }

        /// <summary>
        /// Rows with the requested columns; a saved search gives the standard item columns.
        /// </summary>
        private List<object> searchItemRows(ItemSearchAdvanced search)
        {
            var columns = search.columns?.basic;
            if (search.savedSearchScriptId != null)
            {
                if (!_savedItemSearches.Contains(search.savedSearchScriptId)) return null;
                columns = new ItemSearchRowBasic { displayName = new SearchColumnStringField[1], itemId = new SearchColumnStringField[1], type = new SearchColumnEnumSelectField[1],
                    salesDescription = new SearchColumnStringField[1], purchaseDescription = new SearchColumnStringField[1], internalId = new SearchColumnSelectField[1] };
            }
            columns = columns ?? new ItemSearchRowBasic();
            return items().Where(i => matches(i, search.criteria?.basic))
                .Select(i => (object)new ItemSearchRow
                {
                    basic = new ItemSearchRowBasic
                    {
                        displayName = column(columns.displayName, (string)get(i, "displayName")),
                        itemId = column(columns.itemId, (string)get(i, "itemId")),
                        salesDescription = column(columns.salesDescription, (string)get(i, "salesDescription")),
                        purchaseDescription = column(columns.purchaseDescription, (string)get(i, "purchaseDescription")),
                        type = columns.type == null ? null : new[] { new SearchColumnEnumSelectField { searchValue = "_" + typeName(i.GetType()) } },
                        internalId = columns.internalId == null ? null : new[] { new SearchColumnSelectField { searchValue = new RecordRef { internalId = (string)get(i, "internalId") } } }
                    }
                }).ToList();
        }

        private static SearchColumnStringField[] column(SearchColumnStringField[] requested, string value) =>
            requested == null || value == null ? null : new[] { new SearchColumnStringField { searchValue = value } };

        private List<object> searchRoutings(ManufacturingRoutingSearchBasic search) =>
            records<ManufacturingRouting>()
                .Where(r => matches(search.item, r.item?.internalId, x => x.internalId) && matches(search.name, r.name))
                .Cast<object>().ToList();

        /// <summary>
        /// Transactions created from a record, the join naming that record's id and type.
        /// </summary>
        private List<object> searchCreatedFrom(TransactionSearchAdvanced search)
        {
            // Every transaction criterion except the createdFromJoin's internalId and recordType
            // is ignored. Each row carries only the internalId column, whatever columns the search
            // asks for, unlike NetSuite, which honours both the criteria and the requested
            // columns.
            var join = search.criteria?.createdFromJoin;
            return _records.Values
                .Where(r => get(r, "createdFrom") is RecordRef)
                .Where(r =>
                {
                    var source = (RecordRef)get(r, "createdFrom");
                    var sourceRecord = _records.Values.FirstOrDefault(s => (string)get(s, "internalId") == source.internalId);
                    return join == null || (matches(join.internalId, source.internalId, x => x.internalId)
                        && matches(join.recordType, sourceRecord == null ? null : typeName(sourceRecord.GetType())));
                })
                .Select(r => (object)new TransactionSearchRow
                {
                    basic = new TransactionSearchRowBasic { internalId = new[] { new SearchColumnSelectField { searchValue = new RecordRef { internalId = (string)get(r, "internalId") } } } }
                }).ToList();
        }

        #endregion

        private static Status ok() => new Status { isSuccess = true };

        private static Status error(string code, string message) =>
            new Status { isSuccess = false, statusDetail = new[] { new StatusDetail { code = code, message = message, type = StatusDetailType.ERROR } } };

        private sealed class User
        {
            public string Email;
            public string Password;
            public WsRole[] Roles;
        }

        private sealed class Token
        {
            public string Email, ConsumerKey, ConsumerSecret, TokenId, TokenSecret;
        }

        private sealed class PagedSearch
        {
            public string Id;
            public List<object> Hits;
            public int PageSize;
        }
    }
}
