/*
 * Loads a picker list's contents once and drops entries already chosen in the runtime categories.
 * It then builds a DataTable on demand, which GetDataView wraps in a PickerStateDataView. The
 * constructor fills Values for a single-column list, or fills ValuesWithDetails for a multi-column
 * list and takes Values from each row's first cell. getDataTable reads the quick filter, column
 * filters, match behavior and sort list from the shared PickerCacheState, filters and orders the
 * rows, and numbers them in a leading RowIndex column. Any exception along that path is logged,
 * and an empty table is used instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Picker
{
    internal sealed class ListPickerListData : IPickerStateData
    {
        /// <summary>
        /// Shared picker state that supplies columns, filters, the sort list and the parameters;
        /// its StateData is read back as a ListPickerListData when the value index is built.
        /// </summary>
        private readonly PickerCacheState _state;
        private Dictionary<string, int> _valueIndex;

        public ListPickerListData( PickerCacheState state, ListPickerParameters parameters )
        {
            _state = state;
            // Headers follow the state's column enumeration order, and getDataTable adds one
            // DataColumn per header after RowIndex, so each row is laid out against these names.
            Headers = _state.Columns.EnumColumns().Select( c => c.ColumnInfo.Name ).ToArray();

            // When ReadListContents returns null, both arrays stay null, IsMultiColumn is false,
            // and getDataTable returns a table with headers but no rows.
            var src = StateManagement.ListInfo.ReadListContents( parameters.ListIdForHtml, parameters.ListIdForHtmlWithDep, parameters.RuntimeCacheItems );
            if( src != null )
            {
                // A string[] is a single-column list; any other non-null result is cast to
                // string[][], one array per row.
                if( src is string[] values )
                    Values = excludeSelections( values, parameters.RuntimeCategories );
                else
                {
                    // multi-column data
                    ValuesWithDetails = excludeSelections( (string[][]) src, parameters.RuntimeCategories );
                    Values = ValuesWithDetails.Select( row => row[0] ).ToArray();       // 'Values' is the lookup key
                }
            }
        }

        public string[] Headers { get; }
        public string[] Values { get; }
        /// <summary>
        /// Built on the first read and then reused; a value that appears twice in the list makes
        /// Dictionary.Add throw.
        /// </summary>
        public Dictionary<string,int> ValueIndex { get => _valueIndex ?? (_valueIndex = createValueIndex()); }

        private Dictionary<string, int> createValueIndex()
        {
            var dict = new Dictionary<string, int>();
            // Values come from the ListPickerListData held in the state's StateData, and the cast
            // throws if StateData holds some other kind of object.
            var values = ( (ListPickerListData) _state.StateData ).Values;
            for( var i = 0; i < values.Length; i++ )
            {
                // The position is the value's place in the loaded list after exclusions; for
                // example, Values [B, A, C] gives B→0, A→1, C→2.
                dict.Add( values[i], i );
            }
            return dict;
        }
        // lazy-loaded Dictionary<string, int>, keys = list values, values = ordinal position in list
        // used for fast ordinal access when sorting by "$SeqNo" in getDataTable()

        public string[][] ValuesWithDetails { get; }
        /// <summary>
        /// True only when the source was multi-column, so a null or single-column source takes the
        /// single-value path in getDataTable.
        /// </summary>
        public bool IsMultiColumn { get => ValuesWithDetails != null; }

        public PickerStateDataView GetDataView()
        {
            DataTable dataTable;
            try
            {
                // Exceptions from filtering, sorting or adding rows end up here; the view is then
                // built over an empty table, which PickerStateDataView reports as having no data.
                dataTable = getDataTable();
            }
            catch( Exception ex )
            {
                Log.WriteException( ex, $"An error occurred creating the List Picker data view for list [{ ( (ListPickerParameters) _state.PickerParameters ).ListDisplayName }]." );
                dataTable = new DataTable();
            }

            return new PickerStateDataView( dataTable );
        }

        private DataTable getDataTable()
        {
            var dt = new DataTable();
            // Column 0 holds each row's sequence number after filtering and sorting;
            // PickerStateDataView pages on this column and reads list values from column 1.
            dt.Columns.Add( "RowIndex", typeof( int ) );
            dt.Columns.AddRange( Headers.Select( h => new DataColumn( h ) ).ToArray() );
            // ListId is passed to ListPickerUtil each time a column filter is built.
            var listName = ( (ListPickerParameters) _state.PickerParameters ).ListId;

            var index = 0;
            if( IsMultiColumn )
            {
                // indexed array with values
                IList<string[]> theList = ValuesWithDetails;
                // The quick filter applies unless the item is "All" or the column index is
                // negative; it keeps rows whose cell starts with the item, ignoring case under the
                // current UI culture, and it drops empty cells.
                if( _state.QuickFilterColumnIndex >= 0 && _state.QuickFilterItem != "All" )
                {
                    theList = theList.Where( r => !string.IsNullOrEmpty( r[_state.QuickFilterColumnIndex] ) && r[_state.QuickFilterColumnIndex].StartsWith( _state.QuickFilterItem, true, System.Globalization.CultureInfo.CurrentUICulture ) ).ToList();
                }

                // And mode narrows the list once per filtered column, so a row survives only if it
                // passes every column filter.
                if (_state.ActiveFilterMatchBehavior == MatchBehavior.And)
                {
                    foreach (var col in _state.Columns.EnumColumns())
                    {
                        var filter = col.DisplaySettings.ColumnFilter;
                        // DisplaySettings.ColumnIndex is treated as one-based here; subtracting 1
                        // gives the position in the row array, so a value of 1 maps to cell 0.
                        var colIdx = col.DisplaySettings.ColumnIndex - 1;
                        if( !string.IsNullOrEmpty( filter ) )
                        {
                            var listFilter = ListPickerUtil.GetColumnListFilter( listName, col, filter, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle );
                            // ToList materializes each step, so the next column's filter runs on
                            // the list that is already narrowed.
                            theList = theList.Where( r => listFilter.Accept( r[colIdx] ) ).ToList();
                        }
                    }
                }
                else
                {
                    // In Or mode, each column filter runs separately against one snapshot of the
                    // quick-filtered rows.
                    var sourceList = theList.ToList();
                    var filteredLists = new List<IEnumerable<string[]>>();
                    foreach( var col in _state.Columns.EnumColumns() )
                    {
                        var filter = col.DisplaySettings.ColumnFilter;
                        var colIdx = col.DisplaySettings.ColumnIndex - 1;
                        if( !string.IsNullOrEmpty( filter ) )
                        {
                            var listFilter = ListPickerUtil.GetColumnListFilter( listName, col, filter, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle );
                            filteredLists.Add( sourceList.Where( r => listFilter.Accept( r[colIdx] ) ) );
                        }
                    }
                    if (filteredLists.Count > 0)
                    {
                        // A row that matches several filters appears once per match after
                        // concatenation. Distinct compares row arrays by reference, which
                        // collapses those repeats because each one is the same array instance.
                        // When no filter is set, the quick-filtered list is kept as is.
                        theList = filteredLists.ConcatAll().Distinct().ToList();
                    }
                }

                // Only the first sort entry can use "$SeqNo"; later entries always sort by column
                // value. An empty sort list makes First throw, and GetDataView turns that into an
                // empty table.
                var firstSort = _state.Sort.First();
                System.Linq.IOrderedEnumerable<string[]> orderedList;
                if (firstSort.ColumnName == "$SeqNo")
                {
                    Debug.Assert(_state.PickerParameters is ListPickerParameters lp && lp.RuntimeCategories.FirstOrDefault() != null);
                    // Rows are ordered by their position in the loaded list, looked up by first
                    // cell; a key missing from the index maps to -1, so the row sorts before all
                    // others in ascending order.
                    var valueIndex = ((ListPickerListData)_state.StateData).ValueIndex;
                    orderedList = firstSort.Order == PickerSort.SortOrder.Ascending ?
                        theList.OrderBy(r => valueIndex.TryGetValue(r[0], out var pos) ? pos : -1) :
                        theList.OrderByDescending(r => valueIndex.TryGetValue(r[0], out var pos) ? pos : -1);
                }
                else
                {
                    // Sort keys pass through typedSortValue, so date and numeric columns compare
                    // as DateTime or double instead of as text.
                    orderedList = firstSort.Order == PickerSort.SortOrder.Ascending ?
                    theList.OrderBy(r => typedSortValue(_state.PickerParameters.ColumnInformation[firstSort.ColumnIndex], r[firstSort.ColumnIndex])) :
                    theList.OrderByDescending(r => typedSortValue(_state.PickerParameters.ColumnInformation[firstSort.ColumnIndex], r[firstSort.ColumnIndex]));
                }

                foreach( var sort in _state.Sort.Skip( 1 ) )
                {
                    // Each further entry adds a ThenBy on its own column and direction, so the
                    // order of the sort list sets the tie-breaking priority.
                    var currSort = sort;
                    orderedList = currSort.Order == PickerSort.SortOrder.Ascending ?
                        orderedList.ThenBy( r => typedSortValue( _state.PickerParameters.ColumnInformation[currSort.ColumnIndex], r[currSort.ColumnIndex] ) ) :
                        orderedList.ThenByDescending( r => typedSortValue( _state.PickerParameters.ColumnInformation[currSort.ColumnIndex], r[currSort.ColumnIndex] ) );
                }

                foreach( var row in orderedList )
                {
                    // Each DataRow holds the running index in cell 0, followed by the row's cells
                    // shifted one place right; for example, ["A1","Alpha"] at index 3 becomes
                    // [3,"A1","Alpha"].
                    var o = new object[row.Length + 1];
                    o[0] = index++;
                    Array.Copy( row, 0, o, 1, row.Length );
                    dt.Rows.Add( o );
                }
            }
            else
            {
                // list of single value
                IEnumerable<string> theList = Values;
                if( theList != null )
                {
                    // Only a quick filter on column 0 applies, since a single-value list has one
                    // column.
                    if( _state.QuickFilterColumnIndex == 0 && _state.QuickFilterItem != "All" )
                    {
                        theList = theList.Where( r => !string.IsNullOrEmpty( r ) && r.StartsWith( _state.QuickFilterItem, true, System.Globalization.CultureInfo.CurrentUICulture ) );
                    }
                    foreach( var col in _state.Columns.EnumColumns() )
                    {
                        var filter = col.DisplaySettings.ColumnFilter;
                        var colIdx = col.DisplaySettings.ColumnIndex - 1;
                        // Likewise, only a filter on the first displayed column (ColumnIndex 1)
                        // can apply here.
                        if( !string.IsNullOrEmpty( filter ) && colIdx == 0 )
                        {
                            var listFilter = ListPickerUtil.GetColumnListFilter( listName, col, filter, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle );
                            theList = theList.Where( listFilter.Accept );
                        }
                    }
                    var firstSort = _state.Sort.First();
                    // Values compare as plain strings with the default comparer; this path has no
                    // typed sort and no "$SeqNo" handling.
                    var orderedList = firstSort.Order == PickerSort.SortOrder.Ascending ?
                        theList.OrderBy( r => r ) :
                        theList.OrderByDescending( r => r );

                    // sort by first element in column

                    foreach( var row in orderedList )
                        dt.Rows.Add( new object[] { index++, row } );
                }
            }

            return dt;
        }

        private object typedSortValue( PickerColumnInfo pickerColumnInfo, string value )
        {
            // A value that fails to parse yields the default DateTime or 0, so unparseable cells
            // sort with the earliest dates or with zero.
            if( pickerColumnInfo.IsDateTime )
            {
                DateTime.TryParse( value, out var dateTimeValue );
                return dateTimeValue;
            }
            else if( pickerColumnInfo.IsNumeric )
            {
                double.TryParse( value, out var numericValue );
                return numericValue;
            }

            return value;
        }

        /// <summary>
        /// With no categories, the same array is returned. Otherwise any value equal to the Id of a
        /// selection in any category is dropped; for example, ["A","B","C"] with a selected Id "B"
        /// gives ["A","C"].
        /// </summary>
        private string[] excludeSelections( string[] source, IList<UserCategory> categories )
        {
            if( categories.Count == 0 )
                return source;

            var selections = categories.SelectMany( x => x.EnumSelections() );
            return source.Where( item => selections.All( x => x.Id != item ) ).ToArray();
        }

        /// <summary>
        /// Applies the same rule as the single-column form, matching each row by its first cell.
        /// </summary>
        private string[][] excludeSelections( string[][] source, IList<UserCategory> categories )
        {
            if( categories.Count == 0 )
                return source;

            var selections = categories.SelectMany( x => x.EnumSelections() );
            return source.Where( item => selections.All( x => x.Id != item[0] ) ).ToArray();
        }
    }
}
