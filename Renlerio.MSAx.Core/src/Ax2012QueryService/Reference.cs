namespace Renlerio.MSAx.Core.Ax2012QueryService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DataSourceRecordLimit", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Servi" +
        "ces.QueryService")]
    public class DataSourceRecordLimit : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DataSourceNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long RecordLimitField;
        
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
        public string DataSourceName {
            get {
                return this.DataSourceNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DataSourceNameField, value) != true)) {
                    this.DataSourceNameField = value;
                    this.RaisePropertyChanged("DataSourceName");
                }
            }
        }
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Servi" +
        "ces.QueryService")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(KanbanOverviewQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SRSQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(CustAccountQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(HierarchyLinkTableQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(KanbanOverviewJobsQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjCalendarQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjCategoryQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjContractQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjFundingSourceQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjGroupQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjLegalEntityCurrencyQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjResourceQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjResourceTeamQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjSalesCurrencyQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjTableQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjTableRecIDQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ProjUserCompanyQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SrsReportProviderQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SysWorkflowModelWorkflowQueryArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(TrvProjectLookupQueryBuilderArgs))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(VendAccountQueryBuilderArgs))]
    public class QueryBuilderArgs : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool JoinPolymorphicTablesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ReturnFlatDataSetField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ReturnOnlyVisibleField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private TimeZonePreference TimeZonePreferenceField;
        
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
        public bool JoinPolymorphicTables {
            get {
                return this.JoinPolymorphicTablesField;
            }
            set {
                if ((this.JoinPolymorphicTablesField.Equals(value) != true)) {
                    this.JoinPolymorphicTablesField = value;
                    this.RaisePropertyChanged("JoinPolymorphicTables");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ReturnFlatDataSet {
            get {
                return this.ReturnFlatDataSetField;
            }
            set {
                if ((this.ReturnFlatDataSetField.Equals(value) != true)) {
                    this.ReturnFlatDataSetField = value;
                    this.RaisePropertyChanged("ReturnFlatDataSet");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ReturnOnlyVisible {
            get {
                return this.ReturnOnlyVisibleField;
            }
            set {
                if ((this.ReturnOnlyVisibleField.Equals(value) != true)) {
                    this.ReturnOnlyVisibleField = value;
                    this.RaisePropertyChanged("ReturnOnlyVisible");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TimeZonePreference TimeZonePreference {
            get {
                return this.TimeZonePreferenceField;
            }
            set {
                if ((this.TimeZonePreferenceField.Equals(value) != true)) {
                    this.TimeZonePreferenceField = value;
                    this.RaisePropertyChanged("TimeZonePreference");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
