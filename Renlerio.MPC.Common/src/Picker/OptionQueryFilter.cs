/*
 * Builds in-memory row filters from each picker column's filter text and tests DataRow values
 * against them. The constructor resolves one filter per column whose filter text is non-empty and
 * pairs it with that column's index. Apply then requires every stored filter to accept its own
 * cell. In exact-match mode the whole text becomes a typed comparison filter. Otherwise the first
 * regex match decides between a range, a null test or a comparison.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.MPC.Common.Picker.UserFilter;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.MPC.Common.Picker
{
	internal class OptionQueryFilter
	{
		private static readonly RegOptionPickerFilter _regFilter = new RegOptionPickerFilter();
		/// <summary>
		/// Each item pairs the column index used to read the DataRow cell with the filter that
		/// judges that cell.
		/// </summary>
		private readonly List<(int, UserFilter.ListFilter)> _columnFilters;


		public OptionQueryFilter(LogicalOp defaultLogicalOp, PickerColumnSet columnSet, bool exactMatch)
		{
			_columnFilters = new List<(int, UserFilter.ListFilter)>();

			foreach (var column in columnSet.EnumColumns().Where(c => !string.IsNullOrEmpty(c.DisplaySettings.ColumnFilter)))
			{
				var settings = column.DisplaySettings;

				var filter = resolveFilter(defaultLogicalOp, settings.ColumnFilter, column, exactMatch);
				
				if (filter != null)
				{
					_columnFilters.Add((settings.ColumnIndex, filter));
				}
			}
		}


		public bool Any() => _columnFilters.Any();


		public bool Apply(DataRow row)
		{
			// Each filter must accept the cell at its column index, so the column filters combine
			// as AND; with no filters every row passes.
			return !_columnFilters.Any() || _columnFilters.All(f => f.Item2.Accept(row[f.Item1]));
		}


		private UserFilter.ListFilter resolveFilter(LogicalOp defaultLogicalOperator, string filter, PickerColumn column, bool exactMatch)
		{
			if (exactMatch)
			{
				return constructComparisonFilter(defaultLogicalOperator, filter, column);
			}

			var matches = _regFilter.Matches(filter);

			// Groups are tested in the order range, null, comparison, and only the first match is
			// inspected for the kind. A range or null filter uses only that first match, while a
			// comparison filter receives the whole match collection.
			if (matches[0].Groups["RANGE"].Success)
			{
				return constructRangeFilter(matches[0], column);
			}

			if (matches[0].Groups["NULL"].Success)
			{
				return constructNullFilter(matches[0]);
			}

			if (matches[0].Groups["COMPARISON"].Success)
			{
				return constructComparisonFilter(defaultLogicalOperator, matches, column);
			}

			return new UserFilter.ListFilter();
		}


		/// <summary>
		/// A "DateTime" column that is not flagged IsDateTime gets a numeric filter, and any data
		/// type not listed gets a text filter.
		/// </summary>
		private static UserFilter.ListFilter constructComparisonFilter(LogicalOp defaultLogicalOperator, MatchCollection matches, PickerColumn column)
		{
			switch (column.ColumnInfo.DataType)
			{
				case "Boolean":
					return new BooleanComparisonFilter(defaultLogicalOperator, matches, column);
				case "Number":
				case "DateTime":
					if (column.ColumnInfo.IsDateTime)
					{
						return new DateTimeComparisonFilter(defaultLogicalOperator, matches, column);
					}

					return new NumericComparisonFilter(defaultLogicalOperator, matches, column);
			}

			return new TextComparisonFilter(defaultLogicalOperator, matches, column);
		}


		private static UserFilter.ListFilter constructComparisonFilter(LogicalOp defaultLogicalOperator, string columnFilter, PickerColumn column)
		{
			switch (column.ColumnInfo.DataType)
			{
				case "Boolean":
					return new BooleanComparisonFilter(defaultLogicalOperator, columnFilter, column);
				case "Number":
				case "DateTime":
					if (column.ColumnInfo.IsDateTime)
					{
						return new DateTimeComparisonFilter(defaultLogicalOperator, columnFilter, column);
					}

					return new NumericComparisonFilter(defaultLogicalOperator, columnFilter, column);
			}

			return new TextComparisonFilter(defaultLogicalOperator, columnFilter, column);
		}


		private static UserFilter.ListFilter constructNullFilter(Match match)
		{
			// A null filter tests for a null value unless the NEGNULL group matched, in which case
			// it tests for a non-null value.
			bool isPositive = !match.Groups["NEGNULL"].Success;

			return new UserFilter.ListNullFilter(isPositive);
		}


		private static UserFilter.ListFilter constructRangeFilter(Match match, PickerColumn column)
		{
			string v1 = PickerUtil.CleanOperandWithoutWildcards(match.Groups["V1"].Value);
			string v2 = PickerUtil.CleanOperandWithoutWildcards(match.Groups["V2"].Value);
			
			return new UserFilter.ListRangeFilter(v1, v2, column);
		}
	}
}
