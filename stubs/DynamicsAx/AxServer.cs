// Stands for a Dynamics AX 7 / Dynamics 365 server: the OData data service under /data (its
// $metadata and the entity sets it describes) and the custom service operations under
// /api/services, answered on a loopback port from entities kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DynamicsAx
{
    public sealed class AxServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _metadata;
        private readonly Dictionary<string, EntitySet> _sets;
        private readonly Thread _thread;
        private long _nextRecId = 5637144576;

        /// <summary>
        /// Serves the CSDL document given: every entity set of its containers holds records of its
        /// entity type, keyed by the type's key properties.
        /// </summary>
        public AxServer(string csdl)
        {
            _metadata = csdl;
            _sets = EntitySet.FromCsdl(XDocument.Parse(csdl)).ToDictionary(s => s.Name, StringComparer.OrdinalIgnoreCase);

            var port = FreePort();
            BaseUri = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(BaseUri.AbsoluteUri);
            _listener.Start();
            _thread = new Thread(serve) { IsBackground = true, Name = "DynamicsAx" };
            _thread.Start();
        }

        public Uri BaseUri { get; }

        public Uri DataUri => new Uri(BaseUri, "data");

        /// <summary>
        /// The table number of the configuration dimension table in this installation.
        /// </summary>
        public int ConfigDimensionTableId { get; set; } = 3263;

        /// <summary>
        /// The records of a set, for looking at what the client stored.
        /// </summary>
        public IReadOnlyList<JObject> Records(string entitySet) => _sets[entitySet].Records;

        public void Add(string entitySet, JObject record) => _sets[entitySet].Insert(record, ref _nextRecId);

        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private void serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    handle(context);
                }
                catch (AxException ex)
                {
                    reply(context, ex.Status, new JObject { ["error"] = new JObject { ["code"] = ex.Status.ToString(), ["message"] = ex.Message } }.ToString());
                }
                catch (Exception ex)
                {
                    reply(context, 500, new JObject { ["error"] = new JObject { ["code"] = "500", ["message"] = ex.Message } }.ToString());
                }
            }
        }

        /// <summary>
        /// No Authorization header is checked here, unlike Dynamics 365, which requires an Azure AD
        /// bearer token on requests.
        /// </summary>
        private void handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimEnd('/');
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            lock (_sets)
            {
                if (path == "/data/$metadata")
                {
                    reply(context, 200, _metadata, "application/xml");
                    return;
                }

                if (path.StartsWith("/api/services/", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the last path segment is used, so the service group and service names
                    // are ignored. Dynamics 365 routes custom services by
                    // /api/services/group/service/operation.
                    var operation = path.Substring(path.LastIndexOf('/') + 1);
                    var result = ServiceOperations.Invoke(operation, string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body), this);
                    reply(context, 200, result == null ? string.Empty : JsonConvert.SerializeObject(result));
                    return;
                }

                if (!path.StartsWith("/data/", StringComparison.OrdinalIgnoreCase))
                    throw new AxException(404, "No such resource: " + path);

                var segment = path.Substring(6);
                var open = segment.IndexOf('(');
                var set = lookup(open < 0 ? segment : segment.Substring(0, open));
                var key = open < 0 ? null : set.ParseKey(segment.Substring(open + 1, segment.Length - open - 2));

                switch (request.HttpMethod)
                {
                    case "GET" when key == null:
                        var records = set.Query(request.QueryString["$filter"]);
                        // Only $filter and $top are read here. Other query options such as
                        // $select, $skip and $orderby are ignored, while the Dynamics 365 OData
                        // service applies them.
                        if (int.TryParse(request.QueryString["$top"], out var top))
                            records = records.Take(top);
                        reply(context, 200, new JObject { ["value"] = new JArray(records) }.ToString(Formatting.None));
                        break;
                    case "GET":
                        reply(context, 200, set.Find(key).ToString(Formatting.None));
                        break;
                    case "POST":
                        reply(context, 201, set.Insert(JObject.Parse(body), ref _nextRecId).ToString(Formatting.None));
                        break;
                    case "PATCH":
                    case "MERGE":
                        set.Find(key).Merge(JObject.Parse(body));
                        reply(context, 204, null);
                        break;
                    case "PUT":
                        var existing = set.Find(key);
                        existing.RemoveAll();
                        existing.Merge(JObject.Parse(body));
                        reply(context, 204, null);
                        break;
                    case "DELETE":
                        set.Delete(key);
                        reply(context, 204, null);
                        break;
                    default:
                        throw new AxException(405, "Method not allowed: " + request.HttpMethod);
                }
            }
        }

        internal EntitySet lookup(string name)
        {
            return _sets.TryGetValue(name, out var set) ? set : throw new AxException(404, $"Resource not found for the segment '{name}'.");
        }

        private static void reply(HttpListenerContext context, int status, string body, string contentType = "application/json")
        {
            context.Response.StatusCode = status;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = contentType + "; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }

    internal sealed class AxException : Exception
    {
        public AxException(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; }
    }
}
