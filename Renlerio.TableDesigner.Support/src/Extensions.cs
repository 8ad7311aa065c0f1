using Renlerio.Core.Mpc.DataAccess.Schema;
using System;
using System.Data.OleDb;

namespace Renlerio.TableDesigner.Support
{
    static class Extensions
    {
        public static void AddFromSchema(this OleDbParameterCollection parameters, string parameterName, SchemaColumnInfo columnInfo)
        {
            // The OLE DB type and size both come from the schema column. The parameter is
            // therefore declared to match that column's definition.
            columnInfo.GetOleDbType(out OleDbType oleDbType, out int size);
            parameters.Add(parameterName, oleDbType, size);
        }

        public static T GetValueOrDefault<T>(this OleDbDataReader dr, int columnIndex, T defaultValue = default(T))
        {
            // A database NULL returns defaultValue, which is default(T) unless the caller gives
            // one. For a value type such as int that is 0, so a NULL cannot be told apart from a
            // stored 0.
            if (dr.IsDBNull(columnIndex))
            {
                return defaultValue;
            }
            // This is an unboxing cast, so T must match the boxed type the provider returns.
            // Reading an int column as long throws InvalidCastException rather than converting.
            return ((T)dr.GetValue(columnIndex));
        }

        public static T GetValueOrDefault<T>(this OleDbDataReader dr, string columnName, T defaultValue = default(T))
        {
            // GetOrdinal throws when the reader has no column with this name. The caller never
            // receives the default in that case.
            int columnIndex = dr.GetOrdinal(columnName);
            return (GetValueOrDefault<T>(dr, columnIndex, defaultValue));
        }

        /// <summary>
        /// Convert a string containing the Design Center data type to how those strings are represented in these C# classes.
        /// Throws if nothing can be found.
        /// </summary>
        public static ConfigDataType ToConfigDataType(this string designCenterTypeStr)
        {
            // The match is exact and case-sensitive, so "number" or " Text" throws. This overload
            // never yields DateTime. Use the format overload for that.
            switch (designCenterTypeStr)
            {
                case "Boolean":
                    return ConfigDataType.Boolean;
                case "Number":
                    return ConfigDataType.Number;
                case "Text":
                    return ConfigDataType.Text;
                default:
                    throw new ArgumentException("Cannot convert Design Center data type string to ConfigDataType: " + designCenterTypeStr,
                                             nameof(designCenterTypeStr));
            }
        }


        public static ConfigDataType ToConfigDataType(this string designCenterTypeStr, string format)
        {
            // we need to have a datetime format that will  be displayed as a datetime in the design center
            //datetime format is not a value format - its a display format
            switch (designCenterTypeStr)
            {
                case "Boolean":
                    return ConfigDataType.Boolean;
                case "Number":
                    //check to see if it's really a datetime
                    if (Renlerio.Common.Utility.NumberFormatter.IsDateTimeFormat(format))
                    {
                        return ConfigDataType.DateTime;
                    }
                    return ConfigDataType.Number;
                case "Text":
                    return ConfigDataType.Text;
                default:
                    throw new ArgumentException("Cannot convert Design Center data type string to ConfigDataType: " + designCenterTypeStr,
                                             nameof(designCenterTypeStr));
            }
        }

        /// <summary>
        /// Convert a SchemaColumnInfo value to a ConfigDataType.
        /// Throws if nothing can be found.
        /// </summary>
        public static ConfigDataType GetConfigDataType(this SchemaColumnInfo columnInfo)
        {
            // The full type string is split into a base name and a size, and both go to the
            // mapping. For example, nvarchar(100) gives "nvarchar" and 100.
            DatabaseSchemaHelper.SplitDataType(columnInfo.DataType, out string str, out int num);
            return (getConfigDataTypeBasic(str, num));
        }

