namespace Renlerio.MSNav.Core.WebService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RenlerioUiSetup_Binding", Namespace="urn:microsoft-dynamics-schemas/page/renleriouisetup")]
    public partial class RenlerioUiSetup_Service : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public RenlerioUiSetup_Service() {
            this.Url = "http://navserver.example:7047/NAV/WS/CRONUS%20International%20Ltd/Page/RenlerioUiSetup";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:Read", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="Read_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("RenlerioUiSetup")]
        public RenlerioUiSetup Read(string ObjectType, int ObjectID, int ButtonID) {
            object[] results = this.Invoke("Read", new object[] {
                        ObjectType,
                        ObjectID,
                        ButtonID});
            return ((RenlerioUiSetup)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:ReadByRecId", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="ReadByRecId_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("RenlerioUiSetup")]
        public RenlerioUiSetup ReadByRecId(string recId) {
            object[] results = this.Invoke("ReadByRecId", new object[] {
                        recId});
            return ((RenlerioUiSetup)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:ReadMultiple", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="ReadMultiple_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("ReadMultiple_Result")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public RenlerioUiSetup[] ReadMultiple([System.Xml.Serialization.XmlElementAttribute("filter")] RenlerioUiSetup_Filter[] filter, string bookmarkKey, int setSize) {
            object[] results = this.Invoke("ReadMultiple", new object[] {
                        filter,
                        bookmarkKey,
                        setSize});
            return ((RenlerioUiSetup[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:IsUpdated", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="IsUpdated_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool IsUpdated(string Key) {
            object[] results = this.Invoke("IsUpdated", new object[] {
                        Key});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:GetRecIdFromKey", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="GetRecIdFromKey_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public string GetRecIdFromKey(string Key) {
            object[] results = this.Invoke("GetRecIdFromKey", new object[] {
                        Key});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:Create", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="Create_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Create(ref RenlerioUiSetup RenlerioUiSetup) {
            object[] results = this.Invoke("Create", new object[] {
                        RenlerioUiSetup});
            RenlerioUiSetup = ((RenlerioUiSetup)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:CreateMultiple", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="CreateMultiple_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateMultiple([System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] ref RenlerioUiSetup[] RenlerioUiSetup_List) {
            object[] results = this.Invoke("CreateMultiple", new object[] {
                        RenlerioUiSetup_List});
            RenlerioUiSetup_List = ((RenlerioUiSetup[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:Update", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="Update_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Update(ref RenlerioUiSetup RenlerioUiSetup) {
            object[] results = this.Invoke("Update", new object[] {
                        RenlerioUiSetup});
            RenlerioUiSetup = ((RenlerioUiSetup)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:UpdateMultiple", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="UpdateMultiple_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateMultiple([System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] ref RenlerioUiSetup[] RenlerioUiSetup_List) {
            object[] results = this.Invoke("UpdateMultiple", new object[] {
                        RenlerioUiSetup_List});
            RenlerioUiSetup_List = ((RenlerioUiSetup[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:microsoft-dynamics-schemas/page/renleriouisetup:Delete", RequestNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", ResponseElementName="Delete_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/renleriouisetup", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return_value")]
        public bool Delete(string Key) {
            object[] results = this.Invoke("Delete", new object[] {
                        Key});
            return ((bool)(results[0]));
        }
        
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:microsoft-dynamics-schemas/page/renleriouisetup")]
    public partial class RenlerioUiSetup {
        
        private string keyField;
        
        private ObjectType objectTypeField;
        
        private bool objectTypeFieldSpecified;
        
        private int objectIDField;
        
        private bool objectIDFieldSpecified;
        
        private int buttonIDField;
        
        private bool buttonIDFieldSpecified;
        
        private bool isUIEnabledField;
        
        private bool isUIEnabledFieldSpecified;
        
        private int displayWidthField;
        
        private bool displayWidthFieldSpecified;
        
        private int displayHeightField;
        
        private bool displayHeightFieldSpecified;
        
        /// <remarks/>
        public string Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        /// <remarks/>
        public ObjectType ObjectType {
            get {
                return this.objectTypeField;
            }
            set {
                this.objectTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ObjectTypeSpecified {
            get {
                return this.objectTypeFieldSpecified;
            }
            set {
                this.objectTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int ObjectID {
            get {
                return this.objectIDField;
            }
            set {
                this.objectIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ObjectIDSpecified {
            get {
                return this.objectIDFieldSpecified;
            }
            set {
                this.objectIDFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int ButtonID {
            get {
                return this.buttonIDField;
            }
            set {
                this.buttonIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ButtonIDSpecified {
            get {
                return this.buttonIDFieldSpecified;
            }
            set {
                this.buttonIDFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public bool IsUIEnabled {
            get {
                return this.isUIEnabledField;
            }
            set {
                this.isUIEnabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsUIEnabledSpecified {
            get {
                return this.isUIEnabledFieldSpecified;
            }
            set {
                this.isUIEnabledFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int DisplayWidth {
            get {
                return this.displayWidthField;
            }
            set {
                this.displayWidthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisplayWidthSpecified {
            get {
                return this.displayWidthFieldSpecified;
            }
            set {
                this.displayWidthFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int DisplayHeight {
            get {
                return this.displayHeightField;
            }
            set {
                this.displayHeightField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisplayHeightSpecified {
            get {
                return this.displayHeightFieldSpecified;
            }
            set {
                this.displayHeightFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:microsoft-dynamics-schemas/page/renleriouisetup")]
    public enum ObjectType {
        
        /// <remarks/>
        TableData,
        
        /// <remarks/>
        Table,
        
        /// <remarks/>
        Form,
        
        /// <remarks/>
        Report,
        
        /// <remarks/>
        Dataport,
        
        /// <remarks/>
        Codeunit,
        
        /// <remarks/>
        XMLport,
        
        /// <remarks/>
        MenuSuite,
        
        /// <remarks/>
        Page,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:microsoft-dynamics-schemas/page/renleriouisetup")]
    public partial class RenlerioUiSetup_Filter {
        
        private RenlerioUiSetup_Fields fieldField;
        
        private string criteriaField;
        
        /// <remarks/>
        public RenlerioUiSetup_Fields Field {
            get {
                return this.fieldField;
            }
            set {
                this.fieldField = value;
            }
        }
        
        /// <remarks/>
        public string Criteria {
            get {
                return this.criteriaField;
            }
            set {
                this.criteriaField = value;
            }
        }
    }
}
