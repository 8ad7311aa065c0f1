/*
 * Applies post-back XML commands to the current configuration: it imports options from the web
 * uploader cache, selects a series or model, resets categories or properties, adds and removes
 * options, and sets property values. Most steps record an undo entry through UndoContext.Current
 * when one exists. Property rows they touch are collected in _affectedInputProperties, and added
 * selections go into _addedSelections. The public AddToConfig and DeleteFromConfig overloads
 * switch _suppressRecalc for one call and restore the previous value afterwards. loadFormulas
 * fills RuleFormulas in spreadsheet row order, and getRuleResults depends on that order when it
 * reads the evaluated values back by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Core;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.StateManagement.Undo;
using Renlerio.MPC.Common.WebUpload;
using Renlerio.RegexLib;
using FarPoint.CalcEngine;
using FarPoint.Web.Spread;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Polly;
using Settings = Renlerio.Common.Configuration.Settings;
namespace Renlerio.MPC.Common
{
    public sealed partial class CompatEngine : IDisposable, ICompatEngine {
        #region Response Builders

        /// <summary>Called during initial load (from post-back) to update configuration from Web Uploader results.</summary>
        private void updateConfiguration_UploadOptions(XmlReader vr, List<string> badOptions, IMessageChannel channel, ref bool propChanged) {
            // The element is expected to have no content. Reading its start and end tags only
            // moves the reader past it, because the option data comes from the uploader cache.
            vr.ReadStartElement("uploadOptions");
            vr.ReadEndElement();

            // The import stops with an exception when the read yields null or a cache whose State
            // is null.
            var cache = UserState.GetWebUploaderCache(WebUploaderCacheAction.Read, () => new WebUploaderCache());

            if(cache?.State == null) throw new Exception("Unable to update configuration from Web Uploader - WebUploaderCache is EMPTY or NULL.");

            var cat = cache.State.Category;
            var props = cache.State.Properties;
            var options = cache.State.Options;

            // With no options the method returns before NeedsValidate is set and before the cache
            // cleanup at the end.
            if (options == null || options.Count == 0) {
                channel.Send(TraceVerbosity.Details, () => "Spreadsheet: Nothing to import.");
                return;
            }

            NeedsValidate = true;

            channel.Send(TraceVerbosity.Details, () => $"Spreadsheet: Importing {options.Count} options.");

            int importCount = 0, skipCount = 0;

            // When the batch option is CPQAndPlugins, no delay context is created and null is
            // passed to each upload. Otherwise a single context is shared by every option in the
            // loop.
            var delayRecalcContext = Settings.ExpSettings.Site.CPQ.BatchOption == BatchOption.CPQAndPlugins
                ? null
                : new DelayRecalcContext(this);

            foreach (OptionResponseObject respOption in options) {
                ISelection selOption;
                IList<string> propValues;

                try {
                    // evalOptionUpload returns null, and adds nothing, for an excluded category or
                    // option or a runtime category. An exception instead logs the option, adds its
                    // ID (or "UNKNOWN ID") to badOptions, counts a skip and skips its property
                    // values.
                    selOption = evalOptionUpload(cat, respOption.Id, delayRecalcContext);
                    if (selOption != null) UndoContext.Current?.Add(() => new AddSelectionChange(selOption));
                } catch (Exception ex) {
                    Log.WriteException(ex, "Unable to import option from spreadsheet (" + respOption.Id + "); skipping option.");
                    badOptions.Add(respOption.Id ?? "UNKNOWN ID");
                    skipCount++;
                    continue;
                }

                propValues = respOption.PropValues;

                // Property values are positional: propValues[i] belongs to props[i], so each
                // option's list is indexed up to props.Count. A null entry leaves that property
                // unchanged. propChanged is set whenever a selection exists and props is not
                // empty, even if every value was null.
                if (selOption != null && props.Count > 0) {
                    for (int iProp = 0; iProp < props.Count; iProp++) {
                        if (propValues[iProp] != null) {
                            setPropertyValueForPropId(selOption, props[iProp].Id, propValues[iProp]);
                        }
                    }
                    propChanged = true;
                }

                // A null selection adds the option's description to badOptions rather than its ID,
                // and only if the option can be found. For example, five options where one throws
                // and one is excluded give 3 imported and 2 skipped.
                if (selOption == null) {
                    skipCount++;
                    UserOption respUserOption = CategoryOptionInfo.GetOptionById(respOption.Id);
                    if (respUserOption != null) badOptions.Add(respUserOption.Description);
                }
                else {
                    importCount++;
                }
            }

            channel.Send(TraceVerbosity.Details, () => $"Spreadsheet: {importCount} options imported, {skipCount} options skipped.");

            // The cached upload is removed only after the whole loop has run.
            UserState.CleanupVolatileObjects(UserState.VolatileStateObject.WebUploaderCache);
        }

        /// <summary>
        /// Selects a series.
        /// </summary>
        /// <param name="vr">The xml reader containing the parsed message.</param>
        /// <param name="channel">The channel to send log messages on.</param>
        private ConfiguratorResponseBase updateConfiguration_SelectSeries(XmlReader vr, IMessageChannel channel) {
            // Convert.ToBoolean accepts only "true" or "false", in any case, and throws a
            // FormatException for other text. The flag is stored even when the selection below is
            // aborted.
            string sSeriesId = readAttribute(vr, "id", string.Empty);
            _forceModelSelection = Convert.ToBoolean(readAttribute(vr, "forceModelSelection", "false"));
            SeriesIdentifier seriesId = IdentifiersUtil.GetSeriesFromCache(sSeriesId, false);

            // A series can be chosen only while none is selected. A second request logs a warning
            // and returns a response that does nothing.
            if(SeriesIdentifier.Unspecified == _seriesId) {
                channel.Send(() => "Selecting series: " + seriesId.SeriesId);
                // The engine is started with the series only and no model, then prepared for the
                // UI, and the client is told to load a new page.
                initEngine(IdentifiersUtil.GetSeriesFromCache(sSeriesId, false), PriceListModelIdentifier.Unspecified);
                prepareForUI();
                return new NewPageConfiguratorResponse();
            }
            else {
                channel.Send(() => $"Attempting to select series: {seriesId.SeriesId}; aborted.  Series '{_seriesId.SeriesId}' already selected.", MessageType.Warning);
                return new NullConfiguratorResponse();
            }
        }

        /// <summary>
        /// Selects a model.
        /// </summary>
        /// <param name="vr">The xml reader containing the parsed message.</param>
        private void updateConfiguration_SelectModel(XmlReader vr) {
            // The expected shape is selectModel holding series, model and variant elements in that
            // order. Each must be present, though its text may be empty.
            vr.ReadStartElement("selectModel");
            vr.ReadStartElement("series");
            string sSeriesId = vr.ReadString();
            vr.ReadEndElement();
            vr.ReadStartElement("model");
            string sModelId = vr.ReadString();
            vr.ReadEndElement();
            vr.ReadStartElement("variant");
            string sModelVariantId = vr.ReadString();
            vr.ReadEndElement();
            vr.ReadEndElement();
            var seriesId = IdentifiersUtil.GetSeriesFromCache(sSeriesId, false);

            // The first check is for an unknown series, which reinitializes with no series and the
            // series error message. An empty model ID starts the series alone. Otherwise the model
            // must resolve and be available in the price list, or the engine is reinitialized on
            // the series with the model error message.
            if(SeriesIdentifier.Unspecified == seriesId) {
                Log.Write($"The series id '{sSeriesId}' does not exist.");
                reinitEngine(SeriesIdentifier.Unspecified, PriceListModelIdentifier.Unspecified, ":GEN_MSG_CUSTSERIESERR".ToEnumerable());
            }
            else if(String.IsNullOrEmpty(sModelId)) {
                initEngine(seriesId, PriceListModelIdentifier.Unspecified);
            }
            else {
                var modelId = getModelIdentifier(sSeriesId, sModelId, sModelVariantId);
                if (ModelIdentifier.Unspecified == modelId) {
                    Log.Write($"The model id '{sModelId}' or model variant id '{sModelVariantId}' entered does not exist.");
                    reinitEngine(seriesId, PriceListModelIdentifier.Unspecified, ":GEN_MSG_CUSTMODELERR".ToEnumerable());
                }
                else if(IsModelAvailableForPriceList(modelId)) {
                    // A variant ID exists only when getModelIdentifier wrapped the model, which
                    // happens when the variant text was not empty.
                    var variantId = (modelId as ModelVariantIdentifier)?.ModelVariantId;
                    initEngine(seriesId, new PriceListModelIdentifier(modelId, variantId));
                }
                else {
                    Log.Write($"The model id '{sModelId}' or model variant id '{sModelVariantId}' entered does not exist.");
                    reinitEngine(seriesId, PriceListModelIdentifier.Unspecified, ":GEN_MSG_CUSTMODELERR".ToEnumerable());
                }
            }
        }

        // Fx: getModelIdentifier
        private static ModelIdentifier getModelIdentifier(string seriesId, string modelId, string variantId) {
            // An empty or null variant returns the cached model itself, and any other variant
            // wraps that model in a ModelVariantIdentifier.
            return string.IsNullOrEmpty(variantId)
                ? IdentifiersUtil.GetModelFromCache(seriesId, modelId, false)
                : new ModelVariantIdentifier(IdentifiersUtil.GetModelFromCache(seriesId, modelId, false), variantId);
        }

        /// <summary>
        /// Updates the configuration with a 'reset' or similar type update where no additional data is needed.
        /// </summary>
        /// <param name="vr">The xml reader containing the parsed message.</param>
        /// <param name="channel">The channel to send log messages on.</param>
        private void updateConfiguration_UpdateConfig(XmlReader vr, IMessageChannel channel) {
            // type and targetType are compared in lower case, while id keeps its case. idType
            // defaults to "CID", which resolves categories by client ID.
            var type = readAttribute(vr, "type", null)?.ToLowerInvariant();
            var targetType = readAttribute(vr, "targetType", null)?.ToLowerInvariant();
            var id = readAttribute(vr, "id", null);
            var idType = readAttribute(vr, "idType", "CID");

            // The request is rejected when type or id is missing, or when type equals targetType.
            if (type is null || type == targetType || id is null) {
                    throw new Exception("Unable to process 'updateConfig' request.");
            }

            // Only "reset" has an effect. Other types return silently, and an unknown targetType
            // under reset does nothing.
            switch (type) {
                case "reset":
                    switch (targetType) {
                        // IDs are comma separated, and empty entries are dropped, so "a,,b" gives
                        // two IDs.
                        case "category": resetCategories(id.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), idType, channel); break;
                        case "properties": resetAllSelectionProperties(id.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), idType, channel); break;
                        case "property": resetSingleProperty(id, channel); break;
                    }
                    break;
                default:
                    return;
            }
        }

        private void resetCategories(string[] ids, string idType, IMessageChannel channel) {
            // With idType "ID" categories are looked up by ID, otherwise by client ID. IDs that
            // resolve to nothing are skipped without a message.
            Func<string, UserCategory> resolve = id => idType.IsEqualTo("ID") ? CategoryOptionInfo.GetCategoryById(id) : CategoryOptionInfo.GetCategoryByClientId(id);
            var cats = ids.Select(resolve).Where(x => x != null);

            foreach (var cat in cats) {
                channel.Send(TraceVerbosity.Details, () => "User: Reset category. " + cat.Id + " (" + cat.ClientId + ")");

                // The undo entry is created before DeleteFromConfig runs, so it receives the
                // category while its selections still exist.
                UndoContext.Current?.Add(new ResetCategoryChange(cat));

                cat.DeleteFromConfig();

                // Runtime categories also need their generated option list rebuilt. This is done
                // by clearing the RUNTIMECAT function's cache for the category, resetting its
                // runtime options, triggering its runtime formula row and recalculating, once per
                // category.
                if (!cat.IsRuntimeCategory) continue;

                // The cast throws if the function registered under this name is not a RuntimeCat.
                var function = (RuntimeCat)_fps.GetCustomFunctionByName("RUNTIMECAT");

                function.ClearCacheForCategory(cat);

                cat.RuntimeOptions.Reset();

                _fps.TriggerFormula(cat.PropSheetInfo.CatRuntimeFormulaRow);

                _fps.Recalculate();
            }
        }

        private void resetAllSelectionProperties(string[] ids, string idType, IMessageChannel channel) {
            Func<string, UserCategory> resolve = id => idType.IsEqualTo("ID") ? CategoryOptionInfo.GetCategoryById(id) : CategoryOptionInfo.GetCategoryByClientId(id);
            var cats = ids.Select(resolve).Where(x => x != null);

            foreach (var cat in cats) {
                channel.Send(TraceVerbosity.Details, () => "User: Reset all properties for all selections. " + cat.Id + " (" + cat.ClientId + ")");

                UndoContext.Current?.Add(new ResetAllSelectionsChange(cat));

                // A single undo entry per category covers all of its selections. Each selection's
                // properties are reinitialized and it is marked as a new selection.
                foreach (var sel in cat.EnumSelections()) {
                    sel.InitProperties();
                    sel.ForceNewSelection();
                }
            }
        }

        private void resetSingleProperty(string fullPropControlId, IMessageChannel channel) {
            // The control ID must match _cfgPostback with named groups propId and clientId. No
            // match, or an unknown property, leaves everything unchanged.
            Match match = _cfgPostback.Match(fullPropControlId);

            if (match.Success) {
                string propId = match.Groups["propId"].Value;
                var prop = CategoryOptionInfo.GetPropertyByClientId(propId);

                if (prop != null) {
                    string selClientId = match.Groups["clientId"].Value;
                    var sel = CategoryOptionInfo.GetSelectionByClientId(selClientId);

                    // A read-only cell logs a failure and returns before any undo entry is
                    // recorded.
                    if (_fps.IsReadOnly(prop.Row, sel.Col)) {
                        channel.Send(TraceVerbosity.Details, () => "User: Reset property.\r\nProp:   [" + sel.Category.Id + "." + prop.Id + "] (" + prop.ClientId + ")\r\nOption: " + sel.Id + " (" + sel.ClientId + ")\r\nStatus: Fail; property is readonly");
                        return;
                    }

                    channel.Send(TraceVerbosity.Details, () => "User: Reset property.\r\nProp:   [" + sel.Category.Id + "." + prop.Id + "] (" + prop.ClientId + ")\r\nOption: " + sel.Id + " (" + sel.ClientId + ")\r\nStatus: Success");

                    UndoContext.Current?.Add(new ResetPropertyChange(sel, prop));
                    // Overridable, calculated properties are reset in the spreadsheet. Other
                    // properties are reinitialized on the selection, and their row is marked as
                    // affected input.
                    if (prop.IsOverridable) {
                        _fps.ResetCalculatedProperty(prop.Row, sel.Col);
                    }
                    else {
                        sel.ReInitProperty(prop.Id);
                        _affectedInputProperties.Add(prop.Row);
                    }
                }
            }
        }

        /// <summary>
        /// The reader is left on the attribute, not moved back to the element. Later
        /// MoveToAttribute calls on the same element still work from there.
        /// </summary>
        private static string readAttribute(XmlReader xr, string attributeName, string defaultValue) {
            if (xr.MoveToAttribute(attributeName)) {
                xr.ReadAttributeValue();
                return xr.Value;
            }
            else {
                return defaultValue;
            }
        }

        #region BETA-ETC

        /// <summary>
        /// Adds a user option identified by fully resolved UI client ID to the configuration.
        /// </summary>
        /// <param name="sOptionClientId">A fully resolved UI client ID identifying an option.</param>
        private ISelection addOption([InstantHandle] string sOptionClientId, [CanBeNull] IUserCategory cat, [CanBeNull] DelayRecalcContext delayRecalcContext = null) {
            // Null or non-runtime categories resolve the option and category and go through
            // evalAddOption. Runtime categories import the option from the cached query result.
            // Either path appends a non-null result to _addedSelections.
            ISelection addedSelection;
            if (cat is null || !cat.IsRuntimeCategory) {
                var (userOption, category) = resolveOptAndCat(ControlIdPrefix.Option, cat, sOptionClientId);
                addedSelection = evalAddOption(ControlIdPrefix.Option, category, userOption, delayRecalcContext);
            }
            else {
                // The ID is removed from the deleted-options tracking first, so an option that was
                // deleted and is then added again is no longer tracked as deleted.
                untrackRuntimeOptionDelete(cat, sOptionClientId);

                // NOTE: It should not be possible to add the same runtime selection twice to the selections collection because the client option will have the CSS
                //       class 'SelectedOption' which will keep it from being added via the UI.
                var cache = Fps.GetCachedDynamicQueryResult<RuntimeListCacheItem>(cat.RuntimeOptions.CacheKey, cat);
                // FirstOrDefault gives null when the import produced no selection, and then
                // nothing is recorded.
                addedSelection = cat.RuntimeOptions.ImportOptions(this, cache, sOptionClientId.ToEnumerable()).FirstOrDefault();
                if (addedSelection != null) _addedRuntimeSelections.Add(addedSelection);
            }
            if (addedSelection != null) _addedSelections.Add(addedSelection);

            return addedSelection;
        }

        private UserCategory getCategoryByClientId([CanBeNull] string categoryClientId) {
            // A null or empty client ID, or a missing CategoryOptionInfo, yields null without a
            // lookup.
            return string.IsNullOrEmpty(categoryClientId) ? null : CategoryOptionInfo?.GetCategoryByClientId(categoryClientId);
        }

        // Fx: resolveOptAndCat
        private (UserOption userOption, IUserCategory category) resolveOptAndCat(ControlIdPrefix prefix, [CanBeNull] IUserCategory cat, [CanBeNull] string optionClientId) {
            // For the None option the lookup stays inside the given category, which is returned
            // unchanged even if null. Other prefixes fall back to the option's own category.
            if (ControlIdPrefix.NoneOption == prefix) return (getNoneOptFromCat(cat, optionClientId), cat);
            UserOption option = getOptByClientId(cat, optionClientId);
            return (option, cat ?? option?.Category);
        }

        // Fx: getNoneOptFromCat
        private UserOption getNoneOptFromCat([CanBeNull] IUserCategory cat, [CanBeNull] string optionClientId) {
            return string.IsNullOrEmpty(optionClientId) ? null : cat?.GetOptionByClientId(optionClientId);
        }

        private UserOption getOptByClientId([CanBeNull] IUserCategory cat, [CanBeNull] string optionClientId) {
            // The given category is searched first, and only then is the option loaded by client
            // ID through CategoryOptionInfo.
            return getOptFromCatByClientId(cat, optionClientId) ?? getOptFromDbByClientId(optionClientId);
        }

        private UserOption getOptFromDbByClientId([CanBeNull] string optionClientId) {
            if (string.IsNullOrEmpty(optionClientId)) return null;
            try {
                // OptionNotFoundException is turned into null, so callers see "not found" the same
                // way as an empty ID.
                return CategoryOptionInfo?.LoadOptionByClientId(optionClientId);
            } catch (OptionNotFoundException) {
                return null;
            }
        }

        private UserOption getOptFromCatByClientId([CanBeNull] IUserCategory cat, [CanBeNull] string optionClientId) {
            return string.IsNullOrEmpty(optionClientId) ? null : cat?.GetOptionByClientId(optionClientId);
        }

        #endregion // BETA-ETC

        internal void UndoInputProperty(string value, int r, int c) {
            _fps.SetProperty(value, r, c);
            // The value is always written, but rows flagged Hide are not marked as affected input.
            if (_fps.HasFlag(r, PropSheetFlag.Hide)) return;
            _affectedInputProperties.Add(r);
        }

        private void setPropertyValue(Selection sel, string propClientId, string propValue) {
            // The client ID is mapped to a spreadsheet row and then to the property on that row
            // before delegating.
            int propRow = PropSheet.GetRowFromPropertyClientId(propClientId);
            var prop = CategoryOptionInfo.GetPropertyByRow(propRow);
            setPropertyValue(sel, prop, propValue);
        }

        /// <summary>
        /// The log shows an empty value as "&lt;NULL&gt;" when the row allows nulls and as
        /// "&lt;EMPTY&gt;" otherwise.
        /// </summary>
        private bool setPropertyValue(Selection sel, UserProperty prop, string propValue) {
            IMessageChannel diag = MessageHelper.GetDiagOutputChannel();
            diag.Send(
                TraceVerbosity.Details,
                () => string.Format(
                    "User: Set property{0}.\r\nProp:   [{1}.{2}] ({3})\r\nOption: {4} ({5})\r\nValue:  {6}",
                    prop.IsOverridable ? " (OVERRIDE CALCULATED)" : String.Empty,
                    sel.Category.Id,
                    prop.Id,
                    prop.ClientId,
                    sel.Id,
                    sel.ClientId,
                    string.IsNullOrEmpty(propValue) ? (_fps.HasFlag(prop.Row, PropSheetFlag.AllowNulls) ? "<NULL>" : "<EMPTY>") : propValue)
            );

            // The row is marked as affected even when the value turns out unchanged. The previous
            // value is read before SetPropertyFromUser overwrites it.
            _affectedInputProperties.Add(prop.Row);
            var prevValue = Fps.GetPropValue(prop.Row, sel.Col);
            bool propChanged = _fps.SetPropertyFromUser(prop, propValue, sel);
            if (propChanged) {
                // The undo entry is created only if the value actually changed, and lazily, using
                // the value read before the change.
                UndoContext.Current?.Add(() => new SetPropertyChange(prop, sel, prevValue, propValue));
                // The selection is synchronized with the user input only when the spreadsheet
                // reported a change.
                sel.UserInputSync(prop, propValue);
            }

            return propChanged;
        }

        private bool setPropertyValueForPropId([NotNull] ISelection sel, string propId, string propValue) {
            // The row is found from the category ID and property ID. Unlike setPropertyValue, this
            // path logs nothing, records no undo entry and does not call UserInputSync.
            int propRow = CategoryOptionInfo.PropSheet.GetCellRow(sel.Category.Id, propId);
            _affectedInputProperties.Add(propRow);
            return _fps.SetPropertyFromUser(CategoryOptionInfo.GetPropertyByRow(propRow), propValue, sel);
        }

        private void trackRuntimeOptionDelete([CanBeNull] Selection selection) {
            // Null selections and selections outside runtime categories are ignored.
            if (selection is null || !selection.Category.IsRuntimeCategory) return;
            selection.Category.RuntimeOptions.DeletedOptions.Track(selection.Id);
        }

        private void untrackRuntimeOptionDelete([NotNull] IUserCategory cat, string runtimeOptionId) {
            cat.RuntimeOptions.DeletedOptions.Untrack(runtimeOptionId);
        }

        private void evalNoneOption(UserCategory cat) {
            // A locked category is left as is, so choosing None has no effect there.
            if (cat.DisplayState == ClientDisplayState.CategoryLocked || cat.DisplayState == ClientDisplayState.CategoryOptionLocked) return;

            cat.DeleteFromConfig();
        }

        private ISelection evalAddOption(ControlIdPrefix prefix, [CanBeNull] IUserCategory cat, [CanBeNull] UserOption opt, DelayRecalcContext delayRecalcContext = null) {
            // Locked categories reject the add and return null.
            if (cat?.DisplayState == ClientDisplayState.CategoryLocked || (cat?.DisplayState == ClientDisplayState.CategoryOptionLocked)) return null;

            ISelection sel = null;

            // Whether an incompatible choice is allowed comes from the option when there is one,
            // otherwise from the category. UI-excluded options are refused unless it is allowed.
            bool allowIncompatOption = opt != null ? opt.AllowIncompatOption : cat.AllowIncompatOption;
            if (ControlIdPrefix.NoneOption != prefix && opt != null && opt.UIExcluded && !allowIncompatOption) {
                return null;
            }

            // Multi-option or multi-select runtime categories accept only the None clear here,
            // never an added option.
            if (cat.IsRuntimeCategory && ((cat.IsMultiOption || cat.IsMultiSelect) && ControlIdPrefix.NoneOption != prefix)) return null;

            // Choosing None clears the category and returns null, because no selection is created.
            if (ControlIdPrefix.NoneOption == prefix) {
                cat.DeleteFromConfig();
            }
            else {
                Debug.Assert(opt != null, "The option cannot be NULL when adding it to the configuration.");

                // _addingOption and IsAddingOptionIncompatible are set only for the duration of
                // AddToConfig, so code it triggers can tell which option is being added and
                // whether it is excluded.
                _addingOption = opt;
                if (opt.Excluded) IsAddingOptionIncompatible = true;
                sel = opt.AddToConfig(null, delayRecalcContext);
                _addingOption = null;
                IsAddingOptionIncompatible = false;
            }

            // A new selection becomes its category's active object.
            if (sel != null) sel.Category.ActiveObject = sel;
            return sel;
        }

        /// <summary>
        /// Removes the selection from the configuration.
        /// </summary>
        private UserOption evalRemoveOption([NotNull] string clientId, [NotNull] string fullClientId) {
            UserOption opt = CategoryOptionInfo.LoadOptionByClientId(clientId);
            Debug.Assert(opt != null, "The option cannot be NULL when removing it from the configuration.");

            var cat = opt.Category;
            // Locked categories leave the option untouched and return null.
            if(cat.DisplayState == ClientDisplayState.CategoryLocked || cat.DisplayState == ClientDisplayState.CategoryOptionLocked) return null;

            // When the full client ID adds nothing to the short one, null is passed. By the
            // option-level rule in DeleteFromConfig, every selection of the option is then removed
            // rather than one keyed selection.
            if(fullClientId == clientId) {
                fullClientId = null;
            }
            opt.DeleteFromConfig(fullClientId);

            // Popup categories do not take the removed option as their active object.
            if(!opt.Category.IsPopupCategory) {
                opt.Category.ActiveObject = opt;
            }

            return opt;
        }

        private ISelection evalOptionUpload(UserCategory cat, string optionId, DelayRecalcContext delayRecalcContext = null) {
            UserOption opt = CategoryOptionInfo.LoadOptionById(optionId);
            // Excluded categories, excluded options and runtime categories return null, which the
            // uploader counts as a skip.
            if (cat.Excluded || opt?.Excluded == true || cat.IsRuntimeCategory) return null;

            Debug.Assert(opt != null, "The option cannot be NULL when adding it to the configuration.");
            return opt.AddToConfig(null, delayRecalcContext);
        }

        internal void EvaluateConfigurableSelections() {
            // Only configurable selections that have a child configuration are evaluated.
            foreach (ConfigurableSelection confSel in CategoryOptionInfo.EnumConfigurableSelections().Where(s => s.HasChildConfig)) {
                evalConfigurableSelection(confSel);
            }
        }

        private void evalChangeNotifyProperties() {
            foreach (var item in _notifyEvalObj.EnumChangedProperties()) {
                // Only changes to ChildSeriesModelList act: the constraint graph gets the new
                // value as text, with null becoming empty, and the selection is then evaluated
                // again.
                if(item.Property.Id.IsEqualTo("ChildSeriesModelList")) {
                    var confSel = (ConfigurableSelection)item.Selection;
                    Graph.UpdateConfigConstraints(confSel, item.Value?.ToString() ?? string.Empty);
                    evalConfigurableSelection(confSel);
                }
            }
        }

        private void evalConfigurableSelection(ConfigurableSelection sel) {
            // when child config failed to initialize. OI-35703
            if(sel.ChildEngine?.CategoryOptionInfo != null) {
                // The child's error status is refreshed only when the child engine and its
                // CategoryOptionInfo both exist.
                sel.ChildEngine.UpdateErrorStatus();
            }

            sel.UpdateErrorState();
            // A change in the error state marks the owning category as touched. Constraint
            // messages are then added to _messageSet.
            if(sel.IsErrorStateChanged) AddTouchedItem((IUIElement)sel.Category);
            sel.GetConstraintErrorMessage(_messageSet);
        }

        #endregion

        #region ICompatEngine Implementations

        public ISelection AddToConfig([NotNull] IUserCategory cat, bool suppressRecalc = false, [CanBeNull] IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null) {
            // The previous flag is saved and restored in finally, so nested calls and exceptions
            // leave it as it was. For example, false outside and true passed gives true only while
            // cat.AddToConfig runs.
            bool suppressRecalcDefault = _suppressRecalc;
            try {
                _suppressRecalc = suppressRecalc;
                ISelection ret = cat.AddToConfig(runtimePropOverrides);
                return ret;
            }
            finally {
                _suppressRecalc = suppressRecalcDefault;
            }
        }

        public void DeleteFromConfig([NotNull] Selection sel, bool suppressRecalc = false, bool deleteFromOL = false) {
            bool suppressRecalcDefault = _suppressRecalc;
            try {
                _suppressRecalc = suppressRecalc;
                IUserOption userOption = sel.Option;
                // At option level (deleteFromOL) no key is passed, so every selection of the option goes.
                string clientId = deleteFromOL ? null : sel.ClientId;
                userOption.DeleteFromConfig(clientId);
            }
            finally {
                _suppressRecalc = suppressRecalcDefault;
            }
        }

        public void DeleteFromConfig([NotNull] IUserCategory cat, bool suppressRecalc = false) {
            // Categories without selections return early, and the flag is never touched.
            if (!cat.HasSelections) return;

            bool suppressRecalcDefault = _suppressRecalc;

            try {
                _suppressRecalc = suppressRecalc;
                cat.DeleteFromConfig();
            }
            finally {
                _suppressRecalc = suppressRecalcDefault;
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool validateRead(XmlReader vr) {
            // The read happens before the validity check, so the reader has already advanced when
            // the XmlException is thrown.
            bool ret = vr.Read();
            if(!_isValidPostBack) throw new XmlException("Invalid configuration format.");
            return ret;
        }

        /// <summary>
        /// Load ActiveCell Formula Group
        /// </summary>
        private void loadFormulas() {
            // The loop covers FormulaTop through FormulaBottom inclusive, so RuleFormulas[i]
            // belongs to row FormulaTop + i.
            for (int row = _fps.FormulaTop; row <= _fps.FormulaBottom; row++) {
                var relFormula = new RuleFormula(_fps.GetFormulaID(row), row, this);
                RuleFormulas.Add(relFormula);
            }
        }

        private void loadRuleFlagProps() {
            // Only categories with a rule flag are loaded. The flag row is TopRow plus
            // RuleFlagOffset.
            foreach (var cat in CategoryOptionInfo.EnumCategories().Where(c => c.HasRuleFlag)) {
                var info = cat.PropSheetInfo;
                Spew.WriteLine(() => "cc === [" + SSeriesId + "] loadRuleFlagProps() - cat '" + cat.Id + "' - LoadRuleFlagProps()");
                _fps.LoadRuleFlagProps(cat.Id, _modelId, info.TopRow, info.TopRow + info.RuleFlagOffset, info.OptionRow, info.PriceRow);
                Spew.WriteLine(() => "cc === [" + SSeriesId + "] loadRuleFlagProps() - cat '" + cat.Id + "' - LoadCalculatedRuleFlagProps()");
                _fps.LoadCalculatedRuleFlagProps(cat);
            }

            Spew.WriteLine(() => "cc === [" + SSeriesId + "] loadRuleFlagProps() - done");
        }

        private void indexRules() {
            foreach (var rule in RuleMgr[Rules].EnumRules(false)) rule.Index();
        }

        private bool?[] getRuleResults() {
            bool?[] results = new bool?[RuleFormulas.Count];
            // One column is read, RuleFormulas.Count rows deep, starting at FormulaTop. vals[i, 0]
            // matches RuleFormulas[i] as long as the list holds exactly the rows loaded by
            // loadFormulas.
            object[,] vals = _fps.GetArray(_fps.FormulaTop, 1, RuleFormulas.Count, 1);

            for (int i = 0; i < RuleFormulas.Count; i++) {
                object val = vals[i, 0];
                // A CalcError gives false, and a bool is taken as is. A double counts as true only
                // when its absolute value exceeds 0.001, so 0.0005 gives false and -1 gives true.
                // Any other type gives false, so no entry is ever null.
                results[i] = !(val is CalcError) && (val is bool b1 ? b1 : val is double d && Math.Abs(d) > 0.001);
            }

            return results;
        }
    }
}
