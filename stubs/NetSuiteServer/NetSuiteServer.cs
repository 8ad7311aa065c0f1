// Stands for NetSuite's SuiteTalk SOAP endpoint (https://<data center>/services/NetSuitePort_2018_2?c=<account>):
// an HttpListener on 127.0.0.1 that reads the SOAP envelopes the generated NetSuiteService client
// sends, with the same schema types, and answers from the in-memory NetSuiteAccount.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace NetSuiteServer
{
    public sealed class NetSuiteServer : IDisposable
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public NetSuiteServer(NetSuiteAccount account)
        {
            Account = account;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Serves plain HTTP on the loopback address only, whereas SuiteTalk endpoints are
            // reached over HTTPS.
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/services/");
            _listener.Start();
            _thread = new Thread(serve) { IsBackground = true, Name = "NetSuiteServer" };
            _thread.Start();
        }

        public NetSuiteAccount Account { get; }
        public int Port { get; }

        /// <summary>
        /// Scheme, host and port, the "data center URL" clients put before the service path.
        /// </summary>
        public string DataCenterUrl => $"http://127.0.0.1:{Port}";

        public void Dispose()
        {
            _listener.Close();
        }

        private void serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                ThreadPool.QueueUserWorkItem(_ => answer(context));
            }
        }

        private void answer(HttpListenerContext context)
        {
            string body;
            int status = 200;
            try
            {
                // Any endpoint version after NetSuitePort_ is accepted and read with the single
                // NetSuiteService schema, whereas NetSuite serves each version with its own WSDL.
                if (!context.Request.Url.AbsolutePath.StartsWith("/services/NetSuitePort_", StringComparison.Ordinal))
                    throw new NetSuiteFault("INVALID_URL", "No NetSuite web service at " + context.Request.Url.AbsolutePath);
                if (context.Request.QueryString["c"] != Account.AccountId)
                    throw new NetSuiteFault("INVALID_ACCOUNT", "Unknown account " + context.Request.QueryString["c"]);
                var doc = new XmlDocument();
                doc.Load(context.Request.InputStream);
                body = handle(doc, context);
            }
            catch (Exception e)
            {
                status = 500;
                var fault = e as NetSuiteFault ?? new NetSuiteFault("UNEXPECTED_ERROR", e.ToString());
                // The fault puts the code only inside faultstring and has no detail element,
                // whereas NetSuite's faults carry a detail element naming the fault type with its
                // code and message.
                body = $"<soapenv:Envelope xmlns:soapenv=\"{SoapNs}\"><soapenv:Body><soapenv:Fault><faultcode>soapenv:Server.userException</faultcode>"
                    + $"<faultstring>{SecurityElementEscape(fault.Code + ": " + fault.Message)}</faultstring></soapenv:Fault></soapenv:Body></soapenv:Envelope>";
            }
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string SecurityElementEscape(string text) => System.Security.SecurityElement.Escape(text);

        private string handle(XmlDocument doc, HttpListenerContext http)
        {
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("s", SoapNs);
            var operation = (XmlElement)doc.SelectSingleNode("/s:Envelope/s:Body/*", ns);
            var method = typeof(NetSuiteService).GetMethod(operation.LocalName);
            if (method == null || method.GetCustomAttribute<SoapDocumentMethodAttribute>() == null)
                throw new NetSuiteFault("INVALID_OPERATION", "Unknown operation " + operation.LocalName);

            var call = new NetSuiteCall { Operation = operation.LocalName };
            foreach (XmlElement header in doc.SelectNodes("/s:Envelope/s:Header/*", ns))
            {
                if (header.LocalName.Equals("passport", StringComparison.OrdinalIgnoreCase)) call.Passport = readHeader<Passport>(header);
                else if (header.LocalName.Equals("searchPreferences", StringComparison.OrdinalIgnoreCase)) call.SearchPreferences = readHeader<SearchPreferences>(header);
            }
            call.Authorization = http.Request.Headers["Authorization"];
            call.SessionId = http.Request.Cookies["JSESSIONID"]?.Value;

            var importer = new XmlReflectionImporter();
            importer.IncludeTypes(typeof(NetSuiteService));
            var members = method.GetParameters().Select(p => new XmlReflectionMember
            {
                MemberName = p.Name,
                MemberType = p.ParameterType,
                XmlAttributes = new XmlAttributes(p)
            }).ToArray();
            var request = XmlSerializer.FromMappings(new[] { importer.ImportMembersMapping(operation.LocalName, Xmlns.Messages, members, true) })[0];
            call.Arguments = (object[])request.Deserialize(reader(operation));

            var result = Account.Invoke(call);
            if (call.NewSessionId != null)
                http.Response.SetCookie(new Cookie("JSESSIONID", call.NewSessionId, "/"));

            var returnAttribute = method.ReturnTypeCustomAttributes.GetCustomAttributes(typeof(XmlElementAttribute), false).Cast<XmlElementAttribute>().Single();
            var response = XmlSerializer.FromMappings(new[] { importer.ImportMembersMapping(operation.LocalName + "Response", Xmlns.Messages, new[] {
                new XmlReflectionMember { MemberName = returnAttribute.ElementName, MemberType = method.ReturnType, XmlAttributes = new XmlAttributes(method.ReturnTypeCustomAttributes) }
            }, true) })[0];
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("soapenv", "Envelope", SoapNs);
                writer.WriteStartElement("soapenv", "Body", SoapNs);
                response.Serialize(writer, new[] { result });
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        /// <summary>
        /// A reader over the element's own text: Mono's XmlNodeReader does not resolve an
        /// unprefixed xsi:type against a default namespace declared on the same element.
        /// </summary>
        private static XmlReader reader(XmlElement element) => XmlReader.Create(new StringReader(element.OuterXml));

        private static T readHeader<T>(XmlElement element)
        {
            var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(element.LocalName) { Namespace = element.NamespaceURI });
            return (T)serializer.Deserialize(reader(element));
        }
    }

    /// <summary>
    /// One SOAP request: operation, arguments and what it authenticates with.
    /// </summary>
    public sealed class NetSuiteCall
    {
        public string Operation;
        public object[] Arguments;
        public Passport Passport;
        public SearchPreferences SearchPreferences;
        public string Authorization;
        public string SessionId;
        public string NewSessionId;
    }

    /// <summary>
    /// A SOAP fault, as NetSuite raises for authentication and request errors.
    /// </summary>
    public sealed class NetSuiteFault : Exception
    {
        public NetSuiteFault(string code, string message) : base(message) { Code = code; }
        public string Code { get; }
    }
}
