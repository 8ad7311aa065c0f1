using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Renlerio.RegexLib.Common;

namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// A list of sanitized SQL "values" (parameters / arguments) that can be used to generate SQL "SET" or "VALUES" clauses e.g. by INSERT or UPDATE SQL commands / expressions.  These values don't have to be arguments; quotes characters ARE included.
	/// </summary>
	public sealed class FieldValueList : ListBase
	{
		private readonly RegSqlIdentifier _regIdentifier = new RegSqlIdentifier();

		/// <summary>
		/// Invariant culture is the fallback so parsing does not depend on the machine's regional
		/// settings.
		/// </summary>
		private static readonly CultureInfo DefaultCulture = CultureInfo.InvariantCulture;
		private readonly CultureInfo _formattingCulture;

		private readonly DataType[] _dataTypes;

		private readonly string[] _defaultValues;

		///<summary>
		///Initializes this <see cref="FieldValueList"/>.
		///</summary>
		///<param name="fieldData">Descriptors (array of name/datatype/default value combinations).
		///Be aware the default value along with the name and data type, are used to create/test this FVL, and are never sanity-checked.</param>
		public FieldValueList(FieldData[] fieldData) : this(fieldData, null) { }

		/// <summary>
		/// Initializes this <see cref="FieldValueList"/>.
		/// </summary>
		/// <param name="fieldData">Descriptors (array of name/datatype/default value combinations).
		/// Be aware the default value along with the name and data type, are used to create/test this FVL, and are never sanity-checked.</param>
		/// <param name="formattingCulture">Culture used for cleaning passed-in values.  If null, the invariant culture will be used.</param>
		public FieldValueList(FieldData[] fieldData, CultureInfo formattingCulture) : base()
		{
			// At least one field is required because the data type array is indexed by the current
			// position.
			if (fieldData == null || fieldData.Length == 0)
				throw new ArgumentException("Invalid field specification.  You must identify at least one field.");
			_formattingCulture = formattingCulture ?? DefaultCulture;
			_dataTypes = new DataType[fieldData.Length];

			//build an array of datatypes to eventually be used to sanitize incoming values,
			//and prepopulate the collection with the default values.
			for (int i = 0; i < fieldData.Length; i++)
			{
				// The data type must be stored before Add, because trySanitize reads the type at
				// the current position.
				_dataTypes[i] = fieldData[i].DataType;
				// Defaults go through the same sanitizing as user values, so a null default
				// becomes the literal NULL.
				Add(fieldData[i].DefaultValue);
			}
			
			//save the default values for use with methods like Clear().
			_defaultValues = new string[fieldData.Length];
			// Taken after the loop so the saved defaults are the sanitized forms, ready to be
			// restored by Clear.
			ListItems.CopyTo(_defaultValues);

			//create this structure with the "current" position at zero.
			CurrentPosition = 0;
		}
		
		/// <summary>
		/// Builds a comma-delimited list of 'values' of the same data type.
		/// </summary>
		/// <param name="dataType">Data type for the values.</param>
		/// <param name="values">Values you want converted into one list.</param>
		/// <returns>A comma-delimited list of 'values'.</returns>
		public static string BuildList(DataType dataType, string[] values)
		{
			return BuildList(dataType, values, null);
		}

		/// <summary>
		/// Builds a comma-delimited list of 'values' of the same data type.
		/// </summary>
		/// <param name="dataType">Data type for the values.</param>
		/// <param name="values">Values you want converted into one list.</param>
		/// <param name="formattingCulture">Culture used for cleaning passed-in values.  If null, the invariant culture will be used.</param>
		/// <returns>A comma-delimited list of 'values'.</returns>
		public static string BuildList(DataType dataType, string[] values, CultureInfo formattingCulture)
		{
			// Each value becomes its own field of the same type, so the list has one slot per
			// input value.
			FieldValueList fvl = new FieldValueList(
				(from v in values
				select new FieldData(dataType, v)).ToArray(),
				formattingCulture);
			return fvl.Build();
		}

		/// <summary>
		/// Sanitizes, then adds the given item to the list of values for this clause.
		/// </summary>
		/// <param name="item">A value to be added to this list, for integration inside a SQL clause or expression.  This value WILL be sanitized first - neither quote characters nor semicolons (on their own... two together, they're just two quotes) are acceptable.</param>
		/// <returns>True if the added item was successfully sanitized, otherwise false.</returns>
		public bool Add(string item)
		{
			string result;
			// Parameter placeholders are accepted by default in this overload.
			bool sanitizedOk = trySanitize(item, true, out result);
			if (sanitizedOk) AddImpl(result);
			return sanitizedOk;
		}

		/// <summary>
		/// Sanitizes, then adds the given item to the list of values for this clause.
		/// </summary>
		/// <param name="item">A value to be added to this list, for integration inside a SQL clause or expression.  This value WILL be sanitized first - neither quote characters nor semicolons (on their own... two together, they're just two quotes) are acceptable.</param>
		/// <param name="allowSqlParamAsValue">True if the value to add should be allowed to be a SQL parameter placeholder
		/// (e.g. lives inside the symbol @), otherwise false.</param>
		/// <returns>True if the added item was successfully sanitized, otherwise false.</returns>
		public bool Add(string item, bool allowSqlParamAsValue)
		{
			string result;
			bool sanitizedOk = trySanitize(item, allowSqlParamAsValue, out result);
			if (sanitizedOk) AddImpl(result);
			return sanitizedOk;
		}

        /// <summary>
        /// Resets the list to its default values and moves the
        /// current position back to the start.
        /// </summary>
        public override void Clear()
        {
            // A fresh list is made from the defaults so later writes never alter the saved default
            // array.
            ListItems = new List<string>(_defaultValues);
            CurrentPosition = 0;
        }

        #region Public overrides (IStatement interface methods and ICloneable implementation)

        /// <summary>
        /// Returns a clone of this object.
        /// </summary>
        public override ListBase Clone()
		{
			// MemberwiseClone shares the list with the source; Clear then gives the copy its own
			// list of defaults.
			var x = (FieldValueList)MemberwiseClone();
			x.Clear();
			return x;
		}

        /// <summary>
        /// Skips the next value (i.e. uses the next value's default).
        /// Be very careful using this.  If you've not set default values, this could be hazardous.
        /// </summary>
        public void Skip()
        {
            // Moves past the slot so it keeps whatever value is already there, which is the
            // default after Clear.
            CurrentPosition++;
        }

        /// <summary>
        /// Gets the data type of the indexed value.
        /// </summary>
        /// <param name="index">The zero-based index value of the list item being requested.</param>
        /// <returns>The data type of the indexed value.</returns>
        public DataType GetDataType(int index)
        {
            return _dataTypes[index];
        }

        /// <summary>
        /// Gets the value of the indexed item.
        /// </summary>
        /// <param name="index">The zero-based index value of the list item being requested.</param>
        /// <returns>The value of the indexed item.</returns>
        public string GetValue(int index)
        {
            return ListItems[index];
        }

        private bool trySanitize(string value, bool allowSqlParameterAsValue, out string result)
        {
            // Null is accepted for every data type and becomes the SQL keyword without quotes.
            if (value == null)
            {
                result = "NULL";
                return true;
            }
            // The type comes from the slot the value is about to fill, so values must be added in
            // field order.
            var dt = _dataTypes[CurrentPosition];
            // A placeholder such as "@name" is passed through unquoted only if it also matches the
            // identifier pattern.
            if (allowSqlParameterAsValue && value.Length > 0 && value[0] == '@' && _regIdentifier.IsMatch(value))
            {
                result = value;
                return true;
            }
            switch (dt)
            {
                case DataType.Int:
                case DataType.SmallInt:
                case DataType.Real:
                case DataType.Float:
                case DataType.Money:
                case DataType.TinyInt:
                case DataType.Decimal:
                    // Numbers are written without quotes, so they must be reparsed rather than
                    // escaped.
                    result = cleanNumeric(value, dt);
                    return true;
                case DataType.NVarChar:
                case DataType.NChar:
                case DataType.NText:
                case DataType.SysName:
                    result = string.Format("N'{0}'", cleanString(value));
                    return true;
                case DataType.VarChar:
                case DataType.UniqueIdentifier:
                case DataType.Char:
                    result = string.Format("'{0}'", cleanString(value));
                    return true;
                case DataType.Bit:
                    // Only "true" in any case or "1" gives 1; every other string, even "yes",
                    // gives 0.
                    result = (string.Compare(value, "true", StringComparison.InvariantCultureIgnoreCase) == 0 || "1" == value) ? "1" : "0";
                    return true;
                case DataType.DateTime:
                    // The "s" format writes a sortable date such as 2001-02-03T04:05:06 without
                    // regional settings.
                    result = string.Format("'{0:s}'", cleanDate(value, dt));
                    return true;
                case DataType.Binary:
                    result = "NULL";
                    return true;
                default:
                    throw new ArgumentException("Unexpected data type: " + _dataTypes[CurrentPosition]);
            }
        }

		//CORRECTNESS CHECKING (E.G. PREVENT SQL INJECTION)
		/// <summary>
		/// Validates whether or not 'value' is a valid number for the purposes of SQL.
		/// </summary>
		/// <param name="value">Value to be validated as a valid SQL number.</param>
		/// <param name="dataType">Specific number type; for exception reporting purposes only.</param>
		/// <returns>The value written as an invariant-culture SQL number, if valid.  Throws an exception if the value is invalid.</returns>
		private string cleanNumeric(string value, DataType dataType)
		{
			decimal decimalOutput;
            // The decimal attempt comes first so values like 0.1 keep their exact digits;
            // "1,234.5" in invariant culture gives 1234.5.
            if (decimal.TryParse(value, System.Globalization.NumberStyles.Any, _formattingCulture.NumberFormat, out decimalOutput))
            {
                return decimalOutput.ToString(CultureInfo.InvariantCulture);
            }
			double output;
            // Only values too large for decimal reach here; NaN and infinity are refused since
            // they are not SQL numbers.
            if (double.TryParse(value, System.Globalization.NumberStyles.Any, _formattingCulture.NumberFormat, out output)
                && !double.IsNaN(output) && !double.IsInfinity(output))
            {
                // The "R" format writes a double so that it parses back to the same value.
                return output.ToString("R", CultureInfo.InvariantCulture);
            }
			throw new ArgumentException("Invalid value for data type " + dataType + ":  " + value);
		}

		/// <summary>
		/// Cleans a string for inclusion in a T-SQL expression.
		/// </summary>
		/// <param name="value">String to be cleaned.</param>
		/// <returns>A cleaned string, appropriate for inclusion in a T-SQL expression.</returns>
		private string cleanString(string value)
		{
			// Doubling each quote keeps the text inside the surrounding quote literal, so "O'Neil"
			// becomes "O''Neil".
			return value.Replace("'", "''");
		}

		/// <summary>
		/// Checks to see if a string value is a valid SQL date.
		/// </summary>
		/// <param name="value">String to be checked.</param>
		/// <param name="dataType">The specific date data type; only used for reporting errors.</param>
		/// <returns>A proper T-SQL date-time value, otherwise throws an exception.</returns>
		private DateTime cleanDate(string value, DataType dataType)
		{
			DateTime newValue;
            if (DateTime.TryParse(value, _formattingCulture.DateTimeFormat, DateTimeStyles.None, out newValue))
            {
                return newValue;
            }
            throw new ArgumentException("Invalid value for data type " + dataType + ":  " + value);
		}


        /// <summary>
        /// Assembles the list into a comma-separated values.
        /// </summary>
        /// <returns>A comma-separated list of items.</returns>
        public override string Build()
        {
            return Build(false);
        }

        /// <summary>
        /// Assembles the list into a comma-separated values.
        /// </summary>
        /// <param name="encodeCrLf">A flag indicating whether to precode
        /// CR and LF characters with a distinct alternate character.</param>
        /// <returns>A comma-separated list of items.</returns>
        public string Build(bool encodeCrLf)
        {
            var lst = string.Join(", ", ListItems.ToArray());
            if (encodeCrLf)
            {
                // CR and LF are swapped for single marker characters so a row can be kept on one
                // line; AddValueList in the assembler turns them back.
                lst = lst.Replace("\r", "þ").Replace("\n", "ÿ");
            }
            return lst;
        }

		#endregion Public overrides
    }
}
