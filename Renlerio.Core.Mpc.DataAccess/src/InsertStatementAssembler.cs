/*
 * Assembles the text of an INSERT statement: a fixed INSERT INTO clause plus any number of
 * value-list strings, each becoming one parenthesised row in Build. Rows arrive either as
 * FieldValueList objects, built at the moment they are added, or as ready strings, which can
 * optionally turn þ and ÿ back into CR and LF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Renlerio.Core.Mpc.DataAccess
{
    public sealed class InsertStatementAssembler : IStatement
    {
        private readonly string _baseClause;
        private readonly List<string> _valueLists = new List<string>();

        /// <summary>
        /// Only validates the table name; the public constructors chain through it before building
        /// the clause.
        /// </summary>
        private InsertStatementAssembler(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName", "Invalid table name identifier.  Identifiers cannot be NULL or EMPTY.");
        }

        public InsertStatementAssembler(string tableName, FieldNameList fieldList)
            : this(tableName, fieldList.Build())
        { }

        public InsertStatementAssembler(string tableName, string fieldList)
            : this(tableName)
        {
            // The table and field list are joined in as given, so "T" and "[a], [b]" give INSERT
            // INTO T ([a], [b]).
            _baseClause = "INSERT INTO " + tableName + " (" + fieldList + ")";
        }

        public void ClearValues()
        {
            _valueLists.Clear();
        }

        public void AddValueList(FieldValueList valueList)
        {
            _valueLists.Add(valueList.Build());
        }

        public void AddValueList(string valueList)
        {
            _valueLists.Add(valueList);
        }

        public void AddValueList(string valueList, bool decodeCrlf)
        {
            // \x00FE and \x00FF are þ and ÿ, the characters FieldValueList.Build(true) writes for
            // CR and LF.
            if (decodeCrlf)
                valueList = valueList.Replace("\x00FE", "\r").Replace("\x00FF", "\n");
            _valueLists.Add(valueList);
        }

        public void AddValueListRange(string[] valueLists, bool decodeCrlf)
        {
            // Stops at the first null, so an array can carry unused trailing slots: {"1, 2", null}
            // adds one row. The whole-array shortcut is taken only when there is no decoding and
            // the last slot is filled. An empty array throws on the index -1 lookup.
            if (!decodeCrlf && valueLists[valueLists.Length - 1] != null)
                _valueLists.AddRange(valueLists);
            else
            {
                foreach (var valueList in valueLists)
                {
                    if (valueList == null)
                        break;
                    _valueLists.Add(decodeCrlf ? valueList.Replace("þ", "\r").Replace("ÿ", "\n") : valueList);
                }
            }
        }

        public string Build()
        {
            //Build the SQL string
            StringBuilder sql = new StringBuilder();
            // At least one row is required; with none, indexing row 0 throws
            // ArgumentOutOfRangeException. Two rows give ... VALUES (1),(2).
            sql.Append(_baseClause + " VALUES (" + _valueLists[0] + ")");
            for (int i = 1; i < _valueLists.Count; i++)
            {
                sql.Append(",(" + _valueLists[i] + ")");
            }
            return sql.ToString();
        }

        public int RowCount { get { return _valueLists.Count; } }
    }
}
