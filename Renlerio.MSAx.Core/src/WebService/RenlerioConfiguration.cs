namespace Renlerio.MSAx.Core.WebService
{
    using System;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RenlerioConfiguration_Binding", Namespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration")]
    public class RenlerioConfiguration : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ReadConfigOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveConfigOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteConfigOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateDocTypeOperationCompleted;

        /// <remarks/>
        public RenlerioConfiguration() {
            this.Url = "http://localhost:8101/DynamicsAx/Services/RenlerioQuotationService";
        }
        
        /// <remarks/>
        public event ReadConfigCompletedEventHandler ReadConfigCompleted;
        
        /// <remarks/>
        public event SaveConfigCompletedEventHandler SaveConfigCompleted;
        
        /// <remarks/>
        public event DeleteConfigCompletedEventHandler DeleteConfigCompleted;
        
        /// <remarks/>
        public event UpdateDocTypeCompletedEventHandler UpdateDocTypeCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration:ReadConfig", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration", ResponseElementName="ReadConfig_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ReadConfig(int type, string id, ref string configurationXml) {
            object[] results = this.Invoke("ReadConfig", new object[] {
                        type,
                        id,
                        configurationXml});
            configurationXml = ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginReadConfig(int type, string id, string configurationXml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadConfig", new object[] {
                        type,
                        id,
                        configurationXml}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndReadConfig(System.IAsyncResult asyncResult, out string configurationXml) {
            object[] results = this.EndInvoke(asyncResult);
            configurationXml = ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ReadConfigAsync(int type, string id, string configurationXml) {
            this.ReadConfigAsync(type, id, configurationXml, null);
        }
        
        /// <remarks/>
        public void ReadConfigAsync(int type, string id, string configurationXml, object userState) {
            if ((this.ReadConfigOperationCompleted == null)) {
                this.ReadConfigOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadConfigOperationCompleted);
            }
            this.InvokeAsync("ReadConfig", new object[] {
                        type,
                        id,
                        configurationXml}, this.ReadConfigOperationCompleted, userState);
        }
        
        private void OnReadConfigOperationCompleted(object arg) {
            if ((this.ReadConfigCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadConfigCompleted(this, new ReadConfigCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration:SaveConfig", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration", ResponseElementName="SaveConfig_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveConfig(int type, string id, string configurationXml) {
            this.Invoke("SaveConfig", new object[] {
                        type,
                        id,
                        configurationXml});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSaveConfig(int type, string id, string configurationXml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SaveConfig", new object[] {
                        type,
                        id,
                        configurationXml}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSaveConfig(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void SaveConfigAsync(int type, string id, string configurationXml) {
            this.SaveConfigAsync(type, id, configurationXml, null);
        }
        
        /// <remarks/>
        public void SaveConfigAsync(int type, string id, string configurationXml, object userState) {
            if ((this.SaveConfigOperationCompleted == null)) {
                this.SaveConfigOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveConfigOperationCompleted);
            }
            this.InvokeAsync("SaveConfig", new object[] {
                        type,
                        id,
                        configurationXml}, this.SaveConfigOperationCompleted, userState);
        }
        
        private void OnSaveConfigOperationCompleted(object arg) {
            if ((this.SaveConfigCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveConfigCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration:DeleteConfig", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration", ResponseElementName="DeleteConfig_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool DeleteConfig(int type, string id) {
            object[] results = this.Invoke("DeleteConfig", new object[] {
                        type,
                        id});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteConfig(int type, string id, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteConfig", new object[] {
                        type,
                        id}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndDeleteConfig(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteConfigAsync(int type, string id) {
            this.DeleteConfigAsync(type, id, null);
        }
        
        /// <remarks/>
        public void DeleteConfigAsync(int type, string id, object userState) {
            if ((this.DeleteConfigOperationCompleted == null)) {
                this.DeleteConfigOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteConfigOperationCompleted);
            }
            this.InvokeAsync("DeleteConfig", new object[] {
                        type,
                        id}, this.DeleteConfigOperationCompleted, userState);
        }
        
        private void OnDeleteConfigOperationCompleted(object arg) {
            if ((this.DeleteConfigCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteConfigCompleted(this, new DeleteConfigCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration:UpdateDocType", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration", ResponseElementName="UpdateDocType_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioConfiguration", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool UpdateDocType(int oldType, string oldId, int newType, string newId) {
            object[] results = this.Invoke("UpdateDocType", new object[] {
                        oldType,
                        oldId,
                        newType,
                        newId});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdateDocType(int oldType, string oldId, int newType, string newId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateDocType", new object[] {
                        oldType,
                        oldId,
                        newType,
                        newId}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndUpdateDocType(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateDocTypeAsync(int oldType, string oldId, int newType, string newId) {
            this.UpdateDocTypeAsync(oldType, oldId, newType, newId, null);
        }
        
        /// <remarks/>
        public void UpdateDocTypeAsync(int oldType, string oldId, int newType, string newId, object userState) {
            if ((this.UpdateDocTypeOperationCompleted == null)) {
                this.UpdateDocTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateDocTypeOperationCompleted);
            }
            this.InvokeAsync("UpdateDocType", new object[] {
                        oldType,
                        oldId,
                        newType,
                        newId}, this.UpdateDocTypeOperationCompleted, userState);
        }
        
        private void OnUpdateDocTypeOperationCompleted(object arg) {
            if ((this.UpdateDocTypeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateDocTypeCompleted(this, new UpdateDocTypeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
