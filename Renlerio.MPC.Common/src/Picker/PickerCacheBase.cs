/*
 * Abstract base for a paged picker data cache: the constructor seeds the record total from an
 * optional saved state, subclasses supply loading, filtering and row retrieval, and the base
 * derives the page count and builds client column descriptors. Columns and PageSize read straight
 * through State, so they need the constructor to have received a state. With a null state only
 * TotalRecordCount is set, to Unknown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace Renlerio.MPC.Common.Picker
{
    public abstract class PickerCacheBase : IDisposable
    {
        /// <summary>
        /// Sentinel for a record or page count that has not been determined yet.
        /// </summary>
        public const int Unknown = -1;

        private bool _disposed = false;

        protected PickerCacheBase(PickerCacheState state)
        {
            if (state != null)
            {
                State = state;
                // A saved state whose maximum is not flagged as known still starts the total at
                // Unknown.
                TotalRecordCount = state.IsMaxRecordCountKnown ? state.MaxRecordCount : Unknown;
            }
            else
            {
                TotalRecordCount = Unknown;
            }
        }

        ~PickerCacheBase()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The base owns no resources, so this flag only guards against repeated disposal;
                // subclasses override this to release their own.
                _disposed = true;
            }
        }

        protected bool Initialized { get; set; }

        public PickerCacheState State { get; protected set; }
        public PickerColumnSet Columns { get { return State.Columns; } }
        public int PageSize { get { return State.PageSize; } }
        public int TotalRecordCount { get; protected set; }
        public int TotalPageCount
        {
            get
            {
                // Whole pages plus one for any remainder: 25 records at page size 10 give 2 + 1 =
                // 3 pages, and 20 give 2. A page size of 1 or less adds no partial page, and an
                // Unknown total stays Unknown.
                return (TotalRecordCount != PickerCacheBase.Unknown ? (TotalRecordCount / PageSize) + (PageSize <= 1 || ((TotalRecordCount % PageSize) <= 0) ? 0 : 1) : PickerCacheBase.Unknown);
            }
        }

        public abstract bool Init(string source, PickerConfigSettings settings, IDictionary<String, String> args = null);
        public abstract void UpdateState(String[] activeFilters, String quickFilter, PickerSort[] newSort, bool exactMatch, bool forceRequery);
        public abstract int MaxKnownPageIndex { get; }
        public abstract PickerClientRow[] GetRowsForClient(int pageIndex);
        public abstract int GetRowCount(int pageIndex);
        public abstract String InitialValue { get; }

        public PickerClientColumn[] GetColumnsForClient()
        {
            // Each column is stored at its FinalSortOrder index, so those orders must fall within
            // 0..Count-1; any slot no column fills stays null.
            PickerClientColumn[] clientColumns = new PickerClientColumn[Columns.Count];

            foreach (PickerColumn pickerColumn in Columns.EnumColumns().OrderBy(c => c.FinalSortOrder))
            {
                PickerColumnDisplaySettings displaySettings = pickerColumn.DisplaySettings;
                // The display name is HTML-encoded for the client. Width and visibility fall back
                // to the underlying column info when the display settings leave them unset.
                var newClientColumn = new PickerClientColumn
                {
                    InternalName = displaySettings.InternalName,
                    Text = HttpUtility.HtmlEncode(displaySettings.DisplayName),
                    DataType = displaySettings.DisplayDataType,
                    Width = (!string.IsNullOrEmpty(displaySettings.DisplayWidth) ? displaySettings.DisplayWidth : (pickerColumn.ColumnInfo.Width?.ToString())),
                    WordWrap = displaySettings.WordWrap,
                    Filter = displaySettings.ColumnFilter,
                    Alignment = displaySettings.Alignment,
                    IsVisible = displaySettings.IsVisible ?? !pickerColumn.ColumnInfo.IsHidden,
                    IsVisual = displaySettings.IsVisual,
                    FilterList = pickerColumn.ColumnInfo.FilterList,
                    FilterListDefn = pickerColumn.ColumnInfo.FilterListDefn,
                    DisplayIndex = displaySettings.DisplayIndex,
                    IsIdColumn = pickerColumn.IsIdColumn,
                    RuntimeFilterListId = pickerColumn.ColumnInfo.RuntimeFilterListId
                };

                clientColumns[pickerColumn.FinalSortOrder] = newClientColumn;
            }

            return clientColumns;
        }

        public abstract PickerClientCategory[] GetCategoriesForClient(IEnumerable<PickerClientRow> pageRows);

        /// <summary>
        /// Defaults to the first column; subclasses override when the key or value sits elsewhere.
        /// </summary>
        public virtual int KeyColumnIndex
        {
            get { return 0; }
        }

        public virtual int ValueColumnIndex
        {
            get { return 0; }
        }
    }
}
