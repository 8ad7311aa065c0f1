using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common.Configuration;
using Settings = Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Rules;

namespace Renlerio.MPC.Common
{
    [DebuggerDisplay("UserOption: {ClientId} ({Id}) - {Description}")]
    public class UserOption : IConfigObject, IUserOption, IUIElement
    {
        #region Constants

        /// <summary>
        /// Sentinel meaning no price is set. decimal.MinValue cannot be a real price, so it never
        /// collides with a computed one.
        /// </summary>
        public const decimal NoPrice = decimal.MinValue;

        #endregion

        #region Instance Data

        private readonly IMasterOption _master;
        private readonly IUserCategory _category;

        /// <summary>
        /// These snapshots of the last synced state drive SelCountChange, LockedChanged and Added.
        /// They only move in SyncLast.
        /// </summary>
        private int _lastSelCount;
        private int _nextInstanceId;
        private bool _lastLocked;

        #endregion

        #region Constructors

        /// <summary>
        /// Creating an option also registers it with its category through AssocOption, so the
        /// category knows it before any sort data or selection work runs.
        /// </summary>
        internal UserOption(IMasterOption master, IUserCategory category, decimal price)
        {
            _master = master;
            _category = category;
            category.AssocOption(this);
            Price = price;

            // Set SortData value, and ensure the current category's ActiveSortOrder has applied any initial values
            // for first use.
            UpdateSortData(true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Used during a Delete/Add sequence, so that we can present the correct Option Action on the client
        /// </summary>
        public bool IsBeingSwapped { get; private set; }

        public string Id => _master.Id;

        public string ClientId => _master.ClientId;

        public string TabId => _master.Category.ConfigTab.Id;

        public string HostOptionId => _master.HostOptionId;

        public SubCategory SubCategory => _master.SubCategory;

        public string Description => _master.Description;

        /// <summary>
        /// Gets the list price from the product price file or related price list - undiscounted
        /// Plus any undiscounted "model-derived price adder"
        /// </summary>
        /// <remarks>For a multi-selectable option, this value will not reflect the extra charges for multiple selectiones.
        /// Use <see cref="Selection"/>.ListPrice for that purpose</remarks>
        public decimal ListPrice => _master.ListPrice; 

        public decimal Price { get; private set; }

        /// <summary>
        /// Price from the previous transaction.
        /// </summary>
        /// <remarks>For a multi-selectable option, this value will not reflect the extra charges for multiple selectiones.
        /// Use <see cref="Selection"/>.LastPrice for that purpose</remarks>
        public decimal LastPrice { get; private set; }

        public string LongDescription => _master.LongDescription;

        public string ImageUrl => _master.ImageUrl;

        public bool IsStandard => _category.Model.IsModelVariant ? IsVariantStandard : IsBaseStandard;

        public bool IsBaseStandard => _master.IsBaseStandard;

        public bool IsVariantStandard => _master.VariantStandardIds.Any(x => string.Equals(x, _category.Model.ModelVariantId, 
            StringComparison.OrdinalIgnoreCase));

        public bool IsInRule => _master.IsInRule;

        public bool IsSearchable => _master.IsSearchable;

        public int SeqNo => _master.SeqNo;

        /// <summary>
        /// Gets the number of selections associated with the option.
        /// </summary>
        public int SelCount => _category.Selections.GetOptionSelCount(ClientId);

        /// <summary>
        /// This is true after any add or delete since the last SyncLast. Added narrows it to an
        /// increase only.
        /// </summary>
        protected bool SelCountChange => SelCount != _lastSelCount;

        public bool PriceChanged => Price != LastPrice;

        public OptionSortData SortData { get; private set; }

        protected internal IMasterOption Master => _master;
        public IUserCategory Category => _category;
        #endregion

        protected string SSeriesId => _category?.Model?.SeriesId;


        #region IUIElement Implementation

        /// <summary>
        /// Gets a value indicating whether the option has been excluded by a rule or category rule evaluation.
        /// </summary>
        /// <remarks>An option regex might indicate that the option is excluded, however this would
        /// not be the case until the option regex was evaluated and the resulting <see cref="CEngine.ValueSetId"/> evaluated.</remarks>
        public virtual bool Excluded => false;

        /// <summary>
        /// Gets a value indicating whether the option is required.
        /// </summary>
        public virtual bool Required => false;

        /// <summary>
        /// Gets a value indicating whether the option is labeled as excluded because the category is excluded.
        /// </summary>
        public virtual bool ExcludedByCategory => false;

        /// <summary>
        /// Determines whether the option is either excluded or excluded by category (they are both considered
        /// the same from a UI perspective).
        /// </summary>
        public bool UIExcluded => Excluded || ExcludedByCategory;


        public virtual bool Error
        {
            get
            {
                // Return true if an excluded option is selected or the option is required, but not selected.
                return (UIExcluded && SelCount > 0) || (Required && SelCount == 0);
            }
        }

        public virtual bool Locked =>
            _category.DisplayState == ClientDisplayState.CategoryLocked ||
            _category.DisplayState == ClientDisplayState.CategoryOptionLocked;

        /// <summary>
        /// Options hidden by the category never report a UI change, even when their selection count
        /// or price moved.
        /// </summary>
        public virtual bool UIChange => !_category.HideOptions && (SelCountChange || PriceChanged);

        public bool LockedChanged => Locked != _lastLocked;

        public bool Allowed => !Excluded || AllowIncompatOption;

        public virtual bool OverrideIncompatOptionBehavior => _category.OverrideIncompatOptionBehavior;

        public virtual bool AllowIncompatOption => _category.AllowIncompatOption;

        public virtual bool ShowIncompatOption => _category.ShowIncompatOption;

        public virtual bool HideIncompatOption => _category.HideIncompatOption;

        /// <summary>
        /// Added compares against the last synced count. A delete followed by an add before sync
        /// therefore reads as not added when the counts end equal.
        /// </summary>
        public bool Added => SelCount > _lastSelCount;

        public virtual void SyncLast()
        {
            _lastLocked = Locked;
            _lastSelCount = SelCount;
            LastPrice = Price;
        }

        public void SyncLastPrice()
        {
            LastPrice = Price;
        }

        public virtual bool RequiresPostback => false;

        public virtual void PopulateMessageSet(UIMessageSet messageSet, string selectionId = null)
        {
            if (selectionId != null && _category.IsConfigurable && GetSelectionById(selectionId) is ConfigurableSelection selection
                && selection.HasChildConfigError)
            {
                selection.GetChildConfigErrorMessage(messageSet);
                selection.GetConstraintErrorMessage(messageSet);
            }
        }
        #endregion


        #region Public Methods

        public void UpdateSortData(bool refreshData)
        {
            SortData = _category.ActiveSortOrder.GetOptionSortData();
            // OptionSortData.Null is a shared placeholder, so refreshing it would write option
            // values into an object every option shares.
            if (refreshData && SortData != null && !ReferenceEquals(OptionSortData.Null, SortData))
            {
                SortData.RefreshValues(this);
            }
        }

        public IEnumerable<ISelection> EnumSelections() => _category.Selections.EnumSelectionsForOption(ClientId);

        public IEnumerable<ISelection> EnumSelections(Func<ISelection, bool> predicate) => EnumSelections().Where(predicate);

        public Selection GetSelectionByIndex(int index)
        {
            return _category.Selections.GetByIndex(_master.ClientId, index);
        }

        public Selection GetSelectionById(string selectionId)
        {
            return _category.Selections.GetById(selectionId);
        }

        public decimal UpdatePrice(decimal newPrice)
        {
            // The price the caller passes in is adjusted by the category's CalcPrice with this
            // option's factors. The stored Price can therefore differ from newPrice.
            Price = _category.CategoryOptionInfo.CalcPrice(newPrice, _master.PriceFactors);
            return Price;
        }

        /// <summary>
        /// Retrieves a bone-stock property value for the gven property ID, according to what price list is active
        /// </summary>
        /// <param name="propId"></param>
        /// <remarks>Prefer this to calling <see cref="Master.GetPriceListPropValue(string)"/> directly, as the former
        /// will track references for auditing as code in <see cref="CompatEngine"/> which is routinely expected to
        /// call it for you</remarks>
        /// <returns></returns>
        public string GetPriceListPropValue(string propId) => Master.GetPriceListPropValue(propId);

        /// <summary>
        /// Adds a selection of this option to the user's configuration.
        /// </summary>
        public ISelection AddToConfig(IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null, 
            CompatEngine.DelayRecalcContext delayRecalcContext = null, UserRule triggeringRule = null)
        {
            Selection newSelection = null;

            // A second selection is allowed only for multi-option categories, or for runtime
            // categories that are not multi-select. Any other repeat add is logged and returns
            // null.
            bool okayToAdd = SelCount == 0 || _category.IsMultiOption || (_category.IsRuntimeCategory && !_category.IsMultiSelect);

            Spew.WriteLine(() => $"cc === [{SSeriesId}] {(triggeringRule != null ? $"Rule <{triggeringRule.Id}> - " : string.Empty)} UserOption.AddToConfig() - okay to add? {okayToAdd}");

            if (okayToAdd)
            {
                newSelection = addToConfigImpl(default(int?), runtimePropOverrides, delayRecalcContext);
            }
            else
            {
                Log.Write("Attempting to add duplicate option: " + Id, LogVerbosity.Debug);
            }

            return newSelection;
        }

        /// <summary>
        /// Used only by the critial compat recalc code within <see cref="Selection.InitFieldsAndProperties"/>.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="runtimePropOverrides"></param>
        /// <param name="delayRecalcContext"></param>
        /// <returns></returns>
        internal Selection AddToConfig(string clientId, 
            IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null,
            CompatEngine.DelayRecalcContext delayRecalcContext = null)
        {
            // Reuses the instance id encoded in an existing client id, so the recreated selection
            // keeps its identity instead of taking the next counter value.
            int? instanceId = Selection.ExtractInstanceId(clientId);

            var result = addToConfigImpl(instanceId, runtimePropOverrides, delayRecalcContext);

            return result;
        }

        private Selection addToConfigImpl(int? instanceId, IEnumerable<KeyValuePair<string, object>> runtimePropOverrides, 
            CompatEngine.DelayRecalcContext delayRecalcContext = null)
        {
            Debug.WriteLine("ADD OPTION: " + Id + ", Engine: " + Category.CompatEngine.Id + " ( " + Description + " )");
            Spew.WriteLine(() => "cc ADD OPTION: " + Id + ", Engine: " + Category.CompatEngine.Id + " ( " + Description + " )");

            var engine = _category.CompatEngine;

            // The change is registered before any swap or selection work, so rule tracking sees
            // the add even if a swap deletes other options first.
            engine.RulesExecutionMgr.RegisterChangeForUserOption(TrackedChangeType.Add, this);
            delayRecalcContext?.AddOption(this);

            // Swap checks run before the new selection exists, so the category or its at-most-one
            // groups can delete the current holder first.
            _category.CheckForSwap();

            if (_category is IRuleTarget cat && cat.AtMostOneGroups != null)
            {
                foreach (var group in cat.AtMostOneGroups)
                {
                    group.CheckForSwap(cat);
                }
            }

            if (this is IRuleTarget opt && opt.AtMostOneGroups != null)
            {
                foreach (var group in opt.AtMostOneGroups)
                {
                    group.CheckForSwap(opt);
                }
            }

            Selection sel = createSelection(instanceId ?? IncrementNextInstanceId(), runtimePropOverrides, delayRecalcContext);

            MessageHelper.GetDiagOutputChannel().Send(
                (int)VerbosityLevel.NORMAL,
                () => $"Option: Add. {sel.Id} ({sel.ClientId})",
                MessageType.Info);

            // We only do the prop spill and the XREF processing once, at the topmost level on the phony option. The main reason for this is so that 
            // on keyless works we don't stamp the XREF stuff twice into the same row. Even in keyed quotes though we might as well collapse to one level,
            // as we'll keep it within a single UpdateCompatibility call - theoretically that sounds more performant.
            if (!engine.IsProcessingOptionXRef && sel != null && !engine.CreatingInitialSelections)
            {
                CheckXrefs(delayRecalcContext);
            }

            if (!engine.IsProcessingOptionXRef)
            {
                engine.IsSwappingOption = false;
            }

            // The recalc runs at once unless batching is enabled and a delay context is given. In
            // that case the context collects this option for a later pass.
            if (Settings.ExpSettings.Site.CPQ.BatchOption == Settings.BatchOption.None || delayRecalcContext == null)
            {
                engine.UpdateCompatibility(new[] { this }, engine.IsSwappingOption);
            }

            // Need to trigger any combo price rules that would be affected by this category
            // change before performing the actual recalc/update. Otherwise, there is a possibility
            // that the category change will have triggered a batched delayed recalcualtion pass
            // and the combo price rules with transient required partials would get executed/fired
            // at the wrong time resulting in invalid price rule executions.
            if (engine.ComboPriceEngine.AffectsTarget(Id, out var ruleIds))
            {
                engine.AddPriceRuleToRun(ruleIds);
            }

            engine.AddTouchedItem(this);

            return sel;
        }

        private Selection createSelection(int instanceId, IEnumerable<KeyValuePair<string, object>> runtimePropOverrides,
            CompatEngine.DelayRecalcContext delayRecalcContext = null)
        {
            // Selection sequence numbers begin at 3 plus the number of selections already in the
            // category. For example, with 2 existing selections the new one gets 5.
            int seqNo = 3 + _category.SelCount;

            Selection sel = _category.IsConfigurable
                ? new ConfigurableSelection(this, instanceId, seqNo)
                : new Selection(this, instanceId, seqNo);

            bool recyleFromDeleted = false;
            // The selection must be in the category before its properties initialise, because
            // initialisation can rely on the category's selection state.
            _category.AddSelection(sel);

            if (delayRecalcContext != null)
            {
                sel.InitProperties_NoAutoRecalc(runtimePropOverrides, delayRecalcContext);
            }
            else
                sel.InitProperties(runtimePropOverrides);

            // For runtime categories, the RID value stamped in the initial config table entry is own RID value,
            // and we get it added back to the delete engines delete list if they drop off that runtime category.
            // We need to check for an opt/selection in the deleted list with a matching RID, and if so
            // carry over RID value and repopulate back onto FPS.
            if (!_category.CompatEngine.ParseComplete && _category.IsRuntimeCategory &&
                _category.Selections.HasDeletedSelections)
            {
                var deletedItem = _category.Selections.EnumDeletedSelections()
                    .FirstOrDefault(x => x.Selection.Id == sel.Id);
                if (deletedItem != null)
                {
                    sel.RecordId = deletedItem.Selection.RecordId;
                    recyleFromDeleted = true;

                    if (deletedItem.RuntimeInputPropertyValues?.Count > 0)
                    {
                        foreach (var inputInfo in deletedItem.RuntimeInputPropertyValues)
                        {
                            _category.CompatEngine.Fps.SetProperty(inputInfo.Value, inputInfo.Key.Row, sel.Col);
                        }
                    }
                }
            }

            // Only selections not recovered from the deleted list take their record id from the
            // history lookup.
            if (!recyleFromDeleted)
            {
                sel.RecordId = _category.CompatEngine.RecordIdHistory.LookupPreviousRid(sel);
            }

            return sel;
        }

        /// <summary>
        /// Returns the current id and advances the counter only for popup categories. Every other
        /// category reuses instance id 0.
        /// </summary>
        internal int IncrementNextInstanceId()
        {
            int instanceId = _nextInstanceId;

            if (_category.IsPopupCategory) _nextInstanceId++;
            return instanceId;
        }

        /// <summary>
        /// Deletes the indicated selection from the user's configuration.
        /// </summary>
        /// <param name="selectionKey">The selection key, which may be null.</param>
        /// <remarks>If a selection key is not specified, or <see cref="Category.SelCount"/> has a value of 1,
        /// then all selections for the option are deleted. If the specified key is not found, no selections
        /// will be deleted.</remarks>
        public void DeleteFromConfig(string selectionKey = null, UserRule triggeringRule = null)
        {
            DeleteFromConfigImpl(selectionKey);
        }

        protected virtual void DeleteFromConfigImpl(string selectionKey)
        {
            IMessageChannel diagOutputChannel = MessageHelper.GetDiagOutputChannel();

            CompatEngine engine = _category.CompatEngine;

            // With a null key, every selection of the option is removed. With a null key and no
            // selections, the method returns without a recalc.
            if (selectionKey == null && SelCount > 0)
            {
                diagOutputChannel.Send((int)VerbosityLevel.NORMAL,
                    () => $"Option: Remove all. {Id} ({ClientId})",
                    MessageType.Info);

                Debug.WriteLine("DELETE OPTION (All): " + Id + ", Engine: " + engine.Id + " ( " + Description + " )");
                Spew.WriteLine(() => "cc DELETE OPTION (All): " + Id + ", Engine: " + engine.Id + " ( " + Description + " )");
                _category.DeleteOption(ClientId);

                engine.RulesExecutionMgr.RegisterChangeForUserOption(TrackedChangeType.Remove, this);
                
                if (this is UserRuleOption ruleOpt)
                {
                    // A swap delete is not counted as a loop. Repeated deletes caused by the same
                    // adding option raise DeleteLoopCount, and a different adder resets it to 1.
                    if (!IsBeingSwapped)
                    {
                        if (_category.CompatEngine.AddingOptionId == ruleOpt.DeletedById)
                            ruleOpt.DeleteLoopCount++;
                        else
                        {
                            ruleOpt.DeleteLoopCount = 1;
                            ruleOpt.DeletedById = engine.AddingOptionId;
                        }
                    }

                    // The swap flag is cleared only on this branch and only for rule options.
                    IsBeingSwapped = false;
                }
                _nextInstanceId = 0; // reset the InstanceId so we don't end up incrementing up to the maximum value.
            }
            else if (selectionKey != null)
            {
                Selection sel = _category.Selections.GetById(selectionKey);
                if (sel == null)
                {
                    diagOutputChannel.Send(
                        (int)VerbosityLevel.NORMAL,
                        () => $"Option: Remove; option not found ({selectionKey}).",
                        MessageType.Info);
                }
                else
                {
                    diagOutputChannel.Send((int)VerbosityLevel.NORMAL,
                        () => $"Option: Remove. {sel.Id} ({sel.ClientId})",
                        MessageType.Info);

                    Debug.WriteLine("DELETE OPTION: " + Id + ", Engine: " + engine.Id + " ( " + Description + " )");
                    Spew.WriteLine(() => "cc DELETE OPTION: " + Id + ", Engine: " + engine.Id + " ( " + Description + " )");
                    _category.DeleteSelection(sel);
                }
            }
            else
            {
                return;
            }

            // The recalc runs in toggle mode for swaps, for single-select fixes, and when a
            // required category loses an option while an incompatible option is being added.
            bool toggle = engine.IsSwappingOption 
                || (!_category.IsMultiSelect && engine.IsFixing)
                || (_category.Required && engine.IsAddingOptionIncompatible);

            // We only do the prop spill and the XREF processing once, at the topmost level on the phony option. The main reason for this is so that 
            // on keyless works we don't stamp the XREF stuff twice into the same row. Even in keyed quotes though we might as well collapse to one level,
            // as we'll keep it within a single UpdateCompatibility call - theoretically that sounds more performant.
            if (!engine.IsProcessingOptionXRef && _category.XrefType != null) checkXrefsImpl(Id, true);

            engine.UpdateCompatibility(new[] { this }, toggle);

            // Need to trigger any combo price rules that would be affected by this category
            // change before performing the actual recalc/update. Otherwise, there is a possibility
            // that the category change will have triggered a batched delayed recalcualtion pass
            // and the combo price rules with transient required partials would get executed/fired
            // at the wrong time resulting in invalid price rule executions.
            if (engine.ComboPriceEngine.AffectsTarget(Id, out var ruleIds))
            {
                engine.AddPriceRuleToRun(ruleIds);
            }

            engine.AddTouchedItem(this);
        }

        // This keeps the Delete/Add swap behavior fully within that category, shielding outside
        // categories from this behavior exposure.
        /// <summary>
        /// Used when <see cref="Category.IsMultiOption"/> is <see langword="false"/> on the current category. Performs
        /// a delete-then-add operation, preserved so that it only generates a single recalc event - secondarily
        /// to smooth out situations where a compat rule, even non-repeatable, has been set up to self-exclude. It may be the
        /// case that this original desire is no longer pertinent and we can always perform a normal swap.
        /// </summary>
        internal void DeleteForSwap()
        {
            // The swap flags are set only when there is something to delete, so an empty option
            // leaves the engine's swap state unchanged.
            if (SelCount > 0)
            {
                IsBeingSwapped = true;
                _category.CompatEngine.IsSwappingOption = true;
                DeleteFromConfig(null);
            }
        }

        #endregion Public Methods

        #region Xref
        public void CheckXrefs(CompatEngine.DelayRecalcContext delayRecalcContext = null)
        {
            checkXrefsImpl(Id, false, -1, string.Empty, delayRecalcContext);
        }

        private void checkXrefsImpl(string optId, bool doDelete = false, int xrefFieldIndex = -1, string excludeId = "", 
            CompatEngine.DelayRecalcContext delayRecalcContext = null)
        {
            if (!_master.HasXref) 
                return;

            var categoryOptions = _category.CategoryOptionInfo;

            CompatEngine engine = categoryOptions.CompatEngine;

            try
            {
                // On the first call, matches may be found in either column. A recursive call with
                // an index only follows rows whose XrefID is the id, skipping the option that
                // started the chain.
                string recurSuffix = xrefFieldIndex == -1 ? "x.OptionID = @ID OR x.XrefID = @ID" : "x.XrefID = @ID AND x.OptionID <> @ExcludeID";
                // Yield all the associated XREF options based on the current option ID (for either XREF field
                var SqlCommand = "SELECT x.OptionID, x.XrefID FROM dbo.CT_OptionXrefRule x INNER JOIN CT_Option o ON x.PublishSetID = o.PublishSetID AND x.XrefID = o.OptionID WHERE x.PublishSetID = " +
                        engine.PublishSetId + " AND " + recurSuffix + " ORDER BY o.OptSeqNo";

                using (var cmd = new DataCommand(SqlCommand))
                {
                    cmd.AddParameter("@ID", DataType.String, 30).Value = optId;
                    if (xrefFieldIndex != -1)
                    {
                        // The ExcludeID parameter is bound only when that clause is present in the
                        // query text.
                        cmd.AddParameter("@ExcludeID", DataType.String, 30).Value = (object)excludeId ?? DBNull.Value;
                    }
                    var options = new List<UserOption>();
                    // This flag stops nested adds and deletes from running xref processing again.
                    // The finally block always clears it, even on the early returns.
                    engine.IsProcessingOptionXRef = true;
                    using (var reader = (Microsoft.Data.SqlClient.SqlDataReader)Data.GetDataReader(cmd))
                    {
                        if (!reader.Read())
                            return;

                        if (xrefFieldIndex == -1)
                        {
                            // If this is the first call, we set the index to which XREF field the current option ID was
                            // found in, so we can compare that back during subsequent calls
                            xrefFieldIndex = optId.AreEqual(reader.GetString(0)) ? 1 : 0;
                        }

                        // For the actual XREF XML rule option, we won't have a selection yet when this code is running in CreatingInitialSelections.
                        // In that case, we have to get the full list of related options no matter what. If we are doing deletes though, we need all 
                        // the options regardless.
                        bool needOptsWithoutSelections = !doDelete && xrefFieldIndex == 1;

                        do
                        {
                            // The ID of the option that is associated with the current option based on the Xref rule
                            string xrefOptionId = reader.GetString(xrefFieldIndex);

                            UserOption opt = categoryOptions.GetOptionById(xrefOptionId);

                            if (opt == null)
                                continue;

                            // Bail out if a selection already exists for the option name queried for 
                            if (needOptsWithoutSelections)
                            {
                                // When adding from the OptionID side, one already selected partner
                                // means the xref is already satisfied, so the whole pass stops.
                                if (opt.SelCount > 0)
                                    return;
                            }

                            options.Add(opt);
                        } while (reader.Read());
                    }

                    if (options.Count > 0)
                    {
                        // For operations involving adding options in parallel with an excluded state (which is what happens in checkXrefsImpl code),
                        // run two passes.  On the first pass, attempt to add the non-excluded opts, and for AddImplies stamping, bail on first opt in
                        // the related list that can be added.  In other words, we do not want to run the primary op option's XREF rule and add all related
                        // options generically - in that case we just want to add one related option.  
                        // The point here is that we want to avoid situations where the same related option group is used to pattern match two distinct
                        // opposite facing rules -- for example use of the same xref as the XREF for both an 'Excludes' rule and an 'Includes' rule.  Unless
                        // other code is updated to get better pattern matching relating rule attributes back to the set of related options,
                        // the current approach is good enough.
                        int loops = !doDelete && xrefFieldIndex != 0 ? 2 : 1; // HOWEVER, if the xref is attached to the ExcludeRule, we want the Excluded opts added INSTEAD - otherwise it won't function as implied (or mandatory)
                        for (int loop = 1; loop <= loops; loop++)
                        {
                            if (doDelete)
                            {
                                foreach (UserOption opt in options)
                                {
                                    opt.DeleteFromConfig(null);
                                }
                            }
                            else
                            {
                                foreach (UserOption opt in options.Where(o => o.SelCount == 0))
                                {
                                    // A "loop" of 1 indicates stamping the allowed options, i.e. Exclude="0", and a loop of 2 stamps the excluded options XREF
                                    if (((!opt.Excluded || xrefFieldIndex == 0) || loop == 2) && opt.AddToConfig(null, delayRecalcContext) != null)
                                    {
                                        if (xrefFieldIndex == 1)
                                        {
                                            // After the first successful add from the OptionID
                                            // side, the method follows the partner's reverse links
                                            // and then stops, so only one related option is added.
                                            checkXrefsImpl(opt.Id, false, 0, Id, delayRecalcContext);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                engine.IsProcessingOptionXRef = false;
            }
        }
        #endregion
    }
}
