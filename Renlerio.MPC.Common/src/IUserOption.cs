/*
 * Declares a user option: a UI element that belongs to a category, holds selections, and can be
 * added to or deleted from the configuration. It also carries price, sort, lock, standard and
 * incompatibility settings.
 */
namespace Renlerio.MPC.Common
{
	using System;
	using System.Collections.Generic;
	using Renlerio.MPC.Common.StateManagement;
	using Renlerio.MPC.Common.Rules;

	public interface IUserOption : IUIElement
	{
		IEnumerable<ISelection> EnumSelections();
		/// <summary>
		/// Takes a Func over ISelection that chooses which selections to yield.
		/// </summary>
		IEnumerable<ISelection> EnumSelections(Func<ISelection, bool> predicate);
		ISelection AddToConfig(IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null, CompatEngine.DelayRecalcContext delayRecalcContext = null, UserRule triggeringRule = null);
		int SelCount { get; }
		IUserCategory Category { get; }
		string LongDescription { get; }
		SubCategory SubCategory { get; }
		/// <summary>
		/// Both arguments are optional, as in the category-level DeleteFromConfig, but here the key
		/// is named selectionKey.
		/// </summary>
		void DeleteFromConfig(string selectionKey = null, UserRule triggeringRule = null);
		void CheckXrefs(CompatEngine.DelayRecalcContext delayRecalcContext = null);
		bool Locked { get; }
		string GetPriceListPropValue(string propId);
		decimal Price { get; }
		string HostOptionId { get; }
		bool IsBeingSwapped { get; }
		bool IsStandard { get; }
		bool Excluded { get; }
		int SeqNo { get; }
		bool Error { get; }
		string ImageUrl { get; }
		bool IsBaseStandard { get; }
		bool IsVariantStandard { get; }
		bool Added { get; }
		OptionSortData SortData { get; }
		bool LockedChanged { get; }
		/// <summary>
		/// LastPrice sits beside Price, and LockedChanged beside Locked, so earlier and current
		/// states can be compared.
		/// </summary>
		decimal LastPrice { get; }
		bool AllowIncompatOption { get; }
		bool ShowIncompatOption { get; }
		bool HideIncompatOption { get; }
		Selection GetSelectionByIndex(int index);
		void UpdateSortData(bool refreshData);
		bool Required { get; }
	}
}
