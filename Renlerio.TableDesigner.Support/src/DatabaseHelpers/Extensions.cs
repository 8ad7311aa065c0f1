/*
 * Extension helpers over DAO collections and OleDb parameters. Tables, queries and fields are
 * found by exact name, either throwing when absent or answering true/false. A DAO field becomes a
 * ConfigTableColumnDef by mapping its DAO type through ToConfigDataType, and that mapping's
 * failure is rewrapped with field details. An OleDb parameter can be added with type and size
 * taken from schema column info.
 */
using Microsoft.Office.Interop.Access.Dao;
using System.Linq;
using Renlerio.TableDesigner.Support.Model;
using System;

using DataTypeEnum = Microsoft.Office.Interop.Access.Dao.DataTypeEnum;
using System.Data;
using Renlerio.TableDesigner.Support.Exceptions;
using System.Data.OleDb;

namespace Renlerio.TableDesigner.Support.DatabaseHelpers
{
    static class Extensions
    {
        public static TableDef GetByNameEx(this TableDefs tableDefs, string tableName)
        {
            // Linear scan with ordinal, case-sensitive comparison; a name differing only in case
            // is treated as missing.
            TableDef tableDef = tableDefs.Cast<TableDef>().FirstOrDefault(t => t.Name == tableName);
            if (tableDef == null)
                throw new InvalidOperationException(string.Format("Table does not exist:  [{0}]", tableName));

            return tableDef;
        }

        public static QueryDef GetByNameEx(this QueryDefs queryDefs, string viewName)
        {
            QueryDef queryDef = queryDefs.Cast<QueryDef>().FirstOrDefault(t => t.Name == viewName);
            if (queryDef == null)
                throw new InvalidOperationException(string.Format("View does not exist:  [{0}]", viewName));

            return queryDef;
        }

        public static Field GetByNameEx(this Fields fields, string fieldName)
        {
            Field field = fields.Cast<Field>().FirstOrDefault(t => t.Name == fieldName);
            if (field == null)
                throw new MdbFieldNotFoundException(string.Format("Field does not exist:  [{0}]", fieldName));

            return field;
        }

        /// <summary>
        /// Same exact-name match as GetByNameEx but returns false instead of throwing, so callers
        /// can test before looking up.
        /// </summary>
        public static bool Contains(this TableDefs tableDefs, string tableName)
        {
            return tableDefs.Cast<TableDef>().FirstOrDefault(t => t.Name == tableName) != null;
        }

        public static bool Contains(this Fields fields, string fieldName)
        {
            return fields.Cast<Field>().FirstOrDefault(t => t.Name == fieldName) != null;
        }

        public static bool Contains(this QueryDefs queryDefs, string queryName)
        {
            return queryDefs.Cast<QueryDef>().FirstOrDefault(t => t.Name == queryName) != null;
        }

        public static ConfigTableColumnDef ToConfigTableColumnDef(this Field daoField, ConfigTableType tableType, bool isIndex)
        {
            string columnName = daoField.Name;
            ConfigDataType dataType;
            try
            {
                // "SeqNo" is forced to Reserved before its DAO type is examined, so that column
                // never reaches the type mapping and cannot fail there.
                dataType = (columnName == "SeqNo")
                                    ? ConfigDataType.Reserved
                                    : ((DataTypeEnum)daoField.Type).ToConfigDataType();
            }
            catch (Exception ex)
            {
                // Any mapping failure is rethrown with the table type, field name, raw type, size
                // and ordinal position, keeping the original as the inner exception.
                throw new ArgumentException(string.Format(
                    "Unable to interpret DAO field in {0} table:  \"{1}\", type={2}({3}), @{4}",
                    tableType.ToString(),
                    daoField.Name,
                    daoField.Type, daoField.Size, daoField.OrdinalPosition),
                    ex);
            }


            // Only isIndex varies per call; the two false flags and the null argument are fixed
            // for every converted field.
            return ConfigTableColumnDef.GetForExisting(tableType, columnName, dataType, isIndex, false, false, null);
        }

        public static ConfigDataType ToConfigDataType(this DataTypeEnum daoFieldType)
        {
            // Several DAO types collapse to one category, e.g. dbCurrency and dbSingle both give
            // Number, and dbChar gives Text like dbText; dbGUID gives Reserved.
            switch (daoFieldType)
            {
                case DataTypeEnum.dbBoolean:
                    return ConfigDataType.Boolean;

                case DataTypeEnum.dbByte:
                case DataTypeEnum.dbInteger:
                case DataTypeEnum.dbLong:
                case DataTypeEnum.dbCurrency:
                case DataTypeEnum.dbSingle:
                case DataTypeEnum.dbDouble:
                case DataTypeEnum.dbBigInt:
                case DataTypeEnum.dbNumeric:
                case DataTypeEnum.dbDecimal:
                case DataTypeEnum.dbFloat:
                    return ConfigDataType.Number;

                case DataTypeEnum.dbDate:
                case DataTypeEnum.dbTime:
                case DataTypeEnum.dbTimeStamp:
                    return ConfigDataType.DateTime;

                case DataTypeEnum.dbMemo:
                    return ConfigDataType.LongText;

                case DataTypeEnum.dbText:
                case DataTypeEnum.dbChar:
                    return ConfigDataType.Text;

                case DataTypeEnum.dbGUID:
                    return ConfigDataType.Reserved;
            }

            // Types with no case above, such as binary types, reach this throw.
            throw new ArgumentException("Cannot convert DAO field type: " + daoFieldType.ToString(), "daoFieldType");
        }

        public static void AddFromSchema(this OleDbParameterCollection parameters, string parameterName, Renlerio.Core.Mpc.DataAccess.Schema.SchemaColumnInfo columnInfo)
        {
            OleDbType dbType;
            int size;
            // Type and size both come out of the schema info, so the added parameter matches the
            // column's declared OleDb type and length.
            columnInfo.GetOleDbType(out dbType, out size);

            parameters.Add(parameterName, dbType, size);
        }
    }
}
