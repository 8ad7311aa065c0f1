using System.Collections.Generic;
using System.Xml.XPath;

namespace Renlerio.Core.Utility.Xml
{
	/// <summary>
	/// Attribute listing for an XPathNavigator (picker configuration nodes, property style nodes).
	/// </summary>
	public static class XPathNavigatorExtensions
	{
		/// <summary>
		/// The attributes of the current element in document order, each as (name, value); empty
		/// when the navigator is not on an element or the element has none. The navigator itself
		/// is not moved.
		/// </summary>
		public static IList<Pair<string, string>> GetAttributes(this XPathNavigator nav)
		{
			var result = new List<Pair<string, string>>();
			var attr = nav.Clone();
			if (attr.MoveToFirstAttribute())
			{
				do
				{
					result.Add(new Pair<string, string>(attr.Name, attr.Value));
				} while (attr.MoveToNextAttribute());
			}
			return result;
		}
	}
}
