/*
 * Accepts values that lie between two bounds, both ends included. The constructor picks a mode
 * from the column's data type. Boolean columns are never valid. "Number" columns become numeric or
 * date-time ranges depending on IsDateTime, and every other type becomes a text range. Each
 * configure method sets the DataType that Accept switches on, parses both bounds and swaps them
 * when given in reverse, so the left bound never exceeds the right. A bound that fails to parse is
 * logged and leaves Valid false.
 */
using System;
using System.Globalization;
using static Renlerio.MPC.Common.StateManagement.UserState;

namespace Renlerio.MPC.Common.Picker
{
    internal class ListRangeFilter : ListFilter
    {
        /// <summary>
        /// Only the operand pair that matches DataType is filled and read. The other pairs keep
        /// their default values.
        /// </summary>
        private string _leftTextOperand;
        private string _rightTextOperand;
        private double _leftNumOperand;
        private double _rightNumOperand;
        private DateTime _leftDateOperand;
        private DateTime _rightDateOperand;
        private readonly PickerColumnInfo _columnInfo;
        private readonly CultureInfo _cultureInfo;
        private readonly PickerColumn _column;
        private readonly string _listId;

        public ListRangeFilter(string leftOperand, string rightOperand, PickerColumn column, string listId)
        {
            _columnInfo = column.ColumnInfo;
            var cultureInfo = PickerUtil.ParseCulture(column.OverrideFormat.Culture, column);
            _cultureInfo = cultureInfo ?? Util.GetPropertyFormattingCulture();
            _column = column;
            _listId = listId;

            switch (column.ColumnInfo.DataType)
            {
                // DataType is never set here, but Valid is false, so Accept returns before looking
                // at it.
                case "Boolean":
                    Valid = false; //ranges over booleans are not supported
                    break;
                case "Number":
                    if (column.ColumnInfo.IsDateTime == false)
                    {
                        Valid = configureForNumeric(leftOperand, rightOperand);
                    }
                    else
                    {
                        Valid = configureForDateTime(leftOperand, rightOperand);
                    }
                    break;
                default:
                    Valid = configureForText(leftOperand, rightOperand);
                    break;
            }
        }

        private bool configureForText(string leftOperand, string rightOperand)
        {
            // DataType is set before the null check. A failed text setup still has Valid false,
            // which Accept checks first.
            DataType = ListFilterDataType.Text;

            if (leftOperand == null || rightOperand == null) return false;

            _leftTextOperand = leftOperand;
            _rightTextOperand = rightOperand;

            // Orders the bounds with the same culture-aware, case-insensitive comparison Accept
            // uses. For example "m","c" becomes "c","m".
            if (string.Compare(_leftTextOperand, _rightTextOperand, _cultureInfo, CompareOptions.IgnoreCase) > 0)
            {
                var temp = _leftTextOperand;
                _leftTextOperand = _rightTextOperand;
                _rightTextOperand = temp;
            }

            return true;
        }

        private bool configureForDateTime(string leftOperand, string rightOperand)
        {
            DataType = ListFilterDataType.DateTime;

            // Dates are read with the current culture, unlike the numeric bounds, which use
            // _cultureInfo.
            if (!DateTime.TryParse(leftOperand, out _leftDateOperand))
            {
                ListPickerUtil.LogFilterOperandParseWarning(_listId, _column, leftOperand);
                return false;
            }

            if (!DateTime.TryParse(rightOperand, out _rightDateOperand))
            {
                ListPickerUtil.LogFilterOperandParseWarning(_listId, _column, rightOperand);
                return false;
            }

            // The swap happens before normalisation, so the end-of-day extension below lands on
            // the later bound.
            if (_leftDateOperand > _rightDateOperand)
            {
                var temp = _leftDateOperand;
                _leftDateOperand = _rightDateOperand;
                _rightDateOperand = temp;
            }

            _leftDateOperand = configureDateTime(_leftDateOperand, false);
            _rightDateOperand = configureDateTime(_rightDateOperand, true);

            return true;
        }

        /// <summary>
        /// For a time-only column, bounds and cells get a fixed base date with their own time of
        /// day. Otherwise, a right bound at exactly midnight is moved to 23:59:59.999, so a range
        /// from day A to day B also accepts B at 18:00. The first branch wins, so a time-only right
        /// bound of 00:00 is not extended. Left bounds and cell values keep their time.
        /// </summary>
        private DateTime configureDateTime(DateTime dt, bool isRightOperand = false)
        {
            if (_columnInfo.HasTimeFormat && !_columnInfo.HasDateFormat)
            {
                return new DateTime(1899, 12, 30) + dt.TimeOfDay;
            }
            else if (dt.TimeOfDay == TimeSpan.Zero && isRightOperand == true)
            {
                //To make it inclusive for date only
                return dt.Add(new TimeSpan(0, 23, 59, 59, 999));
            }
            else
            {
                return dt; //Nothing to do
            }
        }

        /// <summary>
        /// Bounds are read with NumberStyles.Any and the column culture, the same rules Accept
        /// applies to cells.
        /// </summary>
        private bool configureForNumeric(string leftOperand, string rightOperand)
        {
            DataType = ListFilterDataType.Number;

            if (!double.TryParse(leftOperand, NumberStyles.Any, _cultureInfo, out _leftNumOperand))
            {
                ListPickerUtil.LogFilterOperandParseWarning(_listId, _column, leftOperand);
                return false;
            }

            if (!double.TryParse(rightOperand, NumberStyles.Any, _cultureInfo, out _rightNumOperand))
            {
                ListPickerUtil.LogFilterOperandParseWarning(_listId, _column, rightOperand);
                return false;
            }

            if (_leftNumOperand > _rightNumOperand)
            {
                var temp = _leftNumOperand;
                _leftNumOperand = _rightNumOperand;
                _rightNumOperand = temp;
            }

            return true;
        }

        public override bool Accept(string textToFilter)
        {
            // Only null is rejected here. Empty text reaches the switch, where number and date
            // parsing fail, and the text comparison decides for itself.
            if (!Valid || textToFilter == null) return false;

            switch (DataType)
            {
                case ListFilterDataType.Boolean:
                    return false;
                case ListFilterDataType.DateTime:
                    DateTime dateToFilter;
                    if (DateTime.TryParse(textToFilter, out dateToFilter))
                    {
                        // Cells are normalised as non-right operands, so only the time-only rule
                        // can change them.
                        dateToFilter = configureDateTime(dateToFilter);
                        return _leftDateOperand <= dateToFilter && dateToFilter <= _rightDateOperand;
                    }
                    else
                    {
                        return false;
                    }
                case ListFilterDataType.Number:
                    double numberToFilter;
                    return (double.TryParse(textToFilter, NumberStyles.Any, _cultureInfo, out numberToFilter))
                           && (_leftNumOperand <= numberToFilter && numberToFilter <= _rightNumOperand);
                default: {
                        // Case-insensitive and inclusive at both ends. With bounds "c" and "m",
                        // "Cat" and "m" pass but "Mz" fails, because it sorts after "m".
                        var compareLeft = string.Compare(_leftTextOperand, textToFilter, _cultureInfo, CompareOptions.IgnoreCase);
                        var compareRight = string.Compare(_rightTextOperand, textToFilter, _cultureInfo, CompareOptions.IgnoreCase);
                        return (compareLeft <= 0 && compareRight >= 0);
                    }
            }
        }
    }
}
