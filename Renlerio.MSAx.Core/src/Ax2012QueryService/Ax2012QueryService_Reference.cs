#pragma warning disable 1591

namespace Renlerio.MSAx.Core.Ax2012QueryService {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.M" +
        "etadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAccountStructureFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeValueDescriptionFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAccountStructureDescriptionFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryCalculatedFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryEnumAttributeFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryEnumLabelFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryEnumSymbolFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFieldMetadataBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldMetadata))]
    public class QueryFieldMetadata : MetadataBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.M" +
        "etadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionDenormalizedFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAccountStructureFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeValueDescriptionFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAccountStructureDescriptionFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDimensionAttributeFieldMetadata))]
    public class QueryDimensionFieldMetadata : QueryFieldMetadata {
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DimensionFieldNameField;
        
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionAttributeValueDescriptionFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.M" +
        "etadata.Contracts")]
    public class QueryDimensionAttributeValueDescriptionFieldMetadata : QueryDimensionFieldMetadata {
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AttributeNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AttributeName {
            get {
                return this.AttributeNameField;
            }
            set {
                if ((object.ReferenceEquals(this.AttributeNameField, value) != true)) {
                    this.AttributeNameField = value;
                    this.RaisePropertyChanged("AttributeName");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDimensionAttributeFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.M" +
        "etadata.Contracts")]
    public class QueryDimensionAttributeFieldMetadata : QueryDimensionFieldMetadata {
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AttributeNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AttributeName {
            get {
                return this.AttributeNameField;
            }
            set {
                if ((object.ReferenceEquals(this.AttributeNameField, value) != true)) {
                    this.AttributeNameField = value;
                    this.RaisePropertyChanged("AttributeName");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryCalculatedFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.M" +
        "etadata.Contracts")]
    public class QueryCalculatedFieldMetadata : QueryFieldMetadata {
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MethodNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MethodName {
            get {
                return this.MethodNameField;
            }
            set {
                if ((object.ReferenceEquals(this.MethodNameField, value) != true)) {
                    this.MethodNameField = value;
                    this.RaisePropertyChanged("MethodName");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryEnumAttributeFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.M" +
        "etadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryEnumLabelFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryEnumSymbolFieldMetadata))]
    public class QueryEnumAttributeFieldMetadata : QueryFieldMetadata {
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EnumFieldNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EnumFieldName {
            get {
                return this.EnumFieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.EnumFieldNameField, value) != true)) {
                    this.EnumFieldNameField = value;
                    this.RaisePropertyChanged("EnumFieldName");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryDataFieldMetadataBase", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.M" +
        "etadata.Contracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryDataFieldMetadata))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(QueryArrayFieldMetadata))]
    public class QueryDataFieldMetadataBase : QueryFieldMetadata {

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int FieldIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private SelectionField SelectionFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TableIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TableNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FieldId {
            get {
                return this.FieldIdField;
            }
            set {
                if ((this.FieldIdField.Equals(value) != true)) {
                    this.FieldIdField = value;
                    this.RaisePropertyChanged("FieldId");
                }
            }
        }
        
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
        public SelectionField SelectionField {
            get {
                return this.SelectionFieldField;
            }
            set {
                if ((this.SelectionFieldField.Equals(value) != true)) {
                    this.SelectionFieldField = value;
                    this.RaisePropertyChanged("SelectionField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TableId {
            get {
                return this.TableIdField;
            }
            set {
                if ((this.TableIdField.Equals(value) != true)) {
                    this.TableIdField = value;
                    this.RaisePropertyChanged("TableId");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="QueryArrayFieldMetadata", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.M" +
        "etadata.Contracts")]
    public class QueryArrayFieldMetadata : QueryDataFieldMetadataBase {
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ArrayFieldIndexField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ArrayFieldIndex {
            get {
                return this.ArrayFieldIndexField;
            }
            set {
                if ((this.ArrayFieldIndexField.Equals(value) != true)) {
                    this.ArrayFieldIndexField = value;
                    this.RaisePropertyChanged("ArrayFieldIndex");
                }
            }
        }
    }
}

#pragma warning restore 1591
