/*
 * Holds the column set and active-filter settings that PickerFilterParser needs, which refuses
 * data whose Initialized flag is false. Init copies them from a PickerCacheState, and
 * InitForTesting takes them as arguments. Both map MatchBehavior.Or to LogicalOperator.Or and any
 * other behavior to And.
 */
using Renlerio.MPC.Common.Integration.Query;

namespace Renlerio.MPC.Common.Picker
{
	internal class PickerFilterParseData
	{
		public PickerColumnSet ColumnSet { get; private set; }
		public LogicalOperator ColumnLogicalOperator { get; private set; }
		public bool ExactMatch { get; private set; }
		public int QuickFilterColumnIndex { get; private set; }
		public string QuickFilterItem { get; private set; }
		/// <summary>
		/// Set only at the end of either init method, after the other properties are assigned.
		/// </summary>
		public bool Initialized { get; private set; }

		public void Init(PickerCacheState pickerCacheState)
		{
			ColumnSet = pickerCacheState.Columns;
			ColumnLogicalOperator = pickerCacheState.ActiveFilterMatchBehavior == MatchBehavior.Or ? LogicalOperator.Or : LogicalOperator.And;
			ExactMatch = pickerCacheState.ActiveFilterExactMatch;
			QuickFilterColumnIndex = pickerCacheState.QuickFilterColumnIndex;
			QuickFilterItem = pickerCacheState.QuickFilterItem;
			Initialized = true;
		}

		public void InitForTesting(PickerColumnSet columns, MatchBehavior activeFilterMatchBehavior, bool exactMatch, int quickFilterColumnIndex, string quickFilterItem)
		{
			ColumnSet = columns;
			ColumnLogicalOperator = activeFilterMatchBehavior == MatchBehavior.Or ? LogicalOperator.Or : LogicalOperator.And;
			ExactMatch = exactMatch;
			QuickFilterColumnIndex = quickFilterColumnIndex;
			QuickFilterItem = quickFilterItem;
			Initialized = true;
		}
	}
}
