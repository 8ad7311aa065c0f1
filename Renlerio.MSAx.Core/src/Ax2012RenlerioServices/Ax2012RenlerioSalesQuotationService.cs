namespace Renlerio.MSAx.Core.Ax2012RenlerioServices
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceGetChangedKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public class SalesSalesQuotationServiceGetChangedKeysRequest
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public System.DateTime _changedDateTime;
        
        public SalesSalesQuotationServiceGetChangedKeysRequest()
        {
        }
        
        public SalesSalesQuotationServiceGetChangedKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime)
        {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
            this._changedDateTime = _changedDateTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceGetChangedKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public class SalesSalesQuotationServiceGetChangedKeysResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public SalesSalesQuotationServiceGetChangedKeysResponse()
        {
        }
        
        public SalesSalesQuotationServiceGetChangedKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage)
        {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceGetKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public class SalesSalesQuotationServiceGetKeysResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public SalesSalesQuotationServiceGetKeysResponse()
        {
        }
        
        public SalesSalesQuotationServiceGetKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage)
        {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
}
