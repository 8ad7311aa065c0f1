using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    /// <summary>
    /// Provides a facility to render additional information in the standard form dialog. There are two classes
    /// that extend this class. MsgDetailsGrid supplies a data source for a grid or table. MsgDetailsCustom supplies
    /// a callback that returns a Form object.
    /// </summary>
    public abstract class MsgDetailsBase
    {

        /// <summary>
        /// Gets or sets the title of the details window.
		/// </summary>
        public string DialogTitle { get; set; }
        
    }

    /// <summary>
    /// Provides a data source for a grid or table in the details window. The data can be given as columns and
    /// rows, a DataSet, a DataReader or a DataTable, or through a callback function passed to the constructor that
    /// returns the data source when it is requested.
    ///
    /// No attempt will be made to handle exceptions thrown by the callback. You should check for exceptions on your
    /// end in order to avoid breaking the containing form dialog.
    /// </summary>
    public class MsgDetailsGrid : MsgDetailsBase
    {

        /// <summary>
        /// These fields are set only by the column/row constructors. The DataSet, reader, table and
        /// callback constructors leave them null.
        /// </summary>
        readonly object[] _columns;
        readonly object[][] _rows;

        private readonly Func<object> _callback;

        /// <summary>
        /// This field is null only when the callback constructor is used. In that case
        /// GetDataSource ignores it.
        /// </summary>
        private DataTable _dataTable;

        /// <summary>
        /// Initializes and assigns the specified rows and columns to the data source we will eventually use to
        /// populate the grid or table control.
        /// </summary>
        public MsgDetailsGrid(object[] columns, IEnumerable<object[]> rows)
        {
            _columns = columns;
            // The rows are copied into an array here, so the caller's enumerable is enumerated
            // only once. These rows are not checked for a rectangular shape.
            _rows = rows.ToArray();

            //create new datatable with columns and rows

            populateDataTable();

        }

        /// <summary>
        /// Initializes and assigns the specified rows and columns to the data source we will eventually use to
        /// populate the grid or table control. Ensure the array is rectangular before calling this overloaded method.
        /// </summary>
        public MsgDetailsGrid(object[] columns, object[][] rows)
        {

            // Validation runs before any field is assigned, so a jagged input throws without
            // building a partial table.
            validateJaggedArray(rows);

            _columns = columns;
            _rows = rows;

            //create new datatable with columns and rows 

            populateDataTable();

        }

        /// <summary>
        /// Initializes and assigns the specified rows and columns to the data source we will eventually use to
        /// populate the grid or table control.
        /// </summary>
        public MsgDetailsGrid(object[] columns, object[,] rows)
        {

            _columns = columns;
            _rows = rows.ToJaggedArray();

            //create new datatable with columns and rows

            populateDataTable();

        }

        /// <summary>
        /// Initializes and assigns the specified data table to the data source we will eventually use to
        /// populate the grid or table control. Pass a valid data table name to the second parameter, if there is more
        /// than one data table.
        /// </summary>
        public MsgDetailsGrid(DataSet dataSet, string tableName = "")
        {
            // With an empty name the first table is used, which throws if the set has no tables.
            _dataTable = string.IsNullOrEmpty(tableName) ? dataSet.Tables[0] : dataSet.Tables[tableName];
        }

        /// <summary>
        /// Initializes and assigns the specified data table to the data source we will eventually use to
        /// populate the grid or table control.
        /// </summary>
        public MsgDetailsGrid(IDataReader dataReader)
        {
            _dataTable = new DataTable();
            // Load consumes the reader, so the caller's reader is read to its end here and cannot
            // be read again afterwards.
            _dataTable.Load(dataReader);
        }

        /// <summary>
        /// Initializes and assigns the specified callback function to a private variable. This function will be
        /// called whenever the data source is requested.
        /// </summary>
        public MsgDetailsGrid(Func<object> fnGetDataTable)
        {
            _callback = fnGetDataTable;
        }

        /// <summary>
        /// Initializes and assigns the specified data table to the data source we will eventually use to
        /// populate the grid or table control.
        /// </summary>
        public MsgDetailsGrid(DataTable dataTable)
        {
            _dataTable = dataTable;
        }

        /// <summary>
        /// Returns the data table object that will ultimately be assigned to the data source. This method ensures the
        /// data source always refers to the latest object - even when using the callback technique through
        ///  MsgDetailsGrid(Func{object} fnGetDataTable).
        /// </summary>
        internal object GetDataSource()
        {
            // The callback runs on every call, so each request may return a different object.
            // Exceptions thrown by the callback pass straight through to the caller.
            return _callback is null ? _dataTable : _callback();
        }

        private void populateDataTable() {

            _dataTable = new DataTable();

            // Each column entry is cast to string by the foreach, so a non-string column value
            // throws InvalidCastException.
            foreach (string column in _columns)
            {
                _dataTable.Columns.Add(column);
            }

            foreach (object[] data in _rows)
            {
                DataRow row = _dataTable.Rows.Add();

                // The loop indexes columns by the row's length. A row longer than the column list
                // throws IndexOutOfRangeException, and a shorter row leaves its remaining cells
                // empty.
                for (int i = 0; i < data.Length; i++)
                {
                    row[_columns[i].ToString()] = data[i];
                }

            }

        }

        private static void validateJaggedArray(object[][] array) {

            try
            {
                // Grouping by row length yields exactly one group only when every row has the same
                // length. Single throws for zero groups, which includes an empty array, and for
                // several groups. A null row throws NullReferenceException, which is not wrapped
                // here.
                int columnCount = array.GroupBy(row => row.Length).Single().Key;
            }
            catch (InvalidOperationException ex)
            {
                throw new InvalidOperationException("The given jagged array is not rectangular.", ex);
            }

        }

    }

    /// <summary>
    /// Provides a facility to render and display a custom form using the callback technique. This class lets you
    /// pass a function to the constructor that returns a populated form. Since you are passing a function to
    /// generate your child form, you must check for exceptions within your callback function.
    /// </summary>
    public class MsgDetailsCustom : MsgDetailsBase
    {
        /// <summary>
        /// The callback is only stored here. Any exceptions it throws are left to the caller's
        /// code.
        /// </summary>
        internal Func<System.Windows.Forms.Form> FnGetDialog { get; }

        /// <summary>
        /// Initializes and assigns the specified callback function to an internal property.
        /// </summary>
        public MsgDetailsCustom(Func<System.Windows.Forms.Form> fnGetForm)
        {
            FnGetDialog = fnGetForm;
        }

    }
}
