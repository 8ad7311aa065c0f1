/*
 * Runs company lookups against the AX 2009 query service for one AX identifier with user-name and
 * password credentials. Both values are checked for null at construction. Each GetCompanies call
 * builds a fresh query client from them through Ax2009ProxyGenerator, makes one getCompanies call,
 * and disposes the client. The service returns the companies as one pipe-delimited string, which
 * is split here into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Common.Diagnostics;
using Renlerio.Core.Network.Security;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

using Ax2009 = Renlerio.MSAx.Core.Sdk.Ax2009;
using Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService;
using Renlerio.MSAx.Core.Ax2009Exp_BomConfigService;

using Microsoft.OData.Client;
using Renlerio.MSAx.Core.Ax2009ExpQueryService;

namespace Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions
{
    public class Ax2009QueryProxy : IAx2009QueryProxy
    {
        private readonly AxIdentifier _identifier;
        private readonly IAuthUserNamePasswordCredential _authCredentials;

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

        private readonly DiagLog _diagLog = new DiagLog();

        public Ax2009QueryProxy(AxIdentifier identifier, IAuthUserNamePasswordCredential authCredentials)
        {
            // Null is rejected here, so every later call can use both fields without checking
            // them.
            _identifier = identifier ?? throw new ArgumentNullException("identifier");
            _authCredentials = authCredentials ?? throw new ArgumentNullException("authCredentials");
        }

        public IEnumerable<string> GetCompanies()
        {
            // The credentials are converted to a NetworkCredential, so the generator's domain,
            // user and password overload is used and an SPN identity is attached when a user name
            // is present.
            using (var proxy = Ax2009ProxyGenerator.GenerateExpQueryServiceProxy(_identifier, _authCredentials.ToNetworkCredential()))
            {
                var result = proxy.getCompanies();

                // A null result would throw at this Contains call. A value with pipes is split and
                // empty pieces are dropped, so "A|B|" gives ["A", "B"].
                if (result.Contains("|"))
                {
                    return result.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }

                // A result with no pipe, even an empty one, comes back as a single-element list
                // holding the whole string.
                return new List<string>() { result };
            }
        }
    }
}