        /// <summary>
        /// Given the basic SQL type such as varchar(50), the full type string is split into two parts:
        ///     varchar  --  (50)
        /// 
        /// This deals only with the basic type string (first output, typeStr).
        /// </summary>
        /// <param name="typeStr">Basic string type returned by database schema.</param>
        /// <param name="size">In the case of  LongText  types, size will be -1.</param>
        private static ConfigDataType getConfigDataTypeBasic(string typeStr, int size)
        {
            switch (typeStr)
            {
                case "bit":
                    return ConfigDataType.Boolean;
                case "uniqueidentifier":
                    // Reserved types have no framework type. ToFrameworkType throws for them, so
                    // filter them out before calling it.
                    return ConfigDataType.Reserved;

                // EXACT NUMBERS
                case "tinyint":
                case "smallint":
                case "int":
                    /* The REAL data type in SQL Server is not the same as in DR4's list of data types.
                     * In the MS world, REAL = 24-bit floating point system
                     * In the DR4 world, REAL = 64-bit floating point (same as 'float') */
                case "real":
                    return ConfigDataType.Number;

                case "money":
                    return ConfigDataType.Number;

                //// CHARACTER STRINGS
                case "char":
                    return ConfigDataType.Text;
                case "nchar":
                    return ConfigDataType.Text;
                case "varchar":
                    // A size of -1 from SplitDataType marks the unbounded form and becomes
                    // LongText. varchar(50) gives a size of 50 and stays Text.
                    if (size == -1)
                    {
                        return ConfigDataType.LongText;
                    }
                    else
                    {
                        return ConfigDataType.Text;
                    }
                case "nvarchar":
                    // Keep this in step with the varchar case above. Both use -1 to mean LongText.
                    if (size == -1)
                    {
                        return ConfigDataType.LongText;
                    }
                    else
                    {
                        return ConfigDataType.Text;
                    }
                case "text":
                    return ConfigDataType.LongText;
                case "ntext":
                    return ConfigDataType.LongText;

                //// BINARY STRINGS
                case "varbinary":
                    return ConfigDataType.Reserved;

                //// DATES
                case "datetime":
                    return ConfigDataType.DateTime;
                case "smalldatetime":
                    return ConfigDataType.DateTime;

                default:
                    // Any SQL type not listed throws, for example bigint, decimal, float or date.
                    // The caller learns of an unsupported column here instead of receiving a
                    // guessed type.
                    throw new ArgumentException(string.Format("Type string not recognized: \"{0}\"", typeStr),
                                                nameof(typeStr));
            }
        }

        public static Type ToFrameworkType(this ConfigDataType dataType)
        {
            switch (dataType)
            {
                case ConfigDataType.Boolean:
                    return typeof(bool);
                case ConfigDataType.DateTime:
                    return typeof(System.DateTime);
                case ConfigDataType.Number:
                    // Every Number maps to Double, whatever SQL type it came from, including int,
                    // tinyint, real and money.
                    return typeof(Double);
                case ConfigDataType.Text:
                    return typeof(String);
                case ConfigDataType.LongText:
                    return typeof(String);
                // Reserved shares the throwing branch with unknown values on purpose, so it never
                // yields a Type.
                case ConfigDataType.Reserved:
                default:
                    throw new ArgumentException("This ConfigDataType cannot be converted to Type: " + dataType.ToString(), nameof(dataType));
            }
        }

        public static string ToSymbolic(this ConfigLookupComparison op)
        {
            switch (op)
            {
                case ConfigLookupComparison.Eq:
                    return "=";
                case ConfigLookupComparison.GTEq:
                    return ">=";
                case ConfigLookupComparison.LTEq:
                    return "<=";
                case ConfigLookupComparison.LTEqAnd:
                    // Each symbol here must round-trip through ToComparisonOperator. When adding
                    // an operator, update both methods.
                    return "<=&";
                default:
                    throw new ArgumentException("This ConfigLookupComparison cannot be converted to string: " + op.ToString(), nameof(op));
            }
        }

        public static ConfigLookupComparison ToComparisonOperator(this string opStr)
        {
            switch (opStr)
            {
                case "=":
                    return ConfigLookupComparison.Eq;
                case ">=":
                    return ConfigLookupComparison.GTEq;
                case "<=":
                    return ConfigLookupComparison.LTEq;
                // Matching is exact, with no trimming. "<= " or "=>" throws ArgumentException.
                case "<=&":
                    return ConfigLookupComparison.LTEqAnd;
                default:
                    throw new ArgumentException(string.Format("This string cannot be converted to ConfigLookupComparison: \"{0}\"", opStr), nameof(opStr));
            }
        }

    }
}
