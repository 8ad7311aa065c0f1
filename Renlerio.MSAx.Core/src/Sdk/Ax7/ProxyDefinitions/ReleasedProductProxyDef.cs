/*
 * Extends the generated OData client for released products, and converts between the program's
 * entities and that client's objects. AddExtensionMethods appends a lookup by item number, and a
 * method that attaches a product to the context's change tracking as either existing or new; no
 * save call appears in that source. GetEntityType maps both ReleasedProduct and
 * ReleasedProductMaster to ExpEcoResReleasedProduct, which lets ReleasedProductMasterProxyDef
 * inherit this mapping and conversion. GetEntityAsNativeObject fills or creates that same class.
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
	/// Adds a lookup and change-tracking setup for released products. Both ReleasedProduct
	/// and ReleasedProductMaster map to one generated class.
	/// </summary>
	internal class ReleasedProductProxyDef : AxDynamicProxyDef
	{
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";

        /// <summary>
        /// Only ReleasedProduct is listed here, although GetEntityType also accepts
        /// ReleasedProductMaster, which the derived definition lists.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType>() { MSAxConfigurableType.ReleasedProduct };

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // A unit of another kind makes this null, and the append throws.
            var compileUnit = e.CodeCompileUnit as System.CodeDom.CodeSnippetCompileUnit;
            // The lookup selects only ItemNumber and doubles quotes in the item number. For an
            // existing product, a DataServiceCollection is built from it with AutoChangeTracking
            // and the ExpEcoResReleasedProducts set name, which attaches it to this context as
            // already loaded, so later property changes are tracked. The returned collection is
            // not kept. For a new product the empty collection is bound to this context and the
            // product is added to it. That branch uses a hard cast, so another type throws
            // InvalidCastException, while the existing branch's as-cast passes null on.
            compileUnit.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using System.Collections;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetExpEcoResReleasedProduct(string itemNumber) {
                                          return ExpEcoResReleasedProducts.AddQueryOption(""$filter"", string.Format(""ItemNumber eq '{0}'"", (itemNumber ?? """").Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").AddQueryOption(""$select"", ""ItemNumber"").FirstOrDefault();
                                       }

                                       public void BeginExpEcoResReleasedProductChangeTracking(object product, bool isExisting) {
                                          if ( isExisting ){
                                             var expProduct = product as ExpEcoResReleasedProduct;
                                             new DataServiceCollection<ExpEcoResReleasedProduct>(this, new List<ExpEcoResReleasedProduct> { expProduct }, TrackingMode.AutoChangeTracking, ""ExpEcoResReleasedProducts"", null, null);
                                             return;
                                          }

                                          DataServiceCollection<ExpEcoResReleasedProduct> col = new DataServiceCollection<ExpEcoResReleasedProduct>(this);
                                          col.Add((ExpEcoResReleasedProduct)product);
                                       }
                                    }
                                }";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.ReleasedProduct:
                // ReleasedProductMaster falls through to the same case, so masters and ordinary
                // released products share one generated type.
                case MSAxConfigurableType.ReleasedProductMaster:
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResReleasedProduct");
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
                // An entity that already holds a generated product has that object filled in.
                nativeObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            }
            else
            {
                // Otherwise a new ExpEcoResReleasedProduct is built by this name, which must match
                // the one in GetEntityType.
                nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResReleasedProduct");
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
