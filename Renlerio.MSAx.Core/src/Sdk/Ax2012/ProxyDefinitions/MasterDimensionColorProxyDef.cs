/*
 * Handles the product master color dimension by reusing the configuration definition: it inherits
 * that class's client name and generated methods, and swaps in
 * AxdEntity_MasterDim_EcoResProductMasterColor as the record type. Entities are still wrapped in
 * AxdEcoResProductMasterDimValue and read back from MasterDim, and the first record read back is
 * tagged ProductMasterColor.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    class MasterDimensionColorProxyDef : MasterDimensionConfigProxyDef
    {
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>() { MSAxConfigurableType.ProductMasterColor};
            }
        }

        #region IDynamicProxyDef Implementation
        /// <summary>
        /// Overridden as empty so this definition adds no methods for the client name it inherits;
        /// MasterDimensionConfigProxyDef already generates them.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // no extension methods
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("AxdEntity_MasterDim_EcoResProductMasterColor");
        }
        #endregion

        /// <summary>
        /// Null for a null or empty MasterDim list; otherwise only the first record is returned,
        /// tagged as a color.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            var entitiesWrapper = Extensions.GetPropertyValue<IList<object>>(responseObject, "MasterDim");
            if (entitiesWrapper != null && entitiesWrapper.Count > 0)
            {
                MSAxEntity entity = new MSAxEntity(MSAxConfigurableType.ProductMasterColor, entitiesWrapper[0]);
                return entity;
            }

            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            var axdMasterDimValueType = dynamicProxyAssembly.GetType("AxdEcoResProductMasterDimValue");
            var axdMasterDimValue = Activator.CreateInstance(axdMasterDimValueType);

            var masterDim = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_MasterDim_EcoResProductMasterColor");

            // The element type comes from the MasterDim property, and the array holds the one
            // color record, so the reflection set receives the declared array type.
            var masterDimArray = Array.CreateInstance(axdMasterDimValue.GetType().GetProperty("MasterDim").PropertyType.GetElementType(), 1);
            masterDimArray.SetValue(masterDim, 0);

            Extensions.SetPropertyValue(axdMasterDimValue, "MasterDim", masterDimArray);

            return axdMasterDimValue;
        }
    }
}
