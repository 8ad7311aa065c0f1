/*
 * Maps the ProductMaster type to the product service client and adds no generated methods.
 * Outgoing entities become an AxdEcoResProduct whose Product array holds one
 * AxdEntity_Product_EcoResProductMaster record. Incoming responses are read through
 * ProductProxyDef and re-tagged as ProductMaster.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    class ProductMasterProxyDef : ProductProxyDef
    {
        private const String ServiceName = "EcoResProductServiceClient";
        public override string ClientTypeName
        {
            get
            {
                return ServiceName;
            }
        }

        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>() { MSAxConfigurableType.ProductMaster };
            }
        }

        /// <summary>
        /// Empty, so only members defined elsewhere for this client are available.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // no new methods
        }
        
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("AxdEntity_Product_EcoResProductMaster");
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // The response is read the same way as for plain products; the returned entity is
            // tagged ProductMaster rather than InventableTemplates.
            MSAxEntity entity = base.GetFirstEntityFromResponse(responseObject, dynamicProxyAssembly);
            // The result is built from the base entity's SourceObject under the ProductMaster tag;
            // a null base result stays null.
            return entity == null ? null : new MSAxEntity(MSAxConfigurableType.ProductMaster, entity.SourceObject);
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            var axdEcoResProduct = dynamicProxyAssembly.GetType("AxdEcoResProduct");
            var axdEcoResProductObj = Activator.CreateInstance(axdEcoResProduct);

            var entitiesWrapper = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_Product_EcoResProductMaster");

            // The element type comes from the Product property, so this one-element array has the
            // declared type when it is set by reflection.
            var axdProductMasterArray = Array.CreateInstance(axdEcoResProductObj.GetType().GetProperty("Product").PropertyType.GetElementType(), 1);
            axdProductMasterArray.SetValue(entitiesWrapper, 0);

            Extensions.SetPropertyValue(axdEcoResProductObj, "Product", axdProductMasterArray);

            return axdEcoResProductObj;
        }
    }
}
