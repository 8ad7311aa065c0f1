/*
 * Finishes loading a child configuration into a graph of compat engines. LoadChildConfig first
 * provisions property sheets for each series id found in the XML. It then parses the XML into the
 * child engine and, on success, hands the root engine to processEngines. processEngines walks
 * every engine in the graph not yet marked FinalInitComplete, children before root, through a
 * fixed sequence of checks, rule runs, recalculations and state syncs. Parse errors and missing
 * options collected by the parser are posted to the root engine's message set. Unused provisioned
 * sheets are released whether or not parsing succeeded.
 */
using Renlerio.Common;
using Renlerio.Common.Configurator;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.ConfigurationParsing;
using Renlerio.MPC.Common.ConfigurationParsing.Parsers;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Util = Renlerio.MPC.Common.StateManagement.CompatEngineGraph.Util;
using Renlerio.MPC.Common.StateManagement.Undo;
using Renlerio.MPC.Common.WebUpload;
using FarPoint.CalcEngine;
using FarPoint.Web.Spread;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection.Emit;
using System.Text;
using System.Web;
using System.Xml.XPath;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common
{
    public sealed partial class CompatEngine : IDisposable, ICompatEngine
    {
        private static partial class ConfigurationLoader
        {
            /// <summary>
            /// Each phase runs over all pending engines before the next phase begins, so an
            /// engine's later steps see every other engine's earlier results. runOnEditRules gates
            /// the on-load re-initialisation of calculated properties and the autofix in the rule
            /// rerun.
            /// </summary>
            private static void processEngines(CompatEngine rootEngine, bool includeHierarchyRecalc, List<string> missingOptions, ConfigurationParserMessageSet parseMessages, bool runOnEditRules = true)
            {
                //If charges use AVERAGE(SIZE(Port.Options.[QTYSEL=1])),
                //when we load a start config, the Port gets instantiated, but its Options are not,
                //(because the config has no Port options...)
                //so the Port.Options QTYSEL formulas in CS don’t behave like browser starts,
                //(meaning any list that gets it's count from CS would come back as having 0 items).
                invokeAllEngines(c => c.LoadComplete = false);
                invokeAllEngines(c => c.InitComplete = true);
                invokeAllEngines(ce => ce.compatibilityCheck(true));

                // A child config takes constraints from its parent's selection before LoadComplete
                // is set and autofix runs, so those fixes are evaluated against the constraints.
                if (rootEngine.IsChildConfig)
                {
                    ConfigurableSelection parentSelection = rootEngine.Graph.GetParentSelection(rootEngine);
                    rootEngine.Graph.UpdateConfigConstraints(parentSelection);
                }

                invokeAllEngines(ce => ce.LoadComplete = true);
                invokeAllEngines(ce => ce.FixCompatibilityErrors(false, autofixOnly: true));
                invokeAllEngines(ce => ce.setLoadCompleteSystemProp());
                invokeAllEngines(ce => ce.EvaluateConfigurableSelections());
                invokeAllEngines(ce => ce.setHasErrorsSystemProp());
                invokeAllEngines(ce => ce.CategoryOptionInfo.SyncLastState());
                invokeAllEngines(ce =>
                {

                    if (runOnEditRules)
                    {
                        bool recalc = false;
                        // The engine's Fps is recalculated once after all re-initialised
                        // selections rather than per selection, and not at all when none are
                        // returned.
                        foreach(var selection in ce.CategoryOptionInfo.EnumReInitOnLoadSelections())
                        {
                            selection.InitCalculatedPropertiesToDefaults(true);
                            recalc = true;
                        }
                        if (recalc) ce.Fps.Recalculate();
                    }
                });

                invokeAllEngines(ce =>
                {
                    // Messages without a rule id are dropped and the rule-run history is cleared,
                    // so the following rule pass starts from an empty record.
                    ce.MessageSet.RemoveWhere(m => string.IsNullOrEmpty(m.RuleId));
                    ce.RulesLastRun.Clear();
                    ce.RuleLastRunAffectingOptions.Clear();
                });

                #region RuleRun-OnLoad
                invokeAllEngines(ce =>
                {
                    // Only engines flagged with _runRulesAgain repeat the compatibility check. The
                    // autofix here is skipped under save-and-continue, when runOnEditRules is
                    // false, or when no errors remain.
                    if (ce._runRulesAgain)
                    {
                        ce.compatibilityCheck(true);
                        if (!ce.SaveAndContinue & runOnEditRules && ce.HasErrors) ce.FixCompatibilityErrors(false, autofixOnly: true);
                        ce.EvaluateConfigurableSelections();
                        ce.setHasErrorsSystemProp();
                        ce.CategoryOptionInfo.SyncLastState();
                    }

                    if (ce.ConfigState.IsPersisted)
                    {
                        ce.SyncConfigState();
                    }

                }); 
                #endregion

                invokeAllEngines(ce =>
                {
                    ce.IsAtRuntime = true;
                    ce.RuleMgr[ce.FwChainChecks].Clear();
                });
                invokeAllEngines(ce =>
                {
                    // This condition is the exact negation of the hierarchy block's condition
                    // below, so the last-state sync and re-sort happen either here or after the
                    // hierarchy chain update.
                    if (!rootEngine.Graph.SupportsHierarchy | !includeHierarchyRecalc)
                    {
                        ce.CategoryOptionInfo.SyncLastState();
                        ce.CategoryOptionInfo.RefreshSort();
                    }
                });

                // Item1 is the message text, and Item2, when not blank, is attached as a parse
                // error detail. All parse messages go to the root engine only.
                foreach (var error in parseMessages.Messages)
                {
                    if (string.IsNullOrWhiteSpace(error.Item2))
                    {
                        rootEngine.MessageSet.Add(UIMessageType.ParseError, error.Item1);
                    }
                    else
                    {
                        rootEngine.MessageSet.Add(UIMessageType.ParseError, error.Item1, new UIMessageParseErrorItem(error.Item2));
                    }
                }

                if (missingOptions.Count > 0)
                {
                    // The localised text is fetched once and shared by one MissingItem message per
                    // missing option, repeated entries included.
                    var strMissingMessage = Web.StringCache.GetString("GEN_MSG_MISSINGOPT");
                    foreach (var missingItem in missingOptions)
                    {
                        rootEngine.MessageSet.Add(UIMessageType.MissingItem, strMissingMessage, new UIMessageMissingItem(missingItem));
                    }
                }

                // This runs after every engine has finished its own rule passes, and the hierarchy
                // update cascades in all directions across the graph.
                if (rootEngine.Graph.SupportsHierarchy & includeHierarchyRecalc)
                {
                    // Fixup hierarchy so that base series infos are loaded.
                    Util.UpdateHierarchyChain(rootEngine, Util.CascadeDirection.All);

                    invokeAllEngines(ce =>
                    {
                        ce.EvaluateConfigurableSelections();
                        ce.setHasErrorsSystemProp();
                        ce.CategoryOptionInfo.SyncLastState();
                        ce.CategoryOptionInfo.RefreshSort();
                    });
                }

                invokeAllEngines(ce =>
                {

                    ce._fps.ResetModifiedProps();

                    ce.CategoryOptionInfo.SyncLastState();
                    // Marking FinalInitComplete drops the engine from every later invokeAllEngines
                    // pass, including those of later child loads into the same graph.
                    ce.FinalInitComplete = true;
                });

                void invokeAllEngines(Action<CompatEngine> doWork)
                {
                    // Where is deferred and re-evaluated on each call, so each phase sees the
                    // current FinalInitComplete flags. The last phase sets the flag only after
                    // that engine has already passed the filter.
                    var engines = rootEngine.Graph.EnumCompatEnginesFromChildrenToRoot().Where(c => !c.FinalInitComplete);
                    foreach (var engine in engines)
                    {
                        doWork(engine);
                    }
                }
            }

            /// <summary>
            /// Returns the parser's result, or false after logging any exception. processEngines
            /// starts from the root, so every unfinalised engine in the graph is processed, not
            /// only childEngine.
            /// </summary>
            internal static bool LoadChildConfig(CompatEngine childEngine, string childConfigXml, bool includeHierarchyRecalc = true)
            {
                List<string> missingOptions = new List<string>();
                ConfigurationParserMessageSet parseMessages = new ConfigurationParserMessageSet();
                CompatEngineGraph graph = childEngine.Graph;
                CompatEngine rootEngine = graph.GetRootCompatEngine();
                // Sheets are provisioned before parsing. Whatever the parse leaves unused is
                // released in the finally block, on success, failure or exception.
                enqueueConfigPropSheets(graph.PropSheetPoolProxy, childConfigXml);
                try
                {
                    var proxy = new ConfigParserEngineProxy(childEngine);
                    ConfigurationParser parser = new ConfigurationParser(proxy, missingOptions, parseMessages, childEngine.IsRootConfig);

                    var rslt = parser.Parse(childConfigXml);
                    if(rslt)
                    {
                        processEngines(rootEngine, includeHierarchyRecalc, missingOptions, parseMessages);
                    }
                    return rslt;
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "Error loading Child Configuration.");
                    return false;
                }
                finally
                {
                    graph.PropSheetPoolProxy.ReleaseUnused();
                }
            }


            private static void enqueueConfigPropSheets(PropSheetPoolProxy proxy, string lineItemXml)
            {
                if (string.IsNullOrWhiteSpace(lineItemXml)) return;
                try
                {
                    // Counts occurrences per series: three line items with series A and one with B
                    // give Provision(A, 3) and Provision(B, 1). Grouping uses SeriesIdentifier's
                    // default equality.
                    var series = (from x in getAllSeriesFromConfig(lineItemXml)
                                  group x by x into g
                                  select new { Series = g.Key, Count = g.Count() });
                    foreach (var entry in series)
                    {
                        proxy.Provision(entry.Series, entry.Count);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, and the parse still goes ahead without
                    // the provisioned sheets.
                    Log.WriteException(ex, "Unexpected error resolving series from configuration XML.");
                }
            }

            /// <summary>
            /// This is a lazy iterator, so the XML is parsed only once enumeration starts and its
            /// errors surface inside the caller's try block. It selects the seriesid attribute of
            /// every lineitem element at any depth, skips blank ids and resolves each remaining id
            /// through the series cache.
            /// </summary>
            private static IEnumerable<SeriesIdentifier> getAllSeriesFromConfig(string lineItemXml)
            {
                // ReSharper disable once PossibleNullReferenceException
                XPathNavigator nav = XmlCommon.GetNavigator(lineItemXml);

                // ReSharper disable once PossibleNullReferenceException
                XPathNodeIterator iter = nav.Select("//lineitem/@seriesid");

                while (iter.MoveNext())
                {
                    string seriesId = iter.Current.Value;
                    if (string.IsNullOrWhiteSpace(seriesId)) continue;
                    yield return seriesId.GetSeriesFromCache();
                }
                yield break;
            }
        }
    }
}
