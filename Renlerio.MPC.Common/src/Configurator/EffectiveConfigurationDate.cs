using Renlerio.Common.Configurator;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Renlerio.MPC.Common.Configurator
{
    /// <summary>
    /// Represents the global setting for configuration date.  This includes a <see cref="CalcDate"/> and a
    /// <see cref="UserState.UserAllowsModelTimeTravel">time-travel</see>-related <see cref="UserDate"/>.  The
    /// <see cref="CalcDate"/> represents the most recent change to a model.  When points in the past are allowed
    /// to be viewed and editable by the user, setting <see cref="UserDate"/> to such a time facilitates this.
    /// This class makes no attempt to synchronize access; <see cref="UserState"/> contains any necessary synchronization
    /// lock.
    /// </summary>
    /// Scenarios:
    /// 1. New Engine (user state is null).
    ///     a. Select series.  reset(series) when the series changes.  reset() when effective config date stuff is reset.
    ///     b. Select model.  InitForMerge(model) when series changes.
    /// 2. InitObject(model)
    ///     a. Selecting a model configuration.
    ///     b. Loading shared configuration.
    /// 3. Explicit set of new date.
    /// 4. Reset date - use settings value.
    /// 
    public sealed class EffectiveConfigurationDate
    {
        /// <summary>
        /// Supplied or fetched from the current user state; all date logic reads time zone and
        /// config context from it.
        /// </summary>
        private readonly UserState _state;
        private SeriesIdentifier _series;
        private List<PublishSetInfo> _allowedPublishSets;

        // constructor 1a.
        public EffectiveConfigurationDate(UserState state = null)
        {
            _state = state ?? UserState.Get(postAccess: true);
            reset();
        }

        // constructor 2a,2b
        internal EffectiveConfigurationDate(ModelIdentifier model, UserState state = null)
        {
            _state = state ?? UserState.Get(postAccess: true);
            InitForEdit(model);
        }

        private void reset(SeriesIdentifier series = null)
        {
            _series = series;
            CalcDate = DateTime.MinValue;
            Settings = series == null ? null : MasterCacheUtil.GetPublishSetInfo(series).EffectiveConfigDateSettings;

            // only reset Override if loading for new configuration engine.  Series not selected during edit, so ignore
            // that case.
            if (series == null || !isOverrideAllowed(Settings.Behavior))
                UserDate = null;

            // Cached allowed publish sets are cleared only on a full reset; changing series keeps
            // them.
            if (series == null)
                _allowedPublishSets = null;
        }

        /// <summary>Prep config date for use with configuration engine for series selection</summary>
        /// <seealso cref="ConfigurationLoader.ResetConfig"/>
        public void Reset() => reset();

        /// <summary>Initialize date for configuration engine for editing - compute needed date.
        /// Unlike InitForNew, this call is stateful - the passed in user date is expected to persist
        /// until reset.</summary>
        public void InitForEdit(ModelIdentifier model, DateTime? userDate = null)
        {
            reset(model);
            // Computed once here rather than on each read, since the calculation depends on
            // context and time zone.
            CalcDate = determineCalcDate(model, Settings);
            if (userDate.HasValue)
            {
                UserDate = userDate;
            }
        }

        /// <summary>Initialize date for configuration engine for new selection</summary>
        public void InitForNew(SeriesIdentifier series)
        {
            // Reselecting the current series keeps the existing dates, including any user
            // override.
            if (checkSeriesEquivalency(series))
                return;

            reset(series);
            CalcDate = determineCalcDate(series, Settings);
        }

        public bool IsInitialized => _series != null;

        /// <summary>
        /// A user override always wins over the calculated date.
        /// </summary>
        public DateTime EffectiveConfigDate => UserDate ?? CalcDate;

        public DateTime CalcDate { get; set; }

        public bool HasOverrideDate => UserDate.HasValue;

        public DateTime? UserDate { get; set; }

        public ConfigDateSettings Settings { get; private set; }

        /// <summary>Reload configuration - consider behavior change for config date.
        /// This may also set the requestor date in the new configuration engine.</summary>
        public static void ReloadConfig(CompatEngine eng, bool startOver = false)
        {
            // Only the root configuration reloads; child engines return without change.
            if (!eng.IsRootConfig)
                return;

            if (eng.UserState.UserAccess.CanEdit())
            {
                // removed unused child configs.  That is, child configs that have effective date
                // going back in time.  This means some options that are available now may not be
                // available at the time the configuration was created.
                removeInvalidChildConfigsByDate(eng, eng.UserState.EffectiveConfigurationDate.EffectiveConfigDate);
            }

            // this will create a blank config while retaining the user state info (e.g. effective config
            // date, configuration context, etc).
            if (startOver)
            {
                eng.Graph.ReInitCompatEngine(ReinitializeAction.GoToConfigure);
            }
            else
            {
                string lineItemXml = new Documents.Configuration(eng).GetLineItemXml(Documents.ConfigurationOptions.PreserveNewState);
                eng.ReloadConfiguration(lineItemXml, true, false);
            }
        }

        private static void removeInvalidChildConfigsByDate(CompatEngine eng, DateTime date)
        {
            // Nullable copy because the model check takes the date by ref and may adjust it for
            // the following selections.
            var effectiveConfigDate = (DateTime?)date;
            var userState = eng.UserState;
            var graph = eng.Graph;
            // Collected into an array first because removing engines would otherwise alter the
            // enumeration being walked.
            var selections = graph.EnumCompatEnginesFromChildrenToRoot()
                .Where(e => e.Fps != null && !e.IsRootConfig)
                .Select(e => graph.GetParentSelection(e))
                .ToArray();
            foreach (var sel in selections)
            {
                var modelInfo = sel.ChildEngine.CategoryOptionInfo.Model;
                if (!MasterCacheUtil.IsModelConfigurableByDate(modelInfo, ref effectiveConfigDate, userState))
                {
                    graph.RemoveCompatEngine(sel);
                }
            }
        }

        private bool isOverrideAllowed(ConfigDateBehavior behavior)
        {
            return behavior.HasFlag(ConfigDateBehavior.AllowUserOverride) ||
                behavior.HasFlag(ConfigDateBehavior.IntegratorDetermineUserOverride) && _state.ConfigContext.AllowUserDateOverride;
        }

        /// <summary>
        /// Resolved lazily and cached until a full reset, since it scans every publish set.
        /// </summary>
        private IEnumerable<PublishSetInfo> allowedPublishSets => _allowedPublishSets ?? (_allowedPublishSets = resolveAllowedPublishSets().ToList());

        public IList<(PublishSetInfo PublishSet, DateTime CalcDate)> GetPublishSetEffectiveDateInfo()
        {
            var list = new List<(PublishSetInfo PublishSet, DateTime CalcDate)>();
            foreach (var psi in allowedPublishSets)
            {
                list.Add((psi, determineCalcDate(psi.Identifier, psi.EffectiveConfigDateSettings)));
            }
            return list;
        }

        public bool UserCanEditDate(ConfigStep step)
        {
            if (step == ConfigStep.SelectModel || step == ConfigStep.Configure)
            {
                return isOverrideAllowed(Settings.Behavior);
            }
            else if (step == ConfigStep.SelectSeries)
            {
                return allowedPublishSets.Any(psi => isOverrideAllowed(psi.EffectiveConfigDateSettings.Behavior));
            }
            return false;
        }

        private bool checkSeriesEquivalency(SeriesIdentifier series)
        {
            return series.Equals(_series);
        }

        // since timezone shift happens so often, complicated calc shouldn't happen except at init.
        private DateTime determineCalcDate(PublishSetIdentifier publishSet, ConfigDateSettings settings)
        {
            // determine the date to use for the user for series...
            var behavior = settings.Behavior;
            // An inbound property date is used only if present and parseable; otherwise the user's
            // current local date applies.
            if (behavior.HasFlag(ConfigDateBehavior.UseInboundProperty))
            {
                // if configured to use inbound property, look for the property value...
                if (_state.ConfigContext.TryGetContextVariable(settings.InboundPropId, publishSet, out var context) 
                        && DateTime.TryParse(context.Item2, null, DateTimeStyles.AssumeLocal, out var inboundDate))
                {
                    DateTime effectiveDate = behavior.HasFlag(ConfigDateBehavior.InvariantEffectiveDate)
                        ? DateTime.SpecifyKind(inboundDate, DateTimeKind.Utc)
                        : GetDate(_state.TimeZone, inboundDate);
                    return effectiveDate;
                }
            }
            return GetDate(_state.TimeZone);
        }

        private IEnumerable<PublishSetInfo> resolveAllowedPublishSets()
        {
            var constraints = _state.CompatEngineGraph.Constraints;
            foreach (var psi in MasterCacheUtil.GetPublishSets())
            {
                if (psi.EnumSeriesInfo(_state.UILanguageCulture)
                        .Where(s => s.NestType == NestType.Standalone || s.NestType.HasFlag(NestType.Child))
                        .Any(s => constraints.IsSeriesAllowed(s.SeriesIdentifier.SeriesId)))
                {
                    yield return psi;
                }
            }
        }

        internal static DateTime GetDate(TimeZoneInfo timeZone, DateTime? date = null)
        {
            // Keeps only the user's local calendar day and labels it UTC, so time of day never
            // affects the result.
            var localDate = DateTimeUtil.GetUserLocalDateTime(date ?? DateTime.UtcNow, timeZone).Date;
            return DateTime.SpecifyKind(localDate, DateTimeKind.Utc);
        }

        public static DateTime EvalDate(string dateString, DateTime? defaultValue, UserState userState = null)
        {
            // Parses invariant-culture text as UTC and keeps the date only; on failure uses the
            // default, else today in the user's time zone.
            return DateTime.TryParse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt)
                ? DateTime.SpecifyKind(dt.Date, DateTimeKind.Utc)
                : defaultValue ?? DateTime.SpecifyKind(DateTimeUtil.GetUserLocalDateTime(DateTime.UtcNow, (userState ?? UserState.Get(postAccess: true)).TimeZone).Date, DateTimeKind.Utc);
        }
    }

    public class ConfigDateSettings
    {
        public ConfigDateSettings(ConfigDateBehavior behavior, string inboundPropId)
        {
            Behavior = behavior;
            InboundPropId = inboundPropId;

            // default to cur date user override allowed if none specified
            if ((Behavior & ConfigDateBehavior.ChangeBehaviorMask) == 0)
            {
                Behavior |= ConfigDateBehavior.ChangeBehavior_Default;
            }
        }

        public ConfigDateBehavior Behavior { get; }

        public string InboundPropId { get; }
    }
}
