namespace Renlerio.MPC.WinApps.Common.Services {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Represents a set of Integration Info data
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetIntegrationInfoResults", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class GetIntegrationInfoResults : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ConfiguratorUrlField;
        
        private System.Guid CrmOrgIdField;
        
        private string CrmOrgNameField;
        
        private string CrmUrlField;
        
        private string CrmVersionField;
        
        private string IntegrationTypeField;
        
        private int MSAxNetTcpPortField;
        
        private string MSAxUrlField;
        
        private string MSAxVersionField;
        
        private string NavCompanyField;
        
        private string NavUrlField;
        
        private string NavVersionField;
        
        private string NetSuiteAccountField;
        
        private bool NetSuiteIsBetaField;
        
        private bool NetSuiteIsSandboxField;
        
        private string NetSuiteVersionField;
        
        private string OAuthClientIdField;
        
        private string OAuthUriField;
        
        private string SalesforceAppIdField;
        
        private string SalesforceAppSecretField;
        
        private bool SalesforceIsSandboxField;
        
        private string SalesforceVersionField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// URL of the Published package configurator
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ConfiguratorUrl {
            get {
                return this.ConfiguratorUrlField;
            }
            set {
                this.ConfiguratorUrlField = value;
            }
        }
        
        /// <summary>
        /// CRM Organization GUID
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid CrmOrgId {
            get {
                return this.CrmOrgIdField;
            }
            set {
                this.CrmOrgIdField = value;
            }
        }
        
        /// <summary>
        /// CRM Organization Name
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CrmOrgName {
            get {
                return this.CrmOrgNameField;
            }
            set {
                this.CrmOrgNameField = value;
            }
        }
        
        /// <summary>
        /// CRM Organization URL
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CrmUrl {
            get {
                return this.CrmUrlField;
            }
            set {
                this.CrmUrlField = value;
            }
        }
        
        /// <summary>
        /// CRM Version
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CrmVersion {
            get {
                return this.CrmVersionField;
            }
            set {
                this.CrmVersionField = value;
            }
        }
        
        /// <summary>
        /// Type of Integration
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IntegrationType {
            get {
                return this.IntegrationTypeField;
            }
            set {
                this.IntegrationTypeField = value;
            }
        }
        
        /// <summary>
        /// AX Port Number
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MSAxNetTcpPort {
            get {
                return this.MSAxNetTcpPortField;
            }
            set {
                this.MSAxNetTcpPortField = value;
            }
        }
        
        /// <summary>
        /// AX URL
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MSAxUrl {
            get {
                return this.MSAxUrlField;
            }
            set {
                this.MSAxUrlField = value;
            }
        }
        
        /// <summary>
        /// AX Version
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MSAxVersion {
            get {
                return this.MSAxVersionField;
            }
            set {
                this.MSAxVersionField = value;
            }
        }
        
        /// <summary>
        /// NAV Company
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NavCompany {
            get {
                return this.NavCompanyField;
            }
            set {
                this.NavCompanyField = value;
            }
        }
        
        /// <summary>
        /// NAV URL
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NavUrl {
            get {
                return this.NavUrlField;
            }
            set {
                this.NavUrlField = value;
            }
        }
        
        /// <summary>
        /// NAV Version
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NavVersion {
            get {
                return this.NavVersionField;
            }
            set {
                this.NavVersionField = value;
            }
        }
        
        /// <summary>
        /// NetSuite Account
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NetSuiteAccount {
            get {
                return this.NetSuiteAccountField;
            }
            set {
                this.NetSuiteAccountField = value;
            }
        }
        
        /// <summary>
        /// NetSuite is Beta
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NetSuiteIsBeta {
            get {
                return this.NetSuiteIsBetaField;
            }
            set {
                this.NetSuiteIsBetaField = value;
            }
        }
        
        /// <summary>
        /// NetSuite is Sandbox
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NetSuiteIsSandbox {
            get {
                return this.NetSuiteIsSandboxField;
            }
            set {
                this.NetSuiteIsSandboxField = value;
            }
        }
        
        /// <summary>
        /// NetSuite Version
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NetSuiteVersion {
            get {
                return this.NetSuiteVersionField;
            }
            set {
                this.NetSuiteVersionField = value;
            }
        }
        
        /// <summary>
        /// OAuth Client ID
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OAuthClientId {
            get {
                return this.OAuthClientIdField;
            }
            set {
                this.OAuthClientIdField = value;
            }
        }
        
        /// <summary>
        /// OAuth URI
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OAuthUri {
            get {
                return this.OAuthUriField;
            }
            set {
                this.OAuthUriField = value;
            }
        }
        
        /// <summary>
        /// Salesforce App ID
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SalesforceAppId {
            get {
                return this.SalesforceAppIdField;
            }
            set {
                this.SalesforceAppIdField = value;
            }
        }
        
        /// <summary>
        /// Salesforce App Secret
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SalesforceAppSecret {
            get {
                return this.SalesforceAppSecretField;
            }
            set {
                this.SalesforceAppSecretField = value;
            }
        }
        
        /// <summary>
        /// Salesforce is Sandbox
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SalesforceIsSandbox {
            get {
                return this.SalesforceIsSandboxField;
            }
            set {
                this.SalesforceIsSandboxField = value;
            }
        }
        
        /// <summary>
        /// Salesforce Version
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SalesforceVersion {
            get {
                return this.SalesforceVersionField;
            }
            set {
                this.SalesforceVersionField = value;
            }
        }
    }
}
