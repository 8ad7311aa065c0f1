// Data contracts of the AX 2012 query service (metadata of a query, paging, context), as svcutil
// writes them from the service's WSDL; the rest of this service reference is in the other files here.
namespace Renlerio.MSAx.Core.Ax2012QueryService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AggregateFunction", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Enums")]
    public enum AggregateFunction : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sum = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Avg = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Count = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Min = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Max = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConcurrencyModel", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Enums")]
    public enum ConcurrencyModel : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Auto = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pessimistic = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Optimistic = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExpansionType", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Enums")]
    public enum ExpansionType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Expand = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Hierarchy = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FetchMode", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Enums")]
    public enum FetchMode : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OneToOne = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OneToN = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OrderMode", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Enums")]
    public enum OrderMode : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OrderBy = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GroupBy = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryRangeType", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Enums")]
    public enum QueryRangeType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Value = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Expression = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryType", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Enums")]
    public enum QueryType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Join = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Union = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SortOrder", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Enums")]
    public enum SortOrder : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ascending = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Descending = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NoYes", Namespace="http://schemas.datacontract.org/2004/07/Dynamics.Ax.Application")]
    public enum NoYes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        No = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Yes = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LeanKanbanJobType", Namespace="http://schemas.datacontract.org/2004/07/Dynamics.Ax.Application")]
    public enum LeanKanbanJobType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Process = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Transfer = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="MetadataBase", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataSourceMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryGroupByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryRelationMetadata))]
    public partial class MetadataBase : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryMetadata : MetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowCrossCompanyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> CompanyRangesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<QueryDataSourceMetadata> DataSourcesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Literals LiteralsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private QueryType QueryTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ValidTimeStateQueryType ValidTimeStateQueryTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime ValidTimeStateAsOfDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime ValidTimeStateFromDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime ValidTimeStateToDateField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowCrossCompany {
            get {
                return this.AllowCrossCompanyField;
            }
            set {
                if ((this.AllowCrossCompanyField.Equals(value) != true)) {
                    this.AllowCrossCompanyField = value;
                    this.RaisePropertyChanged("AllowCrossCompany");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<string> CompanyRanges {
            get {
                return this.CompanyRangesField;
            }
            set {
                if ((object.ReferenceEquals(this.CompanyRangesField, value) != true)) {
                    this.CompanyRangesField = value;
                    this.RaisePropertyChanged("CompanyRanges");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<QueryDataSourceMetadata> DataSources {
            get {
                return this.DataSourcesField;
            }
            set {
                if ((object.ReferenceEquals(this.DataSourcesField, value) != true)) {
                    this.DataSourcesField = value;
                    this.RaisePropertyChanged("DataSources");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Literals Literals {
            get {
                return this.LiteralsField;
            }
            set {
                if ((this.LiteralsField.Equals(value) != true)) {
                    this.LiteralsField = value;
                    this.RaisePropertyChanged("Literals");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public QueryType QueryType {
            get {
                return this.QueryTypeField;
            }
            set {
                if ((this.QueryTypeField.Equals(value) != true)) {
                    this.QueryTypeField = value;
                    this.RaisePropertyChanged("QueryType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ValidTimeStateQueryType ValidTimeStateQueryType {
            get {
                return this.ValidTimeStateQueryTypeField;
            }
            set {
                if ((this.ValidTimeStateQueryTypeField.Equals(value) != true)) {
                    this.ValidTimeStateQueryTypeField = value;
                    this.RaisePropertyChanged("ValidTimeStateQueryType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ValidTimeStateAsOfDate {
            get {
                return this.ValidTimeStateAsOfDateField;
            }
            set {
                if ((this.ValidTimeStateAsOfDateField.Equals(value) != true)) {
                    this.ValidTimeStateAsOfDateField = value;
                    this.RaisePropertyChanged("ValidTimeStateAsOfDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ValidTimeStateFromDate {
            get {
                return this.ValidTimeStateFromDateField;
            }
            set {
                if ((this.ValidTimeStateFromDateField.Equals(value) != true)) {
                    this.ValidTimeStateFromDateField = value;
                    this.RaisePropertyChanged("ValidTimeStateFromDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ValidTimeStateToDate {
            get {
                return this.ValidTimeStateToDateField;
            }
            set {
                if ((this.ValidTimeStateToDateField.Equals(value) != true)) {
                    this.ValidTimeStateToDateField = value;
                    this.RaisePropertyChanged("ValidTimeStateToDate");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataSourceMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDataSourceMetadata : MetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ConcurrencyModel ConcurrencyModelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<QueryDataSourceMetadata> DataSourcesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool DynamicFieldListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool EnabledField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ExpansionType ExpansionTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private FetchMode FetchModeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<QueryFieldMetadata> FieldsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<QueryFilterMetadata> FiltersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool FirstFastField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool FirstOnlyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<QueryGroupByMetadata> GroupByField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<QueryHavingFilterMetadata> HavingFiltersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private JoinMode JoinModeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<QueryOrderByMetadata> OrderByField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private OrderMode OrderModeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<QueryRangeMetadata> RangesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<QueryRelationMetadata> RelationsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SelectWithRepeatableReadField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UnionType UnionTypeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Company {
            get {
                return this.CompanyField;
            }
            set {
                if ((object.ReferenceEquals(this.CompanyField, value) != true)) {
                    this.CompanyField = value;
                    this.RaisePropertyChanged("Company");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ConcurrencyModel ConcurrencyModel {
            get {
                return this.ConcurrencyModelField;
            }
            set {
                if ((this.ConcurrencyModelField.Equals(value) != true)) {
                    this.ConcurrencyModelField = value;
                    this.RaisePropertyChanged("ConcurrencyModel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<QueryDataSourceMetadata> DataSources {
            get {
                return this.DataSourcesField;
            }
            set {
                if ((object.ReferenceEquals(this.DataSourcesField, value) != true)) {
                    this.DataSourcesField = value;
                    this.RaisePropertyChanged("DataSources");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DynamicFieldList {
            get {
                return this.DynamicFieldListField;
            }
            set {
                if ((this.DynamicFieldListField.Equals(value) != true)) {
                    this.DynamicFieldListField = value;
                    this.RaisePropertyChanged("DynamicFieldList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Enabled {
            get {
                return this.EnabledField;
            }
            set {
                if ((this.EnabledField.Equals(value) != true)) {
                    this.EnabledField = value;
                    this.RaisePropertyChanged("Enabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ExpansionType ExpansionType {
            get {
                return this.ExpansionTypeField;
            }
            set {
                if ((this.ExpansionTypeField.Equals(value) != true)) {
                    this.ExpansionTypeField = value;
                    this.RaisePropertyChanged("ExpansionType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FetchMode FetchMode {
            get {
                return this.FetchModeField;
            }
            set {
                if ((this.FetchModeField.Equals(value) != true)) {
                    this.FetchModeField = value;
                    this.RaisePropertyChanged("FetchMode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<QueryFieldMetadata> Fields {
            get {
                return this.FieldsField;
            }
            set {
                if ((object.ReferenceEquals(this.FieldsField, value) != true)) {
                    this.FieldsField = value;
                    this.RaisePropertyChanged("Fields");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<QueryFilterMetadata> Filters {
            get {
                return this.FiltersField;
            }
            set {
                if ((object.ReferenceEquals(this.FiltersField, value) != true)) {
                    this.FiltersField = value;
                    this.RaisePropertyChanged("Filters");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool FirstFast {
            get {
                return this.FirstFastField;
            }
            set {
                if ((this.FirstFastField.Equals(value) != true)) {
                    this.FirstFastField = value;
                    this.RaisePropertyChanged("FirstFast");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool FirstOnly {
            get {
                return this.FirstOnlyField;
            }
            set {
                if ((this.FirstOnlyField.Equals(value) != true)) {
                    this.FirstOnlyField = value;
                    this.RaisePropertyChanged("FirstOnly");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<QueryGroupByMetadata> GroupBy {
            get {
                return this.GroupByField;
            }
            set {
                if ((object.ReferenceEquals(this.GroupByField, value) != true)) {
                    this.GroupByField = value;
                    this.RaisePropertyChanged("GroupBy");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<QueryHavingFilterMetadata> HavingFilters {
            get {
                return this.HavingFiltersField;
            }
            set {
                if ((object.ReferenceEquals(this.HavingFiltersField, value) != true)) {
                    this.HavingFiltersField = value;
                    this.RaisePropertyChanged("HavingFilters");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public JoinMode JoinMode {
            get {
                return this.JoinModeField;
            }
            set {
                if ((this.JoinModeField.Equals(value) != true)) {
                    this.JoinModeField = value;
                    this.RaisePropertyChanged("JoinMode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<QueryOrderByMetadata> OrderBy {
            get {
                return this.OrderByField;
            }
            set {
                if ((object.ReferenceEquals(this.OrderByField, value) != true)) {
                    this.OrderByField = value;
                    this.RaisePropertyChanged("OrderBy");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public OrderMode OrderMode {
            get {
                return this.OrderModeField;
            }
            set {
                if ((this.OrderModeField.Equals(value) != true)) {
                    this.OrderModeField = value;
                    this.RaisePropertyChanged("OrderMode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<QueryRangeMetadata> Ranges {
            get {
                return this.RangesField;
            }
            set {
                if ((object.ReferenceEquals(this.RangesField, value) != true)) {
                    this.RangesField = value;
                    this.RaisePropertyChanged("Ranges");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<QueryRelationMetadata> Relations {
            get {
                return this.RelationsField;
            }
            set {
                if ((object.ReferenceEquals(this.RelationsField, value) != true)) {
                    this.RelationsField = value;
                    this.RaisePropertyChanged("Relations");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SelectWithRepeatableRead {
            get {
                return this.SelectWithRepeatableReadField;
            }
            set {
                if ((this.SelectWithRepeatableReadField.Equals(value) != true)) {
                    this.SelectWithRepeatableReadField = value;
                    this.RaisePropertyChanged("SelectWithRepeatableRead");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Table {
            get {
                return this.TableField;
            }
            set {
                if ((object.ReferenceEquals(this.TableField, value) != true)) {
                    this.TableField = value;
                    this.RaisePropertyChanged("Table");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UnionType UnionType {
            get {
                return this.UnionTypeField;
            }
            set {
                if ((this.UnionTypeField.Equals(value) != true)) {
                    this.UnionTypeField = value;
                    this.RaisePropertyChanged("UnionType");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryRelationMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryRelationMetadata : MetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string JoinDataSourceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string JoinRelationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RelatedFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RelatedTableField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Field {
            get {
                return this.FieldField;
            }
            set {
                if ((object.ReferenceEquals(this.FieldField, value) != true)) {
                    this.FieldField = value;
                    this.RaisePropertyChanged("Field");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string JoinDataSource {
            get {
                return this.JoinDataSourceField;
            }
            set {
                if ((object.ReferenceEquals(this.JoinDataSourceField, value) != true)) {
                    this.JoinDataSourceField = value;
                    this.RaisePropertyChanged("JoinDataSource");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string JoinRelation {
            get {
                return this.JoinRelationField;
            }
            set {
                if ((object.ReferenceEquals(this.JoinRelationField, value) != true)) {
                    this.JoinRelationField = value;
                    this.RaisePropertyChanged("JoinRelation");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RelatedField {
            get {
                return this.RelatedFieldField;
            }
            set {
                if ((object.ReferenceEquals(this.RelatedFieldField, value) != true)) {
                    this.RelatedFieldField = value;
                    this.RaisePropertyChanged("RelatedField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RelatedTable {
            get {
                return this.RelatedTableField;
            }
            set {
                if ((object.ReferenceEquals(this.RelatedTableField, value) != true)) {
                    this.RelatedTableField = value;
                    this.RaisePropertyChanged("RelatedTable");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Table {
            get {
                return this.TableField;
            }
            set {
                if ((object.ReferenceEquals(this.TableField, value) != true)) {
                    this.TableField = value;
                    this.RaisePropertyChanged("Table");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryRangeMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataRangeMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedRangeMetadata))]
    public partial class QueryRangeMetadata : MetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool EnabledField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsLockedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private QueryRangeType RangeTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private RangeStatus StatusField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Enabled {
            get {
                return this.EnabledField;
            }
            set {
                if ((this.EnabledField.Equals(value) != true)) {
                    this.EnabledField = value;
                    this.RaisePropertyChanged("Enabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsLocked {
            get {
                return this.IsLockedField;
            }
            set {
                if ((this.IsLockedField.Equals(value) != true)) {
                    this.IsLockedField = value;
                    this.RaisePropertyChanged("IsLocked");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public QueryRangeType RangeType {
            get {
                return this.RangeTypeField;
            }
            set {
                if ((this.RangeTypeField.Equals(value) != true)) {
                    this.RangeTypeField = value;
                    this.RaisePropertyChanged("RangeType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RangeStatus Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataRangeMetadataBase", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldRangeMetadata))]
    public partial class QueryDataRangeMetadataBase : QueryRangeMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ValueField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FieldName {
            get {
                return this.FieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FieldNameField, value) != true)) {
                    this.FieldNameField = value;
                    this.RaisePropertyChanged("FieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName {
            get {
                return this.TableNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TableNameField, value) != true)) {
                    this.TableNameField = value;
                    this.RaisePropertyChanged("TableName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                if ((object.ReferenceEquals(this.ValueField, value) != true)) {
                    this.ValueField = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataRangeMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDataRangeMetadata : QueryDataRangeMetadataBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryArrayFieldRangeMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryArrayFieldRangeMetadata : QueryDataRangeMetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ArrayIndexField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ArrayIndex {
            get {
                return this.ArrayIndexField;
            }
            set {
                if ((this.ArrayIndexField.Equals(value) != true)) {
                    this.ArrayIndexField = value;
                    this.RaisePropertyChanged("ArrayIndex");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionRangeMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedRangeMetadata))]
    public partial class QueryDimensionRangeMetadata : QueryRangeMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionFieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionFieldName {
            get {
                return this.DimensionFieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionFieldNameField, value) != true)) {
                    this.DimensionFieldNameField = value;
                    this.RaisePropertyChanged("DimensionFieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName {
            get {
                return this.TableNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TableNameField, value) != true)) {
                    this.TableNameField = value;
                    this.RaisePropertyChanged("TableName");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionAttributeRangeMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionAttributeRangeMetadata : QueryDimensionRangeMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionAttributeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionAttribute {
            get {
                return this.DimensionAttributeField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionAttributeField, value) != true)) {
                    this.DimensionAttributeField = value;
                    this.RaisePropertyChanged("DimensionAttribute");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionDenormalizedRangeMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionDenormalizedRangeMetadata : QueryDimensionRangeMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionAttributeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionAttribute {
            get {
                return this.DimensionAttributeField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionAttributeField, value) != true)) {
                    this.DimensionAttributeField = value;
                    this.RaisePropertyChanged("DimensionAttribute");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFilterMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedFilterMetadata))]
    public partial class QueryFilterMetadata : MetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool EnabledField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsLockedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private RangeStatus StatusField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Enabled {
            get {
                return this.EnabledField;
            }
            set {
                if ((this.EnabledField.Equals(value) != true)) {
                    this.EnabledField = value;
                    this.RaisePropertyChanged("Enabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsLocked {
            get {
                return this.IsLockedField;
            }
            set {
                if ((this.IsLockedField.Equals(value) != true)) {
                    this.IsLockedField = value;
                    this.RaisePropertyChanged("IsLocked");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RangeStatus Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataFilterMetadataBase", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldFilterMetadata))]
    public partial class QueryDataFilterMetadataBase : QueryFilterMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ValueField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FieldName {
            get {
                return this.FieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FieldNameField, value) != true)) {
                    this.FieldNameField = value;
                    this.RaisePropertyChanged("FieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName {
            get {
                return this.TableNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TableNameField, value) != true)) {
                    this.TableNameField = value;
                    this.RaisePropertyChanged("TableName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                if ((object.ReferenceEquals(this.ValueField, value) != true)) {
                    this.ValueField = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDataFilterMetadata : QueryDataFilterMetadataBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryArrayFieldFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryArrayFieldFilterMetadata : QueryDataFilterMetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ArrayIndexField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ArrayIndex {
            get {
                return this.ArrayIndexField;
            }
            set {
                if ((this.ArrayIndexField.Equals(value) != true)) {
                    this.ArrayIndexField = value;
                    this.RaisePropertyChanged("ArrayIndex");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedFilterMetadata))]
    public partial class QueryDimensionFilterMetadata : QueryFilterMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionFieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionFieldName {
            get {
                return this.DimensionFieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionFieldNameField, value) != true)) {
                    this.DimensionFieldNameField = value;
                    this.RaisePropertyChanged("DimensionFieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName {
            get {
                return this.TableNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TableNameField, value) != true)) {
                    this.TableNameField = value;
                    this.RaisePropertyChanged("TableName");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionAttributeFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionAttributeFilterMetadata : QueryDimensionFilterMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionAttributeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionAttribute {
            get {
                return this.DimensionAttributeField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionAttributeField, value) != true)) {
                    this.DimensionAttributeField = value;
                    this.RaisePropertyChanged("DimensionAttribute");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionDenormalizedFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionDenormalizedFilterMetadata : QueryDimensionFilterMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionAttributeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionAttribute {
            get {
                return this.DimensionAttributeField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionAttributeField, value) != true)) {
                    this.DimensionAttributeField = value;
                    this.RaisePropertyChanged("DimensionAttribute");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryHavingFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataHavingFilterMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedHavingFilterMetadata))]
    public partial class QueryHavingFilterMetadata : MetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool EnabledField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsLockedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private AggregateFunction AggregateFunctionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private RangeStatus StatusField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Enabled {
            get {
                return this.EnabledField;
            }
            set {
                if ((this.EnabledField.Equals(value) != true)) {
                    this.EnabledField = value;
                    this.RaisePropertyChanged("Enabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsLocked {
            get {
                return this.IsLockedField;
            }
            set {
                if ((this.IsLockedField.Equals(value) != true)) {
                    this.IsLockedField = value;
                    this.RaisePropertyChanged("IsLocked");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AggregateFunction AggregateFunction {
            get {
                return this.AggregateFunctionField;
            }
            set {
                if ((this.AggregateFunctionField.Equals(value) != true)) {
                    this.AggregateFunctionField = value;
                    this.RaisePropertyChanged("AggregateFunction");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RangeStatus Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataHavingFilterMetadataBase", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldHavingFilterMetadata))]
    public partial class QueryDataHavingFilterMetadataBase : QueryHavingFilterMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ValueField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FieldName {
            get {
                return this.FieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FieldNameField, value) != true)) {
                    this.FieldNameField = value;
                    this.RaisePropertyChanged("FieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName {
            get {
                return this.TableNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TableNameField, value) != true)) {
                    this.TableNameField = value;
                    this.RaisePropertyChanged("TableName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                if ((object.ReferenceEquals(this.ValueField, value) != true)) {
                    this.ValueField = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataHavingFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDataHavingFilterMetadata : QueryDataHavingFilterMetadataBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryArrayFieldHavingFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryArrayFieldHavingFilterMetadata : QueryDataHavingFilterMetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ArrayIndexField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ArrayIndex {
            get {
                return this.ArrayIndexField;
            }
            set {
                if ((this.ArrayIndexField.Equals(value) != true)) {
                    this.ArrayIndexField = value;
                    this.RaisePropertyChanged("ArrayIndex");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionHavingFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedHavingFilterMetadata))]
    public partial class QueryDimensionHavingFilterMetadata : QueryHavingFilterMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionFieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionFieldName {
            get {
                return this.DimensionFieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionFieldNameField, value) != true)) {
                    this.DimensionFieldNameField = value;
                    this.RaisePropertyChanged("DimensionFieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName {
            get {
                return this.TableNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TableNameField, value) != true)) {
                    this.TableNameField = value;
                    this.RaisePropertyChanged("TableName");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionAttributeHavingFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionAttributeHavingFilterMetadata : QueryDimensionHavingFilterMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionAttributeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionAttribute {
            get {
                return this.DimensionAttributeField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionAttributeField, value) != true)) {
                    this.DimensionAttributeField = value;
                    this.RaisePropertyChanged("DimensionAttribute");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionDenormalizedHavingFilterMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionDenormalizedHavingFilterMetadata : QueryDimensionHavingFilterMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionAttributeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionAttribute {
            get {
                return this.DimensionAttributeField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionAttributeField, value) != true)) {
                    this.DimensionAttributeField = value;
                    this.RaisePropertyChanged("DimensionAttribute");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryOrderByMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataOrderByMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedOrderByMetadata))]
    public partial class QueryOrderByMetadata : MetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private SortOrder SortOrderField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SortOrder SortOrder {
            get {
                return this.SortOrderField;
            }
            set {
                if ((this.SortOrderField.Equals(value) != true)) {
                    this.SortOrderField = value;
                    this.RaisePropertyChanged("SortOrder");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataOrderByMetadataBase", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldOrderByMetadata))]
    public partial class QueryDataOrderByMetadataBase : QueryOrderByMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FieldName {
            get {
                return this.FieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FieldNameField, value) != true)) {
                    this.FieldNameField = value;
                    this.RaisePropertyChanged("FieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName {
            get {
                return this.TableNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TableNameField, value) != true)) {
                    this.TableNameField = value;
                    this.RaisePropertyChanged("TableName");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataOrderByMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDataOrderByMetadata : QueryDataOrderByMetadataBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryArrayFieldOrderByMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryArrayFieldOrderByMetadata : QueryDataOrderByMetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ArrayIndexField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ArrayIndex {
            get {
                return this.ArrayIndexField;
            }
            set {
                if ((this.ArrayIndexField.Equals(value) != true)) {
                    this.ArrayIndexField = value;
                    this.RaisePropertyChanged("ArrayIndex");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionOrderByMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedOrderByMetadata))]
    public partial class QueryDimensionOrderByMetadata : QueryOrderByMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionFieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionFieldName {
            get {
                return this.DimensionFieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionFieldNameField, value) != true)) {
                    this.DimensionFieldNameField = value;
                    this.RaisePropertyChanged("DimensionFieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName {
            get {
                return this.TableNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TableNameField, value) != true)) {
                    this.TableNameField = value;
                    this.RaisePropertyChanged("TableName");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionAttributeOrderByMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionAttributeOrderByMetadata : QueryDimensionOrderByMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionAttributeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionAttribute {
            get {
                return this.DimensionAttributeField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionAttributeField, value) != true)) {
                    this.DimensionAttributeField = value;
                    this.RaisePropertyChanged("DimensionAttribute");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionDenormalizedOrderByMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionDenormalizedOrderByMetadata : QueryDimensionOrderByMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionAttributeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionAttribute {
            get {
                return this.DimensionAttributeField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionAttributeField, value) != true)) {
                    this.DimensionAttributeField = value;
                    this.RaisePropertyChanged("DimensionAttribute");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryGroupByMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataGroupByMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataGroupByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldGroupByMetadata))]
    public partial class QueryGroupByMetadata : MetadataBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataGroupByMetadataBase", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataGroupByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldGroupByMetadata))]
    public partial class QueryDataGroupByMetadataBase : QueryGroupByMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FieldName {
            get {
                return this.FieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FieldNameField, value) != true)) {
                    this.FieldNameField = value;
                    this.RaisePropertyChanged("FieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName {
            get {
                return this.TableNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TableNameField, value) != true)) {
                    this.TableNameField = value;
                    this.RaisePropertyChanged("TableName");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataGroupByMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDataGroupByMetadata : QueryDataGroupByMetadataBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryArrayFieldGroupByMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryArrayFieldGroupByMetadata : QueryDataGroupByMetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ArrayIndexField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ArrayIndex {
            get {
                return this.ArrayIndexField;
            }
            set {
                if ((this.ArrayIndexField.Equals(value) != true)) {
                    this.ArrayIndexField = value;
                    this.RaisePropertyChanged("ArrayIndex");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDataFieldMetadata : QueryDataFieldMetadataBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private AggregateFunction AggregateFunctionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AggregateFunction AggregateFunction {
            get {
                return this.AggregateFunctionField;
            }
            set {
                if ((this.AggregateFunctionField.Equals(value) != true)) {
                    this.AggregateFunctionField = value;
                    this.RaisePropertyChanged("AggregateFunction");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryEnumLabelFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryEnumLabelFieldMetadata : QueryEnumAttributeFieldMetadata {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryEnumSymbolFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryEnumSymbolFieldMetadata : QueryEnumAttributeFieldMetadata {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionDenormalizedFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionDenormalizedFieldMetadata : QueryDimensionFieldMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionAttributeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DimensionAttribute {
            get {
                return this.DimensionAttributeField;
            }
            set {
                if ((object.ReferenceEquals(this.DimensionAttributeField, value) != true)) {
                    this.DimensionAttributeField = value;
                    this.RaisePropertyChanged("DimensionAttribute");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionAccountStructureFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionAccountStructureFieldMetadata : QueryDimensionFieldMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccountStructureField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SegmentIndexField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountStructure {
            get {
                return this.AccountStructureField;
            }
            set {
                if ((object.ReferenceEquals(this.AccountStructureField, value) != true)) {
                    this.AccountStructureField = value;
                    this.RaisePropertyChanged("AccountStructure");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SegmentIndex {
            get {
                return this.SegmentIndexField;
            }
            set {
                if ((this.SegmentIndexField.Equals(value) != true)) {
                    this.SegmentIndexField = value;
                    this.RaisePropertyChanged("SegmentIndex");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionAccountStructureDescriptionFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metadata.Contracts")]
    public partial class QueryDimensionAccountStructureDescriptionFieldMetadata : QueryDimensionFieldMetadata {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccountStructureField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SegmentIndexField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountStructure {
            get {
                return this.AccountStructureField;
            }
            set {
                if ((object.ReferenceEquals(this.AccountStructureField, value) != true)) {
                    this.AccountStructureField = value;
                    this.RaisePropertyChanged("AccountStructure");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SegmentIndex {
            get {
                return this.SegmentIndexField;
            }
            set {
                if ((this.SegmentIndexField.Equals(value) != true)) {
                    this.SegmentIndexField = value;
                    this.RaisePropertyChanged("SegmentIndex");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Paging", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.QueryService")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(PositionBasedPaging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ValueBasedPagingBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ValueBasedPaging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdvancedValueBasedPaging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TopLevelValueBasedPaging))]
    public partial class Paging : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PositionBasedPaging", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.QueryService")]
    public partial class PositionBasedPaging : Paging {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long NumberOfRecordsToFetchField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long StartingPositionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long NumberOfRecordsToFetch {
            get {
                return this.NumberOfRecordsToFetchField;
            }
            set {
                if ((this.NumberOfRecordsToFetchField.Equals(value) != true)) {
                    this.NumberOfRecordsToFetchField = value;
                    this.RaisePropertyChanged("NumberOfRecordsToFetch");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long StartingPosition {
            get {
                return this.StartingPositionField;
            }
            set {
                if ((this.StartingPositionField.Equals(value) != true)) {
                    this.StartingPositionField = value;
                    this.RaisePropertyChanged("StartingPosition");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ValueBasedPagingBase", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.QueryService")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ValueBasedPaging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdvancedValueBasedPaging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TopLevelValueBasedPaging))]
    public partial class ValueBasedPagingBase : Paging {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ValueBasedPaging", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.QueryService")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TopLevelValueBasedPaging))]
    public partial class ValueBasedPaging : ValueBasedPagingBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long RecordLimitField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long RecordLimit {
            get {
                return this.RecordLimitField;
            }
            set {
                if ((this.RecordLimitField.Equals(value) != true)) {
                    this.RecordLimitField = value;
                    this.RaisePropertyChanged("RecordLimit");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExternalContext", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.QueryService")]
    public partial class ExternalContext : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LogonAsUserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PartitionKeyField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Company {
            get {
                return this.CompanyField;
            }
            set {
                if ((object.ReferenceEquals(this.CompanyField, value) != true)) {
                    this.CompanyField = value;
                    this.RaisePropertyChanged("Company");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LogonAsUser {
            get {
                return this.LogonAsUserField;
            }
            set {
                if ((object.ReferenceEquals(this.LogonAsUserField, value) != true)) {
                    this.LogonAsUserField = value;
                    this.RaisePropertyChanged("LogonAsUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PartitionKey {
            get {
                return this.PartitionKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.PartitionKeyField, value) != true)) {
                    this.PartitionKeyField = value;
                    this.RaisePropertyChanged("PartitionKey");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
