/*
 * Represents one bill-of-materials component, built either from a configured material or from an
 * assembly. It exposes the item id, the ERP_Note text and the quantity, along with the config
 * element that property mappings are read from.
 */
using Renlerio.Core.Utility;
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Sdk;
using Renlerio.MPC.Common.Integration.MSAx;

namespace Renlerio.MSAx.Core.Entities
{
    public class AxBom : AxMappableEntity
    {
        #region Properties
        public decimal Quantity { get; set; }
        public string Notes { get; set; }
        public string ItemId { get; set; }
        public bool IsAssembly => SourceAxAssembly != null;
        public ConfigMaterial SourceMaterial { get; set; }
        public AxAssembly SourceAxAssembly { get; set; }
        /// <summary>
        /// A material source wins when one is set. Otherwise the assembly's own original source is
        /// used, so a component built from an assembly maps its properties from that assembly's
        /// config element.
        /// </summary>
        public override ConfigElement OriginalSource => (ConfigElement)SourceMaterial ?? SourceAxAssembly?.OriginalSource;

        #endregion

        #region Constructors
        public AxBom(ConfigMaterial material, IDynamicServiceContext context)
        {
            Notes = material["ERP_Note"];
            ItemId = material.MaterialId;
            this.SourceMaterial = material;
            this.Quantity = material.Quantity;
        }

        /// <summary>
        /// Quantity is not assigned here, so it stays at the decimal default of 0. SourceMaterial
        /// stays null, which makes IsAssembly true.
        /// </summary>
        public AxBom(AxAssembly subAssembly, IDynamicServiceContext context)
        {
            Notes = subAssembly.SourceConfigAssembly["ERP_Note"];
            ItemId = subAssembly.ItemId;
            this.SourceAxAssembly = subAssembly;
        }
        #endregion

        #region Methods

        #endregion
    }
}
