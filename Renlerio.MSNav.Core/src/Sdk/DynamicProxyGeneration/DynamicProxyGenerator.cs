using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using Microsoft.CSharp;

namespace Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration
{
    class DynamicProxyGenerator
    {
        /// <summary>
        /// Fires before the generated code is compiled to provide an opportunity to alter the generated code for ease of use.
        /// </summary>
        internal event EventHandler<BeforeCodeCompilationEventArgs> BeforeCodeCompilation;

        /// <summary>
        /// A static constructor runs once per AppDomain before first use, so the resolve handler is
        /// registered a single time however many generators are created.
        /// </summary>
        static DynamicProxyGenerator()
        {
            AppDomain.CurrentDomain.AssemblyResolve += assemblyResolve;
        }

        /// <summary>
        /// Resolve any assemblies needed to load the requested assemblies
        /// </summary>
        private static Assembly assemblyResolve(object sender, ResolveEventArgs args)
        {
            //When generating the proxies, CodeDom will call for our Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration namespace object.  We need to ensure that it can find this assembly.
            if (args.Name == Assembly.GetExecutingAssembly().GetName().FullName)
            {
                return Assembly.GetExecutingAssembly();
            }

            // Returning null leaves every other assembly name to other handlers or the normal load
            // failure.
            return null;
        }

        internal ProxyGenerationResults GenerateProxy(EndpointAddress metadataAddress, NetworkCredential credential, MetadataExchangeClientMode mexClientMode = MetadataExchangeClientMode.HttpGet, string oauthHeaderToken = null)
        {
	        var results = new ProxyGenerationResults();
	        #region METADATA SERVICE

            MetadataSet metadataSet;

	        try
            {
		        metadataSet = getServiceMetadata(metadataAddress, mexClientMode, credential, oauthHeaderToken);
	        }
            catch (Exception e)
            {
                // The original exception only reaches the log; the thrown MSNavCoreException
                // carries the address but not the inner error.
                Renlerio.Common.Utility.Log.WriteException(e, "Error retrieving service metadata from endpoint:  " + metadataAddress);
                throw new MSNavCoreException("Unable to retrieve metadata from endpoint:  " + metadataAddress);
	        }

            var importer = new WsdlImporter(metadataSet);
            var serviceContractGenerator = new ServiceContractGenerator();

            object objDataContractImporter;
            // WsdlImporter takes the XsdDataContractImporter kept in State when it imports types,
            // so one is added, or an existing one given default ImportOptions, before any Import
            // call runs.
            if (!importer.State.TryGetValue(typeof(XsdDataContractImporter), out objDataContractImporter))
            {
                var dataContractImporter = new XsdDataContractImporter
                {
                    Options = new ImportOptions()
                };
                importer.State.Add(typeof(XsdDataContractImporter), dataContractImporter);
            }
            else
            {
                var dataContractImporter = (XsdDataContractImporter)objDataContractImporter;
                if (dataContractImporter.Options == null)
                    dataContractImporter.Options = new ImportOptions();
            }

	        // Only the first endpoint is kept; when none is found, ChannelEndpoint and
	        // ChannelBinding remain null in the results.
	        var endpoints = importer.ImportAllEndpoints();
            if (endpoints.Count > 0)
            {
                results.ChannelEndpoint = endpoints[0].Address;
                results.ChannelBinding = endpoints[0].Binding;
            }

	        // Each imported contract is written into the generator's single TargetCompileUnit,
	        // which createProxyAssembly compiles afterwards.
	        foreach (var scItem in importer.ImportAllContracts())
                serviceContractGenerator.GenerateServiceContractType(scItem);

            // Any entry in Errors stops the process here, before compilation is attempted.
            if (serviceContractGenerator.Errors.Count != 0)
                throw new ProxyGenerationException(string.Format("{0} errors during the metadata code compilation: {1}",
                    serviceContractGenerator.Errors.Count, getFormattedCompilerErrorMessages(serviceContractGenerator.Errors)));

            results.ProxyAssembly = createProxyAssembly(serviceContractGenerator);

            #endregion
            return results;
        }

