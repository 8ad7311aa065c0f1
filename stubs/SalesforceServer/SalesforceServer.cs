// Stands for Salesforce's OAuth and REST endpoints: an HttpListener on 127.0.0.1 (port chosen at
// run time) that signs a user in and answers sobjects, query, search, describe, limits and the
// identity URLs from the records of an in-memory Org.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SalesforceServer
{
    /// <summary>
    /// Answers HTTP on a loopback port picked at construction, with a background thread handing
    /// each request to the thread pool. route signs users in by the password grant and checks the
    /// bearer token on every other path. It then serves identity, limits, query pages, search and
    /// sobject calls from Org, keeping each query's results in a cursor map until their last page
    /// is read.
    /// </summary>
    public class SalesforceServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>(); // access token -> user id
        private readonly ConcurrentDictionary<string, List<JObject>> _cursors = new ConcurrentDictionary<string, List<JObject>>();
        private int _apiCalls;

        public const int DailyApiRequestLimit = 15000;

        /// <param name="org">The org to serve; the default schema when null.</param>
        /// <param name="pageSize">Records per query page; later pages come through nextRecordsUrl.</param>
        public SalesforceServer(Org org = null, int pageSize = 2000)
        {
            Org = org ?? Org.CreateDefault();
            PageSize = pageSize;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            new Thread(accept) { IsBackground = true, Name = "SalesforceServer" }.Start();
        }

        public Org Org { get; }
        public int PageSize { get; }
        public string BaseUrl { get; }
        public string TokenUrl => BaseUrl + "/services/oauth2/token";

        /// <summary>The connected app allowed to sign in.</summary>
        public string ClientId { get; set; } = "renlerio-configurator";
        public string ClientSecret { get; set; } = "app-secret";

        /// <summary>Adds a user who may sign in with password plus security token.</summary>
        public string AddUser(string username, string password, string securityToken, string timeZone = "America/Chicago")
        {
            var id = Org.Insert("User", new JObject { ["Username"] = username, ["Name"] = username.Split('@')[0], ["Email"] = username, ["TimeZoneSidKey"] = timeZone, ["LocaleSidKey"] = "en_US", ["LanguageLocaleKey"] = "en_US" });
            _passwords[username] = password + securityToken;
            Org.Insert("UserLogin", new JObject { ["UserId"] = id, ["IsFrozen"] = false });
            return id;
        }

        private readonly ConcurrentDictionary<string, string> _passwords = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Gives out an access token for a user, as a web sign-in elsewhere would.</summary>
        public string IssueToken(string userId)
        {
            var token = Org.OrgId + "!" + Guid.NewGuid().ToString("N");
            _tokens[token] = userId;
            return token;
        }

        private void accept()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => handle(ctx));
            }
        }

        private void handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                var answer = route(ctx.Request);
                res.StatusCode = answer.Item1;
                if (answer.Item2 != null) write(res, answer.Item2.ToString(Formatting.None));
            }
            catch (ApiError e)
            {
                res.StatusCode = e.Status;
                write(res, e.Code == "invalid_grant" || e.Code == "invalid_client"
                    ? new JObject { ["error"] = e.Code, ["error_description"] = e.Message }.ToString(Formatting.None)
                    : new JArray(new JObject { ["message"] = e.Message, ["errorCode"] = e.Code }).ToString(Formatting.None));
            }
            catch (Exception e)
            {
                res.StatusCode = 500;
                write(res, new JArray(new JObject { ["message"] = e.Message, ["errorCode"] = "UNKNOWN_EXCEPTION" }).ToString(Formatting.None));
            }
            finally
            {
                res.Close();
            }
        }

        private static void write(HttpListenerResponse res, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            res.ContentType = "application/json;charset=UTF-8";
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private Tuple<int, JToken> route(HttpListenerRequest req)
        {
            var path = req.Url.AbsolutePath.TrimEnd('/');
            string body;
            using (var reader = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8)) body = reader.ReadToEnd();

            // Only the password grant is accepted here. Real Salesforce also offers other OAuth
            // flows, such as refresh token and JWT bearer, which give unsupported_grant_type in
            // this stub.
            if (path == "/services/oauth2/token" && req.HttpMethod == "POST") return ok(token(HttpUtility.ParseQueryString(body)));

            var userId = authorize(req);
            Interlocked.Increment(ref _apiCalls);
            if (path == "/services/oauth2/userinfo") return ok(identity(userId, true));
            var id = Regex.Match(path, @"^/id/(?<org>\w+)/(?<user>\w+)$");
            if (id.Success)
            {
                if (id.Groups["user"].Value != userId) throw new ApiError(403, "FORBIDDEN", "Bad_Id");
                return ok(identity(userId, false));
            }

            var m = Regex.Match(path, @"^/services/data/(?<v>v\d+\.\d+)/(?<rest>.*)$");
            if (!m.Success) throw new ApiError(404, "NOT_FOUND", "The requested resource does not exist");
            var v = m.Groups["v"].Value;
            var parts = m.Groups["rest"].Value.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var q = req.QueryString["q"];
            var method = req.HttpMethod;

            switch (parts.FirstOrDefault())
            {
                case "limits":
                    // Max is fixed here, and Remaining only falls with each authorized call since
                    // start and never resets. A real org's allowance depends on its edition and
                    // recovers over a rolling day.
                    return ok(new JObject { ["DailyApiRequests"] = new JObject { ["Max"] = DailyApiRequestLimit, ["Remaining"] = DailyApiRequestLimit - _apiCalls } });
                case "query":
                    if (parts.Length == 2) return ok(page(v, parts[1]));
                    return ok(query(v, q));
                case "search":
                    return ok(new JObject { ["searchRecords"] = new JArray(Sosl.Run(Org, q).Select(hit => withAttributes(v, hit.Item1, hit.Item2))) });
                case "sobjects":
                    return sobjects(v, method, parts.Skip(1).ToArray(), body);
            }
            throw new ApiError(404, "NOT_FOUND", "The requested resource does not exist");
        }

        private static Tuple<int, JToken> ok(JToken body) => Tuple.Create(200, body);

        private string authorize(HttpListenerRequest req)
        {
            var header = req.Headers["Authorization"] ?? "";
            string userId;
            // Tokens issued here never expire and are never revoked, unlike Salesforce sessions,
            // which time out.
            if (!header.StartsWith("Bearer ") || !_tokens.TryGetValue(header.Substring(7), out userId))
                throw new ApiError(401, "INVALID_SESSION_ID", "Session expired or invalid");
            return userId;
        }

        private JObject token(NameValueCollection form)
        {
            if (form["grant_type"] != "password") throw new ApiError(400, "unsupported_grant_type", "grant type not supported");
            if (form["client_id"] != ClientId || form["client_secret"] != ClientSecret) throw new ApiError(400, "invalid_client", "invalid client credentials");
            string expected;
            if (form["username"] == null || !_passwords.TryGetValue(form["username"], out expected) || expected != form["password"])
                throw new ApiError(400, "invalid_grant", "authentication failure");
            var user = Org.Records("User").First(u => string.Equals((string)u["Username"], form["username"], StringComparison.OrdinalIgnoreCase));
            var userId = (string)user["Id"];
            // The signature here is random bytes, not Salesforce's HMAC-SHA256 of id and issued_at
            // keyed with the client secret, so it cannot be verified.
            return new JObject
            {
                ["access_token"] = IssueToken(userId),
                ["instance_url"] = BaseUrl,
                ["id"] = BaseUrl + "/id/" + Org.OrgId + "/" + userId,
                ["token_type"] = "Bearer",
                ["issued_at"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(),
                ["signature"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray())
            };
        }

        private JObject identity(string userId, bool openIdShape)
        {
            var user = Org.Find("User", userId);
            var idUrl = BaseUrl + "/id/" + Org.OrgId + "/" + userId;
            var urls = new JObject { ["rest"] = BaseUrl + "/services/data/v{version}/", ["sobjects"] = BaseUrl + "/services/data/v{version}/sobjects/", ["query"] = BaseUrl + "/services/data/v{version}/query/" };
            var info = new JObject
            {
                ["user_id"] = userId,
                ["organization_id"] = Org.OrgId,
                ["username"] = user["Username"],
                ["display_name"] = user["Name"],
                ["email"] = user["Email"],
                ["timezone"] = user["TimeZoneSidKey"],
                ["locale"] = user["LocaleSidKey"],
                ["language"] = user["LanguageLocaleKey"],
                ["urls"] = urls
            };
            info[openIdShape ? "sub" : "id"] = idUrl;
            return info;
        }

        private JObject query(string v, string soql)
        {
            var q = SoqlQuery.Parse(soql);
            var rows = q.Run(Org);
            if (q.Count) return new JObject { ["totalSize"] = rows.Count, ["done"] = true, ["records"] = new JArray() };
            var type = Org.Type(q.From);
            var all = rows.Select(r => withAttributes(v, type, r)).ToList();
            var cursor = Guid.NewGuid().ToString("N").Substring(0, 15);
            _cursors[cursor] = all;
            return pageOf(v, cursor, all, 0);
        }

        private JObject page(string v, string cursorAndOffset)
        {
            var i = cursorAndOffset.LastIndexOf('-');
            List<JObject> all;
            int offset;
            if (i < 0 || !_cursors.TryGetValue(cursorAndOffset.Substring(0, i), out all) || !int.TryParse(cursorAndOffset.Substring(i + 1), out offset))
                throw new ApiError(400, "INVALID_QUERY_LOCATOR", "invalid query locator");
            return pageOf(v, cursorAndOffset.Substring(0, i), all, offset);
        }

        private JObject pageOf(string v, string cursor, List<JObject> all, int offset)
        {
            var done = offset + PageSize >= all.Count;
            var result = new JObject { ["totalSize"] = all.Count, ["done"] = done, ["records"] = new JArray(all.Skip(offset).Take(PageSize)) };
            if (done) _cursors.TryRemove(cursor, out all);
            else result["nextRecordsUrl"] = "/services/data/" + v + "/query/" + cursor + "-" + (offset + PageSize);
            return result;
        }

        private JObject withAttributes(string v, SObjectType type, JObject record)
        {
            var result = new JObject { ["attributes"] = new JObject { ["type"] = type.Name, ["url"] = "/services/data/" + v + "/sobjects/" + type.Name + "/" + record["Id"] } };
            foreach (var p in record.Properties()) result[p.Name] = p.Value;
            return result;
        }

        private Tuple<int, JToken> sobjects(string v, string method, string[] parts, string body)
        {
            if (parts.Length == 0)
                return ok(new JObject { ["encoding"] = "UTF-8", ["maxBatchSize"] = 200, ["sobjects"] = new JArray(Org.Types.Select(t => describe(t, false))) });
            var type = Org.Type(parts[0]);
            // recentItems here is the last 25 entries of the type's record list, not the records
            // the user recently viewed as in Salesforce.
            if (parts.Length == 1 && method == "GET")
                return ok(new JObject { ["objectDescribe"] = describe(type, false), ["recentItems"] = new JArray(Org.Records(type.Name).AsEnumerable().Reverse().Take(25).Select(r => withAttributes(v, type, r))) });
            if (parts.Length == 1 && method == "POST")
            {
                var newId = Org.Insert(type.Name, JObject.Parse(body));
                return Tuple.Create(201, (JToken)new JObject { ["id"] = newId, ["success"] = true, ["errors"] = new JArray() });
            }
            if (parts.Length == 2 && parts[1] == "describe") return ok(describe(type, true));
            if (parts.Length == 2)
            {
                switch (method)
                {
                    case "GET":
                        return ok(withAttributes(v, type, Org.Find(type.Name, parts[1])));
                    case "PATCH":
                        var fields = JObject.Parse(body);
                        if (fields["Id"] != null) throw new ApiError(400, "INVALID_FIELD_FOR_INSERT_UPDATE", "Unable to create/update fields: Id. Please check the security settings of this field.");
                        Org.Update(type.Name, parts[1], fields);
                        return Tuple.Create(204, (JToken)null);
                    case "DELETE":
                        Org.Delete(type.Name, parts[1]);
                        return Tuple.Create(204, (JToken)null);
                }
            }
            if (parts.Length == 3 && method == "GET")
            {
                Org.Find(type.Name, parts[1]);
                var rel = type.Children.FirstOrDefault(c => string.Equals(c.Name, parts[2], StringComparison.OrdinalIgnoreCase));
                if (rel == null) throw new ApiError(404, "NOT_FOUND", "The requested resource does not exist");
                var child = Org.Type(rel.ChildObject);
                var rows = Org.Records(child.Name).Where(r => (string)r[rel.Field] == parts[1]).Select(r => withAttributes(v, child, r)).ToList();
                var cursor = Guid.NewGuid().ToString("N").Substring(0, 15);
                _cursors[cursor] = rows;
                return ok(pageOf(v, cursor, rows, 0));
            }
            throw new ApiError(405, "METHOD_NOT_ALLOWED", "HTTP Method '" + method + "' not allowed.");
        }

        private static JObject describe(SObjectType type, bool withFields)
        {
            // Every object is reported createable, updateable and queryable here whatever the
            // user's permissions, unlike a real describe.
            var d = new JObject { ["name"] = type.Name, ["label"] = type.Name.Replace("Renlerio__", "").Replace("__c", ""), ["keyPrefix"] = type.KeyPrefix, ["custom"] = type.Custom, ["createable"] = true, ["updateable"] = true, ["queryable"] = true };
            if (withFields)
            {
                d["fields"] = new JArray(type.Fields.Select(f => new JObject { ["name"] = f.Name, ["type"] = f.Type, ["createable"] = f.Createable, ["updateable"] = f.Updateable, ["nillable"] = f.Name != "Id" }));
                d["childRelationships"] = new JArray(type.Children.Select(c => new JObject { ["relationshipName"] = c.Name, ["childSObject"] = c.ChildObject, ["field"] = c.Field, ["cascadeDelete"] = c.CascadeDelete }));
            }
            return d;
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }
    }
}
