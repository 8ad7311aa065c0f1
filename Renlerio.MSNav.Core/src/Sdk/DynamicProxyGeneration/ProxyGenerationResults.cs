/*
 * Holds GenerateProxy's output: the compiled proxy assembly and the first imported endpoint's
 * address and binding, null when none exist.
 */
using System.Reflection;
using System.ServiceModel.Channels;

namespace Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration
{
    public class ProxyGenerationResults
    {
        public Assembly ProxyAssembly { get; set; }
        public Binding ChannelBinding { get; set; }
        public System.ServiceModel.EndpointAddress ChannelEndpoint { get; set; }
    }
}
