/*
 * Extension helpers that turn designer table and column definitions into Access SQL fragments and
 * OLE DB parameters. Index and primary-key names prefix the table's internal name, and column
 * definitions join a bracket-quoted name, a mapped Access type and a nullability keyword into one
 * DDL fragment. Parameters take their OLE DB type and length from schema column info.
 */
using Renlerio.Core.Mpc.DataAccess.Schema;
using Renlerio.TableDesigner.Support.Model;
using System;
using System.Data.OleDb;

namespace Renlerio.TableDesigner.Support.Providers {
    internal static class Extensions {
        public static string GetSqlIndexName(this DesignableTableBase table) {
            return "idx_" + table.InternalTableName;
        }

        public static string GetSqlPrimaryKeyName(this DesignableTableBase table) {
            return "PK_" + table.InternalTableName;
        }

        /// <summary>
        /// Reserved columns map only when flagged ListSeqNo; any unmatched case breaks out of the
        /// switch to the exception below.
        /// </summary>
        public static string GetAccessDataType(this ConfigTableColumnDef columnDef) {
            switch(columnDef.DataType) {
                case ConfigDataType.Boolean:
                    return "bit";
                case ConfigDataType.Text:
                    // Text columns always get a fixed width of 255 characters.
                    return string.Format( "varchar({0})", 255 );
                case ConfigDataType.LongText:
                    return string.Format( "memo" );
                case ConfigDataType.Number:
                    return "float";
                case ConfigDataType.DateTime:
                    return "datetime";
                case ConfigDataType.Reserved:
                    if( columnDef.SpecialColumn.HasFlag( SpecialColumnFlags.ListSeqNo ) ) {
                        return "int";
                    }
                    break;
            }

            throw new ArgumentException( string.Format( "Cannot determine Access data type for ConfigTableColumnDef: [{0}] {1} (special: {2})", columnDef.Name, columnDef.DataType, columnDef.SpecialColumn ), "columnDef" );
        }

        /// <summary>
        /// Returns NULL for every column, whatever its definition.
        /// </summary>
        public static string GetAccessNullability(this ConfigTableColumnDef columnDef) {
            return "NULL";
        }

        /// <summary>
        /// Example: a Number column named Qty yields "[Qty] float NULL"; an unmappable type throws
        /// ArgumentException.
        /// </summary>
        public static string ToSqlColumnDef(this ConfigTableColumnDef columnDef) {
            return string.Format( "{0} {1} {2}", GetSqlQuotedName( columnDef.Name ), columnDef.GetAccessDataType(), columnDef.GetAccessNullability() );
        }

        public static string GetSqlQuotedName(this ConfigTableColumnDef columnDef) {
            return GetSqlQuotedName( columnDef.Name );
        }

        /// <summary>
        /// Doubling each closing bracket stops the name from ending the quoting early, so a]b
        /// becomes [a]]b]; a null name gives "[]".
        /// </summary>
        public static string GetSqlQuotedName(this string sqlColumnName) {
            return string.Format( "[{0}]", sqlColumnName == null ? null : sqlColumnName.Replace( "]", "]]" ) );
        }

        public static void AddFromSchema(this OleDbParameterCollection parameters, string parameterName, SchemaColumnInfo columnInfo) {
            OleDbType dbType;
            int length;
            // The length filled in here becomes the parameter's size.
            columnInfo.GetOleDbType( out dbType, out length );
            parameters.Add( parameterName, dbType, length );
        }
    }
}
