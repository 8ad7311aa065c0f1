/*
 * Manages a configuration engine's session state and its postback processing. Forward and lock
 * state are stored as system properties in _fps, and per-line-item ownership is read and claimed
 * through ConfigStateMgr. GetUIDefn first runs prepareForUI, which may auto-select a series and
 * model, reset the engine when no price list, model or option is available, and then initialise
 * the engine once InConfiguration is set. Update reads a postBack XML document and dispatches each
 * child element to a handler. Unless a handler returns early, it then runs
 * performPostUpdateCalculations and builds the engine response. _seriesId, _modelId,
 * _forceModelSelection, _messageSet, _hasPendingRecalc and HierarchyChainUpdatedThisCycle carry
 * state between these steps.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using FarPoint.Web.Spread;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;
using System.Xml;
using Renlerio.MPC.Common.Configurator;

namespace Renlerio.MPC.Common
{
	public sealed partial class CompatEngine : IDisposable, ICompatEngine
	{
		/// <summary>
		/// Returns null when there is no property sheet. The setter turns null into an empty string
		/// and validates it against _validForwardStates before writing, so an invalid value throws
		/// even when _fps is null.
		/// </summary>
		public string ForwardState
		{
			get => _fps?.GetSystemProperty<string>(SystemProperty.forwardstate);
			internal set
			{
				if (value == null) value = "";
				if (!_validForwardStates.Contains(value)) throw new ArgumentOutOfRangeException("ForwardState");
				_fps?.SetSystemProperty(SystemProperty.forwardstate, value);
			}
		}
		/// <summary>
		/// Stored in the property sheet as an int and cast back to ConfigLockState. A child engine
		/// reports its parent's state, but only after the _fps null check, so a child without a
		/// sheet reports None.
		/// </summary>
		public ConfigLockState LockState
		{
			get
			{
				if (_fps == null) return ConfigLockState.None;

				if (ParentEngine != null) return ParentEngine.LockState;

				var lockStateValue = _fps.GetSystemProperty<int>(SystemProperty.lockstate);
				return (ConfigLockState)lockStateValue;
			}
			internal set
			{
				if (_fps != null)
				{
					var curState = (ConfigLockState)_fps.GetSystemProperty<int>(SystemProperty.lockstate);

					// The write happens only if the stored state is not already Locked and the
					// site setting is Always. Otherwise the assignment is silently ignored. For
					// example, once Locked, setting None has no effect. The setter checks this
					// engine's own sheet, never the parent's.
					if (curState != ConfigLockState.Locked &&
						ExpSettings.Site.CPQ.AllowConfigLock == AllowConfigLock.Always)
					{
						_fps.SetSystemProperty(SystemProperty.lockstate, ((int)value).ToString());
					}
				}
			}
		}

		/// <summary>
		/// A LineItemId of -1 means there is no line item, so nothing is read.
		/// </summary>
		public void SyncConfigState(bool refreshDataOnResync = true)
		{
			if (LineItemId == -1) return;
			ConfigState = ConfigStateMgr.Instance.GetConfigState(this.UserState.ConfigContext, LineItemId);

			// If we set this state ourselves, then take control of the lock
			if (refreshDataOnResync && ConfigState.IsLocked && ConfigState.IsCurrentUser)
			{
				// Writing back the same State through SetConfigState re-asserts this user's hold
				// on the lock.
				ConfigState = ConfigStateMgr.Instance.SetConfigState(this.UserState.ConfigContext, ConfigState.State, LineItemId);
			}
		}


		/// <summary>
		/// Returns false when there is no line item, when the host configuration is locked or
		/// belongs to another user, or when another user holds the line item's lock. ConfigState is
		/// refreshed first so the ownership test uses the stored value, not a stale copy.
		/// </summary>
		public bool TrySetConfigState(ConfigState state)
		{
			if (LineItemId == -1) return false;

			var hostState = UserState.ConfigContext.HostConfigState;
			if (hostState.IsLocked || !hostState.IsCurrentUser) return false;

			ConfigState = ConfigStateMgr.Instance.GetConfigState(this.UserState.ConfigContext, LineItemId);

			if (!ConfigState.IsLocked || ConfigState.IsCurrentUser)
			{
				ConfigState = ConfigStateMgr.Instance.SetConfigState(this.UserState.ConfigContext, state, LineItemId);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Replaces ConfigState locally with a read-only lock for this line item. ConfigStateMgr is
		/// not called, and the new state is returned.
		/// </summary>
		public UserConfigState SetReadOnlyConfigState()
		{
			this.ConfigState = UserConfigState.ReadOnlyLock(this.LineItemId);
			return this.ConfigState;
		}

		public UserConfigState SetReadOnlyConfigState(UserConfigState basedOn)
		{
			this.ConfigState = UserConfigState.ReadOnlyLockBasedOn(UserState.ConfigContext, basedOn);
			return this.ConfigState;
		}

		/// <summary>
		/// False when the message set is empty or every message is already marked Displayed.
		/// </summary>
		public bool HasMessagesToDisplay => _messageSet.Messages.Any(m => !m.Displayed);
		public bool CanFixErrors => _canFixErrors;
		public bool IsAtRuntime
		{
			get => _isAtRuntime;
			// Display states are recomputed on every assignment, even when the value does not
			// change.
			internal set
			{
				_isAtRuntime = value;
				updateDisplayStates();
			}
		}

		public bool IsRunningDeferredRules { get; private set; }

		/// <summary>
		/// Falls back to 0 or Guid.Empty when no series identifier exists. SeriesId and the model
		/// members below dereference their identifiers directly.
		/// </summary>
		public int PublishSetId => _seriesId?.PublishSetId ?? 0;
		public Guid PublishSetGuid => _seriesId?.PublishSetGuid ?? Guid.Empty;
		public string SeriesId => _seriesId.SeriesId;
		public string ModelId => _modelId.ModelId;
		public string ModelVariantId => _modelId.ModelVariantId;
		public int PriceListId => _modelId.PriceList.Id;
		public bool IsPriceListExclusive => _modelId.PriceList.IsExclusive;
		/// <summary>
		/// A runtime price format from the loaded category info takes precedence over the price
		/// list's own format.
		/// </summary>
		public PropertyFormatBase PriceFormat => CategoryOptionInfo?.RuntimePriceFormat ?? _modelId.PriceList.Format;

		public SeriesIdentifier Series => _seriesId;
		public PriceListModelIdentifier Model => _modelId;

		public SeriesInfo SeriesInfo
		{
			get
			{
				// Only a null identifier throws. SeriesIdentifier.Unspecified passes this check.
				if (null == this._seriesId) throw new Exception("SeriesInfo cannot be retrieved without a series set.");
				return CategoryOptionInfo == null ? MasterCache.GetSeriesInfo(_seriesId, Graph.CurrentSeriesLanguageCulture) : CategoryOptionInfo.SeriesInfo;
			}
		}

		public PublishSetInfo PublishSetInfo
		{
			get
			{
				if (null == this._seriesId) throw new Exception("PublishSetInfo cannot be retrieved without a series set.");
				// Looked up once and kept in _pubSetInfo. Later reads return the cached value
				// until that field is cleared.
				return _pubSetInfo ?? (_pubSetInfo = MasterCacheUtil.GetPublishSetInfo(_seriesId));
			}
		}



		/// <summary>
		/// prepareForUI runs first so the built definition reflects any series or model it
		/// auto-selected.
		/// </summary>
		internal UI.UIDefn GetUIDefn(IEnumerable<string> categories = null, bool isInitialLoad = false, bool isForPopOutWindow = false, PopOutState? currentPopOutState = null, IEnumerable<string> pinnedCatIds = null, string tabId = null)
		{
			prepareForUI();

			return UIDefn.Build(this, categories, isInitialLoad, isForPopOutWindow, currentPopOutState, pinnedCatIds, tabId);
		}

		private void prepareForUI()
		{
			// Read-only viewers who are not yet configuring skip all auto-selection and engine
			// initialisation.
			if (!InConfiguration && !UserState.UserAccess.CanEdit())
				return;			

			var step = UserState.GetCurrentStep(this);
			var ecd = UserState.EffectiveConfigurationDate;
			var constraints = Graph.Constraints;
			var initSettings = UserState.InitSettings;
			bool forceModelSelection;
			string autoSelectSeriesId;
			string autoSelectModelId;

			// Only the root configuration honours the site's force-model flag and the preset
			// series and model from the init settings. Child configurations never auto-select from
			// presets.
			if (IsRootConfig)
			{
				forceModelSelection = ExpSettings.Site.CPQ.ForceModelSelection;
				autoSelectSeriesId = initSettings.SeriesId;
				autoSelectModelId = initSettings.ModelId;
			} else
			{
				forceModelSelection = false;
				autoSelectSeriesId = null;
				autoSelectModelId = null;
			}
			

			// If we are peeking into the previous Configurator grid (from the
			// Select Line Item page), then we should not update state
			if (ecd.IsInitialized && (step == ConfigStep.SelectLineItem || (IsRootConfig && SeriesIdentifier.Unspecified == _seriesId)))
			{ 
				// Clearing the date lets InitForNew below set it again from the series or model
				// once one is chosen.
				ecd.Reset();
			}

			if (ConfigStep.SelectLineItem != step)
			{				
				// Select the series only if there's exactly one that qualifies
				if (SeriesIdentifier.Unspecified == _seriesId)
				{
					// An allowed preset counts as exactly one candidate, however many series
					// qualify. For example, with 5 allowed series and an allowed preset, the count
					// is 1 and the preset is picked. With no preset and a single allowed series,
					// GetFirstSeries supplies it.
					int seriesCount = (autoSelectSeriesId != null && constraints.IsSeriesAllowed(autoSelectSeriesId)) ? 1 : constraints.GetSeriesCount();

					switch (seriesCount)
					{
						case 0:
							break;
						case 1:
							// When a configuration can be imported, the series is left unselected.
							if (CanImportConfiguration) break;
							_seriesId = IdentifiersUtil.GetSeriesFromCache(autoSelectSeriesId ?? constraints.GetFirstSeries(), false, null);

							// Publish-required series need the model to be specified before we can set a valid instance
							if (PublishSetInfo.PublishRequired)	_seriesId = SeriesIdentifier.Unspecified; 
							break;
						default:
							// Result: LoadComplete is false, which forces the user to choose a series from the main menu
							break;
					}
				}

				// Pre-filter models from another root's series?
				if (!InConfiguration && SeriesIdentifier.Unspecified != _seriesId && PriceListModelIdentifier.Unspecified == _modelId)
				{
					// Only the root engine seeds the effective date, and only if it is not already
					// initialised.
					if (this.IsRootConfig && !ecd.IsInitialized)
						ecd.InitForNew(_seriesId);

					// Counted the same way as seriesCount: an allowed preset series and model pair
					// counts as a single model.
					int modelCount = (autoSelectSeriesId != null && autoSelectModelId != null && constraints.IsModelAllowed(autoSelectSeriesId, autoSelectModelId))
						             ? 1
						             : constraints.GetModelCount(SeriesId);

					// Further restrict models by price list?
					if (SeriesInfo.RestrictModelsByPriceList)
					{
						// When the series restricts models by price list, modelCount is replaced
						// by the count under that list on the effective date. If the list is
						// unresolved, modelCountPL stays -1 and the switch below falls to default
						// without further action.
						PriceListInfo pl = PriceListModelIdentifier.GetPriceList(SeriesId);
						int priceListId = pl.Id;
						int modelCountPL = -1;

						if (pl.IsUnresolved)
						{
							Log.Write($"Unable to find valid price list for series {SeriesId}.  The user may be attempting to configure a product that is no longer or not yet available.", LogVerbosity.Informational);
							reinitEngine(SeriesIdentifier.Unspecified, PriceListModelIdentifier.Unspecified, IEnumerableExt.ToEnumerable(":GEN_MSG_NOSERPRICELIST"));
						}
						else
						{
							modelCountPL = constraints.GetModelCountByPriceList(SeriesId, priceListId, ecd.EffectiveConfigDate);

							// Resets only when models exist but the price list removes all of
							// them. A zero modelCount is left for case 0 below.
							if ((modelCount > 0) && (modelCountPL == 0))
							{
								Log.Write($"All models for series {SeriesId} excluded by price list.", LogVerbosity.Informational);
								reinitEngine(SeriesIdentifier.Unspecified, PriceListModelIdentifier.Unspecified, IEnumerableExt.ToEnumerable(":GEN_MSG_MODEXCLUDED"));
							}
						}

						modelCount = modelCountPL;
					}

					switch (modelCount)
					{
						case 0:
							// Having no series at all means the product data is unusable, so this
							// throws rather than resetting the engine.
							if (constraints.GetSeriesCount() == 0)
								throw new ArgumentException("Compatibility engine cannot continue due to an invalid product configuration. Please check that you have at least one series and/or model established.");

							Log.Write($"Models for series {SeriesId} not found.  The user may be attempting to configure a product that is no longer or not yet available.", LogVerbosity.Informational);
							reinitEngine(SeriesIdentifier.Unspecified, PriceListModelIdentifier.Unspecified, IEnumerableExt.ToEnumerable(":GEN_MSG_NOMODELS"));
							break;
						case 1:
							// A publish-required series leaves the model unspecified for the user
							// to choose.
							if (PublishSetInfo.PublishRequired)
							{
								_modelId = PriceListModelIdentifier.Unspecified;
							} else
							{
								var mc = resolveModelConstraint(ref step, ref ecd);

								if (mc == null)
								{
									Log.WriteError("Unable to resolve model constraint; expected one for series '" + SeriesId + "'.");
									_modelId = PriceListModelIdentifier.Unspecified;
								} else
								{
									var autoSelectedModel = forceModelSelection && StringExt.AreEqual(autoSelectSeriesId, _seriesId.SeriesId) && StringExt.AreEqual(autoSelectModelId, mc.ModelId);

									// Auto-selection proceeds when the site does not force model
									// selection, or forces it but the preset series and model
									// match this constraint. It is skipped while the engine-level
									// _forceModelSelection flag is set.
									if ((autoSelectedModel || !forceModelSelection) && !_forceModelSelection)
									{
										int modelOptCount = constraints.GetModelVariantCount(PublishSetId, SeriesId, mc.ModelId, ecd.EffectiveConfigDate);
										// Variant choice: if there are no variants and the base
										// model is included, the base model is used with a null
										// variant. If there is exactly one variant, that variant
										// is used. Otherwise _modelId is left as it was.
										if (modelOptCount == 0 || (mc.AreModelVariantsConstrained && mc.ModelVariants.Count <= 1))
										{
											if (mc.IncludeBaseModel && mc.ModelVariants.Count == 0)
											{
												_modelId = new PriceListModelIdentifier(IdentifiersUtil.GetModelFromCache(SeriesId, mc.ModelId, false, null), null);
											}
											else if (mc.ModelVariants.Count == 1)
											{
												_modelId = new PriceListModelIdentifier(IdentifiersUtil.GetModelFromCache(SeriesId, mc.ModelId, false, null), mc.ModelVariants.First());
											}
										}

										// If no model was picked above, verifyModelAvailability
										// returns false for Unspecified, which also sets
										// _forceModelSelection. That flag is cleared at the end of
										// performPostUpdateCalculations.
										if (!verifyModelAvailability(_modelId, ecd))
										{
											_modelId = PriceListModelIdentifier.Unspecified;
											_forceModelSelection = true;
										}
									}

									PriceListInfo pl = _modelId.PriceList;
									if (pl.IsUnresolved)
									{
										Log.Write($"Unable to find valid price list for model {SeriesId}.{ModelId}.  The user may be attempting to configure a product that is no longer or not yet available.", LogVerbosity.Informational);
										_modelId = PriceListModelIdentifier.Unspecified;
										reinitEngine(SeriesIdentifier.Unspecified, PriceListModelIdentifier.Unspecified, IEnumerableExt.ToEnumerable(":GEN_MSG_NOMODPRICELIST"));
									}
								}
							}
							break;
						default:
							// Result: LoadComplete is false, which forces the user to choose a model from the main menu
							break;
					}
				}

				// Check options are available for these constraints
				// Options can also be pre-filtered on effective date
				if (!InConfiguration && SeriesIdentifier.Unspecified != _seriesId && PriceListModelIdentifier.Unspecified != _modelId)
				{
					// Here the root's effective date is seeded from the model rather than the
					// series.
					if (this.IsRootConfig && !ecd.IsInitialized)
						ecd.InitForNew(_modelId);

					PriceListInfo pl = _modelId.PriceList;

					if (pl.IsUnresolved)
					{
						Log.Write($"Unable to find valid price list for model {SeriesId}.{ModelId}.  The user may be attempting to configure a product that is no longer or not yet available.", LogVerbosity.Informational);
						// Unlike the earlier price-list failures, this keeps the series and clears
						// only the model.
						reinitEngine(_seriesId, PriceListModelIdentifier.Unspecified, IEnumerableExt.ToEnumerable(":GEN_MSG_NOMODPRICELIST"));
					} else
					{
						int optionCount = getModelOptionCount();

						if (optionCount == 0)
						{
							// With no options, both series and model are cleared if the series has
							// no models at all. Otherwise the series is kept so the user can
							// choose another model.
							if (constraints.GetModelCount(SeriesId) == 0)
							{
								if (constraints.GetSeriesCount() == 0)
									throw new ArgumentException("Compatibility engine cannot continue due to an invalid product configuration. Please check that you have at least one series and/or model established.");

								Log.Write($"Options for model {SeriesId}.{ModelId} not found.  The user may be attempting to configure a product that is no longer or not yet available.", LogVerbosity.Informational);
								reinitEngine(SeriesIdentifier.Unspecified, PriceListModelIdentifier.Unspecified, IEnumerableExt.ToEnumerable(":GEN_MSG_NOOPTIONS"));
							} else
							{
								Log.Write($"Options for model {SeriesId}.{ModelId} not found.  The user may be attempting to configure a product that is no longer or not yet available.", LogVerbosity.Informational);
								reinitEngine(_seriesId, PriceListModelIdentifier.Unspecified, IEnumerableExt.ToEnumerable(":GEN_MSG_NOOPTIONS"));
							}

						}
					}

					// If we have effectively restricted only one model, we are essentially forcing all configurations to be on the one and only model
					// we've chosen, which shouldn't be allowed below InConfiguration.  Override it until we move Previous step.
					if (!InConfiguration && SeriesIdentifier.Unspecified != _seriesId && PriceListModelIdentifier.Unspecified != _modelId)
						InConfiguration = true;
				}
			}

			// Reached once a series and model are fixed. A copy of the model identifier is passed,
			// and the hierarchy chain is cascaded in every direction.
			if (InConfiguration && !LoadComplete)
			{
				initEngine(_seriesId, new PriceListModelIdentifier(_modelId), -1, false);
				CompatEngineGraph.Util.UpdateHierarchyChain(this, CompatEngineGraph.Util.CascadeDirection.All);
			}

			// The single model constraint to auto-select, from the preset series and model or the
			// series' only model for the price list on the effective date.
			ModelConstraint resolveModelConstraint(ref ConfigStep currentStep, ref EffectiveConfigurationDate effectiveDate)
			{
				// The preset ids, constraints and effective date are bundled into a tuple that is
				// passed by reference to GetAutoSelectModelConstraint.
				var state = (autoSelectSeriesId, autoSelectModelId, constraints, ecd: effectiveDate);
				return GetAutoSelectModelConstraint(ref state);
			}
		}

		/// <summary>
		/// Verify the selected model can be used - while explicit model vars selections can always
		/// select a PL based upon the correct COST/MSRP dates, the auto-selected/default model is
		/// not influenced by the config date.  Either use the ECD for selection or force the model
		/// selection step.
		/// </summary>
		private bool verifyModelAvailability(PriceListModelIdentifier modelId, EffectiveConfigurationDate ecd)
		{
			// An unspecified model is never available.
			if (PriceListModelIdentifier.Unspecified == modelId)
				return false;

			// The nullable date is copied into a local because the call takes it by ref. Any value
			// written back stays in the local and does not reach ecd.
			DateTime? ecdUtc = ecd.EffectiveConfigDate;
			return MasterCacheUtil.IsModelConfigurableByDate(modelId, ref ecdUtc, UserState);
		}


		private int getModelOptionCount()
		{
			// Returns 0 only when both series and model are unspecified. It uses the loaded
			// category info's total when available, otherwise a COUNT query on CT_ModelOption with
			// single quotes in the ids doubled.
			if (SeriesIdentifier.Unspecified == _seriesId && PriceListModelIdentifier.Unspecified == _modelId)
				return 0;
			else
				return CategoryOptionInfo?.TotalOptionCount ?? Renlerio.Common.DataAccess.Data.GetValue($"SELECT COUNT(OptionID) FROM CT_ModelOption WHERE SeriesID='{SeriesId?.Replace("'", "''")}' AND ModelID='{ModelId?.Replace("'", "''")}'", 0);
		}


		/// <summary>
		/// Parses the change XML and loops over sibling elements until one has an unrecognised
		/// name. selectSeries, selectModel and a changes element that sets mustReturn return at
		/// once. Those returns skip the post-update calculations and resetCloneInProgress. The
		/// reader is closed on every path.
		/// </summary>
		internal ConfiguratorResponseBase Update(string changeXml, bool replayChanges = false)
		{
			IMessageChannel log = MessageHelper.GetDiagOutputChannel();
			ConfiguratorResponseBase ret;
			bool propChanged = false;
			List<string> badOptions = new List<string>();
			XmlReader reader = XmlReader.Create(new StringReader(changeXml));

			try
			{
				_isValidPostBack = true;
				DelayRecalcContext rc = null;

				// If validation fails, no elements are dispatched, but the post-update
				// calculations still run.
				if (validateRead(reader))
				{
					reader.ReadStartElement("postBack");
					// The loop continues only while the current element name matches a handled
					// case. Each handler is left to move the reader forward.
					while (true)
					{
						if ("changes" == reader.Name)
						{
							bool mustReturn;
							ret = updateConfiguration_Changes(reader, log, badOptions, ref propChanged, out mustReturn);
							if (mustReturn)
							{
								if (IsChildConfig && InConfiguration)
								{
									if (!HierarchyChainUpdatedThisCycle)
									{
										CompatEngineGraph.Util.UpdateHierarchyChain(this, CompatEngineGraph.Util.CascadeDirection.All);
									}
									NeedsNavigationRefresh();
								}
								return ret;
							}
						}
						else if ("options" == reader.Name)
						{
							// If several options elements arrive, only the last delayed-recalc
							// context is kept for CalcDefaults.
							updateConfiguration_Options(reader, badOptions, ref propChanged, out rc);
						}
						else if ("uploadOptions" == reader.Name)
						{
							updateConfiguration_UploadOptions(reader, badOptions, log, ref propChanged);
						}
						else if ("selectSeries" == reader.Name)
						{
							return updateConfiguration_SelectSeries(reader, log);
						}
						else if ("selectModel" == reader.Name)
						{
							// After a model change, a child configuration that is configuring
							// cascades its hierarchy and writes an automatic snapshot before a new
							// page is requested.
							updateConfiguration_SelectModel(reader);
							if (IsChildConfig && InConfiguration)
							{
								if (!HierarchyChainUpdatedThisCycle)
								{
									CompatEngineGraph.Util.UpdateHierarchyChain(this, CompatEngineGraph.Util.CascadeDirection.All);
								}
								UserState.Snapshots.Write(SnapshotType.Auto);
							}
							return new NewPageConfiguratorResponse();
						}
						else if ("updateConfig" == reader.Name)
						{
							updateConfiguration_UpdateConfig(reader, log);
						}
						else break;
					}
				}

				// Reset ahead of performPostUpdateCalculations to ensure we don't delay any null price adjustment checks on parent/child configurations.
				_isDelayingRecalcForMultiOptionAdd = false;

				// Order matters: calculations run first, then defaults from the delayed context,
				// then a forced input sync, and the response is built last so it reflects all of
				// them.
				performPostUpdateCalculations(badOptions, propChanged);
				rc?.CalcDefaults();

				checkForInputSync(true);

				ret = GetEngineResponse(replayChanges);
			}
			finally
			{
				reader.Close();
			}

			// Runs only on paths that reach the end of the try block, not on the early returns
			// above.
			resetCloneInProgress();
			NeedsNavigationRefresh();
			return ret;
		}



		/// <summary>
		/// Entry point for callers outside a postback, with no rejected options and no reported
		/// property change.
		/// </summary>
		internal void PerformPostUpdateCalculations()
		{
			performPostUpdateCalculations(new List<string>(), false);
		}


		/// <summary>
		/// Stateless:
		/// 		It is important that this method not rely on or update objects in the user state. 
		/// 	If a state change is necessary, please add a delegate that gets executed in the stateful 
		/// 	middle tier.
		/// </summary>
		private void performPostUpdateCalculations(List<string> badOptions, bool propChanged)
		{
			// The base-model flag and update timestamp are written before the hierarchy cascade,
			// so parents and children see the current values.
			setIsBaseModelSystemProp();
			UpdateTimestamp(SystemProperty.configupdatedon);

			if (!HierarchyChainUpdatedThisCycle)
			{
				CompatEngineGraph.Util.UpdateHierarchyChain(this, CompatEngineGraph.Util.CascadeDirection.All);
			}
			// Cleared so the next update cycle cascades the chain again.
			HierarchyChainUpdatedThisCycle = false;

			checkRuntimeOptionRecalc();
			checkForInputSync();

			// The argument is overwritten here, so compat is always true and UpdateCompatibility
			// runs on every call.
			propChanged = true;

			// Duplicate option ids are collapsed so each rejected option appears once in a single
			// Exclude message.
			UIMessageItem[] badOptionMessages = badOptions.Distinct().Select(opt => new UIMessageItem(ConfigObjectType.Option, opt)).ToArray();

			if (badOptionMessages.Length != 0)
				_messageSet.Add(UIMessageType.Exclude, ":RUL_MSG_CANTADD", badOptionMessages);

			runComboPriceRules();

			bool compat = propChanged || _hasPendingRecalc;
			if (compat) UpdateCompatibility();

			// Evaluate any object properties with an explicit notify expression
			if (_notifyEvalObj.Count > 0)
			{
				evalChangeNotifyProperties();
				UpdateErrorStatus();
			}

			// These flags last one update cycle only.
			_hasPendingRecalc = false;
			_forceModelSelection = false;
			_messageSet.RemoveIncompatibleSuggestions();
		}

		/// <summary>
		/// For each required USR or URM runtime category with no selection, imports the first list
		/// value from its cached runtime option. Null or whitespace values are skipped. Returns
		/// true if at least one selection was restored, and false when there are no runtime
		/// categories.
		/// </summary>
		private bool checkRequiredRuntimeCats()
		{
			if (!CategoryOptionInfo.HasRuntimeCategory()) return false;

			bool restored = false;
			foreach (IUserCategory cat in CategoryOptionInfo.EnumRuntimeCategories()
						.Where(rc => rc.Required && (rc.RuntimeType == RuntimeCategoryType.USR || rc.RuntimeType == RuntimeCategoryType.URM) && (rc.SelCount < 1)))
			{
				var ro = cat.GetRuntimeOptionCacheItem();
				string val = ro?.FirstListValue;

				if (!string.IsNullOrWhiteSpace(val))
				{
					ISelection defaultSelection = cat.RuntimeOptions.ImportOptions(this, ro, val.ToEnumerable()).FirstOrDefault();
					restored = restored || (defaultSelection != null);
				}
			}

			return restored;
		}


		/// <summary>
		/// Does nothing when the graph does not support hierarchy. A null predicate matches every
		/// selection. Only selections without a child configuration whose behaviour includes
		/// AutoCreateOnSelect are considered.
		/// </summary>
		internal void BackfillMissingChildConfigurations(Func<ConfigurableSelection, bool> fnPredicate = null, bool updateParentSelectionState = false)
		{
			if (!this.Graph.SupportsHierarchy)
				return;

			if (fnPredicate == null)
				fnPredicate = x => true;

			IMessageChannel log = MessageHelper.GetDiagOutputChannel();
			log.Send(2, () => $"Backfill: Begin [{Id}].");

			IEnumerable<ConfigurableSelection> matches =
				CategoryOptionInfo.EnumConfigurableSelections()
					.Where(x => !x.HasChildConfig && x.ChildConfigBehavior.HasFlag(ChildConfigBehavior.AutoCreateOnSelect))
					.Where(fnPredicate);

			foreach (ConfigurableSelection cs in matches)
			{
				// Each successful auto-creation marks the engine for validation, bumps the
				// child-config trigger cell for that column, and recomputes compatibility
				// immediately.
				if (this.Graph.TryAutoCreateChildConfig(cs, log, false, out ChildConfigAutoCreateResult autoCreateResult))
				{
					NeedsValidate = true;
					_fps?.IncrementChildConfigTriggerValue(cs.Category.PropSheetInfo.ChildConfigTriggerRow, cs.Col);
					UpdateCompatibility();
				}
			}

			log.Send(2, () => $"Backfill: Done [{Id}].");
		}



		/// <summary>
		/// Stores the current UTC time as an ISO 8601 string. Unlike most members above, this does
		/// not check _fps for null.
		/// </summary>
		public void UpdateTimestamp(SystemProperty sysProp)
		{
			_fps.SetSystemProperty(sysProp, DateTime.UtcNow.ToIso8601());
		}
	}
}
