using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.ConfigSummarization;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.Forwards;
using Renlerio.MPC.Common.Sdk.ConfigModel;
using Configuration = Renlerio.MPC.Common.Documents.Configuration;

#nullable enable
namespace Renlerio.MPC.Common.StateManagement;
/// <summary>
/// Entry points that move a user's configuration engine between begin, load, import, save,
/// duplicate, delete and forward-state changes, checking locks held by other users before writing.
/// </summary>
public static class ConfigurationMgr
{
    /// <summary>
    /// Begins a new, empty configuration.
    /// </summary>
    /// <param name="userState"></param>
    public static bool Begin(UserState? userState = null)
    {
        // A line item id of -1 skips the lock and finds no saved configuration, so the engine is
        // reset and left empty with the in-progress flag set.
        return Begin(-1, false, userState);
    }

    /// <summary>
    /// Begins a new configuration.
    /// </summary>
    /// <remarks>
    /// The intent of this overload is to create an engine for configuration of the provided
    /// <paramref name="modelId" />; the configuration state and context will be reset.
    /// </remarks>
    /// <param name="modelId"></param>
    /// <param name="userState"></param>
    /// <exception cref="Exception"></exception>
    public static void Begin(PriceListModelIdentifier modelId, UserState? userState = null)
    {
        userState ??= UserState.Get(true);
        var engineGraph = userState.CompatEngineGraph;
        // The reset comes before the engine is read so that the returned engine belongs to the new
        // configuration and not to the previous one.
        engineGraph.ResetCompatEngine();
        var engine = engineGraph.CompatEngine;
        try
        {
            engine.InitEngine(modelId);
            engineGraph.IsConfigurationInProgress = true;
        }
        catch
        {
            // The flag is cleared before rethrowing so a failed initialization never leaves the
            // graph marked as in progress.
            engineGraph.IsConfigurationInProgress = false;
            throw;
        }
    }

    /// <summary>
    /// Begins a new configuration.
    /// </summary>
    /// <remarks>
    /// The intent of this overload is to create an engine for configuration of the provided
    /// <paramref name="seriesId" /> and <paramref name="modelId" />; the configuration state and context 
    /// will be reset.
    /// </remarks>
    /// <param name="seriesId"></param>
    /// <param name="modelId"></param>
    /// <param name="modelVariantId"></param>
    /// <param name="userState"></param>
    /// <exception cref="Exception"></exception>
    public static void Begin(string seriesId, string modelId, string? modelVariantId = null,
        UserState? userState = null)
    {
        // The series id is first turned into an identifier and then paired with the model id, with
        // the variant optional.
        var identifier = new PriceListModelIdentifier(new(IdentifierBuilder.BySeriesId(seriesId), modelId), modelVariantId);
        Begin(identifier, userState);
    }

    /// <summary>
    /// Begins a new configuration.
    /// </summary>
    /// <remarks>
    /// The intent of this overload is to load an engine with a saved configuration identified by
    /// the provided <paramref name="lineItemId" /> so that it can be modified or viewed; the configuration
    /// state and context will be reset.
    /// </remarks>
    /// <param name="lineItemId"></param>
    /// <param name="saveAndContinue"></param>
    /// <param name="userState"></param>
    /// <exception cref="Exception"></exception>
    public static bool Begin(int lineItemId, bool saveAndContinue, UserState? userState = null)
    {
        userState ??= UserState.Get(true);

        var result = true;

        // Wraps the reset, which clears lock/state information, with the lock.
        using (var locker = new TransactionContext())
        {
            var engineGraph = userState.CompatEngineGraph;
            engineGraph.ResetCompatEngine();
            var engine = engineGraph.CompatEngine;
            // Only a stored line item (id zero or above) takes a lock; a new configuration with id
            // -1 has nothing to lock.
            if (lineItemId >= 0)
            {
                locker.Commit(new PreferredConfigStateLock(
                    userState.ConfigContext, engineGraph, engine, lineItemId));
            }

            var config = engineGraph.ConfigurationDocument.GetLineItemConfiguration(lineItemId);
            // When no saved configuration exists for the id, result stays true and the reset
            // engine is treated as a fresh start.
            if (config != null)
            {
                engine.SaveAndContinue = saveAndContinue;
                result = engine.LoadConfiguration(config, true);
            }

            engineGraph.IsConfigurationInProgress = result;
            // Success is only signalled on a good load; otherwise disposing the context leaves the
            // lock uncommitted.
            if (result) locker.Success();
        }

        return result;
    }

