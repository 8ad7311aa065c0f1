/*
 * Declares one selection placed in a configuration, with ids, an owning category and option, a
 * column index, sort data and display state. Most property readers take an IPropSheetCalc and a
 * row, so the caller supplies the sheet on each call.
 */
namespace Renlerio.MPC.Common
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	public interface ISelection
	{
		string Id { get; }
		/// <summary>
		/// Sets the runtime properties to the supplied values.
		/// </summary>
		void UpdateRuntimeProperties(IEnumerable<KeyValuePair<string, object>> props);
		void UpdateDisplayState();
		void UpdateChildControlDisplayState();
		string RecordId { get; set; }
		string Description { get; }
		IUserCategory Category { get; }
		string ClientId { get; }
		int Col { get; }
		void UpdateProperty(UserProperty prop, string value, IPropSheetCalc fps, Renlerio.MPC.Common.StateManagement.CategoryPropSheetInfo cpsi);
		/// <summary>
		/// r defaults to 0, so callers may omit the row.
		/// </summary>
		void UpdateProperty(string propId, string value, IPropSheetCalc fps, Renlerio.MPC.Common.StateManagement.CategoryPropSheetInfo cpsi, int r = 0);
		/// <summary>
		/// Both parameters are optional; propertiesToIgnore holds (catId, propId) pairs and
		/// defaults to null.
		/// </summary>
		void InitCalculatedPropertiesToDefaults(bool onlyReInitOnLoadProps = false, HashSet<(string catId, string propId)> propertiesToIgnore = null);
		void InitInputSyncProperties(List<ISelection> justAdded);
		IUserOption Option { get; }
		string InternalRecordId { get; }
		/// <summary>
		/// A draft index set here reaches the sort data only when AcceptDraftExplicitSortIndex
		/// runs, so ExplicitSortIndex and DraftExplicitSortIndex can differ in between.
		/// </summary>
		void SetDraftExplicitSortIndex(int index);
		/// <summary>
		/// Accepts the draft sort data and applies it
		/// back to the sort data.
		/// </summary>
		void AcceptDraftExplicitSortIndex();
		int InstanceId { get; }
		bool RuntimeOptionExists { get; set; }
		Renlerio.MPC.Common.StateManagement.SubCategory SubCategory { get; }
		/// <summary>
		/// fps is optional here, unlike the property readers below, which all require a sheet.
		/// </summary>
		decimal GetPrice(IPropSheetCalc fps = null);
		int ExplicitSortIndex { get; }
		int DraftExplicitSortIndex { get; }
		SelectionSortData SortData { get; }
		ClientDisplayState DisplayState { get; }
		bool Locked { get; }
		string LongDescription { get; }
		DateTime? GetPropDateTime(IPropSheetCalc fps, int r);
		string GetScriptEncodedListId(IPropSheetCalc fps, int r);
		/// <summary>
		/// This overload also returns the plain listId through the out parameter, next to the
		/// encoded value.
		/// </summary>
		string GetScriptEncodedListId(IPropSheetCalc fps, int r, out string listId);
		bool GetPropBoolean(IPropSheetCalc fps, int r);
		ClientDisplayState GetPropertyDisplayState(IPropSheetCalc fps, int r);
		string GetPropText(IPropSheetCalc fps, int r);
		void ClearNewSelection();
		void UpdateSortData(bool refreshData);
		bool IsNewSelection { get; }
		bool UIChange { get; }
		bool LockedChanged { get; }
		int ChildControlDisplayState { get; }
	}
}
