/*
 * Adds a GetWorker lookup to the generated OData Resources class for the Worker type and resolves
 * the Worker entity class from the compiled proxy assembly by name. GetFirstEntityFromResponse
 * returns null.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    internal class WorkerProxyDef: AxDynamicProxyDef
    {
        public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
            get {
                    return new List<MSAxConfigurableType>()
                    {
                        MSAxConfigurableType.Worker
                    };
            }
        }

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            var unit = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // The generated query filters the Workers set on PartyNumber, with null mapped to an
            // empty string and single quotes doubled, and returns the first match or null. Unlike
            // the customer lookup, it sends no cross-company option.
            unit.Value +=
            $@"namespace ODataClient.Microsoft.Dynamics.DataEntities {{
                                    using System.Linq;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy {{ 
                                       public object GetWorker(string partyNumber) {{
                                          return Workers.AddQueryOption(""$filter"", string.Format(""PartyNumber eq '{{0}}'"", (partyNumber ?? """").Replace(""'"", ""''""))).FirstOrDefault();
                                       }}
                                    }}
                                }}";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // Returns null when the compiled assembly has no type of that full name.
            return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.Worker");
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly) {
            return null;
        }
    }
}