    /// <summary>
    /// Begins a new configuration using a configuration imported via an <see cref="IWebIntegratorBase" />.
    /// </summary>
    /// <param name="configImportToken"></param>
    /// <param name="userState"></param>
    public static bool Begin(ConfigSelectionToken configImportToken, UserState? userState = null)
    {
        userState ??= UserState.Get(true);
        var engineGraph = userState.CompatEngineGraph;
        bool result = false;

        try
        {
            // Any failure while fetching, transforming or parsing the import is logged and
            // reported as false instead of thrown.
            string? importXml = GetImportXml(configImportToken, engineGraph);

            if (!string.IsNullOrEmpty(importXml)) result = true;

            // The engine is reset even when there is nothing to import, so a failed import still
            // clears the prior configuration.
            engineGraph.ResetCompatEngine();

            if (result)
            {
                var engine = engineGraph.CompatEngine;
                engine.SaveAndContinue = false;
                result = engine.LoadConfiguration(importXml!, true);
            }
        }
        catch (Exception ex)
        {
            Log.WriteException(ex, "Encountered an error while importing a configuration.");
        }

        engineGraph.IsConfigurationInProgress = result;
        return result;
    }

    public static string? GetImportXml(ConfigSelectionToken configImportToken,
        CompatEngineGraph? compatEngineGraph = null)
    {
        XElement? configurationElement = ExtractSelectedLineItem(configImportToken, compatEngineGraph);
        if (configurationElement == null) return null;
        return prepXmlForImport(configurationElement);
    }

    public static XElement? ExtractSelectedLineItem(ConfigSelectionToken configImportToken,
        CompatEngineGraph? compatEngineGraph = null)
    {
        string? xml;
        XDocument configurationDocument;
        XElement? configurationElement;

        // The ThisConfiguration key imports from the caller's own graph, so a null graph yields
        // null rather than asking the integrator.
        if (configImportToken.Key == ConfigSelectionToken.ThisConfiguration)
        {
            if (compatEngineGraph == null) return null;
            var graphXml = compatEngineGraph.XmlConfiguration;
            // Reading the line item from the root engine and merging it into the document XML
            // keeps the option RIDs in the text that gets imported.
            var lineItemXml = new Configuration(compatEngineGraph.GetRootCompatEngine()).GetLineItemXml();
            XDocument docWithRids = ConfigSummaryUtil.GetCurrentConfigXml(graphXml, lineItemXml);
            xml = docWithRids.ToString();
        }
        else
        {
            using var integrator = WebIntegratorProxyFactory.GetIntegrator();
            xml = integrator is IWebIntegratorConfigPicker f
                ? f.GetConfigurationXml(configImportToken.Key!)
                : null;
        }

        if (xml == null) return null;
        // The integrator may rewrite or null the XML through the ref parameter, which is why the
        // null check is repeated afterwards.
        using (var integrator = WebIntegratorProxyFactory.GetIntegrator())
        {
            if (integrator is not IWebIntegratorConfigPicker w) { }
            else w.OnImportConfiguration(ref xml);
        }
        if (xml == null) return null;

        configurationDocument = XDocument.Parse(xml);
        // ImportPath picks the line item element from the parsed document; when nothing matches,
        // null is returned.
        configurationElement = configurationDocument.Root?
            .XPathSelectElement(configImportToken.ImportPath);

        return configurationElement;
    }

