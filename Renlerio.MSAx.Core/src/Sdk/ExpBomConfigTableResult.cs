/*
 * Plain settable data holder for a BOM configuration result; RecId is nullable, so a missing
 * record id stays null rather than zero.
 */
namespace Renlerio.MSAx.Core.Sdk
{
    public class ExpBomConfigTableResult
    {
        public string ConfigId { get; set; }
        public string ExpBomRouteHash { get; set; }
        public string ExpBomRouteType { get; set; }
        public string ExpBomRouteXml { get; set; }
        public string InventDimId { get; set; }
        public string ItemId { get; set; }
        public long? RecId { get; set; }
        public string RefRecId { get; set; }
    }
}
