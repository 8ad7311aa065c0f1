/*
 * Extends the generated OData client for product master configurations, and converts between the
 * program's entities and that client's objects. Before the proxy is compiled, AddExtensionMethods
 * appends source to the partial context class. That source adds a lookup by product number,
 * configuration name and dimension table id, plus a method that adds a configuration and saves it.
 * After compilation, GetEntityType finds the configuration class in the built assembly by its full
 * name. GetEntityAsNativeObject fills or creates an instance of that same class, so the name must
 * match in both places.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    /// <summary>
    /// Adds lookup and create methods for product master configurations and maps
    /// MasterDimensionConfig to its generated class.
    /// </summary>
    internal class MasterDimensionConfigProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// Full name of the generated context class; it must match the namespace and partial class
        /// declared in the appended source.
        /// </summary>
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";

        /// <summary>
        /// A new one-element list is built on every access.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType>() { MSAxConfigurableType.MasterDimensionConfig };

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // The event must carry a snippet unit; for any other kind of unit the cast gives null
            // and the append below throws a NullReferenceException.
            System.CodeDom.CodeSnippetCompileUnit compileUnit = e.CodeCompileUnit as System.CodeDom.CodeSnippetCompileUnit;
            // Appending with += keeps the source that other definitions add, and the same partial
            // Resources class can be declared by each because the parts merge at compile time. In
            // this verbatim string "" stands for one quote, so escape turns A'B into A''B, the
            // OData form of a quote inside '...'. The table id is parsed as a long and written
            // unquoted, so "12" gives "eq 12" and a non-numeric id throws FormatException.
            // FirstOrDefault yields null when no row matches.
            compileUnit.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetMasterDimensionConfig(string productNumber, string configId, string configDimensionTableId) {
                                          System.Func<string, string> escape = v => (v ?? """").Replace(""'"", ""''"");
                                          return ExpEcoResProductMasterConfigurations.AddQueryOption(""$filter"", string.Format(System.Globalization.CultureInfo.InvariantCulture, ""ConfigEcoResProductMaster_DisplayProductNumber eq '{0}' and EcoResConfiguration_Name eq '{1}' and ConfigEcoResProductDimensionAttribute_DimensionTableId eq {2}"",
                                          escape(productNumber), escape(configId), long.Parse(configDimensionTableId, System.Globalization.CultureInfo.InvariantCulture))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }

                                       public object CreateMasterDimensionConfig(object masterConfig) {
                                          AddToExpEcoResProductMasterConfigurations(masterConfig as ExpEcoResProductMasterConfiguration);
                                          return SaveChanges();
                                       }
                                    }
                                }";
        }

        /// <summary>
        /// Only MasterDimensionConfig is mapped, and every other type gives null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.MasterDimensionConfig:
                    // Assembly.GetType returns null if the built proxy has no class with this full
                    // name.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResProductMasterConfiguration");
            }
            return null;
        }

        public override MSAxEntity GetFirstEntityFromResponse(Object responseObject, Assembly dynamicProxyAssembly)
        {
            return null;
        }

        public override Object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object nativeObject = null;
            // An entity that already wraps a generated object passes that object as the target to
            // be filled, instead of getting a new one.
            if (entity.SourceObject != null)
            {
                nativeObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            }
            else
            {
                // Otherwise a new object is built from the assembly by this full name, which must
                // stay in step with the name in GetEntityType.
                nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResProductMasterConfiguration");
            }
            return nativeObject;
        }

        public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(Object responseObject, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }

        public override Object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }
    }
}
