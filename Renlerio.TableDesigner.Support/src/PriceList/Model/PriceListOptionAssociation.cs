namespace Renlerio.TableDesigner.Support.PriceList.Model
{
    /// <summary>
    /// A price list seen from one model option: whether the list has a price for that option.
    /// </summary>
    public class PriceListOptionAssociation
    {
        public int PriceListId { get; set; }
        public string PriceListName { get; set; }
        public bool HasOption { get; set; }
        public ConfigPriceList PriceList { get; set; }
    }
}
