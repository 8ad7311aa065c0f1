using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.MPC.Common.Integration.Query;
using Renlerio.Core.Utility;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// Turns the picker's column filters and quick filter into one query Filter. Dates typed by the
	/// user are read in the given time zone.
	/// </summary>
	internal class PickerFilterParser
	{
		private static readonly RegOptionPickerFilter _regFilter = new RegOptionPickerFilter();

		private readonly PickerColumnSet _columns;
		private readonly TimeZoneInfo _userTimeZoneInfo;
		private readonly LogicalOperator _columnLogicalOperator;
		private readonly bool _exactMatch;
		private readonly int _quickFilterColumnIndex;
		private readonly string _quickFilterItem;

		public PickerFilterParser(PickerFilterParseData pickerFilterParseData, TimeZoneInfo userTimeZoneInfo)
		{
			// ArgumentException is thrown here for a null argument as well as for bad data.
			if (pickerFilterParseData == null)
				throw new ArgumentException($"The {nameof(pickerFilterParseData)} argument cannot be null.", nameof(pickerFilterParseData));

			if (!pickerFilterParseData.Initialized)
				throw new ArgumentException($"Unable to parse: The {nameof(pickerFilterParseData)} is not initialized.");

			if (userTimeZoneInfo == null)
				throw new ArgumentException($"The {nameof(userTimeZoneInfo)} argument cannot be null.", nameof(userTimeZoneInfo));

			_columns = pickerFilterParseData.ColumnSet;
			_columnLogicalOperator = pickerFilterParseData.ColumnLogicalOperator;
			_exactMatch = pickerFilterParseData.ExactMatch;
			_userTimeZoneInfo = userTimeZoneInfo;
			_quickFilterColumnIndex = pickerFilterParseData.QuickFilterColumnIndex;
			_quickFilterItem = pickerFilterParseData.QuickFilterItem;
		}

		public Filter Parse()
		{
			Filter activeFilter = buildActiveFilter();
			Condition quickFilterCondition = buildQuickFilterCondition();

			// If there is no quick filter condition we can just return the active filter.
			if (quickFilterCondition == null) return activeFilter;

			// construct a new filter which is the AND of the quick filter condition and the active filter
			return new Filter(LogicalOperator.And, activeFilter, quickFilterCondition);
		}

		private Filter buildActiveFilter()
		{
			var filters = new List<Filter>();

			// Only null filter text is skipped here; empty text still reaches getTypedValue or the
			// pattern parser, where it ends up as no filter.
			foreach (var col in _columns.EnumColumns().Where(c => null != c.DisplaySettings.ColumnFilter))
			{
				Filter filter;

				// exact match means we use the 'Equal' operator and interpret this as matching the exact value.
				if (_exactMatch)
				{
					// construct a condition with the typed value.
					var baseValueType = PickerUtil.GetColumnBaseValueType(col.ColumnInfo);
					// When the exact-match text cannot be converted to the column's type, the
					// column is skipped.
					var operand = getTypedValue(col.ColumnInfo, col.DisplaySettings.ColumnFilter, baseValueType);

					if (null == operand) continue;

					var condition = new Condition(col.InternalName, baseValueType, ConditionOperator.Equal, operand);

					filter = new Filter(LogicalOperator.Or, condition);
				}
				// the filter is a pattern to match one or more values in the column
				else
				{
					filter = parseColumnFilter(col);
				}

				if (filter != null) filters.Add(filter);
			}

			// passing null is ok, as these conditions are all ANDed into the resulting filter
			Filter boundActiveFilter;

			// Flattening into one list of conditions is only done when no filter has nested
			// filters and every filter uses the column operator. For example, two single-condition
			// And filters with And as the column operator become one And filter with two
			// conditions.
			if (0 == filters.Count)
				boundActiveFilter = null;
			else if (1 == filters.Count)
				boundActiveFilter = filters[0];
			// if all filter match objects are conditions, we can reduce the query payload by flattening these into one filter.
			// otherwise treating each filter match object as its own filter (in a group) wraps the conditions.  This makes
			// for a more verbose xml payload which results in wasted network and memory resources.

			// also, if we have any conditions with mixed logical operators, then we can only have one filter since this is
			// IDA's construct.
			else if (filters.Any(f => f.Filters.Any() || f.FilterOperator != _columnLogicalOperator))
				boundActiveFilter = new Filter(_columnLogicalOperator, filters);
			else
				boundActiveFilter = new Filter(_columnLogicalOperator, filters.SelectMany(f => f.Conditions).ToList());

			return boundActiveFilter;
		}


		private Condition buildQuickFilterCondition()
		{
			// special case
			if (_quickFilterColumnIndex < 0 || 0 == _columns.Count) return null;

			// The index is not range-checked against the column count.
			var column = _columns[_quickFilterColumnIndex];

			// quick filters only apply to string columns
			if (!column.ColumnInfo.IsText) return null;

			// "#" becomes the pattern "[0-9]", so the Like below matches values that start with a
			// digit.
			string quickFilterItem = "#" == _quickFilterItem ? "[0-9]" : _quickFilterItem;

			// A missing item or "All" adds no quick filter.
			if (null == quickFilterItem || StringExt.AreEqual("All", quickFilterItem)) return null;

			return new Condition(column.InternalName, BaseValueType.String, ConditionOperator.Like, quickFilterItem + "%");
		}

		private Filter parseColumnFilter(PickerColumn column)
		{
			var matches = _regFilter.Matches(column.DisplaySettings.ColumnFilter);

			// a return of zero matches means that no filter was specified for the column.
			if (0 == matches.Count) return null;

			// Each match is one term. The LOGICAL group of a match links it to the term before it.
			var match = matches[0];
			var columnInfo = column.ColumnInfo;
			// If any term cannot be built, the whole column filter is dropped, not just that term.
			var condition = buildCondition(columnInfo, match);

			if (null == condition) return null;

			// if there is only one condition in the filter, just return it
			if (1 == matches.Count) return new Filter(LogicalOperator.And, condition);

			// second group in the match collection holds the linking logical operator between the current and following
			// condition.  this is used to decide how to construct the IDA filter that we return.
			var nextMatch = matches[1];

			// The operator taken from the second match decides whether the first condition starts
			// an And group or stands alone under Or.
			LogicalOperator? lop = getLogicalOperator(nextMatch);

			var filterOpForFilterExpression = LogicalOperator.Or;

			// conditionsForThisExpression holds the conditions of the "current" logical expression
			var conditionsForThisExpression = new List<Condition>();

			// conditionsToGroup holds conditions that have no yet been added to a filter container
			var conditionsToGroup = new List<Condition>();

			// in the general case, "And" operators need to be grouped together so they're available to evaluate to true
			// until a subsequent "Or" op appears.
			if (LogicalOperator.And == lop)
			{
				filterOpForFilterExpression = LogicalOperator.And;
				conditionsToGroup.Add(condition);
			}
			else
			{
				conditionsForThisExpression.Add(condition);
			}

			int i = 1;
			List<Filter> groupsOfAndConditions = new List<Filter>();

			// this denotes the 'group' logical operator.  if the last seen operator is an 'and' operator then we must group
			// subsequent conditions into an 'and' group as well
			LogicalOperator groupOperator = filterOpForFilterExpression;

			// Each pass builds term i. It reads the link before the term to choose where the term
			// goes, and the link after it to close an And group. The loop ends when there is no
			// next term.
			do
			{
				match = matches[i];

				// first, build the condition
				condition = buildCondition(columnInfo, match);
				if (null == condition) return null;

				// then, find the next match and, if it exists, extract the link operator.
				if (i + 1 < matches.Count)
				{
					nextMatch = matches[i + 1];
					lop = getLogicalOperator(nextMatch);
				}
				else
				{
					nextMatch = null;
					lop = null;
				}

				var previousOperator = getLogicalOperator(match);

				// if the linking logical operator is 'and', add the condition to a group
				if (LogicalOperator.And == previousOperator)
				{
					conditionsToGroup.Add(condition);

					// if the next link operator is an 'or' then we need to create a filter which is scoped to the ai match
					// group and add it to our list of or conditions
					if (LogicalOperator.Or == lop)
					{
						// The group is copied before Clear, so the stored filter keeps its
						// conditions.
						Filter filter = new Filter(LogicalOperator.And, null, new List<Condition>(conditionsToGroup));
						groupsOfAndConditions.Add(filter);
						conditionsToGroup.Clear();

						// set the group operator to "or" because, regardless of the logical operator (or it is the end), we
						// should return an 'or' filter with one or more 'and' filters as constituents.
						groupOperator = LogicalOperator.Or;
					}
				}
				else
				{
					// if the link operator is 'or' then an additional 'or' check won't pass as it would in the above case.
					// this is used to construct the final boolean expression and determine whether we should be creating an
					// outer 'and' filter or an outer 'or' filter that will have one or more 'and' groups as *its* constituents.
					if (!lop.HasValue || LogicalOperator.Or == lop.Value)
					{
						conditionsForThisExpression.Add(condition);
					}
					else
					{
						conditionsToGroup.Add(condition);
					}

					// set this in case this is the last group to group together
					groupOperator = LogicalOperator.Or;
				}

				i++;
			}
			while (lop != null);

			// if all of the conditions were grouped together by and-ing them, just one big list of conditions wrapped in a filter with an 'and' operator
			if (LogicalOperator.And == groupOperator)
			{
				// Every link was And, so the result is a single flat And filter. For example, "a +
				// b + c" gives And(a, b, c).
				return new Filter(LogicalOperator.And, null, new List<Condition>(conditionsToGroup));
			}

			// if not all of the conditions were grouped together, we might have grouped any other subsequent conditions
			// into the ai group and return an 'or' filter consisting of the 'and' groups, plus the 'ai' filter
			if (conditionsToGroup.Count > 0)
			{
				// And-linked conditions still waiting at the end form the last And group.
				groupsOfAndConditions.Add(new Filter(LogicalOperator.And, null, new List<Condition>(conditionsToGroup)));
			}

			// but in the general case, what's returned is an 'or' filter which is the parent of conditions without a filter
			// scope (ie, those logically grouped by 'and' clauses) which apply to the entire filter plus one or more 'and'
			// filters which are logically grouped by 'or'.  Components at the end of this control flow which use the filter
			// rightly only deal with those two types of 'or' children to determine what is going on.
			return new Filter(LogicalOperator.Or, groupsOfAndConditions, new List<Condition>(conditionsForThisExpression));
		}

		private Condition buildCondition(PickerColumnInfo columnInfo, Match match)
		{
			// determine the base value type from the picker column info data
			var conditionValueType = PickerUtil.GetColumnBaseValueType(columnInfo);

			// the null match should be checked first before the more vague comparison match
			if (match.Groups["RANGE"].Success)
			{
				return buildRangeCondition(columnInfo, conditionValueType, match);
			}

			if (match.Groups["NULL"].Success)
			{
				return buildNullCondition(columnInfo.Name, conditionValueType, match);
			}

			if (match.Groups["COMPARISON"].Success)
			{
				return buildComparisonCondition(columnInfo, conditionValueType, match);
			}

			return null;
		}

		private static LogicalOperator getLogicalOperator(Match match)
		{
			// "AND" and "+" mean And. Anything else, including an empty link, means Or.
			var logical = match.Groups["LOGICAL"].Value.ToUpperInvariant();

			switch (logical)
			{
				case "AND":
				case "+":
					return LogicalOperator.And;

				case "OR":
				case "":
				default:
					return LogicalOperator.Or;
			}
		}

		private static Condition buildNullCondition(string columnName, BaseValueType conditionValueType, Match match)
		{
			var conditionOp = match.Groups["NEGNULL"].Success ? ConditionOperator.IsNotNull : ConditionOperator.IsNull;

			return new Condition(columnName, conditionValueType, conditionOp);
		}

		private Condition buildRangeCondition(PickerColumnInfo columnInfo, BaseValueType conditionValueType, Match match)
		{
			var v1 = match.Groups["V1"].Value;
			var v2 = match.Groups["V2"].Value;

			var typedValue1 = getTypedValue(columnInfo, v1, conditionValueType);
			var typedValue2 = getTypedValue(columnInfo, v2, conditionValueType);

			// Date-only columns use the adjusted-max operators so that the upper date covers the
			// whole day.
			var applyAdjustedMaxDateTime = columnInfo.HasDateFormat && !columnInfo.HasTimeFormat;

			// if the typed value is invalid for the datatype we can't build the condition
			if (null == typedValue1 || null == typedValue2)
				return null;

			var isInverted = getIsInverted(match);

			ConditionOperator conditionOp;

			if (applyAdjustedMaxDateTime)
			{
				conditionOp = isInverted ? ConditionOperator.IsNotBetweenAdjustedMax : ConditionOperator.BetweenAdjustedMax;
			}
			else
			{
				conditionOp = isInverted ? ConditionOperator.NotBetween : ConditionOperator.Between;
			}

			return new Condition(columnInfo.Name, conditionValueType, conditionOp, new[] { typedValue1, typedValue2 });
		}

		private static bool getIsInverted(Match match)
		{
			var logical = match.Groups["LOGICAL"].Value.ToUpperInvariant();

			// "NOT" or "-" in the LOGICAL group negates the condition.
			return "NOT" == logical
			       ||
			       "-" == logical;
		}

		private object getTypedValue(PickerColumnInfo columnInfo, string operandText, BaseValueType conditionValueType)
		{
			// Time-zone-independent columns keep the value as typed. All other columns are
			// converted to UTC.
			var isTimeZoneIndependent = columnInfo.IsTimeZoneIndependent;
			var applyAdjustedMaxDateTime = columnInfo.HasDateFormat && !columnInfo.HasTimeFormat;

			if (string.IsNullOrEmpty(operandText)) return null;

			// the base value type determines the cast of the object.  the SDK can handle nulls.

			switch (conditionValueType)
			{
				case BaseValueType.String:
				case BaseValueType.Guid:
					return operandText;

				case BaseValueType.Decimal:
				{
					decimal typedValue;

					return decimal.TryParse(operandText, out typedValue) ? (object)typedValue : null;
				}

				case BaseValueType.Boolean:
				{
					// if the operand is logically false, return that.  otherwise, return true.

					switch (operandText.ToUpperInvariant())
					{
						// these tokens are used to represent 'false' in various boolean columns
						case "0":
						case "FALSE":
						// Only these tokens count as false, compared without case. Any other text,
						// such as "maybe", counts as true.
						case "F":
						case "NO":
						case "N":
							return false;

						default:
							return true;
					}
				}

				case BaseValueType.DateTime:
				{
					DateTime typedValue;

					if (!DateTime.TryParse(operandText, out typedValue)) return null;

					// unless the field is time zone independent, the user-entered datetime is converted to utc
					// using the user's time zone.
					// if the applyAdjustedMaxDateTime flag is set, the user wants to get all
					// the values on a date that are less than the day after the upper bound.
					// we do this by setting the hh mm and ss to zero, so when converted to UTC we get midnight.

					if (applyAdjustedMaxDateTime)
						typedValue = new DateTime(typedValue.Year, typedValue.Month, typedValue.Day, 0, 0, 0, DateTimeKind.Unspecified);

					if (isTimeZoneIndependent)
						return typedValue;

					// ConvertTimeToUtc can throw when the value's Kind does not match the given
					// zone, or when the local time does not exist in that zone.
					try
					{
						return TimeZoneInfo.ConvertTimeToUtc(typedValue, _userTimeZoneInfo);
					}
					catch (ArgumentException)
					{
						return null;
					}
				}
			}

			return null;
		}

		private Condition buildComparisonCondition(PickerColumnInfo columnInfo, BaseValueType conditionValueType, Match match)
		{
			// "*" typed by the user becomes the SQL-style "%" wildcard.
			string operandStr = match.Groups["OPERAND"].Value.Replace('*', '%');

			var typedOperand = getTypedValue(columnInfo, operandStr, conditionValueType);

			// the return from getTypedValue will be null if no column filter term is specified. For criteria screens this
			// could also occur for the first or second terms of a between or not between if the value specified cannot be
			// converted to its required type (not a valid date, or not a valid int, etc).

			if (null == typedOperand) return null;

			var isInverted = getIsInverted(match);

			var conditionOp = getConditionOperator(match, columnInfo, isInverted, typedOperand);

			// Columns whose source is RefName are filtered on the column name with "name" added to
			// the end.
			var columnName = columnInfo.SourceAttribute == CustomFunctions.SourceAttribute.RefName ? columnInfo.Name + "name" : columnInfo.Name;
			
			return new Condition(columnName, conditionValueType, conditionOp, typedOperand);
		}

		private ConditionOperator getConditionOperator(Match match, PickerColumnInfo columnInfo, bool isInverted, object operand)
		{
			string operatorStr = match.Groups["OPERATOR"].Value;

			// An empty operator is mapped to null so that it falls through to the default case.
			if (0 == operatorStr.Length) operatorStr = null;

			var applyAdjustedMaxDateTime = columnInfo.HasDateFormat && !columnInfo.HasTimeFormat;

			switch (operatorStr)
			{
				// On date-only columns each "when" case is checked before the plain case, so the
				// adjusted operator takes priority.
				case "=" when applyAdjustedMaxDateTime:
					return ConditionOperator.IsBetweenAdjustedMax;

				case "=":
					return ConditionOperator.Equal;

				case ">=" when applyAdjustedMaxDateTime:
					return ConditionOperator.IsGreaterThanAdjustedMax;

				case ">=":
					return ConditionOperator.GreaterOrEqualThan;

				case ">" when applyAdjustedMaxDateTime:
					return ConditionOperator.IsGreaterThan;

				case ">":
					return ConditionOperator.GreaterThan;

				case "<=" when applyAdjustedMaxDateTime:
					return ConditionOperator.IsLessThanOrEqual;

				case "<=":
					return ConditionOperator.LessOrEqualThan;

				case "<" when applyAdjustedMaxDateTime:
					return ConditionOperator.IsLessThan;

				case "<":
					return ConditionOperator.LessThan;

				case "<>" when applyAdjustedMaxDateTime:
					return ConditionOperator.IsIsNotBetweenAdjustedMax;

				case "<>":
					return ConditionOperator.NotEqual;

				default:
					// With no explicit operator, a string operand means Like, or IsLike when it
					// holds a wildcard. GUID columns use Equal. Every other type of operand uses
					// Equal or NotEqual, or the adjusted variants on date-only columns.
					if (!_exactMatch && operand is string strOperand)
					{
						// have to check guid type because '=<guid>' is parsed as 0 == strIndex
						if (strOperand.Contains('%'))
						{
							return isInverted ? ConditionOperator.IsNotLike : ConditionOperator.IsLike;
						}

						if (columnInfo.IsGuid)
						{
							return isInverted ? ConditionOperator.NotEqual : ConditionOperator.Equal;
						}

						return isInverted ? ConditionOperator.NotLike : ConditionOperator.Like;
					}

					return isInverted
					       ? applyAdjustedMaxDateTime ? ConditionOperator.IsIsNotBetweenAdjustedMax : ConditionOperator.NotEqual
					       : applyAdjustedMaxDateTime ? ConditionOperator.IsBetweenAdjustedMax : ConditionOperator.Equal;
			}
		}
	}
}
