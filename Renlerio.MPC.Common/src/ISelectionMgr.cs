namespace Renlerio.MPC.Common
{
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Holds the selections of a category, keyed by option client id, selection id and sheet
	/// column, and tracks which were added and deleted.
	/// </summary>
	public interface ISelectionMgr
	{
		/// <summary>
		/// Clears the internal containers.
		/// </summary>
		void Clear();
		/// <summary>
		/// Gets the selection by the index in the option's list of selections.
		/// </summary>
		Selection GetByIndex(string optionClientId, int selectionIndex);
		Selection GetById(string selectionId);
		/// <summary>
		/// The column is the same sheet column that ISelection.Col reports.
		/// </summary>
		Selection GetByPropSheetColumnIndex(int col);
		int GetOptionSelCount(string optionClientId);
		/// <summary>
		/// Clears the added and deleted tracking that the Enum and Has members report.
		/// </summary>
		void ClearAddedDeletedItems();
		IEnumerable<Selection> EnumAddedSelections();
		IEnumerable<DeletedSelection> EnumDeletedSelections();
		IEnumerable<Selection> EnumSelections();
		IEnumerable<Selection> EnumSelectionsForOption(string optionClientId);
		OptionSelectability Selectability { get; }
		bool HasAddedSelections { get; }
		bool HasDeletedSelections { get; }
	}
}
