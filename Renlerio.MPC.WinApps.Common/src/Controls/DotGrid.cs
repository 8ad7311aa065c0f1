using System;

namespace Renlerio.MPC.WinApps.Common.Controls
{
    /// <summary>
    /// Carries the row and column ids of a grid event. Which of the two ids is null tells whether
    /// the event is about one cell, a whole row or a whole column.
    /// </summary>
    public class DotGridEventArgs : EventArgs
    {
        private readonly string _rowId;
        private readonly string _columnId;

        public DotGridEventArgs(string rowId, string columnId)
        {
            _rowId = rowId;
            _columnId = columnId;
        }

        public string RowId
        {
            get { return _rowId; }
        }

        public string ColumnId
        {
            get { return _columnId; }
        }

        /// <summary>
        /// A cell needs both ids set. If both ids are null, none of the three selection flags is
        /// true.
        /// </summary>
        public bool IsCellSelection
        {
            get { return _rowId != null && _columnId != null; }
        }

        public bool IsRowSelection
        {
            get { return _rowId != null && _columnId == null; }
        }

        public bool IsColumnSelection
        {
            get { return _rowId == null && _columnId != null; }
        }
    }

    public class DotGridCellChangedEventArgs : DotGridEventArgs
    {
        private readonly string _newValue;

        public DotGridCellChangedEventArgs(string rowId, string columnId, string newValue) : base(rowId, columnId)
        {
            _newValue = newValue;
        }

        public string NewValue
        {
            get { return _newValue; }
        }
    }

    /// <summary>
    /// Holds both the value a cell holds now and the value proposed for it. Cancel starts false and
    /// a handler can set it.
    /// </summary>
    public class DotGridCancelEventArgs : DotGridCellChangedEventArgs
    {
        private readonly string _currentValue;

        /// <summary>
        /// Mind the argument order: currentValue comes before newValue here, while the base
        /// constructor takes only newValue.
        /// </summary>
        public DotGridCancelEventArgs(string rowId, string columnId, string currentValue, string newValue) : base(rowId, columnId, newValue)
        {
            _currentValue = currentValue;
        }

        public bool Cancel { get; set; }

        public string CurrentValue
        {
            get { return _currentValue; }
        }
    }

    /// <summary>
    /// Keeps two separate id pairs: the base pair from rowId and columnId, and a clicked pair.
    /// Nothing here ties the two pairs together.
    /// </summary>
    public class DotGridClickedEventArgs : DotGridEventArgs
    {
        private readonly string _clickedRowId;
        private readonly string _clickedColumnId;

        public DotGridClickedEventArgs(string rowId, string columnId, string clickedRowId, string clickedColumnId)
            : base(rowId, columnId)
        {
            _clickedRowId = clickedRowId;
            _clickedColumnId = clickedColumnId;
        }

        public string ClickedRowId
        {
            get { return _clickedRowId; }
        }

        public string ClickedColumnId
        {
            get { return _clickedColumnId; }
        }

        /// <summary>
        /// This is true when only a column was hit, for example with a null clickedRowId and a
        /// non-null clickedColumnId.
        /// </summary>
        public bool IsColumnHeaderClick
        {
            get { return _clickedRowId == null && _clickedColumnId != null; }
        }
    }
}
