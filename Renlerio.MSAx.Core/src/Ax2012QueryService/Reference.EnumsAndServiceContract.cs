namespace Renlerio.MSAx.Core.Ax2012QueryService {
    using System.Data;
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="JoinMode", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Metad" +
        "ata.Enums")]
    public enum JoinMode : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InnerJoin = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OuterJoin = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExistJoin = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotExistJoin = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LeanKanbanJobStatus", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public enum LeanKanbanJobStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotPlanned = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Planned = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Prepared = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InProgress = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Completed = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Literals", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.Meta" +        "data.Enums")]
    public enum Literals : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Default = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ForceLiterals = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ForcePlaceholders = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjFundingType", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public enum ProjFundingType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Customer = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Organization = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Grant = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OnHoldFundingSource = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjType", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public enum ProjType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TimeMaterial = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FixedPrice = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Investment = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cost = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Internal = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Time = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RangeStatus", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services.M" +        "etadata.Enums")]
    public enum RangeStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Open = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Lock = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Hidden = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SelectionField", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Services." +        "Metadata.Enums")]
    public enum SelectionField : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Average = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sum = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Min = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Max = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Count = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Database = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TimeZonePreference", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Servi" +        "ces.Metadata.Enums")]
    public enum TimeZonePreference : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Auto = 99,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        User = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoConversion = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Types", Namespace="http://schemas.datacontract.org/2004/07/XppClasses")]
    public enum Types : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        String = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Integer = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Real = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Enum = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RString = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UtcDateTime = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Container = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VarString = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Record = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Class = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserType = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AnyType = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BLOB = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Void = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Guid = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Int64 = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Time = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VarArg = 18,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UnionType", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Framework.Service" +        "s.Metadata.Enums")]
    public enum UnionType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Union = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnionAll = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ValidTimeStateQueryType", Namespace="http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.AX.Fr" +        "amework.Services.Metadata.Enums")]
    public enum ValidTimeStateQueryType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Current = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AsOf = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Range = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Ax2012QueryService.IQueryService")]
    public interface IQueryService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetQuerySchema", ReplyAction="http://tempuri.org/IQueryService/GetQuerySchemaResponse")]
        System.Data.DataSet GetQuerySchema(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetQuerySchema", ReplyAction="http://tempuri.org/IQueryService/GetQuerySchemaResponse")]
        System.Threading.Tasks.Task<System.Data.DataSet> GetQuerySchemaAsync(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetQueryRowCount", ReplyAction="http://tempuri.org/IQueryService/GetQueryRowCountResponse")]
        long GetQueryRowCount(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata, long rowCountLimit);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetQueryRowCount", ReplyAction="http://tempuri.org/IQueryService/GetQueryRowCountResponse")]
        System.Threading.Tasks.Task<long> GetQueryRowCountAsync(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata, long rowCountLimit);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetQueryRowCountWithExternalContext", ReplyAction="http://tempuri.org/IQueryService/GetQueryRowCountWithExternalContextResponse")]
        long GetQueryRowCountWithExternalContext(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata, long rowCountLimit, Renlerio.MSAx.Core.Ax2012QueryService.ExternalContext externalContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetQueryRowCountWithExternalContext", ReplyAction="http://tempuri.org/IQueryService/GetQueryRowCountWithExternalContextResponse")]
        System.Threading.Tasks.Task<long> GetQueryRowCountWithExternalContextAsync(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata, long rowCountLimit, Renlerio.MSAx.Core.Ax2012QueryService.ExternalContext externalContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteQueryResponse")]
        Renlerio.MSAx.Core.Ax2012QueryService.ExecuteQueryResponse ExecuteQuery(Renlerio.MSAx.Core.Ax2012QueryService.ExecuteQueryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteQueryResponse")]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012QueryService.ExecuteQueryResponse> ExecuteQueryAsync(Renlerio.MSAx.Core.Ax2012QueryService.ExecuteQueryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteQueryWithExternalContext", ReplyAction="http://tempuri.org/IQueryService/ExecuteQueryWithExternalContextResponse")]
        Renlerio.MSAx.Core.Ax2012QueryService.ExecuteQueryWithExternalContextResponse ExecuteQueryWithExternalContext(Renlerio.MSAx.Core.Ax2012QueryService.ExecuteQueryWithExternalContextRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteQueryWithExternalContext", ReplyAction="http://tempuri.org/IQueryService/ExecuteQueryWithExternalContextResponse")]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012QueryService.ExecuteQueryWithExternalContextResponse> ExecuteQueryWithExternalContextAsync(Renlerio.MSAx.Core.Ax2012QueryService.ExecuteQueryWithExternalContextRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetStaticQuerySchema", ReplyAction="http://tempuri.org/IQueryService/GetStaticQuerySchemaResponse")]
        System.Data.DataSet GetStaticQuerySchema(string queryName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetStaticQuerySchema", ReplyAction="http://tempuri.org/IQueryService/GetStaticQuerySchemaResponse")]
        System.Threading.Tasks.Task<System.Data.DataSet> GetStaticQuerySchemaAsync(string queryName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetStaticQueryRowCount", ReplyAction="http://tempuri.org/IQueryService/GetStaticQueryRowCountResponse")]
        long GetStaticQueryRowCount(string queryName, long rowCountLimit);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetStaticQueryRowCount", ReplyAction="http://tempuri.org/IQueryService/GetStaticQueryRowCountResponse")]
        System.Threading.Tasks.Task<long> GetStaticQueryRowCountAsync(string queryName, long rowCountLimit);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteStaticQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteStaticQueryResponse")]
        Renlerio.MSAx.Core.Ax2012QueryService.ExecuteStaticQueryResponse ExecuteStaticQuery(Renlerio.MSAx.Core.Ax2012QueryService.ExecuteStaticQueryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteStaticQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteStaticQueryResponse")]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012QueryService.ExecuteStaticQueryResponse> ExecuteStaticQueryAsync(Renlerio.MSAx.Core.Ax2012QueryService.ExecuteStaticQueryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetDynamicQueryMetadata", ReplyAction="http://tempuri.org/IQueryService/GetDynamicQueryMetadataResponse")]
        Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata GetDynamicQueryMetadata(string queryBuilderName, Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetDynamicQueryMetadata", ReplyAction="http://tempuri.org/IQueryService/GetDynamicQueryMetadataResponse")]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata> GetDynamicQueryMetadataAsync(string queryBuilderName, Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetDynamicQuerySchema", ReplyAction="http://tempuri.org/IQueryService/GetDynamicQuerySchemaResponse")]
        System.Data.DataSet GetDynamicQuerySchema(string queryBuilderName, Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetDynamicQuerySchema", ReplyAction="http://tempuri.org/IQueryService/GetDynamicQuerySchemaResponse")]
        System.Threading.Tasks.Task<System.Data.DataSet> GetDynamicQuerySchemaAsync(string queryBuilderName, Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetDynamicQueryRowCount", ReplyAction="http://tempuri.org/IQueryService/GetDynamicQueryRowCountResponse")]
        long GetDynamicQueryRowCount(string queryBuilderName, Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs, long rowCountLimit);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/GetDynamicQueryRowCount", ReplyAction="http://tempuri.org/IQueryService/GetDynamicQueryRowCountResponse")]
        System.Threading.Tasks.Task<long> GetDynamicQueryRowCountAsync(string queryBuilderName, Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs, long rowCountLimit);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteDynamicQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteDynamicQueryResponse")]
        Renlerio.MSAx.Core.Ax2012QueryService.ExecuteDynamicQueryResponse ExecuteDynamicQuery(Renlerio.MSAx.Core.Ax2012QueryService.ExecuteDynamicQueryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteDynamicQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteDynamicQueryResponse")]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012QueryService.ExecuteDynamicQueryResponse> ExecuteDynamicQueryAsync(Renlerio.MSAx.Core.Ax2012QueryService.ExecuteDynamicQueryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteStreamedStaticQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteStreamedStaticQueryResponse")]
        System.IO.Stream ExecuteStreamedStaticQuery(string queryName, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteStreamedStaticQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteStreamedStaticQueryResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> ExecuteStreamedStaticQueryAsync(string queryName, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteStreamedQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteStreamedQueryResponse")]
        System.IO.Stream ExecuteStreamedQuery(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteStreamedQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteStreamedQueryResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> ExecuteStreamedQueryAsync(Renlerio.MSAx.Core.Ax2012QueryService.QueryMetadata queryMetadata, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteStreamedDynamicQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteStreamedDynamicQueryResponse")]
        System.IO.Stream ExecuteStreamedDynamicQuery(string queryBuilderName, Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQueryService/ExecuteStreamedDynamicQuery", ReplyAction="http://tempuri.org/IQueryService/ExecuteStreamedDynamicQueryResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> ExecuteStreamedDynamicQueryAsync(string queryBuilderName, Renlerio.MSAx.Core.Ax2012QueryService.QueryBuilderArgs queryBuilderArgs, Renlerio.MSAx.Core.Ax2012QueryService.Paging paging);
    }
}
