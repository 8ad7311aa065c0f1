// Stands for the Renlerio configuration web services of a Dynamics AX 2009 AOS (RenlerioOrderService
// and RenlerioQuotationService, one for each document type): SOAP 1.1 document/literal wrapped
// messages of the RenlerioConfiguration codeunit contract (ReadConfig, SaveConfig, DeleteConfig),
// each record's configuration XML kept in memory.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DynamicsAx
{
    public sealed class AxConfigurationServer : IDisposable
    {
        public const string Ns = "urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly string[] Services = { "RenlerioOrderService", "RenlerioQuotationService" };
        private readonly HttpListener _listener = new HttpListener();

        public AxConfigurationServer()
        {
            BaseUri = new Uri($"http://127.0.0.1:{AxServer.FreePort()}/");
            _listener.Prefixes.Add(BaseUri.AbsoluteUri);
            _listener.Start();
            new Thread(serve) { IsBackground = true, Name = "AxConfigurationServer" }.Start();
        }

        public Uri BaseUri { get; }

        /// <summary>
        /// Configuration XML by service, record type and record id, e.g. "RenlerioOrderService/26/SO-001".
        /// </summary>
        public ConcurrentDictionary<string, string> Configurations { get; } = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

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

                var status = 200;
                XElement body;
                try
                {
                    body = new XElement(Soap + "Body", dispatch(context));
                }
                catch (Exception ex)
                {
                    status = 500;
                    body = new XElement(Soap + "Body", new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", ex.Message)));
                }

                var bytes = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), body).ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private XElement dispatch(HttpListenerContext context)
        {
            var service = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
            if (!Services.Contains(service, StringComparer.OrdinalIgnoreCase))
                throw new InvalidOperationException($"No web service is published at {context.Request.Url.AbsolutePath}.");

            XElement call;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                call = XDocument.Parse(reader.ReadToEnd()).Root.Element(Soap + "Body")?.Elements().FirstOrDefault()
                    ?? throw new InvalidOperationException("The request has no body.");

            string arg(string name) => (string)call.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            var key = $"{service}/{int.Parse(arg("type"))}/{arg("id")}";
            var result = new XElement(XName.Get(call.Name.LocalName + "_Result", Ns));
            switch (call.Name.LocalName)
            {
                case "ReadConfig":
                    result.Add(new XElement(XName.Get("configurationXml", Ns), Configurations.TryGetValue(key, out var xml) ? xml : string.Empty));
                    break;
                case "SaveConfig":
                    Configurations[key] = arg("configurationXml") ?? string.Empty;
                    break;
                case "DeleteConfig":
                    result.Add(new XElement(XName.Get("return_value", Ns), Configurations.TryRemove(key, out _) ? "true" : "false"));
                    break;
                default:
                    throw new InvalidOperationException($"{service} has no operation {call.Name.LocalName}.");
            }
            return result;
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
