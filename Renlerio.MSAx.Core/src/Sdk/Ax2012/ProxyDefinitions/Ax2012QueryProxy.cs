/*
 * Reads records and table layouts from a Dynamics AX 2012 query service over a
 * Windows-authenticated net.tcp channel and hands them back as MSAxEntity objects or raw
 * DataTables. Every public read builds a fresh client through generateQueryServiceProxy and
 * disposes it afterwards, so calls share no connection state. Each query is scoped to the company
 * held in the AxIdentifier passed to the constructor. GetDefaultEntityInstance and GetEntity turn
 * an MSAxConfigurableType into a table name and key field, then call one of two private helpers.
 * The first helper returns an empty template with one property per column, and the second returns
 * the first matching row or null.
 */
using Renlerio.Core.Network.Security;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Ax2012QueryService;
using System;
using System.Collections.Generic;
using System.Data;
using Renlerio.Common.Diagnostics;
using Renlerio.Core.Network;
using Renlerio.Common.Network;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    public class Ax2012QueryProxy : IAxProxy
    {
        #region READ-ONLY fields


        /// <summary>
        /// Supplies the service URL, the WebServiceServer host used for the SPN, and the company
        /// name that scopes every query; it cannot be null.
        /// </summary>
        private readonly AxIdentifier _identifier;
        /// <summary>
        /// Windows domain, user name and password sent with every call; the user name also forms
        /// the SPN when a server host is set.
        /// </summary>
        private readonly IAuthUserNamePasswordCredential _authCredentials;

        #endregion

        /// <summary>
        /// AX table names that GetDefaultEntityInstance and GetEntity pick from according to the
        /// entity type.
        /// </summary>
        public const string CustomerTableName = "CustTable";
        public const string ProductTableName = "EcoResProduct";
        public const string BomTableName = "BOM";
        public const string BomTableTableName = "BOMTable";
        public const string BomVersionTableName = "BOMVersion";
        public const string RouteTableName = "Route";
        public const string RouteTableTableName = "RouteTable";
        public const string RouteVersionTableName = "RouteVersion";
        public const string DirPartyTableTableName = "DirPartyTable";
        public const string HcmWorkerTableName = "HcmWorker";
        public const string DirPersonUserTableName = "DirPersonUser";
        public const string UserInfoTableName = "UserInfo";
        public const string SysUserInfoTableName = "SysUserInfo";

        /// <summary>
        /// Sink for the DiagTiming scopes around each query, so the time of every service round
        /// trip is logged here.
        /// </summary>
        readonly DiagLog diagLog = new DiagLog();

        public Ax2012QueryProxy(AxIdentifier identifier, IAuthUserNamePasswordCredential authCredentials)
        {
            _identifier = identifier ?? throw new ArgumentNullException("identifier");
            _authCredentials = authCredentials ?? throw new ArgumentNullException("authCredentials");
        }

        /// <summary>
        /// Builds a new, unopened client for each call; callers own it and must dispose it, which
        /// the using blocks below do.
        /// </summary>
        private QueryServiceClient generateQueryServiceProxy()
        {
            // Transport security with Windows credentials and encrypt-and-sign protection, so the
            // channel is authenticated and protected at the TCP level.
            var binding = new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.Transport);
            binding.Security.Transport.ClientCredentialType = System.ServiceModel.TcpClientCredentialType.Windows;
            binding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign;
            binding.Security.Message.ClientCredentialType = System.ServiceModel.MessageCredentialType.Windows;
            binding.TransferMode = System.ServiceModel.TransferMode.Streamed;
            // Set maximum size of message
            binding.MaxBufferSize = int.MaxValue;
            // Buffer and reader quotas are raised to int.MaxValue so large result tables are not
            // rejected by the default WCF limits.
            binding.MaxBufferPoolSize = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;

            // TimeSpan(0, 0, 15, 0) is days, hours, minutes, seconds, so every phase of the
            // channel may take up to 15 minutes before timing out.
            binding.OpenTimeout = new TimeSpan(0, 0, 15, 0);
            binding.ReceiveTimeout = new TimeSpan(0, 0, 15, 0);
            binding.SendTimeout = new TimeSpan(0, 0, 15, 0);
            binding.CloseTimeout = new TimeSpan(0, 0, 15, 0);

            System.ServiceModel.SpnEndpointIdentity identity = null;
            // The SPN identity is set only when both the user name and the server host are
            // non-empty, for example "svc" and "axhost" give "svc@axhost"; otherwise a null
            // identity is passed to the endpoint.
            if (!string.IsNullOrEmpty(_authCredentials.UserName) && !string.IsNullOrEmpty(_identifier.WebServiceServer))
            {
                identity = new System.ServiceModel.SpnEndpointIdentity(_authCredentials.UserName + "@" + _identifier.WebServiceServer);
            }

            var address = new System.ServiceModel.EndpointAddress(new Uri(_identifier.GetNetTcpServiceUrl("QueryService")), identity);

            var client = new QueryServiceClient(binding, address);
            // These explicit Windows credentials are used instead of the calling process's
            // identity, and impersonation is allowed on the server side.
            client.ClientCredentials.Windows.ClientCredential.Domain = _authCredentials.Domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = _authCredentials.UserName;
            client.ClientCredentials.Windows.ClientCredential.Password = _authCredentials.Password;
            client.ClientCredentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;

            return client;
        }

        /// <summary>
        /// Returns an empty template of the entity type: one property per table column, with every
        /// value null. Types without a case below leave tableName empty, so the method returns null
        /// without calling the service.
        /// </summary>
        public MSAxEntity GetDefaultEntityInstance(MSAxConfigurableType entityType)
        {
            var tableName = "";
            switch (entityType)
            {
                case MSAxConfigurableType.Customer:
                    tableName = CustomerTableName;
                    break;
                case MSAxConfigurableType.Product:
                    tableName = ProductTableName;
                    break;
                case MSAxConfigurableType.BillOfMaterials:
                    tableName = BomTableName;
                    break;
                case MSAxConfigurableType.BomTable:
                    tableName = BomTableTableName;
                    break;
                case MSAxConfigurableType.BomVersion:
                    tableName = BomVersionTableName;
                    break;
                case MSAxConfigurableType.Route:
                    tableName = RouteTableName;
                    break;
                case MSAxConfigurableType.RouteTable:
                    tableName = RouteTableTableName;
                    break;
                case MSAxConfigurableType.RouteVersion:
                    tableName = RouteVersionTableName;
                    break;
                case MSAxConfigurableType.DirParty:
                    tableName = DirPartyTableTableName;
                    break;
                case MSAxConfigurableType.UserInfo:
                    tableName = UserInfoTableName;
                    break;
                case MSAxConfigurableType.SysUserInfo:
                    tableName = SysUserInfoTableName;
                    break;
                case MSAxConfigurableType.DirPersonUser:
                    tableName = DirPersonUserTableName;
                    break;
                case MSAxConfigurableType.HcmWorker:
                    tableName = HcmWorkerTableName;
                    break;
            }
            if (!string.IsNullOrEmpty(tableName))
            {
                return getDefaultEntityFromTable(tableName, entityType);
            }

            return null;
        }

        /// <summary>
        /// Looks up one entity by the first search parameter only; any further elements are
        /// ignored, and an empty array throws IndexOutOfRangeException on the next line. Each
        /// supported type is matched on its own key field, for example Customer on AccountNum and
        /// Product on DisplayProductNumber. Types with no case here, such as the BOM and Route
        /// types, return null.
        /// </summary>
        public MSAxEntity GetEntity(string[] searchParameters, MSAxConfigurableType entityType)
        {
            var fieldVal = searchParameters[0];
            switch (entityType)
            {

                case MSAxConfigurableType.Customer:
                    return getEntityFromTableWithValues(new[] { "AccountNum" }, new[] { fieldVal },
                        CustomerTableName, entityType);
                case MSAxConfigurableType.Product:
                    return getEntityFromTableWithValues(new[] { "DisplayProductNumber" }, new[] { fieldVal },
                       ProductTableName, entityType);

                case MSAxConfigurableType.UserInfo:
                    NetworkHelper.SplitDomainUserName(fieldVal, out var domain, out var userName);
                    if (!string.IsNullOrEmpty(domain))
                    {
                        // The short domain is expanded to its fully qualified form before
                        // matching, so for example a value "CORP\jdoe" is looked up as the FQDN of
                        // CORP together with the alias "jdoe".
                        domain = NetworkHelper.GetFullyQualifiedDomainName(domain);
                        var foundUserInfo = getEntityFromTableWithValues(new[] { "networkDomain", "networkAlias" },
                            new[] { domain, userName }, UserInfoTableName, entityType);
                        if (foundUserInfo == null)
                        {
                            // Unlike the other entity types, which return null when nothing
                            // matches, a missing user ends the lookup with an ArgumentException.
                            throw new ArgumentException("There was no user found with the identity name: ", fieldVal);
                        }
                        return foundUserInfo;
                    }
                    else
                    {
                        // Without a domain part, the whole input string is matched against
                        // networkAlias alone.
                        var foundUserInfo =
                            getEntityFromTableWithValues(new[] { "networkAlias" },
                                new[] { fieldVal }, UserInfoTableName, entityType);
                        if (foundUserInfo == null)
                        {
                            throw new ArgumentException("There was no user found with the identity name: ", fieldVal);
                        }
                        return foundUserInfo;
                    }

                case MSAxConfigurableType.SysUserInfo:
                    return
                            getEntityFromTableWithValues(new[] { "Id" },
                                new[] { fieldVal }, SysUserInfoTableName, entityType);
                case MSAxConfigurableType.DirPersonUser:
                    return
                        getEntityFromTableWithValues(new[] { "User" }, new[] { fieldVal }, DirPersonUserTableName, entityType);
                case MSAxConfigurableType.DirParty:
                    return
                        getEntityFromTableWithValues(new[] { "RecId" }, new[] { fieldVal }, DirPartyTableTableName, entityType);
                case MSAxConfigurableType.HcmWorker:
                    return
                        getEntityFromTableWithValues(new[] { "Person" }, new[] { fieldVal }, HcmWorkerTableName, entityType);
            }
            return null;
        }

        /// <summary>
        /// Asks for at most one record and uses only the column schema of the returned table,
        /// ignoring its rows, to build the entity's property list.
        /// </summary>
        private MSAxEntity getDefaultEntityFromTable(string tableName, MSAxConfigurableType entityType)
        {
            using (new DiagTiming(diagLog, "AxQueryProxy::getDefaultEntityFromTable ServiceType:QueryServiceClient"))
            {
                using (var queryClient = generateQueryServiceProxy())
                {
                    // AllowCrossCompany together with a single-entry CompanyRanges limits the
                    // query to the identifier's company.
                    var query = new QueryMetadata
                    {
                        AllowCrossCompany = true,
                        CompanyRanges = new List<string> { _identifier.Company.Name },
                        DataSources = new List<QueryDataSourceMetadata>(),
                        Name = tableName
                    };
                    var dataSource = new QueryDataSourceMetadata
                    {
                        Name = tableName,
                        Enabled = true,
                        Table = tableName
                    };
                    query.DataSources.Add(dataSource);

                    // DynamicFieldList is turned on here rather than listing fields, so no field
                    // names are named in the query.
                    dataSource.DynamicFieldList = true;

                    Paging paging = new ValueBasedPaging { RecordLimit = 1 };
                    var queryResult = queryClient.ExecuteQuery(query, ref paging);
                    var dynamicCompanyRecord = new MSAxEntity(entityType);

                    // Each column yields a DynamicProperty with the column's CLR type and name and
                    // a null value, in the table's column order.
                    for (var i = 0; i < queryResult.Tables[0].Columns.Count; i++)
                    {
                        var column = queryResult.Tables[0].Columns[i];
                        dynamicCompanyRecord.Properties.Add(new DynamicProperty(column.DataType, column.ColumnName, null));
                    }

                    return dynamicCompanyRecord;
                }
            }
        }

        /// <summary>
        /// fieldNames and values are paired by index, so values must have at least as many elements
        /// as fieldNames or the loop throws. One enabled range is added per pair, and only the
        /// first returned row is read.
        /// </summary>
        private MSAxEntity getEntityFromTableWithValues(string[] fieldNames, string[] values, string tableName, MSAxConfigurableType type)
        {
            using (new DiagTiming(diagLog, "AxQueryProxy::getEntityFromTableWithValues ServiceType:QueryServiceClient"))
            {
                using (var queryClient = generateQueryServiceProxy())
                {

                    var query = new QueryMetadata
                    {
                        AllowCrossCompany = true,
                        CompanyRanges = new List<string> { _identifier.Company.Name },
                        DataSources = new List<QueryDataSourceMetadata>(),
                        Name = tableName
                    };
                    // The only data source carries JoinMode.InnerJoin, although no second data
                    // source is added for it to join with.
                    var dataSource = new QueryDataSourceMetadata()
                    {
                        Name = tableName,
                        Enabled = true,
                        Table = tableName,
                        JoinMode = JoinMode.InnerJoin
                    };

                    var ranges = new List<QueryRangeMetadata>();
                    // Builds a range per field, for example fieldNames
                    // {"networkDomain","networkAlias"} with values {"corp.example","jdoe"} gives
                    // two ranges on UserInfo.
                    for (var i = 0; i < fieldNames.Length; i++)
                    {
                        var fieldName = fieldNames[i];
                        var value = values[i];

                        var dataRange = new QueryDataRangeMetadata
                        {
                            TableName = tableName,
                            FieldName = fieldName,
                            Value = value,
                            Enabled = true
                        };
                        ranges.Add(dataRange);
                    }
                    dataSource.Ranges = ranges;

                    dataSource.DynamicFieldList = true;

                    query.DataSources.Add(dataSource);
                    // RecordLimit 1 means at most one row comes back even if several records match
                    // the ranges.
                    Paging paging = new ValueBasedPaging { RecordLimit = 1 };
                    var queryResult = queryClient.ExecuteQuery(query, ref paging);
                    var dynamicProductRecord = new MSAxEntity(type);

                    // No row means no match, which the callers see as null.
                    if (queryResult.Tables[0].Rows.Count > 0)
                    {
                        var uniqueResult = queryResult.Tables[0].Rows[0];
                        for (var i = 0; i < queryResult.Tables[0].Columns.Count; i++)
                        {
                            var column = queryResult.Tables[0].Columns[i];
                            // Row values are read by column index i, so each property's value
                            // lines up with its column's name and type.
                            dynamicProductRecord.Properties.Add(new DynamicProperty(column.DataType, column.ColumnName, uniqueResult[i]));
                        }

                        return dynamicProductRecord;
                    }
                    return null;

                }
            }
        }

        /// <summary>
        /// Returns the service's first result table for rows whose fieldName matches value, with up
        /// to 500 rows per call. The paging object is passed by ref but is not read afterwards, so
        /// no further pages are requested.
        /// </summary>
        public DataTable GetQueryDataTable(string tableName, string fieldName, string value)
        {
            using (new DiagTiming(diagLog, "AxQueryProxy::GetQueryDataTable ServiceType:QueryServiceClient"))
            {
                using (var queryClient = generateQueryServiceProxy())
                {

                    var query = new QueryMetadata
                    {
                        AllowCrossCompany = true,
                        CompanyRanges = new List<string> { _identifier.Company.Name },
                        DataSources = new List<QueryDataSourceMetadata>(),
                        Name = tableName
                    };
                    var dataSource = new QueryDataSourceMetadata()
                    {
                        Name = tableName,
                        Enabled = true,
                        Table = tableName
                    };
                    var ranges = new List<QueryRangeMetadata>();
                    var dataRange = new QueryDataRangeMetadata
                    {
                        TableName = tableName,
                        FieldName = fieldName,
                        Value = value,
                        Enabled = true
                    };
                    ranges.Add(dataRange);
                    dataSource.Ranges = ranges;

                    dataSource.DynamicFieldList = true;

                    query.DataSources.Add(dataSource);
                    Paging paging = new ValueBasedPaging { RecordLimit = 500 };
                    var queryResult = queryClient.ExecuteQuery(query, ref paging);

                    return queryResult.Tables[0];

                }
            }
        }
        /// <summary>
        /// Same as the filtered overload but with no range, so it returns up to the first 500 rows
        /// of the table for the identifier's company.
        /// </summary>
        public DataTable GetQueryDataTable(string tableName)
        {
            using (new DiagTiming(diagLog, "AxQueryProxy::GetQueryDataTable ServiceType:QueryServiceClient"))
            {
                using (var queryClient = generateQueryServiceProxy())
                {

                    var query = new QueryMetadata
                    {
                        AllowCrossCompany = true,
                        CompanyRanges = new List<string> { _identifier.Company.Name },
                        DataSources = new List<QueryDataSourceMetadata>(),
                        Name = tableName
                    };
                    var dataSource = new QueryDataSourceMetadata()
                    {
                        Name = tableName,
                        Enabled = true,
                        Table = tableName
                    };
                    dataSource.DynamicFieldList = true;

                    query.DataSources.Add(dataSource);
                    Paging paging = new ValueBasedPaging { RecordLimit = 500 };
                    var queryResult = queryClient.ExecuteQuery(query, ref paging);

                    return queryResult.Tables[0];
                }
            }
        }

        public IEnumerable<MSAxEntity> GetEntities(MSAxConfigurableType entityType, string[] searchParams)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Opening the channel is enough to check the endpoint, the SPN and the credentials; any
        /// failure comes out as the exception Open throws. Unlike the query methods, this call is
        /// not timed through diagLog.
        /// </summary>
        public void TestConnection()
        {
            using (var queryClient = generateQueryServiceProxy())
            {
                queryClient.Open();
            }
        }

        public void PopulateAxEntityFromDynamicObject(DynamicEntity entity, object proxyObject)
        {
            throw new NotImplementedException("This method is not implemented");
        }

        public void UpdateEntities(IEnumerable<MSAxEntity> entities)
        {
            throw new NotImplementedException();
        }

        public Type GetEntityType(MSAxConfigurableType type)
        {
            throw new NotImplementedException("This method is not implemented");
        }

        public void UpdateEntity(MSAxEntity entity)
        {
            throw new NotImplementedException("This method is not implemented");
        }

        public string GetAssemblyFile()
        {
            throw new NotImplementedException();
        }

        public MSAxEntity CreateEntity(MSAxEntity entity)
        {
            throw new NotImplementedException();
        }

        public bool EntityExists(string entityId, MSAxConfigurableType entityType)
        {
            throw new NotImplementedException();
        }

        public MSAxEntity CreateEntities(IEnumerable<MSAxEntity> entities)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<MSAxEntity> GetEntitiesByEntityKey(MSAxEntity keyEntity, MSAxConfigurableType entityType)
        {
            throw new NotImplementedException();
        }
    }
}
