/*
 * Lists the company identifiers known to a Dynamics AX 2012 instance by querying its DataArea
 * table through the query service. It builds its own net.tcp client with Windows transport
 * security and explicit credentials, in the same way as Ax2012QueryProxy. Unlike that class, it
 * keeps the default WCF message size quotas, and its query has no company range.
 */
using Renlerio.Core.Network.Security;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.Ax2012QueryService;
using System.Collections.Generic;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    public class AxSystemProxy
    {
        #region READ-ONLY fields

        private readonly AxIdentifier _identifier;
        private readonly IAuthUserNamePasswordCredential _authCredentials;

        #endregion

        public AxSystemProxy(AxIdentifier identifier, IAuthUserNamePasswordCredential authCredentials)
        {
            _identifier = identifier ?? throw new System.ArgumentNullException("identifier");
            _authCredentials = authCredentials ?? throw new System.ArgumentNullException("authCredentials");
        }

        /// <summary>
        /// Creates a new client on each call, which the caller disposes. The default buffer and
        /// reader quotas apply here, which is enough for the small DataArea result.
        /// </summary>
        private QueryServiceClient generateQueryServiceProxy()
        {
            var binding = new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.Transport);
            binding.Security.Transport.ClientCredentialType = System.ServiceModel.TcpClientCredentialType.Windows;
            binding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign;
            binding.Security.Message.ClientCredentialType = System.ServiceModel.MessageCredentialType.Windows;
            binding.TransferMode = System.ServiceModel.TransferMode.Streamed;

            // Each channel phase may take up to 15 minutes, given as days, hours, minutes and
            // seconds.
            binding.OpenTimeout = new System.TimeSpan(0, 0, 15, 0);
            binding.ReceiveTimeout = new System.TimeSpan(0, 0, 15, 0);
            binding.SendTimeout = new System.TimeSpan(0, 0, 15, 0);
            binding.CloseTimeout = new System.TimeSpan(0, 0, 15, 0);

            System.ServiceModel.SpnEndpointIdentity identity = null;
            // The SPN "user@server" is used only when both the user name and the server host are
            // non-empty; otherwise the endpoint gets a null identity.
            if (!string.IsNullOrEmpty(_authCredentials.UserName) && !string.IsNullOrEmpty(_identifier.WebServiceServer))
            {
                identity = new System.ServiceModel.SpnEndpointIdentity(_authCredentials.UserName + "@" + _identifier.WebServiceServer);
            }

            var address = new System.ServiceModel.EndpointAddress(new System.Uri(_identifier.GetNetTcpServiceUrl("QueryService")), identity);

            var client = new QueryServiceClient(binding, address);
            client.ClientCredentials.Windows.ClientCredential.Domain = _authCredentials.Domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = _authCredentials.UserName;
            client.ClientCredentials.Windows.ClientCredential.Password = _authCredentials.Password;
            client.ClientCredentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;

            return client;
        }

        public List<string> GetCompanyNames()
        {
            using (var queryClient = generateQueryServiceProxy())
            {
                // No CompanyRanges or AllowCrossCompany is set, so the query is not limited to one
                // company.
                var query = new QueryMetadata
                {
                    DataSources = new List<QueryDataSourceMetadata>(),
                    Name = "DataArea"
                };
                var dataSource = new QueryDataSourceMetadata
                {
                    Name = "DataArea",
                    Enabled = true,
                    Table = "DataArea"
                };
                query.DataSources.Add(dataSource);

                // The dynamic field list is switched off and only the id and name fields are
                // requested, with id added first.
                dataSource.DynamicFieldList = false;
                dataSource.Fields = new List<QueryFieldMetadata>();
                var idField = new QueryDataFieldMetadata
                {
                    FieldName = "id",
                    SelectionField = SelectionField.Database
                };
                dataSource.Fields.Add(idField);
                var nameField = new QueryDataFieldMetadata
                {
                    FieldName = "name",
                    SelectionField = SelectionField.Database
                };
                dataSource.Fields.Add(nameField);

                // RecordLimit 25 caps the list at 25 companies, because only one page is
                // requested.
                Paging paging = new ValueBasedPaging { RecordLimit = 25 };
                var queryResult = queryClient.ExecuteQuery(query, ref paging);
                var result = new List<string>();

                for (int i = 0; i < queryResult.Tables[0].Rows.Count; i++)
                {
                    // Only column 0 of each row is kept, the first requested field; a null
                    // database value becomes an empty string through DBNull.ToString.
                    result.Add(queryResult.Tables[0].Rows[i][0].ToString());
                }

                return result;
            }
        }
    }
}
