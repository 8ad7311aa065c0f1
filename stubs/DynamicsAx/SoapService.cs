// Stands for a Dynamics AX 2009/2012 AOS's AIF basic HTTP endpoint: SOAP 1.1, document/literal
// wrapped messages, and the WSDL the AOS publishes for a service at its address with ?wsdl.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DynamicsAx
{
    /// <summary>
    /// One operation: its name, the parameters its request wrapper carries (name and xsd type), and
    /// what it does with them; a null result means an empty reply.
    /// </summary>
    public sealed class SoapOperation
    {
        public SoapOperation(string name, (string name, string xsdType)[] parameters, bool returnsValue, Func<Dictionary<string, string>, string> invoke)
        {
            Name = name;
            Parameters = parameters;
            ReturnsValue = returnsValue;
            Invoke = invoke;
        }

        public string Name { get; }
        public (string name, string xsdType)[] Parameters { get; }
        public bool ReturnsValue { get; }
        public Func<Dictionary<string, string>, string> Invoke { get; }
    }

    public sealed class SoapFault : Exception
    {
        public SoapFault(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Serves one service's operations on a loopback address: SOAP posts are dispatched by their
    /// SOAPAction (namespace/service/operation), GET with ?wsdl answers the WSDL.
    /// </summary>
    public sealed class SoapService : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, SoapOperation> _operations;
        private readonly XNamespace _ns;
        private readonly string _service;

        public SoapService(string path, string serviceName, string ns, IEnumerable<SoapOperation> operations)
        {
            _service = serviceName;
            _ns = ns;
            _operations = operations.ToDictionary(o => o.Name, StringComparer.OrdinalIgnoreCase);
            ServiceUri = new Uri($"http://127.0.0.1:{AxServer.FreePort()}/{path.Trim('/')}");
            _listener.Prefixes.Add(ServiceUri.GetLeftPart(UriPartial.Authority) + "/");
            _listener.Start();
            new Thread(serve) { IsBackground = true, Name = serviceName }.Start();
        }

        public Uri ServiceUri { get; }

        private string wrapper(SoapOperation op, string suffix) => _service + char.ToUpperInvariant(op.Name[0]) + op.Name.Substring(1) + suffix;

        private void serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
                {
                    return;
                }

                string status = "200", body;
                try
                {
                    body = context.Request.HttpMethod == "GET" ? Wsdl().ToString() : dispatch(context).ToString();
                }
                catch (Exception ex)
                {
                    status = "500";
                    body = new XElement(Soap + "Envelope", new XElement(Soap + "Body", new XElement(Soap + "Fault",
                        new XElement("faultcode", "s:Client"), new XElement("faultstring", ex.Message)))).ToString();
                }

                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = int.Parse(status);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private XElement dispatch(HttpListenerContext context)
        {
            XDocument request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                request = XDocument.Parse(reader.ReadToEnd());

            // Only the text after the last slash of the SOAPAction is matched here, so any
            // namespace or service name in front of it is ignored; a WCF endpoint matches the
            // whole action and answers a mismatch with a contract-filter fault.
            var action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            var content = request.Root.Element(Soap + "Body")?.Elements().FirstOrDefault();
            // The action names the operation; without one, the request wrapper does.
            var op = _operations.TryGetValue(action.Substring(action.LastIndexOf('/') + 1), out var o) ? o
                : _operations.Values.FirstOrDefault(c => content != null && content.Name.LocalName == wrapper(c, "Request"))
                ?? throw new SoapFault($"The operation {action} is not known to {_service}.");

            // Each parameter is taken from the first leaf element with its local name at any depth
            // of the request, whatever its namespace; a WCF endpoint reads the wrapper's direct
            // children in the service namespace and treats one in another namespace as absent.
            var values = op.Parameters.ToDictionary(p => p.name, p => (string)content?.Descendants().FirstOrDefault(e => e.Name.LocalName == p.name && !e.HasElements));
            var result = op.Invoke(values);

            // A client that wrapped its request in an element named after the operation (the
            // wrapped style) gets the reply in that style too: opResponse holding opResult.
            var wrappedStyle = content != null && content.Name.LocalName == op.Name;
            var reply = new XElement(Soap + "Body");
            if (op.ReturnsValue)
                reply.Add(wrappedStyle ? new XElement(_ns + (op.Name + "Response"), new XElement(_ns + (op.Name + "Result"), result))
                    : new XElement(_ns + wrapper(op, "Response"), new XElement(_ns + "response", result)));
            else if (wrappedStyle)
                reply.Add(new XElement(_ns + (op.Name + "Response")));
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), reply);
        }

        /// <summary>
        /// The service description: a wrapper element a message, one port type, a basic HTTP binding
        /// and the service's address.
        /// </summary>
        public XElement Wsdl()
        {
            XNamespace w = "http://schemas.xmlsoap.org/wsdl/", xs = "http://www.w3.org/2001/XMLSchema", sp = "http://schemas.xmlsoap.org/wsdl/soap/", wsaw = "http://www.w3.org/2006/05/addressing/wsdl";
            var schema = new XElement(xs + "schema", new XAttribute("elementFormDefault", "qualified"), new XAttribute("targetNamespace", _ns.NamespaceName));
            var types = new XElement(w + "types", schema);
            var portType = new XElement(w + "portType", new XAttribute("name", _service));
            var binding = new XElement(w + "binding", new XAttribute("name", "BasicHttpBinding_" + _service), new XAttribute("type", "tns:" + _service),
                new XElement(sp + "binding", new XAttribute("transport", "http://schemas.xmlsoap.org/soap/http")));
            var messages = new List<XElement>();
            foreach (var op in _operations.Values)
            {
                foreach (var (suffix, fields) in new[] { ("Request", op.Parameters), ("Response", op.ReturnsValue ? new[] { ("response", "string") } : new (string, string)[0]) })
                {
                    schema.Add(new XElement(xs + "element", new XAttribute("name", wrapper(op, suffix)), new XElement(xs + "complexType", new XElement(xs + "sequence",
                        fields.Select(f => new XElement(xs + "element", new XAttribute("minOccurs", "0"), new XAttribute("name", f.Item1), new XAttribute("type", "xsd:" + f.Item2)))))));
                    messages.Add(new XElement(w + "message", new XAttribute("name", wrapper(op, suffix)),
                        new XElement(w + "part", new XAttribute("name", "parameters"), new XAttribute("element", "tns:" + wrapper(op, suffix)))));
                }
                portType.Add(new XElement(w + "operation", new XAttribute("name", op.Name),
                    new XElement(w + "input", new XAttribute(wsaw + "Action", $"{_ns.NamespaceName}/{_service}/{op.Name}"), new XAttribute("message", "tns:" + wrapper(op, "Request"))),
                    new XElement(w + "output", new XAttribute(wsaw + "Action", $"{_ns.NamespaceName}/{_service}/{op.Name}Response"), new XAttribute("message", "tns:" + wrapper(op, "Response")))));
                binding.Add(new XElement(w + "operation", new XAttribute("name", op.Name),
                    new XElement(sp + "operation", new XAttribute("soapAction", $"{_ns.NamespaceName}/{_service}/{op.Name}"), new XAttribute("style", "document")),
                    new XElement(w + "input", new XElement(sp + "body", new XAttribute("use", "literal"))),
                    new XElement(w + "output", new XElement(sp + "body", new XAttribute("use", "literal")))));
            }

            return new XElement(w + "definitions", new XAttribute("targetNamespace", _ns.NamespaceName), new XAttribute("name", _service),
                new XAttribute(XNamespace.Xmlns + "wsdl", w), new XAttribute(XNamespace.Xmlns + "tns", _ns), new XAttribute(XNamespace.Xmlns + "xsd", xs), new XAttribute(XNamespace.Xmlns + "soap", sp), new XAttribute(XNamespace.Xmlns + "wsaw", wsaw),
                types, messages, portType, binding,
                new XElement(w + "service", new XAttribute("name", _service), new XElement(w + "port", new XAttribute("name", "BasicHttpBinding_" + _service), new XAttribute("binding", "tns:BasicHttpBinding_" + _service),
                    new XElement(sp + "address", new XAttribute("location", ServiceUri.AbsoluteUri)))));
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
