using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Xml;
using Microsoft.CSharp;
using Renlerio.MPC.Utilities.DynamicServiceProxy.Exceptions;
using WsdlDescription = System.Web.Services.Description.ServiceDescription;
using XmlSchema = System.Xml.Schema.XmlSchema;
using XmlSchemaExternal = System.Xml.Schema.XmlSchemaExternal;

namespace Renlerio.MPC.Utilities.DynamicServiceProxy
{
    /// <summary>
    /// Builds a proxy assembly at run time: WCF clients from a service's WSDL (with the schemas it
    /// imports), or an OData client context from a service's $metadata. Handlers of
    /// BeforeCodeCompilation add members to the generated code before it is compiled. Results are
    /// kept per key until ClearProxyDataCache.
    /// </summary>
    public class DynamicProxyGenerator
    {
        /// <summary>
        /// Static, so every generator and every DynamicProxyBase share one cache; DynamicProxyBase
        /// builds its keys as "root url|service name|proxy identifier".
        /// </summary>
        private static readonly ConcurrentDictionary<string, ProxyGenerationResults> _proxyDataCache = new ConcurrentDictionary<string, ProxyGenerationResults>();

        public event EventHandler<BeforeCodeCompilationEventArgs> BeforeCodeCompilation;

        /// <summary>
        /// Paths of assemblies the generated code is compiled against, besides the framework's.
        /// </summary>
        public List<string> IncludeAssemblies { get; } = new List<string>();

        /// <summary>
        /// The static constructor runs once per AppDomain, so the resolve handler is added only
        /// once however many generators are created.
        /// </summary>
        static DynamicProxyGenerator()
        {
            AppDomain.CurrentDomain.AssemblyResolve += assemblyResolve;
        }

        /// <summary>
        /// A proxy loaded from bytes references assemblies by full name; already loaded ones are
        /// returned so it can find them wherever they were loaded from.
        /// </summary>
        private static Assembly assemblyResolve(object sender, ResolveEventArgs args)
        {
            // Matches only on the exact full name. When no loaded assembly matches, it returns
            // null and the runtime goes on with its usual lookup.
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == args.Name);
        }

        public static void ClearProxyDataCache()
        {
            // Assemblies that are already loaded stay loaded, and proxies whose results are
            // already set keep them; only later GetCached calls miss and generate again.
            _proxyDataCache.Clear();
        }

        public static bool IsCached(string key) => _proxyDataCache.ContainsKey(key);

        public static ProxyGenerationResults GetCached(string key) => _proxyDataCache.TryGetValue(key, out var r) ? r : null;

        /// <summary>
        /// An existing entry for the key is overwritten.
        /// </summary>
        public static void AddToCache(string key, ProxyGenerationResults results) => _proxyDataCache[key] = results;

        #region WCF
        /// <summary>
        /// Reads the WSDL at the address, generates the service contracts and clients, lets
        /// handlers change the code, and compiles it. The first endpoint whose address has the
        /// scheme asked for (any when null) gives the channel endpoint and binding.
        /// </summary>
        public ProxyGenerationResults GenerateProxy(Uri wsdlAddress, NetworkCredential credential, string authorizationHeader = null, string endpointScheme = null)
        {
            MetadataSet metadataSet;
            try
            {
                // Any download or parse failure is rethrown with the address, and the original
                // exception is kept as the inner exception.
                metadataSet = GetWsdlMetadata(wsdlAddress, credential, authorizationHeader);
            }
            catch (Exception e)
            {
                throw new ProxyGenerationException("Unable to retrieve metadata from endpoint:  " + wsdlAddress, e);
            }

            var importer = new WsdlImporter(metadataSet);
            // Makes sure the importer's state holds a data contract importer with non-null
            // Options. It adds one when none is present and fills in Options when an existing one
            // has none.
            if (!importer.State.TryGetValue(typeof(XsdDataContractImporter), out var objDataContractImporter))
                importer.State.Add(typeof(XsdDataContractImporter), new XsdDataContractImporter { Options = new ImportOptions() });
            else if (((XsdDataContractImporter)objDataContractImporter).Options == null)
                ((XsdDataContractImporter)objDataContractImporter).Options = new ImportOptions();

            var results = new ProxyGenerationResults();
            // With endpointScheme "net.tcp", the first imported endpoint on net.tcp wins; with
            // null, the first endpoint of all wins. When nothing matches, ChannelEndpoint and
            // ChannelBinding stay null, and DynamicProxyBase then skips rebuilding the binding.
            var endpoint = importer.ImportAllEndpoints()
                .FirstOrDefault(ep => endpointScheme == null || ep.Address.Uri.Scheme == endpointScheme);
            if (endpoint != null)
            {
                results.ChannelEndpoint = endpoint.Address;
                results.ChannelBinding = endpoint.Binding;
            }

            var generator = new ServiceContractGenerator();
            foreach (var contract in importer.ImportAllContracts())
                generator.GenerateServiceContractType(contract);

            // Warnings are dropped. For example, two importer errors plus one generator error give
            // "3 errors during the metadata code generation", followed by each message.
            var errors = importer.Errors.Where(e => !e.IsWarning).Concat(generator.Errors.Where(e => !e.IsWarning)).ToList();
            if (errors.Count != 0)
                throw new ProxyGenerationException(string.Format("{0} errors during the metadata code generation: {1}", errors.Count, formatErrors(errors)));

            // The generated WCF code also needs the ServiceModel and serialization assemblies, on
            // top of the base references that compile adds.
            compile(generator.TargetCompileUnit, new[] { "System.ServiceModel.dll", "System.Runtime.Serialization.dll" }, results);
            return results;
        }