    public static IEnumerable<string> GetAllSeries(CompatEngineGraph? graph = null)
    {
        graph ??= UserState.Get(true).CompatEngineGraph;
        // Distinct is applied because several valid engines can share one series id.
        return graph.EnumValidCompatEngines().Select(ce => ce.SeriesId).Distinct();
    }

    public static string? CleanXml(string lineItemXml)
    {
        // Empty or whitespace input is rejected up front so that XElement.Parse is never handed a
        // blank string.
        if (string.IsNullOrWhiteSpace(lineItemXml)) throw new ArgumentException(
            "Invalid configuration; must be XML.", nameof(lineItemXml));
        var element = XElement.Parse(lineItemXml);
        return prepXmlForImport(element);
    }

    /// <summary>
    /// Makes a copied line item load as new: the id becomes -1, per-save metadata is dropped and
    /// option RIDs are removed. Null is returned when no id attribute is present.
    /// </summary>
    private static string? prepXmlForImport(XElement lineItemElement)
    {
        if (lineItemElement == null || lineItemElement.Name != "lineitem")
            throw new ArgumentException(
                "Invalid configuration; must be valid Configuration XML.", nameof(lineItemElement));
        var idAttr = lineItemElement.Attribute("id");
        if (idAttr == null) return null;  // safety case

        // Only the outer element's id is reset; nested line items keep their ids but lose the same
        // metadata attributes below.
        idAttr.Value = (-1).ToString();  // use zero equivalent to set 'new' state
        lineItemElement.Attribute("revision")?.Remove();
        lineItemElement.Attribute("createdon")?.Remove();
        lineItemElement.Attribute("modifiedon")?.Remove();
        lineItemElement.Attribute("forwardstate")?.Remove();

        var nestedLineItems = lineItemElement.Descendants("lineitem")
            .ToList();

        foreach (var li in nestedLineItems)
        {
            li?.Attribute("revision")?.Remove();
            li?.Attribute("createdon")?.Remove();
            li?.Attribute("modifiedon")?.Remove();
            li?.Attribute("forwardstate")?.Remove();
        }

        // strip RIDs off options
        var options = lineItemElement.Descendants("option").ToList();
        foreach (var op in options)
        {
            var rid = op.Attribute("rid");
            rid?.Remove();
        }

        return lineItemElement.ToString();
    }

