namespace Renlerio.NetSuite.Core.Sdk.Svc.Proxy {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// The SuiteTalk 2018.2 SOAP client (NetSuitePort_2018_2), in the shape wsdl.exe gives it,
    /// limited to the operations this library calls. Operations are virtual.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="NetSuiteBinding", Namespace="urn:platform_2018_2.webservices.netsuite.com")]
    [XmlIncludeAttribute(typeof(Record))]
    [XmlIncludeAttribute(typeof(BaseRef))]
    [XmlIncludeAttribute(typeof(SearchRecord))]
    [XmlIncludeAttribute(typeof(SearchRow))]
    [XmlIncludeAttribute(typeof(CustomFieldRef))]
    [XmlIncludeAttribute(typeof(SearchCustomField))]
    [XmlIncludeAttribute(typeof(SearchColumnField))]
    public partial class NetSuiteService : SoapHttpClientProtocol {

        public NetSuiteService() {
            this.Url = "https://webservices.netsuite.com/services/NetSuitePort_2018_2";
        }

        public Passport passport { get; set; }

        public Preferences preferences { get; set; }

        public SearchPreferences searchPreferences { get; set; }

        [SoapHeaderAttribute("preferences")]
        [SoapDocumentMethodAttribute("login", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("sessionResponse", Namespace=Xmlns.Messages)]
        public virtual SessionResponse login([XmlElementAttribute(Namespace=Xmlns.Messages)] Passport passport) {
            object[] results = this.Invoke("login", new object[] { passport });
            return ((SessionResponse)(results[0]));
        }

        [SoapHeaderAttribute("preferences")]
        [SoapDocumentMethodAttribute("ssoLogin", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("sessionResponse", Namespace=Xmlns.Messages)]
        public virtual SessionResponse ssoLogin([XmlElementAttribute(Namespace=Xmlns.Messages)] SsoPassport ssoPassport) {
            object[] results = this.Invoke("ssoLogin", new object[] { ssoPassport });
            return ((SessionResponse)(results[0]));
        }

        [SoapDocumentMethodAttribute("logout", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("sessionResponse", Namespace=Xmlns.Messages)]
        public virtual SessionResponse logout() {
            object[] results = this.Invoke("logout", new object[0]);
            return ((SessionResponse)(results[0]));
        }

        [SoapHeaderAttribute("passport")]
        [SoapHeaderAttribute("preferences")]
        [SoapDocumentMethodAttribute("add", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("writeResponse", Namespace=Xmlns.Messages)]
        public virtual WriteResponse add([XmlElementAttribute(Namespace=Xmlns.Messages)] Record record) {
            object[] results = this.Invoke("add", new object[] { record });
            return ((WriteResponse)(results[0]));
        }

        [SoapHeaderAttribute("passport")]
        [SoapHeaderAttribute("preferences")]
        [SoapDocumentMethodAttribute("update", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("writeResponse", Namespace=Xmlns.Messages)]
        public virtual WriteResponse update([XmlElementAttribute(Namespace=Xmlns.Messages)] Record record) {
            object[] results = this.Invoke("update", new object[] { record });
            return ((WriteResponse)(results[0]));
        }

        [SoapHeaderAttribute("passport")]
        [SoapHeaderAttribute("preferences")]
        [SoapDocumentMethodAttribute("delete", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("writeResponse", Namespace=Xmlns.Messages)]
        public virtual WriteResponse delete([XmlElementAttribute(Namespace=Xmlns.Messages)] BaseRef baseRef, [XmlElementAttribute(Namespace=Xmlns.Messages)] DeletionReason deletionReason) {
            object[] results = this.Invoke("delete", new object[] { baseRef, deletionReason });
            return ((WriteResponse)(results[0]));
        }

        [SoapHeaderAttribute("passport")]
        [SoapHeaderAttribute("preferences")]
        [SoapDocumentMethodAttribute("get", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("readResponse", Namespace=Xmlns.Core)]
        public virtual ReadResponse get([XmlElementAttribute(Namespace=Xmlns.Messages)] BaseRef baseRef) {
            object[] results = this.Invoke("get", new object[] { baseRef });
            return ((ReadResponse)(results[0]));
        }

        [SoapHeaderAttribute("passport")]
        [SoapHeaderAttribute("preferences")]
        [SoapDocumentMethodAttribute("getList", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("readResponseList", Namespace=Xmlns.Core)]
        public virtual ReadResponseList getList([XmlElementAttribute("baseRef", Namespace=Xmlns.Messages)] BaseRef[] baseRef) {
            object[] results = this.Invoke("getList", new object[] { baseRef });
            return ((ReadResponseList)(results[0]));
        }

        [SoapHeaderAttribute("passport")]
        [SoapHeaderAttribute("preferences")]
        [SoapDocumentMethodAttribute("getCustomizationId", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("getCustomizationIdResult", Namespace=Xmlns.Core)]
        public virtual GetCustomizationIdResult getCustomizationId([XmlElementAttribute(Namespace=Xmlns.Messages)] CustomizationType customizationType, [XmlElementAttribute(Namespace=Xmlns.Messages)] bool includeInactives) {
            object[] results = this.Invoke("getCustomizationId", new object[] { customizationType, includeInactives });
            return ((GetCustomizationIdResult)(results[0]));
        }

        [SoapHeaderAttribute("passport")]
        [SoapHeaderAttribute("preferences")]
        [SoapHeaderAttribute("searchPreferences")]
        [SoapDocumentMethodAttribute("search", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("searchResult", Namespace=Xmlns.Core)]
        public virtual SearchResult search([XmlElementAttribute(Namespace=Xmlns.Messages)] SearchRecord searchRecord) {
            object[] results = this.Invoke("search", new object[] { searchRecord });
            return ((SearchResult)(results[0]));
        }

        [SoapHeaderAttribute("passport")]
        [SoapHeaderAttribute("preferences")]
        [SoapHeaderAttribute("searchPreferences")]
        [SoapDocumentMethodAttribute("searchMoreWithId", RequestNamespace=Xmlns.Messages, ResponseNamespace=Xmlns.Messages, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("searchResult", Namespace=Xmlns.Core)]
        public virtual SearchResult searchMoreWithId([XmlElementAttribute(Namespace=Xmlns.Messages)] string searchId, [XmlElementAttribute(Namespace=Xmlns.Messages)] int pageIndex) {
            object[] results = this.Invoke("searchMoreWithId", new object[] { searchId, pageIndex });
            return ((SearchResult)(results[0]));
        }
    }

    /// <summary>
    /// XML namespaces of the SuiteTalk 2018.2 schemas.
    /// </summary>
    public static class Xmlns {
        public const string Messages = "urn:messages_2018_2.platform.webservices.netsuite.com";
        public const string Core = "urn:core_2018_2.platform.webservices.netsuite.com";
        public const string Common = "urn:common_2018_2.platform.webservices.netsuite.com";
        public const string CoreTypes = "urn:types.core_2018_2.platform.webservices.netsuite.com";
        public const string Sales = "urn:sales_2018_2.transactions.webservices.netsuite.com";
        public const string Inventory = "urn:inventory_2018_2.transactions.webservices.netsuite.com";
        public const string Accounting = "urn:accounting_2018_2.lists.webservices.netsuite.com";
        public const string Relationships = "urn:relationships_2018_2.lists.webservices.netsuite.com";
        public const string Employees = "urn:employees_2018_2.lists.webservices.netsuite.com";
        public const string SupplyChain = "urn:supplychain_2018_2.lists.webservices.netsuite.com";
        public const string Customization = "urn:customization_2018_2.setup.webservices.netsuite.com";
        public const string CustomizationTypes = "urn:types.customization_2018_2.setup.webservices.netsuite.com";
    }
}
