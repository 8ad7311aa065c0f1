namespace Renlerio.MSAx.Core.Ax2012QueryService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.Xml.Serialization;
    using System;
    using System.Data;
    using System.Xml.Serialization.Advanced;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SysWorkflowModelWorkflowQueryArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SysWorkflowModelWorkflowQueryArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmModuleNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private NoYes parmShowAllModuleField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private XppList parmWorkflowTypesField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmModuleName {
            get {
                return this.parmModuleNameField;
            }
            set {
                if ((object.ReferenceEquals(this.parmModuleNameField, value) != true)) {
                    this.parmModuleNameField = value;
                    this.RaisePropertyChanged("parmModuleName");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public NoYes parmShowAllModule {
            get {
                return this.parmShowAllModuleField;
            }
            set {
                if ((this.parmShowAllModuleField.Equals(value) != true)) {
                    this.parmShowAllModuleField = value;
                    this.RaisePropertyChanged("parmShowAllModule");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public XppList parmWorkflowTypes {
            get {
                return this.parmWorkflowTypesField;
            }
            set {
                if ((object.ReferenceEquals(this.parmWorkflowTypesField, value) != true)) {
                    this.parmWorkflowTypesField = value;
                    this.RaisePropertyChanged("parmWorkflowTypes");
                }
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TrvProjectLookupQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TrvProjectLookupQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmCategoryIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmCompanyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmPersonnelNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmProjectIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmProjectNameField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmCategoryId {
            get {
                return this.parmCategoryIdField;
            }
            set {
                if ((object.ReferenceEquals(this.parmCategoryIdField, value) != true)) {
                    this.parmCategoryIdField = value;
                    this.RaisePropertyChanged("parmCategoryId");
                }
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmPersonnelNumber {
            get {
                return this.parmPersonnelNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.parmPersonnelNumberField, value) != true)) {
                    this.parmPersonnelNumberField = value;
                    this.RaisePropertyChanged("parmPersonnelNumber");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmProjectId {
            get {
                return this.parmProjectIdField;
            }
            set {
                if ((object.ReferenceEquals(this.parmProjectIdField, value) != true)) {
                    this.parmProjectIdField = value;
                    this.RaisePropertyChanged("parmProjectId");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmProjectName {
            get {
                return this.parmProjectNameField;
            }
            set {
                if ((object.ReferenceEquals(this.parmProjectNameField, value) != true)) {
                    this.parmProjectNameField = value;
                    this.RaisePropertyChanged("parmProjectName");
                }
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="VendAccountQueryBuilderArgs", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class VendAccountQueryBuilderArgs : QueryBuilderArgs {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmCompanyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmVendAccountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string parmVendNameField;
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmVendAccount {
            get {
                return this.parmVendAccountField;
            }
            set {
                if ((object.ReferenceEquals(this.parmVendAccountField, value) != true)) {
                    this.parmVendAccountField = value;
                    this.RaisePropertyChanged("parmVendAccount");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string parmVendName {
            get {
                return this.parmVendNameField;
            }
            set {
                if ((object.ReferenceEquals(this.parmVendNameField, value) != true)) {
                    this.parmVendNameField = value;
                    this.RaisePropertyChanged("parmVendName");
                }
            }
        }
    }

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.MessageContractAttribute(WrapperName="ExecuteQuery", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
	public class ExecuteQueryRequest {
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
		public Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
		public Renlerio.MSAx.Core.Ax2012QueryService.Paging paging;
		
		public ExecuteQueryRequest() {
		}
		
		public ExecuteQueryRequest(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging) {
			this.queryMetadata = queryMetadata;
			this.paging = paging;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.MessageContractAttribute(WrapperName="ExecuteQueryResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
	public class ExecuteQueryResponse {
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
		public System.Data.DataSet ExecuteQueryResult;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
		public Renlerio.MSAx.Core.Ax2012QueryService.Paging paging;
		
		public ExecuteQueryResponse() {
		}
		
		public ExecuteQueryResponse(System.Data.DataSet ExecuteQueryResult, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging) {
			this.ExecuteQueryResult = ExecuteQueryResult;
			this.paging = paging;
		}
	}
	
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.MessageContractAttribute(WrapperName="ExecuteQueryWithExternalContext", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
	public class ExecuteQueryWithExternalContextRequest {
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
		public Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
		public Renlerio.MSAx.Core.Ax2012QueryService.Paging paging;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
		public long rowCountLimit;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
		public Renlerio.MSAx.Core.Ax2012QueryService.ExternalContext externalContext;
		
		public ExecuteQueryWithExternalContextRequest() {
		}
		
		public ExecuteQueryWithExternalContextRequest(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging, long rowCountLimit, Renlerio.MSAx.Core.Ax2012QueryService.ExternalContext externalContext) {
			this.queryMetadata = queryMetadata;
			this.paging = paging;
			this.rowCountLimit = rowCountLimit;
			this.externalContext = externalContext;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.MessageContractAttribute(WrapperName="ExecuteQueryWithExternalContextResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
	public class ExecuteQueryWithExternalContextResponse {
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
		public System.Data.DataSet ExecuteQueryWithExternalContextResult;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
		public Renlerio.MSAx.Core.Ax2012QueryService.Paging paging;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
		public long rowCount;
		
		public ExecuteQueryWithExternalContextResponse() {
		}
		
		public ExecuteQueryWithExternalContextResponse(System.Data.DataSet ExecuteQueryWithExternalContextResult, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging, long rowCount) {
			this.ExecuteQueryWithExternalContextResult = ExecuteQueryWithExternalContextResult;
			this.paging = paging;
			this.rowCount = rowCount;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.MessageContractAttribute(WrapperName="ExecuteStaticQuery", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
	public class ExecuteStaticQueryRequest {
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
		public string queryName;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
		public Renlerio.MSAx.Core.Ax2012QueryService.Paging paging;
		
		public ExecuteStaticQueryRequest() {
		}
		
		public ExecuteStaticQueryRequest(string queryName, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging) {
			this.queryName = queryName;
			this.paging = paging;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.MessageContractAttribute(WrapperName="ExecuteStaticQueryResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
	public class ExecuteStaticQueryResponse {
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
		public System.Data.DataSet ExecuteStaticQueryResult;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
		public Renlerio.MSAx.Core.Ax2012QueryService.Paging paging;
		
		public ExecuteStaticQueryResponse() {
		}
		
		public ExecuteStaticQueryResponse(System.Data.DataSet ExecuteStaticQueryResult, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging) {
			this.ExecuteStaticQueryResult = ExecuteStaticQueryResult;
			this.paging = paging;
		}
	}
	
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.MessageContractAttribute(WrapperName="ExecuteDynamicQuery", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
	public class ExecuteDynamicQueryRequest {
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
		public string queryBuilderName;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
		public Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
		public Renlerio.MSAx.Core.Ax2012QueryService.Paging paging;
		
		public ExecuteDynamicQueryRequest() {
		}
		
		public ExecuteDynamicQueryRequest(string queryBuilderName, Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging) {
			this.queryBuilderName = queryBuilderName;
			this.queryBuilderArgs = queryBuilderArgs;
			this.paging = paging;
		}
	}
	
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.MessageContractAttribute(WrapperName="ExecuteDynamicQueryResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
	public class ExecuteDynamicQueryResponse {
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
		public System.Data.DataSet ExecuteDynamicQueryResult;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
		public Renlerio.MSAx.Core.Ax2012QueryService.Paging paging;
		
		public ExecuteDynamicQueryResponse() {
		}
		
		public ExecuteDynamicQueryResponse(System.Data.DataSet ExecuteDynamicQueryResult, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging) {
			this.ExecuteDynamicQueryResult = ExecuteDynamicQueryResult;
			this.paging = paging;
		}
	}
}
