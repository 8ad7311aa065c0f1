/*
 * Registers the Customer configurable type against the generated OData client class Resources.
 * Before the dynamic proxy is compiled, it appends a partial Resources class that adds a customer
 * lookup. After compilation, it resolves the Customer entity class from the built assembly by full
 * name. GetFirstEntityFromResponse returns null for every response.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    internal class CustomerProxyDef: AxDynamicProxyDef
    {
        public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
            get {
                    return new List<MSAxConfigurableType>()
                    {
                        MSAxConfigurableType.Customer
                    };
            }
        }

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // The compile unit must be a CodeSnippetCompileUnit; any other kind leaves unit null
            // and the append below throws.
            var unit = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // The text is a verbatim interpolated string, so doubled braces become single ones in
            // the generated source: '{{0}}' ends up as the string.Format placeholder {0}. The
            // lookup maps a null account to an empty string and doubles single quotes, so a'b is
            // sent as CustomerAccount eq 'a''b'. It asks for cross-company results and returns the
            // first match or null.
            unit.Value +=
            $@"namespace ODataClient.Microsoft.Dynamics.DataEntities {{
                                    using System.Linq;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy {{ 
                                       public object GetCustomer(string customerAccount) {{
                                          return Customers.AddQueryOption(""$filter"", string.Format(""CustomerAccount eq '{{0}}'"", (customerAccount ?? """").Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }}
                                    }}
                                }}";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.Customer");
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly) {
            return null;
        }
    }
}
