/*
 * Builds a tree of query criteria: each filter joins its child filters and its conditions with one
 * logical operator, and child filters can nest to any depth. The constructors differ only in which
 * of the two lists they fill. All of them skip null arguments, so a filter may end up with no
 * children at all. HasFilters and HasConditions let a consumer check each list before walking it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.MPC.Common.Integration.Query
{

	[DebuggerDisplay("{FilterOperator.ToString()}")]
	public sealed class Filter
	{
		public readonly LogicalOperator FilterOperator;
		readonly List<Filter> _filters = new List<Filter>();
		readonly List<Condition> _conditions = new List<Condition>();

		/// <summary>
		/// This overload takes no conditions, so HasConditions stays false.
		/// </summary>
		public Filter(LogicalOperator filterOperator, IEnumerable<Filter> filters)
		{
			FilterOperator = filterOperator;
			if (filters != null)
				_filters.AddRange(filters);
		}
		public Filter(LogicalOperator filterOperator, IEnumerable<Filter> filters, IEnumerable<Condition> conditions)
		{
			FilterOperator = filterOperator;
			if (filters != null)
				_filters.AddRange(filters);

			if (conditions != null)
				_conditions.AddRange(conditions);
		}
		public Filter(LogicalOperator filterOperator, Filter filter, Condition condition)
		{
			FilterOperator = filterOperator;
			if (filter != null)
				_filters.Add(filter);

			// A null single filter or condition is skipped, but null entries inside a passed
			// sequence are added by AddRange as they are.
			if (condition != null)
				_conditions.Add(condition);
		}
		public Filter(LogicalOperator filterOperator, IEnumerable<Filter> filters, Condition condition)
		{
			FilterOperator = filterOperator;
			if (filters != null)
				_filters.AddRange(filters);

			if (condition != null)
				_conditions.Add(condition);
		}

		public Filter(LogicalOperator filterOperator, Condition condition)
		{
			FilterOperator = filterOperator;
			if (condition != null)
				_conditions.Add(condition);
		}

		public Filter(LogicalOperator filterOperator, IEnumerable<Condition> conditions)
		{
			FilterOperator = filterOperator;
			if (conditions != null)
				_conditions.AddRange(conditions);
		}

		public IEnumerable<Filter> Filters { get { return _filters; } }
		public IEnumerable<Condition> Conditions { get { return _conditions; } }

		public bool HasFilters { get { return _filters.Any(); } }
		public bool HasConditions { get { return _conditions.Any(); } }
	}  //  end of class Filter

}  //  end of namespace Renlerio.MPC.Common.Integration.Query
