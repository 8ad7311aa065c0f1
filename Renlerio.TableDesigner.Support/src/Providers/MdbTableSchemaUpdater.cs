/*
 * Applies column edits for one table in an MDB file through a DAO session and keeps the table's
 * views, its index and, for lookups, its lookup usages in line with those edits. Building the
 * updater reads the current view and index column lists, then drops the table's view (plus the
 * language table's views for localized lists) and its index right away. Each add, delete, rename,
 * type change or index flag change is written to the file at once and also recorded in
 * ColumnListChangeTracker lists. Dispose must run after the edits: it updates lookup usages,
 * recreates the index from the tracked index columns, then recreates the views from the tracked
 * view columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Renlerio.TableDesigner.Support.Exceptions;
using Renlerio.TableDesigner.Support.Model;

namespace Renlerio.TableDesigner.Support.Providers
{
    /// <summary>
    /// This class is use to update the schema of an MDB file in real time
    /// as we commit changes. Views and indexes are rebuilt when it is disposed.
    /// </summary>
    internal sealed class MdbTableSchemaUpdater : IDisposable
    {
        /// <summary>
        /// Open session through which every read and write goes; the nested helpers reach it
        /// through the outer instance.
        /// </summary>
        readonly DatabaseHelpers.MdbDaoSession _daoCn;
        readonly ConfigTableBase _table;
        /// <summary>
        /// Column definitions passed by the caller; may be null, in which case UpdateColumnDefs
        /// does nothing, lookup usages are left alone and the language view keeps every detail
        /// column.
        /// </summary>
        readonly List<ConfigTableColumnDef> _newColumnDefs;
        /// <summary>
        /// Language table of a list; set only when that table has a schema, otherwise null.
        /// </summary>
        readonly ConfigListLang _listLang;
        readonly bool _isListWithLocalizations;

        /// <summary>
        /// Format arguments are the table name and the column name. CDATE parses the stored value
        /// as a date and FORMAT writes it back as text, month/day/year with 12-hour time; in Access
        /// format strings nn means minutes.
        /// </summary>
        const string Convert_MMDDYY_HHMMSS_Statement = @"UPDATE [{0}] SET [{1}] = FORMAT(CDATE([{1}]), 'mm/dd/yyyy hh:nn:ss AM/PM') ";
        /// <summary>
        /// Fills a newly added index column for rows that already exist; arguments are table,
        /// column and a literal from getDefaultValue.
        /// </summary>
        const string NewIndexColumn_DefaultValues = @"UPDATE [{0}] SET [{1}] = {2} WHERE [{1}] IS NULL";

        readonly ViewRebuilder _viewRebuilder;
        readonly IndexRebuilderBase _indexRebuilder;
        readonly LookupUsageUpdater _lookupUsageUpdater;

        public MdbTableSchemaUpdater(DatabaseHelpers.MdbDaoSession daoCn, ConfigTableBase table, List<ConfigTableColumnDef> newColumnDefs = null, List<LookupUsage> lookupUsages = null)
        {
            _daoCn = daoCn;
            _table = table;
            _newColumnDefs = newColumnDefs;

            var listTable = table as ConfigList;
            if (listTable != null)
            {
                _listLang = listTable.GetLangTable();
                _isListWithLocalizations = _listLang.HasSchema();
                if (!_isListWithLocalizations)
                {
                    _listLang = null;
                }
            }

            // Read before the view rebuilder is created, because its constructor deletes the view;
            // the same list seeds both the view tracker and the lookup usage tracker.
            List<string> viewColNames = getViewColNames();
            _viewRebuilder = new ViewRebuilderWithListLang(this, viewColNames);
            // Drop-first strategy: the index is removed here in the constructor and recreated only
            // on Dispose, so every column change in between runs against the table without that
            // index.
            _indexRebuilder = new IndexRebuilder_DropFirst(this);
            _lookupUsageUpdater = new LookupUsageUpdater(this, viewColNames, lookupUsages);
        }

        public void Dispose()
        {
            // Lookup usages go first, then the index, then the views; each step builds from the
            // lists that the edits changed.
            _lookupUsageUpdater.Dispose();
            _indexRebuilder.Dispose();
            _viewRebuilder.Dispose();
        }

        internal void UpdateColumnDef(ConfigTableColumnDef updatedColumnDef)
        {
            // Definitions without any change are skipped before validation or any SQL.
            if (!updatedColumnDef.HasAnyChange)
            {
                return;
            }

            updateColumn(updatedColumnDef);
        }

        internal void UpdateColumnDefs()
        {
            // Nothing happens unless at least one definition has a change; after that, every
            // definition goes through updateColumn, which acts only on the flags it checks.
            if (_newColumnDefs == null || !_newColumnDefs.Any(c=>c.HasAnyChange))
            {
                return;
            }

            foreach (ConfigTableColumnDef columnDef in _newColumnDefs)
            {
                updateColumn(columnDef);
            }
        }
        internal void ReorderColumns(List<ConfigTableColumnDef> orderedColumnDefs)
        {
            // Replaces both tracked lists outright: deleted columns drop out, and only indexed
            // columns count for the index. Example: definitions C, A, B, with B marked for
            // deletion and only A indexed, give view columns [C, A] and index columns [A].
            _viewRebuilder.ColumnChanges.ColumnOrderChanged(orderedColumnDefs.Where(c => !c.IsMarkedForDeletion).Select(c => c.Name));
            _indexRebuilder.IndexChanges.ColumnOrderChanged(orderedColumnDefs.Where(c => !c.IsMarkedForDeletion && c.IsIndex).Select(c => c.Name));
        }

        void updateColumn(ConfigTableColumnDef updatedColumnDef)
        {
            // A column both new and marked for deletion is skipped, since it never
            // existed in the file and cannot be deleted.
            if (updatedColumnDef.IsMarkedForDeletion)
            {
                if (!updatedColumnDef.IsNew)
                {
                    deleteColumn(updatedColumnDef);
                }
                return;
            }

            // A new column is added whole, so its rename, type and index flags are not looked at
            // further.
            if (updatedColumnDef.IsNew)
            {
                addColumn(updatedColumnDef);
                return;
            }

            if (updatedColumnDef.IsRenamed
                || updatedColumnDef.IsTypeChanged
                || updatedColumnDef.IsIndexChanged)
            {
                modifyColumn(updatedColumnDef);
            }
        }

        void addColumn(ConfigTableColumnDef columnDef)
        {
            // Validate(true) runs before anything is written, so a failed validation leaves the
            // file unchanged for this column.
            columnDef.Validate(true);

            _daoCn.AddColumn(_table, columnDef);
            // Only ListDetail columns are mirrored into the language table.
            if (_isListWithLocalizations && columnDef.SpecialColumn == SpecialColumnFlags.ListDetail)
            {
                _daoCn.AddColumn(_listLang, columnDef);
            }

            // Goes to the end of the view column list; a later ReorderColumns can move it.
            _viewRebuilder.ColumnChanges.ColumnAppended(columnDef);

            if (columnDef.IsIndex)
            {
                // Example: a Text index column Code on table T yields UPDATE [T] SET [Code] = ''
                // WHERE [Code] IS NULL, so rows that existed before the column get a value before
                // the column joins the index.
                var sql = string.Format(NewIndexColumn_DefaultValues,
                    _table.InternalTableName,
                    columnDef.Name,
                    getDefaultValue(columnDef.DataType));
                _daoCn.ExecuteNonQuery(sql);
                _indexRebuilder.IndexChanges.ColumnAppended(columnDef);
            }
        }

        /// <summary>
        /// Returns SQL literals to put into NewIndexColumn_DefaultValues, not typed values: numbers
        /// for Number, Boolean and Reserved, a #-delimited Access date literal for DateTime, and a
        /// quoted empty string for Text and any other type.
        /// </summary>
        object getDefaultValue(ConfigDataType dataType)
        {
            switch (dataType)
            {
                case ConfigDataType.Number:
                    return 0;
                case ConfigDataType.DateTime:
                    return "#01/01/1753#";
                case ConfigDataType.Boolean:
                    return 0;
                case ConfigDataType.Reserved:
                    return 0;
                case ConfigDataType.Text:
                default:
                    return "''";
            }
        }

        void modifyColumn(ConfigTableColumnDef columnDef)
        {
            columnDef.Validate(true);

            if (columnDef.IsRenamed)
            {
                // The field is renamed in place, and in the language table too for ListDetail
                // columns. Catalog property references are then moved from OriginalName to the new
                // Name.
                _daoCn.RenameTableField(_table, columnDef);
                if (_isListWithLocalizations
                    && columnDef.SpecialColumn == SpecialColumnFlags.ListDetail)
                {
                    _daoCn.RenameTableField(_listLang, columnDef);
                }

                _daoCn.ExecuteNonQuery(MdbSqlGenerator.GetSQL_UpdateCatPropTableColumnRefName(
                    _table.PublishSetIdent.PublishSetId,
                    _table.TableType.ToString(),
                    _table.Id,
                    columnDef.OriginalName,
                    columnDef.Name));

                // Rebuild views
                _viewRebuilder.ColumnChanges.ColumnRenamed(columnDef);

                // Rebuild indexes
                if (columnDef.IsIndex && !columnDef.IsIndexChanged)
                {
                    // A column whose index flag also changed is handled below by append or remove,
                    // so it is not renamed in the index list here.
                    _indexRebuilder.IndexChanges.ColumnRenamed(columnDef);
                }
            }
            if (columnDef.IsTypeChanged)
            {
                // The field definition changes first; getAfterConversion then returns an UPDATE
                // that rewrites the stored values, or an empty string when none is needed.
                _daoCn.UpdateTableFieldDef(_table, columnDef);

                var sql = getAfterConversion(columnDef);
                if (!string.IsNullOrEmpty(sql))
                {
                    _daoCn.ExecuteNonQuery(sql);
                }
            }

            if (columnDef.IsIndexChanged)
            {
                // A column that becomes an index is appended to the end of the index list; one
                // that stops being an index is removed by Name, or by InitialName when Name is not
                // found.
                if (columnDef.IsIndex)
                {
                    _indexRebuilder.IndexChanges.ColumnAppended(columnDef);
                }
                else
                {
                    _indexRebuilder.IndexChanges.ColumnRemoved(columnDef);
                }
            }
        }

        /// <summary>
        /// Only a change to Text with format MMDDYYYY_HHMMSS produces SQL; every other combination
        /// returns an empty string.
        /// </summary>
        string getAfterConversion(ConfigTableColumnDef modifiedColumn)
        {
            var newConvFormat = modifiedColumn.DataTypeConversionFormat;

            if (modifiedColumn.DataType == ConfigDataType.Text)
            {
                StringBuilder strCmd = new StringBuilder();
                if (modifiedColumn.DataTypeConversionFormat == DataTypeConversionFormat.MMDDYYYY_HHMMSS)
                {
                    strCmd.Append(string.Format(Convert_MMDDYY_HHMMSS_Statement, 
                        _table.InternalTableName, 
                        modifiedColumn.Name));
                }
                return strCmd.ToString();
            }

            return string.Empty;
        }

        void deleteColumn(ConfigTableColumnDef columnDef)
        {
            // The field is removed first, then catalog properties that referred to OriginalName
            // are set to null.
            _daoCn.DeleteTableField(_table, columnDef);
            _daoCn.ExecuteNonQuery(MdbSqlGenerator.GetSQL_UpdateCatPropTableColumnRefToNull(
                _table.PublishSetIdent.PublishSetId,
                _table.TableType.ToString(),
                _table.Id, 
                columnDef.OriginalName));

            if (_isListWithLocalizations)
            {
                // ListVisual columns are tried here too, although addColumn mirrors only
                // ListDetail ones, so a field missing from the language table is expected and its
                // exception is swallowed; any other exception propagates.
                if (columnDef.SpecialColumn == SpecialColumnFlags.ListDetail
                    || columnDef.SpecialColumn == SpecialColumnFlags.ListVisual)
                {
                    try
                    {
                        _daoCn.DeleteTableField(_listLang, columnDef);
                    }
                    catch (MdbFieldNotFoundException)
                    {
                        // Ignore
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

            // Removal from the trackers only affects what Dispose recreates; the view and index
            // were already dropped in the constructor.
            _viewRebuilder.ColumnChanges.ColumnRemoved(columnDef);

            if (columnDef.IsIndex)
            {
                _indexRebuilder.IndexChanges.ColumnRemoved(columnDef);
            }
        }

        List<string> getIndexColNames()
        {
            return _daoCn.GetIndexFieldNames(_table);
        }

        void dropIndex()
        {
            _daoCn.DropIndex(_table);
        }

        void createIndex(List<string> indexCols)
        {
            _daoCn.CreateIndex(_table, indexCols);
        }

        List<string> getViewColNames()
        {
            return _daoCn.GetViewFieldNames(_table);
        }

        /// <summary>
        /// Holds the index column list as it was when the updater was built and as the edits change
        /// it; derived classes decide when the index is dropped and recreated.
        /// </summary>
        private abstract class IndexRebuilderBase : IDisposable
        {
            readonly MdbTableSchemaUpdater _schemaUpdater;
            public ColumnListChangeTracker IndexChanges { get; private set; }

            protected IndexRebuilderBase(MdbTableSchemaUpdater schemaUpdater)
            {
                _schemaUpdater = schemaUpdater;

                // Read in the base constructor, so the list is captured before a derived
                // constructor can drop the index.
                var indexColNames = _schemaUpdater.getIndexColNames();
                IndexChanges = new ColumnListChangeTracker(indexColNames);
            }

            protected void DropIndex()
            {
                // Drops the index only when the table had index columns at construction.
                if (IndexChanges.GetInitialColumnList().Count > 0)
                {
                    _schemaUpdater.dropIndex();
                }
            }

            protected void CreateIndex()
            {
                var indexCols = IndexChanges.GetCurrentColumnList();
                // If every index column was removed, no index is recreated.
                if (indexCols.Count > 0)
                {
                    _schemaUpdater.createIndex(indexCols);
                }
            }

            public abstract void Dispose();
        }

        private sealed class IndexRebuilder_DropFirst : IndexRebuilderBase
        {
            public IndexRebuilder_DropFirst(MdbTableSchemaUpdater schemaUpdater) : base(schemaUpdater)
            {
                this.DropIndex();
            }

            public override void Dispose()
            {
                this.CreateIndex();
            }
        }

        /// <summary>
        /// Leaves the index in place during edits. On Dispose it drops and recreates the index only
        /// when the tracked list differs from the initial one in length, order or ordinal name
        /// comparison.
        /// </summary>
        private sealed class IndexRebuilder_Delayed : IndexRebuilderBase
        {
            public IndexRebuilder_Delayed(MdbTableSchemaUpdater schemaUpdater) : base(schemaUpdater)
            {
            }

            public override void Dispose()
            {
                if (IndexChanges.IsChanged)
                {
                    DropIndex();
                    CreateIndex();
                }
            }
        }

        /// <summary>
        /// Drops the table's main view when built and recreates it on Dispose from the tracked
        /// column list.
        /// </summary>
        private class ViewRebuilder : IDisposable
        {
            protected readonly MdbTableSchemaUpdater _schemaUpdater;

            public ColumnListChangeTracker ColumnChanges { get; private set; }

            public ViewRebuilder(MdbTableSchemaUpdater schemaUpdater, List<string> initialViewColumns)
            {
                _schemaUpdater = schemaUpdater;
                ColumnChanges = new ColumnListChangeTracker(initialViewColumns);

                dropView();
            }

            public void Dispose()
            {
                this.Rebuild();
            }

            protected virtual void Rebuild()
            {
                rebuildView();
            }

            private void dropView()
            {
                //remove main view
                _schemaUpdater._daoCn.DeleteView(_schemaUpdater._table);
            }

            private void rebuildView()
            {
                var viewCols = ColumnChanges.GetCurrentColumnList();
                _schemaUpdater._daoCn.CreateView(_schemaUpdater._table, viewCols);
            }
        }

        private sealed class ViewRebuilderWithListLang : ViewRebuilder
        {
            readonly ConfigListLang _listLang;
            public ViewRebuilderWithListLang(MdbTableSchemaUpdater schemaUpdater, List<string> initialViewColumns)
                : base(schemaUpdater, initialViewColumns)
            {
                // The base constructor has already deleted the main view when this runs; the
                // language table is looked up only for lists with localizations.
                _listLang = _schemaUpdater._isListWithLocalizations ? ((ConfigList)_schemaUpdater._table).GetLangTable() : null;
                dropListLangViews();
            }

            protected override void Rebuild()
            {
                base.Rebuild();
                rebuildListLangViews();
            }

            private void dropListLangViews()
            {
                //remove cross tab views and the main view if there are any
                if (_listLang != null)
                {
                    // Cross-tab views are deleted before the language view itself.
                    _schemaUpdater._daoCn.DeleteListLangCrossTabViews(_listLang);
                    _schemaUpdater._daoCn.DeleteView(_listLang);
                }
            }
            private void rebuildListLangViews()
            {
                if (_listLang != null)
                {
                    // Example: detail columns Name, Descr and Price, where Price carries the
                    // ListValue flag, give the view columns [_ID_, LangID, Name, Descr].
                    List<string> viewColNames = new List<string>() { "_ID_", "LangID" };
                    // Without column definitions passed in there is no value column to leave
                    // out; the detail columns never include it.
                    string valueColumnName = _schemaUpdater._newColumnDefs?
                        .Where(c => c.SpecialColumn.HasFlag(SpecialColumnFlags.ListValue))
                        .Select(n => n.Name).FirstOrDefault();

                    var detailColumns = _listLang.BaseList.GetDetailColumns().ToArray();
                    viewColNames.AddRange(detailColumns.Where(columnDef => columnDef.Name != valueColumnName).Select(columnDef => columnDef.Name));
                    _schemaUpdater._daoCn.CreateView(_listLang, viewColNames);
                }
            }
        }

        /// <summary>
        /// For lookup tables, brings the stored lookup usages in line with the index columns once
        /// all edits are done.
        /// </summary>
        private sealed class LookupUsageUpdater : IDisposable
        {
            readonly MdbTableSchemaUpdater _schemaUpdater;
            readonly List<LookupUsage> _lookupUsages;

            public ColumnListChangeTracker ColumnChanges { get; private set; }

            public LookupUsageUpdater(MdbTableSchemaUpdater schemaUpdater, List<string> initialViewColumns, List<LookupUsage> lookupUsages)
            {
                _schemaUpdater = schemaUpdater;
                _lookupUsages = lookupUsages;
                ColumnChanges = new ColumnListChangeTracker(initialViewColumns);
            }

            public void Dispose()
            {
                updateUsages();
            }

            private void updateUsages()
            {
                // Nothing is done for tables that are not lookups, or when there are no column
                // definitions or no usages.
                if (!(_schemaUpdater._table is ConfigLookup)
                    || _schemaUpdater._newColumnDefs == null
                    || _lookupUsages == null || _lookupUsages.Count == 0)
                {
                    return;
                }

                // Remove the indexes that are deleted/changed
                foreach (var columnDef in _schemaUpdater._newColumnDefs.Where(c => (c.IsIndex && c.IsMarkedForDeletion) || (!c.IsIndex && c.IsIndexChanged)))
                {
                    _schemaUpdater._daoCn.RemoveLookupUsage(_lookupUsages, columnDef.Name);
                }

                // colIndex is a 1-based position that counts each definition passing the filter,
                // in the order of _newColumnDefs. Example: A (existing index, unchanged) followed
                // by B (new index) gives UpdateLookupUsage for A with 1 and AddLookupUsage for B
                // with 2.
                int colIndex = 0;
                foreach (var columnDef in _schemaUpdater._newColumnDefs.Where(c => !c.IsMarkedForDeletion && (c.IsIndex || c.IsIndexChanged)))
                {
                    colIndex++;
                    if (columnDef.IsNew || (columnDef.IsIndex && columnDef.IsIndexChanged))
                    {
                        _schemaUpdater._daoCn.AddLookupUsage(_lookupUsages, columnDef.Name, colIndex);
                    }
                    else if (!columnDef.IsIndexChanged)
                    {
                        _schemaUpdater._daoCn.UpdateLookupUsage(_lookupUsages, columnDef, colIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs the column list read at the start with a working copy that the edits change; the
        /// initial list is never modified.
        /// </summary>
        private sealed class ColumnListChangeTracker
        {
            readonly List<string> _initialColumns;
            readonly List<string> _currentColumns;

            public List<string> GetInitialColumnList() { return _initialColumns; }
            public List<string> GetCurrentColumnList() { return _currentColumns; }
            /// <summary>
            /// True when the two lists differ in length, in order or in any name under ordinal
            /// comparison.
            /// </summary>
            public bool IsChanged { get { return !_initialColumns.SequenceEqual(_currentColumns, StringComparer.Ordinal); } }

            public ColumnListChangeTracker(List<string> initialColumns)
            {
                if (initialColumns == null)
                {
                    throw new ArgumentNullException(nameof(initialColumns));
                }
                _initialColumns = initialColumns;
                _currentColumns = new List<string>(initialColumns);
            }

            public void ColumnRemoved(ConfigTableColumnDef updatedColumnDef)
            {
                // Only the first matching name is removed, falling back to InitialName when the
                // current name is absent; an absent name is ignored.
                if (!_currentColumns.Remove(updatedColumnDef.Name))
                {
                    _currentColumns.Remove(updatedColumnDef.InitialName);
                }
            }

            public void ColumnAppended(ConfigTableColumnDef updatedColumnDef)
            {
                _currentColumns.Add(updatedColumnDef.Name);
            }

            public void ColumnRenamed(ConfigTableColumnDef updatedColumnDef)
            {
                // The new name keeps the old position; if InitialName is absent, nothing changes.
                int ix = _currentColumns.IndexOf(updatedColumnDef.InitialName);
                if (ix >= 0)
                {
                    _currentColumns.RemoveAt(ix);
                    _currentColumns.Insert(ix, updatedColumnDef.Name);
                }
            }

            public void ColumnOrderChanged(IEnumerable<string> newColumnOrder)
            {
                // The previous working list is discarded entirely, including columns appended
                // earlier.
                _currentColumns.Clear();
                _currentColumns.AddRange(newColumnOrder);
            }
        }
    }
}
