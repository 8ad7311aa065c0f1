/*
 * Turns the changes recorded on a configurator category into client updates. For each category
 * passed to ProcessCategory, it either queues fine-grained effect targets on the shared
 * EngineResponse or, when a change is too broad for that, records the category in
 * AffectedCategories for a full re-render. ProcessCategory works out the full-update flags once,
 * then passes them to the added-selection, removed-selection, category and sorting steps in that
 * order. Every added or removed selection is also reported to the injected callback with its
 * option id and instance id, whichever path was taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Security;
using Renlerio.MPC.Common.StateManagement;

// ReSharper disable once CheckNamespace
namespace Renlerio.MPC.Common
{
	public class BuildAffectedCategories
	{
		private readonly EngineResponse _response;
		private readonly UserAccess _userAccess;
		/// <summary>
		/// Categories that need a full re-render. It is filled only through addAffectedCat, so a
		/// category appears once and under its merge target.
		/// </summary>
		private readonly List<IUserCategory> _affectedCategories;
		private readonly Action<IUserCategory, string, int> _fnAddCompositionEffectTargetsForSelChange;

		public BuildAffectedCategories(EngineResponse response, UserAccess userAccess, Action<IUserCategory, string, int> effectTargetsForSelChange)
		{
			_response = response;
			_userAccess = userAccess;
			_affectedCategories = new List<IUserCategory>();
			_fnAddCompositionEffectTargetsForSelChange = effectTargetsForSelChange;
		}

		/// <summary>
		/// Returns the live list rather than a copy, so it also shows categories added by later
		/// ProcessCategory calls.
		/// </summary>
		public IList<IUserCategory> AffectedCategories
		{
			get
			{
				return _affectedCategories;
			}
		}

		/// <summary>
		/// Applies to configurable categories only, and queues an option effect for each of their
		/// selections. The Cast throws if such a category holds a selection that is not a
		/// ConfigurableSelection.
		/// </summary>
		private static void populateConfigurableSelectionEffectTargets(EngineResponse response, IUserCategory category)
		{
			if (!category.IsConfigurable)
				return;

		    foreach (var sel in category.EnumSelections().Cast<ConfigurableSelection>())
		        response.Add(category, EffectTarget.ForOption(sel.Option, sel));
		}
		
		public void ProcessCategory(IUserCategory cat)
		{
		    if (cat.ConfigTab.IsHiddenChanged || cat.ConfigTab.IsErrorChanged)
			{
				_response.AddGroup(cat.ClientId, cat.ConfigTab);
			}
		    populateConfigurableSelectionEffectTargets(_response, cat);
		    // Paging, subcategories, option reordering and merged joins each force a full update.
		    // So does a popup category whose single selection was swapped: one selection before,
		    // one after, with a selection change.
		    bool fullUpdateRequired = (cat.DisplaySettings.UsesPaging || cat.HasSubCategories || cat.DisplaySettings.AllowOptionReordering || (cat.JoinedMergeCats.Count > 0) || (cat.IsPopupCategory && cat.LastSelCount == 1 && cat.SelCount == 1 && cat.SelChange));
		    // When incompatible options are hidden, a change in the available-option count (for
		    // example 12 before and 10 now) changes the shown list, so the category is
		    // re-rendered.
		    bool fullUpdateRequiredForShownOptions = (fullUpdateRequired || (cat.HideIncompatOption && cat.LastAvailableOptionCount != cat.AvailableOptionCount()));
		    // Going from no selections to some (for example 0 to 1) in a popup or runtime category
		    // needs a full update for the additions. The remove flag below is the mirror case,
		    // going from some to none.
		    bool fullUpdateRequiredForAdd = fullUpdateRequired || (cat.LastSelCount == 0 && cat.SelCount > 0 && (cat.IsPopupCategory || cat.IsRuntimeCategory));
		    bool fullUpdateRequiredForRemove = fullUpdateRequired || (cat.LastSelCount > 0 && cat.SelCount == 0 && (cat.IsPopupCategory || cat.IsRuntimeCategory));
		    processAddedSelections(cat, fullUpdateRequiredForAdd);
		    processRemovedSelections(cat, fullUpdateRequiredForRemove);
		    processCategory(cat, fullUpdateRequired, fullUpdateRequiredForShownOptions);
	    }

		/// <summary>
		/// Queues the whole category when a full update coincides with a page change or when the
		/// shown options changed. Otherwise a category-level effect is enough.
		/// </summary>
		private void processCategory(IUserCategory cat, bool fullUpdateRequired, bool fullUpdateRequiredForShownOptions)
		{
            if ((fullUpdateRequired && cat.CurrentPageChanged) || fullUpdateRequiredForShownOptions)
			{
				addAffectedCat(cat);
			    if (cat.DisplaySettings.UsesPaging || cat.DisplaySettings.AllowOptionReordering)
			    {
                    // option list remains cached. if we don't do this, the client can get confused, so we effect it instead of re-rendering it
                    _response.Add(cat, EffectTarget.ForCategory(cat));
			    }
			}
			else
			{
                _response.Add(cat, EffectTarget.ForCategory(cat));
			}
		    processCategorySorting(cat, fullUpdateRequired);
	    }

		/// <summary>
		/// On the targeted path, each added selection gets its own effect plus five property
		/// effects.
		/// </summary>
		private void processAddedSelections(IUserCategory cat, bool fullUpdateRequiredForAdd)
		{
            foreach (Selection sel in cat.Selections.EnumAddedSelections())
            {
				if (fullUpdateRequiredForAdd)
				{
				    addAffectedCat(cat);
				}
				else
				{ // just add selected-by aggregates
					_response.Add(cat, EffectTarget.ForAddedSelection(sel));
					_response.Add(cat, EffectTarget.ForSpecialProperty("Description", sel));
					_response.Add(cat, EffectTarget.ForSpecialProperty("LongDescription", sel));
					_response.Add(cat, EffectTarget.ForSpecialProperty("OptionImage", sel));
					_response.Add(cat, EffectTarget.ForSpecialProperty("SalesCode", sel));
					_response.Add(cat, EffectTarget.ForSpecialProperty("Price", sel));
				}
				_fnAddCompositionEffectTargetsForSelChange(cat, sel.Option.Id, sel.InstanceId);
			}
		}

		private void processRemovedSelections(IUserCategory cat, bool fullUpdateRequiredForRemove)
		{
            foreach (DeletedSelection delsel in cat.Selections.EnumDeletedSelections())
            {
				if (fullUpdateRequiredForRemove)
				{
				    addAffectedCat(cat);
				}
				else
				{
					_response.Add(cat, EffectTarget.ForDeletedSelection(delsel));
				}
				_fnAddCompositionEffectTargetsForSelChange(cat, delsel.Selection.Option.Id, delsel.Selection.InstanceId);
			}
		}

		/// <summary>
		/// A category merged into another is recorded as the category it is joined to, and Contains
		/// keeps duplicates out.
		/// </summary>
		private void addAffectedCat(IUserCategory cat)
		{
			if (cat.JoinBehavior == JoinBehavior.Merge)
			{
				cat = cat.JoinedToCat;
			}

			if (!_affectedCategories.Contains(cat))
			{
				_affectedCategories.Add(cat);
			}
		}

		private void processCategorySorting(IUserCategory cat, bool fullUpdateRequired)
		{
			// Stays null on the full-update path, which never reads it.
			List<UserSortOption> lastSortOptions = null;
			bool treatAsSelections = false;
			if (!fullUpdateRequired)
			{
				bool onlyViewing = !_userAccess.CanEdit();
                // Popup categories and read-only users compare sorted selections; all other cases
                // compare sorted options.
                treatAsSelections = cat.IsPopupCategory || onlyViewing; // no need to calc & check sort order unless we need it
			    lastSortOptions = treatAsSelections ? cat.EnumSortedSelections(false).ToList() : cat.EnumSortedOptions(false).ToList();
			}
            
			if (cat.IsSortRequired() && (!cat.IsPopupCategory || Renlerio.Common.Configuration.Settings.ExpSettings.User.Site.UserInterface.AutoSortPopupOptions)) 	//to reduce this over-processing, would need to know whether the prev selections that changed the sort are still in play
			{
				if (fullUpdateRequired)
				{
				    addAffectedCat(cat);
				}
				else
				{
				    List<UserSortOption> newSortOptions = treatAsSelections ? cat.EnumSortedSelections(false).ToList() : cat.EnumSortedOptions(false).ToList();
				    // Walks the old order by position. Where a client id differs, it finds the old
				    // entry's new index and sends it as a sorted-option effect. Example: old
				    // [A,B,C] and new [B,A,C] yield A at 1 and B at 0, while C is unchanged.
				    for (int index = 0; index < lastSortOptions.Count; index++)
						{
				        UserSortOption preOption = lastSortOptions[index];
				        UserSortOption newSortOption = newSortOptions[index];
						if (!string.Equals(preOption.ClientId, newSortOption.ClientId, StringComparison.InvariantCulture))
						{
                                        // figure out which original option is not at the proper index as a result of the last operation, raise the appropriate effect
							int newSortIndex = newSortOptions.FindIndex(x => x.Selection?.ClientId == preOption.ClientId || x.Option.ClientId == preOption.ClientId);
							System.Diagnostics.Debug.Assert(newSortIndex > -1, "newSortIndex should be greater than -1; sort option should still exist after sorting.");
                            _response.Add(cat, EffectTarget.ForSortedOption(newSortIndex, preOption.Option, preOption.Selection));
						}
					}
				}
			}
		}
	}
}
