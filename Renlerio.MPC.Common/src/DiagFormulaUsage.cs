/*
 * Extends a formula definition with where it is used: option, property, category and instance. The
 * category id can be passed in, resolved at construction, or resolved on first read from the
 * current user state's engine. GetUsage stamps a copy with a selection's client id, instance and
 * evaluated value. ReplaceText copies only the definition and location.
 */
using System;
using System.Diagnostics;
using Renlerio.MPC.Common.StateManagement;


namespace Renlerio.MPC.Common
{
    [DebuggerDisplay("{ToDebugString()}")]
    public class DiagFormulaUsage : DiagFormula
    {
        private string _catId;

        public int InstanceId { get; set; }
        public string OptionId { get; }
        public string PropId { get; }

        public DiagFormulaUsage(string optionId, string propId, string formulaId, string type, string text, bool lookupCatId = false)
            : base(formulaId, type, text)
        {
            OptionId = optionId;
            PropId = propId;
            // When lookupCatId is false, _catId stays null and CatId resolves it on first access
            // instead.
            _catId = (lookupCatId) ? getCatIdFromOption(optionId) : null;
        }
        public DiagFormulaUsage(string optionId, string propId, string formulaId, DiagFormulaType type, string text, string catId)
            : base(formulaId, type, text)
        {
            OptionId = optionId;
            PropId = propId;
            _catId = catId;
        }

        public DiagFormulaUsage(string optionId, string propId, string formulaId, string type, string text, string catId)
            : base(formulaId, type, text)
        {
            OptionId = optionId;
            PropId = propId;
            _catId = catId;
        }

        public string CatId
        {
            // A failed lookup yields an empty string, which is non-null, so the lookup runs at
            // most once per instance.
            get { return _catId ?? (_catId = getCatIdFromOption(OptionId)); }
        }

        public string FormulaId => Id;

        public string UsageDisplay {
            get { return getUsageDisplay(InstanceId); }
        }

        public string ClientId { get; private set; }

        public string Value { get; private set; }
        
        public DiagFormulaUsage GetUsage(ISelection selection, int instanceId, string value)
        {
            // Reading CatId here forces the lookup before copying, so the copy never performs it
            // again.
            return new DiagFormulaUsage(OptionId, PropId, FormulaId, Type, Text, CatId)
            {
                ClientId = selection.ClientId,
                InstanceId = instanceId,
                Value = value
            };
        }

        /// <summary>
        /// The copy leaves InstanceId at 0 and has no ClientId or Value.
        /// </summary>
        internal DiagFormulaUsage ReplaceText(string newText) => new DiagFormulaUsage(OptionId, PropId, FormulaId, Type, newText, CatId);

        private string getCatIdFromOption(string optionId)
        {
            if (string.IsNullOrWhiteSpace(optionId)) return string.Empty;
            // ReSharper disable once PossibleNullReferenceException
            CompatEngine engine = UserState.Get()?.CompatEngineGraph?.CompatEngine;

            // ReSharper disable once PossibleNullReferenceException
            return engine?.CategoryOptionInfo?.GetOptionById(optionId)?.Category.Id ?? string.Empty;
        }

        /// <summary>
        /// Overwrites InstanceId with the argument when they differ. Example: CatId Port, PropId
        /// Qty, OptionId X and instance 2 give "Port.Qty ( X #2 )", while instance 0 gives
        /// "Port.Qty ( X )".
        /// </summary>
        private string getUsageDisplay(int instanceId)
        {
            if (InstanceId != instanceId)
                InstanceId = instanceId;
            return (InstanceId > 0)
                ? $"{CatId}.{PropId} ( {OptionId} #{InstanceId} )"
                : $"{CatId}.{PropId} ( {OptionId} )";
        }

        public string ToDebugString() => $"{nameof(DiagFormulaUsage)} - {nameof(FormulaId)}: {FormulaId} - {nameof(Type)}: {Type} - Usage: {UsageDisplay}";
    }
}
