/*
 * Implements RUNTIMECAT, which schedules the loading of a runtime category's option list when the
 * list cache key passed to it differs from the category's current key. The public Evaluate only
 * queues a deferred action on the engine and returns the key unchanged. The static Evaluate runs
 * after recalculation: it switches the category to the new key, reads the already cached query
 * result, imports it as options, and writes a bumped value into a trigger cell. A separate
 * single-item cache is kept for each category, and it can be cleared together with the matching
 * entry in the shared function cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.CustomFunctions
{
	public sealed class RuntimeCat : CustomFunctionBase
	{
		internal const string FunctionName = "RUNTIMECAT";

		/// <summary>
		/// One cache for each category, created on first request; this class never removes entries
		/// from it.
		/// </summary>
		private readonly Dictionary<IUserCategory, SingleItemCustomFunctionCache> _catCache;
		private readonly ICustomFunctionCache _cache;

		public RuntimeCat(ICustomFunctionCache cache)
			: base(null)
		{
			_catCache = new Dictionary<IUserCategory, SingleItemCustomFunctionCache>();
			_cache = cache;
		}

		public override string Name
		{
			get { return FunctionName; }
		}

		public override int MinArgs
		{
			get { return 3; }
		}
		public override int MaxArgs
		{
			get { return 3; }
		}

		/// <summary>
		/// Does nothing for an unknown category. Otherwise the key is read before the local cache
		/// is cleared, and then the shared entry under that key is cleared as well.
		/// </summary>
		internal void ClearCacheForCategory(
			UserCategory cat)
		{
			SingleItemCustomFunctionCache cache;
			if (_catCache.TryGetValue(cat, out cache))
			{
				var cacheKey = cache.Key;

				cache.Clear();

				if (!String.IsNullOrEmpty(cacheKey))
				{
					clearCustomFunctionCacheBase(_cache, cacheKey);
				}
			}
		}

		/// <summary>
		/// Clears the entry only when it exists and is a CustomFunctionCacheBase; entries of any
		/// other type are left as they are.
		/// </summary>
		internal void clearCustomFunctionCacheBase(ICustomFunctionCache cache, string key)
		{
			object valueObj;
			if (cache.TryGetValue(key, out valueObj)
				&& valueObj is CustomFunctionCacheBase)
			{
				((CustomFunctionCacheBase)valueObj).Clear();
			}
		}

		/// <summary>
		/// Returns the category's cache, creating and registering an empty one on first use; the
		/// Spew lines only trace which path was taken.
		/// </summary>
		internal SingleItemCustomFunctionCache GetCategoryCache(
			IUserCategory cat)
		{
			Spew.WriteLine(() => "cc> RuntimeCat.GetCategoryCache - cat: " + cat?.Id);
			SingleItemCustomFunctionCache cache;
			if (!_catCache.TryGetValue(cat, out cache))
			{
				Spew.WriteLine(() => "cc  RuntimeCat.GetCategoryCache - new");
				cache = new SingleItemCustomFunctionCache();

				_catCache.Add(cat, cache);
			}
			else
				Spew.WriteLine(() => "cc  RuntimeCat.GetCategoryCache - existing");
			Spew.WriteLine(() => "cc< RuntimeCat.GetCategoryCache - returning: " + Diag.ObjectInfo<SingleItemCustomFunctionCache>(cache));

			return cache;
		}

		/// <summary>
		/// Deferred part of the function. Returns false when nothing was done, and true once
		/// options were imported and the trigger cell was written.
		/// </summary>
		internal static bool Evaluate(
			RuntimeCatActionState state,
			PropSheet fps)
		{
			Spew.WriteLine(() =>
				"cc> RuntimeCat.Evaluate/intl [cat:" + state.Cat?.Id + "] - " +
				$"trigger row/col/val: {state.TriggerRow}/{state.TriggerCol}/{state.TriggerValue}, " +
				"function: " + state.Function.Name + ", " +
				$"args ({state.Function.Args.Length}): {string.Join(", ", state.Function.Args)}");
			
			var engine = fps.Engine;

			var oldListCacheKey = state.Cat.RuntimeOptions.CacheKey;
			Spew.WriteLine(() => "cc  RuntimeCat.Evaluate/intl [cat:" + state.Cat?.Id + "] - oldListCacheKey: " + Diag.StringInfo(oldListCacheKey));
			// The key is replaced before the early-exit check, so even a run that is skipped
			// leaves the category on the new key.
			state.Cat.RuntimeOptions.CacheKey = state.ListCacheKey;
			
			Spew.WriteLine(() =>
				$"cc< RuntimeCat.Evaluate/intl [cat:{state.Cat?.Id}] - " +
				$"oldListCacheKey == state.ListCacheKey : {oldListCacheKey == state.ListCacheKey}, " +
				$"engine.LoadComplete : {engine.LoadComplete}, " +
				$"engine.HierarchyChainUpdatedThisCycle : {engine.HierarchyChainUpdatedThisCycle}, " +
				$"engine.ParentHasChildRef : {engine.ParentHasChildRef}, " +
				$"engine.IsChildConfig : {engine.IsChildConfig}");
			// Skips when the key is unchanged and the engine has either finished loading, or has
			// not updated the hierarchy chain this cycle and is a parent with child references or
			// a child config.
			if (
				(oldListCacheKey == state.ListCacheKey) &&
				(engine.LoadComplete ||
					(!engine.HierarchyChainUpdatedThisCycle &&
					(engine.ParentHasChildRef ||
					engine.IsChildConfig))))
			{
				Spew.WriteLine(() => "cc< RuntimeCat.Evaluate/intl [cat:" + state.Cat?.Id + "] - exit early (returning false)");
				return false;
			}

			Renlerio.MPC.Common.StateManagement.RuntimeListCacheItem list;
				// The query result must already be cached under the new key; this method never
				// runs the query.
				list = fps.GetCachedDynamicQueryResult<RuntimeListCacheItem>(state.ListCacheKey,
					state.Cat);

				if (list == null)
				{
					Spew.WriteLine(() => "cc  RuntimeCat.Evaluate/intl [cat:" + state.Cat?.Id + "] - list==null");

					// A missing list is reported only after initialization has finished; either
					// way nothing is imported.
					if (engine.InitComplete)
					{
						Spew.WriteLine(() => "cc  RuntimeCat.Evaluate/intl [cat:" + state.Cat?.Id + "] - list==null (InitComplete)");
						CustomFunctionHelper.TryLogDiagMessage(
							3, FunctionName,
							() => "NULL result for Runtime Category; may indicate an error state in processing result set previously." +
								"\r\nCategory: " + state.Cat.Id);
					}

					Spew.WriteLine(() => "cc< RuntimeCat.Evaluate/intl [cat:" + state.Cat?.Id + "] - returning false");
					return false;
				}

			CustomFunctionHelper.TryLogDiagMessage(
				3, FunctionName,
				() => $"Processing Runtime Category result set.\r\n{list.Count} results.\r\nCategory: {state.Cat.Id}");

			// Lists of 200 or more results trigger a warning, except for the USR and URM runtime
			// types.
			if (
				(list.Count >= 200) &&
				(state.Cat.RuntimeType != RuntimeCategoryType.USR) &&
				(state.Cat.RuntimeType != RuntimeCategoryType.URM))
			{
				Log.WriteWarning($"Runtime category '{state.Cat.Id}' has {list.Count} results which may have a negative impact on performance.");
			}

			// ToList runs the import now and fixes the set of selections that the deferred action
			// below iterates.
			var selections = state.Cat.RuntimeOptions.ImportOptions(engine, list, RuntimeCategoryOptionSet.ImportOptionMode.Normal).ToList();

			// Defaults are applied only when there are selections, the category has calculated
			// defaults, and either loading is complete or the line item id is -1.
			var allowCalcPropInit =
				selections.Any() &&
				state.Cat.HasCalcDefaults &&
				(engine.LoadComplete || engine.LineItemId == -1);
			if (allowCalcPropInit)
			{
				Spew.WriteLine(() => "cc  RuntimeCat.Evaluate/intl [cat:" + state.Cat?.Id + "] - allowCalcPropInit");
				// Queued to run after the next recalculation, and applied only to selections
				// flagged as new.
				engine.EnqueuePostRecalcAction(new CustomFunctionDeferredAction(state.Function, () => {
					foreach (ISelection sel in selections.Where(s => s.IsNewSelection))
					{
						sel.InitCalculatedPropertiesToDefaults();
					}

					return true;
				}));
			}

			Spew.WriteLine(() => "cc  RuntimeCat.Evaluate/intl [cat:" + state.Cat?.Id + "] - SetCellValueDirect");
			// Writes the incoming trigger value plus one into the trigger cell, so 4 becomes 5.
			fps.SetCellValueDirect(state.TriggerRow, state.TriggerCol, state.TriggerValue + 1, false);

			Spew.WriteLine(() => "cc< RuntimeCat.Evaluate/intl [cat:" + state.Cat?.Id + "] - returning true");
			return true;
		}

		/// <summary>
		/// Arguments are the category id, the trigger value (cast directly to int) and the list
		/// cache key. The key argument is always returned, whether or not work was queued.
		/// </summary>
		public override object Evaluate(object[] args)
		{
			Spew.WriteLine(() => "cc RuntimeCat.Evaluate(" + String.Join(", ", args) + ")");

			var trigger_value = (int)args[1];
			var list_cachekey = (string)args[2];

			var catId = (string)args[0];
			var cat = CustomFunctionUtil.GetCategory(this, catId);
			if ((cat != null) && (cat.IsRuntimeCategory) && cat.HasOptions)
			{
				if (cat.RuntimeOptions != null)
				{
					// Work is queued only when the key differs from the category's current key;
					// the deferred call checks again using the state captured here.
					if (list_cachekey != cat.RuntimeOptions.CacheKey)
					{
						var state = new RuntimeCatActionState(this, cat, trigger_value, list_cachekey);
						Fps.Engine.EnqueuePostRecalcAction(new CustomFunctionDeferredAction(this, () => Evaluate(state, Fps)));
					}
				}
				else
				{
					// A runtime category that has options but no runtime options is logged as an
					// error and left unchanged.
					Log.WriteError("Runtime category '" + cat.Id + "' has undefined type: " + cat.RuntimeType.ToStringValue());
				}
			}

			return args[2];
		}

		/// <summary>
		/// Immutable snapshot of the call, carried into the deferred action.
		/// </summary>
		internal class RuntimeCatActionState
		{
			public RuntimeCatActionState(CustomFunctionBase function, UserCategory cat, int triggerValue, string listCacheKey)
			{
				Function = function;
				Cat = cat;
				TriggerValue = triggerValue;
				ListCacheKey = listCacheKey;
			}

			public CustomFunctionBase Function { get; }
			public UserCategory Cat { get; }
			public int TriggerValue { get; }
			public string ListCacheKey { get; }

			public int TriggerRow
			{
				// The trigger row is one below the category's top row, or two below when a
				// state-formula row exists: a top row of 10 gives 11, or 12 with a state row.
				get => Cat.PropSheetInfo.TopRow + (Cat.PropSheetInfo.CatStateFormulaRow > 0 ? 2 : 1);
			}

			public int TriggerCol
			{
				get => 4;
			}
		}
	}
}
