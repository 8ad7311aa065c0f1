/*
 * Kinds of source a configuration table can draw from, each given a display label by EnumDisplay.
 */
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support
{
	public enum ConfigTableSourceType
	{
		[EnumDisplay("[ Unspecified Source ]", 0)]
		None = 0,

		[EnumDisplay("Lookup Table", 0)]
		LookupTable = 1,

		[EnumDisplay("CRM Picklist", 0)]
		CrmPicklist = 2,

		[EnumDisplay("Excel Worksheet", 0)]
		ExcelSheet = 3,

		[EnumDisplay("SQL Statement", 0)]
		SqlStatement = 4,

		/// <summary>
		/// RuntimeFormula is labeled "List Formula", so its display text differs from its member
		/// name.
		/// </summary>
		[EnumDisplay("List Formula", 0)]
		RuntimeFormula = 5,

		[EnumDisplay("Netsuite List", 0)]
		NetsuiteList = 6,

		[EnumDisplay("Query Formula", 0)]
		QueryFormula = 7
	}
}
