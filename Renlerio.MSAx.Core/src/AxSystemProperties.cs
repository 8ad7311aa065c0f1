/*
 * Property ids; ConfigLine reads ErpBomQtyOverride to replace top-level BOM assembly quantities.
 */
namespace Renlerio.MSAx.Core
{
    public static class AxSystemProperties
    {

        public const string ErpBomQtyOverride = "ERP_BOMQtyOverride";

    }
}
