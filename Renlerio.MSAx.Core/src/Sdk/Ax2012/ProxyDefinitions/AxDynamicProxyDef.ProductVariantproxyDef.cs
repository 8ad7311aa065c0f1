/*
 * Handles ProductVariants through the same product service client as ProductProxyDef, which it
 * extends. It adds no generated methods of its own and relies on the base class to read the
 * response's Product list. It builds the same AxdEcoResProduct wrapper, but around an
 * AxdEntity_Product_EcoResDistinctProductVariant entity.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    internal class ProductVariantProxyDef : ProductProxyDef
    {
        #region private fields

        /// <summary>
        /// Private, so it hides nothing in the base class; it holds the same client name, so both
        /// definitions report one client type.
        /// </summary>
        private const string ServiceName = "EcoResProductServiceClient";

        #endregion

        #region public properties

        public override string ClientTypeName
        {
            get { return ServiceName; }
        }

        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>
                {
                    MSAxConfigurableType.ProductVariants
                };
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Left empty so this definition attaches no methods; the base class's AddExtensionMethods
        /// is not called from here.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
        }

        /// <summary>
        /// Like the base class, ignores the type argument and returns null when the proxy assembly
        /// lacks the variant type.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("AxdEntity_Product_EcoResDistinctProductVariant");
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // Responses are read from the same Product list as base products; the returned
            // entity is tagged ProductVariants rather than InventableTemplates.
            MSAxEntity entity = base.GetFirstEntityFromResponse(responseObject, dynamicProxyAssembly);
            return entity == null ? null : new MSAxEntity(MSAxConfigurableType.ProductVariants, entity.SourceObject);
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object axAxdProduct = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdEcoResProduct"));

            // Only the entity type name differs from the base class. The wrapper's Product array
            // still takes its element type from the property, so the variant object must be
            // assignable to that element type or SetValue throws InvalidCastException.
            object nativeEntity = entity.CreateObjectFromDynamicEntity(dynamicProxyAssembly, "AxdEntity_Product_EcoResDistinctProductVariant");
            Array entityArray = Array.CreateInstance(axAxdProduct.GetType().GetProperty("Product").PropertyType.GetElementType(), 1);
            entityArray.SetValue(nativeEntity, 0);

            axAxdProduct.SetPropertyValue("Product", entityArray);

            return axAxdProduct;
        }

        #endregion
    }
}
