/*
 * Handles ReleasedProductMasters on the item service client it inherits from
 * ReleasedProductProxyDef, along with that class's entity type and native-object mapping. It adds
 * no generated methods and reads responses itself, tagging them as masters.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System.Reflection;
using System.CodeDom;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    internal class ReleasedProductMasterProxyDef : ReleasedProductProxyDef
    {
        #region public properties

        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>
                {
                    MSAxConfigurableType.ReleasedProductMasters
                };
            }
        }

        #endregion

        #region public methods
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
        }
        /// <summary>
        /// Repeats the base lookup instead of re-tagging the base result: a missing or empty
        /// InventTable list gives null, and otherwise the first element becomes a
        /// ReleasedProductMasters entity.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> data = responseObject.GetPropertyValue<IList<object>>("InventTable");
            if (data != null && data.Count > 0)
            {
                var result = new MSAxEntity(MSAxConfigurableType.ReleasedProductMasters, data[0]);
                return result;
            }
            return null;
        }
        #endregion
    }
}
