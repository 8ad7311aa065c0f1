/*
 * Holds one row of SQL literal values, one per field. Each field position has a DataType fixed at
 * construction. Add converts a raw string into a literal based on the type at the ListBase cursor
 * and then advances the cursor. The field defaults are converted the same way, stored as the
 * starting row and kept as a snapshot, which Clear and Clone restore. Build joins the literals
 * with ", ". It can also replace CR and LF with þ and ÿ, which InsertStatementAssembler can turn
 * back into line breaks.
 */
using System;
using System.Collections.Generic;
using Renlerio.Core.Utility.RegexLib.Common;
using System.Globalization;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.Core.Mpc.DataAccess
{
    [DebuggerDisplay("{Name}, {DataType}, {DefaultValue}")]
    public class FieldData
    {
        public string Name;
        public DataType DataType;
        public string DefaultValue;

        public FieldData(string name, DataType dataType, string defaultValue = null)
        {
            this.Name = name;
            this.DataType = dataType;
            this.DefaultValue = defaultValue;
        }

        /// <summary>
        /// Leaves the name null, for value lists that need no column names, such as those from
        /// BuildList.
        /// </summary>
        public FieldData(DataType dataType, string defaultValue)
            : this(null, dataType, defaultValue) { }
    }

    public sealed class FieldValueList : ListBase
    {
        public FieldValueList(FieldData[] fieldData) : this(fieldData, null) { }
        public FieldValueList(FieldData[] fieldData, CultureInfo formattingCulture)
        {
            if (null == fieldData || fieldData.Length == 0)
                throw new ArgumentException("Invalid field specification.  You must identify at least one field.");

            this._formattingCulture = formattingCulture ?? DefaultCulture;

            // Each type must be stored before its default is added, because trySanitize looks up
            // the type at the current cursor.
            _dataTypes = new DataType[fieldData.Length];

            for (int i = 0; i < fieldData.Length; i++)
            {
                _dataTypes[i] = fieldData[i].DataType;
                // Each Add advances the cursor, so the default at position i is checked against
                // type i. A default that does not parse, such as "abc" for Int, throws from the
                // constructor.
                Add(fieldData[i].DefaultValue);
            }

            // The snapshot is taken after conversion, so it holds SQL literals rather than raw
            // defaults.
            _defaultValues = new string[fieldData.Length];
            ListItems.CopyTo(_defaultValues);

            // The cursor is reset so that later Adds overwrite the defaults starting at position 0
            // instead of appending after them.
            CurrentPosition = 0;
        }

        private static readonly CultureInfo DefaultCulture = CultureInfo.InvariantCulture;
        private readonly CultureInfo _formattingCulture;

        public static string BuildList(DataType dataType, string[] values)
        {
            return BuildList(dataType, values, null);
        }

        /// <summary>
        /// Each value becomes a nameless field of the same type with that value as its default, so
        /// the constructor does all the conversion. For example, Int with {"1", null} gives "1,
        /// NULL". An empty array throws ArgumentException.
        /// </summary>
        public static string BuildList(DataType dataType, string[] values, CultureInfo formattingCulture)
        {
            FieldValueList fvl = new FieldValueList(values.Select(v => new FieldData(dataType, v)).ToArray(), formattingCulture);
            return fvl.Build();
        }

        public bool Add(string item)
        {
            string result;
            bool clean = trySanitize(item, true, out result);
            if (clean)
                AddImpl(result);
            return clean;
        }

        public bool Add(string item, bool allowSqlParamAsValue)
        {
            string result;
            bool clean = trySanitize(item, allowSqlParamAsValue, out result);
            if (clean)
                AddImpl(result);
            return clean;
        }

        /// <summary>
        /// MemberwiseClone first shares the item list with the original. Clear then gives the clone
        /// its own fresh list of defaults with the cursor at 0. The type and default arrays stay
        /// shared but are not written after construction.
        /// </summary>
        public override ListBase Clone()
        {
            FieldValueList fieldValueList = (FieldValueList)MemberwiseClone();
            fieldValueList.Clear();
            return fieldValueList;
        }

        /// <summary>
        /// Moves past a field without writing, so that position keeps whatever value it already
        /// holds.
        /// </summary>
        public void Skip()
        {
            CurrentPosition++;
        }

        public override void Clear()
        {
            // A new list is built rather than clearing in place, which keeps a clone from emptying
            // the original's items.
            ListItems = new List<string>(_defaultValues);
            CurrentPosition = 0;
        }

        private DataType[] _dataTypes;

        private string[] _defaultValues;

        public DataType GetDataType(int index)
        {
            return _dataTypes[index];
        }

        public string GetValue(int index)
        {
            return ListItems[index];
        }

        /// <summary>
        /// Writes the text as given, without conversion and without moving the cursor.
        /// </summary>
        public void SetValue(int index, string value)
        {
            ListItems[index] = value;
        }

        private bool trySanitize(string value, bool allowSqlParameterAsValue, out string result)
        {
            bool retval;
            // Null becomes NULL before the type is looked up. For a non-null value, a cursor past
            // the last field makes the lookup throw IndexOutOfRangeException.
            if (null == value)
            {
                result = "NULL";
                retval = true;
            }
            else
            {
                var dataType = _dataTypes[CurrentPosition];
                // When allowed, text starting with '@' that matches the identifier pattern, such
                // as "@id", is passed through as a parameter reference instead of a literal.
                if (allowSqlParameterAsValue && (value.Length > 0 && '@' == value[0]) && Reg.SqlIdentifier.IsMatch(value))
                {
                    result = value;
                    retval = true;
                }
                else
                {
                    switch (dataType)
                    {
                        case DataType.Int:
                        case DataType.SmallInt:
                        case DataType.Real:
                        case DataType.Float:
                        case DataType.Money:
                        case DataType.TinyInt:
                        case DataType.Decimal:
                        case DataType.BigInt:
                            // Numbers are parsed in the formatting culture and written back in the
                            // invariant culture for the SQL text.
                            result = cleanNumeric(value, dataType);
                            retval = true;
                            break;
                        case DataType.NVarChar:
                        case DataType.NChar:
                        case DataType.NText:
                        case DataType.SysName:
                            // Unicode string types get the N prefix and have single quotes
                            // doubled, so O'Brien becomes N'O''Brien'.
                            result = "N'" + cleanString(value) + "'";
                            retval = true;
                            break;
                        case DataType.VarChar:
                        case DataType.UniqueIdentifier:
                        case DataType.Char:
                            result = "'" + cleanString(value) + "'";
                            retval = true;
                            break;
                        case DataType.Bit:
                            // "true" in any letter case or "1" gives 1; anything else, including
                            // "yes", gives 0.
                            result = (0 == string.Compare(value, bool.TrueString, StringComparison.InvariantCultureIgnoreCase)
                                || "1" == value) ? "1" : "0";
                            retval = true;
                            break;
                        case DataType.DateTime:
                            // The parsed date is written in the sortable "s" format,
                            // yyyy-MM-ddTHH:mm:ss, inside single quotes.
                            result = string.Format("'{0:s}'", cleanDate(value, dataType));
                            retval = true;
                            break;
                        case DataType.Binary:
                        case DataType.VarBinary:
                        case DataType.Image:
                            // Binary types always become NULL, whatever value is passed in.
                            result = "NULL";
                            retval = true;
                            break;
                        default:
                            throw new ArgumentException("Unexpected data type: " + _dataTypes[CurrentPosition].ToString());
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Tries decimal first, which keeps exact digits. Values outside the decimal range fall
        /// back to double with round-trip formatting, so "1e30" becomes "1E+30". Text that fails
        /// both parses throws.
        /// </summary>
        private string cleanNumeric(string value, DataType dataType)
        {
            double result;
            decimal exact;
            // Parsing uses the chosen culture, so "1,5" passes under a comma-decimal culture and
            // is emitted as "1.5".
            if (decimal.TryParse(value, NumberStyles.Any, this._formattingCulture.NumberFormat, out exact))
                return exact.ToString(CultureInfo.InvariantCulture);
            if (double.TryParse(value, NumberStyles.Any, this._formattingCulture.NumberFormat, out result))
                return result.ToString("R", CultureInfo.InvariantCulture);
            else
                throw new ArgumentException("Invalid value for data type " + dataType.ToString() + ":  " + value);
        }

        private string cleanString(string value)
        {
            return value.Replace("'", "''");
        }

        private DateTime cleanDate(string value, DataType dataType)
        {
            DateTime result;
            // Parsing uses the formatting culture's date format with no extra styles.
            if (DateTime.TryParse(value, this._formattingCulture.DateTimeFormat, DateTimeStyles.None, out result))
                return result;
            else
                throw new ArgumentException("Invalid value for data type " + dataType.ToString() + ":  " + value);
        }

        public override string Build()
        {
            return Build(false);
        }

        /// <summary>
        /// With encodeCrLf, CR becomes þ and LF becomes ÿ. These are the same characters that the
        /// InsertStatementAssembler decode methods turn back into line breaks.
        /// </summary>
        public string Build(bool encodeCrLf)
        {
            string r = string.Join(", ", ListItems.ToArray());
            if (encodeCrLf)
                r = r.Replace("\r", "þ").Replace("\n", "ÿ");
            return r;
        }
    }
}
