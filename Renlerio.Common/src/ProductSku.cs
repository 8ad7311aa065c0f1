/*
 * Product editions stored as short; only QuickQuote has an XmlEnum string, "Quick Quote".
 */
using System.Xml.Serialization;

namespace Renlerio.Common
{
	/// <summary>
	/// Product editions.
	/// </summary>
	public enum ProductSku : short
	{
		Unregistered = 0,

		[XmlEnum("Quick Quote")]
		QuickQuote = 1,

		Standard = 2,

		Professional = 3
	}
}
