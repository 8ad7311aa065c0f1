/*
 * Serves table and column metadata from an XML resource embedded in this assembly, so callers need
 * not query the database catalog. The resource is read and parsed into one static XDocument on
 * first use. The public methods build XPath queries from table and column names and turn the
 * matching elements into SchemaTableInfo or SchemaColumnInfo through their FromXElement factories,
 * which read attributes with GetAttrValue. The helper also splits SQL type strings such as
 * nvarchar(50) into a base type and a size, which SchemaColumnInfo maps to an OleDbType.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using Renlerio.Common.Algorithm.Guid;
using Renlerio.Common.Utility;
using System.Diagnostics;
using Renlerio.Common;

#endregion

namespace Renlerio.Common.DataAccess.Schema
{
    public static class DatabaseSchemaHelper
    {
        #region Public API

        /// <summary>
        /// Size reported for text, ntext and max types, which have no fixed length.
        /// </summary>
        public const int LongTextDataSize = -1;

        /// <summary>
        /// Select is deferred, so each enumeration of the result creates new SchemaTableInfo
        /// objects.
        /// </summary>
        public static IEnumerable<SchemaTableInfo> GetTables()
        {
            return getTables("//tables/table");
        }

        public static SchemaTableInfo GetTable(string tableName)
        {
            // XPath equality is exact and case-sensitive, and an unknown name gives null.
            return getTable(string.Format("//tables/table[@name='{0}']", tableName));
        }

        public static IEnumerable<SchemaColumnInfo> GetTableColumns(string tableName)
        {
            return getColumns(string.Format("//tables/table[@name='{0}']/columns/column", tableName));
        }

        public static IEnumerable<SchemaColumnInfo> GetTableKeyColumns(string tableName)
        {
            // Only an isPrimaryKey attribute equal to 1 selects a column, matching
            // SchemaColumnInfo.FromXElement.
            return getColumns(string.Format("//tables/table[@name='{0}']/columns/column[@isPrimaryKey='1']", tableName));
        }

        public static SchemaColumnInfo GetTableColumn(string tableName, string columnName)
        {
            return getColumn(string.Format("//tables/table[@name='{0}']/columns/column[@name='{1}']", tableName, columnName));
        }

        /// <summary>
        /// Returns null when the table has no column with the mapped name, for example SeqNo.
        /// </summary>
        public static SchemaColumnInfo GetTableSeqNoColumn(string tableName)
        {
            var sequenceNoColumnName = getSeqNoColumnName(tableName);
            var column = GetTableColumn(tableName, sequenceNoColumnName);
            return column;
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Must match the manifest name of the embedded resource, and that resource must exist in
        /// this assembly.
        /// </summary>
        private const string ResourcePath = "Renlerio.Common.DataAccess.Schema.DatabaseSchema.xml";
        private static string DatabaseSchemaXml { get { return getResourceString(ResourcePath); } }

        private static XDocument _xDoc;
        /// <summary>
        /// The parsed document is cached for the life of the process, so the resource is read only
        /// once.
        /// </summary>
        private static XDocument XDoc { get { return _xDoc ?? (_xDoc = XDocument.Parse(DatabaseSchemaXml)); } }

        private static IEnumerable<SchemaTableInfo> getTables(string xpath)
        {
            var elems = XDoc.XPathSelectElements(xpath);
            var result = elems.Select(SchemaTableInfo.FromXElement);
            return result;
        }

        private static SchemaTableInfo getTable(string xpath)
        {
            var elem = XDoc.XPathSelectElement(xpath);
            // When no table matches, elem is null and the result is null, as in getColumn.
            var result = elem != null ? SchemaTableInfo.FromXElement(elem) : null;
            return result;
        }

        private static IEnumerable<SchemaColumnInfo> getColumns(string xpath)
        {
            var elems = XDoc.XPathSelectElements(xpath);
            var result = elems.Select(SchemaColumnInfo.FromXElement);
            return result;
        }

        private static SchemaColumnInfo getColumn(string xpath)
        {
            var elem = XDoc.XPathSelectElement(xpath);
            SchemaColumnInfo result = null;
            if (elem != null)
            {
                result = SchemaColumnInfo.FromXElement(elem);
            }
            return result;
        }

        #region Hard-Coded: SeqNo Column Names

        /// <summary>
        /// Matching is case-sensitive: CT_Option gives OptSeqNo, while CT_Order or ct_option gives
        /// SeqNo.
        /// </summary>
        private static string getSeqNoColumnName(string tableName)
        {
            switch (tableName)
            {
                case "CT_Category":
                    return "CatSeqNo";
                case "CT_Nomenclature":
                    return "NomSeqNo";
                case "CT_Option":
                    return "OptSeqNo";
                case "CT_Property":
                    return "PropSeqNo";
                case "CT_SubCategory":
                    return "SubSeqNo";
                case "CT_SuperCategory":
                    return "SupSeqNo";
            }
            return "SeqNo";
        }

        #endregion

        #region Resource Read Helper

        private static string getResourceString(string resourcePath)
        {
            // The calling method is the DatabaseSchemaXml getter, so the lookup uses this class's
            // own assembly. A missing resource gives a null stream, and the StreamReader
            // constructor then throws ArgumentNullException.
            var stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourcePath);
            var sr = new StreamReader(stream);
            var sb = new StringBuilder();
            using (var swr = new StringWriter(sb))
            {
                swr.Write(sr.ReadToEnd());
            }
            var str = sb.ToString();
            return str;
        }
        #endregion

        #endregion

        #region Data Type Helpers

        // dataType(length) -> dataType, length
        public static void SplitDataType(string fullTypeStr, out string type, out int size)
        {
            // Examples: nvarchar(50) gives nvarchar and 50, nvarchar(max) gives -1, text gives -1,
            // and int gives 0. The size text is the part between '(' and the last character, so
            // the string must end with ')'. A size that is not a number, such as 18,2, makes
            // int.Parse throw FormatException.
            var iParen = fullTypeStr.IndexOf('(');
            type = iParen >= 0 ? fullTypeStr.Substring(0, iParen) : fullTypeStr;
            var extra = iParen >= 0 ? fullTypeStr.Substring(iParen + 1, fullTypeStr.Length - iParen - 2) : null;
            // additional info in parentheses may be max length, but empty for floats/int etc
            size = (type.IsEqualTo("text") || type.IsEqualTo("ntext"))
                ? LongTextDataSize  // Special case for SqlCe
                : (extra != null
                    ? (extra.IsEqualTo("max") ? LongTextDataSize : int.Parse(extra))
                        : 0);
        }

        // strips parentheses and length indicator, as needed
        public static string SplitDataType(string fullTypeStr)
        {
            // Example: varchar(20) returns varchar, and a string without '(' is returned
            // unchanged.
            var iParen = fullTypeStr.IndexOf('(');
            if (iParen < 0)
            {
                return fullTypeStr;
            }
            return fullTypeStr.Substring(0, iParen);
        }

        #endregion
    }


    #region SchemaTableInfo

    /// <summary> Information about database tables (no need to scan INFORMATION_SCHEMA) </summary>
    [DebuggerDisplay("{Name}")]
    public sealed class SchemaTableInfo
    {
        public static SchemaTableInfo FromXElement(XElement elem)
        {
            // A missing attribute leaves the matching field null.
            return new SchemaTableInfo()
            {
                Name = elem.GetAttrValue<string>("name", null),
                Schema = elem.GetAttrValue<string>("schema", null),
                Group = elem.GetAttrValue<string>("group", null),
            };
        }

        #region Information

        // Table name
        public string Name;
        // Table schema (for Sql Server, probably dbo)
        public string Schema;
        // Data group - Master, Transaction, Variable, etc.
        public string Group;

        #endregion

        #region Logic

        public bool IsMasterLangTable
        {
            // IsMasterLangTable and IsStringsTable keep these two names out of the standard _Lang
            // table rule below.
            get { return Name.IsEqualTo("CT_Lang"); }
        }
        public bool IsStringsTable
        {
            get { return Name.IsEqualTo("CT_String_Lang"); }
        }
        /// <summary> Is this a localized string table; it may not be actually localized, i.e. have only English, but this describes the structure </summary>
        public bool IsStandardLangTable
        {
            // Example: CT_Option_Lang counts, while CT_Lang and CT_String_Lang are excluded by
            // name.
            get { return Name.EndsWith("_Lang") && !IsMasterLangTable && !IsStringsTable; }
        }

        public string GetLangBaseTable()
        {
            // Example: CT_Option_Lang has _Lang at index 9 and gives CT_Option. The first
            // occurrence is used, found by ordinal comparison. A name without _Lang, such as
            // CT_Option, throws InvalidOperationException.
            var indexSuffix = Name.IndexOf("_Lang", StringComparison.Ordinal);
            if (indexSuffix < 0 && !IsMasterLangTable && !IsStringsTable) throw new InvalidOperationException("LangBaseTable is only valid for standard language (_Lang) tables; this table is: " + Name);
            var result = Name.Substring(0, indexSuffix);
            return result;
        }
        #endregion
    }

    #endregion

    #region SchemaColumnInfo

    /// <summary> Information about database table columns (no need to scan INFORMATION_SCHEMA) </summary>
    [DebuggerDisplay("{Name}")]
    public sealed class SchemaColumnInfo
    {
        public static SchemaColumnInfo FromXElement(XElement elem)
        {
            // Missing isPrimaryKey or allowNulls attributes read as 0, which means false. Only the
            // value 1 sets true, and a value that is not a number makes the conversion throw.
            return new SchemaColumnInfo()
            {
                Name = elem.GetAttrValue<string>("name", null),
                DataType = elem.GetAttrValue<string>("type", null),
                IsKey = elem.GetAttrValue<int>("isPrimaryKey", 0) == 1,
                IsNullable = elem.GetAttrValue<int>("allowNulls", 0) == 1,
            };
        }

        #region Information

        // Column name
        public string Name;
        /// <summary>
        /// SQL type text such as nvarchar(50), which SplitDataType parses.
        /// </summary>
        public string DataType;
        public bool IsKey;
        public bool IsNullable;

        #endregion

        #region Logic

        public bool IsPublishSetId { get { return Name == "PublishSetID"; } }
        public bool IsLangId { get { return Name == "LangID"; } }
        /// <summary>
        /// These properties split a _Lang table's columns. Key columns other than PublishSetID and
        /// LangID identify the base row, and non-key columns other than those two hold the
        /// localized values.
        /// </summary>
        public bool IsLangBaseTableKey { get { return IsKey && !IsPublishSetId && !IsLangId; } }
        public bool IsLangLocalized { get { return !IsKey && !IsPublishSetId && !IsLangId; } }

        #endregion

        // mapping is the RENLERIO Standard; update with changes to RENLERIO Standard 
        #region DataType Conversions

        public void GetOleDbType(out OleDbType type, out int size)
        {
            string baseDataType = null;
            // Example: ntext gives LongVarWChar with size -1, and nvarchar(50) gives VarWChar with
            // size 50.
            DatabaseSchemaHelper.SplitDataType(DataType, out baseDataType, out size);
            type = getOleDbTypeBasic(baseDataType);
        }

        // mapping is the RENLERIO Standard; update with changes to RENLERIO Standard 
        private static OleDbType getOleDbTypeBasic(string typeStr)
        {
            // Matching is exact and case-sensitive, and any other string, such as NVARCHAR or
            // decimal, throws ArgumentException. varbinary always maps to LongVarBinary, and both
            // date types map to Date.
            switch (typeStr)
            {
                case "bit":
                    return OleDbType.Boolean;
                case "uniqueidentifier":
                    return OleDbType.Guid;
                case "tinyint":
                    return OleDbType.TinyInt;
                case "smallint":
                    return OleDbType.SmallInt;
                case "int":
                    return OleDbType.Integer;
                case "real":
                    return OleDbType.Single;
                case "money":
                    return OleDbType.Currency;
                case "char":
                    return OleDbType.Char;
                case "nchar":
                    return OleDbType.WChar;
                case "varchar":
                    return OleDbType.VarChar;
                case "nvarchar":
                    return OleDbType.VarWChar;
                case "text":
                    return OleDbType.LongVarChar;
                case "ntext":
                    return OleDbType.LongVarWChar;
                case "varbinary":
                    return OleDbType.LongVarBinary;
                case "datetime":
                    return OleDbType.Date;
                case "smalldatetime":
                    return OleDbType.Date;
            }
            throw new ArgumentException(string.Format("Type string not recognized: \"{0}\"", typeStr), "typeStr");
        }

        #endregion // DataType Conversions
    }

    #endregion

    #region Helpers

    internal static class Extensions
    {
        /// <summary>
        /// A missing attribute returns defaultValue. Otherwise the text is converted with
        /// Convert.ChangeType under the current culture, which throws when the text does not fit T.
        /// </summary>
        public static T GetAttrValue<T>(this XElement element, string attributeName, T defaultValue)
        {
            var xAttribute = element.Attribute(XName.Get(attributeName));
            if (xAttribute == null) return defaultValue;
            return (T) Convert.ChangeType(xAttribute.Value, typeof (T));
        }
    }

    #endregion
}
