/*
 * Describes one schema table, read from an XML element's name, schema and group attributes, and
 * classifies language tables by their "_Lang" name suffix.
 */
using System;
using System.Diagnostics;
using System.Xml.Linq;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.Core.Mpc.DataAccess.Schema
{
	[DebuggerDisplay("{Name}")]
	public sealed class SchemaTableInfo
	{
		#region General Members

		public string Name;
		public string Schema;
		public string Group;
		
		public bool IsMasterLangTable => Name.IsEqualTo("CT_Lang");
		public bool IsStringsTable => Name.IsEqualTo("CT_String_Lang");
		/// <summary>
		/// EndsWith without a StringComparison is case-sensitive and culture-aware; CT_Lang and
		/// CT_String_Lang are excluded.
		/// </summary>
		public bool IsStandardLangTable => Name.EndsWith("_Lang") && !IsMasterLangTable && !IsStringsTable;

		#endregion

		#region Public Static Methods

		public static SchemaTableInfo FromXElement(XElement elem)
		{
			return new SchemaTableInfo
			{
				Name = elem.GetAttrValue<string>("name"),
				Schema = elem.GetAttrValue<string>("schema"),
				Group = elem.GetAttrValue<string>("group"),
			};
		}

		#endregion

		#region Public Methods

		public string GetLangBaseTable()
		{
			// Throws when the name has no "_Lang"; otherwise returns the text before its first
			// occurrence, so "CT_Option_Lang" gives "CT_Option" and "CT_Lang" gives "CT".
			int idx = Name.IndexOf("_Lang", StringComparison.Ordinal);
			if (idx < 0 && !IsMasterLangTable && !IsStringsTable)
				throw new InvalidOperationException("LangBaseTable is only valid for standard language (_Lang) tables; this table is: " + Name);

			return Name.Substring(0, idx);
		}

		#endregion
	}
}
