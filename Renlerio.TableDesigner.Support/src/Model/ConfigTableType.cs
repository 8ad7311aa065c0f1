/*
 * Kinds of configuration table, numbered explicitly from List as 0 to InboundPropQuery as 9.
 */
namespace Renlerio.TableDesigner.Support.Model
{
	public enum ConfigTableType
	{
		List = 0,
		Lookup = 1,
		Query = 2,
		Localization = 3,
		PriceList = 4,
		PropertyDefaults = 5,
		ExtensionQuery = 6,
		PriceExt = 7,
		OptionQuery = 8,
		InboundPropQuery = 9
	}
}
