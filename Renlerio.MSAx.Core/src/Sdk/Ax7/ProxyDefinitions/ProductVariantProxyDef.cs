/*
 * Extends the generated OData client for product variants, and converts between the program's
 * entities and that client's objects. Before compilation, AddExtensionMethods appends a lookup by
 * variant name and master number, and a create method that saves with change tracking. After
 * compilation, GetEntityType and GetEntityAsNativeObject locate ExpEcoResProductVariant in the
 * built assembly by its full name.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    /// <summary>
    /// Maps ProductVariant alone to ExpEcoResProductVariant; its create method, unlike the simple
    /// add-and-save in the other definitions, saves only set properties.
    /// </summary>
    internal class ProductVariantProxyDef : AxDynamicProxyDef
    {
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";

        /// <summary>
        /// A fresh one-element list is returned on each access.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType>() { MSAxConfigurableType.ProductVariant};

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            System.CodeDom.CodeSnippetCompileUnit compileUnit = e.CodeCompileUnit as System.CodeDom.CodeSnippetCompileUnit;
            // The lookup needs both names to match; each is escaped, so a null name becomes '' and
            // a quote is doubled. The create method hands the variant, in a one-element array, to
            // ApplyChangeTracking together with this context before saving.
            // SaveChangesOptions.PostOnlySetProperties makes the OData client post only the
            // properties that were set, rather than every property, and the client supports that
            // option only for entities tracked through a DataServiceCollection.
            compileUnit.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetProductVariant(string productName, string productMaster) {
                                          System.Func<string, string> escape = v => (v ?? """").Replace(""'"", ""''"");
                                          return ExpEcoResProductVariants.AddQueryOption(""$filter"", string.Format(""ProductName eq '{0}' and ProductMasterNumber eq '{1}'"",
                                          escape(productName), escape(productMaster))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }

                                       public object CreateProductVariant(object productVariant) {
                                          var expVariant = productVariant as ExpEcoResProductVariant;
                                          ApplyChangeTracking(new []{expVariant}, this);

                                          return SaveChanges(SaveChangesOptions.PostOnlySetProperties);
                                       }
                                    }
                                }";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.ProductVariant:
                    // Returns null when the built assembly has no class with this name.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResProductVariant");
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
                // An existing generated object held by the entity is filled rather than replaced.
                nativeObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            }
            else
            {
                // With no source object, a new ExpEcoResProductVariant is created by this name,
                // which must match the one in GetEntityType.
                nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResProductVariant");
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
