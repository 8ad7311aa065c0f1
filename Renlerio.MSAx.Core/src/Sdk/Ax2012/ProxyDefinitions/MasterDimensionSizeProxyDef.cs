/*
 * Handles the product master size dimension on top of the configuration definition, reusing its
 * client name, generated methods and AxdEcoResProductMasterDimValue wrapper. It differs only in
 * the record type, AxdEntity_MasterDim_EcoResProductMasterSize, which it uses to build the single
 * MasterDim entry, and in tagging the first record read back as ProductMasterSize.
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
    class MasterDimensionSizeProxyDef : MasterDimensionConfigProxyDef
    {
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>() { MSAxConfigurableType.ProductMasterSize };
            }
        }

        #region IDynamicProxyDef Implementation
        /// <summary>
        /// Empty so no members are added beyond those the configuration base generates for the same
        /// inherited client name.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // no extension methods
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("AxdEntity_MasterDim_EcoResProductMasterSize");
        }
        #endregion

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // For a null or empty MasterDim list the result is null; otherwise only the first
            // record is used.
            var entitiesWrapper = Extensions.GetPropertyValue<IList<object>>(responseObject, "MasterDim");
            if (entitiesWrapper != null && entitiesWrapper.Count > 0)
            {
                MSAxEntity entity = new MSAxEntity(MSAxConfigurableType.ProductMasterSize, entitiesWrapper[0]);
                return entity;
            }

            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            var axdMasterDimValueType = dynamicProxyAssembly.GetType("AxdEcoResProductMasterDimValue");
            var axdMasterDimValue = Activator.CreateInstance(axdMasterDimValueType);

            var masterDim = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_MasterDim_EcoResProductMasterSize");

            // Sized to one and typed from the MasterDim property, so the size record can be stored
            // in the wrapper by reflection.
            var masterDimArray = Array.CreateInstance(axdMasterDimValue.GetType().GetProperty("MasterDim").PropertyType.GetElementType(), 1);
            masterDimArray.SetValue(masterDim, 0);

            Extensions.SetPropertyValue(axdMasterDimValue, "MasterDim", masterDimArray);

            return axdMasterDimValue;
        }
    }
}
