/*
 * Returns the session's configuration hierarchy as a tree of anonymous objects through a page
 * method. GetConfigHierarchyGraphData starts at the graph's root compat engine, and
 * buildConfigurationStructure recurses from there. Each node reports the engine's IDs and names, a
 * state string and the parent option it was reached through. Its children come from every
 * selection of every configurable category. OnLoad only places the injectable style script beside
 * the content panel.
 */
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using Renlerio.MPC.Common;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public partial class ConfigHierarchy : ConfigPageBase
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            pnlContent.Parent.Controls.Add(ConfigSurfaceHelper.GetInjectableUIStyleScript());
        }

        /// <summary>
        /// The positional true sets EnableSession, giving this static page method access to session
        /// state; the returned object is serialized to JSON for the client.
        /// </summary>
        [WebMethod(true)]
        public static Object GetConfigHierarchyGraphData()
        {
            try
            {
                var graph = UserState.Get(true).CompatEngineGraph;

                var compatEngine = graph.GetRootCompatEngine();

                // The root has no parent engine or selection, so its ParentOption comes out null.
                var json = buildConfigurationStructure(graph, null, compatEngine, null);

                return json;
            }
            catch (Exception ex)
            {
                // Any failure is logged, then rethrown with a generic message and the original
                // kept as the inner exception.
                Log.WriteException(ex, "An unexpected error occurred in GetInitialObjectRequests().");
                throw new Exception("Unable to retrieve the object information.", ex);
            }
        }

        /// <summary>
        /// One node of the hierarchy: the engine's series and model, its state, the option of the
        /// parent engine that it configures, and its child configurations, recursively.
        /// </summary>
        private static object buildConfigurationStructure(CompatEngineGraph graph, CompatEngine parentEngine, CompatEngine engine, Selection sel)
        {
            // The engine may be null when a selection has no child engine; the null-conditional
            // accesses then yield null IDs and names, state "ABSENT" and no children.
            return new
            {
                EngineId = engine?.Id,
                SeriesName = engine?.SeriesInfo?.Name,
                ModelName = engine?.CategoryOptionInfo?.ModelInfo?.Name,
                State = getConfigState(engine),
                ParentOption = getParentOption(parentEngine?.Id, sel),
                Children = getConfigChildren(graph, engine).ToArray()
            };
        }

        private static string getConfigState(CompatEngine engine)
        {
            // "ERROR" is reported only when errors exist and can be fixed; an engine with errors
            // it cannot fix reports "DEFAULT".
            if (engine?.SeriesInfo == null || engine.CategoryOptionInfo?.ModelInfo == null)
                return "ABSENT";

            if (engine.HasErrors && engine.CanFixErrors)
                return "ERROR";

            return "DEFAULT";
        }

        private static object getParentOption(string parentEngineId, Selection sel)
        {
            if (sel == null)
                return null;

            var parentOption = new
            {
                EngineId = parentEngineId,
                CategoryId = sel.Category.Id,
                CategoryDescription = sel.Category.Description,
                OptionId = sel.Id,
                OptionDescription = sel.Description,
                InstanceId = (sel.Option.SelCount > 1 ? (int?)sel.InstanceId : null),
                ClientId = sel.ClientId
            };

            return parentOption;
        }


        private static IEnumerable<object> getConfigChildren(CompatEngineGraph graph, CompatEngine engine)
        {
            // A null engine, or one without CategoryOptionInfo, yields an empty child list.
            if (engine?.CategoryOptionInfo == null) yield break;

            var cat_opt = engine.CategoryOptionInfo;

            foreach (var cat in cat_opt.EnumConfigurableCategories())
            {
                // Cast expects every selection in a configurable category to be a
                // ConfigurableSelection; any other type throws InvalidCastException during
                // enumeration.
                foreach (var sel in cat.EnumSelections().Cast<ConfigurableSelection>())
                {
                    yield return buildConfigurationStructure(graph, engine, sel.ChildEngine, sel);
                }
            }
        }
    }
}
