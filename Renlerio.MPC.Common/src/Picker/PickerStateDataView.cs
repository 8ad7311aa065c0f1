/*
 * Wraps the DataTable built for a picker in a read-only DataView and pages through it by filtering
 * on the RowIndex column held in column 0. Row numbers passed to the indexer, GetListValue and
 * GetRowKey refer to rows of the view, so after FilterToPage they count from the start of the
 * current page. Tables with no rows, and the shared Empty instance, report no data: counts are 0
 * and lookups return null.
 */
using Renlerio.Common;
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace Renlerio.MPC.Common.Picker
{
    public sealed class PickerStateDataView
    {
        private readonly DataTable _data;
        private readonly DataView _view;
        private readonly int _listValueColumnIndex;
        private readonly bool _isEmpty;

        /// <summary>
        /// Used only for the Empty singleton; _isEmpty forces hasData to false regardless of the
        /// other fields.
        /// </summary>
        private PickerStateDataView()
        {
            _data = null;
            _view = null;
            _listValueColumnIndex = -1;
            _isEmpty = true;
        }
        public PickerStateDataView( DataTable rowData )
        {
            _data = rowData;
            if( hasData )
            {
                _view = new DataView( _data )
                {
                    AllowDelete = false,
                    AllowNew = false,
                    AllowEdit = false
                };
                // Column 1 holds the first list cell, because column 0 is RowIndex.
                _listValueColumnIndex = 1;
            }
            else
            {
                _view = null;
                _listValueColumnIndex = -1;
            }
        }

        static readonly PickerStateDataView _empty = new PickerStateDataView();
        public static PickerStateDataView Empty
        {
            get { return _empty; }
        }

        [SuppressMessage( "Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "pageIndex*pageSize" )]      // overflow is bounded
        [SuppressMessage( "Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "pageIndex+1*pageSize-1" )]  // overflow is bounded
        private int getFirstRowIndex()
        {
            // The first row's RowIndex is the base for page bounds; tables built by
            // ListPickerListData start at 0.
            return hasData ? Convert.ToInt32( _data.Rows[0][0] ) : -1;
        }

        private bool hasData
        {
            get { return !_isEmpty && _data != null && _data.Rows.Count > 0; }
        }

        /// <summary>
        /// Clamps pageIndex to 0..(TotalRecordCount-1)/pageSize. With 25 rows, page size 10 and base 0,
        /// page 2 filters RowIndex 20 to 29, giving 5 rows. pageSize must not be 0, or the division
        /// throws.
        /// </summary>
        public void FilterToPage( int pageIndex, int pageSize )
        {
            if( !hasData )
                return;

            pageIndex = pageIndex.ToRange( 0, calcMaxPage( pageSize ) );
            var baseRow = getFirstRowIndex();

            var fromRow = baseRow + ( pageIndex * pageSize );
            var toRow = baseRow + ( pageIndex + 1 ) * pageSize - 1;

            _view.RowFilter = string.Format( "RowIndex >= {0} AND RowIndex <= {1}", fromRow, toRow );
        }

        [SuppressMessage( "Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "pageCount-1" )]
        private int calcMaxPage( int pageSize )
        {
            // Callers reach this only when hasData is true, so TotalRecordCount is at least 1 and
            // the result is never negative.
            return ( TotalRecordCount - 1 ) / pageSize;
        }

        public object this[int row, int col]
        {
            get { return hasData ? _view[row][col] : null; }
        }

        /// <summary>
        /// Counts only pages that hold rows: 20 rows at size 10 gives 2, 25 rows gives 3.
        /// </summary>
        public int PageCount( int pageSize )
        {
            return hasData ? calcMaxPage( pageSize ) + 1 : 0;
        }

        public int TotalRecordCount
        {
            get { return hasData ? _data.Rows.Count : 0; }
        }

        public int PageSize
        {
            // Counts the rows visible through the current RowFilter, not the requested page size;
            // the last page of 25 rows at size 10 reports 5.
            get { return hasData ? _view.Count : 0; }
        }

        public string GetListValue( int rowId )
        {
            return hasData ? (string) _view[rowId][_listValueColumnIndex] : null;
        }

        public string GetRowKey( int rowId, int keyColumnIndex )
        {
            string key = null;
            if( hasData )
            {
                var tmp = _view[rowId][keyColumnIndex];
                // A null cell comes back from a DataRowView as DBNull.Value, which passes this
                // check and converts to an empty string.
                if( tmp != null )
                    key = tmp.ToString();
            }

            return key;
        }
    }
}
