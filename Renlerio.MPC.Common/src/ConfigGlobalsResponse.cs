/*
 * Builds the "globals" block attached to configurator responses from an engine graph. It reports
 * error and undo flags, the root engine's draft and lock state and a toolbar setting. When the
 * user may edit the effective configuration date at the current step, it also reports the date
 * window the graph's engines allow. A null graph, or one without a CompatEngine, leaves every
 * property at its default, and because each property ignores default values the serialized block
 * is then empty.
 */
using System;
using System.Linq;
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class ConfigGlobalsResponse
    {
        public ConfigGlobalsResponse() { }
        public ConfigGlobalsResponse(CompatEngineGraph graph)
        {
            if (graph?.CompatEngine == null) return;

            ErrorsExist = graph.EnumCompatEnginesNonOrdered().Any(e => e.HasErrors);
            CanUndo = graph.UndoHistory.Count > 0;

            UserState userState = graph.UserState;
            CompatEngine rootEngine = graph.GetRootCompatEngine();

            HideFixErrorsButton = !ExpSettings.Site.UserInterface.ToolBar.ShowFixErrorsButton;
            IsDraft = rootEngine.IsDraft;
            IsLocked = rootEngine.LockState != ConfigLockState.Unlocked;
            var effectOnDate = userState.EffectiveConfigurationDate;
            // The date window is computed only when an effective date exists and the user can edit
            // it at the root engine's current step. Otherwise ECDStartDate and ECDEndDate stay
            // null and drop out of the JSON.
            if (effectOnDate != null && effectOnDate.UserCanEditDate(userState.GetCurrentStep(rootEngine)))
            {
                // The window starts as wide as possible and narrows: a later start or an earlier
                // end always wins, so the result is the intersection of all ranges. Child ranges
                // [day 10, day 40] and [day 20, day 50] give [day 20, day 40]. If nothing narrows
                // it, the MinValue and MaxValue dates are sent.
                DateTime startDate = DateTime.MinValue;
                DateTime endDate = DateTime.MaxValue;

                var lstRelevantCatOptInfo = graph.EnumCompatEnginesFromRootToChildren()
                    .Where(e => e?.CategoryOptionInfo != null).ToList();
                foreach (var cfg in lstRelevantCatOptInfo)
                {
                    var catOptInfo = cfg.CategoryOptionInfo;
                    // Child configurations contribute their model's start and end dates. The root
                    // contributes its own valid-date range only when it has a child reference.
                    if (!cfg.IsRootConfig)
                    {
                        var modelInfo = catOptInfo.ModelInfo;
                        if (DateTime.Compare(modelInfo.StartDate, startDate) > 0)
                        {
                            startDate = modelInfo.StartDate;
                        }
                        if (DateTime.Compare(modelInfo.EndDate, endDate) < 0)
                        {
                            endDate = modelInfo.EndDate;
                        }
                    }
                    else if (catOptInfo.HasChildRef)
                    {
                        if (DateTime.Compare(catOptInfo.EarliestValidDate, startDate) > 0)
                        {
                            startDate = catOptInfo.EarliestValidDate;
                        }
                        if (DateTime.Compare(catOptInfo.LatestValidDate, endDate) < 0)
                        {
                            endDate = catOptInfo.LatestValidDate;
                        }
                    }
                }
                // ToShortDateString formats with the current thread culture, so the client
                // receives culture-dependent text.
                ECDStartDate = startDate.ToShortDateString();
                ECDEndDate = endDate.ToShortDateString();
            }
        }

        #region Properties
        [JsonProperty("error", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool ErrorsExist { get; set; }

        [JsonProperty("hideFixErrorsButton", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HideFixErrorsButton { get; set; }

        [JsonProperty("canUndo", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CanUndo { get; set; }

        [JsonProperty("draft", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsDraft { get; set; }

        [JsonProperty("locked", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsLocked { get; set; }

        [JsonProperty("startDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ECDStartDate { get; set; }

        [JsonProperty("endDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ECDEndDate { get; set; }
        #endregion
    }
}
