/*
 * Answers table and column lookups against an XML schema description embedded as an assembly
 * resource. The XML is read and parsed on the first use of XDoc and then cached in _xDoc for all
 * later queries. Public lookups build an XPath string and hand it to private helpers, which select
 * elements and turn them into SchemaTableInfo or SchemaColumnInfo objects. SplitDataType breaks a
 * stored type string into a base name and a size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using System.Linq;

namespace Renlerio.Core.Mpc.DataAccess.Schema
{
	public static class DatabaseSchemaHelper
	{
		#region Private Constants

		private const string ResourcePath = "Renlerio.Core.Mpc.DataAccess.Schema.DatabaseSchema.xml";

		#endregion

		#region Public Constants

		/// <summary>
		/// Size that SplitDataType reports for text, ntext and "(max)" types in place of a numeric
		/// length.
		/// </summary>
		public const int LongTextDataSize = -1;

		#endregion

		#region Private Static Fields

		private static XDocument _xDoc;

		#endregion

		#region Private Static Properties

		private static string DatabaseSchemaXml
		{
			get { return getResourceString(ResourcePath); }
		}

		/// <summary>
		/// Parsing happens on first access, so a missing or malformed resource makes the first
		/// lookup throw.
		/// </summary>
		private static XDocument XDoc => _xDoc ??= XDocument.Parse(DatabaseSchemaXml);

		#endregion

		#region Public Static Methods

		public static SchemaTableInfo GetTable(string tableName)
		{
			// The table name is placed inside a quoted XPath literal, so a name that contains an
			// apostrophe breaks the query. Returns null when no table matches.
			return getTable("//tables/table[@name='" + tableName + "']");
		}

		public static IEnumerable<SchemaTableInfo> GetTables()
		{
			return getTables("//tables/table");
		}

		public static IEnumerable<SchemaColumnInfo> GetTableColumns(string tableName)
		{
			// An unknown table yields an empty sequence rather than null.
			return getColumns("//tables/table[@name='" + tableName + "']/columns/column");
		}

		public static IEnumerable<SchemaColumnInfo> GetTableKeyColumns(string tableName)
		{
			// Only columns whose isPrimaryKey attribute is exactly '1' are returned.
			return getColumns("//tables/table[@name='" + tableName + "']/columns/column[@isPrimaryKey='1']");
		}

		public static SchemaColumnInfo GetTableColumn(string tableName, string columnName)
		{
			return getColumn("//tables/table[@name='" + tableName + "']/columns/column[@name='" + columnName + "']");
		}

		public static SchemaColumnInfo GetTableSeqNoColumn(string tableName)
		{
			// For example, "CT_Option" maps to "OptSeqNo"; the result is null when the table or
			// that column is not in the schema.
			string seqNoColumn = getSeqNoColumnName(tableName);
			var column = GetTableColumn(tableName, seqNoColumn);
			return column;
		}

		#endregion

		#region Private Static Methods

		private static IEnumerable<SchemaTableInfo> getTables(string xpath)
		{
			var xResult = XDoc.XPathSelectElements(xpath);
			// Select is deferred, so new SchemaTableInfo objects are created each time the caller
			// enumerates the result.
			var items = xResult.Select(SchemaTableInfo.FromXElement);
			return items;
		}

		private static SchemaTableInfo getTable(string xpath)
		{
			var xElement = XDoc.XPathSelectElement(xpath);
			var schemaTableInfo = xElement != null ? SchemaTableInfo.FromXElement(xElement) : null;
			return schemaTableInfo;
		}

		private static IEnumerable<SchemaColumnInfo> getColumns(string xpath)
		{
			var xResult = XDoc.XPathSelectElements(xpath);
			var items = xResult.Select(SchemaColumnInfo.FromXElement);
			return items;
		}

		private static SchemaColumnInfo getColumn(string xpath)
		{
			var xElement = XDoc.XPathSelectElement(xpath);
			SchemaColumnInfo schemaColumnInfo = null;

			if (xElement != null)
				schemaColumnInfo = SchemaColumnInfo.FromXElement(xElement);
			return schemaColumnInfo;
		}

		private static string getSeqNoColumnName(string tableName)
		{
			// Exact, case-sensitive match; any table not listed, including an unknown name, uses
			// "SeqNo".
			switch (tableName)
			{
				case "CT_Category": return "CatSeqNo";
				case "CT_Nomenclature": return "NomSeqNo";
				case "CT_Option": return "OptSeqNo";
				case "CT_Property": return "PropSeqNo";
				case "CT_SubCategory": return "SubSeqNo";
				case "CT_SuperCategory": return "SupSeqNo";
				default: return "SeqNo";
			}
		}

		private static string getResourceString(string resourcePath)
		{
			Stream resourceStream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourcePath);
			StreamReader reader = new StreamReader(resourceStream);
			StringBuilder builder = new StringBuilder();

			using (StringWriter writer = new StringWriter(builder))
			{
				writer.Write(reader.ReadToEnd());
			}

			return builder.ToString();
		}

		public static void SplitDataType(string fullTypeStr, out string type, out int size)
		{
			int parensIdx = fullTypeStr.IndexOf('(');
			type = parensIdx >= 0 ? fullTypeStr.Substring(0, parensIdx) : fullTypeStr;
			// Takes the closing ')' to be the last character: for "nvarchar(50)" parensIdx is 8,
			// so the substring starts at 9 with length 12-8-2=2, giving "50".
			string sizeStr = parensIdx >= 0 ? fullTypeStr.Substring(parensIdx + 1, fullTypeStr.Length - parensIdx - 2) : null;
			// text and ntext give LongTextDataSize. Otherwise "(max)" gives LongTextDataSize, a
			// number is parsed (a non-numeric size throws FormatException), and no parentheses
			// gives 0, as for "int".
			size = type.IsEqualTo("text") || type.IsEqualTo("ntext") ? LongTextDataSize : sizeStr != null ? sizeStr.IsEqualTo("max") ? LongTextDataSize : int.Parse(sizeStr) : 0;
		}

		public static string SplitDataType(string fullTypeStr)
		{
			int parensIdx = fullTypeStr.IndexOf('(');
			// Same split without the size, so "varchar(max)" returns "varchar" and no size parsing
			// can throw.
			string type = parensIdx >= 0 ? fullTypeStr.Substring(0, parensIdx) : fullTypeStr;
			return type;
		}

		#endregion
	}
}
