/*
 * Turns list definitions into JavaScript array declarations by querying each list's database view
 * and writing the rows through one shared JavascriptWriter, whose text Build returns. Build picks
 * one of four query shapes: plain, localized, dependent, or localized and dependent. It hands each
 * reader to outputList, or to outputDependentLists, which splits rows into one array per
 * depends-on value. Both writers share the skip rule for bookkeeping columns. They also fill the
 * caller's per-list set of column names that were emitted.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Microsoft.Data.SqlClient;

using Renlerio.Core.Mpc.DataAccess;

using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;

using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Compiler
{
    #region internal class JavascriptListWriter
    /// <summary>
    /// Holds only the connection settings, so an instance can be reused for several Build calls;
    /// each call starts a fresh writer and a fresh column-name map.
    /// </summary>
    internal sealed class JavascriptListWriter
    {
        #region private fields
        /// <summary>
        /// Supplies the credentials and command timeout copied onto every command made by
        /// getCommand.
        /// </summary>
        private readonly DataConnectionInfo _db;
        #endregion
        #region constructor
        public JavascriptListWriter(DataConnectionInfo db)
        {
            this._db = db;
        }
        #endregion
        #region public method(s)
        /// <summary>
        /// Lists are handled in the order given, and every declaration goes into the same writer,
        /// so the result is one concatenated script; lists whose view check finds no match add
        /// nothing and get no entry in compiledListColumnNames.
        /// </summary>
        public string Build(IEnumerable<ListCompilerInfo> lists, out CaseInsensitiveDictionary<HashSet<string>> compiledListColumnNames, CaseInsensitiveDictionary<HashSet<string>> localizationListExistingColumns = null)
        {
            // Keys compare case-insensitively, so list names differing only in case share one
            // column set.
            compiledListColumnNames = new CaseInsensitiveDictionary<HashSet<string>>();
            using (var jsw = new JavascriptWriter())
            {
                foreach (var list in lists)
                {
                    //Check to be sure we do not try and select data from a view that does not exist
                    using (DataCommand cmd = getCommand("SELECT COUNT(*) FROM sys.views WHERE [type] = 'V' AND '%' + @viewName + '%' LIKE '%'+[name]+'%'"))
                    {
                        // The match runs in reverse: a view counts if its name appears anywhere
                        // inside the given view name, so a qualified name such as a
                        // schema-prefixed one still matches a view whose bare name it contains; a
                        // null name is sent as empty.
                        cmd.AddParameter("@viewName", list.SourceViewName ?? string.Empty);
                        using (SqlDataReader dr = Data.GetDataReader(cmd))
                        {
                            // The list is skipped only when a count of zero is actually read; if
                            // no row came back the list is still processed.
                            if (dr.Read() && dr.GetInt32(0) == 0)
                                continue;
                        }
                    }

                    // Both dependency queries put _DependsOnValue_ first and sort by it, which
                    // outputDependentLists relies on to read ordinal 0 and to find each group as
                    // one contiguous run of rows.
                    if (list.HasDependency)
                    {
                        if (list.IsLocalizedList)
                        {
                            // Returns a fixed set of six columns, so with three visible columns
                            // this shape always takes the multi-column path; the value and sort
                            // order come from the base view, and the texts come from the localized
                            // view for the requested language.
                            var sql = $@"SELECT d.DependsOnValue AS [_DependsOnValue_], v._ID_, v.[Value], l.[Description], l.[LongDescription], v.SeqNo FROM {list.SourceViewName} l INNER JOIN {list.LocalizedBaseSourceViewName} v ON v.[_ID_] = l.[_ID_] INNER JOIN dbo.CT_ListDependencyDetail d ON v.[{list.ValueColumnName}] = d.ListValueID WHERE d.PublishSetID = @publishSetID AND d.ListID = @listName AND l.[LangID] = @langId ORDER BY d.DependsOnValue, v.SeqNo, v.[{list.ValueColumnName}]";
                            using (DataCommand cmd = getCommand(sql))
                            {
                                cmd.AddParameter("@publishSetID", DataType.Int).Value = list.PublishSetId;
                                cmd.AddParameter("@listName", DataType.VarChar, 30).Value = list.ListName;
                                cmd.AddParameter("@langId", list.LocalizedLangId);
                                using (SqlDataReader dr = Data.GetDataReader(cmd))
                                    outputDependentLists(jsw, list, dr, compiledListColumnNames);
                            }
                        }
                        else
                        {
                            // The field count here is one plus the view's own columns, so a view
                            // with _ID_, SeqNo and the value column alone reaches the single-value
                            // path.
                            var sql = $@"SELECT d.DependsOnValue AS [_DependsOnValue_], v.* FROM {list.SourceViewName} v INNER JOIN dbo.CT_ListDependencyDetail d ON v.[{list.ValueColumnName}] = d.ListValueID WHERE d.PublishSetID = @publishSetID AND d.ListID = @listName ORDER BY d.DependsOnValue, v.SeqNo, v.[{list.ValueColumnName}]";
                            using (DataCommand cmd = getCommand(sql))
                            {
                                cmd.AddParameter("@publishSetID", DataType.Int).Value = list.PublishSetId;
                                cmd.AddParameter("@listName", DataType.VarChar, 30).Value = list.ListName;
                                using (SqlDataReader dr = Data.GetDataReader(cmd))
                                    outputDependentLists(jsw, list, dr, compiledListColumnNames);
                            }
                        }
                    }
                    else
                    {
                        if (list.IsLocalizedList)
                        {
                            string sql;
                            // Without a known column list for this list, an inner join is used, so
                            // only rows that have a translation for the language are returned.
                            if (localizationListExistingColumns == null || !localizationListExistingColumns.ContainsKey(list.ListName))
                            {
                                sql = $@"SELECT bv.[{list.ValueColumnName}], v.*, bv.[SeqNo] FROM {list.SourceViewName} v INNER JOIN {list.LocalizedBaseSourceViewName} bv ON v.[_ID_] = bv.[_ID_] WHERE v.[LangID] = @langId ORDER BY bv.[SeqNo], bv.[{list.ValueColumnName}]";
                            }
                            else
                            {
                                var sqlColumns = new DelimitedString(", ");
                                // Each known column takes the translated text when one exists and
                                // falls back to the base text, except the value column, which
                                // always comes from the base view so keys stay stable across
                                // languages.
                                sqlColumns.AppendRange(localizationListExistingColumns[list.ListName].Select(itm => list.ValueColumnName.IsEqualTo(itm) ? $"v.[{itm}]" : $"ISNULL(vl.[{itm}], v.[{itm}]) [{itm}]"));
                                // Starting from the base view with a left join keeps every base
                                // row even when no translation exists for the language.
                                sql = $@"SELECT v.[_ID_], {sqlColumns}, v.[SeqNo] FROM {list.LocalizedBaseSourceViewName} v LEFT OUTER JOIN {list.SourceViewName} vl ON v.[_ID_] = vl.[_ID_] AND vl.[LangID] = @langId ORDER BY v.[SeqNo], v.[{list.ValueColumnName}]";
                            }

                            using (DataCommand cmd = getCommand(sql))
                            {
                                cmd.AddParameter("@langId", list.LocalizedLangId);
                                using (SqlDataReader dr = Data.GetDataReader(cmd))
                                    outputList(jsw, list, dr, compiledListColumnNames);
                            }
                        }
                        else
                        {
                            // A plain view is read whole; whether it is written as a single-value
                            // or multi-column list depends only on how many columns it has.
                            string sql = $"SELECT * FROM {list.SourceViewName} ORDER BY SeqNo, [{list.ValueColumnName}]";
                            using (DataCommand cmd = getCommand(sql))
                            using (SqlDataReader dr = Data.GetDataReader(cmd))
                                outputList(jsw, list, dr, compiledListColumnNames);
                        }
                    }
                }
                // Disposing the writer happens after ToString, so the returned text is complete.
                return jsw.ToString();
            }
        }
        #endregion
        #region private method(s)
        /// <summary>
        /// Each query gets its own command, disposed by the caller's using block.
        /// </summary>
        private DataCommand getCommand(string sql)
        {
            return new DataCommand(sql) { Credentials = _db.DatabaseCredentials, CommandTimeout = _db.CommandTimeout };
        }

        /// <summary>
        /// A reader with exactly three fields, read here as the value column plus _ID_ and SeqNo,
        /// becomes a flat string array; any other width becomes a headers array plus an array of
        /// row arrays.
        /// </summary>
        private void outputList(JavascriptWriter jsw, ListCompilerInfo list, SqlDataReader dr, CaseInsensitiveDictionary<HashSet<string>> compiledListColumnNames)
        {
            // Track all compile list column names to exclude a serialized column under the __metadata__ object if that serialized column's purpose
            // is to provide metadata for a column in that list that was not compiled (at least this was the context for why this was added)
            if (!compiledListColumnNames.ContainsKey(list.ListName))
                compiledListColumnNames.Add(list.ListName, new HashSet<string>());

            // No column headers, only values (there is one less field than columns because of computed _ID_ column).
            if (1 == dr.FieldCount - 2) // Simple list binding (such as BL_TruckType).  All values are in the same (first) column
            {
                List<string> aList = new List<string>();
                // The value is located by name, not position, so column order in the view does not
                // matter; GetString needs the column to be a non-null string.
                int ordinal = dr.GetOrdinal(list.ValueColumnName);
                while (dr.Read())
                    aList.Add(dr.GetString(ordinal));
                if (aList.Count > 0)
                {
                    // The comparison is case-sensitive, so a column named "value" still gets a
                    // _Headers declaration.
                    if (list.ValueColumnName != "Value")
                    {
                        jsw.WriteArrayDeclaration(list.GetVariableName() + "_Headers", list.ValueColumnName.ToEnumerable().ToArray());
                    }
                    jsw.WriteArrayDeclaration(list.GetVariableName(), aList.ToArray());
                }
                // The value column is recorded even when the view returned no rows and nothing was
                // written.
                compiledListColumnNames[list.ListName].Add(list.ValueColumnName);
            }
            else  // Multi column lookup (such as BL_DriverAssistType)
            {
                List<string> headers = new List<string>();
                List<string> metadata = new List<string>();

                // Headers are taken from the reader schema before any row is read, so the _Headers
                // declaration is written even for an empty result.
                for (int fieldIndex = 0; fieldIndex < dr.FieldCount; ++fieldIndex)
                {
                    string name = dr.GetName(fieldIndex);
                    if (skipOutputListName(name)) continue;
                    headers.Add(name);
                    if (list.HasMetadata)
                    {
                        // Metadata entries are added in the same pass as headers, so the two
                        // arrays stay index-aligned.
                        var columnMetadata = ColumnMetadata.Extract(list.Metadata, name);
                        var json = Serializer.ToJson(columnMetadata);
                        metadata.Add(json);
                    }
                    compiledListColumnNames[list.ListName].Add(name);
                }

                jsw.WriteArrayDeclaration(list.GetVariableName() + "_Headers", headers.ToArray());
                // A metadata array in which every entry is null is left out entirely.
                if (metadata.Any(item => item != null))
                    jsw.WriteRawArrayDeclaration($"{list.GetVariableName()}_Metadata", metadata.ToArray());

                List<string[]> rows = new List<string[]>();
                List<string> rowCells = new List<string>();

                while (dr.Read())
                {
                    rowCells.Clear();
                    for (int fieldIndex = 0; fieldIndex < dr.FieldCount; ++fieldIndex)
                    {
                        if (skipOutputListName(dr.GetName(fieldIndex))) continue;
                        // Each cell keeps its column position by storing null for database nulls
                        // rather than dropping the cell.
                        string value = dr.IsDBNull(fieldIndex) ? null : dr.GetString(fieldIndex);
                        rowCells.Add(value);
                    }
                    rows.Add(rowCells.ToArray());
                }

                // Rows are written only when at least one exists, unlike headers.
                if (rows.Count > 0) jsw.WriteComplexArrayDeclaration(list.GetVariableName(), rows);
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive; columns it matches are left out of the headers,
        /// the row cells and compiledListColumnNames alike.
        /// </summary>
        private bool skipOutputListName(string drColumnName)
        {
            return drColumnName == "_ID_" ||
                drColumnName == "SeqNo" ||
                drColumnName == "LangID" ||
                drColumnName == "_DependsOnValue_";
        }

        /// <summary>
        /// Reads rows sorted by depends-on value and writes one array per run, naming each array
        /// with GetVariableName(dependsOnValue). For example, depends-on values A, A, B write an A
        /// array of two entries when B appears, then a B array of one entry after the loop.
        /// </summary>
        private void outputDependentLists(JavascriptWriter jsw, ListCompilerInfo list, SqlDataReader dr, CaseInsensitiveDictionary<HashSet<string>> compiledListColumnNames)
        {
            string lastDependsOnValue = null;
            // Track all compile list column names to exclude a serialized column under the __metadata__ object if that serialized column's purpose
            // is to provide metadata for a column in that list that was not compiled (at least this was the context for why this was added)
            if (!compiledListColumnNames.ContainsKey(list.ListName))
                compiledListColumnNames.Add(list.ListName, new HashSet<string>());

            // Four fields, read as the value column plus _DependsOnValue_, _ID_ and SeqNo, take
            // the single-value path.
            if (1 == dr.FieldCount - 3)
            // No column headers, only values (there is one less field than columns because of 
            // computed Dependency columns). Dependency columns are: _ID_, SeqNo and depends on values.
            {
                List<string> aList = new List<string>();
                int ordinal = dr.GetOrdinal(list.ValueColumnName);
                while (dr.Read())
                {
                    // The depends-on value is compared with ordinal string equality, and it must
                    // not be database null because GetString is used on it.
                    string dependsOnValue = dr.GetString(0);

                    // The check on lastDependsOnValue stops a flush before the first row; a group
                    // is written only when the value changes, so the final group is left for after
                    // the loop.
                    if (dependsOnValue != lastDependsOnValue && lastDependsOnValue != null)
                    {
                        if (aList.Count > 0) jsw.WriteArrayDeclaration(list.GetVariableName(lastDependsOnValue), aList.ToArray());
                        aList.Clear();
                    }

                    aList.Add(dr.GetString(ordinal));
                    lastDependsOnValue = dependsOnValue;
                }

                if (aList.Count > 0)
                {
                    // Only one _Headers declaration is written for all groups, and only when the
                    // last group has rows.
                    if (list.ValueColumnName != "Value")
                    {
                        jsw.WriteArrayDeclaration(list.GetVariableName() + "_Headers", list.ValueColumnName.ToEnumerable().ToArray());
                    }
                    // Flushes the final group under its own depends-on value.
                    jsw.WriteArrayDeclaration(list.GetVariableName(lastDependsOnValue), aList.ToArray());
                }
                compiledListColumnNames[list.ListName].Add(list.ValueColumnName);
            }
            else  // Multi column lookup
            {
                List<string> headers = new List<string>();
                List<string> metadata = new List<string>();

                for (int fieldIndex = 0; fieldIndex < dr.FieldCount; ++fieldIndex)
                {
                    string name = dr.GetName(fieldIndex);
                    if (skipOutputListName(name)) continue;
                    headers.Add(name);
                    if (list.HasMetadata)
                    {
                        var columnMetadata = ColumnMetadata.Extract(list.Metadata, name);
                        var json = Serializer.ToJson(columnMetadata);
                        metadata.Add(json);
                    }
                    compiledListColumnNames[list.ListName].Add(name);
                }
                // Unlike the single-value path, headers here are written before any groups, using
                // the base variable name shared by every group.
                jsw.WriteArrayDeclaration($"{list.GetVariableName()}_Headers", headers.ToArray());
                if (metadata.Any(item => item != null))
                    jsw.WriteRawArrayDeclaration($"{list.GetVariableName()}_Metadata", metadata.ToArray());
                var rows = new List<string[]>();
                List<string> rowCells = new List<string>();
                while (dr.Read())
                {
                    string dependsOnValue = dr.GetString(0);

                    // The flush takes place before the current row is added, so the row starting a
                    // new group never lands in the previous group's array.
                    if (dependsOnValue != lastDependsOnValue && lastDependsOnValue != null)
                    {
                        if (rows.Count > 0) jsw.WriteComplexArrayDeclaration(list.GetVariableName(lastDependsOnValue), rows);
                        rows.Clear();
                    }

                    rowCells.Clear();
                    for (int fieldIndex = 0; fieldIndex < dr.FieldCount; ++fieldIndex)
                    {
                        if (skipOutputListName(dr.GetName(fieldIndex))) continue;
                        string value = dr.IsDBNull(fieldIndex) ? null : dr.GetString(fieldIndex);
                        rowCells.Add(value);
                    }
                    rows.Add(rowCells.ToArray());
                    lastDependsOnValue = dependsOnValue;
                }

                // Writes the last group; with no rows, lastDependsOnValue stays null and nothing
                // is written.
                if (rows.Count > 0)
                    jsw.WriteComplexArrayDeclaration(list.GetVariableName(lastDependsOnValue), rows);
            }
        }
        #endregion
    }
    #endregion
}
