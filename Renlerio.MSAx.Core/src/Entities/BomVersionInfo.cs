/*
 * Pairs a BOM id with the inventory dimension id it applies to.
 */
namespace Renlerio.MSAx.Core.Entities
{
    public class BomVersionInfo
    {
        public string InventDimId { get; set; }
        public string BomId { get; set; }
    }
}
