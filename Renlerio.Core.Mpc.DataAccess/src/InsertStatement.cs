/*
 * Builds a multi-row INSERT statement for one table. The constructor checks the table name, sends
 * each field name through FieldNameList into an InsertStatementAssembler, and starts with one
 * value row built from the field data. AddFieldValueList starts a new row by cloning the current
 * one, which resets it to the defaults. Build hands every row to the assembler again on each call.
 */
using System;
using System.Collections.Generic;
using Renlerio.Core.Utility.RegexLib.Common;

namespace Renlerio.Core.Mpc.DataAccess
{
    public sealed class InsertStatement : IStatement
    {
        private readonly InsertStatementAssembler _statementAssembler;
        private readonly List<FieldValueList> _valueLists;

        public InsertStatement(string tableName, FieldData[] fieldData)
        {
            // A null or empty name throws ArgumentNullException; a name that does not match the
            // identifier pattern throws ArgumentException.
            if (string.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", "Invalid table name identifier.  Identifiers cannot be NULL or EMPTY.");
            else if (!Reg.SqlIdentifier.IsMatch(tableName))
                throw new ArgumentException("Invalid table name identifier.", "tableName");
            FieldNameList fieldNames = new FieldNameList();
            foreach (var fd in fieldData)
                fieldNames.Add(fd.Name);
            _statementAssembler = new InsertStatementAssembler(tableName, fieldNames);
            _valueLists = new List<FieldValueList>();
            _valueLists.Add(new FieldValueList(fieldData));
            CurrentFieldValueList = _valueLists[0];
        }

        public string Build()
        {
            // The assembler's rows are cleared first so that repeated Build calls do not repeat
            // rows.
            _statementAssembler.ClearValues();
            foreach (FieldValueList valueList in _valueLists)
            {
                _statementAssembler.AddValueList(valueList);
            }
            return _statementAssembler.Build();
        }

        public FieldValueList CurrentFieldValueList { get; private set; }

        public FieldValueList AddFieldValueList()
        {
            // The clone starts from the field defaults with its cursor at 0, and earlier rows stay
            // as they were.
            FieldValueList fieldValueList = (FieldValueList)CurrentFieldValueList.Clone();
            _valueLists.Add(fieldValueList);
            CurrentFieldValueList = fieldValueList;
            return fieldValueList;

        }

        public FieldValueList GetFieldValueList(int index)
        {
            return _valueLists[index];
        }
    }
}
