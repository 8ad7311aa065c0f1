/*
 * Supplies the generated OData client with read, update and create calls for the Exp_MSP
 * configurable type, mapped onto the ExpConfiguration entity. Code appended before compilation
 * extends the partial Resources class, and after compilation the entity class is looked up by name
 * in the built assembly. The generated update attaches the object to the ExpConfigurations set
 * before marking it modified and saving. The create instead adds the object as new and saves it.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    internal class ExpConfigurationProxyDef: AxDynamicProxyDef
    {
        public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
            get {
                    return new List<MSAxConfigurableType>()
                    {
                        MSAxConfigurableType.Exp_MSP
                    };
            }
        }

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            var unit = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // This is a plain verbatim string, not an interpolated one, so braces are written
            // singly and the {0} to {2} placeholders reach string.Format unchanged. Each of the
            // three filter values has null mapped to an empty string and single quotes doubled.
            // The query is cross-company and yields the first match or null.
            unit.Value +=
            @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetExpConfiguration(string configId, string configType, string company) {
                                          return ExpConfigurations.AddQueryOption(""$filter"", string.Format(""ConfigId eq '{0}' and ConfigType eq '{1}' and dataAreaId eq '{2}'"", (configId ?? """").Replace(""'"", ""''""), (configType ?? """").Replace(""'"", ""''""), (company ?? """").Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }

                                       public void UpdateExpConfiguration(object config) {
                                          AttachTo(""ExpConfigurations"", config);
                                          UpdateObject(config as ExpConfiguration);
                                          SaveChanges();
                                       }

                                       public void CreateExpConfiguration(object config) {
                                          AddToExpConfigurations(config as ExpConfiguration);
                                          SaveChanges();
                                       }
                                    }
                                }";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpConfiguration");
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly) {
            return null;
        }

        /// <summary>
        /// Always builds a fresh ExpConfiguration rather than filling an existing source object.
        /// The result is therefore not tracked by the context until the generated update or create
        /// method attaches or adds it.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            return DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpConfiguration");
        }
    }
}
