/*
 * Decides whether picker column values pass a user filter. Each filter is built once from parsed
 * filter text and a column, and it sets Valid when it could be configured. Accept then answers per
 * value and rejects everything while Valid is false. TextComparisonFilter turns regex matches into
 * text tests joined by And or Or, ListRangeFilter checks an inclusive text, number or date range,
 * and ListNullFilter matches or excludes empty values. The column's override culture, or else the
 * user's formatting culture, drives comparison and number parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Picker.UserFilter {
	class ListFilter {
		protected ListFilterDataType DataType { get; set; }
		protected bool Valid { get; set; }

		/// <summary>
		/// The base filter accepts nothing and marks itself invalid; subclasses override both
		/// overloads.
		/// </summary>
		public virtual bool Accept(string value) {
			Valid = false;
			return false;
		}

		public virtual bool Accept(Object value) {
			Valid = false;
			return false;
		}
	}

	/// <summary>
	/// Filter class for dealing with column text value comparison i.e. begin-with, ends-with, equals, greater than, contains etc.
	/// </summary>
	class ComparisonFilter : ListFilter {
		protected LogicalOp _logicalOp;

		public ComparisonFilter(LogicalOp defaultLogicalOp) {
			_logicalOp = defaultLogicalOp;
		}

		/// <summary>
		/// Checks if the logical part contains keywords that changes the operator
		/// between And/Or of multiple bits of the filters
		/// </summary>
		/// <param name="logicalPart">Logical component of the filter</param>
		/// <returns>True if the text filter needs to be excluded.</returns>
		protected bool UpdateLogicalOpAndGetExclusion(string logicalPart) {
			// NOT and "-" exclude the term and force And, AND and "+" set And, and OR sets Or. Any
			// other text, including an empty one, leaves the current operator. Because the
			// operator is a single field, the last keyword seen decides for the whole filter: for
			// the terms "A" and "OR B", every term is joined with Or.
			bool excluded = logicalPart == "NOT" || logicalPart == "-";
			switch (logicalPart) {
				case "AND":
				case "+":
					_logicalOp = LogicalOp.And;
					break;
				case "NOT":
				case "-":
					_logicalOp = LogicalOp.And;
					break;
				case "OR":
					_logicalOp = LogicalOp.Or;
					break;
			}
			return excluded;
		}

		protected ListComparisonOperator GetOperator(string operatorText) {
			// Any unrecognised operator text falls back to Equals.
			ListComparisonOperator comparisonOp = ListComparisonOperator.Equals;
			switch (operatorText) {
				case "=":
					comparisonOp = ListComparisonOperator.Equals;
					break;
				case ">":
					comparisonOp = ListComparisonOperator.GreaterThan;
					break;
				case ">=":
					comparisonOp = ListComparisonOperator.GreaterThanOrEqual;
					break;
				case "<":
					comparisonOp = ListComparisonOperator.LessThan;
					break;
				case "<=":
					comparisonOp = ListComparisonOperator.LessThanOrEqual;
					break;
				case "<>":
					comparisonOp = ListComparisonOperator.DoesNotEqual;
					break;
			}
			return comparisonOp;
		}

		protected enum ListComparisonOperator {
			GreaterThan,
			GreaterThanOrEqual,
			LessThan,
			LessThanOrEqual,
			Equals,
			DoesNotEqual
		};
	}

	/// <summary>
	///  Filter specifically to for text comparison
	///  Note:  This also explicitly checks for image and color column values since 
	///  multiple filters are being presented to the user "* IS(imagename) * IS(imagename2)"
	/// </summary>
	class TextComparisonFilter: ComparisonFilter {
		readonly List<TextOperation> _operations = new List<TextOperation>();

		public TextComparisonFilter(LogicalOp defaultLogicalOperator, MatchCollection matches, PickerColumn column): base(defaultLogicalOperator) {
			var displayCulture = PickerUtil.ParseCulture(column.OverrideFormat.Culture, column) ?? StateManagement.UserState.Util.GetPropertyFormattingCulture(null);
			foreach (Match m in matches) {
				// Groups are upper-cased before the keyword and operator matching; later
				// comparisons ignore case anyway.
				var logicalGroupValue = m.Groups["LOGICAL"].Value.ToUpperInvariant();
				var operatorGroupValue = m.Groups["OPERATOR"].Value.ToUpperInvariant();
				var operandGroupValue = m.Groups["OPERAND"].Value.ToUpperInvariant();

				var isExclusion = UpdateLogicalOpAndGetExclusion(logicalGroupValue);
				var textOperatorType = getTextComparisonOperator(ref operandGroupValue, operatorGroupValue);
				// The exclusion flag is kept per term, while the And/Or mode is shared by every
				// term.
				_operations.Add(new TextOperation(isExclusion, textOperatorType, operandGroupValue, displayCulture, column.ColumnInfo.IsVisual));
			}
			Valid = true;
		}

		public TextComparisonFilter(LogicalOp defaultLogicalOperator, string columnFilter, PickerColumn column) : base(defaultLogicalOperator) {
			var displayCulture = PickerUtil.ParseCulture(column.OverrideFormat.Culture, column) ?? StateManagement.UserState.Util.GetPropertyFormattingCulture(null);
			// Treats the whole filter text as one exact, case-insensitive match.
			_operations.Add(new TextOperation(false, TextComparisonOperator.Equals, columnFilter, displayCulture, column.ColumnInfo.IsVisual));
			Valid = true;
		}

		private TextComparisonOperator getTextComparisonOperator(ref string operandText, string operatorText) {
			var comparisonOperator = TextComparisonOperator.Contains;
			if (string.IsNullOrEmpty(operatorText)) {
				// Without an operator, "*" acts as a wildcard. "*abc" becomes EndsWith "abc",
				// "abc*" becomes BeginsWith "abc", and "*abc*" or plain "abc" becomes Contains
				// "abc". Trim strips every leading and trailing wildcard.
				var operand = operandText.Replace("*", "%");
				if (operand.StartsWith("%") && !operand.EndsWith("%")) {
					comparisonOperator = TextComparisonOperator.EndsWith;
				} else if (!operand.StartsWith("%") && operand.EndsWith("%")) {
					comparisonOperator = TextComparisonOperator.BeginsWith;
				}
				operandText = operand.Trim('%');
			} else {
				// With an explicit operator the operand is kept as typed, and an unknown operator
				// stays Contains.
				switch (operatorText) {
					case "=":
						comparisonOperator = TextComparisonOperator.Equals;
						break;
					case ">":
						comparisonOperator = TextComparisonOperator.GreaterThan;
						break;
					case ">=":
						comparisonOperator = TextComparisonOperator.GreaterThanOrEqual;
						break;
					case "<":
						comparisonOperator = TextComparisonOperator.LessThan;
						break;
					case "<=":
						comparisonOperator = TextComparisonOperator.LessThanOrEqual;
						break;
					case "<>":
						comparisonOperator = TextComparisonOperator.DoesNotEqual;
						break;
				}
			}
			return comparisonOperator;
		}

		public override bool Accept(string value) {
			// Null or empty values are rejected before any term runs, so not even an exclusion
			// term can accept them.
			return Valid && !string.IsNullOrEmpty(value) && accept(value);
		}

		public override bool Accept(object value) {
			return Valid && value != null && Accept(value.ToString());
		}

		private bool accept(string value) {
			// And needs every term to accept and Or needs one. An empty term list would accept all
			// values under And and none under Or.
			return _logicalOp == LogicalOp.And ? _operations.All(op => op.Accept(value)) : _operations.Any(op => op.Accept(value));
		}

		enum TextComparisonOperator {
			BeginsWith,
			Contains,
			EndsWith,
			Equals,
			GreaterThan,
			GreaterThanOrEqual,
			LessThan,
			LessThanOrEqual,
			DoesNotEqual
		};

		class TextOperation {
			private readonly CultureInfo _cultureInfo;

			private bool Exclusion { get; }
			private TextComparisonOperator Operator { get; }
			private string Operand { get; }
			private bool ForVisualColumn { get; }

			public TextOperation(bool isExcl, TextComparisonOperator op, string operand, CultureInfo cultureInfo, bool forVisualColumn) {
				Exclusion = isExcl;
				Operator = op;
				Operand = operand;
				_cultureInfo = cultureInfo;
				ForVisualColumn = forVisualColumn;
			}

			public bool Accept(string textToFilter) {
				var accept = false;
				var value = clean(textToFilter);

				switch (Operator) {
					case TextComparisonOperator.BeginsWith:
						// Every test is case-insensitive and uses the column culture. The ordering
						// operators compare by that culture's sort order, not numerically, so "10"
						// sorts before "9".
						accept = value.StartsWith(Operand, true, _cultureInfo);
						break;
					case TextComparisonOperator.Contains:
					    accept = _cultureInfo.CompareInfo.IndexOf(value, Operand, CompareOptions.IgnoreCase) != -1;
						break;
					case TextComparisonOperator.EndsWith:
						accept = value.EndsWith(Operand, true, _cultureInfo);
						break;
					case TextComparisonOperator.Equals:
						accept = string.Compare(value, Operand, _cultureInfo, CompareOptions.IgnoreCase) == 0;
						break;
					case TextComparisonOperator.DoesNotEqual:
                        accept = string.Compare(value, Operand, _cultureInfo, CompareOptions.IgnoreCase) != 0;
						break;
					case TextComparisonOperator.GreaterThan:
                        accept = string.Compare(value, Operand, _cultureInfo, CompareOptions.IgnoreCase) > 0;
						break;
					case TextComparisonOperator.GreaterThanOrEqual:
                        accept = string.Compare(value, Operand, _cultureInfo, CompareOptions.IgnoreCase) >= 0;
						break;
					case TextComparisonOperator.LessThan:
                        accept = string.Compare(value, Operand, _cultureInfo, CompareOptions.IgnoreCase) < 0;
						break;
					case TextComparisonOperator.LessThanOrEqual:
                        accept = string.Compare(value, Operand, _cultureInfo, CompareOptions.IgnoreCase) <= 0;
						break;
				}
				// An exclusion term inverts whatever the operator decided.
				if (Exclusion) accept = !accept;
				return accept;
			}

			private string clean(string textToFilter) {
				var value = textToFilter;
				if (ForVisualColumn) {
					// Both prefixes are six characters long, so Remove(0, 6) drops either one: in
					// a visual column, "Image(red.png)" becomes "red.png".
					if (textToFilter.ToLowerInvariant().StartsWith("color(") || textToFilter.ToLowerInvariant().StartsWith("image(")) {
						value = textToFilter.Remove(0, 6);
						if (value.EndsWith(")")) value = value.Remove(value.Length - 1, 1);
					}
				}
				return value;
			}
		}
	}

	/// <summary>
	/// General purpose filter class to implement a range check (none equality) used in 
	/// defining the swatch intersection area
	/// </summary>
	class ListRangeFilter : ListFilter {
		string _leftTextOperand;
		string _rightTextOperand;

		double _leftNumOperand;
		double _rightNumOperand;

		DateTime _leftDateOperand;
		DateTime _rightDateOperand;

		readonly PickerColumnInfo _columnInfo;
		readonly CultureInfo _cultureInfo;
		readonly PickerColumn _column;
		readonly string _listId;

		public ListRangeFilter(string leftOperand, string rightOperand, PickerColumn column, string listId = null) {
			_columnInfo = column.ColumnInfo;
			_cultureInfo = PickerUtil.ParseCulture(column.OverrideFormat.Culture, column) ?? StateManagement.UserState.Util.GetPropertyFormattingCulture(null);
			_column = column;
			_listId = listId;
			// Boolean columns cannot be range filtered and stay invalid. Number columns flagged as
			// date-time use date bounds.
			switch (column.ColumnInfo.DataType) {
				case "Boolean":
					Valid = false;
					break;
				case "Number":
					Valid = column.ColumnInfo.IsDateTime ? configureForDateTime(leftOperand, rightOperand) : configureForNumeric(leftOperand, rightOperand);
					break;
				default:
					Valid = configureForText(leftOperand, rightOperand);
					break;
			}
		}

		private bool configureForText(string leftOperand, string rightOperand) {
			DataType = ListFilterDataType.Text;
			if (leftOperand == null || rightOperand == null) return false;
			_leftTextOperand = leftOperand;
			_rightTextOperand = rightOperand;
			// Swaps reversed bounds so the left is always the lower one: "m" to "c" becomes "c" to
			// "m".
			if (string.Compare(_leftTextOperand, _rightTextOperand, _cultureInfo, CompareOptions.IgnoreCase) > 0) {
				var tempVal = _leftTextOperand;
				_leftTextOperand = _rightTextOperand;
				_rightTextOperand = tempVal;
			}
			return true;
		}

		private bool configureForDateTime(string leftOperand, string rightOperand) {
			DataType = ListFilterDataType.DateTime;
			// Dates are parsed with DateTime.TryParse in the current culture, not the column
			// culture. A bound that fails to parse is logged and leaves the filter invalid.
			if (!DateTime.TryParse(leftOperand, out _leftDateOperand)) {
				ListPickerUtil.LogFilterOperandParseWarning(_listId, _column, leftOperand);
				return false;
			}
			if (!DateTime.TryParse(rightOperand, out _rightDateOperand)) {
				ListPickerUtil.LogFilterOperandParseWarning(_listId, _column, rightOperand);
				return false;
			}
			if (_leftDateOperand > _rightDateOperand) {
				var tempVal = _leftDateOperand;
				_leftDateOperand = _rightDateOperand;
				_rightDateOperand = tempVal;
			}
			// Normalising runs after the swap, so only the true upper bound gets the end-of-day
			// extension.
			_leftDateOperand = configureDateTime(_leftDateOperand);
			_rightDateOperand = configureDateTime(_rightDateOperand, true);
			return true;
		}

		private DateTime configureDateTime(DateTime dt, bool isRightOperand = false) {
			if (_columnInfo.HasTimeFormat && !_columnInfo.HasDateFormat) {
				// Time-only columns put every time on one fixed base date, so only the time of day
				// is compared.
				return new DateTime(1899, 12, 30) + dt.TimeOfDay;
			}
			if (dt.TimeOfDay == TimeSpan.Zero && isRightOperand) {
				// A right bound with no time part covers its whole day, ending at 23:59:59.999.
				return dt.Add(new TimeSpan(0, 23, 59, 59, 999));
			}
			return dt;
		}

		private bool configureForNumeric(string leftOperand, string rightOperand) {
			DataType = ListFilterDataType.Number;
			// NumberStyles.Any with the column culture accepts signs, group separators and
			// currency symbols. Reversed bounds are swapped, so 10 to 5 checks 5 through 10
			// inclusive.
			if (!double.TryParse(leftOperand, NumberStyles.Any, _cultureInfo, out _leftNumOperand)) {
				ListPickerUtil.LogFilterOperandParseWarning(_listId, _column, leftOperand);
				return false;
			}
			if (!double.TryParse(rightOperand, NumberStyles.Any, _cultureInfo, out _rightNumOperand)) {
				ListPickerUtil.LogFilterOperandParseWarning(_listId, _column, rightOperand);
				return false;
			}
			if (_leftNumOperand > _rightNumOperand) {
				var tempVal = _leftNumOperand;
				_leftNumOperand = _rightNumOperand;
				_rightNumOperand = tempVal;
			}
			return true;
		}

		public override bool Accept(string value) {
			if (!Valid || value == null) return false;
			switch (DataType) {
				case ListFilterDataType.Boolean:
					return false;
				case ListFilterDataType.DateTime:
					DateTime dtTmp;
					// String values are parsed the same way as the bounds and then tested against
					// the inclusive range.
					return DateTime.TryParse(value, out dtTmp) && accept(dtTmp);
				case ListFilterDataType.Number:
					double dTmp;
					return double.TryParse(value, NumberStyles.Any, _cultureInfo, out dTmp) && accept(dTmp);
				default:
					return accept(value);
			}
		}

		public override bool Accept(Object value) {
			if (!Valid || value == null) return false;
			switch (DataType) {
				case ListFilterDataType.Boolean:
					return false;
				case ListFilterDataType.DateTime:
					// Only boxed DateTime values pass here; a date held as a string is rejected.
					return (value as DateTime?).HasValue && accept((DateTime)value);
				case ListFilterDataType.Number:
					double d;
					try {
						// Conversion failures of these three kinds reject the value instead of
						// throwing.
						d = Convert.ToDouble(value);
					} catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) {
						return false;
					}
					return accept(d);
				default:
					return accept(value.ToString());
			}
		}

		private bool accept(DateTime value) {
			// Values go through the same time-only mapping as the bounds but never get the
			// end-of-day extension.
			value = configureDateTime(value);
			return _leftDateOperand <= value && value <= _rightDateOperand;
		}

		private bool accept(double value) {
			return (_leftNumOperand <= value && value <= _rightNumOperand);
		}

		private bool accept(string value) {
			var lt = string.Compare(_leftTextOperand, value, _cultureInfo, CompareOptions.IgnoreCase);
			var gt = string.Compare(_rightTextOperand, value, _cultureInfo, CompareOptions.IgnoreCase);
			// The range is inclusive at both ends and ignores case: with bounds "c" and "m", both
			// "C" and "M" pass, but "n" does not.
			return lt <= 0 && gt >= 0;
		}
	}

	/// <summary>
	/// A list filter implementation to handle null checkes
	/// </summary>
	class ListNullFilter : ListFilter {
		readonly bool _nullCheck;

		public ListNullFilter(bool nullCheck) {
			_nullCheck = nullCheck;
			Valid = true;
		}
		public override bool Accept(string value) {
			if (!Valid) return false;
			var isNull = isNullEquivalent(value);
			// With nullCheck true only null-like values pass; with false only the others pass.
			return _nullCheck ? isNull : !isNull;
		}

		public override bool Accept(object value) {
			if (!Valid) return false;
			var isNull = isNullEquivalent(value);
			return _nullCheck ? isNull : !isNull;
		}

		private bool isNullEquivalent(object value) {
			// DBNull and any value whose text is empty count as null.
			return value == null || value == DBNull.Value || string.Empty == value.ToString();
		}
	}
}
