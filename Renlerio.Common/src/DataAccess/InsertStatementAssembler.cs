using System;
using System.Collections.Generic;
using System.Text;
using Renlerio.RegexLib.Common;

namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// Encapsulates multiple INSERT statements as a single SQL statement.  Intended for faster database performance, not for constructing atomic INSERT statements (for that, prefer the insert structure).
	/// </summary>
	public sealed class InsertStatementAssembler : IStatement
	{
        private readonly string _baseClause;
        private readonly List<string> _valueLists = new List<string>();
		
        /// <summary>
        /// Only checks the table name; the identifier check is done by InsertStatement.
        /// </summary>
        private InsertStatementAssembler(string tableName)
		{
			if (string.IsNullOrEmpty(tableName))
				throw new ArgumentNullException("tableName", "Invalid table name identifier.  Identifiers cannot be NULL or EMPTY.");
		}

		/// <summary>
		/// Initializes a new, empty insert structure.
		/// </summary>
		/// <param name="tableName">Name of the table being inserted into.</param>
		/// <param name="fieldList">A clean list of fields for the "INSERT INTO (fields...)" statement - usually this list has come from Build() of the FieldData structure.</param>
		public InsertStatementAssembler(string tableName, FieldNameList fieldList)
			: this(tableName, fieldList.Build())
		{

		}

        /// <summary>
        /// Initializes a new, empty insert structure.
        /// </summary>
        /// <param name="tableName">Name of the table being inserted into.</param>
        /// <param name="fieldList">A clean list of fields for the "INSERT INTO (fields...)" statement - usually this list has come from Build() of the FieldData structure.</param>
        public InsertStatementAssembler(string tableName, string fieldList)
			: this(tableName)
		{
            // Table and field names go in as given, so callers must pass names that are already
            // checked.
            _baseClause = string.Format("INSERT INTO {0} ({1})", tableName, fieldList);
		}

		/// <summary>
		/// Clears the values from the insert clause if there are any.
		/// </summary>
		public void ClearValues()
		{
			_valueLists.Clear();
		}

		/// <summary>
		/// Adds a "values" list to the insert statement.
		/// </summary>
		/// <param name="valueList">A list of clean values to be added to the insert clause "(field, field, ...) VALUES (value, value, ...)".  This expression portion of the larger insert statement has passed through the CleanValue method (if it's right for the datatype of course).</param>
		public void AddValueList(FieldValueList valueList)
		{
			_valueLists.Add(valueList.Build());
		}

		/// <summary>
		/// Adds a "values" list to the insert statement.
        /// </summary>
		/// <param name="valueList">A list of clean values to be added to the insert clause "(field, field, ...) VALUES (value, value, ...)".  This expression portion of the larger insert statement has passed through the CleanValue method (if it's right for the data type of course).</param>
		public void AddValueList(string valueList)
		{
			_valueLists.Add(valueList);
		}

        /// <summary>
        /// Adds a "values" list to the insert statement.
        /// </summary>
        /// <param name="valueList">A list of clean values to be added to the insert clause "(field, field, ...) VALUES (value, value, ...)".  This expression portion of the larger insert statement has passed through the CleanValue method (if it's right for the data type of course).</param>
        /// <param name="decodeCRLF">True if the value list should get CR and LF characters from the precode marker character (go ahead and set it to false if there are none).</param>
        public void AddValueList(string valueList, bool decodeCRLF)
        {
            if (decodeCRLF)
            {
                valueList = valueList.Replace("þ", "\r").Replace("ÿ", "\n");
            }
            _valueLists.Add(valueList);
        }

        /// <summary>
        /// Adds a range of "values" lists to the insert statement.
        /// </summary>
        /// <param name="decodeCRLF">True if the value lists should get CR and LF characters from the precode marker character (set to false if there are none).</param>
        /// <param name="valueLists">An array of lists of clean values to be added to the insert clause "(field, field, ...) VALUES (value, value, ...)".  This expression portion of the larger insert statement has passed through the CleanValue method (if it's right for the data type of course).</param>
        public void AddValueListRange(string[] valueLists, bool decodeCRLF)
        {
            // Without decoding, the whole array is added at once unless its last slot is null.
            if (!decodeCRLF && valueLists[valueLists.Length - 1] != null)
            {
                _valueLists.AddRange(valueLists);
                return;
            }
            //else...
            foreach (var vl in valueLists)
            {
                // A null entry marks the end of the used part of the array; later entries are
                // ignored.
                if (vl == null) break;
                _valueLists.Add(decodeCRLF ? vl.Replace("þ", "\r").Replace("ÿ", "\n") : vl);
            }
        }

		#region Public method overrides

		/// <summary>
		/// Ties together all the multi-valued insert jobs into a series of INSERT statements "union'ed" together (to make it one giant statement).
		/// </summary>
		/// <returns>The final, functional T-SQL statement, ready for Execute.</returns>
		public string Build()
		{
			var sb = new StringBuilder();
			// At least one value list is required; with none the index throws. Further rows are
			// joined as ",(...)".
			sb.Append(_baseClause + " VALUES (" + _valueLists[0] + ")");
			for (int i = 1; i < _valueLists.Count; i++)
			{
				sb.Append(string.Format(",({0})", _valueLists[i]));
			}
			return sb.ToString();
		}

        /// <summary>
        /// Gets the row count.  In other words, the number of rows currently added to this insert statement.
        /// </summary>
        public int RowCount
        {
            get { return _valueLists.Count; }
        }

		#endregion Public methods and overridables
	}
}
