using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.DatabaseHelpers
{
    ///<summary>
    ///Contains OleDb SQL Server target database helpers IE:  TableExists, TableColumnExists, etc.
    ///</summary>
    internal static class SqlCommon
    {
        public static ConfigDataType GetConfigDataTypeFromDcTypeData(string dcTypeData)
        {
            // Values that do not parse fall back to Text. The last argument is passed through to
            // ToEnumValue as given.
            return dcTypeData.ToEnumValue(ConfigDataType.Text, false);
        }

        /// <summary>
        /// Only the SQL type names listed below are mapped; any other name, and nvarchar with a
        /// fixed length, becomes Text.
        /// </summary>
        public static ConfigDataType GetConfigDataTypeFromSystemTypeId(string systemTypeName, int maxLength)
        {
            var dataType = ConfigDataType.Text;

            switch (systemTypeName)
            {
                case "bit":
                    dataType = ConfigDataType.Boolean;
                    break;
                case "int":
                case "float":
                    dataType = ConfigDataType.Number;
                    break;
                case "datetime":
                    dataType = ConfigDataType.DateTime;
                    break;
                case "nvarchar":
                    //  -1 = MAX data type
                    dataType = maxLength == -1 ? ConfigDataType.LongText : ConfigDataType.Text;
                    break;
            }

            return dataType;
        }

        ///<summary>
        ///Gets the default sql value for the given configurator data type
        ///</summary>
        ///<param name="dataType">The data type to get the default value for</param>
        ///<returns>The default value to use for the given configurator data type</returns>
        public static object GetDefaultValue(ConfigDataType dataType)
        {
            // The values come back ready to place into SQL text: the strings already carry their
            // single quotes and the numbers have none.
            object defValue;

            switch (dataType)
            {
                case ConfigDataType.Number:
                    defValue = 0;
                    break;

                case ConfigDataType.DateTime:
                    // This is the lowest date the SQL Server datetime type can store.
                    defValue = "'January 1, 1753'";
                    break;

                case ConfigDataType.Boolean:
                    defValue = 0;
                    break;

                case ConfigDataType.Reserved:
                    defValue = 0;
                    break;

                default:
                    defValue = "''";
                    break;
            }

            return defValue;
        }

        public static PublishSetIdentifier ResolvePubSetId(Guid publishSetGuid, string connectionString)
        {
            PublishSetIdentifier publishSetId = null;

            using (var cn = new OleDbConnection(connectionString))
            {
                cn.Open();

                using (var cmd = new OleDbCommand(SqlGenerator.ResolvePubSetIdFromGuid(), cn))
                {
                    cmd.Parameters.AddWithValue("@publishSetGuid", publishSetGuid);

                    // Only the first row is read. A missing publish set leaves the result null,
                    // and the exception is raised after the connection has closed.
                    using (var reader = cmd.ExecuteReader())
                        if (reader.Read()) publishSetId = new PublishSetIdentifier(reader.GetInt32(0), publishSetGuid, reader.GetString(1));
                }
            }

            if (null == publishSetId) throw new ArgumentException("PublishSet '" + publishSetGuid + "' not found in target database.");

            return publishSetId;
        }

        public static PublishSetIdentifier ResolvePubSetId(int publishSetId, string connectionString)
        {
            PublishSetIdentifier publishSetGuid = null;

            using (var cn = new OleDbConnection(connectionString))
            {
                cn.Open();

                using (var cmd = new OleDbCommand(SqlGenerator.ReslovePubSetGuidFromId(), cn))
                {
                    cmd.Parameters.AddWithValue("@publishSetID", publishSetId);

                    // Column 0 must be a Guid and column 1 a string, or the Get calls throw.
                    using (var reader = cmd.ExecuteReader())
                        if (reader.Read()) publishSetGuid = new PublishSetIdentifier(publishSetId, reader.GetGuid(0), reader.GetString(1));
                }
            }

            if (null == publishSetGuid) throw new ArgumentException("PublishSet '" + publishSetId + "' not found in target database.");

            return publishSetGuid;
        }

        ///<summary>
        ///Checks if the given table exists in the given database
        ///</summary>
        ///<param name="connectionString">The database to test</param>
        ///<param name="tableName">The table to check for</param>
        ///<returns>True if the table exists in the database</returns>
        public static bool TableExists(string connectionString, string tableName)
        {
            // Empty names return false without opening a connection.
            if (string.IsNullOrEmpty(tableName)) return false;

            using (var cn = new OleDbConnection(connectionString))
            {
                cn.Open();

                using (var cmd = new OleDbCommand("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = ?", cn))
                {
                    cmd.Parameters.AddWithValue("@tableName", tableName);

                    // ExecuteScalar gives null when no row matches. The name is compared again on
                    // the client because the database collation may match in a different way.
                    return tableName.IsEqualTo((string)cmd.ExecuteScalar());
                }
            }
        }

        ///<summary>
        ///Checks if the given view exists in the given database
        ///</summary>
        ///<param name="connectionString">The database to test</param>
        ///<param name="viewName">The view to check for</param>
        ///<returns>True if the view exists in the database</returns>
        public static bool ViewExists(string connectionString, string viewName)
        {
            if (string.IsNullOrEmpty(viewName)) return false;

            using (var cn = new OleDbConnection(connectionString))
            {
                cn.Open();

                using (var cmd = new OleDbCommand("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = ?", cn))
                {
                    cmd.Parameters.AddWithValue("@viewName", viewName);

                    return viewName.IsEqualTo((string)cmd.ExecuteScalar());
                }
            }
        }

        ///<summary>
        ///Checks if the given table column exists in the given table of the given database
        ///</summary>
        ///<param name="connectionString">The database to test</param>
        ///<param name="tableName">The table to test in</param>
        ///<param name="columnName">The column to check for</param>
        ///<returns>True if the column exists</returns>
        public static bool TableColumnExists(string connectionString, string tableName, string columnName)
        {
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(columnName)) return false;

            using (var cn = new OleDbConnection(connectionString))
            {
                cn.Open();

                // Filtering on TABLE_NAME and COLUMN_NAME means the count is 0 or 1.
                using (var cmd = new OleDbCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = ? AND COLUMN_NAME = ?", cn))
                {
                    cmd.Parameters.AddWithValue("@tableName", tableName);
                    cmd.Parameters.AddWithValue("@columnName", columnName);

                    // COUNT(*) comes back as an int. The cast would fail if the provider returned
                    // a different numeric type.
                    return (int)cmd.ExecuteScalar() >= 1;
                }
            }
        }

        ///<summary>
        ///Gets all of the columns associated with the given table in the given database
        ///</summary>
        ///<param name="connectionString">The database that contains the table</param>
        ///<param name="tableName">The table to get the columns for</param>
        ///<returns>The list of column names</returns>
        public static IEnumerable<string> GetTableColumnNames(string connectionString, string tableName)
        {
            // As an iterator, the connection opens only when enumeration starts and stays open
            // until enumeration ends or the enumerator is disposed.
            using (var cn = new OleDbConnection(connectionString))
            {
                cn.Open();

                using (var cm = new OleDbCommand("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = ?", cn))
                {
                    cm.Parameters.AddWithValue("@tableName", tableName);

                    using (var reader = cm.ExecuteReader())
                        while (reader.Read())
                            yield return reader.GetString(0);
                }
            }
        }

        public static IEnumerable<string> GetAllTableNames(string connectionString)
        {
            using (var dbConn = new OleDbConnection(connectionString))
            {
                dbConn.Open();

                using (var cmd = new OleDbCommand(SqlGenerator.GetAllTableNames(), dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read()) yield return reader.GetString(0);
                }
            }
        }

        public static IEnumerable<string> GetAllViewNames(string connectionString)
        {
            using (var dbConn = new OleDbConnection(connectionString))
            {
                dbConn.Open();

                using (var cmd = new OleDbCommand(SqlGenerator.GetAllViewNames(), dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read()) yield return reader.GetString(0);
                }
            }
        }
    }
}
