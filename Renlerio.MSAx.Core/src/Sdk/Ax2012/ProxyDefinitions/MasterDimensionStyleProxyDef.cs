/*
 * Handles the product master style dimension in the same way as the color and size definitions. It
 * keeps the configuration base's client, generated methods and AxdEcoResProductMasterDimValue
 * wrapper, and changes only the record type, AxdEntity_MasterDim_EcoResProductMasterStyle, and the
 * ProductMasterStyle tag given to the first MasterDim record of a response.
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
    class MasterDimensionStyleProxyDef : MasterDimensionConfigProxyDef
    {
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>() { MSAxConfigurableType.ProductMasterStyle };
            }
        }

        #region IDynamicProxyDef Implementation
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("AxdEntity_MasterDim_EcoResProductMasterStyle");
        }

        /// <summary>
        /// Overridden as empty; the inherited client already receives its generated members from
        /// MasterDimensionConfigProxyDef.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // no extension methods
        }
        #endregion

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // Returns null for a null or empty list; otherwise it wraps only the first style
            // record.
            var entitiesWrapper = Extensions.GetPropertyValue<IList<object>>(responseObject, "MasterDim");
            if (entitiesWrapper != null && entitiesWrapper.Count > 0)
            {
                MSAxEntity entity = new MSAxEntity(MSAxConfigurableType.ProductMasterStyle, entitiesWrapper[0]);
                return entity;
            }

            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            var axdMasterDimValueType = dynamicProxyAssembly.GetType("AxdEcoResProductMasterDimValue");
            var axdMasterDimValue = Activator.CreateInstance(axdMasterDimValueType);

            var masterDim = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_MasterDim_EcoResProductMasterStyle");

            // One-slot array of the MasterDim element type, holding the converted style record, so
            // the reflection set receives the declared array type.
            var masterDimArray = Array.CreateInstance(axdMasterDimValue.GetType().GetProperty("MasterDim").PropertyType.GetElementType(), 1);
            masterDimArray.SetValue(masterDim, 0);

            Extensions.SetPropertyValue(axdMasterDimValue, "MasterDim", masterDimArray);

            return axdMasterDimValue;
        }
    }
}
