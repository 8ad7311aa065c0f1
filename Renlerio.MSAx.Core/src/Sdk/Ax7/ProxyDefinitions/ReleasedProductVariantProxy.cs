/*
 * Extends the generated OData client for released product variants, and converts between the
 * program's entities and that client's objects. Before compilation, AddExtensionMethods appends to
 * the partial context class a lookup by company, product name and item number, and a method that
 * adds a variant and saves it. After compilation, GetEntityType resolves InventDimCombination to
 * ExpEcoResReleasedProductVariant in the built assembly, and GetEntityAsNativeObject fills or
 * creates that class.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    /// <summary>
    /// Adds lookup and create methods for released product variants and maps
    /// InventDimCombination to its generated class.
    /// </summary>
    internal class ReleasedProductVariantProxy : AxDynamicProxyDef
    {
        /// <summary>
        /// Full name of the generated context class, matching the partial class in the appended
        /// source.
        /// </summary>
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";

        /// <summary>
        /// The configurable type is InventDimCombination, not a variant-named value, yet it maps to
        /// the released variant class below.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType>() { MSAxConfigurableType.InventDimCombination };

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            System.CodeDom.CodeSnippetCompileUnit compileUnit = e.CodeCompileUnit as System.CodeDom.CodeSnippetCompileUnit;
            // Because cross-company lifts the default company limit, the dataAreaId term is what
            // selects the company; all three terms must match. Each value is escaped, so a null
            // becomes '' and matches only an empty field, and a quote becomes two quotes.
            // FirstOrDefault yields null when no variant matches. The create method casts with as,
            // so a wrong type is added as null.
            compileUnit.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetReleasedProductVariant(string dataAreaId, string productName, string itemNumber) {
                                          System.Func<string, string> escape = v => (v ?? """").Replace(""'"", ""''"");
                                          return ExpEcoResReleasedProductVariants.AddQueryOption(""$filter"", string.Format(""dataAreaId eq '{0}' and ProductName eq '{1}' and ItemNumber eq '{2}'"", escape(dataAreaId), escape(productName), escape(itemNumber))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }

                                       public object CreateReleasedProductVariant(object releasedProductVariant) {
                                          AddToExpEcoResReleasedProductVariants(releasedProductVariant as ExpEcoResReleasedProductVariant);
                                          return SaveChanges();
                                       }
                                    }
                                }";
        }

        /// <summary>
        /// Only InventDimCombination is mapped, and every other type gives null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.InventDimCombination:
                    // Assembly.GetType returns null if the proxy lacks this class.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResReleasedProductVariant");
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
                // An existing generated variant held by the entity is filled in.
                nativeObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            }
            else
            {
                // Otherwise a new ExpEcoResReleasedProductVariant is built by this full name,
                // which must stay the same as the one in GetEntityType.
                nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResReleasedProductVariant");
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
