#pragma warning disable 1591

namespace Renlerio.MSAx.Core.Ax2012QueryService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TopLevelValueBasedPaging", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Servic" +
        "es.QueryService")]
    public class TopLevelValueBasedPaging : ValueBasedPaging {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool LimitTopLevelDataSourcesOnlyField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool LimitTopLevelDataSourcesOnly {
            get {
                return this.LimitTopLevelDataSourcesOnlyField;
            }
            set {
                if ((this.LimitTopLevelDataSourcesOnlyField.Equals(value) != true)) {
                    this.LimitTopLevelDataSourcesOnlyField = value;
                    this.RaisePropertyChanged("LimitTopLevelDataSourcesOnly");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AdvancedValueBasedPaging", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Servic" +
        "es.QueryService")]
    public class AdvancedValueBasedPaging : ValueBasedPagingBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<DataSourceRecordLimit> RecordLimitsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<DataSourceRecordLimit> RecordLimits {
            get {
                return this.RecordLimitsField;
            }
            set {
                if ((object.ReferenceEquals(this.RecordLimitsField, value) != true)) {
                    this.RecordLimitsField = value;
                    this.RaisePropertyChanged("RecordLimits");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="KanbanOverviewQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ConcurrencyModel))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ExpansionType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(FetchMode))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SelectionField))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(JoinMode))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(OrderMode))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(RangeStatus))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(UnionType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryRangeType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AggregateFunction))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Literals))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SortOrder))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TimeZonePreference))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ValidTimeStateQueryType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ExternalContext))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Paging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(PositionBasedPaging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ValueBasedPaging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ValueBasedPagingBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdvancedValueBasedPaging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<DataSourceRecordLimit>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DataSourceRecordLimit))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TopLevelValueBasedPaging))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<string>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<object>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SRSQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(CustAccountQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(HierarchyLinkTableQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(KanbanOverviewJobsQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(LeanKanbanJobStatus))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(LeanKanbanJobType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjCalendarQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjCategoryQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjContractQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjFundingSourceQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjFundingType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjGroupQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjLegalEntityCurrencyQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjResourceQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjResourceTeamQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjSalesCurrencyQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjTableQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjTableRecIDQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjUserCompanyQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SrsReportProviderQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SysWorkflowModelWorkflowQueryArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(NoYes))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(XppList))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Types))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TrvProjectLookupQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(VendAccountQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<QueryDataSourceMetadata>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataSourceMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<QueryFieldMetadata>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAccountStructureFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeValueDescriptionFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryCalculatedFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryEnumLabelFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryEnumAttributeFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryEnumSymbolFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAccountStructureDescriptionFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFieldMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<QueryRangeMetadata>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataRangeMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeRangeMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<QueryRelationMetadata>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryRelationMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<QueryFilterMetadata>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFilterMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<QueryGroupByMetadata>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryGroupByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldGroupByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataGroupByMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataGroupByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<QueryHavingFilterMetadata>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataHavingFilterMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldHavingFilterMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<QueryOrderByMetadata>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataOrderByMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeOrderByMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(MetadataBase))]
    public class KanbanOverviewQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime parmActiveDateTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<object> parmQueryArgsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime parmActiveDateTime {
            get {
                return this.parmActiveDateTimeField;
            }
            set {
                if ((this.parmActiveDateTimeField.Equals(value) != true)) {
                    this.parmActiveDateTimeField = value;
                    this.RaisePropertyChanged("parmActiveDateTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<object> parmQueryArgs {
            get {
                return this.parmQueryArgsField;
            }
            set {
                if ((object.ReferenceEquals(this.parmQueryArgsField, value) != true)) {
                    this.parmQueryArgsField = value;
                    this.RaisePropertyChanged("parmQueryArgs");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SRSQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class SRSQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long parmReportQueryIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long parmReportQueryId {
            get {
                return this.parmReportQueryIdField;
            }
            set {
                if ((this.parmReportQueryIdField.Equals(value) != true)) {
                    this.parmReportQueryIdField = value;
                    this.RaisePropertyChanged("parmReportQueryId");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="CustAccountQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class CustAccountQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmCompanyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmCustAccountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmCustNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmCompany {
            get {
                return this.parmCompanyField;
            }
            set {
                if ((object.ReferenceEquals(this.parmCompanyField, value) != true)) {
                    this.parmCompanyField = value;
                    this.RaisePropertyChanged("parmCompany");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmCustAccount {
            get {
                return this.parmCustAccountField;
            }
            set {
                if ((object.ReferenceEquals(this.parmCustAccountField, value) != true)) {
                    this.parmCustAccountField = value;
                    this.RaisePropertyChanged("parmCustAccount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmCustName {
            get {
                return this.parmCustNameField;
            }
            set {
                if ((object.ReferenceEquals(this.parmCustNameField, value) != true)) {
                    this.parmCustNameField = value;
                    this.RaisePropertyChanged("parmCustName");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="HierarchyLinkTableQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class HierarchyLinkTableQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmDataAreaIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long parmRefRecIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmDataAreaId {
            get {
                return this.parmDataAreaIdField;
            }
            set {
                if ((object.ReferenceEquals(this.parmDataAreaIdField, value) != true)) {
                    this.parmDataAreaIdField = value;
                    this.RaisePropertyChanged("parmDataAreaId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long parmRefRecId {
            get {
                return this.parmRefRecIdField;
            }
            set {
                if ((this.parmRefRecIdField.Equals(value) != true)) {
                    this.parmRefRecIdField = value;
                    this.RaisePropertyChanged("parmRefRecId");
                }
            }
        }
    }
}
#pragma warning restore 1591
