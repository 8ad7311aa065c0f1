namespace Renlerio.MSAx.Core.Ax2012QueryService {
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="KanbanOverviewJobsQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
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
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(KanbanOverviewQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SRSQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(CustAccountQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(HierarchyLinkTableQueryBuilderArgs))]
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
    public class KanbanOverviewJobsQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private bool parmFilterOnExecutableField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool parmFilterOnStatusField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool parmFilterOnTypeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private LeanKanbanJobStatus parmKanbanJobStatusField;
        
        [System.Runtime.Serialization.OptionalField()]
        private LeanKanbanJobType parmKanbanJobTypeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmLanguageIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.Collections.Generic.List<object> parmPlanActivitiesRecIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.Collections.Generic.List<object> parmQueryArgsField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.Collections.Generic.List<object> parmRulesRecIdField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool parmFilterOnExecutable {
            get {
                return this.parmFilterOnExecutableField;
            }
            set {
                if ((this.parmFilterOnExecutableField.Equals(value) != true)) {
                    this.parmFilterOnExecutableField = value;
                    this.RaisePropertyChanged("parmFilterOnExecutable");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool parmFilterOnStatus {
            get {
                return this.parmFilterOnStatusField;
            }
            set {
                if ((this.parmFilterOnStatusField.Equals(value) != true)) {
                    this.parmFilterOnStatusField = value;
                    this.RaisePropertyChanged("parmFilterOnStatus");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool parmFilterOnType {
            get {
                return this.parmFilterOnTypeField;
            }
            set {
                if ((this.parmFilterOnTypeField.Equals(value) != true)) {
                    this.parmFilterOnTypeField = value;
                    this.RaisePropertyChanged("parmFilterOnType");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LeanKanbanJobStatus parmKanbanJobStatus {
            get {
                return this.parmKanbanJobStatusField;
            }
            set {
                if ((this.parmKanbanJobStatusField.Equals(value) != true)) {
                    this.parmKanbanJobStatusField = value;
                    this.RaisePropertyChanged("parmKanbanJobStatus");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LeanKanbanJobType parmKanbanJobType {
            get {
                return this.parmKanbanJobTypeField;
            }
            set {
                if ((this.parmKanbanJobTypeField.Equals(value) != true)) {
                    this.parmKanbanJobTypeField = value;
                    this.RaisePropertyChanged("parmKanbanJobType");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmLanguageId {
            get {
                return this.parmLanguageIdField;
            }
            set {
                if ((object.ReferenceEquals(this.parmLanguageIdField, value) != true)) {
                    this.parmLanguageIdField = value;
                    this.RaisePropertyChanged("parmLanguageId");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<object> parmPlanActivitiesRecId {
            get {
                return this.parmPlanActivitiesRecIdField;
            }
            set {
                if ((object.ReferenceEquals(this.parmPlanActivitiesRecIdField, value) != true)) {
                    this.parmPlanActivitiesRecIdField = value;
                    this.RaisePropertyChanged("parmPlanActivitiesRecId");
                }
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<object> parmRulesRecId {
            get {
                return this.parmRulesRecIdField;
            }
            set {
                if ((object.ReferenceEquals(this.parmRulesRecIdField, value) != true)) {
                    this.parmRulesRecIdField = value;
                    this.RaisePropertyChanged("parmRulesRecId");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjCalendarQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjCalendarQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmDataAreaIdField;

        /// <remarks/>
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
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjCategoryQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjCategoryQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmDataAreaIdField;

        /// <remarks/>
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
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjContractQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjContractQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmDataAreaIdField;

        /// <remarks/>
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
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjFundingSourceQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjFundingSourceQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmDataAreaIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private ProjFundingType parmProjFundingTypeField;

        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProjFundingType parmProjFundingType {
            get {
                return this.parmProjFundingTypeField;
            }
            set {
                if ((this.parmProjFundingTypeField.Equals(value) != true)) {
                    this.parmProjFundingTypeField = value;
                    this.RaisePropertyChanged("parmProjFundingType");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjGroupQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjGroupQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmDataAreaIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private ProjType parmProjTypeField;

        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProjType parmProjType {
            get {
                return this.parmProjTypeField;
            }
            set {
                if ((this.parmProjTypeField.Equals(value) != true)) {
                    this.parmProjTypeField = value;
                    this.RaisePropertyChanged("parmProjType");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjLegalEntityCurrencyQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjLegalEntityCurrencyQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmDataAreaField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmDataArea {
            get {
                return this.parmDataAreaField;
            }
            set {
                if ((object.ReferenceEquals(this.parmDataAreaField, value) != true)) {
                    this.parmDataAreaField = value;
                    this.RaisePropertyChanged("parmDataArea");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjResourceQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjResourceQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmDataAreaIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.DateTime parmValidFromField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.DateTime parmValidToField;

        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime parmValidFrom {
            get {
                return this.parmValidFromField;
            }
            set {
                if ((this.parmValidFromField.Equals(value) != true)) {
                    this.parmValidFromField = value;
                    this.RaisePropertyChanged("parmValidFrom");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime parmValidTo {
            get {
                return this.parmValidToField;
            }
            set {
                if ((this.parmValidToField.Equals(value) != true)) {
                    this.parmValidToField = value;
                    this.RaisePropertyChanged("parmValidTo");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjResourceTeamQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjResourceTeamQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmDataAreaIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private long parmProjRecIdField;

        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long parmProjRecId {
            get {
                return this.parmProjRecIdField;
            }
            set {
                if ((this.parmProjRecIdField.Equals(value) != true)) {
                    this.parmProjRecIdField = value;
                    this.RaisePropertyChanged("parmProjRecId");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjSalesCurrencyQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjSalesCurrencyQueryBuilderArgs : QueryBuilderArgs {
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjTableQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjTableQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmDataAreaIdField;

        /// <remarks/>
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
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjTableRecIDQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjTableRecIDQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmProjIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private long parmRecIdField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmProjId {
            get {
                return this.parmProjIdField;
            }
            set {
                if ((object.ReferenceEquals(this.parmProjIdField, value) != true)) {
                    this.parmProjIdField = value;
                    this.RaisePropertyChanged("parmProjId");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long parmRecId {
            get {
                return this.parmRecIdField;
            }
            set {
                if ((this.parmRecIdField.Equals(value) != true)) {
                    this.parmRecIdField = value;
                    this.RaisePropertyChanged("parmRecId");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjUserCompanyQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class ProjUserCompanyQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private string parmNetworkAliasField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmNetworkAlias {
            get {
                return this.parmNetworkAliasField;
            }
            set {
                if ((object.ReferenceEquals(this.parmNetworkAliasField, value) != true)) {
                    this.parmNetworkAliasField = value;
                    this.RaisePropertyChanged("parmNetworkAlias");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SrsReportProviderQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public class SrsReportProviderQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalField()]
        private long dynamicFilterRecIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string dynamicFilterXmlField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool isPreviewModeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string reportProviderArgsXmlField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string reportProviderNameField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool schemaOnlyField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long dynamicFilterRecId {
            get {
                return this.dynamicFilterRecIdField;
            }
            set {
                if ((this.dynamicFilterRecIdField.Equals(value) != true)) {
                    this.dynamicFilterRecIdField = value;
                    this.RaisePropertyChanged("dynamicFilterRecId");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string dynamicFilterXml {
            get {
                return this.dynamicFilterXmlField;
            }
            set {
                if ((object.ReferenceEquals(this.dynamicFilterXmlField, value) != true)) {
                    this.dynamicFilterXmlField = value;
                    this.RaisePropertyChanged("dynamicFilterXml");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool isPreviewMode {
            get {
                return this.isPreviewModeField;
            }
            set {
                if ((this.isPreviewModeField.Equals(value) != true)) {
                    this.isPreviewModeField = value;
                    this.RaisePropertyChanged("isPreviewMode");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string reportProviderArgsXml {
            get {
                return this.reportProviderArgsXmlField;
            }
            set {
                if ((object.ReferenceEquals(this.reportProviderArgsXmlField, value) != true)) {
                    this.reportProviderArgsXmlField = value;
                    this.RaisePropertyChanged("reportProviderArgsXml");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string reportProviderName {
            get {
                return this.reportProviderNameField;
            }
            set {
                if ((object.ReferenceEquals(this.reportProviderNameField, value) != true)) {
                    this.reportProviderNameField = value;
                    this.RaisePropertyChanged("reportProviderName");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool schemaOnly {
            get {
                return this.schemaOnlyField;
            }
            set {
                if ((this.schemaOnlyField.Equals(value) != true)) {
                    this.schemaOnlyField = value;
                    this.RaisePropertyChanged("schemaOnly");
                }
            }
        }
    }
}
