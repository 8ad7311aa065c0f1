/*
 * Extends the generated OData client for product masters, and converts between the program's
 * entities and that client's objects. Before the proxy is compiled, AddExtensionMethods appends a
 * lookup by product number and a method that adds a master and saves it to the partial context
 * class. Afterwards GetEntityType and GetEntityAsNativeObject locate ExpEcoResProductMaster in the
 * built assembly by its full name.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    /// <summary>
    /// Adds lookup and create methods for product masters and maps ProductMaster to its
    /// generated class.
    /// </summary>
    internal class ProductMasterProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// Full name of the generated context class; it matches the partial class declared in the
        /// appended source.
        /// </summary>
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";

        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType>() { MSAxConfigurableType.ProductMaster };

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // A unit that is not a snippet unit makes this null, and the next line then throws.
            var compileUnit = e.CodeCompileUnit as System.CodeDom.CodeSnippetCompileUnit;
            // The $select option limits the returned master to ProductNumber, so the lookup result
            // carries only that field. Quotes are doubled and null becomes an empty string, so a
            // null number filters on ProductNumber eq ''. Setting cross-company to true lets the
            // query match masters outside the default company. The create method casts with as, so
            // an object of another type reaches AddToExpEcoResProductMasters as null.
            compileUnit.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetExpEcoResProductMaster(string productNumber) {
                                          return ExpEcoResProductMasters.AddQueryOption(""$filter"", string.Format(""ProductNumber eq '{0}'"", (productNumber ?? """").Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").AddQueryOption(""$select"", ""ProductNumber"").FirstOrDefault();
                                       }

                                       public object CreateExpEcoResProductMaster(object product) {
                                          AddToExpEcoResProductMasters(product as ExpEcoResProductMaster);
                                          return SaveChanges();
                                       }
                                    }
                                }";
        }

        /// <summary>
        /// Only ProductMaster is mapped, and every other type gives null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.ProductMaster:
                    // Assembly.GetType gives null if the built proxy lacks this class.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResProductMaster");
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
            if (entity.SourceObject != null)
            {
                // If the entity already holds a generated object, that object is the one filled
                // in.
                nativeObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            }
            else
            {
                // Otherwise a new ExpEcoResProductMaster is built by this full name, which must
                // match the one in GetEntityType.
                nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResProductMaster");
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
