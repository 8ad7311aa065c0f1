/*
 * Extends the generated OData Resources class for the SystemUser and SystemUserRole types with
 * three reads: one user by alias, all users, and the security roles of one user id. None of these
 * queries adds the cross-company option. GetEntityType returns the ExpSystemUser class for both
 * configured types, and GetFirstEntityFromResponse returns null.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    internal class SystemUserProxyDef: AxDynamicProxyDef
    {
        public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
            get {
                    return new List<MSAxConfigurableType>()
                    {
                        MSAxConfigurableType.SystemUser,
                        MSAxConfigurableType.SystemUserRole
                    };
            }
        }

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            var unit = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // In the generated code, GetSystemUsers and GetSystemUserRoles call ToList, so the
            // query runs inside the call and the caller gets a filled list. GetSystemUser takes
            // only the first match or null. Filter values map null to an empty string and double
            // single quotes, so a user id of a'b is sent as UserId eq 'a''b'.
            unit.Value +=
            $@"namespace ODataClient.Microsoft.Dynamics.DataEntities {{
                                    using System.Linq;
                                    using System.Collections.Generic;  

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy {{ 
                                       public object GetSystemUser(string alias) {{
                                          return ExpSystemUsers.AddQueryOption(""$filter"", string.Format(""Alias eq '{{0}}'"", (alias ?? """").Replace(""'"", ""''""))).FirstOrDefault();
                                       }}

                                       public IEnumerable<object> GetSystemUsers() {{
                                          return ExpSystemUsers.ToList();  
                                       }}

                                       public IEnumerable<object> GetSystemUserRoles(string userId) {{
                                          return SecurityUserRoles.AddQueryOption(""$filter"", string.Format(""UserId eq '{{0}}'"", (userId ?? """").Replace(""'"", ""''""))).ToList();
                                       }}

                                    }}
                                }}";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // The same class name is resolved whatever type is passed, and null comes back if the
            // compiled assembly lacks it.
            return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpSystemUser");
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly) {
            return null;
        }
    }
}
