namespace Renlerio.MSNav.Core.WebService  {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RenlerioIntegrationService_Binding", Namespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService")]
    public class RenlerioIntegrationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback WhoAmIOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReadConfigOperationCompleted;
        
        private System.Threading.SendOrPostCallback RecalculateProdOrderOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetExtensionVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReadSettingOperationCompleted;
        
        private System.Threading.SendOrPostCallback CopyConfigurationOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckRoleMemberOperationCompleted;
        
        private System.Threading.SendOrPostCallback TryReadSettingOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteConfigOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveConfigOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveSettingOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteSettingOperationCompleted;
        
        private System.Threading.SendOrPostCallback CountNavUsersOperationCompleted;
        
        private System.Threading.SendOrPostCallback CountRoleMembersOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateReservationOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateDocTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNavLicenseCountOperationCompleted;
        
        public RenlerioIntegrationService() {
            this.Url = "http://navserver.example:7047/NAV/WS/CRONUS%20International%20Ltd/Codeunit/" +
                "RenlerioIntegrationService";
        }
        
        public event WhoAmICompletedEventHandler WhoAmICompleted;
        
        public event ReadConfigCompletedEventHandler ReadConfigCompleted;
        
        public event RecalculateProdOrderCompletedEventHandler RecalculateProdOrderCompleted;
        
        public event GetExtensionVersionCompletedEventHandler GetExtensionVersionCompleted;
        
        public event ReadSettingCompletedEventHandler ReadSettingCompleted;
        
        public event CopyConfigurationCompletedEventHandler CopyConfigurationCompleted;
        
        public event CheckRoleMemberCompletedEventHandler CheckRoleMemberCompleted;
        
        public event TryReadSettingCompletedEventHandler TryReadSettingCompleted;
        
        public event DeleteConfigCompletedEventHandler DeleteConfigCompleted;
        
        public event SaveConfigCompletedEventHandler SaveConfigCompleted;
        
        public event SaveSettingCompletedEventHandler SaveSettingCompleted;
        
        public event DeleteSettingCompletedEventHandler DeleteSettingCompleted;
        
        public event CountNavUsersCompletedEventHandler CountNavUsersCompleted;
        
        public event CountRoleMembersCompletedEventHandler CountRoleMembersCompleted;
        
        public event CreateReservationCompletedEventHandler CreateReservationCompleted;
        
        public event UpdateDocTypeCompletedEventHandler UpdateDocTypeCompleted;
        
        public event GetNavLicenseCountCompletedEventHandler GetNavLicenseCountCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:WhoAmI", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="WhoAmI_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void WhoAmI(ref string outCompanyName, ref string outUserId) {
            object[] results = this.Invoke("WhoAmI", new object[] {
                        outCompanyName,
                        outUserId});
            outCompanyName = ((string)(results[0]));
            outUserId = ((string)(results[1]));
        }
        
        public System.IAsyncResult BeginWhoAmI(string outCompanyName, string outUserId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("WhoAmI", new object[] {
                        outCompanyName,
                        outUserId}, callback, asyncState);
        }
        
        public void EndWhoAmI(System.IAsyncResult asyncResult, out string outCompanyName, out string outUserId) {
            object[] results = this.EndInvoke(asyncResult);
            outCompanyName = ((string)(results[0]));
            outUserId = ((string)(results[1]));
        }
        
        public void WhoAmIAsync(string outCompanyName, string outUserId) {
            this.WhoAmIAsync(outCompanyName, outUserId, null);
        }
        
        public void WhoAmIAsync(string outCompanyName, string outUserId, object userState) {
            if ((this.WhoAmIOperationCompleted == null)) {
                this.WhoAmIOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWhoAmIOperationCompleted);
            }
            this.InvokeAsync("WhoAmI", new object[] {
                        outCompanyName,
                        outUserId}, this.WhoAmIOperationCompleted, userState);
        }
        
        private void OnWhoAmIOperationCompleted(object arg) {
            if ((this.WhoAmICompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WhoAmICompleted(this, new WhoAmICompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:ReadConfig", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="ReadConfig_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ReadConfig(int type, string id, ref string configurationXml) {
            object[] results = this.Invoke("ReadConfig", new object[] {
                        type,
                        id,
                        configurationXml});
            configurationXml = ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginReadConfig(int type, string id, string configurationXml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadConfig", new object[] {
                        type,
                        id,
                        configurationXml}, callback, asyncState);
        }
        
        public void EndReadConfig(System.IAsyncResult asyncResult, out string configurationXml) {
            object[] results = this.EndInvoke(asyncResult);
            configurationXml = ((string)(results[0]));
        }
        
        public void ReadConfigAsync(int type, string id, string configurationXml) {
            this.ReadConfigAsync(type, id, configurationXml, null);
        }
        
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:RecalculateProdOrder", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="RecalculateProdOrder_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RecalculateProdOrder(int prodOrderStatus, string prodOrderNo, [System.Xml.Serialization.XmlElementAttribute(DataType="date")] System.DateTime dueDate) {
            this.Invoke("RecalculateProdOrder", new object[] {
                        prodOrderStatus,
                        prodOrderNo,
                        dueDate});
        }
        
        public System.IAsyncResult BeginRecalculateProdOrder(int prodOrderStatus, string prodOrderNo, System.DateTime dueDate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RecalculateProdOrder", new object[] {
                        prodOrderStatus,
                        prodOrderNo,
                        dueDate}, callback, asyncState);
        }
        
        public void EndRecalculateProdOrder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void RecalculateProdOrderAsync(int prodOrderStatus, string prodOrderNo, System.DateTime dueDate) {
            this.RecalculateProdOrderAsync(prodOrderStatus, prodOrderNo, dueDate, null);
        }
        
        public void RecalculateProdOrderAsync(int prodOrderStatus, string prodOrderNo, System.DateTime dueDate, object userState) {
            if ((this.RecalculateProdOrderOperationCompleted == null)) {
                this.RecalculateProdOrderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRecalculateProdOrderOperationCompleted);
            }
            this.InvokeAsync("RecalculateProdOrder", new object[] {
                        prodOrderStatus,
                        prodOrderNo,
                        dueDate}, this.RecalculateProdOrderOperationCompleted, userState);
        }
        
        private void OnRecalculateProdOrderOperationCompleted(object arg) {
            if ((this.RecalculateProdOrderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RecalculateProdOrderCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:GetExtensi" +
            "onVersion", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="GetExtensionVersion_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public string GetExtensionVersion() {
            object[] results = this.Invoke("GetExtensionVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetExtensionVersion(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetExtensionVersion", new object[0], callback, asyncState);
        }
        
        public string EndGetExtensionVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void GetExtensionVersionAsync() {
            this.GetExtensionVersionAsync(null);
        }
        
        public void GetExtensionVersionAsync(object userState) {
            if ((this.GetExtensionVersionOperationCompleted == null)) {
                this.GetExtensionVersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExtensionVersionOperationCompleted);
            }
            this.InvokeAsync("GetExtensionVersion", new object[0], this.GetExtensionVersionOperationCompleted, userState);
        }
        
        private void OnGetExtensionVersionOperationCompleted(object arg) {
            if ((this.GetExtensionVersionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExtensionVersionCompleted(this, new GetExtensionVersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:ReadSetting", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="ReadSetting_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ReadSetting(string name, ref string value) {
            object[] results = this.Invoke("ReadSetting", new object[] {
                        name,
                        value});
            value = ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginReadSetting(string name, string value, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadSetting", new object[] {
                        name,
                        value}, callback, asyncState);
        }
        
        public void EndReadSetting(System.IAsyncResult asyncResult, out string value) {
            object[] results = this.EndInvoke(asyncResult);
            value = ((string)(results[0]));
        }
        
        public void ReadSettingAsync(string name, string value) {
            this.ReadSettingAsync(name, value, null);
        }
        
        public void ReadSettingAsync(string name, string value, object userState) {
            if ((this.ReadSettingOperationCompleted == null)) {
                this.ReadSettingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadSettingOperationCompleted);
            }
            this.InvokeAsync("ReadSetting", new object[] {
                        name,
                        value}, this.ReadSettingOperationCompleted, userState);
        }
        
        private void OnReadSettingOperationCompleted(object arg) {
            if ((this.ReadSettingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadSettingCompleted(this, new ReadSettingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:CopyConfi" +
            "guration", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="CopyConfiguration_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool CopyConfiguration(int srcDocType, string srcDocNo, int dstDocType, string dstDocNo) {
            object[] results = this.Invoke("CopyConfiguration", new object[] {
                        srcDocType,
                        srcDocNo,
                        dstDocType,
                        dstDocNo});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginCopyConfiguration(int srcDocType, string srcDocNo, int dstDocType, string dstDocNo, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CopyConfiguration", new object[] {
                        srcDocType,
                        srcDocNo,
                        dstDocType,
                        dstDocNo}, callback, asyncState);
        }
        
        public bool EndCopyConfiguration(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void CopyConfigurationAsync(int srcDocType, string srcDocNo, int dstDocType, string dstDocNo) {
            this.CopyConfigurationAsync(srcDocType, srcDocNo, dstDocType, dstDocNo, null);
        }
        
        public void CopyConfigurationAsync(int srcDocType, string srcDocNo, int dstDocType, string dstDocNo, object userState) {
            if ((this.CopyConfigurationOperationCompleted == null)) {
                this.CopyConfigurationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCopyConfigurationOperationCompleted);
            }
            this.InvokeAsync("CopyConfiguration", new object[] {
                        srcDocType,
                        srcDocNo,
                        dstDocType,
                        dstDocNo}, this.CopyConfigurationOperationCompleted, userState);
        }
        
        private void OnCopyConfigurationOperationCompleted(object arg) {
            if ((this.CopyConfigurationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CopyConfigurationCompleted(this, new CopyConfigurationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:CheckRol" +
            "eMember", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="CheckRoleMember_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool CheckRoleMember(string loginId, string roleId) {
            object[] results = this.Invoke("CheckRoleMember", new object[] {
                        loginId,
                        roleId});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckRoleMember(string loginId, string roleId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckRoleMember", new object[] {
                        loginId,
                        roleId}, callback, asyncState);
        }
        
        public bool EndCheckRoleMember(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void CheckRoleMemberAsync(string loginId, string roleId) {
            this.CheckRoleMemberAsync(loginId, roleId, null);
        }
        
        public void CheckRoleMemberAsync(string loginId, string roleId, object userState) {
            if ((this.CheckRoleMemberOperationCompleted == null)) {
                this.CheckRoleMemberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckRoleMemberOperationCompleted);
            }
            this.InvokeAsync("CheckRoleMember", new object[] {
                        loginId,
                        roleId}, this.CheckRoleMemberOperationCompleted, userState);
        }
        
        private void OnCheckRoleMemberOperationCompleted(object arg) {
            if ((this.CheckRoleMemberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckRoleMemberCompleted(this, new CheckRoleMemberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:TryRead" +
            "Setting", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="TryReadSetting_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool TryReadSetting(string name, ref string value) {
            object[] results = this.Invoke("TryReadSetting", new object[] {
                        name,
                        value});
            value = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginTryReadSetting(string name, string value, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TryReadSetting", new object[] {
                        name,
                        value}, callback, asyncState);
        }
        
        public bool EndTryReadSetting(System.IAsyncResult asyncResult, out string value) {
            object[] results = this.EndInvoke(asyncResult);
            value = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void TryReadSettingAsync(string name, string value) {
            this.TryReadSettingAsync(name, value, null);
        }
        
        public void TryReadSettingAsync(string name, string value, object userState) {
            if ((this.TryReadSettingOperationCompleted == null)) {
                this.TryReadSettingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTryReadSettingOperationCompleted);
            }
            this.InvokeAsync("TryReadSetting", new object[] {
                        name,
                        value}, this.TryReadSettingOperationCompleted, userState);
        }
        
        private void OnTryReadSettingOperationCompleted(object arg) {
            if ((this.TryReadSettingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TryReadSettingCompleted(this, new TryReadSettingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:DeleteC" +
            "onfig", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="DeleteConfig_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool DeleteConfig(int type, string id) {
            object[] results = this.Invoke("DeleteConfig", new object[] {
                        type,
                        id});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginDeleteConfig(int type, string id, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteConfig", new object[] {
                        type,
                        id}, callback, asyncState);
        }
        
        public bool EndDeleteConfig(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void DeleteConfigAsync(int type, string id) {
            this.DeleteConfigAsync(type, id, null);
        }
        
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:SaveCon" +
            "fig", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="SaveConfig_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveConfig(int type, string id, string configurationXml) {
            this.Invoke("SaveConfig", new object[] {
                        type,
                        id,
                        configurationXml});
        }
        
        public System.IAsyncResult BeginSaveConfig(int type, string id, string configurationXml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SaveConfig", new object[] {
                        type,
                        id,
                        configurationXml}, callback, asyncState);
        }
        
        public void EndSaveConfig(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void SaveConfigAsync(int type, string id, string configurationXml) {
            this.SaveConfigAsync(type, id, configurationXml, null);
        }
        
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:SaveSet" +
            "ting", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="SaveSetting_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveSetting(string name, string value) {
            this.Invoke("SaveSetting", new object[] {
                        name,
                        value});
        }
        
        public System.IAsyncResult BeginSaveSetting(string name, string value, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SaveSetting", new object[] {
                        name,
                        value}, callback, asyncState);
        }
        
        public void EndSaveSetting(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void SaveSettingAsync(string name, string value) {
            this.SaveSettingAsync(name, value, null);
        }
        
        public void SaveSettingAsync(string name, string value, object userState) {
            if ((this.SaveSettingOperationCompleted == null)) {
                this.SaveSettingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveSettingOperationCompleted);
            }
            this.InvokeAsync("SaveSetting", new object[] {
                        name,
                        value}, this.SaveSettingOperationCompleted, userState);
        }
        
        private void OnSaveSettingOperationCompleted(object arg) {
            if ((this.SaveSettingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveSettingCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:DeleteS" +
            "etting", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="DeleteSetting_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool DeleteSetting(string name) {
            object[] results = this.Invoke("DeleteSetting", new object[] {
                        name});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginDeleteSetting(string name, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteSetting", new object[] {
                        name}, callback, asyncState);
        }
        
        public bool EndDeleteSetting(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void DeleteSettingAsync(string name) {
            this.DeleteSettingAsync(name, null);
        }
        
        public void DeleteSettingAsync(string name, object userState) {
            if ((this.DeleteSettingOperationCompleted == null)) {
                this.DeleteSettingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteSettingOperationCompleted);
            }
            this.InvokeAsync("DeleteSetting", new object[] {
                        name}, this.DeleteSettingOperationCompleted, userState);
        }
        
        private void OnDeleteSettingOperationCompleted(object arg) {
            if ((this.DeleteSettingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteSettingCompleted(this, new DeleteSettingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:CountNa" +
            "vUsers", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="CountNavUsers_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public int CountNavUsers() {
            object[] results = this.Invoke("CountNavUsers", new object[0]);
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginCountNavUsers(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CountNavUsers", new object[0], callback, asyncState);
        }
        
        public int EndCountNavUsers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void CountNavUsersAsync() {
            this.CountNavUsersAsync(null);
        }
        
        public void CountNavUsersAsync(object userState) {
            if ((this.CountNavUsersOperationCompleted == null)) {
                this.CountNavUsersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCountNavUsersOperationCompleted);
            }
            this.InvokeAsync("CountNavUsers", new object[0], this.CountNavUsersOperationCompleted, userState);
        }
        
        private void OnCountNavUsersOperationCompleted(object arg) {
            if ((this.CountNavUsersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CountNavUsersCompleted(this, new CountNavUsersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:CountRo" +
            "leMembers", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="CountRoleMembers_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public int CountRoleMembers(string roleId) {
            object[] results = this.Invoke("CountRoleMembers", new object[] {
                        roleId});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginCountRoleMembers(string roleId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CountRoleMembers", new object[] {
                        roleId}, callback, asyncState);
        }
        
        public int EndCountRoleMembers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void CountRoleMembersAsync(string roleId) {
            this.CountRoleMembersAsync(roleId, null);
        }
        
        public void CountRoleMembersAsync(string roleId, object userState) {
            if ((this.CountRoleMembersOperationCompleted == null)) {
                this.CountRoleMembersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCountRoleMembersOperationCompleted);
            }
            this.InvokeAsync("CountRoleMembers", new object[] {
                        roleId}, this.CountRoleMembersOperationCompleted, userState);
        }
        
        private void OnCountRoleMembersOperationCompleted(object arg) {
            if ((this.CountRoleMembersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CountRoleMembersCompleted(this, new CountRoleMembersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:CreateR" +
            "eservation", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="CreateReservation_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool CreateReservation(string salesOrderNo, int salesLineNo, int prodOrderStatus, string prodOrderNo, int prodOrderLineNo) {
            object[] results = this.Invoke("CreateReservation", new object[] {
                        salesOrderNo,
                        salesLineNo,
                        prodOrderStatus,
                        prodOrderNo,
                        prodOrderLineNo});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginCreateReservation(string salesOrderNo, int salesLineNo, int prodOrderStatus, string prodOrderNo, int prodOrderLineNo, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateReservation", new object[] {
                        salesOrderNo,
                        salesLineNo,
                        prodOrderStatus,
                        prodOrderNo,
                        prodOrderLineNo}, callback, asyncState);
        }
        
        public bool EndCreateReservation(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void CreateReservationAsync(string salesOrderNo, int salesLineNo, int prodOrderStatus, string prodOrderNo, int prodOrderLineNo) {
            this.CreateReservationAsync(salesOrderNo, salesLineNo, prodOrderStatus, prodOrderNo, prodOrderLineNo, null);
        }
        
        public void CreateReservationAsync(string salesOrderNo, int salesLineNo, int prodOrderStatus, string prodOrderNo, int prodOrderLineNo, object userState) {
            if ((this.CreateReservationOperationCompleted == null)) {
                this.CreateReservationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateReservationOperationCompleted);
            }
            this.InvokeAsync("CreateReservation", new object[] {
                        salesOrderNo,
                        salesLineNo,
                        prodOrderStatus,
                        prodOrderNo,
                        prodOrderLineNo}, this.CreateReservationOperationCompleted, userState);
        }
        
        private void OnCreateReservationOperationCompleted(object arg) {
            if ((this.CreateReservationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateReservationCompleted(this, new CreateReservationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:UpdateD" +
            "ocType", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="UpdateDocType_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool UpdateDocType(int oldType, string oldId, int newType, string newId) {
            object[] results = this.Invoke("UpdateDocType", new object[] {
                        oldType,
                        oldId,
                        newType,
                        newId});
            return ((bool)(results[0]));
        }

        public System.IAsyncResult BeginUpdateDocType(int oldType, string oldId, int newType, string newId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateDocType", new object[] {
                        oldType,
                        oldId,
                        newType,
                        newId}, callback, asyncState);
        }

        public bool EndUpdateDocType(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        public void UpdateDocTypeAsync(int oldType, string oldId, int newType, string newId) {
            this.UpdateDocTypeAsync(oldType, oldId, newType, newId, null);
        }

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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService:GetNavLi" +
            "censeCount", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", ResponseElementName="GetNavLicenseCount_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public int GetNavLicenseCount() {
            object[] results = this.Invoke("GetNavLicenseCount", new object[0]);
            return ((int)(results[0]));
        }

        public System.IAsyncResult BeginGetNavLicenseCount(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetNavLicenseCount", new object[0], callback, asyncState);
        }

        public int EndGetNavLicenseCount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }

        public void GetNavLicenseCountAsync() {
            this.GetNavLicenseCountAsync(null);
        }

        public void GetNavLicenseCountAsync(object userState) {
            if ((this.GetNavLicenseCountOperationCompleted == null)) {
                this.GetNavLicenseCountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNavLicenseCountOperationCompleted);
            }
            this.InvokeAsync("GetNavLicenseCount", new object[0], this.GetNavLicenseCountOperationCompleted, userState);
        }
        
        private void OnGetNavLicenseCountOperationCompleted(object arg) {
            if ((this.GetNavLicenseCountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNavLicenseCountCompleted(this, new GetNavLicenseCountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}

#pragma warning restore 1591
