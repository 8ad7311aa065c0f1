using System;
using System.Collections.Generic;
using Renlerio.RegexLib.Common;

namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// Encapsulates an entire INSERT statement.
	/// </summary>
	/// <remarks>
	/// While this class can accommodate multi-row inserts, it is recommended you use different INSERT statements for multi-row inserts.  INSTEAD you should construct if you prefer multi-row transactions (1 statement, N rows) by using the InsertStatementAssembler.
	/// </remarks>
	public sealed class InsertStatement : IStatement
	{
		private readonly InsertStatementAssembler _statementAssembler;

        private readonly List<FieldValueList> _valueLists;

		/// <summary>
		/// Initializes this structure.
		/// </summary>
		/// <param name="tableName">Name of the table where the insert should occur.</param>
        /// <param name="fieldData">Instructions for composing the SQL mutation into
		/// something valid.  Include the name of the field, and the FieldData class which has data type and default value.</param>
		public InsertStatement(string tableName, FieldData[] fieldData)
		{
			if (string.IsNullOrEmpty(tableName))
				throw new ArgumentNullException("tableName", "Invalid table name identifier.  Identifiers cannot be NULL or EMPTY.");
            // The table name is checked against the same identifier pattern before it is placed
            // unquoted in the SQL.
            var regIdentifier = new RegSqlIdentifier();
			//this regex works with dbo.table and so on; just one string please
			if (!regIdentifier.IsMatch(tableName))
				throw new ArgumentException("Invalid table name identifier.", "tableName");
            var f = new FieldNameList();
            foreach (var fd in fieldData)
			{
                // A field whose name fails the check is left out, and the field and value lists no
                // longer line up.
                f.Add(fd.Name);
			}
			_statementAssembler = new InsertStatementAssembler(tableName, f);
			_valueLists = new List<FieldValueList>();
            // The first row starts from the field defaults.
            _valueLists.Add(new FieldValueList(fieldData));
			_currFVL = _valueLists[0];
		}

		/// <summary>
		/// Assembles the final, usable SQL insert statement.
		/// </summary>
		/// <returns>A T-SQL-compliant insert statement ready to execute.</returns>
		public string Build()
		{
			// The assembler is emptied first so that calling Build again does not repeat the rows.
			_statementAssembler.ClearValues();
            foreach (var valueList in _valueLists)
			{
				_statementAssembler.AddValueList(valueList);
			}
            return _statementAssembler.Build();
		}

		FieldValueList _currFVL;
        /// <summary>
        /// The current FieldValueList to use for cell values inside the list, until you tell
        /// use this class to switch to another one.
        /// </summary>
        public FieldValueList CurrentFieldValueList { get { return _currFVL; } }

        /// <summary>
        /// Adds a value list to the end of the current list of value lists.
        /// </summary>
        /// <returns>The new value list, which is now the current value list for future jobs.</returns>
        public FieldValueList AddFieldValueList()
        {
            // The new row is a clone reset to defaults, not a copy of the current row's values.
            var newFvl = (FieldValueList)_currFVL.Clone();
            _valueLists.Add(newFvl);
            _currFVL = newFvl;
            return newFvl;
        }

        /// <summary>
        /// Returns the field value list (row) at the given zero-based index in the current list.
        /// </summary>
        /// <param name="index">The zero-based index in the list.</param>
        /// <returns>The field value list (row) at the given zero-based index in the current list.</returns>
        public FieldValueList GetFieldValueList(int index)
        {
            return _valueLists[index];
        }
	}
}
