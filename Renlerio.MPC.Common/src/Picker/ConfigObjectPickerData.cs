/*
 * Builds the rows of a list picker from the live configuration. The rows cover categories,
 * selected options, selections, category-qualified properties, rules and model formulas.
 * GetDataView calls getDataTable, which queues five strings per object into a fixed-size array and
 * then sorts the queued indices by display text. It copies them into a DataTable after a leading
 * RowIndex column. The picker state supplies three inputs: the source letters choose which kinds
 * are queued, column 0's filter text is split into terms, and a search constraint limits rows to
 * one client id. Each enum method yields everything that passes the constraint when there are no
 * terms, otherwise only items that pass column list filters built from the terms.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.Picker.UserFilter;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using static Renlerio.MPC.Common.StateManagement.UserState;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Picker {

	/// <summary>
	/// Picker data source that provides data based on both current user inputs and current model configuration state.
	/// </summary>
	internal sealed class ConfigObjectPickerData : IPickerStateData {

		private readonly PickerCacheState _state;
		private readonly ConfigObjectPickerParameters _parameters;

		public ConfigObjectPickerData(PickerCacheState state, ConfigObjectPickerParameters parameters) {
			_state = state;
			_parameters = parameters;
			// Headers are the state's column names in column order. getDataTable writes queue
			// columns 0 through 4 and adds six values per row, so the state must have at least
			// five columns.
			Headers = state.Columns.EnumColumns().Select(c => c.ColumnInfo.Name).ToArray();
		}

		public string[] Headers { get; private set; }

		/// <summary>
		/// Any failure while building the table is logged, and the view then wraps an empty table
		/// with no columns rather than propagating the exception.
		/// </summary>
		public PickerStateDataView GetDataView() {
			DataTable dataTable;
			try {
				dataTable = getDataTable();
			} catch (Exception ex) {
				Log.WriteException(ex, "An error occurred creating the List Picker data view.");
				dataTable = new DataTable();
			}
			return new PickerStateDataView(dataTable);
		}

		private DataTable getDataTable() {
			var dataTable = new DataTable();

			// RowIndex holds each row's position after sorting, not its position in the queue.
			dataTable.Columns.Add("RowIndex", typeof(int));
			dataTable.Columns.AddRange(Headers.Select(h => new DataColumn(h)).ToArray());
		
			// The engine is fetched once per build, and its category and option info feeds every
			// enumerator below.
			var compatEngine = Renlerio.MPC.Common.StateManagement.UserState.Util.GetEngineDirect(null);
			var ucoi = compatEngine.CategoryOptionInfo;
			
			int itemCount 
				= ucoi.ModelCategoryCount
				+ ucoi.TotalSelectionCount
				+ ucoi.TotalSelectionCount
				+ compatEngine.RuleCount
				+ ucoi.EnumCategories().Sum(cat => cat.EnumProperties().Count())
				+ (MasterCacheUtil.GetFormulas(ucoi.ModelInfo.ModelIdentifier)?.Count() ?? 0);

			// Sized from the counts of what the enumerators below can queue: categories, selected
			// options and selections (each at most the selection count), rules, every category's
			// properties and the model's formulas. Any failure while queuing is logged by the
			// catch below; the rows queued before that point are still sorted and returned.
			var itemQueue = new string[itemCount, Headers.Length];
			// i is both the number of rows queued so far and the next free row of itemQueue.
			int i = 0;

			try {
				// Only column 0's filter text is read. A value of "  red body " trims and splits
				// into ["red", "body"], while null or whitespace gives an empty array, which sends
				// every enumerator down its unfiltered branch.
				var filter = _state.Columns[0].DisplaySettings.ColumnFilter;
				var filterValues = !string.IsNullOrWhiteSpace(filter) ?
					filter.Trim().Split(new char[] { ' ' }) : (new string[] {  });
				// Source is a set of kind letters, so "CS" queues only categories and selections,
				// while null or empty queues every kind. The test is IndexOf on a char, so the
				// letters are case-sensitive.
				var source = _state.PickerParameters.Source;
				Func<UserFilter.ListFilter, string, bool> fnFilterCheck = (colFilter, textToFilter) => colFilter.Accept(textToFilter);

				if (string.IsNullOrEmpty(source) || (source.IndexOf('C') >= 0)) {
					foreach (var cat in enumCategories(ucoi, filterValues, _state.SearchConstraint, fnFilterCheck)) {
						// Queue columns are id, description, display text, client id and the kind
						// letter, which later becomes the row's last cell.
						itemQueue[i, 0] = cat.Id;
						itemQueue[i, 1] = cat.Description;
						itemQueue[i, 2] = cat.Description;
						itemQueue[i, 3] = cat.ClientId;
						itemQueue[i, 4] = "C";
						++i;
					}
				}

				if (string.IsNullOrEmpty(source) || (source.IndexOf('O') >= 0)) {
					foreach (var option in enumSelectedOptions(ucoi, filterValues, _state.SearchConstraint, fnFilterCheck)) {
						itemQueue[i, 0] = option.Id;
						itemQueue[i, 1] = option.Description;
						itemQueue[i, 2] = option.Description;
						itemQueue[i, 3] = option.ClientId;
						itemQueue[i, 4] = "O";
						++i;
					}
				}

				if (string.IsNullOrEmpty(source) || (source.IndexOf('S') >= 0)) {
					foreach (var selex in enumSelections(ucoi, filterValues, _state.SearchConstraint, fnFilterCheck)) {
						// Multi-option selections use the numbered display text, so repeats of one
						// option stay distinguishable in the list.
						itemQueue[i, 0] = selex.Sel.Id;
						itemQueue[i, 1] = selex.DisplayDescription;
						itemQueue[i, 2] = selex.DisplayDescription;
						itemQueue[i, 3] = selex.Sel.ClientId;
						itemQueue[i, 4] = "S";
						++i;
					}
				}

				if (string.IsNullOrEmpty(source) || (source.IndexOf('P') >= 0)) {
					foreach (var propex in enumQualifiedProperties(ucoi, filterValues, _state.SearchConstraint, fnFilterCheck)) {
						// Properties put the qualified id in both id and description, and the
						// property label in the display column used first for sorting.
						itemQueue[i, 0] = propex.QualifiedId;
						itemQueue[i, 1] = propex.QualifiedId;
						itemQueue[i, 2] = propex.Prop.Label;
						itemQueue[i, 3] = propex.Prop.ClientId;
						itemQueue[i, 4] = "P";
						++i;
					}
				}

				// Rules and formulas take no constraint, so they are left out whenever a search
				// constraint narrows the list to one client id.
				if (string.IsNullOrEmpty(_state.SearchConstraint)) {
					if (string.IsNullOrEmpty(source) || (source.IndexOf('R') >= 0)) {
						foreach (var rule in enumRules(ucoi, filterValues, fnFilterCheck)) {
							itemQueue[i, 0] = rule.Id;
							// With description and display text null, getFirstNonEmpty falls back
							// to the rule id when sorting.
							itemQueue[i, 1] = null;
							itemQueue[i, 2] = null;
							itemQueue[i, 3] = rule.Id;
							itemQueue[i, 4] = "R";
							++i;
						}
					}
				}

				if (string.IsNullOrEmpty(_state.SearchConstraint)) {
					if (string.IsNullOrEmpty(source) || (source.IndexOf('F') >= 0)) {
						foreach (var formula in enumFormulas(ucoi, filterValues, fnFilterCheck)) {
							itemQueue[i, 0] = formula.Id;
							itemQueue[i, 1] = null;
							itemQueue[i, 2] = null;
							itemQueue[i, 3] = formula.Id;
							itemQueue[i, 4] = "F";
							++i;
						}
					}				
				}				

			} catch (Exception ex) {
				Log.WriteException(
					ex,
					"Unexpected error enumerating configuration objects for ConfigObjectPickerData.");
			}

			// Only the i queued rows are ordered and emitted, and the unused tail of itemQueue is
			// not read.
			var indices = Renlerio.Core.Utility.IEnumerableExt.Generate(i, index => index);

			// Rows sort by display text, then description, then id. For example, a rule "R1" sorts
			// under "R1", and a property labelled "Paint" sorts under "Paint" even though its id
			// is "Body.Color".
			var ordering = indices.OrderBy(index => getFirstNonEmpty(itemQueue, index, 2))
				.ThenBy(index => getFirstNonEmpty(itemQueue, index, 1))
				.ThenBy(index => itemQueue[index, 0])
				.Select(index => index);

			var listIndices = ordering.ToArray<int>();

			int j = 0;
			foreach (int index in listIndices) {
				// j restarts at 0 here, so RowIndex numbers the rows in sorted order.
				dataTable.Rows.Add(new object[] { j++, itemQueue[index, 0], itemQueue[index, 1], itemQueue[index, 2], itemQueue[index, 3], itemQueue[index, 4] });
			}

			return dataTable;
		}

		/// <summary>
		/// Walks left from startColIndex and returns the first value that is neither null nor
		/// empty. For start 2 with column 2 "" and column 1 "Paint", it returns "Paint". If all are
		/// empty, it returns column 0 as is, which may itself be null or empty.
		/// </summary>
		string getFirstNonEmpty(string[,] rows, int rowIndex, int startColIndex) {
			for (int i = startColIndex; i >= 0; i--) {
				if (!string.IsNullOrEmpty(rows[rowIndex, i])) return rows[rowIndex, i];
			}
			return rows[rowIndex, 0];
		}

		/// <summary>
		/// Yields categories whose ClientId equals the constraint, or all categories when there is
		/// none. With filter terms, it keeps those whose Id passes column 0's filter or whose
		/// Description passes column 1's. If GetFilterForTarget returns nothing for "C", no
		/// categories are yielded at all.
		/// </summary>
		private IEnumerable<UserCategory> enumCategories(
			IUserCategoryOptionInfo ucoi,
			string[] filterValues,
			string constraint,
			Func<UserFilter.ListFilter, string, bool> fnFilterCheck) {
			Func<UserCategory, bool> fnCheckConstraint;
			if (string.IsNullOrEmpty(constraint)) fnCheckConstraint = c => true; else fnCheckConstraint = c => c.ClientId == constraint;
			if (filterValues.Length == 0) {
				foreach (var cat in ucoi.EnumAllCategories().Where(fnCheckConstraint)) {
					yield return cat;
				}
			} else {
				var revisedFilterValue = _parameters.GetFilterForTarget(filterValues, "C");
				if (!string.IsNullOrEmpty(revisedFilterValue)) {
					// Category Name, Caption
					var colFilter0 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[0], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					var colFilter1 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[1], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					foreach (var cat in ucoi.EnumAllCategories().Where(fnCheckConstraint).Where(cat =>
						fnFilterCheck(colFilter0, cat.Id) || fnFilterCheck(colFilter1, cat.Description))) {
						yield return cat;
					}
				}
			}
		}

		/// <summary>
		/// Yields the options of current selections, one per option Id, so an option selected
		/// several times is listed once. The constraint is checked against the selection's category
		/// ClientId, and the filters are matched against the selection's Id and Description.
		/// </summary>
		private IEnumerable<IUserOption> enumSelectedOptions(
			IUserCategoryOptionInfo ucoi,
			string[] filterValues,
			string constraint,
			Func<UserFilter.ListFilter, string, bool> fnFilterCheck) {
			Func<Selection, bool> fnCheckConstraint;
			if (string.IsNullOrEmpty(constraint)) fnCheckConstraint = s => true; else fnCheckConstraint = s => s.Category.ClientId == constraint;
			if (filterValues.Length == 0) {
				foreach (var sel in ucoi.EnumSelections().Where(fnCheckConstraint).Distinct(sel => sel.Option.Id)) {
					yield return sel.Option;
				}
			} else {
				var revisedFilterValue = _parameters.GetFilterForTarget(filterValues, "O");
				if (!string.IsNullOrEmpty(revisedFilterValue)) {
					// Option Name, Caption
					var colFilter0 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[0], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					var colFilter1 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[1], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					foreach (var sel in ucoi.EnumSelections().Where(fnCheckConstraint).Distinct(sel => sel.Option.Id).Where(sel =>
						fnFilterCheck(colFilter0, sel.Id) || fnFilterCheck(colFilter1, sel.Description))) {
						yield return sel.Option;
					}
				}
			}
		}


		/// <summary>
		/// Pairs a selection with the text shown for it, which may carry an occurrence suffix.
		/// </summary>
		private class SelectionEx {
			public Selection Sel;
			public string DisplayDescription;
		}

		private IEnumerable<SelectionEx> enumSelections(
			IUserCategoryOptionInfo ucoi,
			string[] filterValues,
			string constraint,
			Func<UserFilter.ListFilter, string, bool> fnFilterCheck) {

			// Counts occurrences per option object for one enumeration. The first selection of an
			// option gets 0, the next 1, and so on, so three selections of "Red" display as "Red
			// [#1]", "Red [#2]" and "Red [#3]".
			var dict = new Dictionary<IUserOption, int>();
			Func<Selection, int> fnGetSelectionIndex = sel => {
				var opt = sel.Option;
				int indx;
				if (!dict.TryGetValue(opt, out indx)) {
					indx = 0;
					dict.Add(opt, indx);
				} else {
					++indx;
					dict[opt] = indx;
				}
				return indx;
			};

			Func<Selection, bool> fnCheckConstraint;
			if (string.IsNullOrEmpty(constraint)) fnCheckConstraint = s => true; else fnCheckConstraint = s => s.Category.ClientId == constraint;

			if (filterValues.Length == 0) {
				foreach (var sel in ucoi.EnumSelections().Where(fnCheckConstraint)) {
					var cat = sel.Category;
					// Runtime categories and single-option categories show the plain description
					// with no occurrence number.
					if (cat.IsRuntimeCategory || !cat.IsMultiOption) {
						yield return new SelectionEx {
							Sel = sel,
							DisplayDescription = sel.Description
						};
					} else {
						string displayDesc = sel.Description + " [#" + (fnGetSelectionIndex(sel) + 1) + "]";
						yield return new SelectionEx {
							Sel = sel,
							DisplayDescription = displayDesc
						};
					}
				}

			} else {
				var revisedFilterValue = _parameters.GetFilterForTarget(filterValues, "S");
				if (!string.IsNullOrEmpty(revisedFilterValue)) {
					var colFilter0 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[0], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					var colFilter1 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[1], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					
					// The filtered branch walks selections category by category and applies the
					// constraint to each selection, rather than walking the flat selection list.
					foreach (var cat in ucoi.EnumCategories()) {

						// True only for categories that are multi-option and not runtime.
						bool isMultiSelection = !(cat.IsRuntimeCategory || !cat.IsMultiOption);

						if (!isMultiSelection) {
							foreach (var sel in cat.EnumSelections().Where(fnCheckConstraint).Where(sel =>
								fnFilterCheck(colFilter0, sel.Id) || fnFilterCheck(colFilter1, sel.Description))) {
								yield return new SelectionEx {
									Sel = sel,
									DisplayDescription = sel.Description
								};
							}
						} else {
							foreach (var sel in cat.EnumSelections().Where(fnCheckConstraint)) {
								// The occurrence number is taken before the filter test, so
								// numbering matches the unfiltered list, and a term such as "#2"
								// can match the suffix.
								string displayDesc = sel.Description + " [#" + (fnGetSelectionIndex(sel) + 1) + "]";
								if (fnFilterCheck(colFilter0, sel.Id) || fnFilterCheck(colFilter1, displayDesc)) {
									yield return new SelectionEx {
										Sel = sel,
										DisplayDescription = displayDesc
									};
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Holds a property with its id qualified by the category it came from.
		/// </summary>
		private class UserPropertyEx {
			public readonly string QualifiedId;
			public readonly UserProperty Prop;

			public UserPropertyEx(string catId, UserProperty prop) {
				// Category "Body" and property "Color" give "Body.Color", the value the picker
				// shows and filters on.
				this.QualifiedId = catId + "." + prop.Id;
				this.Prop = prop;
			}
		}

		private IEnumerable<UserPropertyEx> enumQualifiedProperties(
			IUserCategoryOptionInfo ucoi,
			string[] filterValues,
			string constraint,
			Func<UserFilter.ListFilter, string, bool> fnFilterCheck) {
			Func<UserCategory, bool> fnCheckConstraint;
			if (string.IsNullOrEmpty(constraint)) fnCheckConstraint = c => true; else fnCheckConstraint = c => c.ClientId == constraint;
			// Built lazily from the categories that pass the constraint and enumerated only once,
			// in whichever branch runs.
			var allProperties = ucoi.EnumCategories().Where(fnCheckConstraint).SelectMany(cat => cat.EnumProperties(), (cat, prop) => new UserPropertyEx(cat.Id, prop));
			if (filterValues.Length == 0) {
				foreach (var prop in allProperties) {
					yield return prop;
				}
			} else {
				var revisedFilterValue = _parameters.GetFilterForTarget(filterValues, "P");
				if (!string.IsNullOrEmpty(revisedFilterValue)) {
					// Qualified Property Name, Caption
					var colFilter0 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[0], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					var colFilter1 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[1], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					foreach (var prop in allProperties.Where(p => fnFilterCheck(colFilter0, p.QualifiedId) || fnFilterCheck(colFilter1, p.Prop.Label))) {
						yield return prop;
					}
				}
			}
		}

		/// <summary>
		/// Yields the engine's rules except sub-rules. With filter terms, only rule Ids passing
		/// column 0's filter are kept, since rules have no description here.
		/// </summary>
		private IEnumerable<Renlerio.MPC.Common.Rules.UserRule> enumRules(
			IUserCategoryOptionInfo ucoi,
			string[] filterValues,
			Func<UserFilter.ListFilter, string, bool> fnFilterCheck) {

			if (filterValues.Length == 0) {
				foreach (Renlerio.MPC.Common.Rules.UserRule rule in ucoi.CompatEngine.EnumRules(null, false).Where(r => !r.IsSubRule())) {
					yield return rule;
				}
			} else {
				var revisedFilterValue = _parameters.GetFilterForTarget(filterValues, "R");
				if (!string.IsNullOrEmpty(revisedFilterValue)) {
					var colFilter0 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[0], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					foreach (Renlerio.MPC.Common.Rules.UserRule rule in ucoi.CompatEngine.EnumRules(null, false).Where(r => !r.IsSubRule() && fnFilterCheck(colFilter0, r.Id))) {
						yield return rule;
					}
				}
			}
		}
	
		/// <summary>
		/// Yields the formulas cached for the current model. With filter terms, only formulas whose
		/// Id passes column 0's filter are kept.
		/// </summary>
		private IEnumerable<DiagFormula> enumFormulas(
			IUserCategoryOptionInfo ucoi,
			string[] filterValues,
			Func<UserFilter.ListFilter, string, bool> fnFilterCheck) {

			if (filterValues.Length == 0) {
				foreach (var formula in MasterCacheUtil.GetFormulas(ucoi.ModelInfo.ModelIdentifier)) {
					yield return formula;
				}
			} else {
				var revisedFilterValue = _parameters.GetFilterForTarget(filterValues, "F");
				if (!string.IsNullOrEmpty(revisedFilterValue)) {
					var colFilter0 = ListPickerUtil.GetColumnListFilter(null, _state.Columns[0], revisedFilterValue, _state.ActiveFilterExactMatch, _state.LogicalOperatorStyle);
					foreach (var formula in MasterCacheUtil.GetFormulas(ucoi.ModelInfo.ModelIdentifier).Where(f =>
						fnFilterCheck(colFilter0, f.Id))) {
						yield return formula;
					}
				}
			}
		}
	}


}
