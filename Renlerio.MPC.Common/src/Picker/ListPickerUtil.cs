/*
 * Builds list-picker column filters from a column's filter text. GetColumnListFilter either passes
 * the raw text to a comparison filter when exact matching is on, or parses it with a shared regex
 * and picks a range, null or comparison filter by which named group matched. Both comparison
 * builders choose the filter class from the column's DataType. LogFilterOperandParseWarning writes
 * a warning describing a column whose filter operand could not be parsed.
 */
using System;
using Renlerio.Common.Configuration;
using Renlerio.MPC.Common.DataAccess;
using Renlerio.MPC.Common.StateManagement;
using System.Collections.Generic;
namespace Renlerio.MPC.Common.Picker
{
	internal static class ListPickerUtil
	{
		#region Private Properties

		/// <summary>
		/// A single regex instance is created once and reused by every call.
		/// </summary>
		private static readonly Renlerio.RegexLib.WebConfig.RegOptionPickerFilter _regFilter = new Renlerio.RegexLib.WebConfig.RegOptionPickerFilter();

		#endregion

		#region Public Methods

		internal static Renlerio.MPC.Common.Picker.UserFilter.ListFilter
			GetColumnListFilter(string listId, PickerColumn column, string columnFilter, bool exactMatch, LogicalOp defaultLogicalOperator)
		{
			// With exact matching, the text skips regex parsing and goes whole to the string
			// overload.
			if (exactMatch)
				return constructComparisonFilter(defaultLogicalOperator, columnFilter, column, listId);

			var match = _regFilter.Matches(columnFilter);

			// Only the first match is examined, and its groups are tested in a fixed order: range,
			// then null, then comparison.
			if (match[0].Groups["RANGE"].Success)
				return constructRangeFilter(match[0], column, listId);
			if (match[0].Groups["NULL"].Success)
				return constructNullFilter(match[0]);
			if (match[0].Groups["COMPARISON"].Success)
				return constructComparisonFilter(defaultLogicalOperator, match, column, listId);

			// A default ListFilter is returned when none of the three groups matched.
			return new Renlerio.MPC.Common.Picker.UserFilter.ListFilter();
		}

		#endregion

		#region Private Methods

		private static Renlerio.MPC.Common.Picker.UserFilter.ListFilter
			constructComparisonFilter(LogicalOp defaultLogicalOperator, System.Text.RegularExpressions.MatchCollection matches,
									  PickerColumn column, string listId)
		{
			// "Number" and "DateTime" share a branch, and IsDateTime decides between them. A
			// "Number" column with IsDateTime set therefore gets a DateTimeComparisonFilter. Any
			// other DataType value falls to the text filter, which is not given the list id.
			switch (column.ColumnInfo.DataType)
			{
				case "Boolean":
					return new Renlerio.MPC.Common.Picker.UserFilter
						.BooleanComparisonFilter(defaultLogicalOperator, matches, column, listId);

				case "Number":
				case "DateTime":
					if (column.ColumnInfo.IsDateTime)
					{
						return new Renlerio.MPC.Common.Picker.UserFilter
							.DateTimeComparisonFilter(defaultLogicalOperator, matches, column, listId);
					}
					else
					{
						return new Renlerio.MPC.Common.Picker.UserFilter
							.NumericComparisonFilter(defaultLogicalOperator, matches, column, listId);
					}

				default:
					return new Renlerio.MPC.Common.Picker.UserFilter
						.TextComparisonFilter(defaultLogicalOperator, matches, column);
			}
		}

		/// <summary>
		/// This follows the same dispatch as the overload above, but it takes the raw filter text
		/// instead of regex matches.
		/// </summary>
		private static Renlerio.MPC.Common.Picker.UserFilter.ListFilter
			constructComparisonFilter(LogicalOp defaultLogicalOperator, string columnFilter, PickerColumn column, string listId)
		{
			switch (column.ColumnInfo.DataType)
			{
				case "Boolean":
					return new Renlerio.MPC.Common.Picker.UserFilter
						.BooleanComparisonFilter(defaultLogicalOperator, columnFilter, column, listId);

				case "Number":
				case "DateTime":
					if (column.ColumnInfo.IsDateTime)
					{
						return new Renlerio.MPC.Common.Picker.UserFilter
							.DateTimeComparisonFilter(defaultLogicalOperator, columnFilter, column, listId);
					}
					else
					{
						return new Renlerio.MPC.Common.Picker.UserFilter
							.NumericComparisonFilter(defaultLogicalOperator, columnFilter, column, listId);
					}

				default:
					return new Renlerio.MPC.Common.Picker.UserFilter
						.TextComparisonFilter(defaultLogicalOperator, columnFilter, column);
			}
		}

		private static Renlerio.MPC.Common.Picker.UserFilter.ListFilter
			constructNullFilter(System.Text.RegularExpressions.Match match)
		{
			// ListNullFilter receives true when the NEGNULL group did not match, and false when it
			// did.
			var negated = !match.Groups["NEGNULL"].Success;
			return new Renlerio.MPC.Common.Picker.UserFilter.ListNullFilter(negated);
		}

		private static Renlerio.MPC.Common.Picker.UserFilter.ListFilter
			constructRangeFilter(System.Text.RegularExpressions.Match match, PickerColumn column, string listId)
		{
			// Both range bounds are cleaned by PickerUtil.CleanOperandWithoutWildcards before the
			// range filter is built.
			string v1 = PickerUtil.CleanOperandWithoutWildcards(match.Groups["V1"].Value);
			string v2 = PickerUtil.CleanOperandWithoutWildcards(match.Groups["V2"].Value);
			return new Renlerio.MPC.Common.Picker.UserFilter.ListRangeFilter(v1, v2, column, listId);
		}

		internal static void
			LogFilterOperandParseWarning(string listId, PickerColumn column, string operandText)
		{
			// Each detail goes on its own tab-separated line. The list ID line is added only when
			// listId is not null.
			var msg = 
				"Data Type Warning: Unable to parse an operand in the filter to the data type for the column." +
				"\r\nColumn:\t\t" + column.ColumnInfo.Name +
				"\r\nDataType:\t" + column.DataType +
				"\r\nCulture:\t\t" + column.OverrideFormat.Culture +
				"\r\nFormat:\t\t" + column.DisplayFormat +
				"\r\nOperand:\t\t" + operandText +
				(listId != null ? System.Environment.NewLine + "List ID:\t\t" + listId :"");
			
			Renlerio.Common.Utility.Log.WriteWarning(msg);
		}

		#endregion
	}

}