    /// <summary>
    /// Begins a new configuration by passing an existing configuration XML.
    /// </summary>
    /// <remarks>
    /// The intent of this overload is to load an engine with an externally-supplied configuration so that 
    /// it can be modified or viewed; the configuration state and context will be reset.
    /// </remarks>
    /// <param name="lineItemXml"></param>
    /// <param name="isCreate">
    /// Determines whether this is a 'create' scenario.  If so, potential dupe detection occurs.
    /// </param>
    /// <param name="userState"></param>
    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Preserving methods for API consistency.")]
    public static bool Begin(string lineItemXml, bool isCreate, UserState? userState = null,
        bool runLoadRules = true)
    {
        // An empty string falls back to the parameterless Begin, which gives an empty
        // configuration.
        if (string.IsNullOrEmpty(lineItemXml)) return Begin(userState);

        var engineGraph = (userState ?? UserState.Get(true)).CompatEngineGraph;
        engineGraph.ResetCompatEngine();
        var engine = engineGraph.CompatEngine;
        if (isCreate)
        {
            var lineItemId = Configuration.ExtractLineItemId(lineItemXml);
            // A create is refused only when the XML holds a real id (not -1) that already exists
            // in the document, which guards against duplicate line items.
            var lineItemIdPresent = lineItemId != -1 && engineGraph.ConfigurationDocument.IsValidLineItemId(lineItemId);
            if (lineItemIdPresent)
                throw new Exception($"LineItemId already exists: [{lineItemId}]");
        }
        // The in-progress flag is set only on success; a failed load leaves the flag as it was.
        if (engine.LoadConfiguration(lineItemXml, true, runLoadRules))
        {
            engineGraph.IsConfigurationInProgress = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Saves the current active configuration.
    /// </summary>
    /// <param name="integrator"></param>
    /// <param name="engineIds"></param>
    /// <param name="userState"></param>
    /// <returns></returns>
    public static SaveResult Save(IWebIntegratorBase? integrator = null, string[]? engineIds = null, UserState? userState = null, bool? reloadIntegratorContext = null)
    {
        userState ??= UserState.Get(true);
        var engineGraph = userState.CompatEngineGraph;
        var activeEngine = engineGraph.GetRootCompatEngine();
        var lineItemId = activeEngine.ActualLineItemId;

        // Raise alert if an unauthorized save is attempted, and exit.
        if (lineItemId != -1)
        {
            var configState = ConfigStateMgr.Instance.GetConfigState(userState.ConfigContext, lineItemId);
            if (configState.IsLocked && !configState.IsCurrentUser)
            {
                Log.WriteDiag("Unable to save configuration that is locked by another user ("
                    + configState.UserId + ").");
                throw new Exception("Unable to save configuration that is locked by another user ("
                    + configState.UserId + ").");
            }
        }

        var seriesChoices = GetAllSeries(engineGraph);

        // A new line item saves as an add; an existing one saves as an update, which passes along
        // the previously saved XML.
        var saveContext = activeEngine.IsNewConfiguration
            ? SaveContext.Add(lineItemId, activeEngine.SeriesId, seriesChoices, activeEngine.IsNewConfiguration)
            : SaveContext.Update(lineItemId, activeEngine.SeriesId, seriesChoices, activeEngine.SavedConfigurationXml);

        // Unless the caller overrides it, the integrator context reloads only for non-draft items
        // whose forward state is not "hold".
        var loadIntegratorContext = reloadIntegratorContext ?? (!activeEngine.IsDraft && activeEngine.ForwardState != "hold");
        string? fullConfigXml = null;
        string? lineItemConfigXml = null;

        SaveResult? saveResult = null;
        var hasIntegrator = WebIntegratorProxyFactory.HasIntegrator;

        // The local commit has to succeed first. With an integrator, its Save result is used, or
        // InternalFullSave when Save returns null, and the whole step succeeds only if
        // IsSuccessful is true.
        if (commit(userState, activeEngine, out fullConfigXml, out lineItemConfigXml) &&
            (!hasIntegrator || (saveResult = WebIntegratorProxyFactory.Save(integrator,
                    saveContext,
                    loadIntegratorContext,
                    fullConfigXml,
                    lineItemConfigXml) ??
                        WebIntegratorProxyFactory.InternalFullSave(integrator, saveContext,
                        loadIntegratorContext, ref fullConfigXml)).IsSuccessful))
        {
            // A new engine takes the line item id that the save gave it (ActualLineItemId); a
            // saved one keeps its id.
            activeEngine.UpdateLineItemId(-1);
            engineGraph.XmlConfiguration = fullConfigXml;  // save round-trip is doc, even if integrator overrides it
            activeEngine.SavedConfigurationXml = lineItemConfigXml;  // save round-trip is line-level, even if integrator overrides it
            engineGraph.UpdateConfigSystemProps();   // set modified-on time stamp, lineitem id, etc.

            var engineCount = 0;
            // engineCount is always 0, so a null engineIds takes the per-engine branch and an
            // empty array takes the single active engine.
            var configResponse = engineCount == engineIds?.Length
                ? engineGraph.Postback.GetConfigState(activeEngine, true)
                : engineGraph.Postback.GetConfigState(engineIds, true);
            // Without an integrator no result was produced, so a success is made from the line
            // item id taken before the save.
            if (!hasIntegrator) saveResult = SaveResult.Success(lineItemId);
            saveResult!.ConfigResponse = configResponse;

            if (saveContext.IsNewConfiguration)
            {
                // Over-write the temporary configurator state.
                PreferredConfigStateLock.SetPreferredConfigState(userState.ConfigContext, engineGraph, activeEngine, lineItemId);
            }
        }
        else
        {
            saveResult = SaveResult.Failure;
        }

        return saveResult;
    }

    /// <summary>
    /// Removes a lineItem configuration.
    /// </summary>
    /// <remarks>
    /// If the supplied line item identifier matches the active engine, the state and context are reset.
    /// </remarks>
    /// <param name="lineItemId"></param>
    /// <param name="seriesId"></param>
    /// <param name="xmlConfiguration"></param>
    /// <returns></returns>
    public static bool RemoveConfigurationLineItem(int lineItemId, out string seriesId,
        out string xmlConfiguration)
    {
        var userState = UserState.Get(true);

        // Raise alert if an unauthorized save is attempted, and exit.
        var configState = ConfigStateMgr.Instance.GetConfigState(userState.ConfigContext, lineItemId);
        if (configState.IsLocked && !configState.IsCurrentUser)
        {
            Log.WriteDiag("Unable to delete configuration that is locked by another user ("
                + configState.UserId + ").");
            throw new Exception("Unable to delete configuration that is locked by another user ("
                + configState.UserId + ").");
        }

        var configDocument = userState.CompatEngineGraph.ConfigurationDocument;
        // DeleteLineItem runs with the current save transform, so deletions pass through the same
        // forwards handling as saves.
        var result = configDocument.DeleteLineItem(lineItemId, out seriesId,
            CurrentSaveTransformDelegate);

        // A failed delete returns null through the out parameter despite its non-nullable type.
        xmlConfiguration = result ? configDocument.XmlConfiguration : null!;

        return result;
    }

    /// <summary>
    /// Duplicates a lineItem configuration.
    /// </summary>
    /// <remarks>
    /// The duplicated configuration matching the supplied <paramref name="lineItemId"/> is not set
    /// as the active engine.  The duplicate is also not added to the cumulative line item identifier collection 
    /// of the <see cref="ConfigurationMgr"/>.
    /// </remarks>
    /// <param name="lineItemId"></param>
    /// <param name="newLineItemId"></param>
    /// <param name="seriesId"></param>
    /// <param name="xmlConfiguration"></param>
    /// <returns></returns>
    public static bool DuplicateConfigurationLineItem(int lineItemId, out int newLineItemId,
        out string seriesId, out string xmlConfiguration)
    {
        var userState = UserState.Get(true);
        // Duplicating is checked against the host-level lock, not against a lock on the single
        // line item.
        var hostConfigState = ConfigStateMgr.Instance.GetHostConfigState(userState.ConfigContext);
        if (hostConfigState.IsLocked && !hostConfigState.IsCurrentUser)
        {
            throw new Exception("Unable to duplicate configuration; configurations are locked.");
        }

        var configDocument = UserState.Get(true).CompatEngineGraph.ConfigurationDocument;
        var result = configDocument.DuplicateLineItem(lineItemId, out newLineItemId,
            out seriesId, CurrentSaveTransformDelegate);
        xmlConfiguration = result ? configDocument.XmlConfiguration : null!;

        return result;
    }

    /// <summary>
    /// Sets the forward state for a line item configuration that matches the provided
    /// <paramref name="lineItemId" />.
    /// </summary>
    /// <remarks>
    /// This method is invoked for its side-effects on backward and forward configuration state.  It does not
    /// alter the active engine.
    /// </remarks>
    /// <param name="lineItemId"></param>
    /// <param name="forwardStateSetter"></param>
    /// <param name="seriesId"></param>
    /// <param name="configurationSet"></param>
    /// <returns></returns>
    public static bool TrySetConfigurationForwardState(int lineItemId,
        ConfigTransformDelegate? forwardStateSetter, out string seriesId, out ConfigurationSet? configurationSet)
    {
        var userState = UserState.Get(true);
        var configDocument = userState.CompatEngineGraph.ConfigurationDocument;

        // For new configurations, we aren't (yet) concerned with state transitions, nor is Save invoked with
        // corresponding Handlers.
        if (lineItemId == -1)
        {
            seriesId = null!;
            configurationSet = null;
            return true;
        }

        var configState = ConfigStateMgr.Instance.GetConfigState(userState.ConfigContext, lineItemId);
        if (configState.IsLocked && !configState.IsCurrentUser)
        {
            Log.WriteDiag("Unable to set forward state of configuration that is locked by another user ("
                + configState.UserId + ").");
            throw new Exception("Unable to set forward state of configuration that is locked by another user ("
                + configState.UserId + ").");
        }

        // Item1 tells whether the transform succeeded and Item2 gives the affected series id; the
        // set is built from the document after the transform.
        var transform = configDocument.TransformConfiguration(forwardStateSetter, lineItemId);
        seriesId = transform.Item2;
        configurationSet = new ConfigurationSet(configDocument.XmlConfiguration);
        
        return transform.Item1;
    }

    public static bool IsValidLineItemId(int lineItemId, UserState? userState = null)
    {
        var graph = (userState ?? UserState.Get(true)).CompatEngineGraph;
        var configDocument = graph.ConfigurationDocument;
        return configDocument.IsValidLineItemId(lineItemId);
    }


    /// <summary>
    /// Writes the engine's line item into the configuration document. On success it outputs the
    /// full document XML and the line item XML; on failure both are null.
    /// </summary>
    private static bool commit(UserState userState, CompatEngine engine, out string? fullConfigurationXml,
        out string? lineitemConfigurationXml)
    {
        var configDocument = userState.CompatEngineGraph.ConfigurationDocument;
      
        // (1) Set entry-level modified-on for configmodified.
        // RIDS: this ensures line item revision changes when there is no RID change.
        var modifiedOnTimestamp = DateTime.UtcNow.ToIso8601();
        // A fresh timestamp on every commit makes the line item revision change even when no RID
        // changed.
        engine.Graph.GetRootCompatEngine().ModifiedOnTimeStamp = modifiedOnTimestamp;

        // (2) Set modified-on date for configmodifiedon
        // We aren't saying the configuration document level changed, but unless the modified date is set, when the
        // mainline config saves, its RIDs will be destroyed if they differ from what exists._saves should set this, 
        // but if an integration fails, then the user will lose all their RIDs
        // during the next Save process
        foreach (var x in engine.Graph.EnumValidCompatEngines().Select(x => x.Fps))
            x.SetSystemProperty(SystemProperty.configmodifiedon, modifiedOnTimestamp);

        // (3) Write line item configuration to configuration document.
        var lineItemXml = new Configuration(engine).GetLineItemXml(
            ConfigurationOptions.GenerateRids | ConfigurationOptions.ExcludeRuntimeOnlyProps |
            ConfigurationOptions.CompletePendingLock);

        var result = configDocument.WriteLineItem(lineItemXml, CurrentSaveTransformDelegate);
        if (result)
        {
            fullConfigurationXml = configDocument.XmlConfiguration;
            lineitemConfigurationXml = lineItemXml;
        }
        else
        {
            fullConfigurationXml = null!;
            lineitemConfigurationXml = null!;
        }

        return result;
    }

    /// <summary>
    /// Gets the currently configured save transform delegate.
    /// </summary>
    /// <remarks>
    /// This value should never be null, but it may change over the lifetime of the application.  i.e.
    /// If a <see cref="ConfigurationForwards"/> implementor is redefined, this value 
    /// will change.
    /// </remarks>
    private static ConfigTransformDelegate CurrentSaveTransformDelegate =>
        ConfigurationForwards.CurrentSaveTransform;
}