        /// <summary>
        /// Downloads the WSDL and every WSDL and schema it imports or includes by location.
        /// </summary>
        public static MetadataSet GetWsdlMetadata(Uri wsdlAddress, NetworkCredential credential, string authorizationHeader)
        {
            var set = new MetadataSet();
            var seen = new HashSet<string>();
            // A breadth-first walk. Each address is fetched once, because seen is keyed by
            // AbsoluteUri, so a schema included from several places, or a cycle of imports, does
            // not loop.
            var pending = new Queue<Uri>();
            pending.Enqueue(wsdlAddress);

            while (pending.Count > 0)
            {
                var uri = pending.Dequeue();
                if (!seen.Add(uri.AbsoluteUri))
                    continue;

                var text = download(uri, credential, authorizationHeader, null);
                var doc = new XmlDocument();
                doc.LoadXml(text);

                // A root element named "definitions" is read as WSDL; any other root is read as an
                // XML schema.
                if (doc.DocumentElement.LocalName == "definitions")
                {
                    WsdlDescription description;
                    using (var reader = new StringReader(text))
                        description = WsdlDescription.Read(reader);
                    set.MetadataSections.Add(MetadataSection.CreateFromServiceDescription(description));

                    // Each location is resolved against the address of the document that names it,
                    // so relative paths work at any depth.
                    foreach (System.Web.Services.Description.Import import in description.Imports)
                        enqueue(pending, uri, import.Location);
                    foreach (XmlSchema schema in description.Types.Schemas)
                        foreach (XmlSchemaExternal external in schema.Includes)
                            enqueue(pending, uri, external.SchemaLocation);
                }
                else
                {
                    XmlSchema schema;
                    using (var reader = new StringReader(text))
                        schema = XmlSchema.Read(reader, null);
                    set.MetadataSections.Add(MetadataSection.CreateFromSchema(schema));

                    foreach (XmlSchemaExternal external in schema.Includes)
                        enqueue(pending, uri, external.SchemaLocation);
                }
            }

            return set;
        }

        /// <summary>
        /// Imports without a location, such as a namespace-only schema import, are skipped. An
        /// absolute location replaces the base address.
        /// </summary>
        private static void enqueue(Queue<Uri> pending, Uri baseUri, string location)
        {
            if (!string.IsNullOrEmpty(location))
                pending.Enqueue(new Uri(baseUri, location));
        }
        #endregion

        #region OData
        /// <summary>
        /// Reads $metadata from the service root and builds the client context and entity classes
        /// for the entity sets named (all when none are), as a source snippet handlers append to.
        /// </summary>
        public ProxyGenerationResults GenerateODataProxy(Uri serviceRoot, string queryString, NetworkCredential credential, string authorizationHeader, IEnumerable<string> usedEntitySets, IEnumerable<string> referencedAssemblies)
        {
            string metadata;
            var metadataUri = new Uri(serviceRoot.AbsoluteUri.TrimEnd('/') + "/$metadata" + (queryString ?? string.Empty));
            try
            {
                metadata = download(metadataUri, credential, authorizationHeader, "application/xml");
            }
            catch (Exception e)
            {
                throw new ProxyGenerationException("Unable to retrieve metadata from endpoint:  " + metadataUri, e);
            }

            var unit = new CodeSnippetCompileUnit(ODataCodeGenerator.Generate(metadata, usedEntitySets));
            // ServiceRoot is kept so that GetProxy can construct the context on it.
            var results = new ProxyGenerationResults { ServiceRoot = serviceRoot };
            compile(unit, referencedAssemblies, results);
            return results;
        }
        #endregion

