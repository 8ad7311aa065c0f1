namespace Renlerio.NetSuite.Core.Sdk.Svc.Proxy {
    // The SuiteTalk 2018.2 types this library uses, in the shape wsdl.exe gives them.

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssemblyItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NonInventorySaleItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DescriptionItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LotNumberedAssemblyItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SerializedAssemblyItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceSaleItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServicePurchaseItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceResaleItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LotNumberedInventoryItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SerializedInventoryItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Estimate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesOrder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Opportunity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WorkOrder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Customer))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Employee))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingRouting))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecord))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecordType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomList))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionBodyCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionColumnCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemOptionCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomFieldType))]
    public abstract partial class Record {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RecordRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecordRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomizationRef))]
    public abstract partial class BaseRef {
        public string name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class RecordRef : BaseRef {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public RecordType type { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool typeSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class CustomRecordRef : BaseRef {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string typeId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scriptId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class CustomizationRef : BaseRef {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scriptId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public RecordType type { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool typeSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class ListOrRecordRef {
        public string name { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string typeId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlRootAttribute("passport", Namespace=Xmlns.Messages, IsNullable=false)]
    public partial class Passport : System.Web.Services.Protocols.SoapHeader {
        public string email { get; set; }
        public string password { get; set; }
        public string account { get; set; }
        public RecordRef role { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SsoPassport {
        public string partnerId { get; set; }
        public string partnerAccount { get; set; }
        public string partnerUserId { get; set; }
        public string authenticationToken { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class StatusDetail {
        public string code { get; set; }
        public string message { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public StatusDetailType type { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class Status {
        [System.Xml.Serialization.XmlElementAttribute("statusDetail")]
        public StatusDetail[] statusDetail { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool isSuccess { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class ReadResponse {
        public Status status { get; set; }
        public Record record { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class ReadResponseList {
        public Status status { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("readResponse")]
        public ReadResponse[] readResponse { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class WriteResponse {
        public Status status { get; set; }
        public BaseRef baseRef { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class WsRole {
        public RecordRef role { get; set; }
        public bool isDefault { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isDefaultSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SessionResponse {
        public Status status { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("wsRole", IsNullable=false)]
        public WsRole[] wsRoleList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class DeletionReason {
        public RecordRef deletionReasonCode { get; set; }
        public string deletionReasonMemo { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class CustomizationType {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public GetCustomizationType getCustomizationType { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool getCustomizationTypeSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class GetCustomizationIdResult {
        public Status status { get; set; }
        public int totalRecords { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customizationRef", IsNullable=false)]
        public CustomizationRef[] customizationRefList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Messages)]
    [System.Xml.Serialization.XmlRootAttribute("preferences", Namespace=Xmlns.Messages, IsNullable=false)]
    public partial class Preferences : System.Web.Services.Protocols.SoapHeader {
        public bool warningAsError { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool warningAsErrorSpecified { get; set; }
        public bool ignoreReadOnlyFields { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ignoreReadOnlyFieldsSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Messages)]
    [System.Xml.Serialization.XmlRootAttribute("searchPreferences", Namespace=Xmlns.Messages, IsNullable=false)]
    public partial class SearchPreferences : System.Web.Services.Protocols.SoapHeader {
        public bool bodyFieldsOnly { get; set; }
        public bool returnSearchColumns { get; set; }
        public int pageSize { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pageSizeSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchResult {
        public Status status { get; set; }
        public int totalRecords { get; set; }
        public int pageSize { get; set; }
        public int totalPages { get; set; }
        public int pageIndex { get; set; }
        public string searchId { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("record", IsNullable=false)]
        public Record[] recordList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("searchRow", IsNullable=false)]
        public SearchRow[] searchRowList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchRecordBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSearch))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSearchAdvanced))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionSearch))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionSearchAdvanced))]
    public abstract partial class SearchRecord {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmployeeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecordSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingRoutingSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionSearchBasic))]
    public abstract partial class SearchRecordBasic : SearchRecord {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionSearchRow))]
    public abstract partial class SearchRow {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionSearchRowBasic))]
    public abstract partial class SearchRowBasic : SearchRow {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchStringField {
        public string searchValue { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SearchStringFieldOperator @operator { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operatorSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchMultiSelectField {
        [System.Xml.Serialization.XmlElementAttribute("searchValue")]
        public RecordRef[] searchValue { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SearchMultiSelectFieldOperator @operator { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operatorSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchEnumMultiSelectField {
        [System.Xml.Serialization.XmlElementAttribute("searchValue")]
        public string[] searchValue { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SearchEnumMultiSelectFieldOperator @operator { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operatorSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchBooleanCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchStringCustomField))]
    public abstract partial class SearchCustomField {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scriptId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchBooleanCustomField : SearchCustomField {
        public bool searchValue { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool searchValueSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchStringCustomField : SearchCustomField {
        public string searchValue { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SearchStringFieldOperator @operator { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operatorSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchColumnStringField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchColumnSelectField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchColumnEnumSelectField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchColumnDoubleField))]
    public abstract partial class SearchColumnField {
        public string customLabel { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchColumnStringField : SearchColumnField {
        public string searchValue { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchColumnSelectField : SearchColumnField {
        public RecordRef searchValue { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchColumnEnumSelectField : SearchColumnField {
        public string searchValue { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SearchColumnDoubleField : SearchColumnField {
        public double searchValue { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool searchValueSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StringCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LongCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DoubleCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BooleanCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SelectCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MultiSelectCustomFieldRef))]
    public abstract partial class CustomFieldRef {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scriptId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class StringCustomFieldRef : CustomFieldRef {
        public string value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class LongCustomFieldRef : CustomFieldRef {
        public long value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class DoubleCustomFieldRef : CustomFieldRef {
        public double value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class BooleanCustomFieldRef : CustomFieldRef {
        public bool value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class DateCustomFieldRef : CustomFieldRef {
        public System.DateTime value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class SelectCustomFieldRef : CustomFieldRef {
        public ListOrRecordRef value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Core)]
    public partial class MultiSelectCustomFieldRef : CustomFieldRef {
        [System.Xml.Serialization.XmlElementAttribute("value")]
        public ListOrRecordRef[] value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Common)]
    public partial class ItemSearchBasic : SearchRecordBasic {
        public SearchStringField displayName { get; set; }
        public SearchMultiSelectField externalId { get; set; }
        public SearchMultiSelectField internalId { get; set; }
        public SearchStringField itemId { get; set; }
        public SearchStringField salesDescription { get; set; }
        public SearchEnumMultiSelectField type { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Common)]
    public partial class EmployeeSearchBasic : SearchRecordBasic {
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public SearchCustomField[] customFieldList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Common)]
    public partial class CustomRecordSearchBasic : SearchRecordBasic {
        public RecordRef recType { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public SearchCustomField[] customFieldList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Common)]
    public partial class ManufacturingRoutingSearchBasic : SearchRecordBasic {
        public SearchMultiSelectField item { get; set; }
        public SearchStringField name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Common)]
    public partial class TransactionSearchBasic : SearchRecordBasic {
        public SearchMultiSelectField internalId { get; set; }
        public SearchStringField recordType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Common)]
    public partial class ItemSearchRowBasic : SearchRowBasic {
        [System.Xml.Serialization.XmlElementAttribute("basePrice")]
        public SearchColumnDoubleField[] basePrice { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("displayName")]
        public SearchColumnStringField[] displayName { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("internalId")]
        public SearchColumnSelectField[] internalId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("itemId")]
        public SearchColumnStringField[] itemId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("purchaseDescription")]
        public SearchColumnStringField[] purchaseDescription { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("salesDescription")]
        public SearchColumnStringField[] salesDescription { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("type")]
        public SearchColumnEnumSelectField[] type { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Common)]
    public partial class TransactionSearchRowBasic : SearchRowBasic {
        [System.Xml.Serialization.XmlElementAttribute("internalId")]
        public SearchColumnSelectField[] internalId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("recordType")]
        public SearchColumnStringField[] recordType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class ItemSearch : SearchRecord {
        public ItemSearchBasic basic { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class ItemSearchAdvanced : SearchRecord {
        public ItemSearch criteria { get; set; }
        public ItemSearchRow columns { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchScriptId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class ItemSearchRow : SearchRow {
        public ItemSearchRowBasic basic { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class ItemMember {
        public string memberDescr { get; set; }
        public RecordRef item { get; set; }
        public double quantity { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantitySpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class ItemMemberList {

        public ItemMemberList() {
            this.replaceAll = true;
        }

        [System.Xml.Serialization.XmlElementAttribute("itemMember")]
        public ItemMember[] itemMember { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class InventoryItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class AssemblyItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        public ItemMemberList memberList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class NonInventorySaleItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class DescriptionItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class LotNumberedAssemblyItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        public ItemMemberList memberList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class SerializedAssemblyItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        public ItemMemberList memberList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class ServiceSaleItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class ServicePurchaseItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class ServiceResaleItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class LotNumberedInventoryItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Accounting)]
    public partial class SerializedInventoryItem : Record {
        public string itemId { get; set; }
        public string displayName { get; set; }
        public string salesDescription { get; set; }
        public string purchaseDescription { get; set; }
        public double cost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class TransactionSearch : SearchRecord {
        public TransactionSearchBasic basic { get; set; }
        public TransactionSearchBasic createdFromJoin { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class TransactionSearchAdvanced : SearchRecord {
        public TransactionSearch criteria { get; set; }
        public TransactionSearchRow columns { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchScriptId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class TransactionSearchRow : SearchRow {
        public TransactionSearchRowBasic basic { get; set; }
        public TransactionSearchRowBasic createdFromJoin { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class EstimateItem {
        public RecordRef item { get; set; }
        public long line { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lineSpecified { get; set; }
        public double quantity { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantitySpecified { get; set; }
        public string description { get; set; }
        public string rate { get; set; }
        public double amount { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class EstimateItemList {

        public EstimateItemList() {
            this.replaceAll = true;
        }

        [System.Xml.Serialization.XmlElementAttribute("item")]
        public EstimateItem[] item { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class Estimate : Record {
        public RecordRef createdFrom { get; set; }
        public RecordRef entity { get; set; }
        public string tranId { get; set; }
        public System.DateTime tranDate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tranDateSpecified { get; set; }
        public string memo { get; set; }
        public double total { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalSpecified { get; set; }
        public string title { get; set; }
        public RecordRef opportunity { get; set; }
        public double altShippingCost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool altShippingCostSpecified { get; set; }
        public EstimateItemList itemList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class SalesOrderItem {
        public RecordRef item { get; set; }
        public long line { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lineSpecified { get; set; }
        public double quantity { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantitySpecified { get; set; }
        public string description { get; set; }
        public string rate { get; set; }
        public double amount { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountSpecified { get; set; }
        public RecordRef price { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class SalesOrderItemList {

        public SalesOrderItemList() {
            this.replaceAll = true;
        }

        [System.Xml.Serialization.XmlElementAttribute("item")]
        public SalesOrderItem[] item { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class SalesOrder : Record {
        public RecordRef createdFrom { get; set; }
        public RecordRef entity { get; set; }
        public string tranId { get; set; }
        public System.DateTime tranDate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tranDateSpecified { get; set; }
        public string memo { get; set; }
        public double total { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalSpecified { get; set; }
        public RecordRef opportunity { get; set; }
        public double altShippingCost { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool altShippingCostSpecified { get; set; }
        public SalesOrderItemList itemList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class OpportunityItem {
        public RecordRef item { get; set; }
        public long line { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lineSpecified { get; set; }
        public double quantity { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantitySpecified { get; set; }
        public string description { get; set; }
        public string rate { get; set; }
        public double amount { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class OpportunityItemList {

        public OpportunityItemList() {
            this.replaceAll = true;
        }

        [System.Xml.Serialization.XmlElementAttribute("item")]
        public OpportunityItem[] item { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Sales)]
    public partial class Opportunity : Record {
        public RecordRef createdFrom { get; set; }
        public RecordRef entity { get; set; }
        public string tranId { get; set; }
        public System.DateTime tranDate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tranDateSpecified { get; set; }
        public string memo { get; set; }
        public double total { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalSpecified { get; set; }
        public string title { get; set; }
        public double probability { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool probabilitySpecified { get; set; }
        public OpportunityItemList itemList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Inventory)]
    public partial class WorkOrderItem {
        public RecordRef item { get; set; }
        public long line { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lineSpecified { get; set; }
        public double quantity { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantitySpecified { get; set; }
        public string description { get; set; }
        public string rate { get; set; }
        public double amount { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Inventory)]
    public partial class WorkOrderItemList {

        public WorkOrderItemList() {
            this.replaceAll = true;
        }

        [System.Xml.Serialization.XmlElementAttribute("item")]
        public WorkOrderItem[] item { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Inventory)]
    public partial class WorkOrder : Record {
        public RecordRef createdFrom { get; set; }
        public RecordRef entity { get; set; }
        public string tranId { get; set; }
        public System.DateTime tranDate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tranDateSpecified { get; set; }
        public string memo { get; set; }
        public double total { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalSpecified { get; set; }
        public RecordRef assemblyItem { get; set; }
        public double quantity { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantitySpecified { get; set; }
        public RecordRef manufacturingRouting { get; set; }
        public bool isWip { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isWipSpecified { get; set; }
        public WorkOrderItemList itemList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Relationships)]
    public partial class Customer : Record {
        public string entityId { get; set; }
        public string companyName { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Employees)]
    public partial class EmployeeRoles {
        public RecordRef selectedRole { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Employees)]
    public partial class EmployeeRolesList {

        public EmployeeRolesList() {
            this.replaceAll = true;
        }

        [System.Xml.Serialization.XmlElementAttribute("roles")]
        public EmployeeRoles[] roles { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Employees)]
    public partial class Employee : Record {
        public string entityId { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        public EmployeeRolesList rolesList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.SupplyChain)]
    public partial class ManufacturingRoutingRoutingStep {
        public long operationSequence { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operationSequenceSpecified { get; set; }
        public string operationName { get; set; }
        public RecordRef manufacturingWorkCenter { get; set; }
        public double setupTime { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool setupTimeSpecified { get; set; }
        public double runRate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool runRateSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.SupplyChain)]
    public partial class ManufacturingRoutingRoutingStepList {

        public ManufacturingRoutingRoutingStepList() {
            this.replaceAll = true;
        }

        [System.Xml.Serialization.XmlElementAttribute("manufacturingRoutingRoutingStep")]
        public ManufacturingRoutingRoutingStep[] manufacturingRoutingRoutingStep { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.SupplyChain)]
    public partial class ManufacturingRouting : Record {
        public RecordRef item { get; set; }
        public string name { get; set; }
        public string memo { get; set; }
        public bool isDefault { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isDefaultSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("recordRef", Namespace=Xmlns.Core, IsNullable=false)]
        public RecordRef[] locationList { get; set; }
        public ManufacturingRoutingRoutingStepList routingStepList { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class CustomRecord : Record {
        public string name { get; set; }
        public RecordRef recType { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace=Xmlns.Core, IsNullable=false)]
        public CustomFieldRef[] customFieldList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scriptId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class CustomRecordType : Record {
        public string recordName { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scriptId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class CustomListCustomValue {
        public string value { get; set; }
        public long valueId { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool valueIdSpecified { get; set; }
        public bool isInactive { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInactiveSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class CustomListCustomValueList {

        public CustomListCustomValueList() {
            this.replaceAll = true;
        }

        [System.Xml.Serialization.XmlElementAttribute("customValue")]
        public CustomListCustomValue[] customValue { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool replaceAll { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class CustomList : Record {
        public string name { get; set; }
        public CustomListCustomValueList customValueList { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scriptId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionBodyCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionColumnCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemOptionCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityCustomField))]
    public abstract partial class CustomFieldType : Record {
        public string label { get; set; }
        public CustomizationFieldType fieldType { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fieldTypeSpecified { get; set; }
        public RecordRef selectRecordType { get; set; }
        public bool isMandatory { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scriptId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class TransactionBodyCustomField : CustomFieldType {
        public bool bodySale { get; set; }
        public bool bodyOpportunity { get; set; }
        public bool bodyAssemblyBuild { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class TransactionColumnCustomField : CustomFieldType {
        public bool colSale { get; set; }
        public bool colOpportunity { get; set; }
        public bool colBuild { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class ItemOptionCustomField : CustomFieldType {
        public bool colSale { get; set; }
        public bool colOpportunity { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class ItemCustomField : CustomFieldType {
        public bool appliesToInventory { get; set; }
        public bool appliesToNonInventory { get; set; }
        public bool appliesToService { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.Customization)]
    public partial class EntityCustomField : CustomFieldType {
        public bool appliesToCustomer { get; set; }
        public bool appliesToEmployee { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.CoreTypes)]
    public enum RecordType {
        assemblyBuild,
        assemblyItem,
        customer,
        customList,
        customRecord,
        customRecordType,
        descriptionItem,
        employee,
        entityCustomField,
        estimate,
        inventoryItem,
        itemCustomField,
        itemGroup,
        itemOptionCustomField,
        kitItem,
        lotNumberedAssemblyItem,
        lotNumberedInventoryItem,
        manufacturingRouting,
        nonInventoryPurchaseItem,
        nonInventoryResaleItem,
        nonInventorySaleItem,
        opportunity,
        salesOrder,
        serializedAssemblyItem,
        serializedInventoryItem,
        servicePurchaseItem,
        serviceResaleItem,
        serviceSaleItem,
        transactionBodyCustomField,
        transactionColumnCustomField,
        workOrder,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.CoreTypes)]
    public enum GetCustomizationType {
        crmCustomField,
        customList,
        customRecordType,
        entityCustomField,
        itemCustomField,
        itemNumberCustomField,
        itemOptionCustomField,
        otherCustomField,
        transactionBodyCustomField,
        transactionColumnCustomField,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.CoreTypes)]
    public enum StatusDetailType {
        ERROR,
        WARN,
        INFO,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.CoreTypes)]
    public enum SearchStringFieldOperator {
        @is,
        isNot,
        startsWith,
        doesNotStartWith,
        contains,
        doesNotContain,
        empty,
        notEmpty,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.CoreTypes)]
    public enum SearchMultiSelectFieldOperator {
        anyOf,
        noneOf,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.CoreTypes)]
    public enum SearchEnumMultiSelectFieldOperator {
        anyOf,
        noneOf,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Xmlns.CustomizationTypes)]
    public enum CustomizationFieldType {
        _checkBox,
        _currency,
        _date,
        _datetime,
        _decimalNumber,
        _document,
        _eMailAddress,
        _freeFormText,
        _help,
        _hyperlink,
        _image,
        _inlineHTML,
        _integerNumber,
        _listRecord,
        _longText,
        _multipleSelect,
        _password,
        _percent,
        _phoneNumber,
        _richText,
        _textArea,
        _timeOfDay,
    }
}
