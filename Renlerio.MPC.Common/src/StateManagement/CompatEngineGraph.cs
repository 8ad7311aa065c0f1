using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml;
using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes.Code;
using Renlerio.Common.Configurator;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Messaging;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement.Undo;
using Renlerio.MPC.Common.UI;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
   /// <summary>
   ///   Graph-structure to provide CompatEngine visibility through child configurator relationships
   ///   for complex selection recalc and multiple configuration support
   /// </summary>
   public sealed class CompatEngineGraph
   {
      #region Fields

      private String _xmlConfiguration;
      private ConfigurationDocument _docConfiguration;
      private Boolean _configInProgress;
      private readonly WebConfiguratorContext _context;
      private readonly EffectiveSeriesModelConstraints _rootConstraints;
      private readonly ConfiguratorMode _mode;
      private Int32 _configCount;
      private RootConfig _root;
      private Config _current;
      private Int32 _minConfigId = -1;
      private Int32 _maxConfigId = -1;
      private readonly Dictionary<String, Config> _configs = new Dictionary<String, Config>();

      #endregion

      #region Constructors

      public CompatEngineGraph(UserState userState, WebConfiguratorContext context, String xmlConfiguration, 
                               ConfiguratorMode mode, Int32 configId = -1)
      {
         UserState = userState;

         Postback = new PostbackMgr(this);

         _context = context;

         setConfiguration(xmlConfiguration);

         InitConfigId = configId;
         _configInProgress = false;
         _mode = mode;
         _rootConstraints = resolveConstraints(userState, context);

         FunctionCache = new GraphFunctionCache();

         UndoHistory = new UndoHistory();
         PropSheetPoolProxy = new PropSheetPoolProxy();
      }

      #endregion

      #region State (General)

      /// <summary>
      ///   Gets the runtime function cache shared across the graph.
      /// </summary>
      public GraphFunctionCache FunctionCache { get; }

      /// <summary>
      ///   Gets the postback manager associated with the graph.
      /// </summary>
      public PostbackMgr Postback { get; }

      /// <summary>
      ///   Gets a reference to the associated web configurator user state instance.
      /// </summary>
      public UserState UserState { get; }

      /// <summary>
      ///   Flag indicating whether the specified compatibility engine belongs to a configuration in the graph.
      /// </summary>
      public Boolean IsValidConfig(CompatEngine engine)
      {
         return engine != null && getConfig(engine) != null;
      }

      /// <summary>
      ///   Flag indicating whether the specified, or current, compatibility engine is representative of the root configuration.
      /// </summary>
      public Boolean IsRootConfig(CompatEngine engine = null)
      {
         if (engine == null)
            return ReferenceEquals(_current, _root);

         // A non-null engine must belong to the graph, otherwise this throws. A null engine
         // instead tests the current config.
         if (getConfig(engine) == null)
            throw new InvalidOperationException("Compatibility engine does not exist.");

         return ReferenceEquals(engine, _root?.Engine);
      }

      /// <summary>
      ///   Flag indicating whether the specified, or current, compatibility engine is representative of a child configuration.
      /// </summary>
      public Boolean IsChildConfig(CompatEngine engine = null)
      {
         return !IsRootConfig(engine);
      }

      /// <summary>
      ///   Gets a flag indicating whether the currently applied configurable item supports
      ///   hierarchical (i.e. nested) configuration.
      /// </summary>
      public Boolean SupportsHierarchy => _current?.SupportsHierarchy ?? false;

      /// <summary>
      ///   Gets the undo history for this graph.
      /// </summary>
      public UndoHistory UndoHistory { get; }

      /// <summary>
      ///   Gets or sets a flag indicating whether undo is currently in progress.
      /// </summary>
      public Boolean IsUndoInProgress { get; set; }

      /// <summary>
      ///   Gets the property sheet pool proxy via which property sheets for new CompatEngines will be retrieved.
      /// </summary>
      internal PropSheetPoolProxy PropSheetPoolProxy { get; }

      public ConfigurationSelectionScreenMode ConfigurationSelectionScreen { get; set; }

      /// <summary>
      ///   Clears the graph to remove existing CompatEngines.
      /// </summary>
      public void Clear(GraphClearOption option = GraphClearOption.EntireTree)
      {
         // The root has no parent to unwind to, so clearing the current root is widened to
         // clearing the whole tree.
         if (GraphClearOption.Current == option && IsRootConfig())
            option = GraphClearOption.EntireTree;

         IEnumerable<String> configKeysToRemove;

         if (option == GraphClearOption.EntireTree)
         {
            Log.WriteWarningIf(1, () => "In CompatEngineGraph.Clear, setting _root to null");
            _root = null;
            _current = null;

            configKeysToRemove = _configs.Keys.ToList();
         }
         else if (GraphClearOption.Current == option || GraphClearOption.ChildConfigurations == option)
         {
            // EnumDescendants is called with false, so the current config itself is left out; only
            // its children and deeper nodes are removed here. For Current, the current node is
            // disposed afterwards by unwindToParent. Reverse gives a deepest-first removal order.
            configKeysToRemove =
               _configs.Values
                       .EnumDescendants(_current, false)
                       .Select(x => x.ConfigurationKey)
                       .Reverse()
                       .ToList()
               ;
         }
         else
            throw new Exception("Unexpected GraphClearOption specification in Clear(): " + option);

         removeConfigs(configKeysToRemove);

         // The descendants are already gone at this point, so unwinding only has the current node
         // left to dispose before switching to its parent.
         if (GraphClearOption.Current == option)
            unwindToParent(true);
      }

      #endregion

      #region CompatEngine Access

      /// <summary>
      ///   Gets the configurable selection with which the CompatEngine of the specified engine is associated.
      /// </summary>
      /// <param name="engine">CompatEngine associated with selection.</param>
      public ConfigurableSelection GetParentSelection(CompatEngine engine)
      {
         if (engine == null) throw new Exception("Unable to retrieve Selection for NULL compatibility engine.");

         var config = getConfig(engine);
         if (config?.Parent == null)
            return null;

         // Only child configs have a parent, so the cast holds whenever Parent is set.
         return ((ChildConfig)config).Selection;
      }

      /// <summary>
      ///   Gets the CompatEngine at the root of the graph.
      /// </summary>
      public CompatEngine GetRootCompatEngine()
      {
         return _root?.Engine;
      }

      /// <summary>
      ///   Gets the parent CompatEngine to the specified engine.
      /// </summary>
      public CompatEngine GetParentCompatEngine(CompatEngine engine)
      {
         return getConfig(engine)?.Parent?.Engine;
      }

      /// <summary>
      ///   Gets the parent CompatEngine to the CompatEngine with the specified ID.
      /// </summary>
      /// <param name="compatEngineId">ID of CompatEngine for which to retrieve the parent.</param>
      public CompatEngine GetParentCompatEngine(String compatEngineId)
      {
         if (String.IsNullOrWhiteSpace(compatEngineId)) throw new Exception("Unable to retrieve CompatEngine with no ID.");

         return getConfig(compatEngineId)?.Parent?.Engine;
      }

      /// <summary>
      ///   Gets the CompatEngine with the specified ID.
      /// </summary>
      /// <param name="compatEngineId">ID of CompatEngine in the graph corresponding to a configuration.</param>
      public CompatEngine GetCompatEngine(String compatEngineId)
      {
         if (String.IsNullOrWhiteSpace(compatEngineId)) throw new Exception("Unable to retrieve CompatEngine with no ID.");

         return getConfig(compatEngineId)?.Engine;
      }

      /// <summary>
      ///   Gets the CompatEngine in which the selection is contained.
      /// </summary>
      /// <param name="sel">ConfigurableSelection for which to retrieve the associated CompatEngine.</param>
      /// <remarks>
      ///   Results in a runtime exception if the CompatEngine cannot be resolved.
      /// </remarks>
      public CompatEngine GetCompatEngine(ConfigurableSelection sel)
      {
         if (sel == null) throw new Exception("Unable to retrieve CompatEngine for NULL selection.");

         return getConfig(sel)?.Engine;
      }

      /// <summary>
      ///   Enumerates a contiguous chain of configurations from the root config to the
      ///   specified child-most config, including the CompatEngines corresponding to the configurations along the way.
      /// </summary>
      /// <param name="engine">Most child compatibility engine in the chain.</param>
      public IEnumerable<CompatEngine> EnumCompatEngineChain(CompatEngine engine)
      {
         var chain = new List<CompatEngine>();

         while (engine != null)
         {
            chain.Add(engine);
            engine = engine.ParentEngine;
         }

         for (Int32 i = chain.Count - 1; (i >= 0); i--)
         {
            yield return chain[i];
         }
      }

      /// <summary>
      ///   Gets the constraints associated with the CompatEngine in which the selection is contained.
      /// </summary>
      /// <param name="sel">ConfigurableSelection for which to retrieve the associated constraints.</param>
      /// <remarks>
      ///   Results in a runtime exception if the engine constraints cannot be resolved.
      /// </remarks>
      public EffectiveSeriesModelConstraints GetConstraints(ConfigurableSelection sel)
      {
         if (sel == null) throw new Exception("Unable to retrieve Constraints for NULL selection.");

         return getConfig(sel)?.Constraints;
      }

      /// <summary>
      ///   Enumerates the CompatEngines in the graph without regard to 
      ///   their hierarchical order.
      /// </summary>
      /// <remarks>
      ///   This method is more efficient than ordered approaches in cases where order doesn't matter.
      /// </remarks>
      public IEnumerable<CompatEngine> EnumCompatEnginesNonOrdered()
      {
         // Without hierarchy support only the root engine is returned, even if child configs exist
         // in the dictionary.
         if (_root == null) yield break;
         if (!SupportsHierarchy) yield return _root.Engine;
         else
         {
            foreach (var kvp in _configs)
            {
               yield return kvp.Value.Engine;
            }
         }
      }

      /// <summary>
      ///   Enumerates the CompatEngines in the graph from the most child to the root.
      /// </summary>
      public IEnumerable<CompatEngine> EnumCompatEnginesFromChildrenToRoot()
      {
         return EnumCompatEnginesNonOrdered().OrderByDescending((e => e.Graph.CalcCompatEngineDepth(e)));
      }

      /// <summary>
      ///   Enumerates the CompatEngines in the graph from the root to the most child.
      /// </summary>
      public IEnumerable<CompatEngine> EnumCompatEnginesFromRootToChildren()
      {
         return EnumCompatEnginesNonOrdered().OrderBy((e => e.Graph.CalcCompatEngineDepth(e)));
      }

      /// <summary>
      ///   Enumerates the valid CompatEngines in the graph.
      /// </summary>
      public IEnumerable<CompatEngine> EnumValidCompatEngines()
      {
         if (_root == null) yield break;
         if (!SupportsHierarchy)
         {
            if (_root.Engine.Fps != null)
               yield return _root.Engine;
         }
         else
         {
            foreach (var kvp in _configs.Where(x => x.Value.Engine.Fps != null))
            {
               yield return kvp.Value.Engine;
            }
         }
      }

      /// <summary>
      ///   Enumerates the valid CompatEngines between the specified engine and the root configuration.
      /// </summary>
      /// <param name="engine">CompatEngine for which to identify the parent engines.</param>
      public IEnumerable<CompatEngine> EnumParentalCompatEngines(CompatEngine engine = null)
      {
         // The walk starts at the parent, so the given engine itself is never included. When
         // engine is null, the current config's engine is used.
         if (_root == null || !SupportsHierarchy) yield break;

         engine = GetParentCompatEngine(engine ?? _current.Engine);

         while (engine != null)
         {
            yield return engine;
            engine = GetParentCompatEngine(engine);
         }
      }

      /// <summary>
      ///   Enumerates CompatEngines including newly selected configurations.
      /// </summary>
      /// <remarks>
      ///   The newly selected configurations (NewlySelected) are not intended for persistence.
      ///   The primary aim is to do a live(ish) re-validation against the full model in real time,
      ///   eventually returning a validation state back to the immediately selected parent
      ///   configuration.
      ///   <para>Results ordered by child configuration depth, least to most.</para>
      /// </remarks>
      public IEnumerable<CompatEngine> EnumCompatEngineAndDescendants(CompatEngine engine,
         Boolean includePartialEngines = false, Boolean includeCurrent = true, Boolean preOrder = true)
      {
         // The starting engine is returned first, even when it is null, if partial engines are
         // requested. Post-order (preOrder false) returns descendants before their parents and the
         // starting engine last.
         if (_root == null || (engine?.Fps == null && !includePartialEngines)) yield break;

         if (includeCurrent && preOrder) yield return engine;

         var descendants = EnumDescendantCompatEngines(engine, includePartialEngines);
         foreach (var compatEngine in preOrder ? descendants : descendants.Reverse())
         {
            yield return compatEngine;
         }

         if (includeCurrent && !preOrder) yield return engine;
      }

      /// <summary>
      ///   Enumerates child CompatEngines only.
      /// </summary>
      public IEnumerable<CompatEngine> EnumDescendantCompatEngines(CompatEngine engine,
                                                                   Boolean includePartialEngines = false)
      {
         if (_root == null)
            yield break;

         var start = getConfig(engine);

         // getConfig returns null for an engine that is not in the graph, so an unknown engine
         // fails here.
         if (!start.SupportsHierarchy)
            yield break;

         var filterConfigs = includePartialEngines
            ? _ => true
            : (Func<Config, Boolean>)(x => x.Engine.Fps != null);

         foreach (var config in _configs.Values.EnumDescendants(start).Where(filterConfigs))
         {
            yield return config.Engine;
         }
      }

      private IEnumerable<Config> enumDescendantConfigs(Config start = null, Boolean includeRoot = false)
      {
         if (_root == null || !SupportsHierarchy)
            yield break;

         foreach (var config in _configs.Values.EnumDescendants(start ?? _current, includeRoot))
         {
            yield return config;
         }
      }

      /// <summary>
      ///   Gets the depth of the specified compatibility engine as a child configuration in the graph.
      /// </summary>
      /// <remarks>The root configuration is depth zero.</remarks>
      public Int32 CalcCompatEngineDepth(CompatEngine engine)
      {
         var depth = 0;
         // IsRootConfig throws for an engine that is not in the graph, so this also fails for an
         // orphan engine instead of looping.
         while (!IsRootConfig(engine))
         {
            depth++;
            engine = GetParentCompatEngine(engine);
         }
         return depth;
      }

      /// <summary>
      ///   Applies the specified compatibility engine.
      /// </summary>
      /// <param name="compatEngineId">ID of compatibility engine to apply.</param>
      public void ApplyCompatEngine(String compatEngineId)
      {
         var config = getConfig(compatEngineId);

         // The current config is switched only after a successful lookup; on an unknown id the
         // context stays unchanged.
         _current = config ?? throw new Exception("Unable to apply CompatEngine with unresolved ID.");
      }

      /// <summary>
      ///   Applies a CompatEngine corresponding to the specified selection, reusing an existing CompatEngine or creating a new one if necessary.
      /// </summary>
      /// <param name="sel">Selection with which CompatEngine is associated.</param>
      /// <param name="configId">Config ID for child engine to apply.</param>
      public void ApplyCompatEngine(ConfigurableSelection sel, Int32 configId = -1)
      {
         if (sel == null) throw new Exception("Unable to apply CompatEngine for NULL selection.");

         var msgChannel = MessageHelper.GetDiagOutputChannel();

         var key = Config.GenerateConfigurationKey(sel);
         Config config;

         if (_configs.TryGetValue(key, out config))
         {
            msgChannel.Send(1, () => $"Child Config: Context Switch. {sel.Id} ({sel.ClientId})");
            _current = config;
         }
         else
         {
            msgChannel.Send(1, () => $"Child Config: Create for Selection and Context Switch. {sel.Id} ({sel.ClientId})");

            // A new child is parented to the config of the selection's category engine, as in
            // AllocCompatEngine, falling back to the current config.
            config = new ChildConfig(UserState, getConfig(sel.Category.CompatEngine) ?? _current, sel, this, configId);
            _configs.Add(key, config);               
            _current = config;

            // The selection is linked to its child engine so that it can reach the child
            // configuration without a graph lookup.
            sel.ChildEngine = config.Engine;
         }
      }

      /// <summary>
      ///   Allocates a CompatEngine for the specified selection in preparation for configuration.
      /// </summary>
      public CompatEngine AllocCompatEngine(ConfigurableSelection sel, Int32 configId = -1)
      {
         if (sel == null) throw new Exception("Unable to allocate CompatEngine for NULL selection.");

         var parentEngine = sel.Category.CompatEngine;

         var parentConfig = getConfig(parentEngine);
         if (parentConfig == null) throw new Exception("Unable to resolve parent configuration for selection.");

         var key = Config.GenerateConfigurationKey(sel);

         Config config;

         if (!_configs.TryGetValue(key, out config))
         {
            config = new ChildConfig(UserState, parentConfig, sel, this, configId);
            _configs.Add(key, config);

            sel.ChildEngine = config.Engine;
         }
         return config.Engine;
      }

      /// <summary>
      ///   Removes the specified CompatEngine from the graph and updates caches and any other references accordingly.
      /// </summary>
      public void RemoveCompatEngine(ConfigurableSelection sel)
      {
         if (sel == null) throw new Exception("Unable to remove CompatEngine for NULL selection.");

         var msgChannel = MessageHelper.GetDiagOutputChannel();

         var key = Config.GenerateConfigurationKey(sel);

         Config config;

         if (_configs.TryGetValue(key, out config))
         {
            // When the removed config is the current one, or an ancestor of it, the context moves
            // to its parent first, so that _current never refers to a disposed node.
            if (ReferenceEquals(_current, config) || _configs.Values.EnumDescendants(config, false).Contains(_current))
            {
               // Is current config or an ancestor of it
               _current = config;
               unwindToParent(true);
            }
            else
               removeConfigs(config);

            // Update the selection with which the configuration was associated (e.g. ChildEngine reinitialization may cause an exception).
            sel.ChildEngine = null;
            sel.UpdateErrorState(null);
         }
         else
         {
            msgChannel.Send(1, () => $"Child Config: No Configuration for Selection. {sel.Id} ({sel.ClientId})");
         }
      }

      internal void ImportChildConfigXml(String childConfigXmlToImport)
      {
         var childConfig = _current as ChildConfig;
         if (childConfig == null)
         {
            throw new InvalidOperationException("ImportChildConfigXml cannot operate on the root configuration.");
         }

         childConfig.Load(childConfigXmlToImport);
      }

      public Boolean PruneDescendantConfigs(ConfigurableSelection sel)
      {
         // Prune out child configs which go too deep
         var invalidConfigKeys = _configs.Values
                                         .EnumDescendants(getConfig(sel), false)
                                         .Where(x => CalcCompatEngineDepth(x.Engine) > ExpSettings.Site.CPQ.MaxConfigDepth)
                                         .Select(x => x.ConfigurationKey)
                                         .Reverse()
                                         .ToList();

         var didPrune = false;
         Config config;
         ConfigurableSelection parentSel;

         foreach (var key in invalidConfigKeys)
         {
            if (_configs.TryGetValue(key, out config))
            {
               parentSel = GetParentSelection(config.Engine);
               RemoveCompatEngine(parentSel);
               Util.ChildConfigChangeTrigger(parentSel);

               didPrune = true;
            }
         }
         return didPrune;
      }

      /// <summary>
      ///   Updates a child configuration's in-memory constraints based on series/models selected by
      ///   popup dialog.
      /// </summary>
      /// <param name="sel">Configurable selection</param>
      /// <param name="seriesModelList">User selected series/models list</param>
      public void UpdateConfigConstraints(ConfigurableSelection sel, String seriesModelList)
      {
         var key = Config.GenerateConfigurationKey(sel);

         Config config;

         if (_configs.TryGetValue(key, out config))
         {
            var constraints = resolveConstraints(UserState, _context, seriesModelList);

            config.Constraints = constraints;

            sel.UpdateErrorState(constraints);
         }
      }

      /// <summary>
      ///   Updates a child configuration's in-memory constraints as defined on the configurable selection.
      /// </summary>
      /// <param name="sel">Configurable selection.</param>
      public void UpdateConfigConstraints(ConfigurableSelection sel)
      {
         var key = Config.GenerateConfigurationKey(sel);

         Config config;

         if (_configs.TryGetValue(key, out config))
         {
            var constraints = resolveConstraints(UserState, _context, sel);

            config.Constraints = constraints;

            sel.UpdateErrorState(constraints);
         }
      }

      /// <summary>
      ///   Updates all configuration-system properties in the graph.
      /// </summary>
      public void UpdateConfigSystemProps()
      {
         foreach (var engine in EnumValidCompatEngines())
         {
            engine.UpdateConfigSystemProps();
         }
      }

      /// <summary>
      ///   Cancels update mode state flags and clears queued messages on all CompatEngines in the graph.
      /// </summary>
      public void ResetGraphState()
      {
         foreach (var engine in EnumCompatEnginesNonOrdered())
         {
            engine.ResetStateForUpdate();
         }
      }

      #endregion

      #region Hierarchical Configuration Management

      /// <summary>
      ///   Calculates the effective constraints for a child configuration based on the series/models
      ///   applied to the referencing user interface option.
      /// </summary>
      /// <param name="sel">Child configuration's triggering configurable selection.</param>
      public EffectiveSeriesModelConstraints CalcChildConfigConstraints(ConfigurableSelection sel)
      {
         return resolveConstraints(UserState, _context, sel);
      }

      public Boolean TryAutoCreateChildConfig(ConfigurableSelection csel, Boolean autoRecalcChain, 
         out ChildConfigAutoCreateResult result)
      {
         return TryAutoCreateChildConfig(csel, null, autoRecalcChain, out result);
      }

      /// <summary>
      ///   Creates a child configuration for the specified selection. Unless <paramref name="retainSelections"/>
      ///   is set, the hierarchy is recalculated toward the parents at once, which may change their selections;
      ///   with it set, the parents keep their selections until their next recalculation.
      /// </summary>
      public Boolean TryAutoCreateChildConfig(ConfigurableSelection csel, out ChildConfigAutoCreateResult result,
         Boolean retainSelections = false)
      {
         return TryAutoCreateChildConfig(csel, null, !retainSelections, out result);
      }

      /// <summary>
      ///   Creates and initializes a child configuration for the specified selection based on its
      ///   configuration attributes.
      /// </summary>
      /// <param name="csel">Configurable selection for which to create a child configuration.</param>
      /// <param name="channel">Message channel to accept warning/error messages from the call.</param>
      /// <param name="autoRecalcChain">Whether or not to automatically force a compatibility analysis of the child and parent configurations.</param>
      /// <param name="result">Result/status of attempted operation.</param>
      public Boolean TryAutoCreateChildConfig(ConfigurableSelection csel, IMessageChannel channel, 
                                              Boolean autoRecalcChain, out ChildConfigAutoCreateResult result)
      {
         if (channel == null)
            channel = MessageHelper.GetDiagOutputChannel();

         var parentEngine = csel.Category.CompatEngine;

         Boolean succeeded;

         if (csel.HasChildConfig)
         {
            succeeded = false;
            result = ChildConfigAutoCreateResult.AlreadyExists;
            channel.Send(1, () => $"Child configuration already exists for {csel.Id} ({csel.ClientId}).");

            return succeeded;
         }

         // The new child would sit one level below the parent, so a parent already at
         // MaxConfigDepth cannot gain another child.
         if (CalcCompatEngineDepth(parentEngine) >= ExpSettings.Site.CPQ.MaxConfigDepth)
         {
            succeeded = false;
            result = ChildConfigAutoCreateResult.ExcessiveDepth;
            channel.Send(1, () => $"Unable to auto-create child configuration for {csel.Id} ({csel.ClientId}); exceeds maximum configuration depth of {ExpSettings.Site.CPQ.MaxConfigDepth}.");

            return succeeded;
         }

         var behavior = (ChildConfigBehavior)csel.ChildConfigBehavior;

         if (!behavior.HasFlag(ChildConfigBehavior.AutoCreateOnSelect))
         {
            result = ChildConfigAutoCreateResult.InvalidBehaviorFlag;

            return false;
         }

         try
         {
            var constraints = CalcChildConfigConstraints(csel);

            // Automatic creation needs exactly one allowed series and model; any other combination
            // is left for the user to choose.
            if (constraints.TryGetOnlySeriesModel(out var seriesId, out var modelId))
            {
               var childEngine = AllocCompatEngine(csel);

               childEngine.InitEngine(seriesId, modelId, null);

               succeeded = true;
               if (autoRecalcChain)
               {
                  Util.UpdateHierarchyChain(childEngine, Util.CascadeDirection.ToParents);
               }

               result = ChildConfigAutoCreateResult.Success;
               channel.Send(1, () => $"Auto-created child configuration for {csel.Id} ({csel.ClientId}): {seriesId} / {modelId}.");
            }
            else
            {
               succeeded = false;
               result = ChildConfigAutoCreateResult.TooManySeriesModels;
               channel.Send(1, () => $"Unable to auto-create child configuration for {csel.Id} ({csel.ClientId}); expected only one series and one model.");
            }

            return succeeded;
         }
         catch (Exception ex)
         {
            succeeded = false;
            result = ChildConfigAutoCreateResult.Error;
            Log.WriteException(ex, $"Unable to auto-create child configuration for {csel.Id} ({csel.ClientId}).");
            // A partially created child is removed so that the selection does not keep a broken
            // engine.
            RemoveCompatEngine(csel);

            return succeeded;
         }
      }

      /// <summary>
      ///   Re-establishes the configuration context for the parent compatibility engine.
      /// </summary>
      /// <param name="disposeCurrent">Whether or not to dispose of the current child configuration.</param>
      private void unwindToParent(Boolean disposeCurrent = false)
      {
         var msgChannel = MessageHelper.GetDiagOutputChannel();

         Config current = _current;
         var currentConfig = current as ChildConfig;

         if (currentConfig != null)
         {
            msgChannel.Send(1, () => $"Child Config: Context Switch to Parent. {currentConfig.Selection.Id} ({currentConfig.Selection.ClientId})");

            var parentConfig = currentConfig.Parent;

            if (disposeCurrent)
               removeConfigs(_current);

            // The parent reference is read before removeConfigs disposes the current node, because
            // the node cannot be consulted safely after disposal. If there is no parent, the
            // context falls back to the root.
            _current = parentConfig ?? _root;
         }
         else if (_current != null && disposeCurrent)
         {
            removeConfigs(_current);

            Log.WriteWarningIf(1, () => "In CompatEngineGraph.unwindToParent, setting _current and _root to null");
            _current = null;
            _root = null;
         }
      }

      #endregion

      #region Convenience Properties (mostly pass-thru to active compatibility engine)

      /// <summary>
      ///   Gets the currently-active compatibility engine.
      /// </summary>
      public CompatEngine CompatEngine => _current?.Engine;

      /// <summary>
      ///   Gets the configuration constraints for the active compatibility engine.
      /// </summary>
      public EffectiveSeriesModelConstraints Constraints => _current?.Constraints;

      /// <summary>
      ///    Gets whether or not the active compatibility engine is configured in read-only mode.
      /// </summary>
      public ConfiguratorMode Mode => _mode;

      /// <summary>
      ///   Gets a flag indicating whether or not the active compatibility engine
      ///   is currently in a read-only state.
      /// </summary>
      public Boolean IsAddOnlyMode => _mode == ConfiguratorMode.AddOnly;

      /// <summary>
      ///   Gets or sets the original Xml-based configuration with which the active compatibility engine was initialized.
      /// </summary>
      public String XmlConfiguration
      {
         get => _xmlConfiguration;
         set => setConfiguration(value);
      }

      /// <summary>
      ///   Returns a readable configuration document based on the Xml-based 
      ///   configuration required to initialize the compatibility engine.
      /// </summary>
      /// <remarks>
      ///   This should be used in preference of direct access to the configuration
      ///   xml where possible.
      /// </remarks>
      [Deprecated("Interfacing with the configuration through this property imposes a performance impact.  Consider using an alternative.", "jsmith")]
      internal ConfigurationDocument ConfigurationDocument
      {
         get
         {
            if (!String.IsNullOrEmpty(_xmlConfiguration))
               return _docConfiguration ?? (_docConfiguration = new ConfigurationDocument(_xmlConfiguration));

            if (_root?.Engine == null) throw new Exception("Unable to retrieve configuration document, the Compatibility Engine has not been initialized.  (" + (_root == null ? "_root is null" : "_root.Engine is null") + ").");
            return new ConfigurationDocument(global::Renlerio.MPC.Common.Documents.Configuration.GetXml(_root.Engine));
         }
      }

      /// <summary>
      ///   Returns a flag indicating whether the instance was initialized from
      ///   an existing, saved configuration.
      /// </summary>
      public Boolean IsExistingConfiguration => _xmlConfiguration != null;

      /// <summary>
      ///   Gets a flag indicating whether the configuration Xml contains more than one configuration.
      /// </summary>
      internal Boolean HasMultipleConfigurations => _configCount > 1;

      /// <summary>
      ///   Gets the total number of configurations contained within the configuration Xml.
      /// </summary>
      public Int32 ConfigurationCount => _configCount;

      /// <summary>
      ///   Gets the lowest line item ID parsed from the configuration Xml.
      /// </summary>
      internal Int32 MinConfigId => _minConfigId;

      /// <summary>
      ///   Gets the highest line item ID parsed from the configuration Xml.
      /// </summary>
      internal Int32 MaxConfigId => _maxConfigId;

      /// <summary>
      ///   Gets the next line item ID for inclusion in the repository based on the current configuration state.
      /// </summary>
      internal Int32 NextConfigId
      {
         get
         {
            Int32 nextId;

            var cpqSettings = ExpSettings.Site.CPQ;

            // In single-configuration mode the id is fixed, because only one line item exists.
            if (!cpqSettings.MultipleConfigurations)
               nextId = cpqSettings.ZeroBasedConfig ? 0 : 1;
            else
            {
               // In multiple-configuration mode the next id is one past the highest existing id.
               // Example: ids 1, 2 and 4 give 5. With no ids, MaxConfigId is -1, which gives 0;
               // when config ids are not zero-based, that is raised to 1.
               nextId = MaxConfigId + 1;

               // The max could be -1 (e.g. in the case of no config or no XML).
               if (nextId == 0 && !cpqSettings.ZeroBasedConfig)
                  nextId = 1;
            }
            return nextId;
         }
      }

      /// <summary>
      ///   Gets an explicitly-requested line item ID when initializing the root configuration.
      /// </summary>
      internal Int32 InitConfigId { get; }
      #endregion

      #region Configuration Management (Configure, Reinitialize, Reset, etc.)

      /// <summary>
      ///   Initializes the root configuration/compatibility engine based on specifics for the item in configuration
      ///   to include the line item configuration identifier, configuration xml and whether the configuration selection
      ///   screen should be forced.
      /// </summary>
      /// <param name="hasConfigurationXml">Whether or not the user state has access to configuration Xml.</param>
      /// <param name="configId">Requested config ID.</param>
      /// <param name="forceConfigSelectionScreen">Flag indicating whether line item selection screen should be forced.</param>
      public void InitRootConfiguration(Boolean hasConfigurationXml = false, Int32 configId = -1,
                                        Boolean forceConfigSelectionScreen = false)
      {
         // If the configuration selection screen is to be forced, ignore all existing configurations
         // and launch the configuration selection screen.
         if (forceConfigSelectionScreen)
         {
            IsConfigurationInProgress = false;
         }
         else
         {
            if (!hasConfigurationXml && -1 == configId)
            {
               // If there is no configuration available, and no explicitly requested line item ID, then
               // do not force the system to load an unknown state (e.g. for retrieve quotation to choose a version from a list)
               IsConfigurationInProgress = true;
            }
            else
            {
               // It is unknown whether the user opened a line item.  The existing convention is to
               // open the configurator to the config id of the min line item id if the configuration document
               // exists and holds neither multiple configurations nor snapshots.
               if (hasConfigurationXml)
               {
                  if (!ConfigurationMgr.IsValidLineItemId(configId, UserState))
                  {
                     // An invalid requested id falls back to the lowest stored id only when the
                     // document holds one configuration and there are no snapshots. Otherwise -1
                     // is used, which leaves the line item selection screen up to the user.
                     configId = (HasMultipleConfigurations || ExpSettings.Site.CPQ.MultipleConfigurations || UserState.Snapshots.Any()) 
                                   ? -1 
                                   : MinConfigId;
                  }

                  // Configuration counts as in progress only when a concrete line item is going to
                  // be loaded.
                  IsConfigurationInProgress = configId != -1;
               }
               // If the config xml is not available, and no line item ID has been explicitly specified 
               // for loading (i.e. config id is null), then allow the configuration selection screen 
               // to be presented.
               else if (-1 == configId)
               {
                  configId = -1;
                  IsConfigurationInProgress = true;
               }
            }
         }

         if (!_configInProgress)
         {
            _context.SyncHostConfigState(true);
         }

         // Initialize the CompatEngine using the configuration Xml. 
         initCompatEngine(configId);
      }

      /// <summary>
      ///   Reinitializes the root CompatEngine based on the specified re-initialization action.
      /// </summary>
      /// <param name="action">Flag indicating why the CompatEngine is being re-initilaized.</param>
      public CompatEngine ReInitCompatEngine(ReinitializeAction action)
      {
         // Clear previous undo stack data just to make sure nothing nefarious carries over post-reinit.
         UndoHistory.Clear(IsRootConfig() ? null : _current.Engine);

         // Determine whether to keep an existing line item ID.  Fetch it here to preserve any new line item id's
         // which may have been allocated in the previous line item.  In the event that this is a brand new, never-saved
         // configuration, then the current line item id will be -1 which will be preserved here.
         Int32 lineItemId = _current.Engine.ActualLineItemId;
         var state = _current.Engine.ConfigState;

         if (ReinitializeAction.GoToSeries == action)
         {
            Clear(GraphClearOption.ChildConfigurations);
            _current.Reset(this);
            _current.Engine.UpdateLineItemId(lineItemId);
         }
         else if (ReinitializeAction.GoToModel == action)
         {
            Clear(GraphClearOption.ChildConfigurations);
            _current.Reset(this, _current.Engine.Series);
            _current.Engine.UpdateLineItemId(lineItemId);
         }
         else if (ReinitializeAction.GoToConfigure == action)
         {
            Clear(GraphClearOption.ChildConfigurations);

            var seriesId = _current.Engine.Series;
            var modelId = _current.Engine.Model;

            _current.Reset(this, seriesId);

            // The model is re-selected by replaying a synthetic postback against the reset engine,
            // reusing the normal update path to reach the configuration page.
            var changeXml = $"<postBack xmlns=\"urn:webconfigurator-schema\" engineId=\"{_current.CompatEngineId}\"><changes><change id=\"M{modelId.ModelId}\" modelVariantId=\"{modelId.ModelVariantId}\">true</change></changes></postBack>";

            // This will transition to the configuration page.
            _current.Engine.Update(changeXml, false);
            _current.Engine.UpdateLineItemId(lineItemId);
         }
         else // Otherwise assume a need to start configuration anew or switch to a previous line item, based on the value of the line item id.
         {
            // A valid line item that was requested at start-up is kept active, unless the caller
            // explicitly asked to reset the same line item.
            if (-1 != InitConfigId && ReinitializeAction.ResetSameLineItem != action && ConfigurationMgr.IsValidLineItemId(InitConfigId, UserState))
               action = ReinitializeAction.KeepSameLineItemActive;

            if (action == ReinitializeAction.GoToLineItemSelection)
            {
               _context.SyncHostConfigState(true);
            }

            var childConfig = _current as ChildConfig;
            // A child config reloads its own line item. For the root: in multi-configuration mode,
            // going to line item selection keeps the current id and any other action passes -1. In
            // single mode, going to selection opens the lowest stored id and any other action
            // keeps the current id.
            var lineItemIdToActivate = childConfig != null
                                          ? lineItemId // Switching to newly modified line item during child config operations.
                                          : ((HasMultipleConfigurations || ExpSettings.Site.CPQ.MultipleConfigurations || ReinitializeAction.GoToLineItemSelection == action || ReinitializeAction.ResetSameLineItem == action)
                                                ? (ReinitializeAction.GoToLineItemSelection == action ? lineItemId : -1) // Switch to selected line item (or force selection screen to be shown if KeepSameLineItemActive)
                                                : (ReinitializeAction.GoToLineItemSelection == action ? MinConfigId : lineItemId));                                // Switch back to existing line item (unless this is a brand new id in single-line mode and launchPage == 0 and user clicks "Apply Model's Current Configuration" when they start configuration before a ConfigId has been assigned).

            // A brand-new root with no line item id has nothing to reload, so the engine is simply
            // reset and configuration is marked as not in progress. The lock release below is
            // skipped.
            if (ReinitializeAction.GoToLineItemSelection == action && childConfig == null && -1 == lineItemId)
            {
               _current.Reset(this);
               _configInProgress = false;
               return _current.Engine;
            }

            _configInProgress = ReinitializeAction.ResetSameLineItem == action || lineItemIdToActivate != -1;

            if (childConfig != null)
            {
               // The selection is captured before Clear, because Clear disposes the child node
               // that holds it.
               var selToReload = childConfig.Selection;

               Clear(GraphClearOption.Current); // Previous child engine.

               ApplyCompatEngine(selToReload, lineItemIdToActivate);
            }
            else
            {
               Clear(GraphClearOption.EntireTree);
               initCompatEngine(lineItemIdToActivate);
            }

            if (ReinitializeAction.ResetSameLineItem == action)
               _current.Engine.UpdateLineItemId(lineItemId);
         }

         if (action == ReinitializeAction.GoToLineItemSelection)
         {
            var discretePerConfigLocks = _context.UseIndividualConcurrentConfigLock();

            // With per-configuration locks, the host-level lock state is released. Otherwise the
            // lock captured before reinitialisation is released for the old line item. Both cases
            // apply only to a persisted lock held by the current user.
            if (discretePerConfigLocks
               && _context.HostConfigState.IsLocked
               && _context.HostConfigState.IsCurrentUser
               && _context.HostConfigState.IsPersisted)
            {
               ConfigStateMgr.Instance.RemoveHostConfigState(_context);
            }
            else if (state.IsLocked
               && state.IsCurrentUser
               && state.IsPersisted)
            {
               ConfigStateMgr.Instance.RemoveConfigState(_context, lineItemId);
            }
         }

         return _current.Engine;
      }

      /// <summary>
      ///   Resets the compatibility engine, effectively clearing it for new use.
      /// </summary>
      public void ResetCompatEngine()
      {
         Clear(GraphClearOption.EntireTree);
         initCompatEngine();
      }

      /// <summary>
      ///   Returns Xml for the specified line item extracted from the configuration document.
      /// </summary>
      public String ExtractConfigurationFromSaved(Int32 configId)
      {
         // Extract the configuration for the selected line item id from the configuration document.
         return IsExistingConfiguration ? ConfigurationDocument.GetLineItemConfiguration(configId) : null;
      }

      /// <summary>
      ///   Attempts to extract the configuration for the specified line item from the initial
      ///   configuration document.
      /// </summary>
      /// <param name="configId">Configuration id for which to retrieve configuration.</param>
      /// <param name="configXml">Extracted xml; null if no match is found.</param>
      /// <returns>Flag indicating whether configuration could be extracted; however, does not necessarily mean that 
      /// the line item id was a match to what's stored in the XML.</returns>
      public Boolean TryExtractConfigurationFromSaved(Int32 configId, out String configXml)
      {
         configXml = ExtractConfigurationFromSaved(configId);
         return configXml != null;
      }

      /// <summary>
      ///   Gets or sets a flag indicating whether configuration is in progress (e.g. actively configuring a line item).
      /// </summary>
      public Boolean IsConfigurationInProgress
      {
         // The flag is reported as true only while a current config exists, so a cleared graph
         // never reads as in progress.
         get => _configInProgress && _current != null;
         set { _configInProgress = value; }
      }

      #endregion

      #region Miscellaneous Convenience Functions

      /// <summary>
      ///   Gets the language culture for the current configurator instance.
      /// </summary>
      /// <param name="isInvariantLanguage">Output parameter indicating if the language corresponds to an invariant culture.</param>
      public System.Globalization.CultureInfo GetLanguageCulture(out Boolean isInvariantLanguage)
      {
         System.Globalization.CultureInfo culture;

         var engine = _current?.Engine;

         if (engine?.Series == null || SeriesIdentifier.Unspecified == engine.Series)
         {
            culture = LocalizationHelper.DefaultLanguageCulture;
            isInvariantLanguage = System.Globalization.CultureInfo.InvariantCulture.Equals(culture);
         }
         else
            culture = LocalizationHelper.GetLanguageCulture(engine.Series, out isInvariantLanguage, engine.UserState);

         return culture;
      }

      /// <summary>
      /// Gets the current series language culture.
      /// </summary>
      public System.Globalization.CultureInfo CurrentSeriesLanguageCulture
      {
         get
         {
            System.Globalization.CultureInfo culture;

            var engine = _current?.Engine;

            if (engine?.Series == null || SeriesIdentifier.Unspecified == engine.Series)
               culture = LocalizationHelper.DefaultLanguageCulture;
            else
            {
               culture = LocalizationHelper.GetLanguageCulture(engine.Series, out var isInvariantLanguage, engine.UserState);
            }

            return culture;
         }
      }

      #endregion

      #region Private Implementation

      /// <summary>
      ///   Resolves the effective constraints for a compat engine.
      /// </summary>
      /// <param name="state">User state.</param>
      /// <param name="context">Configurator context.</param>
      /// <param name="csel">Configurable selection (null for resolving constraints on the root configuration).</param>
      private EffectiveSeriesModelConstraints resolveConstraints(UserState state, WebConfiguratorContext context, ConfigurableSelection csel = null)
      {
         SeriesModelConstraints constraints;
         if (null != csel)
         {
            var cat = csel.Category;
            var catOptInfo = cat.CategoryOptionInfo;
            var propInfo = catOptInfo.GetProperty(cat.Id, "ChildSeriesModelList");
            var propSheet = cat.CompatEngine.Fps;
            var eff = csel.GetPropValue(propSheet, propInfo.Row)?.ToString();
            // A selection without its own series/model list inherits the context-wide constraints.
            constraints = string.IsNullOrEmpty(eff)
                             ? _context.Constraints
                             : new SeriesModelConstraints(eff);
         }
         else constraints = _context.Constraints;

         return resolveConstraintsImpl(constraints, null != csel);
      }

      /// <summary>
      ///   Resolves the effective constraints for a compat engine.
      /// </summary>
      /// <param name="state">User state.</param>
      /// <param name="context">Configurator context.</param>
      /// <param name="seriesModelList">Series model list to use in the constraint definition.</param>
      private EffectiveSeriesModelConstraints resolveConstraints(UserState state, WebConfiguratorContext context, String seriesModelList)
      {
         var constraints = new SeriesModelConstraints(seriesModelList);
         return resolveConstraintsImpl(constraints, true);
      }

      /// <summary>
      ///   Resolves the provided constraints against any applicable censoring from 
      ///   secured security types required to access the constrained series / models.
      /// </summary>
      private EffectiveSeriesModelConstraints resolveConstraintsImpl(SeriesModelConstraints constraints, Boolean isChildContext)
      {
         // Create a key which represents the intersection of the constraints with the pertinent
         // security types to uniquely cache against to allow re-using resolved constraints (e.g.
         // within the compatibility engine graph).  The additional data points are there to 
         // just make sure the key will be unique in any scalable, load-balanced environment,
         // remove unrelated host data and ordering issues.
         String key = _context.GetSecurablesKey() +
                       constraints.ToString() +
                      "&" + _context.HostHeaderTypeFieldName + (isChildContext ? "1" : "0");

         EffectiveSeriesModelConstraints resolvedConstraints;
         if (!UserState.TryGetCachedConstraints(key, out resolvedConstraints))
         {
            var collation = ((GlobalDatabaseCollation)MasterCache.Global(GlobalCacheKey.DatabaseCollation)).Value;
            var allowAuth = new SeriesModelAuth(_context.EnumSecurables(), collation);

            var hostSystem = _context.HostSystem;
            var dealerId = string.Empty;
            // For these host systems the dealer id is left empty; for all others the host header
            // field name is passed as the dealer id.
            if (!"NetSuite".AreEqual(hostSystem)
               && !"MSNAV".AreEqual(hostSystem)
               && !"MSAX".AreEqual(hostSystem))
            {
               dealerId = _context.HostHeaderTypeFieldName;
            }

            resolvedConstraints = new EffectiveSeriesModelConstraints(constraints, allowAuth, dealerId, isChildContext);

            UserState.CacheConstraints(key, resolvedConstraints);
         }
         return resolvedConstraints;
      }

      /// <summary>
      ///   Sets the backing configuration xml.
      /// </summary>
      private void setConfiguration(String configuration)
      {
         _xmlConfiguration = configuration;
         if (String.IsNullOrEmpty(configuration))
         {
            // _maxConfigId is not reset here, so an earlier non-empty configuration's maximum
            // stays in effect after an empty one is set. _docConfiguration is also kept on this
            // path.
            _minConfigId = -1;
            _configCount = 0;
         }
         else
         {
            // Parse through the xml and determine all line item ids
            var min = Int32.MaxValue;
            // max starts at -1, so when no ids are found max stays -1 and NextConfigId falls back
            // to 0 or 1. min starts at Int32.MaxValue and is set back to -1 when nothing was
            // found.
            var max = -1;
            var count = 0;
            var foundAny = false;

            foreach (var configId in global::Renlerio.MPC.Common.Documents.Configuration.ExtractLineItemIds(configuration))
            {
               foundAny = true;
               count++;
               if (configId < min)
                  min = configId;

               if (configId > max)
                  max = configId;
            }

            if (!foundAny)
               min = -1;

            _minConfigId = min;
            _maxConfigId = max;
            _configCount = count;

            // The parsed document is cached lazily, so it is dropped here so that it gets rebuilt
            // from the new XML on next access.
            _docConfiguration = null;
         }
      }

      /// <summary>
      ///   Initializes the associated compatibility configuration engine.
      /// </summary>
      private CompatEngine initCompatEngine(Int32 configId = -1)
      {
         if (_root == null)
         {
            _root = new RootConfig(UserState, _rootConstraints);
            _current = _root;

            // The root is registered under its own engine id, so lookups by engine id and
            // full-tree removal cover it as well.
            _configs.Add(_root.ConfigurationKey, _root);
         }

         _current.Load(this, configId);

         return _current.Engine;
      }

      #region Engine/configuration retrieval helpers

      private Config getConfig(CompatEngine engine)
      {
         // Lookup by engine is a linear scan over every config, so callers that loop over engines
         // (depth ordering, descendant walks) pay a scan per call. A null engine can match a
         // config whose engine has been disposed and set to null.
         return _configs.FirstOrDefault(kvp => ReferenceEquals(kvp.Value.Engine, engine)).Value;
      }

      private Config getConfig(String engineId)
      {
         return _configs.FirstOrDefault(kvp => kvp.Value.CompatEngineId == engineId).Value;
      }

      private Config getConfig(ConfigurableSelection sel)
      {
         var key = Config.GenerateConfigurationKey(sel);

         Config config;
         return _configs.TryGetValue(key, out config) ? config : null;
      }

      #endregion

      #region Config removal helpers
      private void removeConfigs(IEnumerable<String> keys)
      {
         var logLevel = ExpSettings.Diagnostics.Level;

         var traceLogs = logLevel >= 1;

         var msgChannel = traceLogs ? MessageHelper.GetDiagOutputChannel() : null;

         foreach (var key in keys)
         {
            Config config;
            if (_configs.TryGetValue(key, out config))
            {
               if (traceLogs && config is ChildConfig)
               {
                  var sel = GetParentSelection(config.Engine);
                  msgChannel.Send(() => $"Child Config: Remove for Selection. {sel.Id} ({sel.ClientId})");
               }
               config.Dispose();
               _configs.Remove(key);
            }
         }
      }

      private void removeConfigs(Config start)
      {
         var logLevel = ExpSettings.Diagnostics.Level;

         var traceLogs = logLevel >= 1;

         var msgChannel = traceLogs ? MessageHelper.GetDiagOutputChannel() : null;

         // Descendants are enumerated parent-first, so the list is reversed to dispose the deepest
         // children before their parents. The start node is included. When the graph has no root
         // or no hierarchy support, nothing is enumerated and nothing is removed.
         var toRemove = enumDescendantConfigs(start, true).Reverse().ToList();

         foreach (var config in toRemove)
         {
            if (traceLogs && config is ChildConfig)
            {
               var sel = GetParentSelection(config.Engine);
               msgChannel.Send(() => $"Child Config: Remove for Selection. {sel.Id} ({sel.ClientId})");
            }
            config.Dispose();
            _configs.Remove(config.ConfigurationKey);
         }
      }
      #endregion

      #endregion

      #region Cache/PostbackMgr/Util

      /// <summary>
      ///   Allows for the provisioning of persistent, runtime function-specific caching across
      ///   the CompatEngineGraph instance.
      /// </summary>
      /// <remarks>
      ///   I'm not sure this is ultimately the right mechanism for this, but it's a conveniently-
      ///   scoped place for runtime-caching across an entire CPQ-ish session.
      /// </remarks>
      public class GraphFunctionCache
      {
         private readonly ReaderWriterLockSlim _lock;
         private readonly CaseInsensitiveDictionary<ICustomFunctionCache> _dictCache;

         internal GraphFunctionCache()
         {
            _lock = new ReaderWriterLockSlim();
            _dictCache = new CaseInsensitiveDictionary<ICustomFunctionCache>();
         }

         /// <summary>
         ///   Allocates the the specified cache type and with the specified name.
         /// </summary>
         public T Alloc<T>(String cacheName) where T : class, ICustomFunctionCache, new()
         {
            // The upgradeable read lock allows only one thread at a time into this section, so the
            // check-then-add cannot create two caches under the same name. The write lock is then
            // taken only when adding.
            _lock.EnterUpgradeableReadLock();
            ICustomFunctionCache result;
            try
            {
               if (!_dictCache.TryGetValue(cacheName, out result))
               {
                  _lock.EnterWriteLock();
                  try
                  {
                     result = new T();
                     _dictCache.Add(cacheName, result);
                  }
                  finally
                  {
                     _lock.ExitWriteLock();
                  }
               }
            }
            finally
            {
               _lock.ExitUpgradeableReadLock();

            }

            // The name lookup ignores case. A name already allocated with a different type throws
            // instead of returning a second cache.
            T castType = result as T;
            if (castType == null)
               throw new InvalidCastException(
               $"Unable to cast function cache ({cacheName}) to specified type ({result.GetType().FullName}); cache with specified name has already been allocated.");

            return castType;

         }
      }

         /// <summary>
         ///   Utility Class containing graph related helper methods.
         /// </summary>
         internal static class Util
         {
            [Flags]
            internal enum CascadeDirection
            {
               None = 0,
               ToParents = 1,
               ToChildren = 2,
               All = ToChildren | ToParents
            }


            /// <summary>
            ///   Resets the change status for all compat engines in the graph.
            /// </summary>
            internal static void UpdateHierarchyChain(CompatEngine changedEngine,
               CascadeDirection direction = CascadeDirection.All)
            {
               if (!changedEngine.Graph.SupportsHierarchy) return;
               switch (ExpSettings.Site.CPQ.NestedConfigRecalcMethodology)
               {
                  case NestedConfigRecalcMethodology.Legacy:
                     updateHierarchyChainImpl(changedEngine, direction, 0);
                     break;
                  case NestedConfigRecalcMethodology.ParentChildOnly:
                     parentChildOnlyRecalc(changedEngine);
                     break;
                  case NestedConfigRecalcMethodology.ModifiedSetRecalc:
                  default:
                     modifiedEngineSetRecalc(changedEngine);
                     break;
               }
            }

            private static void childOnlyRecalc(CompatEngine changedEngine)
            {
               doModifiedEngineRecalc(changedEngine);

               var children =
                  changedEngine.Graph.EnumCompatEnginesNonOrdered().Where(e => ReferenceEquals(e.ParentEngine, changedEngine)).ToList();

               if (children.Count > 0)
               {
                  foreach (var child in children)
                  {
                     childOnlyRecalc(child);
                  }
                  // The engine is recalculated again after its children so that values the
                  // children produced are reflected in it.
                  doModifiedEngineRecalc(changedEngine);
               }
            }

            private static void parentOnlyRecalc(CompatEngine changedEngine)
            {
               doModifiedEngineRecalc(changedEngine);
               if (changedEngine.ParentEngine != null)
               {
                  parentOnlyRecalc(changedEngine.ParentEngine);
               }
            }

            private static void parentChildOnlyRecalc(CompatEngine changedEngine)
            {
               // The child pass runs before and after the parent pass so that child results feed
               // the parents and the parents' new values are then pushed back down to the
               // children.
               childOnlyRecalc(changedEngine);
               parentOnlyRecalc(changedEngine);
               childOnlyRecalc(changedEngine);
            }

            private static void modifiedEngineSetRecalc(CompatEngine changedEngine)
            {
               var firstEngines = new HashSet<CompatEngine>();
               firstEngines.AddRange(changedEngine.Graph.EnumCompatEnginesNonOrdered());

               var secondEngines = new HashSet<CompatEngine>();
               // Both sets start empty and firstEngines is filled first, so the loop always runs
               // at least once. It repeats until a full pass leaves the set of engines unchanged,
               // since recalculation can create or remove child configs. A pass that keeps adding
               // or removing engines keeps the loop going.
               while (!firstEngines.SetEquals(secondEngines))
               {
                  firstEngines.Clear();
                  firstEngines.AddRange(changedEngine.Graph.EnumCompatEnginesNonOrdered());

                  // a child update may cause a hierarchy retrigger on a parent (i.e. depth)
                  for (var depth = 0; depth < ExpSettings.Site.CPQ.MaxConfigDepth; depth++)
                  {
                     // The list is materialised because recalculation can change the configs
                     // collection while it is being enumerated.
                     foreach (var engine in changedEngine.Graph.EnumCompatEnginesFromRootToChildren().ToList())
                     {
                        doModifiedEngineRecalc(engine);
                     }
                     foreach (var engine in changedEngine.Graph.EnumCompatEnginesFromChildrenToRoot())
                     {
                        doModifiedEngineRecalc(engine);
                     }
                  }

                  secondEngines.Clear();
                  secondEngines.AddRange(changedEngine.Graph.EnumCompatEnginesNonOrdered());
               }
            }

            private static void doModifiedEngineRecalc(CompatEngine engine)
            {
               if (engine.Graph.IsValidConfig(engine))
               {
                  if (engine.IsChildConfig && engine.ParentHasChildRef)
                  {
                     ConfigurableSelection sel = engine.Graph.GetParentSelection(engine);
                     ChildConfigChangeTrigger(sel);
                  }

                  ParentConfigChangeTrigger(engine);
                  recalcAndBackfillEngine(engine);
               }
            }

            private static void updateHierarchyChainImpl(CompatEngine changedEngine,
               CascadeDirection direction, Int32 recursiveCallDepth)
            {
               var domainsToCheck = new List<CompatEngine>();
               var queuedDomains = new Queue<CompatEngine>();
               var noParentRefFromChildren = false;

               var engine = changedEngine;

               // Only the top-level call recalculates the changed engine itself. Recursive calls
               // are started from domainsToCheck engines that were already recalculated during the
               // first pass.
               if (recursiveCallDepth < 1)
                  recalcAndBackfillEngine(engine);

               if (direction.HasFlag(CascadeDirection.ToParents))
               {
                  var hasParentRef = false;

                  // setup hierarchical parent config parent triggering cascade.
                  ConfigurableSelection parentRefConfigurableSel = null;
                  if (engine.IsChildConfig && engine.ParentHasChildRef)
                  {
                     hasParentRef = true;
                     parentRefConfigurableSel = engine.Graph.GetParentSelection(engine);

                     ChildConfigChangeTrigger(parentRefConfigurableSel);

                     engine = engine.Graph.GetParentCompatEngine(engine);
                  }

                  while (hasParentRef)
                  {
                     noParentRefFromChildren = true;

                     recalcAndBackfillEngine(engine);

                     IUserCategoryOptionInfo coi = engine.CategoryOptionInfo;
                     foreach (ConfigurableSelection sel in coi.EnumConfigurableSelections())
                     {
                        if (!sel.HasChildConfig)
                           continue;

                        //<!-- this condition means that the parent-most child config (which triggered the parent recalc in the first place) is skipped from being processed. -->
                        if (ReferenceEquals(sel, parentRefConfigurableSel))
                           continue;

                        if (sel.ChildEngine.Fps == null)
                           continue;

                        queuedDomains.Enqueue(sel.ChildEngine);
                        noParentRefFromChildren = false;
                     }

                     if (engine.IsChildConfig && engine.ParentHasChildRef)
                     {
                        parentRefConfigurableSel = engine.Graph.GetParentSelection(engine);

                        ChildConfigChangeTrigger(parentRefConfigurableSel);

                        engine = parentRefConfigurableSel.Category.CompatEngine;
                     }
                     else
                     {
                        // A domainsToCheck entry is added only when no further child with a parent
                        // reference was queued from this engine, so only the end points of the
                        // chain are rechecked.
                        if (recursiveCallDepth < 1 && noParentRefFromChildren)
                           domainsToCheck.Add(engine);

                        hasParentRef = false;
                     }
                  }
               }

               if (direction.HasFlag(CascadeDirection.ToChildren) && changedEngine.Fps != null)
               {
                  // load up the first set of nodes to recalc
                  foreach (ConfigurableSelection sel in changedEngine.CategoryOptionInfo.EnumConfigurableSelections())
                  {
                     if (!sel.HasChildConfig)
                        continue;

                     if (sel.ChildEngine.Fps == null)
                     {
                        continue;
                     }
                     queuedDomains.Enqueue(sel.ChildEngine);
                  }
               }

               while (queuedDomains.Count > 0)
               {
                  engine = queuedDomains.Dequeue();
                  noParentRefFromChildren = true;

                  foreach (ConfigurableSelection sel in engine.CategoryOptionInfo.EnumConfigurableSelections())
                  {
                     if (!sel.HasChildConfig)
                        continue;

                     if (sel.ChildEngine.Fps == null)
                     {
                        continue;
                     }

                     // In the downward cascade, only children whose options refer to their parent
                     // are followed further. A child without that reference does not depend on the
                     // values pushed down to it.
                     if (!sel.ChildEngine.CategoryOptionInfo.HasParentRef)
                     {
                        continue;
                     }
                     noParentRefFromChildren = false;
                     queuedDomains.Enqueue(sel.ChildEngine);
                  }

                  ParentConfigChangeTrigger(engine);

                  recalcAndBackfillEngine(engine);

                  if (!noParentRefFromChildren) continue;

                  if (recursiveCallDepth < 1)
                     domainsToCheck.Add(engine);
               }

               // Recursion is limited to one extra level: the nested calls receive depth 1, so
               // they neither add to domainsToCheck nor recurse again.
               if (recursiveCallDepth < 1)
               {
                  recursiveCallDepth++;

                  // Recalc the chain with the domains known to convert the implicit
                  // UI parent ref to explicit, including downstream engines.  This is done
                  // primarily to avoid having to do some more explicit handling above for
                  // feeding engines on the way.
                  //
                  // And, at this point another cycle through it on hierarchical configs
                  // will cause all downstream engines to fully resolve in addition to
                  // any directly child-dependant, modified engines in the graph.
                  foreach (var engineToRecalc in domainsToCheck)
                  {
                     updateHierarchyChainImpl(engineToRecalc, CascadeDirection.All, recursiveCallDepth);
                  }
               }
            }

            private static void recalcAndBackfillEngine(CompatEngine eng)
            {
               // An engine without a property sheet has not been initialised, so there is nothing
               // to recalculate.
               if (eng.Fps == null)
                  return;
               eng.UpdateCompatibility(null);
               eng.BackfillMissingChildConfigurations(x => x.IsNewSelection, false);
            }

            /// <summary>
            ///   Triggers a hierarchical parent config recalc through PropSheet
            ///   param[4] concurrency value incrementation.
            /// </summary>
            internal static void ChildConfigChangeTrigger(ConfigurableSelection parentSel)
            {
               CategoryPropSheetInfo parentCatPropSheetInfo = parentSel.Category.PropSheetInfo;
               CompatEngine parentEngine = parentSel.Category.CompatEngine;

               parentEngine.NeedsValidate = true;
               // Incrementing the trigger value in the parent's property sheet, at the selection's
               // column, changes an input that the parent's calculation reads, so the parent
               // recalculates even though none of its own values changed.
               parentEngine.Fps?.IncrementChildConfigTriggerValue(parentCatPropSheetInfo.ChildConfigTriggerRow, parentSel.Col);
            }

            /// <summary>
            ///   Triggers a hierarchical parent config recalc through PropSheet
            ///   param[4] concurrency value incrementation.
            /// </summary>
            internal static void ChildConfigChangeTrigger(CompatEngine engine)
            {
               ConfigurableSelection sel = engine.Graph.GetParentSelection(engine);
               if (sel != null)
               {
                  ChildConfigChangeTrigger(sel);
               }
            }

            /// <summary>
            ///   Triggers a hierarchical child config recalc through PropSheet
            ///   param[4] concurrency value incrementation.
            /// </summary>
            internal static void ParentConfigChangeTrigger(CompatEngine engine)
            {
               IPropSheetCalc fps = engine.Fps;
               if (fps == null) return;
               // This bumps the parent-trigger value in the child's sheet, so rules in the child
               // that refer to the parent are evaluated again.
               fps.IncrementParentConfigTriggerValue();
            }

            internal static void ChangeTriggers(IReadOnlyList<CompatEngine> engines)
            {
               foreach (var engine in engines)
               {
                  ParentConfigChangeTrigger(engine);
                  ChildConfigChangeTrigger(engine);
                  engine.NeedsValidate = true;
               }
            }
         }

         public class PostbackMgr
         {
            private readonly CompatEngineGraph _graph;
            private readonly Object _syncObj = new Object();

            public PostbackMgr(CompatEngineGraph graph)
            {
               _graph = graph;
            }

            #region Postback 'Integrity' State

            /// <summary>
            ///   Gets the unique id of the postback operation's success or failure.
            /// </summary>
            /// <remarks>
            ///   After a successful operation, and a subsequent call to
            ///   SetPostbackStatus, this value will be equal to s_SuccessPostbackId.
            ///   After a failed operation, this value will be one less than the previous successful
            ///   postback operation id.
            /// </remarks>
            public Int32 PostbackId { get; private set; }

            /// <summary>
            ///   Increments the postback identifier.
            /// </summary>
            /// <returns>Incremented postback id.</returns>
            public Int32 IncrementPostbackId()
            {
               Int32 newVal = PostbackId + 1;
               PostbackId = newVal;
               return newVal;
            }

            #endregion

            public void ResetEngineState()
            {
               lock (_syncObj)
               {
                  _graph.ResetGraphState();
               }
            }

            /// <summary>
            ///   Process changes from a UI Postback
            /// </summary>
            public ConfiguratorResponseBase UpdateConfiguration(CompatEngine targetEngine, String[] engineIds, Boolean replayChanges,
                                                                String changeXml)
            {
               ConfiguratorResponseBase returnVal = validateEngineState(targetEngine);
               if (returnVal != null) return returnVal;

               lock (_syncObj)
               {
                  // support multiple updates of same page during a single postback...
                  ResetEngineState();
                  try
                  {
                     ConfiguratorResponseBase updateResponse;
                     using (new UndoContext(targetEngine))
                     {
                        updateResponse = targetEngine.Update(changeXml, replayChanges);
                     }

                     // Places where null is returned within the Update (indicates incremental update).
                     if (!(null != updateResponse && !(updateResponse is EngineResponse)) ||
                         updateResponse is NullConfiguratorResponse)
                     {
                        returnVal = buildResponse(targetEngine,
                           _graph.EnumCompatEnginesNonOrdered().Where(e => engineIds.Any(x => x == e.Id)),
                           updateResponse);
                     }
                     else if (updateResponse is NewPageConfiguratorResponse)
                     {
                        returnVal = buildResponse(targetEngine, (NewPageConfiguratorResponse)updateResponse);
                     }
                     else returnVal = updateResponse;
                  }
                  catch (UnresolvedObjectException ex)
                  {
                     Log.WriteException(ex, "An error occurred processing the postback.\r\nPostback XML:\r\n" + changeXml);
                     returnVal = new ErrorConfiguratorResponse("Unresolvable Option",
                                                               "The specified option could not be resolved.");
                  }
                  catch (InvalidPropertyValueException ex)
                  {
                     returnVal = new PropertyValidationErrorResponse(ex.CatId, ex.PropId, ex.ControlId, ex.OriginalValue, ex.ValidationMessage);
                  }
                  catch (XmlException ex)
                  {
                     Log.WriteException(ex, "An Xml error occurred processing the postback.\r\nPostback XML:\r\n  " + changeXml);
                     Debug.WriteLine(ex.Message);
                     returnVal = new ErrorConfiguratorResponse("001", "Unable to process request.");
                  }
                  catch (Exception ex)
                  {
                     Log.WriteException(ex, "An error occurred processing the postback.\r\nPostback XML:\r\n  " + changeXml);
                     Debug.WriteLine(ex.Message);
                     String msg = ExpSettings.Diagnostics.Web.ErrorReportingLevel == ErrorReportingLevel.Generic
                                     ? "An error occurred processing the request on the server."
                                     : ex.Message;
                     returnVal = new ErrorConfiguratorResponse("Update Configuration Error", msg);
                  }
               }

               return returnVal;
            }

            /// <summary>
            ///   Deletes a child configuration.
            /// </summary>
            /// <param name="targetEngine">Target compatibility engine</param>
            /// <param name="selectionId">Selection id associated with child configuration to delete</param>
            /// <returns>Configurator response containing state information for all compatibility engines in configuration.</returns>
            public ConfiguratorResponseBase DeleteChildConfiguration(CompatEngine targetEngine, String selectionId)
            {
               ConfiguratorResponseBase returnVal = validateEngineState(targetEngine);
               if (returnVal != null) return returnVal;

               lock (_syncObj)
               {
                  // support multiple updates of same page during a single postback...
                  ResetEngineState();
                  try
                  {
                     var cat = targetEngine.CategoryOptionInfo.GetSelectionByClientId(selectionId) as ConfigurableSelection;
                     if (cat != null && cat.HasChildConfig)
                     {
                        targetEngine.Graph.RemoveCompatEngine(cat);

                        var parentEngine = cat.Category.CompatEngine;
                        parentEngine.NeedsValidate = true;
                        // The parent is triggered directly because the child has already been
                        // removed, and Util.ChildConfigChangeTrigger expects a live child
                        // selection.
                        parentEngine.Fps.IncrementChildConfigTriggerValue(cat.Category.PropSheetInfo.ChildConfigTriggerRow, cat.Col);

                        Util.UpdateHierarchyChain(parentEngine);

                        targetEngine.UpdateErrorStatus();

                        returnVal = buildResponse(targetEngine, _graph.EnumCompatEnginesNonOrdered());
                     }
                  }
                  catch (Exception ex)
                  {
                     Log.WriteException(ex, $"Unable to delete child configuration: {selectionId}");
                     Debug.WriteLine(ex.Message);
                     String msg = ExpSettings.Diagnostics.Web.ErrorReportingLevel == ErrorReportingLevel.Generic
                                     ? "An error occurred deleting the child configuration."
                                     : ex.Message;
                     returnVal = new ErrorConfiguratorResponse("Child Configuration Error", msg);
                  }
               }

               return returnVal;
            }

            /// <summary>
            ///   Import exported child configuration Xml into the specified selection.
            /// </summary>
            /// <param name="importType">Child vs. single config.</param>
            /// <param name="targetSelection">Selection to receive the import.</param>
            /// <param name="configXmlToImport">Xml safety for the child configuration.</param>
            public ConfiguratorResponseBase ImportChildConfiguration(ImportType importType, ConfigurableSelection targetSelection, String configXmlToImport)
            {
               var parentEngine = targetSelection.Category.CompatEngine;

               var returnVal = validateEngineState(parentEngine);
               if (returnVal != null) return returnVal;

               lock (_syncObj)
               {
                  ResetEngineState();
                  try
                  {
                     // Importing as a child replaces an existing child configuration; other import
                     // types load into the one that already exists.
                     if (importType == ImportType.Child && targetSelection.HasChildConfig)
                     {
                        _graph.RemoveCompatEngine(targetSelection);
                     }

                     _graph.ApplyCompatEngine(targetSelection);
                     _graph.ImportChildConfigXml(configXmlToImport);

                     if (_graph.PruneDescendantConfigs(targetSelection))
                        Log.WriteDiagIf(3,
                                        "Descendants were removed from a configuration while importing it to prevent Maximum Config Depth from being exceeded.");

                     var affectedEngines = _graph.EnumCompatEngineAndDescendants(parentEngine, false).ToList();

                     Util.ChangeTriggers(affectedEngines);
                     Util.UpdateHierarchyChain(targetSelection.Category.CompatEngine);

                     parentEngine.UpdateErrorStatus();

                     if (importType != ImportType.ChildInProgress)
                     {
                        _graph.ApplyCompatEngine(parentEngine.Id);

                        returnVal = buildResponse(parentEngine, _graph.EnumCompatEnginesNonOrdered());
                     }
                     else returnVal = buildResponse(targetSelection.ChildEngine, _graph.EnumCompatEnginesNonOrdered());
                  }
                  catch (Exception ex)
                  {
                     Log.WriteException(ex, "Unable to import child configuration: " + targetSelection.ClientId);
                     Debug.WriteLine(ex.Message);
                     String msg = ExpSettings.Diagnostics.Web.ErrorReportingLevel == ErrorReportingLevel.Generic
                                     ? "An error occurred importing the child configuration."
                                     : ex.Message;
                     returnVal = new ErrorConfiguratorResponse("Child Configuration Error", msg);
                  }
               }

               return returnVal;
            }

            /// <summary>
            /// Gets the state of the config looking at the current config's parents. It does not
            /// fetch any children. This must be used when getting the state of a child config since
            /// calling the OnResponse rule will cause whatever engine back to the root does not have
            /// drafting turned on. This leaves the engines out of step with each other.
            /// </summary>
            public ConfiguratorResponseBase GetParentalConfigState(CompatEngine targetEngine, Boolean triggerChanges = false)
            {
               lock (_syncObj)
               {
                  if (triggerChanges)
                  {
                     if (targetEngine == null) throw new ArgumentException("Target compatibility engine cannot be NULL if triggering configuration changes.");

                     Util.UpdateHierarchyChain(targetEngine);
                  }
                  return buildResponse(targetEngine, targetEngine.Graph.EnumParentalCompatEngines(), new NullConfiguratorResponse());
               }
            }

            /// <summary>
            /// Gets the entire state of the graph
            /// </summary>
            public ConfiguratorResponseBase GetConfigState(CompatEngine targetEngine = null, Boolean triggerChanges = false)
            {
               lock (_syncObj)
               {
                  if (triggerChanges)
                  {
                     if (targetEngine == null) throw new ArgumentException("Target compatibility engine cannot be NULL if triggering configuration changes.");

                     Util.UpdateHierarchyChain(targetEngine);
                  }
                  return buildResponse(targetEngine);
               }
            }

            public ConfiguratorResponseBase GetConfigState(String[] targetEngineIds, Boolean triggerChanges = false)
            {
               if (targetEngineIds == null || targetEngineIds.Length == 0) throw new ArgumentException("Target compatibility engines array cannot be NULL or EMPTY.");

               lock (_syncObj)
               {
                  if (triggerChanges)
                  {
                     Util.UpdateHierarchyChain(_graph.GetRootCompatEngine());
                  }

                  var targetEngines = _graph.EnumCompatEnginesNonOrdered().Where(e => targetEngineIds.Any(x => x == e.Id));

                  return buildResponse(null, targetEngines);
               }
            }

            /// <summary>
            ///   Performs a configurator reset for the specified compatibility engine.
            /// </summary>
            public ConfiguratorResponseBase ResetConfiguration(CompatEngine targetEngine, ReinitializeAction action)
            {
               var returnVal = validateEngineState(targetEngine);
               if (returnVal != null) return returnVal;

               lock (_syncObj)
               {
                  // support multiple updates of same page during a single postback...
                  ResetEngineState();
                  try
                  {
                     CompatEngine engine = _graph.ReInitCompatEngine(action);
                     Util.UpdateHierarchyChain(engine);
                     returnVal = buildResponse(null, new NewPageConfiguratorResponse());
                  }
                  catch (Exception ex)
                  {
                     Log.WriteException(ex, "An error occurred processing the postback while resetting the configuration.");
                     Debug.WriteLine(ex.Message);
                     String msg = ExpSettings.Diagnostics.Web.ErrorReportingLevel == ErrorReportingLevel.Generic
                                     ? "An error occurred resetting the configuration."
                                     : ex.Message;
                     returnVal = new ErrorConfiguratorResponse("Reset Configuration Error", msg);
                  }
               }

               return returnVal;
            }

            /// <summary>
            ///   Flags a model change as in progress for the specified compatibility engine and returns
            ///   a new page response.
            /// </summary>
            public ConfiguratorResponseBase ChangeModelForConfiguration(CompatEngine targetEngine)
            {
               var returnVal = validateEngineState(targetEngine);
               if (returnVal != null) return returnVal;

               lock (_syncObj)
               {
                  targetEngine.ResetStateForUpdate();
                  targetEngine.IsModelChangeInProgress = true;
                  return new NewPageConfiguratorResponse();
               }
            }

            /// <summary>
            ///   Performs a configurator draft mode toggle action for the specified compatibility engine.
            /// </summary>
            public UpdateConfiguratorResponse ToggleDraftMode(CompatEngine targetEngine)
            {
               // Lock take priority over all
               if (targetEngine.LockState == ConfigLockState.Locked)
               {
                  return buildResponse(targetEngine);
               }

               Boolean needsUpdate = false;
               // ResetEngineState takes the postback lock on its own.
               ResetEngineState();

               if (ExpSettings.Site.CPQ.AllowConfigLock == AllowConfigLock.Always)
               {
                  // Toggle config (and descendant configs) to read-only.
                  var isDraft = !targetEngine.IsDraft;
                  targetEngine.IsDraft = isDraft;
                  foreach (var childEngine in targetEngine.Graph.EnumDescendantCompatEngines(targetEngine, true))
                  {
                     childEngine.IsDraft = isDraft;
                  }
                  needsUpdate = true;
               }
               else if (ExpSettings.Site.CPQ.AllowConfigLock == AllowConfigLock.CurrentPendingLock)
               {
                  if (!targetEngine.IsDraft && targetEngine.LockState == ConfigLockState.None)
                  {
                     // New, unhandled case. Default to entering draft mode.
                     targetEngine.IsDraft = true;
                     foreach (var childEngine in targetEngine.Graph.EnumDescendantCompatEngines(targetEngine, true))
                     {
                        childEngine.IsDraft = true;
                     }
                     needsUpdate = true;
                  }
                  else if (targetEngine.IsDraft && targetEngine.LockState == ConfigLockState.None)
                  {
                     // Currently in draft mode w/ lock allow. Toggling to Draft/pending mode.
                     targetEngine.IsDraft = false;
                     targetEngine.LockState = ConfigLockState.PendingLock;
                     foreach (var childEngine in targetEngine.Graph.EnumDescendantCompatEngines(targetEngine, true))
                     {
                        childEngine.IsDraft = false;
                        childEngine.LockState = ConfigLockState.PendingLock;
                     }

                     needsUpdate = true;
                  }
                  else if (!targetEngine.IsDraft && targetEngine.LockState == ConfigLockState.PendingLock)
                  {
                     // Currently in draft/pending mode. Toggle to draft mode.
                     targetEngine.IsDraft = false;
                     targetEngine.LockState = ConfigLockState.None;
                     foreach (var childEngine in targetEngine.Graph.EnumDescendantCompatEngines(targetEngine, true))
                     {
                        childEngine.IsDraft = false;
                        childEngine.LockState = ConfigLockState.None;
                     }
                     needsUpdate = true;
                  }
               }
               else if (ExpSettings.Site.CPQ.AllowConfigLock == AllowConfigLock.CurrentToggleable)
               {
                  if (targetEngine.LockState == ConfigLockState.None)
                  {
                     var isDraft = !targetEngine.IsDraft;
                     targetEngine.IsDraft = isDraft;
                     foreach (var childEngine in
                        targetEngine.Graph.EnumDescendantCompatEngines(targetEngine, true))
                     {
                        childEngine.IsDraft = isDraft;
                     }
                     needsUpdate = true;
                  }
               }

               if (needsUpdate)
               {
                  targetEngine.UpdateCompatibility(null);
               }
               return buildResponse(targetEngine);
            }


            /// <summary>
            /// Set the response with a single/array Action
            /// </summary>
            public FeatureClientUpdateResponse SetFeatureResponse((String PropertyControlId, IUIAction Action) actionPackage) => SetFeatureResponse(actionPackage.ToEnumerable());

            public FeatureClientUpdateResponse SetFeatureResponse(IEnumerable<(String PropertyControlId, IUIAction Action)> actionFeed) => new FeatureClientUpdateResponse(actionFeed);

            /// <summary>
            /// Method used by ConfigSummary Widget to get list of missing Required Property UI controls.
            /// </summary>
            public RequiredPropertyValidationResponse CheckMissingRequiredValues(CompatEngine targetEngine)
            {
               var result = new RequiredPropertyValidationResponse(targetEngine);
               //-----------------------------------------------------------------------
               // iterate over each of the graph's compatibility engines...
               //-----------------------------------------------------------------------
               foreach (CompatEngine engine in targetEngine.Graph.EnumCompatEngineAndDescendants(targetEngine))
               {
                  var fps = engine.Fps;

                  var catOptInfo = engine.CategoryOptionInfo;

                  // Cache the category props filtered to just the required properties
                  var reqPropsInfo = catOptInfo.EnumCategories().Where(cat => isConfigured(cat)).Select(cat => new
                  {
                     cat,
                     props = cat.EnumProperties().Where(p => isPropRequired(p, fps))
                  }).Where(a => a.props.Any()).Select(a => new
                  {
                     a.cat,
                     props = a.props.ToList()
                  });

                  //-----------------------------------------------------------
                  // iterate over each of the available new categories...
                  //-----------------------------------------------------------
                  foreach (var info in reqPropsInfo)
                  {
                     var cat = info.cat;

                     var selections = cat.EnumSelections().Where(s => s.DisplayState == ClientDisplayState.Enabled || s.DisplayState == ClientDisplayState.OptionLocked);

                     //-----------------------------------------------------------
                     // iterate over each of the available options...
                     //-----------------------------------------------------------
                     foreach (var sel in selections)
                     {
                        //-----------------------------------------------------------
                        // iterate over each of the available new properties...
                        //-----------------------------------------------------------
                        foreach (var prop in info.props)
                        {
                           if ((Boolean)sel.GetPropData(fps, PropData.IsHidden, prop.Row) ||
                               (Boolean)sel.GetPropData(fps, PropData.IsReadOnly, prop.Row)) continue;

                           // Filter out unset overridable properties.
                           if (prop.IsOverridable && !fps.HasOverrideValue(prop.Row, sel.Col)) continue;

                           var propText = sel.GetPropTextUnformatted(fps, prop.Row);
                           var hasValue = true;

                           if (string.IsNullOrEmpty(propText))
                           {
                              hasValue = false;
                           }
                           else if (prop.DataType == PropertyDataType.Number && propText == "0")
                           {
                              hasValue = false;
                           }

                           //-----------------------------------------------------------
                           // if required property has not been populated with a value
                           // then it's missing and must be added to the missing list...
                           //-----------------------------------------------------------
                           if (!hasValue) result.Props.Add(new RequiredProp(sel, prop, sel.GetClientPropertyControlId(fps, prop.Row), engine.Id));
                        }
                     }
                  }
               }

               //-----------------------------------------------------------------------
               // return the list of missing required values to the client...
               //-----------------------------------------------------------------------
               return result;
            }

            /// <summary>
            /// Executes deferred rules and returns the current collection of messages.
            /// </summary>
            /// <param name="targetEngine">Engine instance against which to execute deferred rules.  This should be the
            /// root engine of the configuration.</param>
            /// <returns>Configurator response containing messaging based on the execution of deferred rules.</returns>
            public ConfiguratorResponseBase ExecuteDeferredRules(CompatEngine targetEngine, RuleBehavior behavior, Boolean isInitiatedFromSave)
            {
               var returnVal = validateEngineState(targetEngine);
               if (returnVal != null) return returnVal;

               lock (_syncObj)
               {
                  ResetEngineState();
                  try
                  {
                     var response = targetEngine.ExecuteDeferredRulesEngineAndChildren(behavior, isInitiatedFromSave);
                     returnVal = buildResponse(targetEngine, response);
                  }
                  catch (Exception ex)
                  {
                     Log.WriteException(ex, "A general error occurred processing the postback for deferred rules.");
                     Debug.WriteLine(ex.Message);
                     String msg = ExpSettings.Diagnostics.Web.ErrorReportingLevel == ErrorReportingLevel.Generic
                                     ? "An error occurred processing deferred rules on the server."
                                     : ex.Message;
                     returnVal = new ErrorConfiguratorResponse("Deferred Rule Error", msg) {IsRunningDeferredRules = true};
                  }
               }

               return returnVal;
            }

            public ConfiguratorResponseBase Undo(CompatEngine targetEngine, String[] engineIds)
            {
               lock (_syncObj)
               {
                  // With nothing to undo, an empty update is returned without resetting engine
                  // state.
                  if (_graph.UndoHistory.Count == 0)
                     return new UpdateConfiguratorResponse();

                  ResetEngineState();
                  try
                  {
                     _graph.IsUndoInProgress = true;
                     UndoResult res = _graph.UndoHistory.Undo();

                     targetEngine.HierarchyChainUpdatedThisCycle = false;
                     targetEngine.PerformPostUpdateCalculations();
                     targetEngine.MessageSet.Clear();

                     if (!res.RequiresFullReload)
                     {
                        var response = targetEngine.GetEngineResponse(true);
                        return buildResponse(targetEngine, _graph.EnumCompatEnginesNonOrdered().Where(e => engineIds.Any(x => x == e.Id)), response);
                     }

                     return buildResponse(targetEngine, new NewPageConfiguratorResponse());
                  }
                  finally
                  {
                     // The undo flag is always cleared, even when undo throws, so later changes
                     // are recorded in the history again.
                     _graph.IsUndoInProgress = false;
                  }
               }
            }

            public ConfiguratorResponseBase FixCompatibilityErrors(CompatEngine targetEngine, Boolean forceFix = true,
                                                                   String selectionId = null)
            {
               // preserve the final engine, even though a child's are the only things changed; only child selection changes are supported
               var finalEngine = _graph.CompatEngine;

               if (null != selectionId)
               {
                  var sel = targetEngine.CategoryOptionInfo.GetSelectionByClientId(selectionId) as ConfigurableSelection;
                  if (null != sel)
                  {
                     // redirect to child config's engine
                     targetEngine = sel.ChildEngine;

                     // child configuration might not be initialized.
                     if (targetEngine == null) return null;

                     return FixCompatibilityErrors(targetEngine, finalEngine);
                  }

                  return null;
               }

               if (!ReferenceEquals(targetEngine, finalEngine))
                  return FixCompatibilityErrors(targetEngine, finalEngine);

               return FixCompatibilityErrors(targetEngine, null, forceFix);

            }

            /// <summary>
            /// Updates the configuration by fixing any compatibility related errors.  This calls the appropriate expert,
            /// plug-in-based rule for Fix Configuration compatibility error resolution.
            /// </summary>
            /// <param name="targetEngine">The target CompatEngine.</param>
            /// <param name="currentEngine">The current CompatEngine can be different from the target in cases where children configurations are being fixed/edited</param>
            /// <param name="forceFix">Forces the Fix Configuration plug-in routine to be called even if no active errors are present.</param>
            public ConfiguratorResponseBase FixCompatibilityErrors(
               CompatEngine targetEngine, CompatEngine currentEngine, Boolean forceFix = true)
            {
               ConfiguratorResponseBase returnVal = validateEngineState(targetEngine);
               if (returnVal != null) return returnVal;

               lock (_syncObj)
               {
                  // support repair of state engine...
                  ResetEngineState();
                  try
                  {
                     using (new UndoContext(targetEngine))
                     {
                        targetEngine.FixCompatibilityErrors(forceFix);
                     }

                     EngineResponse engineResponse;

                     if (currentEngine != null)
                     {
                        foreach (var messageSet in targetEngine.MessageSet.Messages)
                        {
                           currentEngine.MessageSet.Add(messageSet);
                        }

                        engineResponse = currentEngine.GetEngineResponse();

                        returnVal = buildResponse(currentEngine, _graph.EnumCompatEnginesNonOrdered(), engineResponse);
                     }
                     else
                     {
                        engineResponse = targetEngine.GetEngineResponse();

                        returnVal = buildResponse(targetEngine, _graph.EnumCompatEnginesNonOrdered(), engineResponse);
                     }
                  }
                  catch (Exception ex)
                  {
                     Log.WriteException(ex, "An error occurred processing the postback for fixing compatibility errors.");
                     Debug.WriteLine(ex.Message);
                     String msg = ExpSettings.Diagnostics.Web.ErrorReportingLevel == ErrorReportingLevel.Generic
                                     ? "An error occurred fixing compatibility errors within the configuration."
                                     : ex.Message;
                     returnVal = new ErrorConfiguratorResponse("Fix Configuration Error", msg);
                  }
               }

               return returnVal;
            }


            private ConfiguratorResponseBase validateEngineState(CompatEngine engine)
            {
               ConfiguratorResponseBase result = null;

               if (!engine.UserAccess.CanEdit() || (engine.PublishSetInfo != null && engine.PublishSetInfo.PublishRequired))
               {
                  Log.WriteError("Unable to modify a read-only configuration.");
                  result =
                     new ErrorConfiguratorResponse("Read-Only Configuration", "Unable to modify a read-only configuration.");
               }
               else if (engine.LockState == ConfigLockState.Locked)
               {
                  Log.WriteError("Unable to modify a locked configuration.");
                  result = new ErrorConfiguratorResponse("Locked Configuration", "Unable to modify a locked configuration.");
               }


               return result;
            }

            private UpdateConfiguratorResponse buildResponse(CompatEngine targetEngine,
                                                             ConfiguratorResponseBase targetResponse = null)
            {
               return buildResponse(targetEngine, targetEngine.ToEnumerable(), targetResponse);
            }

            private UpdateConfiguratorResponse buildResponse(CompatEngine targetEngine, IEnumerable<CompatEngine> includeEngines,
                                                             ConfiguratorResponseBase targetResponse = null)
            {
               var rootEngine = _graph.GetRootCompatEngine();

               var newResp     = new UpdateConfiguratorResponse();
               // When child configs exist, every engine is re-evaluated deepest-first before
               // responses are built, so that changes pushed back to parents are included.
               var engineChain = _graph.EnumCompatEngineAndDescendants(rootEngine).Reverse().ToList();
               if (engineChain.Count > 1)
               {
                  foreach (var childEngine in engineChain)
                  {
                     childEngine.EvaluateConfigurableSelections(); // quote line item push can change errors
                     childEngine.UpdateCompatibility(null);
                     childEngine.UpdateErrorStatus();              // quote line item push can change errors
                  }
               }

               // Use the provided response -- avoid having to recalculate anything which has already been done
               // for actions such as Undo.
               if (targetEngine != null && (targetResponse as NullConfiguratorResponse) == null)
               {
                  // NOTE: To avoid an exception in some cases, an EngineResponse downcast has been added here.
                  // The reason for it is that the targetResponse may really be a NullConfiguratorResponse, despite
                  // being differently-typed here as a common ConfiguratorResponseBase.   The actual cause of this
                  // exception and whether or not this is a permanent solution remains to be established.
                  newResp.Add(targetResponse as EngineResponse ?? targetEngine.GetEngineResponse());
               }

               // Make sure these engines are not the same as the target engine or a null
               // engine response is passed... this change was done to resolve faulty
               // behavior in the Convert Delete Children and overwrite Rem'l query data: verified the same engine is calculated twice here -> two <updates>
               if (includeEngines != null)
               {
                  // The target engine already has its response above and is excluded here, so it
                  // does not appear twice.
                  foreach (var childEngine in includeEngines.Where(e => !ReferenceEquals(e, targetEngine)))
                  {
                     newResp.Add(childEngine.GetEngineResponse());
                  }
               }

               return newResp;
            }

            private NewPageConfiguratorResponse buildResponse(CompatEngine targetEngine, NewPageConfiguratorResponse targetResponse)
            {
               var rootEngine = _graph.GetRootCompatEngine();
               var engineChain = _graph.EnumCompatEngineAndDescendants(rootEngine).Reverse().ToList();
               if (engineChain.Count > 1)
               {
                  foreach (CompatEngine childEngine in engineChain)
                  {
                     childEngine.EvaluateConfigurableSelections(); // quote line item push can change errors
                     childEngine.UpdateCompatibility(null);
                     childEngine.UpdateErrorStatus();              // quote line item push can change errors
                  }
               }

               // Use the provided response -- avoid having to recalculate anything which has already been done
               // for processes such as UI page-load.
               NewPageConfiguratorResponse newResp = targetResponse;
               // For a root target, the new page response is returned unchanged. A child or null
               // target adds responses for every engine in the chain.
               if (targetEngine == null || targetEngine.IsChildConfig)
               {
                  foreach (CompatEngine childEngine in engineChain)
                  {
                     newResp.Add(childEngine.GetEngineResponse());
                  }
               }

               return newResp;
            }

            // Find CategoryOption Controls which are enabled but have hidden, required properties.
            internal static Boolean isConfigured(UserCategory c) => c.HasSelections && !c.HideOptions
               && (ClientDisplayState.Enabled == c.DisplayState
                   || ClientDisplayState.CategoryOptionLocked == c.DisplayState);

            internal static Boolean isPropRequired(UserProperty p, IPropSheetCalc s) =>
               p.IsRequired
               && !p.IsAlwaysHidden
               && PropertyNullability.RequiresValue == p.Nullability
               && (s.HasAnyFlag(p.Row, 448L) || p.IsOverridable)
               && (p.DataType == PropertyDataType.Number || p.DataType == PropertyDataType.Text);
         }

      #endregion

      #region Config Node
      private abstract class Config : IParentedNode, IDisposable
      {
         private readonly UserState _state;

         protected Config(UserState state, Config parent, EffectiveSeriesModelConstraints constraints,
                          Func<String, CompatEngine> fnCreateEngine = null)
         {
            Parent = parent;
            Constraints = constraints;
            _state = state;

            // The engine id is a fresh upper-case GUID for every config node. It is also the key
            // for the root config, so the root key never collides with a child key, which always
            // contains ':'.
            CompatEngineId = Guid.NewGuid().ToString("D").ToUpperInvariant();
            Engine = fnCreateEngine?.Invoke(CompatEngineId);

            if (Engine == null) Log.WriteWarningIf(1, () => $"NULL engine initializing Config node in CompatEngineGraph; create engine = {(fnCreateEngine == null ? "NULL" : "VALID")}.");
         }

         private Boolean _isDisposed;

         public void Dispose()
         {
            Dispose(true);
            GC.SuppressFinalize(this);
         }

         protected virtual void Dispose(Boolean isDisposing)
         {
            if (_isDisposed) return;

            if (isDisposing)
            {
               disposeEngine();
            }

            _isDisposed = true;
         }

         private void disposeEngine()
         {
            if (Engine != null)
            {
               Engine.Dispose();
               Engine = null;
            }
         }

         public String CompatEngineId { get; }

         public virtual String ConfigurationKey => CompatEngineId;

         public static String GenerateConfigurationKey(ConfigurableSelection sel)
         {
            var engine = sel.Category.CompatEngine;
            return engine.Id + ":" + sel.ClientId;
         }

         public Config Parent { get; }

         IParentedNode IParentedNode.Parent => Parent;

         public CompatEngine Engine { get; private set; }

         public abstract Boolean SupportsHierarchy { get; }

         /// <summary>
         ///   Gets the series/model constraints associated with this configuration.
         /// </summary>
         public EffectiveSeriesModelConstraints Constraints { get; internal set; }

         /// <summary>
         ///   Resets the compatibility engine.
         /// </summary>
         internal virtual void Reset(CompatEngineGraph graph, SeriesIdentifier seriesId = null)
         {
            disposeEngine();
            // The engine is rebuilt under the same id, so lookups by engine id and configuration
            // key stay valid after a reset.
            Engine = new CompatEngine(_state, CompatEngineId, graph, seriesId);
         }

         /// <summary>
         ///   Loads configuration xml (if any) into the compatibility engine.
         /// </summary>
         internal void Load(
            CompatEngineGraph graph,
            Int32 lineItemId = -1)
         {
            // On failure the previous engine is put back, so a failed load leaves the node as it
            // was. The new engine, which may be partly built, is not disposed.
            var prevEngine = Engine;

            try
            {
               String configXml = null;

               // If this is not a brand new line item, attempt to retrieve saved configuration to init the CompatEngine.
               if (-1 != lineItemId)
               {
                  configXml = graph.ExtractConfigurationFromSaved(lineItemId);
               }

               // The engine is replaced without disposing the previous one; only Reset disposes
               // before replacing.
               Engine = new CompatEngine(_state, CompatEngineId, graph);
               if (!String.IsNullOrWhiteSpace(configXml))
                  Engine.LoadConfiguration(configXml, true, true);
            }
            catch (Exception)
            {
               Engine = prevEngine;
               throw;
            }
         }
      }

      private class RootConfig : Config
      {
         public RootConfig(UserState state, EffectiveSeriesModelConstraints constraints)
            : base(state, null, constraints)
         {
         }

         public override Boolean SupportsHierarchy =>
          // This property is used to determine whether or not to utilize recalc features
          // to recalc the engines so the cost of calling this is relative to active engines supporting
          // configurable user property options (nested configuration).   This is a lot better than trying
          // to implement a lower-level optimization like enabling/disabling recalc requirements on
          // each setter... could break the update flow.

          Engine?.CategoryOptionInfo?.EnumCategories().Any(c => c.IsConfigurable) ?? false;
      }

      private class ChildConfig : Config
      {
         public ChildConfig(UserState state, Config parent, ConfigurableSelection sel, CompatEngineGraph graph, Int32 configId = -1)
            : base(state, parent, graph.resolveConstraints(state, state.ConfigContext, sel),
                   id => new CompatEngine(state, id, graph))
         {
            Selection = sel;

            if (-1 == configId)
            {
               // With no explicit id, the parent hands out its next child line item id. With an
               // explicit id, the parent's counter is moved past it so that later children get
               // higher ids; for example, configId 5 makes the next child id 6.
               configId = parent.Engine.GetNextChildLineItemId();
            }
            else
            {
               parent.Engine.SetNextChildLineItemId(configId + 1);
            }

            // Engine comes from the factory passed to the base constructor, so it is non-null at
            // this point unless that factory returns null.
            Engine.UpdateLineItemId(configId);
         }

         public ConfigurableSelection Selection { get; }

         /// <summary>
         /// A child config is keyed by its parent's engine id plus the selection's client id, the
         /// same form GenerateConfigurationKey builds from the selection's category engine. The two
         /// agree only while the selection's category belongs to the parent engine.
         /// </summary>
         public override String ConfigurationKey => Parent.CompatEngineId + ":" + Selection.ClientId;

         public override Boolean SupportsHierarchy => true;

         internal override void Reset(CompatEngineGraph graph, SeriesIdentifier seriesId = null)
         {
            base.Reset(graph, seriesId);
            // The selection is pointed at the new engine after a reset, because the old engine was
            // disposed.
            Selection.ChildEngine = Engine;
         }

         internal void Load(String lineItemXml)
         {
            // LoadChildConfiguration expects this engine to be the graph's current one.
            // ApplyCompatEngine must switch context to it first, as ImportChildConfiguration does.
            if (Engine.Graph.CompatEngine.Id != Engine.Id)
            {
               throw new InvalidOperationException("The target engine must be the current engine in the graph before calling its Load method.");
            }

            if (!String.IsNullOrWhiteSpace(lineItemXml))
               Engine.LoadChildConfiguration(lineItemXml);
         }
      }
      #endregion
   }
}