        /// <summary>
        /// Loads a proxy assembly stored earlier.
        /// </summary>
        public static ProxyGenerationResults LoadProxy(byte[] assemblyBytes, EndpointAddress endpoint, System.ServiceModel.Channels.Binding binding)
        {
            return new ProxyGenerationResults
            {
                AssemblyBytes = assemblyBytes,
                ProxyAssembly = Assembly.Load(assemblyBytes),
                ChannelEndpoint = endpoint,
                ChannelBinding = binding,
                ServiceRoot = endpoint?.Uri
            };
        }

        private void compile(CodeCompileUnit unit, IEnumerable<string> references, ProxyGenerationResults results)
        {
            // Handlers run first, so whatever they add to the unit is part of the compiled
            // assembly.
            OnBeforeCodeCompilation(unit);

            // A fresh GUID name per compilation keeps builds running at the same time for
            // different keys from writing to the same file.
            var output = Path.Combine(Path.GetTempPath(), "DynamicProxy_" + Guid.NewGuid().ToString("N") + ".dll");
            var parameters = new CompilerParameters
            {
                GenerateInMemory = false,
                OutputAssembly = output,
                TreatWarningsAsErrors = false
            };
            parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll", "System.Xml.Linq.dll" });
            // Distinct keeps a path that appears in both lists from being referenced twice.
            foreach (var reference in (references ?? Enumerable.Empty<string>()).Concat(IncludeAssemblies).Distinct())
                parameters.ReferencedAssemblies.Add(reference);

            try
            {
                CompilerResults compiled;
                // The CompilerVersion option selects the framework's v4.0 C# compiler.
                using (var provider = new CSharpCodeProvider(new Dictionary<string, string> { { "CompilerVersion", "v4.0" } }))
                    compiled = provider.CompileAssemblyFromDom(parameters, unit);

                var errors = compiled.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
                if (errors.Count > 0)
                    throw new ProxyGenerationException(string.Format("{0} errors while compiling the assembly: {1}", errors.Count, formatErrors(errors)));

                // The assembly is loaded from bytes rather than from the file, so the file can be
                // deleted below. The bytes are kept so the assembly can be stored and later passed
                // to LoadProxy.
                results.AssemblyBytes = File.ReadAllBytes(output);
                results.ProxyAssembly = Assembly.Load(results.AssemblyBytes);
            }
            finally
            {
                // This runs on success and on any compile failure, removing the output and any
                // debug file beside it.
                foreach (var file in new[] { output, Path.ChangeExtension(output, ".pdb") })
                    if (File.Exists(file))
                        File.Delete(file);
            }
        }

        /// <summary>
        /// It sends the given credential, or else the process's default credentials. An Accept
        /// header is added only when one is passed, which GenerateODataProxy does with
        /// "application/xml".
        /// </summary>
        private static string download(Uri uri, NetworkCredential credential, string authorizationHeader, string accept)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                if (credential != null)
                    client.Credentials = credential;
                else
                    client.UseDefaultCredentials = true;
                if (!string.IsNullOrEmpty(authorizationHeader))
                    client.Headers.Add(HttpRequestHeader.Authorization, authorizationHeader);
                if (accept != null)
                    client.Headers.Add(HttpRequestHeader.Accept, accept);
                return client.DownloadString(uri);
            }
        }

        /// <summary>
        /// Compiler errors are written as number(line):text, one per line, and metadata conversion
        /// errors as their message. Items of any other type are left out.
        /// </summary>
        private static string formatErrors(IEnumerable errors)
        {
            var sb = new StringBuilder();
            foreach (var error in errors)
            {
                if (error is CompilerError ce)
                    sb.AppendFormat("{0}({1}):{2}{3}", ce.ErrorNumber, ce.Line, ce.ErrorText, Environment.NewLine);
                else if (error is MetadataConversionError me)
                    sb.AppendLine(me.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Handlers receive the same unit object that is compiled, so changes they make to it in
        /// place take effect.
        /// </summary>
        protected virtual void OnBeforeCodeCompilation(CodeCompileUnit codeCompileUnit)
        {
            BeforeCodeCompilation?.Invoke(this, new BeforeCodeCompilationEventArgs(codeCompileUnit));
        }
    }
}
