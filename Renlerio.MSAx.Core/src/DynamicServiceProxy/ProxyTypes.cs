using System;
using System.CodeDom;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Renlerio.MPC.Utilities.DynamicServiceProxy
{
    /// <summary>
    /// How a generated proxy reaches its service: SOAP over WCF (from WSDL) or OData (from
    /// $metadata).
    /// </summary>
    public enum DynamicServiceType
    {
        WCF,
        Odata
    }

    /// <summary>
    /// The WCF binding a generated client is given. Http keeps the binding the service's metadata
    /// describes; the others replace it.
    /// </summary>
    public enum DynamicProxyBindingType
    {
        Http,
        BasicHttp,
        WsHttp,
        NetTcp
    }

    /// <summary>
    /// Carries the generated compile unit to handlers so they can add members before compilation.
    /// For OData it is a CodeSnippetCompileUnit whose source text handlers append to.
    /// </summary>
    public class BeforeCodeCompilationEventArgs : EventArgs
    {
        public BeforeCodeCompilationEventArgs(CodeCompileUnit codeCompileUnit)
        {
            CodeCompileUnit = codeCompileUnit;
        }

        public CodeCompileUnit CodeCompileUnit { get; set; }
    }

    /// <summary>
    /// The compiled proxy and where its clients connect. AssemblyBytes is the image that can be
    /// stored and loaded again without the metadata; endpoint and binding stay null for OData.
    /// </summary>
    public class ProxyGenerationResults
    {
        public Assembly ProxyAssembly { get; set; }
        public byte[] AssemblyBytes { get; set; }
        public Binding ChannelBinding { get; set; }
        public EndpointAddress ChannelEndpoint { get; set; }
        public Uri ServiceRoot { get; set; }
    }
}
