// Stands for a Microsoft Dynamics NAV / Business Central service tier's SOAP web services on loopback:
// http://127.0.0.1:{port}/{instance}/WS/{company}/Page/{name} and .../Codeunit/{name} serve their WSDL on GET
// and answer SOAP 1.1 calls on POST from records kept in memory; .../WS/SystemService lists the companies.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Renlerio.Stubs.NavServer
{
    /// <summary>One company's data: page records and what the Renlerio codeunits keep.</summary>
    public sealed class NavCompany
    {
        private readonly ConcurrentDictionary<string, NavPageStore> _pages = new ConcurrentDictionary<string, NavPageStore>(StringComparer.OrdinalIgnoreCase);
        internal NavCompany(NavServer server, string name) { Server = server; Name = name; }
        public NavServer Server { get; }
        public string Name { get; }
        /// <summary>Stored configuration XML by "type|id".</summary>
        public ConcurrentDictionary<string, string> Configurations { get; } = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, string> Settings { get; } = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<string> Reservations { get; } = new List<string>();
        public List<string> AfterSaveLog { get; } = new List<string>();

        /// <summary>The records of a published page; unknown names fail as NAV's "service not found".</summary>
        public NavPageStore Page(string name) => TryPage(name) ?? throw new NavFaultException($"The page web service {name} is not published.");

        internal NavPageStore TryPage(string name)
        {
            var def = Server.Pages.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            return def == null ? null : _pages.GetOrAdd(def.Name, _ => new NavPageStore(def));
        }
    }

    public sealed class NavServer : IDisposable
    {
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        const string Soap12Ns = "http://www.w3.org/2003/05/soap-envelope";
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<NavCompany> _companies = new List<NavCompany>();
        private Thread _loop;

        /// <summary>Starts listening on a free loopback port.</summary>
        public NavServer(string instance = "DynamicsNAV", params string[] companies)
        {
            Instance = instance;
            foreach (var c in companies.DefaultIfEmpty("CRONUS International Ltd.")) _companies.Add(new NavCompany(this, c));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start(); Port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            _loop = new Thread(listen) { IsBackground = true, Name = "NavServer" };
            _loop.Start();
        }

        public int Port { get; }
        public string Instance { get; }
        public string RootUrl => $"http://127.0.0.1:{Port}/{Instance}";
        public IReadOnlyList<NavCompany> Companies => _companies;
        public NavCompany Company(string name = null) => name == null ? _companies[0] : _companies.First(c => c.Name == name);
        public string CompanyUrl(string company = null) => RootUrl + "/WS/" + Uri.EscapeDataString(Company(company).Name);

        public List<NavPageDef> Pages { get; } = NavCatalog.Pages().ToList();
        public List<NavCodeunitDef> Codeunits { get; } = new List<NavCodeunitDef> { NavCodeunits.Integration() };
        /// <summary>NAV users and their permission sets (roles).</summary>
        public ConcurrentDictionary<string, string[]> Users { get; } = new ConcurrentDictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Full users the licence file allows.</summary>
        public int LicensedUsers { get; set; } = 5;
        /// <summary>Version of the Renlerio extension installed in the database.</summary>
        public string ExtensionVersion { get; set; } = "EXP8.31";
        /// <summary>The user calls run as when they carry no Basic credentials (Windows authentication).</summary>
        public string DefaultUserId { get; set; } = "NAVSERVER\\SERVICE";
        /// <summary>Every request line served, for tests and the example to show what went over the wire.</summary>
        public ConcurrentQueue<string> RequestLog { get; } = new ConcurrentQueue<string>();

        public void Dispose() { try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { } }

        private void listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => serve(ctx));
            }
        }

        private void serve(HttpListenerContext ctx)
        {
            var path = ctx.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            RequestLog.Enqueue(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery);
            try
            {
                // /{instance}/WS/SystemService  or  /{instance}/WS/{company}/{Page|Codeunit}/{name}
                if (path.Length < 3 || !eq(path[0], Instance) || !eq(path[1], "WS")) { reply(ctx, 404, "text/plain", "Not found"); return; }
                NavCompany company; NavPageStore page = null; NavCodeunitDef codeunit = null;
                if (path.Length == 3 && eq(path[2], "SystemService")) { company = _companies[0]; codeunit = NavCodeunits.SystemService(); }
                else
                {
                    company = path.Length == 5 ? _companies.FirstOrDefault(c => eq(c.Name, path[2])) : null;
                    // Service names are unique across object types in NAV's Web Service table, so the name alone finds it.
                    if (company != null && (eq(path[3], "Page") || eq(path[3], "Codeunit")))
                    {
                        page = company.TryPage(path[4]);
                        codeunit = page == null ? findCodeunit(path[4]) : null;
                    }
                    if (page == null && codeunit == null) { reply(ctx, 404, "text/plain", "The service is not published: " + ctx.Request.Url.AbsolutePath); return; }
                }
                var location = ctx.Request.Url.GetLeftPart(UriPartial.Path);
                // Any GET gets the WSDL here without credentials being asked for, whereas a NAV
                // service tier requires an authenticated user for WSDL requests as it does for
                // calls.
                if (ctx.Request.HttpMethod == "GET")
                {
                    var wsdl = page != null ? NavWsdl.ForPage(page.Def, location) : NavWsdl.ForCodeunit(codeunit, location);
                    reply(ctx, 200, "text/xml; charset=utf-8", wsdl.ToString(SaveOptions.DisableFormatting));
                    return;
                }
                XDocument request;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) request = XDocument.Parse(reader.ReadToEnd());
                if (request.Root.Name.NamespaceName == Soap12Ns)
                {
                    // A WS-Transfer Get of the metadata (what Mono's MetadataExchangeClient sends whatever its mode) gets the same WSDL.
                    var wsdl = page != null ? NavWsdl.ForPage(page.Def, location) : NavWsdl.ForCodeunit(codeunit, location);
                    reply(ctx, 200, "application/soap+xml; charset=utf-8", metadataResponse(request, wsdl));
                    return;
                }
                var call = request.Root.Element(XName.Get("Body", SoapNs)).Elements().First();
                // A page call is handed only the store and the SOAP element, not the calling user,
                // so this stub checks no permissions for page operations, unlike NAV, which checks
                // the user's permissions on the tables behind the page.
                var result = page != null ? NavSoap.Page(page, call) : NavSoap.Codeunit(codeunit, new NavCall(company, userOf(ctx.Request), new Dictionary<string, string>()), call);
                reply(ctx, 200, "text/xml; charset=utf-8", envelope(result));
            }
            catch (NavFaultException ex) { reply(ctx, 500, "text/xml; charset=utf-8", envelope(fault(ex.Message))); }
            catch (Exception ex) { reply(ctx, 500, "text/xml; charset=utf-8", envelope(fault(ex.GetType().Name + ": " + ex.Message))); }
        }

        private NavCodeunitDef findCodeunit(string name) { lock (Codeunits) return Codeunits.FirstOrDefault(c => eq(c.Name, name)); }

        /// <summary>
        /// This stub takes the user name from Basic credentials without checking the password, and
        /// falls back to DefaultUserId when the header is missing. A NAV service tier authenticates
        /// each request and answers 401 when credentials are missing or wrong.
        /// </summary>
        private string userOf(HttpListenerRequest request)
        {
            var auth = request.Headers["Authorization"];
            if (auth != null && auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6)));
                return pair.Substring(0, Math.Max(0, pair.IndexOf(':')));
            }
            return DefaultUserId;
        }

        private static string metadataResponse(XDocument request, XDocument wsdl)
        {
            XNamespace s = Soap12Ns, a = "http://www.w3.org/2005/08/addressing", mex = "http://schemas.xmlsoap.org/ws/2004/09/mex";
            var messageId = request.Root.Element(s + "Header")?.Element(a + "MessageID")?.Value;
            return new XElement(s + "Envelope", new XAttribute(XNamespace.Xmlns + "s", s), new XAttribute(XNamespace.Xmlns + "a", a),
                new XElement(s + "Header",
                    new XElement(a + "Action", new XAttribute(s + "mustUnderstand", "1"), "http://schemas.xmlsoap.org/ws/2004/09/transfer/GetResponse"),
                    messageId == null ? null : new XElement(a + "RelatesTo", messageId)),
                new XElement(s + "Body", new XElement(mex + "Metadata",
                    new XElement(mex + "MetadataSection", new XAttribute("Dialect", "http://schemas.xmlsoap.org/wsdl/"),
                        new XAttribute("Identifier", wsdl.Root.Attribute("targetNamespace").Value), wsdl.Root))))
                .ToString(SaveOptions.DisableFormatting);
        }

        private static XElement fault(string message) =>
            new XElement(XName.Get("Fault", SoapNs),
                new XElement("faultcode", new XAttribute(XNamespace.Xmlns + "a", "urn:microsoft-dynamics-schemas/error"), "a:Microsoft.Dynamics.Nav.Service.WebServices.ServiceBrokerException"),
                new XElement("faultstring", message),
                // A fault with a detail element is one of the body, so clients raise SoapException, not SoapHeaderException.
                new XElement("detail", new XElement(XName.Get("string", "http://schemas.microsoft.com/2003/10/Serialization/"), message)));

        private static string envelope(XElement body) =>
            new XElement(XName.Get("Envelope", SoapNs), new XAttribute(XNamespace.Xmlns + "Soap", SoapNs), new XElement(XName.Get("Body", SoapNs), body))
                .ToString(SaveOptions.DisableFormatting);

        private static void reply(HttpListenerContext ctx, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private static bool eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Turns SOAP calls into page and codeunit operations, and records into SOAP.</summary>
    internal static class NavSoap
    {
        public static XElement Page(NavPageStore page, XElement call)
        {
            var def = page.Def;
            XNamespace ns = NavWsdl.PageNamespace(def.Name);
            var op = call.Name.LocalName;
            string arg(string name) => call.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
            XElement result(params object[] content) => new XElement(ns + (op + "_Result"), content);
            XElement ret(object v) => result(new XElement(ns + "return_value", v is bool b ? (b ? "true" : "false") : v));
            switch (op)
            {
                case "Read":
                    var rec = page.Read(call.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value));
                    return result(rec == null ? null : write(ns, def, def.Name, rec));
                case "ReadByRecId":
                    var byId = page.Records.FirstOrDefault(r => recId(def, r) == arg("recId"));
                    return result(byId == null ? null : write(ns, def, def.Name, byId));
                case "ReadMultiple":
                    var filters = call.Elements().Where(e => e.Name.LocalName == "filter")
                        .Select(f => new KeyValuePair<string, string>(f.Elements().First(e => e.Name.LocalName == "Field").Value, f.Elements().First(e => e.Name.LocalName == "Criteria").Value)).ToList();
                    var rows = page.ReadMultiple(filters, arg("bookmarkKey"), int.Parse(arg("setSize") ?? "0"));
                    return result(new XElement(ns + "ReadMultiple_Result", rows.Select(r => write(ns, def, def.Name, r))));
                case "IsUpdated":
                    var current = page.ReadByKey(arg("Key"));
                    return ret(current == null || current.Key != arg("Key"));
                case "GetRecIdFromKey":
                    return ret(recId(def, page.ReadByKey(arg("Key")) ?? throw new NavFaultException("The record does not exist.")));
                case "Create":
                case "Update":
                    return result(write(ns, def, def.Name, save(page, op, call.Elements().First())));
                case "CreateMultiple":
                case "UpdateMultiple":
                    var saved = call.Elements().First().Elements().Select(e => save(page, op.Replace("Multiple", ""), e)).ToList();
                    return result(new XElement(ns + (def.Name + "_List"), saved.Select(r => write(ns, def, def.Name, r))));
                case "Delete":
                    return ret(page.Delete(arg("Key")));
                default:
                    if (op.StartsWith("Delete_") && def.Parts.Any(p => p.Key == op.Substring(7)))
                        return ret(page.DeleteLine(op.Substring(7), call.Elements().First().Value));
                    throw new NavFaultException($"Method {op} is not defined on page {def.Name}.");
            }
        }

        public static XElement Codeunit(NavCodeunitDef cu, NavCall ctx, XElement call)
        {
            XNamespace ns = cu.Namespace;
            var fn = cu.Function(call.Name.LocalName) ?? throw new NavFaultException($"Method {call.Name.LocalName} is not defined on codeunit {cu.Name}.");
            foreach (var p in fn.Parameters) ctx.Args[p.Name] = call.Elements().FirstOrDefault(e => e.Name.LocalName == p.Name)?.Value ?? "";
            var value = fn.Body(ctx);
            var result = new XElement(ns + (fn.Name + "_Result"));
            if (value is string[] many) result.Add(many.Select(v => new XElement(ns + "return_value", v)));
            else if (fn.ReturnType != null) result.Add(new XElement(ns + "return_value", value is bool b ? (b ? "true" : "false") : value));
            foreach (var p in fn.Parameters.Where(p => p.IsVar)) result.Add(new XElement(ns + p.Name, ctx.Args[p.Name]));
            return result;
        }

        private static NavRecord save(NavPageStore page, string op, XElement record)
        {
            var values = fields(record, page.Def);
            var lines = page.Def.Parts.ToDictionary(p => p.Key, p => record.Elements().Where(e => e.Name.LocalName == p.Key).SelectMany(e => e.Elements())
                .Select(l => fields(l, p.Value)).ToList());
            return op == "Create" ? page.Create(values, lines)
                : page.Update(values.TryGetValue("Key", out var key) ? key : throw new NavFaultException("The Key field must be given to update a record."), values, lines);
        }

        private static Dictionary<string, string> fields(XElement record, NavPageDef def) =>
            record.Elements().Where(e => e.Name.LocalName == "Key" || def.Field(e.Name.LocalName) != null)
                .ToDictionary(e => e.Name.LocalName, e => e.Value);

        private static XElement write(XNamespace ns, NavPageDef def, string element, NavRecord rec) =>
            new XElement(ns + element, new XElement(ns + "Key", rec.Key),
                def.Fields.Select(f => new XElement(ns + f.Name, rec[f.Name])),
                def.Parts.Select(p => new XElement(ns + p.Key, rec.Lines[p.Key].Select(l => write(ns, p.Value, p.Value.Name, l)))));

        private static string recId(NavPageDef def, NavRecord rec) => def.Name + ": " + string.Join(",", def.KeyFields.Select(k => rec[k]));
    }
}
