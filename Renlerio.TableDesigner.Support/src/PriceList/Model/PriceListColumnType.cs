/*
 * Roles a price list column can take, with Other as the zero default.
 */
namespace Renlerio.TableDesigner.Support.PriceList.Model
{
	public enum PriceListColumnType
	{
		Other = 0,
		EffectiveDate = 1,
		Price = 2,
		PriceListProp = 3
	}
}
