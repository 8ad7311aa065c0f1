/*
 * Builds bracketed SQL names for published list and lookup objects from a publish set id and table
 * name, e.g. [lookv0007_Price], optionally prefixed with a database and the dbo schema. GetName
 * picks the list or lookup builder from TableType, and each database overload wraps the matching
 * bare-name overload. An empty string marks input that cannot form a name.
 */
using System;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Utility
{
    public static class DbTableNameUtil
    {

        public const string View = "View";
        public const string Table = "Table";
        /// <summary>
        /// Any resultType other than Table, including null, produces the "v" prefix letter.
        /// </summary>
        public const string DefaultResultType = "View";

        public static string GetName(TableType tableType, string databaseName, int publishSetId, string tableName, string resultType = DefaultResultType)
        {

            switch (tableType)
            {
                case TableType.List:

                    return GetListName(databaseName, publishSetId, tableName, resultType);

                case TableType.Lookup:

                    return GetLookupTableName(databaseName, publishSetId, tableName, resultType);
                    
                default:
                    // TableType values other than List and Lookup throw rather than return an
                    // empty name.
                    throw new Exception("Unexpected table type: " + tableType.ToString());
            }
        }

        public static string GetName(TableType tableType, int publishSetId, string tableName, string resultType = DefaultResultType)
        {
            switch (tableType)
            {
                case TableType.List:

                    return GetListName(publishSetId, tableName, resultType);

                case TableType.Lookup:

                    return GetLookupTableName(publishSetId, tableName, resultType);
                    
                default:
                    throw new Exception("Unexpected table type: " + tableType.ToString());
            }
        }

        /// <summary>
        /// The inner call keeps quoted at true, so the result looks like
        /// [Db].[dbo].[lookv0007_Price].
        /// </summary>
        public static string GetLookupTableName(string databaseName, int publishSetId, string tableName, string resultType = DefaultResultType)
        {
            string result = GetLookupTableName(publishSetId, tableName, resultType);

            // Returns empty if the database name is missing or the bare name was empty, never a
            // partial prefix.
            if (string.IsNullOrEmpty(databaseName) || string.IsNullOrEmpty(result))
                return string.Empty;
            else
                return "[" + databaseName + "].[dbo]." + result;
        }

        /// <summary>
        /// Only this overload can drop the brackets, through quoted; a publishSetId of 0 is valid
        /// and gives "0000".
        /// </summary>
        public static string GetLookupTableName(int publishSetId, string tableName, string resultType = "View", bool quoted = true)
        {
            if (publishSetId < 0 || string.IsNullOrEmpty(tableName))
                return string.Empty;
            else
            {
                // Null falls back to View and so to "v"; only a value matching Table by AreEqual
                // yields "t".
                string type = (resultType ?? View).AreEqual(Table) ? "t" : "v";
                // ToString("0000") pads to at least four digits: id 7, table Price and Table give
                // lookt0007_Price, while 12345 stays five digits.
                string retVal = "look" + type + publishSetId.ToString("0000") + "_" + tableName;

                return quoted ? "[" + retVal + "]" : retVal;
            }

        }


        public static string GetListName(string databaseName, int publishSetId, string tableName, string resultType = DefaultResultType)
        {
            string result = GetListName(publishSetId, tableName, resultType);

            // Same rule as the lookup version: a missing database or empty name gives empty.
            if (string.IsNullOrEmpty(databaseName) || string.IsNullOrEmpty(result))
                return string.Empty;
            else
                return "[" + databaseName + "].[dbo]." + result;

        }

        public static string GetListName(int publishSetId, string tableName, string resultType = DefaultResultType)
        {
            if (publishSetId < 0 || string.IsNullOrEmpty(tableName))
                return string.Empty;
            else
            {
                string type = (resultType ?? View).AreEqual(Table) ? "t" : "v";
                // List names are always bracketed, e.g. id 3 and Items with the default View give
                // [listv0003_Items].
                return "[list" + type + publishSetId.ToString("0000") + "_" + tableName + "]";
            }

        }


    }
}
