namespace Renlerio.MPC.Common.Network.Services {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PublishRestClient : System.ServiceModel.ClientBase<IPublishRest>, IPublishRest {
        
        public PublishRestClient() {
        }
        
        public PublishRestClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PublishRestClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PublishRestClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PublishRestClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Renlerio.MPC.Common.Network.Services.GetIntegrationInfoResults GetIntegrationInfoRest() {
            return base.Channel.GetIntegrationInfoRest();
        }
        
        public Renlerio.MPC.Common.Network.Services.ConfigInfo GetSettingsFile() {
            return base.Channel.GetSettingsFile();
        }
        
        public Renlerio.MPC.Common.Network.Services.SaveSettingsConfigResults SaveSettingsFile(Renlerio.MPC.Common.Network.Services.ConfigInfo settingsConfig) {
            return base.Channel.SaveSettingsFile(settingsConfig);
        }
    }
}