        private MetadataSet getServiceMetadata(EndpointAddress metadataAddress, MetadataExchangeClientMode mexClientMode, NetworkCredential credential, string oauthHeaderToken)
        {
            // ResolveMetadataReferences makes the client also fetch documents the metadata refers
            // to, and the ten-minute OperationTimeout bounds that retrieval.
            var mexClient = new MetadataExchangeClientWrapper(metadataAddress.Uri, mexClientMode, oauthHeaderToken)
            {
                ResolveMetadataReferences = true,
                HttpCredentials = credential,
                OperationTimeout = new TimeSpan(0, 10, 0)
            };

            return mexClient.GetMetadata();
        }

        /// <summary>
        /// Wrapper class for the MetadataExchangeClient that enables the passing of the bearer token through the header
        /// </summary>
        private class MetadataExchangeClientWrapper : MetadataExchangeClient
        {
            /// <summary>
            /// Raw Authorization header value; a null or empty string means no header is added.
            /// </summary>
            private readonly string _oauthHeaderToken;

            public MetadataExchangeClientWrapper(Uri address, MetadataExchangeClientMode mode, string oauthHeaderToken)
                :base(address, mode)
            {
                _oauthHeaderToken = oauthHeaderToken;
            }

            protected override HttpWebRequest GetWebRequest(Uri location, string dialect, string identifier)
            {
                var httpRequest = base.GetWebRequest(location, dialect, identifier);

                if (!string.IsNullOrEmpty(_oauthHeaderToken))
                {
                    // The token string is sent exactly as given, so any scheme prefix must already
                    // be part of it.
                    httpRequest.Headers.Add("Authorization", _oauthHeaderToken);
                }

                return httpRequest;
            }
        }

        private Assembly createProxyAssembly(ServiceContractGenerator generator)
        {
            var providerOptions = new Dictionary<string, string> { { "CompilerVersion", "v4.0" } };
            var provider = new CSharpCodeProvider(providerOptions);
            // Handlers run before compilation and edit TargetCompileUnit in place, so their added
            // methods are what gets compiled.
            OnBeforeCodeCompilation(generator.TargetCompileUnit);

            // Referencing this assembly's file lets generated code use its types, such as
            // DynamicProxyObject; GenerateInMemory loads the result straight into the process.
            var compilerParameters = new CompilerParameters(new[] { "System.ServiceModel.dll", Assembly.GetExecutingAssembly().Location })
                {
                    GenerateInMemory = true,
                };

            var results = provider.CompileAssemblyFromDom(compilerParameters, generator.TargetCompileUnit);
            if (results.Errors.Count > 0)
                throw new ProxyGenerationException(string.Format("{0} errors while compiling the assembly: {1}", results.Errors.Count,
                    getFormattedCompilerErrorMessages(results.Errors)));

            return results.CompiledAssembly;
        }

        /// <summary>
        /// Takes IList so it can format both a CompilerErrorCollection and the generator's
        /// MetadataConversionError list; compiler errors become lines like "CS1002:; expected",
        /// conversion errors just their message, and other entries are skipped.
        /// </summary>
        private string getFormattedCompilerErrorMessages(IList compilerErrorCollection)
        {
            var errorMessageBuilder = new StringBuilder();
            foreach (object error in compilerErrorCollection)
            {
                var compilerError = error as CompilerError;
                if (compilerError != null)
                {
                    errorMessageBuilder.AppendFormat("{0}:{1}{2}", compilerError.ErrorNumber, compilerError.ErrorText, Environment.NewLine);
                }
                else
                {
                    var conversionError = error as MetadataConversionError;
                    if (conversionError != null)
                        errorMessageBuilder.AppendFormat("{0}{1}", conversionError.Message, Environment.NewLine);
                }
            }
            return errorMessageBuilder.ToString();
        }

        protected virtual void OnBeforeCodeCompilation(System.CodeDom.CodeCompileUnit codeCompileUnit)
        {
            // Handlers receive this same compile unit object; assigning a new unit to the args has
            // no effect because the args are not read back.
            if (BeforeCodeCompilation != null)
                BeforeCodeCompilation(this, new BeforeCodeCompilationEventArgs(codeCompileUnit));
        }
    }
}
