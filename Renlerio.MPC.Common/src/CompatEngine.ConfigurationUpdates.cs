/*
 * Applies client postbacks to a CompatEngine configuration by walking an XmlReader positioned on a
 * changes or options element. updateConfiguration_Changes handles each change element by the first
 * character of its id (series, model, property, category, option, none-option or option-by-id),
 * while updateConfiguration_Options handles add and clone elements with repeat counts, attached
 * property values and target positions. Both can defer recalculation through a DelayRecalcContext,
 * depending on the site BatchOption, and flush it once at the end. Cloning a configurable
 * selection copies its child engine tree through cloneEngine and records the new engines in
 * _newEngines until resetCloneInProgress clears their clone flag.
 */
using Renlerio.CalcEngine;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.StateManagement.Undo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace Renlerio.MPC.Common
{
    public sealed partial class CompatEngine : IDisposable, ICompatEngine
    {
        /// <summary>
        /// Consumes a whole changes element and returns null with done false, unless a series or
        /// model selection ends processing early with a page response and done true; any change
        /// elements after that one are left unread.
        /// </summary>
        private ConfiguratorResponseBase updateConfiguration_Changes(XmlReader vr, IMessageChannel channel, List<string> badOptions, ref bool propChanged, out bool done)
        {
            // Created lazily, only in Hybrid batch mode, and shared by every option add in this
            // call so that the finally block can run one combined recalculation.
            CompatEngine.DelayRecalcContext delayRecalcContext = null;
            try
            {
                vr.ReadStartElement("changes");
                // Each pass must leave the reader on the next sibling, so a non-change element or
                // the closing tag ends the loop.
                while ("change" == vr.Name)
                {
                    string id = readAttribute(vr, "id", string.Empty);
                    var runtimeCatId = readAttribute(vr, "runtimeCatId", string.Empty);
                    bool isRuntimeSelection = !string.IsNullOrEmpty(runtimeCatId);
                    bool resetProp = false;
                    // The id must match the postback pattern, because its named groups clientId
                    // and propId are read further down; a failed match aborts the whole batch with
                    // an exception.
                    var matchId = _cfgPostback.Match(id);
                    if (!matchId.Success) throw new Exception("Unable to process change postback.");

                    // RECALC is a pseudo-id that forces a full compatibility update and clears the
                    // pending-recalc flag without touching any selection.
                    if ("RECALC".IsEqualTo(id))
                    {
                        this.UpdateCompatibility(null, false, 0);
                        _hasPendingRecalc = false;
                        // RECALC and SETTING carry only attributes, so a single Read moves past
                        // them to the next change.
                        vr.Read();
                        continue;
                    }
                    if ("SETTING".IsEqualTo(id))
                    {
                        var setting = readAttribute(vr, "setting", string.Empty);
                        var value = readAttribute(vr, "value", string.Empty);

                        // A locked configuration ignores both settings; otherwise each setting
                        // updates LockState and IsDraft together so that they stay opposite.
                        if (this.LockState != ConfigLockState.Locked)
                        {
                            switch (setting)
                            {
                                case "LockOnSave":
                                    // For example value "true" gives LockOnSave with IsDraft
                                    // false, and anything else gives Unlocked with IsDraft true.
                                    this.LockState = value.SafeConvertToBool() ? ConfigLockState.LockOnSave : ConfigLockState.Unlocked;
                                    this.IsDraft = !(value.SafeConvertToBool());
                                    break;
                                case "DraftMode":
                                    this.IsDraft = value.SafeConvertToBool();
                                    // The inverse mapping of LockOnSave: draft mode on means
                                    // Unlocked, draft mode off means LockOnSave.
                                    LockState = value.SafeConvertToBool() ? ConfigLockState.Unlocked : ConfigLockState.LockOnSave;
                                    break;
                            }
                        }

                        vr.Read();
                        continue;
                    }

                    string clientId = matchId.Groups["clientId"].Value;
                    // The first character of the id selects the kind of control the change came
                    // from, and it drives both the switch below and the client-id extraction.
                    var prefix = (ControlIdPrefix) id[0];
                    switch (prefix)
                    {
                        case ControlIdPrefix.Series:
                            {
                                SeriesIdentifier ser = IdentifiersUtil.GetSeriesFromCache(clientId);
                                // A series can be chosen only while none is set; a later request
                                // is only reported as a warning and answered with a
                                // NullConfiguratorResponse.
                                if (SeriesIdentifier.Unspecified == _seriesId)
                                {
                                    channel.Send(() => "Selecting series: " + ser.SeriesId, MessageType.Info);
                                    // initEngine receives no model, so the engine is set up for
                                    // the series alone before prepareForUI builds the next page.
                                    this.initEngine(IdentifiersUtil.GetSeriesFromCache(clientId), PriceListModelIdentifier.Unspecified, -1, false);
                                    this.prepareForUI();

                                    done = true;
                                    return new NewPageConfiguratorResponse();
                                }

                                channel.Send(() => $"Attempting to select series: {ser.SeriesId}; aborted.  Series '{_seriesId.SeriesId}' already selected.", MessageType.Warning);
                                done = true;
                                return new NullConfiguratorResponse();
                            }
                        case ControlIdPrefix.Model:
                            var modelVariantId = readAttribute(vr, "modelVariantId", null);
                            // setModelImpl returns true when it initialised or switched the model,
                            // which requires a new page; false means the model was already fixed.
                            if (this.setModelImpl(clientId, modelVariantId, channel))
                            {
                                done = true;
                                return new NewPageConfiguratorResponse();
                            }
                            else
                            {
                                // didn't do anything
                                done = true;
                                return new NullConfiguratorResponse();
                            }
                        case ControlIdPrefix.Property:
                            // Only the literal "true" requests a reset; any other value, or a
                            // missing attribute, sets the posted value instead.
                            resetProp = readAttribute(vr, "reset", "false") == "true";
                            break;
                    }

                    // Steps from the change start tag into its content, and MoveToContent skips
                    // whitespace so that Value is the posted text.
                    vr.Read();
                    vr.MoveToContent();
                    var postedValue = vr.Value;

                    // Checkbox-style controls post "true" when ticked; any other text, including
                    // "True", counts as unticked.
                    var isChecked = postedValue == "true";
                    NeedsValidate = true;

                    // some options handle adds directly (like multi-options), but
                    // properties still need a clientId mapping to a UserOption.
                    // the idea here is that the first character of the clientId
                    // defines what kind of clientId we are dealing with.  we want
                    // to extract the category clientId always when dealing with a 
                    // property or option.  when dealing with an add, the subscript
                    // will be passed as-is.
                    string extractedClientId = (
                        ControlIdPrefix.OptionById == prefix || isRuntimeSelection ? clientId : clientId.Substring(0, ControlIdPrefix.Category == prefix || ControlIdPrefix.NoneOption == prefix ? 3 : 4)
                    );

                    // For example, for a clientId "abcd5" the extracted id is "abc" under the
                    // Category or NoneOption prefix and "abcd" under the others, while OptionById
                    // and runtime selections keep "abcd5" unchanged.
                    if (ControlIdPrefix.Property == prefix)
                    {
                        var option = CategoryOptionInfo.GetOptionByClientId(extractedClientId);
                        // The option is found through the shortened id, and the specific selection
                        // through the full clientId.
                        var sel = option.GetSelectionById(clientId);
                        if (sel != null)
                        {
                            if (resetProp)
                            {
                                // Reset is passed the whole id, while a normal update uses the
                                // propId group captured by the postback pattern.
                                this.resetSingleProperty(id, channel);
                            }
                            else
                            {
                                var propId = matchId.Groups["propId"].Value;
                                this.setPropertyValue(sel, propId, postedValue);
                            }
                            propChanged = true;
                            // Moves focus to the edited selection whether or not the property was
                            // reset.
                            sel.Category.ActiveObject = sel;
                            if (sel is ConfigurableSelection cSel && cSel.HasChildConfig)
                            {
                                // Bumping the child-config trigger cell for this column marks the
                                // selection's child configuration as needing attention after the
                                // property edit.
                                Fps.IncrementChildConfigTriggerValue(sel.Category.PropSheetInfo.ChildConfigTriggerRow, sel.Col);
                            }
                        }
                    }
                    else if (ControlIdPrefix.Category == prefix)
                    {
                        var category = CategoryOptionInfo.GetCategoryByClientId(extractedClientId);
                        // A ticked category checkbox adds the category to the configuration, and
                        // an unticked one removes it.
                        if (isChecked)
                        {
                            category.AddToConfig();
                        }
                        else
                        {
                            category.DeleteFromConfig();
                        }
                    }
                    else if (ControlIdPrefix.Option == prefix || isRuntimeSelection)
                    {
                        // Runtime selections go through this branch regardless of their prefix
                        // character, because isRuntimeSelection is tested alongside the Option
                        // prefix.
                        if (!isChecked)
                        {
                            // The full clientId identifies one concrete selection; when none is
                            // found, evalRemoveOption is given the option ids so it can remove by
                            // option instead.
                            var selToDelete = CategoryOptionInfo.GetSelectionByClientId(clientId);
                            if (selToDelete != null)
                            {
                                // Runtime removal tracking is recorded before the selection is
                                // removed.
                                this.trackRuntimeOptionDelete(selToDelete);
                                this.evalRemoveOption(extractedClientId, clientId);

                                UndoContext.Current?.Add(() => new RemoveSelectionChange(selToDelete));
                            }
                            else
                            {
                                var opt = this.evalRemoveOption(extractedClientId, clientId);
                                // An undo entry is added only when evalRemoveOption returned the
                                // removed option.
                                if (opt != null) UndoContext.Current?.Add(() => new RemoveOptionChange(opt));
                            }

                        }
                        else
                        {

                            if (delayRecalcContext == null && ExpSettings.Site.CPQ.BatchOption == BatchOption.Hybrid)
                            {
                                delayRecalcContext = new DelayRecalcContext(this);
                            }

                            // runtimeCatId is empty for ordinary options, so the category is
                            // looked up from that attribute whatever its value.
                            var cat = this.getCategoryByClientId(runtimeCatId);
                            // Passing the shared delay context lets Hybrid mode batch the
                            // recalculation of several adds in one postback.
                            var newSel = this.addOption(extractedClientId, cat, delayRecalcContext);

                            //Set focuse on new object.
                            if (newSel != null)
                            {
                                newSel.Category.ActiveObject = newSel;
                                // The undo entry captures the new selection so that the add can be
                                // reversed.
                                UndoContext.Current?.Add(() => new AddSelectionChange(newSel));
                            }
                        }
                    }
                    else if (ControlIdPrefix.NoneOption == prefix)
                    {
                        var cat = this.getCategoryByClientId(extractedClientId);
                        // evalNoneOption is called even when the category lookup returns null, but
                        // the undo entry is recorded only for a real category.
                        this.evalNoneOption(cat);
                        if (cat != null) UndoContext.Current?.Add(() => new NoneOptionChange(cat));
                    }
                    else if (ControlIdPrefix.OptionById == prefix)
                    {
                        // OptionById carries a database option id rather than a client id, so the
                        // option is loaded first and its ClientId is then resolved to an option
                        // and category pair.
                        var opt = CategoryOptionInfo.LoadOptionById(extractedClientId);

                        if (opt != null)
                        {
                            if (delayRecalcContext == null && ExpSettings.Site.CPQ.BatchOption == BatchOption.Hybrid)
                            {
                                delayRecalcContext = new DelayRecalcContext(this);
                            }

                            var resolve = this.resolveOptAndCat(ControlIdPrefix.Option, null, opt.ClientId);
                            var resolvedOpt = resolve.Item1;
                            var cat = resolve.Item2;

                            // Unlike the Option branch, this path adds through evalAddOption with
                            // the resolved category, and it does not move focus to the new
                            // selection.
                            var newSel = this.evalAddOption(ControlIdPrefix.Option, cat, resolvedOpt, delayRecalcContext);
                            if (newSel != null) UndoContext.Current?.Add(() => new AddSelectionChange(newSel));
                        }
                        else
                        {
                            Log.WriteError($"Option '{extractedClientId}' does not exist; unable to add it to the configuration.");
                            // Unknown option ids are logged and reported back through badOptions
                            // instead of stopping the remaining changes.
                            badOptions.Add(extractedClientId);
                        }
                    }
                    // multi-options are handled in the options branch.

                    if (XmlNodeType.EndElement != vr.NodeType) vr.Read();
                    // The preceding Read skips the posted text node when the reader is still on
                    // it; the change end tag is then consumed so the loop test sees the next
                    // sibling.
                    vr.ReadEndElement();
                }

                // Consumes the closing changes tag; this is reached only when no early return
                // happened.
                vr.ReadEndElement();
                done = false;
                return null;
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, so deferred Hybrid
                // recalculation always takes place once.
                delayRecalcContext?.FinalRecalc();
            }

        }

        /// <summary>
        /// Returns true after initialising a first model or completing a model change, and false
        /// with a warning when a model is already set and no change is in progress.
        /// </summary>
        private bool setModelImpl(string modelId, string modelVariantId, IMessageChannel channel)
        {
            // The model is resolved within the current series, so a series must already be chosen.
            PriceListModelIdentifier model = new PriceListModelIdentifier(IdentifiersUtil.GetModelFromCache(_seriesId.SeriesId, modelId), modelVariantId);

            // First-time selection: the engine is initialised for the current series and the new
            // model with no existing configuration to carry over.
            if (PriceListModelIdentifier.Unspecified == _modelId)
            {
                channel.Send(() => "Selecting model: " + model.ModelId, MessageType.Info);
                if (!string.IsNullOrEmpty(modelVariantId)) channel.Send(() => "Selecting model variant: " + modelVariantId, MessageType.Info);
                channel.Send(() => $"Selecting price list: {model.PriceList.Id} ({model.PriceList.Name})", MessageType.Info);

                this.initEngine(_seriesId, model, -1, false);

                return true;
            }
            else if (this.IsModelChangeInProgress)
            {
                channel.Send(() => "Selecting model: " + model.ModelId, MessageType.Info);
                if (!string.IsNullOrEmpty(modelVariantId))
                {
                    channel.Send(() => "Selecting model variant: " + modelVariantId, MessageType.Info);
                }
                channel.Send(() => $"Selecting price list: {model.PriceList.Id} ({model.PriceList.Name})", MessageType.Info);

                // Kept for the undo entry and for restoring _modelId after the XML has been built.
                var originalModelId = _modelId;

                // Cleared before the configuration is serialised and reloaded under the new model.
                this.IsAtRuntime = false;
                string originalLineItemXml;
                string dynamicLineItemXml;

                // PreserveNewState is used for both serialisations so that the old and new XML are
                // produced with the same options.
                var lineItemOptions = ConfigurationOptions.PreserveNewState;

                try
                {
                    // The first XML reflects the current model; _modelId is then switched only so
                    // that the second call serialises the same selections under the new model.
                    originalLineItemXml = new Documents.Configuration(this).GetLineItemXml(lineItemOptions);
                    _modelId = model;
                    dynamicLineItemXml = new Documents.Configuration(this).GetLineItemXml(lineItemOptions);
                }
                finally
                {
                    // Restores the original model even when serialisation throws, so the engine is
                    // never left pointing at a model it did not load.
                    _modelId = originalModelId;
                }

                // On success the undo entry keeps the original XML so that the change can be
                // reversed; on any exception the configuration is reloaded from that XML and the
                // exception is not rethrown, so the method still returns true.
                try
                {
                    //Load configuration with new ModelId
                    this.LoadConfiguration(dynamicLineItemXml, preserveIds: true, IsModelChange: true);

                    UndoContext.Current?.Add(() => new SetModelChange(model, originalModelId, originalLineItemXml));
                }
                catch
                {
                    //Something failed, so revert back to the original model
                    this.LoadConfiguration(originalLineItemXml, preserveIds: true, IsModelChange: true);
                }
                finally
                {
                    // Runs after success or rollback alike: the in-progress flag is always cleared
                    // and the configuration is treated as an existing one afterwards.
                    this.IsModelChangeInProgress = false;
                    _editMode = ConfigEditMode.Existing;
                }

                return true;
            }

            // Reached when a model is already selected and no model change is in progress; nothing
            // is changed.
            channel.Send(
                () => $"Attempting to select model: {model.ModelId}; aborted.  Model '{_modelId.ModelId}' already selected.",
                MessageType.Warning);

            return false;
        }

        /// <summary>
        /// Processes an options element containing add and clone entries, filling badOptions with
        /// descriptions of options that could not be added and returning the delay context created
        /// along the way.
        /// </summary>
        private void updateConfiguration_Options(XmlReader vr, List<string> badOptions, ref bool propChanged, out CompatEngine.DelayRecalcContext delayRecalcContext)
        {
            ConfigurableSelection rcSel = default(ConfigurableSelection);
            // Records (category id, property id) pairs set explicitly from posted prop values, so
            // checkRuntimeOptionRecalc does not overwrite them with calculated defaults.
            var propertiesToIgnore = new HashSet<(string categoryId, string selPropId)>();

            // Collects prop children of the current add element; keys are compared without regard
            // to case and the dictionary is cleared after each add.
            var currentOptionPropVals = new CaseInsensitiveDictionary<string>();

            vr.ReadStartElement("options");

            var readEnd = false;

            delayRecalcContext = null;

            // In Hybrid mode one context covers the whole batch; in other modes a context is
            // created only when an entry repeats more than once.
            if (ExpSettings.Site.CPQ.BatchOption == BatchOption.Hybrid)
            {
                delayRecalcContext = new CompatEngine.DelayRecalcContext(this);
            }

            NeedsValidate = true;

            // Loops until an element other than add or clone is found, which ends the batch.
            while (!readEnd)
            {
                var elementName = vr.Name;

                // catId may be absent, which passes null to getCategoryByClientId.
                string catId = readAttribute(vr, "catId", null);
                var optId = readAttribute(vr, "id", string.Empty);

                int mcount = 1;
                // count defaults to 1, and a value that does not parse or is zero or negative
                // falls back to 1; for example count="3" adds three copies and count="-2" adds
                // one.
                string mcount_str = readAttribute(vr, "count", "1");
                // index is optional; when it parses, the added selections are moved to that
                // position in their category afterwards.
                string index = readAttribute(vr, "index", null);
                int? targetIndex = null;
                int tmpIndex;

                if (int.TryParse(index, out tmpIndex))
                    targetIndex = tmpIndex;

                if (!int.TryParse(mcount_str, out mcount) || !(mcount > 0))
                {
                    mcount = 1;
                }

                // Moves off the entry's start tag, onto its first prop child or end tag, before
                // the body is read.
                vr.Read();
                switch (elementName)
                {
                    case "add":
                        {
                            // Each prop element supplies one value for the new selection, and the
                            // special key "$count" overrides the count attribute.
                            while ("prop" == vr.Name)
                            {
                                var propKey = readAttribute(vr, "id", string.Empty);
                                var propVal = readAttribute(vr, "val", string.Empty);
                                if ("$count" == propKey)
                                {
                                    int.TryParse(propVal, out mcount);
                                }
                                else if (!string.IsNullOrWhiteSpace(propKey))
                                {
                                    // Blank keys are ignored, and a repeated key keeps the last
                                    // value.
                                    currentOptionPropVals[propKey] = propVal;
                                }
                                vr.Read();
                            }

                            try
                            {
                                // Recalculation is postponed only for repeated adds; a single add
                                // recalculates normally unless a Hybrid context already exists.
                                _isDelayingRecalcForMultiOptionAdd = mcount > 1;
                                if (_isDelayingRecalcForMultiOptionAdd)
                                    delayRecalcContext = delayRecalcContext ?? new DelayRecalcContext(this);

                                List<ISelection> addedSelections = new List<ISelection>();

                                // The category is resolved once for the whole entry and is used
                                // for the sort and for the runtime-category test below.
                                var cat = this.resolveOptAndCat(ControlIdPrefix.Option, this.getCategoryByClientId(catId), optId).Item2;

                                // Avoids having to handle same logic for multi-select with non multi-select
                                // Also, does not look as strange in Undo menu - since refactored in UndoContext
                                // to pick up tags other than the first.
                                while (mcount > 0)
                                {
                                    // A blank id still uses up one count, so the loop ends even
                                    // though nothing is added.
                                    if (string.IsNullOrWhiteSpace(optId))
                                    {
                                        Log.WriteError("Invalid option specification in postback; ID is blank or empty.  Ignoring option.");
                                        mcount--;
                                        continue;
                                    }

                                    // The first character of optId decides between a none-option
                                    // and a real option.
                                    var prefix = (ControlIdPrefix)optId[0];
                                    if (ControlIdPrefix.NoneOption == prefix)
                                    {
                                        var category = this.getCategoryByClientId(catId);
                                        this.evalNoneOption(category);
                                        UndoContext.Current?.Add(() => new NoneOptionChange(category));
                                    }
                                    else
                                    {
                                        // The category is looked up again on each iteration from
                                        // catId.
                                        var sel = this.addOption(optId, this.getCategoryByClientId(catId), delayRecalcContext);

                                        // Every result, null included, goes into the list used for
                                        // the final sort.
                                        addedSelections.Add(sel);

                                        UndoContext.Current?.Add(() => new AddSelectionChange(sel));


                                        if (sel != null)
                                            sel.Category.ActiveObject = sel;

                                        // Property values apply only to a selection that was
                                        // actually added.
                                        if (sel != null && currentOptionPropVals.Count > 0)
                                        {
                                            // Special keys map to fixed properties: $optionid sets
                                            // SalesCode, $optiondesc sets Description and
                                            // $optionsubcatid sets SubCatID; any other key is
                                            // treated as a property client id.
                                            Action<string, string, CategoryPropSheetInfo, IPropSheetCalc> addPropValueAction = (propId, propValue, cpsi, fps) =>
                                            {
                                                switch (propId)
                                                {
                                                    case "$optionid":
                                                        sel.UpdateProperty("SalesCode", propValue, fps, cpsi);
                                                        return;
                                                    case "$optiondesc":
                                                        sel.UpdateProperty("Description", propValue, fps, cpsi);
                                                        return;
                                                    case "$optionsubcatid":
                                                        sel.UpdateProperty("SubCatID", propValue, fps, cpsi);
                                                        return;
                                                }

                                                var propRow = PropSheet.GetRowFromPropertyClientId(propId);
                                                // A row of zero or less means the key did not map to
                                                // a property sheet row, and the value is dropped.
                                                if (propRow > 0)
                                                {
                                                    var prop = sel.Category.GetProperty(propRow);
                                                    // Assignment also needs the property to be editable,
                                                    // or constant in a category that is not a runtime
                                                    // category.
                                                    if (prop != null && KnownProperty.AllowsAssignment(prop.Id) &&
                                                        (prop.IsEditable ||
                                                         (!cat.IsRuntimeCategory && prop.IsConstant)))
                                                    {
                                                        // Marking the pair keeps the runtime default pass
                                                        // from replacing the value just posted.
                                                        propertiesToIgnore.Add((sel.Category.Id, prop.Id));
                                                        sel.UpdateProperty(prop, propValue, fps, cpsi);
                                                    }
                                                }
                                            };

                                            var propSheetInfo = sel.Category.PropSheetInfo;
                                            foreach (var prop in currentOptionPropVals)
                                            {
                                                // In Hybrid mode the values are applied as
                                                // final-recalc actions, after the deferred
                                                // recalculation, so that the posted values are not
                                                // replaced by it.
                                                if (ExpSettings.Site.CPQ.BatchOption == BatchOption.Hybrid)
                                                {
                                                    delayRecalcContext.AddFinalRecalcAction(() => addPropValueAction(prop.Key, prop.Value, propSheetInfo, this._fps));
                                                }
                                                else
                                                {
                                                    addPropValueAction(prop.Key, prop.Value, propSheetInfo, this._fps);
                                                }
                                            }
                                            // Set once prop values exist, even when some keys are
                                            // later skipped.
                                            propChanged = true;
                                        }

                                        if (sel == null)
                                        {
                                            // A failed add reports the option's description rather
                                            // than its id, and only when the option itself can be
                                            // found.
                                            var option = CategoryOptionInfo.GetOptionByClientId(optId);
                                            if (option != null) badOptions.Add(option.Description);
                                        }
                                    }

                                    // Avoid infinite loop.

                                    mcount--;
                                }

                                if (targetIndex != null)
                                {
                                    // Moves the newly added selections, together, to the requested
                                    // position within the category.
                                    cat.SortSelectionsAtIndex(addedSelections, targetIndex.Value);
                                }
                            }
                            finally
                            {
                                // The MultiSelect mode flushes after each repeated entry; Hybrid
                                // mode leaves flushing to the end of the whole batch.
                                if (_isDelayingRecalcForMultiOptionAdd && ExpSettings.Site.CPQ.BatchOption == BatchOption.MultiSelect)
                                {
                                    _isDelayingRecalcForMultiOptionAdd = false;
                                    delayRecalcContext?.FinalRecalc();
                                }
                            }

                            // Clears the prop values so they do not carry over to the next add
                            // element.
                            currentOptionPropVals.Clear();

                            // Consumes the add end tag only when one exists; an empty add element
                            // has none.
                            if ("add" == vr.Name && XmlNodeType.EndElement == vr.NodeType) vr.ReadEndElement();

                            break;
                        }
                    case "clone":
                        {
                            // optId names a source selection here, and ExtractOptionId derives the
                            // option client id it belongs to.
                            var sourceSelId = Selection.ExtractOptionId(optId);
                            var propVals = new Dictionary<int, string>();
                            var fc = _fps;
                            var selToClone = CategoryOptionInfo.GetOptionByClientId(sourceSelId).GetSelectionById(optId);
                            var category = selToClone.Category;
                            var catCalcInfo = selToClone.Category.PropSheetInfo;
                            var isRuntimeSelection = selToClone.HasRuntimeId;
                            // Collects the source column's property text, keyed by row, across the
                            // category's property rows; rows that are not properties are skipped.
                            for (var row = catCalcInfo.FirstPropRow; row <= catCalcInfo.LastPropRow; row++)
                            {
                                if (fc.IsProperty(row))
                                {
                                    var prop = category.GetProperty(row);

                                    // Editable properties are always copied; for runtime
                                    // selections non-calculated ones are copied too, while
                                    // calculated values are left to be recomputed.
                                    if (prop.IsEditable || (isRuntimeSelection && !prop.IsCalculated))   // runtime options shouldn't carry over calculated properties
                                    {
                                        //If a property is disabled (Override = false), don't carry it over
                                        if (prop.IsOverridable && !fc.HasOverrideValue(row, selToClone.Col))
                                        {
                                            // An overridable property with no override value in
                                            // the source column is disabled there, so its text is
                                            // not copied.
                                            continue;
                                        }

                                        // Unformatted text is stored so that SetProperty can write
                                        // it back into the new column unchanged.
                                        propVals.Add(row, selToClone.GetPropTextUnformatted(fc, row));
                                    }
                                }
                            }

                            try
                            {
                                _isDelayingRecalcForMultiOptionAdd = mcount > 1;
                                if (_isDelayingRecalcForMultiOptionAdd)
                                    delayRecalcContext = delayRecalcContext ?? new DelayRecalcContext(this);

                                List<ISelection> addedSelections = new List<ISelection>();

                                // Adds mcount copies, each with the same captured property values.
                                for (int i = 0; i < mcount; i++)
                                {
                                    // The option is looked up on every pass, as the existing note
                                    // says, rather than once before the loop.
                                    var opt = getOptByClientId(category, sourceSelId);       // repeat this each time through loop, to get a new Description for optionalpropsref
                                    var selNew = this.evalAddOption(ControlIdPrefix.Option, category, opt, delayRecalcContext);

                                    addedSelections.Add(selNew);

                                    //Set focuse on new object.
                                    if (selNew != null)
                                    {
                                        UndoContext.Current?.Add(() => new AddSelectionChange(selNew));

                                        selNew.Category.ActiveObject = selNew;

                                        //Render properties values
                                        if (propVals.Count > 0)
                                        {
                                            // Writes each copied value into the new selection's
                                            // column at the same row it came from.
                                            foreach (var val in propVals)
                                                fc.SetProperty(val.Value, val.Key, selNew.Col);

                                            propChanged = true;
                                        }

                                        // Runtime selections also copy their identity and
                                        // descriptive fields from the source, since those fields
                                        // are ordinary properties on the new selection.
                                        if (isRuntimeSelection)
                                        {
                                            propChanged = true;
                                            selNew.UpdateProperty("SalesCode", selToClone.Id, fc, catCalcInfo);
                                            selNew.UpdateProperty("Description", selToClone.Description, fc, catCalcInfo);
                                            selNew.UpdateProperty("LongDescription", selToClone.LongDescription, fc, catCalcInfo);
                                            selNew.UpdateProperty("SubCatID", selToClone.SubCategory.Id, fc, catCalcInfo);
                                        }

                                        //if it is a ConfigurableSelection, we need to clone its child 

                                        if ((selToClone is ConfigurableSelection csel) && csel.HasChildConfig && (rcSel = (selNew as ConfigurableSelection)) is { } && !string.IsNullOrEmpty(csel.ChildEngine.SeriesId) && !string.IsNullOrEmpty(csel.ChildEngine.ModelId))
                                        {
                                            // Copies the whole child engine tree of the source and
                                            // accumulates the new engines in _newEngines so that
                                            // their clone flag can be cleared later.
                                            var clonedEngines = this.cloneEngine(csel, rcSel);
                                            _newEngines = _newEngines == null ? clonedEngines : _newEngines.Concat(clonedEngines).ToArray();

                                            // Bumping the trigger cell for the new column is what
                                            // drives the postback change event for the child
                                            // configuration.
                                            fc.IncrementChildConfigTriggerValue(category.PropSheetInfo.ChildConfigTriggerRow, selNew.Col);   //this will drive the postbackchange event
                                        }
                                        else
                                        {
                                            Log.WriteWarning("Internal Error: Cannot clone Source Selection '" + selToClone.Id + "' to New Selection '" + selNew.Id + "'");
                                        }
                                    }
                                }

                                // As with add, the new selections are moved together to the
                                // requested position.
                                if (targetIndex != null)
                                {
                                    category.SortSelectionsAtIndex(addedSelections, targetIndex.Value);
                                }

                            }
                            finally
                            {
                                // Same flush rule as the add case: only MultiSelect mode
                                // recalculates here.
                                if (_isDelayingRecalcForMultiOptionAdd && ExpSettings.Site.CPQ.BatchOption == BatchOption.MultiSelect)
                                {
                                    _isDelayingRecalcForMultiOptionAdd = false;
                                    delayRecalcContext?.FinalRecalc();
                                }
                            }

                            if ("clone" == vr.Name && XmlNodeType.EndElement == vr.NodeType) vr.ReadEndElement();
                            break;
                        }
                    default:
                        // Any other element name ends the batch.
                        readEnd = true;
                        break;
                }
            }

            // Runs the deferred recalculation once for the batch, whether it came from Hybrid mode
            // or a repeated entry.
            delayRecalcContext?.FinalRecalc();

            vr.ReadEndElement();

            // Must follow the final recalc so that calculated defaults see the completed
            // configuration, while posted properties are kept.
            checkRuntimeOptionRecalc(propertiesToIgnore);
            // Passing false keeps _addedSelections for later calls.
            checkForInputSync(false);
        }

        /// <summary>
        /// Builds a child engine for selNew from the source's child configuration and returns the
        /// new engine with all its descendants, each of them already marked as clone-in-progress.
        /// </summary>
        private CompatEngine[] cloneEngine(ConfigurableSelection cselSrc, ConfigurableSelection selNew)
        {
            // The XML omits rids and direct parent lineage so that the copy loads as a separate
            // configuration rather than a second reference to the source.
            const ConfigurationOptions opt = ConfigurationOptions.ExcludeRids |
                                      ConfigurationOptions.ExcludeDirectParentConfigLineage |
                                      ConfigurationOptions.CleanXml;
            var fc = cselSrc.ChildEngine;
            string xml = new Documents.Configuration(fc).GetLineItemXml(opt);

            var fcNew = Graph.AllocCompatEngine(selNew);
            // Flagged before loading; the flag stays set until resetCloneInProgress clears it
            // through _newEngines.
            fcNew.IsCloneInProgress = true;

            // preserveIds false lets the load assign fresh ids to the copied configuration.
            fcNew.LoadConfiguration(xml, preserveIds: false, IsModelChange: false);

            // Both trees are listed in the same order, with preOrder false, so that each new
            // engine can be paired with its source by parent selection id.
            var oldEngines = Graph.EnumCompatEngineAndDescendants(cselSrc.ChildEngine, preOrder: false).ToArray();
            var newEngines = Graph.EnumCompatEngineAndDescendants(fcNew, preOrder: false).ToArray();

            foreach (var newEngine in newEngines)
            {
                // find old corresponding config

                // need to find corresponding src engine
                // to do so, get corresponding parent selection
                // and find engine whose parent selection matches
                // configs that are root configs (parent is null) will
                // fail on the first condition, and we will just use the original.
                var newSelectionId = Graph.GetParentSelection(newEngine)?.Id;
                // Engines without a parent selection id have nothing to match on and keep the
                // state they loaded with.
                if (string.IsNullOrEmpty(newSelectionId)) continue;
                // Only child configurations are considered as sources, and the first match is
                // used.
                var oldEngine = oldEngines.FirstOrDefault(e => e.IsChildConfig && Graph.GetParentSelection(e)?.Id == newSelectionId);
                if (oldEngine != null)
                {
                    // Load, rule, category and option state come from the source so that the copy
                    // behaves like the original without being re-evaluated.
                    newEngine.LoadComplete = oldEngine.LoadComplete;

                    var oldRules = oldEngine.RuleMgr[oldEngine.Rules].EnumRules(false);
                    var newRules = newEngine.RuleMgr[newEngine.Rules].EnumRules(false);

                    copyRuleStates(oldRules, newRules);
                    copyCategoryOptionStates(oldEngine, newEngine);

                    // The copy is given revision 0 and configuration number -1, and new created
                    // and updated timestamps, so it is not confused with the source's saved
                    // record.
                    newEngine.Fps.SetSystemProperty(SystemProperty.configrevision, "0");
                    newEngine.Fps.SetSystemProperty(SystemProperty.configno, "-1");

                    newEngine.UpdateTimestamp(SystemProperty.configcreatedon);
                    newEngine.UpdateTimestamp(SystemProperty.configupdatedon);
                }
            }

            // Only the top new engine is marked for validation.
            fcNew.NeedsValidate = true;

            return newEngines;
        }

        /// <summary>
        /// Matches UserRuleCategory objects by Id, then their UserRuleOption objects by Id;
        /// categories or options that have no match in the new engine are skipped without notice.
        /// </summary>
        private void copyCategoryOptionStates(CompatEngine oldEngine, CompatEngine newEngine)
        {
            foreach (var oldCat in oldEngine.CategoryOptionInfo.EnumCategories().OfType<UserRuleCategory>())
            {
                if (newEngine.CategoryOptionInfo.GetCategoryById(oldCat.Id) is UserRuleCategory newCat)
                {
                    //Copy over state and rulesets
                    newCat.CopyStateFrom(oldCat);
                    // Rule sets are copied after state, before the category's options are handled.
                    newCat.CopyRuleSetsFrom(oldCat);

                    //Now that category is set, deal with its options
                    foreach (var oldOpt in oldCat.EnumOptions().OfType<UserRuleOption>())
                    {
                        if (newCat.EnumOptions().FirstOrDefault(o => o.Id == oldOpt.Id) is UserRuleOption newOpt)
                        {
                            newOpt.CopyStateFrom(oldOpt);
                            newOpt.CopyRuleSetsFrom(oldOpt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs rules by Id and copies their state and HasRun flag; a new rule with no source
        /// match is only logged at Info trace level.
        /// </summary>
        private void copyRuleStates(IEnumerable<IUserRule> oldRules, IEnumerable<IUserRule> newRules)
        {
            // Materialised once because the lookup below runs again for every new rule.
            oldRules = oldRules.ToArray();
            foreach (var newRule in newRules)
            {
                var oldRule = oldRules.FirstOrDefault(o => o.Id == newRule.Id);
                if (oldRule != null)
                {
                    newRule.CopyState(oldRule.State);
                    newRule.HasRun = oldRule.HasRun;
                }
                else
                {
                    Log.WriteWarningIf(TraceLevel.Info, () => "Cannot find rule with id = '" + newRule.Id + "' in source configuration");
                }
            }
        }

        /// <summary>
        /// Clears the clone-in-progress flag on every engine collected by the clone branch, then
        /// drops the list so a second call does nothing.
        /// </summary>
        private void resetCloneInProgress()
        {
            if (_newEngines != null)
            {
                foreach (var newEngine in _newEngines)
                {
                    newEngine.IsCloneInProgress = false;
                }

                _newEngines = null;
            }
        }

        /// <summary>
        /// Gives each added selection the full list of added selections to set up its input sync
        /// properties; the list is emptied only when clearSelections is true.
        /// </summary>
        private void checkForInputSync(bool clearSelections = false)
        {
            foreach (var addedSel in _addedSelections)
            {
                addedSel.InitInputSyncProperties(_addedSelections);
            }

            if (clearSelections) _addedSelections.Clear();
        }

        /// <summary>
        /// Appends without checking for duplicates, so a selection added twice is synced twice.
        /// </summary>
        public void AppendAddedSelections(List<ISelection> selectionsToAppend)
        {
            _addedSelections.AddRange(selectionsToAppend);
        }

        /// <summary>
        /// When any pending runtime selection has a category with calculated defaults, recalculates
        /// once and resets calculated properties to their defaults on all pending runtime
        /// selections, skipping the pairs in propertiesToIgnore; the pending list is then cleared
        /// whether or not a recalculation ran.
        /// </summary>
        private void checkRuntimeOptionRecalc(HashSet<(string categoryId, string selPropId)> propertiesToIgnore = null)
        {
            if (_addedRuntimeSelections.Count != 0)
            {
                var selsWithCalcDefaults = _addedRuntimeSelections.Where(o => o.Category.HasCalcDefaults);
                if (selsWithCalcDefaults.Any())
                {
                    // One recalculation is enough for all runtime selections, and it must run
                    // before defaults are read back.
                    Fps.Recalculate();
                    foreach (var runtimeSel in _addedRuntimeSelections)
                    {
                        runtimeSel.InitCalculatedPropertiesToDefaults(false, propertiesToIgnore);
                    }
                }

                _addedRuntimeSelections.Clear();
            }
        }
    }
}
