/*
 * Adds product master size lookup and creation to the generated OData client and maps
 * MasterDimensionSize entities to the ProductMasterSize proxy type. AddExtensionMethods appends a
 * partial Resources class to the snippet unit and must run before that unit is compiled.
 * GetEntityType resolves the proxy type from the compiled assembly. GetEntityAsNativeObject either
 * fills the entity's attached source object or creates a new ProductMasterSize.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    internal class MasterDimensionSizeProxyDef : AxDynamicProxyDef
    {
      
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            // Each call returns a new list naming only MasterDimensionSize.
            get { return new List<MSAxConfigurableType>() { MSAxConfigurableType.MasterDimensionSize }; }
        }

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // A null product number or size becomes an empty string before escaping, so the filter
            // compares against ''. The cast gives null for a unit that is not a snippet unit, and
            // the append then throws.
            var codeParent = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // The lookup filters on product master number and size id across all companies. It
            // returns the first match, or null when none match. Values are placed inside quotes
            // with single quotes doubled. Create adds the object as a ProductMasterSize and saves at once
            // with default options, returning the save response. Unlike the attachment helpers, no
            // batch option is passed.
            codeParent.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetMasterDimensionSize(string productNumber, string size) {
                                          return ProductMasterSizes.AddQueryOption(""$filter"", string.Format(""ProductMasterNumber eq '{0}' and ProductSizeId eq '{1}'"",
                                          (productNumber ?? """").Replace(""'"", ""''""), (size ?? """").Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }

                                       public object CreateMasterDimensionSize(object masterSize) {
                                          AddToProductMasterSizes(masterSize as ProductMasterSize);
                                          return SaveChanges();
                                       }
                                    }
                                }";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // Assembly.GetType returns null when the name is missing from the compiled assembly,
            // and any other configurable type returns null.
            switch (type)
            {
                case MSAxConfigurableType.MasterDimensionSize:
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ProductMasterSize");
            }
            return null;
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject,
               Assembly dynamicProxyAssembly)
        {
            // Returns null for any response.
            return null;
        }
        
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object nativeObject = null;

            // An attached source object is filled from the entity's values, and no new object is
            // created.
            if (entity.SourceObject != null)
            {
                nativeObject =
                    DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity,
                            entity.SourceObject);
            }
            else
            {
                // Without a source object a ProductMasterSize is created whatever the entity's
                // ObjectType, since no type check is made here.
                nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly,
                        "ODataClient.Microsoft.Dynamics.DataEntities.ProductMasterSize");
            }

            return nativeObject;
        }
    }
}
