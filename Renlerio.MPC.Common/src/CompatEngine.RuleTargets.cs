/*
 * Provides the rule-result side of the engine: it filters categories and options by id, runs
 * deferred rules for this engine and its descendant engines, refreshes error and display state,
 * and applies a rule's effect to a single target. CheckTarget is the core step. For a target it
 * either changes the configuration (adds or deletes a selection) or only queues messages in
 * _messageSet, and ShouldAutoFix makes that choice from the rule's AutoFixBehavior, the edit mode
 * and IsAtRuntime. The deferred path sets IsRunningDeferredRules on each engine involved, runs
 * ExecuteDeferredRules on each, copies child messages up, updates the hierarchy chain and builds
 * the response, then clears the flags in a finally block. Property values are read through the
 * _fps sheet, and a flagged row renders a category text template instead of a plain cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common
{
	public sealed partial class CompatEngine : IDisposable, ICompatEngine
	{
		/// <summary>
		/// Yields categories filtered by id. With excludeCats true it yields those whose Id is not
		/// in catIds, otherwise those whose Id is in it. A null or empty catIds means no filter, so
		/// an empty list with excludeCats false still yields every category.
		/// </summary>
		private IEnumerable<UserCategory> enumCategories(ICollection<string> catIds, bool excludeCats)
		{
			return catIds != null && catIds.Count != 0
				? CategoryOptionInfo.EnumCategories(c => excludeCats ? !catIds.Contains(c.Id) : catIds.Contains(c.Id))
				: CategoryOptionInfo.EnumCategories();
		}

		/// <summary>
		/// With ids given, the rule options come from the filtered categories. Without ids, every
		/// rule option comes from CategoryOptionInfo directly.
		/// </summary>
		private IEnumerable<UserRuleOption> enumRuleOptions(ICollection<string> catIds, bool excludeCats)
		{
			return catIds != null && catIds.Count != 0
				? enumCategories(catIds, excludeCats).SelectMany(c => c.EnumRuleOptions())
				: CategoryOptionInfo.EnumRuleOptions();
		}

		/// <summary>
		/// Uses the same id filter as enumCategories, but over rule categories only.
		/// </summary>
		private IEnumerable<UserRuleCategory> enumRuleCats(ICollection<string> catIds, bool excludeCats)
		{
			return catIds != null && catIds.Count != 0
				? CategoryOptionInfo.EnumRuleCategories().Where(c => excludeCats ? !catIds.Contains(c.Id) : catIds.Contains(c.Id))
				: CategoryOptionInfo.EnumRuleCategories();
		}

		/// <summary>
		/// excudeCats defaults to true, so a catIdsToFix list is read as categories to skip unless
		/// false is passed.
		/// </summary>
		public void FixCompatibilityErrors(bool force = false, DelayRecalcContext delayRecalcContext = null, List<string> catIdsToFix = null,bool excudeCats=true, bool autofixOnly = false)
		{
			// An own delay context is created only when none was passed and the site batch option
			// is None, and recalculation is then held until FinalRecalc. With any other batch
			// option and no context, null flows through and no final recalc happens here.
			if (delayRecalcContext == null && ExpSettings.Site.CPQ.BatchOption == BatchOption.None)
				delayRecalcContext = new DelayRecalcContext(this);

			try
			{
				fixCompatibilityErrorsImpl(force, delayRecalcContext, true, catIdsToFix, excudeCats, autofixOnly);
			}
			finally
			{
				// Runs even when fixing throws, so a delayed recalculation is not left pending.
				delayRecalcContext?.FinalRecalc();
			}
		}

		/// <summary>
		/// Only a UserRuleCategory can return true; any other category returns false.
		/// </summary>
		private bool shouldAutoFixRequiredCategory(UserCategory cat, bool byRuleOnly, bool autofixOnly = false)
		{
			var rval = false;

			if (cat is UserRuleCategory rq)
			{
				// With byRuleOnly, categories that are always required are skipped. Otherwise a
				// required category is auto-fixed when nothing requires it or when any requiring
				// rule allows auto-fix; with autofixOnly, only a requiring rule that allows auto-fix counts.
				bool catCheck = rq.Required && (!byRuleOnly || !rq.IsAlwaysRequired),
				     rqByIsEmpty = RuleMgr.IsEmpty(rq.RequiredBy);

				if (catCheck && ((rqByIsEmpty && !autofixOnly)
				                 || RuleMgr[rq.RequiredBy].EnumRules().Any(ShouldAutoFix)))
				{
					rval = true;
				}
			}

			return rval;
		}

		/// <summary>
		/// Does nothing and returns null for RuleBehavior.Default, so callers must accept a null
		/// response.
		/// </summary>
		internal EngineResponse ExecuteDeferredRulesEngineAndChildren(RuleBehavior behavior, bool isInitiatedFromSave)
		{
			EngineResponse rval = null;

			if (behavior != RuleBehavior.Default)
			{
				// The descendant list is taken once with ToList, so the engines whose flag is
				// reset in the finally block are exactly the ones whose flag was set here.
				var children = Graph.EnumDescendantCompatEngines(this).ToList();

				IsRunningDeferredRules = true;
				ExecuteDeferredRules();

				var childrenDeferredMessages = new List<UIMessage>();

				//run DefRules from the descendant configs against the primary
				foreach (var childConfig in children)
				{
					childConfig.IsRunningDeferredRules = true;
					childConfig.ExecuteDeferredRules();
					//Need to convert messages from the messageset of the childrenconfig to be written to the messageset of the parentconfig
					var childMessages = childConfig.MessageSet.Messages.Where(x => x.Type == UIMessageType.DeferredRule);
					// When a child has at least one deferred-rule message, its whole message list
					// is copied for forwarding to this engine.
					if (childMessages.Any())
					{
						childrenDeferredMessages.AddRange(childConfig.MessageSet.Messages);
					}

					//Update Configurable Selections for next cycle
					evalConfigurableSelection(Graph.GetParentSelection(childConfig));
				}
				
				//Add converted child messages to the parent messages messageset
				foreach (var msg in childrenDeferredMessages)
				{
					// Each forwarded message is added to this engine's set with a prefix. The
					// child's own copy is marked Displayed so it is not shown a second time.
					_messageSet.Add(UIMessageType.DeferredRule, $"CHILD CONFIGURATION MESSAGE:\n{msg.Text}");
					msg.Displayed = true;//Do not reshow later in display process
				}

				// The chain is updated when there are descendants, or when this is a child config
				// whose chain was not already updated this cycle. The per-cycle flag is reset
				// below so the next cycle can update again.
				if (children.Any() || (IsChildConfig && !HierarchyChainUpdatedThisCycle))
				{
					CompatEngineGraph.Util.UpdateHierarchyChain(this, CompatEngineGraph.Util.CascadeDirection.All);
				}

				try
				{
					// Built inside try so that every IsRunningDeferredRules flag and the cycle
					// flag are cleared even if building the response throws.
					rval = GetEngineResponse(false);
				}
				finally
				{
					IsRunningDeferredRules = false;
					foreach (var childConfig in children)
					{
						childConfig.IsRunningDeferredRules = false;
					}

					HierarchyChainUpdatedThisCycle = false;
				}

				// Adds the save prompt only when the response has display messages and the call
				// came from a save; both operands are plain booleans.
				if (rval.HasDisplayMessages & isInitiatedFromSave)
				{
					_messageSet.Add(UIMessageType.DeferredRule, ":GEN_MSG_SAVEPROMPT");
				}
			}

			return rval;
		}
		
		/// <summary>
		/// Does nothing but clear _hasPendingRecalc when no validation is needed. Otherwise it
		/// snapshots the formula states and re-runs compatibility from the initial states.
		/// </summary>
		internal void ExecuteDeferredRules()
		{
			if (!NeedsValidate)
			{
				_hasPendingRecalc = false;
				return;
			}

			// The clone keeps _prevFormulaState independent of the writes that action makes to
			// _currFormulaState.
			_prevFormulaState = (bool?[])_currFormulaState.Clone();

			// Resets each current formula state to its initial value, evaluates with
			// UpdateCompatibility, then stores the results back as the new initial states for the
			// next run.
			var action = new Action(() =>
			{
				for (int i = 0; i < RuleFormulas.Count; i++)
				{
					_currFormulaState[i] = _initFormulaState[i];
				}
				UpdateCompatibility(null, false, 0);
				for (int i = 0; i < RuleFormulas.Count; i++)
				{
					_initFormulaState[i] = _currFormulaState[i];
				}
			});

			try
			{
				// When _hasRunDeferredRules is set, every OnSave option and every option of an
				// OnSave category is queued on _fwChain before evaluation. Both branches then run
				// the same action.
				if (_hasRunDeferredRules)
				{
					_fwChain.AddRange(CategoryOptionInfo.EnumRuleOptions().Where(o => o.HasRuleBehavior(RuleBehavior.OnSave)));
					_fwChain.AddRange(
						CategoryOptionInfo.EnumRuleCategories().Where(c => c.HasRuleBehavior(RuleBehavior.OnSave))
							.SelectMany(c => c.EnumRuleOptions()));
					action();
				}
				else
				{
					action();
				}

				// Cleared only after a successful run, while NeedsValidate is cleared even on
				// failure.
				_hasPendingRecalc = false;
			}
			finally
			{
				NeedsValidate = false;
			}
		}

		/// <summary>
		/// Returns whether any category's sheet error flag changed. The overall error result is
		/// stored in _hasErrors instead.
		/// </summary>
		internal bool UpdateErrorStatus()
		{
			var rval = false;
			var hasChildConfigError = false;

			#region Update Error Status

			foreach (var sel in CategoryOptionInfo.EnumConfigurableSelections())
			{
				sel.UpdateErrorState(Graph.GetConstraints(sel));
			}

			foreach (var cat in CategoryOptionInfo.EnumCategories())
			{
				// rval becomes true as soon as any category's own Error flag is set.
				if (UpdateCatErrorStatus(cat, out var errorStateChanged) && !rval)
				{
					rval = true;
				}
				if (errorStateChanged)
				{
					hasChildConfigError = true;
				}
			}

			#endregion

			// _hasErrors also counts configurable selections with child config errors and
			// definition targets in error. _canFixErrors is set from the toolbar setting only when
			// errors exist, and is left unchanged otherwise.
			_hasErrors = rval || CategoryOptionInfo.EnumConfigurableSelections().Any(s => s.HasChildConfigError)
				         || DefinitionTargets.Values.Any(d => d.Error);

			if (_hasErrors)
			{
				_canFixErrors = ExpSettings.Site.UserInterface.ToolBar.ShowFixErrorsButton;
			}

			return hasChildConfigError;
		}

		/// <summary>
		/// Returns only cat.Error, while the sheet flag also counts PropertyError. A HasErrorsRow
		/// of zero or less means there is no error row, and errorStateChanged stays false.
		/// </summary>
		internal bool UpdateCatErrorStatus(UserCategory cat, out bool errorStateChanged)
		{
			bool rval = cat.Error;
			errorStateChanged = false;
			int row = cat.PropSheetInfo.HasErrorsRow;
			if (row > 0)
			{
				// Example: Error false, PropertyError true, column 3 holding false. Then "True" is
				// written, errorStateChanged is true, and the method returns false.
				bool err = rval || cat.PropertyError,
				     oldErr = _fps.GetPropBoolean(row, 3);
				errorStateChanged = err != oldErr;
				if (errorStateChanged)
				{
					_fps.SetProperty(err.ToString(), row, 3);
				}
			}

			return rval;
		}

		private void updateDisplayStates()
		{
			// Display states are refreshed only at runtime.
			if (!IsAtRuntime)
				return;

			foreach (IUserCategory cat in CategoryOptionInfo.EnumCategories())
			{
				cat.UpdateDisplayState();
				// A category is recorded as touched only when its UI changed. Per-selection
				// display and child-control states are refreshed only when the category says it
				// has them.
				if (cat.UIChange)
					AddTouchedItem((IUIElement)cat);

				if (cat.HasOptionDisplayState)
				{
					foreach (Selection sel in cat.EnumSelections())
					{
						sel.UpdateDisplayState();
					}
				}

				if (cat.HasChildControlDisplayState)
				{
					foreach (Selection sel in cat.EnumSelections())
					{
						sel.UpdateChildControlDisplayState();
					}
				}
			}
		}

		public RuleFormula ResolveRuleFormula(string formulaId)
		{
			// formulaId must not be null. Replace removes every "F:", not only the leading one;
			// for example "F:Total" becomes "Total" before IsEqualTo compares it with the keys.
			// Returns null when no formula matches.
			if (formulaId.StartsWith("F:")) {
				formulaId = formulaId.Replace("F:", string.Empty);
			}
			return RuleFormulas.Where ( kvp => formulaId.IsEqualTo ( kvp.Key ) ).Select ( kvp => kvp.Value ).FirstOrDefault ();
		}

		public IUserRule ResolveRuleById ( string ruleId )
		{
			// A "D:" prefix switches the match from the rule's Id to its Conclusion. Flag rules
			// are included, and null is returned when nothing matches.
			if (ruleId.StartsWith("D:"))
			{
				ruleId = ruleId.Replace("D:", string.Empty);
				return EnumRules(includeFlags: true).FirstOrDefault(r => ruleId.AreEqual(r.Conclusion));				
			}
			else
			{
				return EnumRules(includeFlags: true).FirstOrDefault(r => ruleId.AreEqual(r.Id));
			}
		}
		
		public void CheckTarget(IRuleTarget target, UserRule rule, bool deadlockCheck, bool force = false, DelayRecalcContext delayRecalcContext = null)
		{
			var autoFixBehavior = AutoFixBehavior.None;
			var displayMessage = false;
			var ruleType = RuleType.Invalid;

			Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id ?? "none"}> - CheckTarget({target.GetType().Name}:{target.Id})");

			var targetOption = target as UserRuleOption;

			// With no rule the check is treated as forced or idle. force turns on all three
			// auto-fix modes and messages; without force nothing is fixed or shown, and ruleType
			// stays Invalid.
			if (rule == null)
			{
				autoFixBehavior = force
					                  ? AutoFixBehavior.Create | AutoFixBehavior.Edit | AutoFixBehavior.Live
					                  : AutoFixBehavior.None;
				displayMessage = force;
			}
			else
			{
				autoFixBehavior = rule.AutoFixBehavior;
				displayMessage = rule.ShouldDisplayMessage();
				ruleType = rule.Type;
			}

			// show messages (if applicable)
			if (!_isFixing && displayMessage && rule != null && RuleMgr[target.ErrorBy].Any(r => r.Value == rule))
			{
				_messageSet.Add(UIMessageType.Error, rule, target, ShouldAutoFix(rule));
			}

			// we NEED to display add-req conflict messages
			if (target.Required && target.Excluded && !IsAddingOptionIncompatible)
			{
				if (!deadlockCheck)
					_deadlocks.Add(target, false);
				else if (_editMode == ConfigEditMode.Existing || IsAtRuntime)
				{
					_messageSet.Add(UIMessageType.General, ":GEN_ERR_NOFIX");
					_messageSet.Add(UIMessageType.Require, RuleMgr[target.RequiredBy], target);
					_messageSet.Add(UIMessageType.Exclude, RuleMgr[target.ExcludedBy], target);
				}
			}

			bool addRequiredEvenIfExcluded = false;
			bool alreadyDeletedInThisSession = false;

			Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id ?? "none"}> - LoadComplete and non-null targetOption? {LoadComplete && targetOption != null}");

			if (LoadComplete && targetOption != null)
			{
				addRequiredEvenIfExcluded = LoadComplete && targetOption.Category.AddRequiredEvenIfExcluded;
				// True when the option was deleted by the option being added and the delete loop
				// has passed once; it blocks the add branch below from re-adding it.
				alreadyDeletedInThisSession = (targetOption.DeletedById != null) && (targetOption.DeletedById == AddingOptionId) && (targetOption.DeleteLoopCount > 1);
			}
			
			Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id ?? "none"}> - Add option or category? {(ruleType != RuleType.Error) && !alreadyDeletedInThisSession && ((!target.Excluded || IsAddingOptionIncompatible) || addRequiredEvenIfExcluded) && (target.SelCount == 0)}");

			// add option or category?
			if ((ruleType != RuleType.Error) && !alreadyDeletedInThisSession && ((!target.Excluded || IsAddingOptionIncompatible) || addRequiredEvenIfExcluded) && (target.SelCount == 0))
			{
				var autoAddedReqCategory = false;
				if (!IsFixing && !target.Required && targetOption != null)
				{
					// Marks a non-required option whose required category still has no selection,
					// outside fixing and when AutoFixDontAutoAddIfChoice is off.
					autoAddedReqCategory = targetOption.Category.Required && targetOption.Category.SelCount == 0 && !AutoFixDontAutoAddIfChoice;
				}

				// A required target counts only when there is no rule, the target is not an
				// option, or isRequiredByRule accepts the rule.
				if ((target.Required && (rule == null || targetOption == null || isRequiredByRule(target, rule))) ||
				    target.SuggestedToAdd || autoAddedReqCategory)
				{
					// Picks the rule a message is attributed to: the first requirer when the
					// target is required and has requirers, otherwise the first suggester,
					// otherwise the rule passed in. It is evaluated only when a message is built.
					var ruleObj = new Func<IUserRule> ( () =>
					 {
						 IUserRule rval;

						 if ( !target.Required || RuleMgr.IsEmpty ( target.RequiredBy ) )
						 {
							 if ( !target.SuggestedToAdd || RuleMgr.IsEmpty ( target.SuggestedToAddBy ) )
							 {
								 rval = rule;
							 }
							 else
							 {
								 rval = RuleMgr[target.SuggestedToAddBy][0];
							 }
						 }
						 else
						 {
							 rval = RuleMgr[target.RequiredBy][0];
						 }
						 return rval;
					 } );

					Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id ?? "none"}> - add/ShouldAutoFix? {ShouldAutoFix(autoFixBehavior)}");

					if (ShouldAutoFix(autoFixBehavior))
					{
						var suggestRule = isSuggestRule(ruleType);

						Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id ?? "none"}> - suggestRule? {suggestRule}");

						if (suggestRule)
						{
							// With messages on, a suggest rule only produces a suggestion message
							// and leaves the configuration unchanged. With messages off, the
							// target is added directly.
							if (displayMessage)
							{
								if (!autoAddedReqCategory)
								{
									var r = ruleObj ();

									// Example: a SuggestLink rule whose State is false gives a
									// SuggestDelete message, built from link targets gathered with
									// addIfPossible false.
									var (msgType, addIfPossible) = RuleType.SuggestAdd == ruleType || (RuleType.SuggestLink == ruleType && r.State)
										? (UIMessageType.SuggestAdd, true)
										: (UIMessageType.SuggestDelete, false);
									var addItems = RuleType.SuggestLink == ruleType
										? r.GetSuggestedLinkRuleTargets(addIfPossible)
										: r.GetSuggestedRuleTargets();

									if (addItems.Any())
										_messageSet.Add(msgType, r.GetRuleMessage(), addItems.Select(t => new UIMessageSuggestItem(t)), ShouldAutoFix(r));
								}
							}
							else
							{
								target.AddToConfig ( null, null, null );
								if ( targetOption != null )
								{
									_lastRunRulesOptionChange.Add ( rule );
									// While the target's engine is still loading, a multi-select
									// category is registered with the delay context.
									if ( delayRecalcContext != null && !targetOption.Category.CompatEngine.LoadComplete && targetOption.Category.IsMultiSelect )
										delayRecalcContext.AddCategory ( targetOption.Category );
								}
							}
						}
						else
						{
							Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id ?? "none"}> - adding Selection...");

							var sel = target.AddToConfig(
								delayRecalcContext: delayRecalcContext,
								triggeringRule: rule);
							
							Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id ?? "none"}> - added Selection: {sel?.Id ?? "(null)"}");

							if (target is UserRuleOption)
								_lastRunRulesOptionChange.Add(rule);

							// A message follows the add when messages are on and either fixing
							// after load or the target is not filling an empty required category.
							if (displayMessage && ((IsFixing && LoadComplete) || !autoAddedReqCategory))
							{
								var bSelObject = sel != null;

								if (!(target is DefinitionTarget)) // create add message...
								{
									var r = ruleObj() as UserRule;

									// A runtime-category selection is described by its description
									// and id. Any other selection is passed as is, and a null
									// selection (nothing added) gives AddConflict.
									if (bSelObject && sel.Category.IsRuntimeCategory)
									{
										_messageSet.Add(UIMessageType.Add, r,
										                new UIMessageItem(ConfigObjectType.Option, sel.Description, sel.Id,
										                                  null, null, null), ShouldAutoFix(r));
									}
									else if (bSelObject)
									{
										_messageSet.Add(UIMessageType.Add, r, sel, false);
									}
									else
									{
										_messageSet.Add(UIMessageType.AddConflict, r, target, ShouldAutoFix(r));
									}
								}
							}
						}
					}
					else if (displayMessage)
					{
						// The cast gives null when ruleObj returns no UserRule, and the auto-fix
						// flag then falls back to IsAtRuntime.
						var r = ruleObj() as UserRule;

						var shouldAutoFix = r == null ? IsAtRuntime : ShouldAutoFix(r);

						_messageSet.Add(UIMessageType.Require, r, target, shouldAutoFix);
					}
				}
			}

			Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id}> - Delete option or category? {((AddingOptionId != target.Id) && (!target.Required || IsAddingOptionIncompatible) && ((target.Excluded && (rule == null || RuleMgr[target.ExcludedBy].Any(kvp => kvp.Value == rule) || ruleType == RuleType.Require)) || target.SuggestedToDel) && target.SelCount > 0)}");

			// delete option or category?
			if ( (AddingOptionId != target.Id) && (!target.Required || IsAddingOptionIncompatible) && 
			     ( target.Excluded && ( rule == null || RuleMgr[target.ExcludedBy].Any ( kvp => kvp.Value == rule ) || ruleType == RuleType.Require ) || target.SuggestedToDel )
			     && target.SelCount > 0 )
			{
				var ruleObj = new Func<IUserRule> ( () =>
				 {
					 IUserRule rval;

					 if ( !target.Excluded || RuleMgr.IsEmpty ( target.ExcludedBy ) )
					 {
						 if ( !target.SuggestedToDel || RuleMgr.IsEmpty ( target.SuggestedToDelBy ) )
						 {
							 rval = rule;
						 }
						 else
						 {
							 rval = RuleMgr[target.SuggestedToDelBy][0];
						 }
					 }
					 else
					 {
						 rval = RuleMgr[target.ExcludedBy][0];
					 }
					 return rval;
				 });

				Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id}> - del/ShouldAutoFix? {ShouldAutoFix(autoFixBehavior)}");

				if (ShouldAutoFix(autoFixBehavior))
				{
					// After an option is deleted, its category is checked again with the same rule
					// so a required category left empty can be handled.
					target.DeleteFromConfig ( null, rule );
					if ( targetOption?.Category is UserRuleCategory delOptCat && !AutoFixDontAutoAddIfChoice )
					{
						Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{rule?.Id}> - make sure required categories still have options");
						// make sure required categories still have options
						CheckTarget ( delOptCat, rule, false );
					}

					if (displayMessage)
					{
						// create delete message...
						var r = ruleObj();
						_messageSet.Add(UIMessageType.Delete, r, target, ShouldAutoFix(r));
					}
				}
				else if ( displayMessage )
				{
					var r = ruleObj ();
					var shouldAutoFix = r == null ? IsAtRuntime : ShouldAutoFix ( r );
					_messageSet.Add ( UIMessageType.Exclude, r, target, shouldAutoFix );
				}
			}

			if (rule != null)
			{
				// Suggestion sources are cleared after every check made with a rule; a check
				// without a rule leaves them.
				RuleMgr[target.SuggestedToAddBy].Clear ();
				RuleMgr[target.SuggestedToDelBy].Clear ();
			}

			if ( LoadComplete )
			{
				// Targets are recorded as touched only after loading is complete.
				AddTouchedItem(target);
			}
		}

		private bool isRequiredByRule(IRuleTarget target, UserRule rule)
		{
			// For a non-flag rule with requirers, true only if the rule is among them. A flag rule
			// always gives true, and a non-flag rule with no requirers gives false.
			return !RuleMgr.IsEmpty(target.RequiredBy) && !rule.IsRuleFlag
			       ? RuleMgr[target.RequiredBy].Any(kvp => kvp.Value == rule)
			       : rule.IsRuleFlag;
		}

		internal bool ShouldAutoFix ( IUserRule rule )
		{
			return rule != null && ShouldAutoFix(rule.AutoFixBehavior);
		}

		/// <summary>
		/// None never fixes. At runtime only Live counts; otherwise New needs Create and Existing
		/// needs Edit, and any other edit mode gives false. Example: Create|Edit on an existing
		/// config outside runtime gives true, but at runtime gives false.
		/// </summary>
		internal bool ShouldAutoFix ( AutoFixBehavior autoFixBehavior )
		{
			bool rval;
			
			if ( autoFixBehavior == AutoFixBehavior.None )
			{
				rval = false;
			}
			else if ( IsAtRuntime )
			{
				rval = autoFixBehavior.HasFlag ( AutoFixBehavior.Live );
			}
			else
			{
				rval = (_editMode == ConfigEditMode.New && autoFixBehavior.HasFlag(AutoFixBehavior.Create)) ||
				       (_editMode == ConfigEditMode.Existing && autoFixBehavior.HasFlag(AutoFixBehavior.Edit));
			}
			return rval;
		}

		/// <summary>
		/// Re-checks cross references for every selection of non-runtime categories and logs the
		/// elapsed time even when a check throws.
		/// </summary>
		public void ProcessXrefsAllSelectedOptions()
		{
			var sw = Stopwatch.StartNew();
			try
			{
				HashSet<string> xrefsFromOptionsProcessed = new HashSet<string>();
				foreach (var cat in CategoryOptionInfo.EnumCategories(c => !c.IsRuntimeCategory))
				{
					if (cat.IsMultiOption)
					{
						foreach (var sel in cat.EnumSelections())
						{
							// The set is shared across categories, so in multi-option categories
							// an option id already seen in an earlier multi-option category is
							// skipped. Other categories check every selection.
							if (xrefsFromOptionsProcessed.Add(sel.Option.Id))
							{
								sel.Option.CheckXrefs(null);
							}
						}
					}
					else
					{
						foreach (var sel in cat.EnumSelections())
						{
							sel.Option.CheckXrefs(null);
						}
					}
				}
			}
			finally
			{
				sw.Stop();
				MessageHelper.GetDiagOutputChannel().Send(1, () => $"Done calculating option xRefs: { sw.ElapsedMilliseconds } ms", MessageType.Debug);
			}
		}
		
		public string GetPropSource(int r)
		{
			return _fps.GetPropSource(r);
		}

		/// <summary>
		/// Returns NotAvailable for a null selection. A row flagged with forceResolveCategory
		/// renders the TextTemplate of the category named in the row info, using that category's
		/// first selection. Other rows read the cell at the selection's column.
		/// </summary>
		public object GetPropValue(ISelection sel, int r)
		{
			if (sel == null)
			{
				Log.WriteDiagIf(1, $"Selection is NULL; unable to retrieve property value ({ r }).");
				return PropSheetCalcError.NotAvailable;
			}

			const long forceResolveCategory = 268435456L;

			var force = _fps.HasFlag ( r, forceResolveCategory ) ? forceResolveCategory : 0;
			var targetSel = sel;

			if (force == forceResolveCategory)
			{
				var info = _fps.GetInfo ( r );
				
				// With blank info the original selection is kept, and its own category's template
				// is rendered.
				if (!string.IsNullOrWhiteSpace(info))
				{
					var cat = CategoryOptionInfo.GetCategoryById(info);
					targetSel = cat?.FirstSelection();
				}

				if (targetSel == null)
				{
					Log.WriteDiagIf(1, $"Target Selection is NULL for TextTemplate; unable to retrieve property value ({ r }).  Unable to resolve selection for category '{ info }'.");
					return PropSheetCalcError.NotAvailable;
				}
			}

			// force can only be zero or forceResolveCategory, so the default branch covers every
			// unflagged row.
			switch (force)
			{
				case forceResolveCategory:
					return _fps.PopulateTextTemplate(targetSel.Category.TextTemplate, targetSel);
				default:
					return _fps.GetPropValue(r, targetSel.Col);
			}
		}

		/// <summary>
		/// Looks up the option's price-list value for propId, then lets the sheet process it for
		/// row r and column c.
		/// </summary>
		internal object GetPriceListPropValue ( IUserOption opt, string propId, int r, int c )
		{
			var value = opt.GetPriceListPropValue ( propId );
			return _fps.ProcessPropValue( value, r, c );
		}
	}
}
