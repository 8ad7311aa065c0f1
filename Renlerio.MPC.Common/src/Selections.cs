/*
 * Tracks selections removed from a configuration and the child-configuration error state of
 * configurable selections. DeletedSelection takes a snapshot of a selection's sorted position and,
 * for a runtime category whose engine has not finished parsing, the text of its user-entered
 * property values. ConfigurableSelection holds a child CompatEngine and current and previous error
 * flags. UpdateErrorState sets the current flags, the message methods report only a change from no
 * error to error, and ResetErrorState copies current into previous. Reset and delete permissions
 * come from a "ChildBehavior" property value.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using Renlerio.MPC.Common.PropSheetAbstractions;
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;
using Renlerio.MPC.Common.Utility;
using Renlerio.Common.Configurator;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common
{
    [DebuggerDisplay("{Selection.ClientId}, {Selection.Category.CompatEngine.SeriesId}:{Selection.Category.CompatEngine.ModelId}:{Selection.Category.Id}.{Selection.Id}, {Selection.Description} (CHILD CONFIG: {Selection.ChildEngine?.Id ?? \"NONE\"})")]
    public class DeletedSelection
    {
        public DeletedSelection(Selection sel)
        {
            Selection = sel;
            SortedSelectionIndex = sel.GetSortedSelectionIndex();
            // Property values are captured only while the engine's parse is incomplete and the
            // category is a runtime one; otherwise RuntimeInputPropertyValues stays null.
            if (!sel.Category.CompatEngine.ParseComplete && sel.Category.IsRuntimeCategory)
            {
                // Keeps properties that are neither calculated nor constant, plus overridable ones
                // with an override in this selection's column, storing each one's unformatted
                // text.
                RuntimeInputPropertyValues = sel.Category.EnumProperties()
                    // Only collect Overridden or Editable Property Values
                    .Where(x => !(x.IsCalculated || x.IsConstant) || (x.IsOverridable && sel.Category.CompatEngine.Fps.HasOverrideValue(x.Row, sel.Col)))
                    .ToDictionary(x => x,
                                  y => sel.GetPropTextUnformatted(sel.Category.CompatEngine.Fps, y.Row));
            }
        }
        public Selection Selection { get; }
        public int SortedSelectionIndex { get; }
        public Dictionary<UserProperty, string> RuntimeInputPropertyValues { get; }
    }

    [DebuggerDisplay("{ClientId}, {Category.CompatEngine.SeriesId}:{Category.CompatEngine.ModelId}:{Category.Id}.{Id}, {Description} (CHILD CONFIG: {ChildEngine?.Id ?? \"NONE\"})")]
    public class ConfigurableSelection : Selection
    {
        bool _hasErrorInChildConfig;
        bool _hasErrorInConstraints;
        bool _prevHasErrorInChildConfig;
        bool _prevHasErrorInConstraints;
        internal ConfigurableSelection(UserOption opt, int instanceId, int col) : base(opt, instanceId, col) { }
        public CompatEngine ChildEngine { get; internal set; }
        /// <summary>
        /// Requires both a child engine and a non-null Id on it.
        /// </summary>
        public bool HasChildConfig => ChildEngine?.Id != null;
        internal void UpdateErrorState(EffectiveSeriesModelConstraints constraints = null)
        {
            if (ChildEngine == null)
            {
                _hasErrorInChildConfig = false;
                _hasErrorInConstraints = false;
            }
            else
            {
                _hasErrorInChildConfig = ChildEngine.HasErrors;
                // Uses the supplied constraints if given, otherwise fetches them from the engine
                // graph for this selection.
                _hasErrorInConstraints = !checkChildConstraints(constraints ?? Category.CompatEngine.Graph.GetConstraints(this));
            }
            HasChildConfigError = _hasErrorInChildConfig || _hasErrorInConstraints;
        }

        bool checkChildConstraints(Renlerio.Common.Configurator.EffectiveSeriesModelConstraints constraints)
        {
            bool success = true;
            // Passes when no constraints apply or the child engine is not in configuration;
            // otherwise the child's series and model must be allowed.
            if (constraints != null && ChildEngine.InConfiguration)
            {
                var serId = ChildEngine.SeriesId;
                var modelId = ChildEngine.ModelId;
                success = constraints.IsModelAllowed(serId, modelId);
            }
            return success;
        }
        public ChildConfigBehavior ChildConfigBehavior
        {
            get
            {
                var cbRow = Category.GetProperty("ChildBehavior")?.Row ?? -1;
                var childBehavior = ChildConfigBehavior.AllowUserCreate; // default
                // A missing property gives -1, and row 0 is also treated as absent by the > 0
                // test.
                if (cbRow > 0)
                {
                    try
                    {
                        // The cell value is converted to int and cast to the enum; None is treated
                        // as AllowUserCreate, and a conversion failure is logged while the default
                        // is kept.
                        childBehavior = (ChildConfigBehavior)Convert.ToInt32(GetPropValue(Category.CompatEngine.Fps, cbRow));
                        if (childBehavior == ChildConfigBehavior.None)
                            childBehavior = ChildConfigBehavior.AllowUserCreate;
                    }
                    catch (Exception e)
                    {
                        Log.WriteException(e, $"Unable to interpret property value for [{Category.Id}.ChildBehavior].");
                    }
                }
                return childBehavior;
            }
        }
        public bool AllowReset
        {
            get
            {
                var childBehavior = ChildConfigBehavior;
                // Reset and delete share this rule: allowed when the behavior includes
                // AllowUserCreate or the child currently violates the series or model constraints.
                return childBehavior.HasFlag(ChildConfigBehavior.AllowUserCreate) || checkAllowResetOrDeleteCondition();
            }
        }
        public bool AllowDelete
        {
            get
            {
                var childBehavior = ChildConfigBehavior;
                return childBehavior.HasFlag(ChildConfigBehavior.AllowUserCreate) || checkAllowResetOrDeleteCondition();
            }
        }
        bool checkAllowResetOrDeleteCondition()
        {
            return _hasErrorInConstraints;
        }
        /// <summary>
        /// Until this is called, a persisting error keeps producing messages, because the previous
        /// flags still read false.
        /// </summary>
        public void ResetErrorState()
        {
            _prevHasErrorInChildConfig = _hasErrorInChildConfig;
            _prevHasErrorInConstraints = _hasErrorInConstraints;
        }
        public bool HasChildConfigError { get; private set; }
        /// <summary>
        /// True when either current flag differs from the copy taken by the last ResetErrorState.
        /// </summary>
        public bool IsErrorStateChanged => _hasErrorInChildConfig != _prevHasErrorInChildConfig || _hasErrorInConstraints != _prevHasErrorInConstraints;
        public void GetConstraintErrorMessage(UIMessageSet messageSet)
        {
            if (_hasErrorInConstraints && !_prevHasErrorInConstraints)
            {
                messageSet.Add(UIMessageType.Error,
                               "Child configuration has an invalid series or model selected.",
                               Option);
            }
        }
        public void GetChildConfigErrorMessage(UIMessageSet messageSet)
        {
            if (_hasErrorInChildConfig && !_prevHasErrorInChildConfig)
            {
                messageSet.Add(UIMessageType.Error,
                               ":GEN_WRN_ERROR",
                               Option);
            }
        }
    }
}
