/*
 * Builds inventory dimension sets (config id, site, color, size and style) from an assembly. Both
 * factories copy the site and the three variant dimensions. They differ only in how the config id
 * is chosen, and neither fills InventDimId or InventDim.
 */
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MPC.Common.Integration.MSAx;

namespace Renlerio.MSAx.Core.Entities
{
    public class AxInventDim
    {
        public string ConfigId { get; set; }
        public string InventSiteId { get; set; }
        public string InventColorId { get; set; }
        public string InventStyleId { get; set; }
        public string InventSizeId { get; set; }
        public string InventDimId { get; set; }
        public DynamicEntity InventDim { get; set; }

        /// <summary>
        /// Copies the assembly's config id unconditionally, unlike the BOM variant below.
        /// </summary>
        public static AxInventDim CreateFromAxAssembly(AxAssembly assembly)
        {
            return new AxInventDim
            {                
                ConfigId = assembly.ConfigId,
                InventSiteId = assembly.SiteId,
                InventColorId = assembly.Color,
                InventSizeId = assembly.Size,
                InventStyleId = assembly.Style
            };
        }

        /// <summary>
        /// ConfigId is filled only when two conditions hold: the BOM config type is neither
        /// NoConfigId nor NoConfigIdBomRoute, and the assembly's config id was overridden. In every
        /// other case ConfigId stays null.
        /// </summary>
        public static AxInventDim CreateFromAxAssemblyBom(AxAssembly assembly, AxAssembly parentAssembly)
        {
            //assembly ConfigType BOM override and NoConfigId options for specific Order deal with skipping any inventory dimension logic
            var result = new AxInventDim();

            if (assembly.UsedConfigTypeBom != ConfigType.NoConfigId && assembly.UsedConfigTypeBom != ConfigType.NoConfigIdBomRoute)
            {
                //only overridden config ids should go into BOMs otherwise use use BOM Versions
                if (assembly.ConfigIdOverridden)
                {
                    result.ConfigId = assembly.ConfigId;
                }
            }

            //site defittion
            result.InventSiteId = assembly.SiteId;

            //multipurpose dimension definitions
            result.InventColorId = assembly.Color;
            result.InventSizeId = assembly.Size;
            result.InventStyleId = assembly.Style;

            return result;
        }
    }
}
