/*
 * Holds one column's name, stored type string, key flag and nullability, as read from a schema XML
 * element. It converts the type string into an OleDbType and size through
 * DatabaseSchemaHelper.SplitDataType and a fixed name table.
 */
using System;
using System.Data.OleDb;
using System.Diagnostics;
using System.Xml.Linq;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.Core.Mpc.DataAccess.Schema
{
	[DebuggerDisplay("{Name}")]
	public sealed class SchemaColumnInfo
	{
		#region Private Static Methods

		private static OleDbType getOleDbTypeBasic(string typeStr)
		{
			// Case-sensitive match on the base name only; unlisted types such as "bigint" or
			// "decimal" throw ArgumentException, and both datetime and smalldatetime map to
			// OleDbType.Date.
			switch (typeStr)
			{
				case "bit": return OleDbType.Boolean;
				case "uniqueidentifier": return OleDbType.Guid;
				case "tinyint": return OleDbType.TinyInt;
				case "smallint": return OleDbType.SmallInt;
				case "int": return OleDbType.Integer;
				case "real": return OleDbType.Single;
				case "money": return OleDbType.Currency;
				case "char": return OleDbType.Char;
				case "nchar": return OleDbType.WChar;
				case "varchar": return OleDbType.VarChar;
				case "nvarchar": return OleDbType.VarWChar;
				case "text": return OleDbType.LongVarChar;
				case "ntext": return OleDbType.LongVarWChar;
				case "varbinary": return OleDbType.LongVarBinary;
				case "datetime": return OleDbType.Date;
				case "smalldatetime": return OleDbType.Date;
				default: throw new ArgumentException("Type string not recognized: \"" + typeStr + "\"", "typeStr");
			}
		}

		#endregion

		#region General Members

		public string Name;
		public string DataType;
		public bool IsKey;
		public bool IsNullable;

		public bool IsPublishSetId => Name == "PublishSetID";
		public bool IsLangId => Name == "LangID";
		/// <summary>
		/// Both exclude the PublishSetID and LangID columns; the first keeps key columns, the
		/// second non-key ones. Names compare case-sensitively.
		/// </summary>
		public bool IsLangBaseTableKey => IsKey && !IsPublishSetId && !IsLangId;
		public bool IsLangLocalized => !IsKey && !IsPublishSetId && !IsLangId;

		#endregion

		#region Public Static Methods

		public static SchemaColumnInfo FromXElement(XElement elem)
		{
			// A missing isPrimaryKey or allowNulls attribute defaults to 0, so only an explicit 1
			// sets the flag.
			return new SchemaColumnInfo
			{
				Name = elem.GetAttrValue<string>("name"),
				DataType = elem.GetAttrValue<string>("type"),
				IsKey = elem.GetAttrValue("isPrimaryKey", 0) == 1,
				IsNullable = elem.GetAttrValue("allowNulls", 0) == 1,
			};
		}

		#endregion

		#region Public Methods

		public void GetOleDbType(out OleDbType type, out int size)
		{
			string basicType;
			// For example, "nvarchar(50)" gives VarWChar with size 50, and "ntext" gives
			// LongVarWChar with size LongTextDataSize.
			DatabaseSchemaHelper.SplitDataType(DataType, out basicType, out size);
			type = getOleDbTypeBasic(basicType);
		}

		#endregion
	}
}
