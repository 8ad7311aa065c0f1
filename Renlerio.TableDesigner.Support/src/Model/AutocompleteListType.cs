/*
 * Autocomplete list kinds, serialized to XML as none, actual or adHoc.
 */
using System.Xml.Serialization;

namespace Renlerio.TableDesigner.Support.Model
{
	public enum AutocompleteListType
	{
		[XmlEnum("none")]
		None = 0,

		[XmlEnum("actual")]
		Actual = 1,

		[XmlEnum("adHoc")]
		AdHoc = 2
	}
}
