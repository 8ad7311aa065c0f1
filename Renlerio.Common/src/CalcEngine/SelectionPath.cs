using System;

namespace Renlerio.CalcEngine
{
    /// <summary>
    /// Addresses one value of a configuration: category, 1-based selection key and property. A path
    /// without a property key addresses the whole selection.
    /// </summary>
    [CLSCompliant(false)]
    public sealed class SelectionPath : IEquatable<SelectionPath>
    {
        /// <summary>
        /// Pseudo category holding the value of each rule formula, keyed by formula id.
        /// </summary>
        public const string RuleFormulaCategoryKey = "__RuleFormula__";

        /// <summary>
        /// Pseudo category holding the per-option rule flag property values.
        /// </summary>
        public const string RuleFlagCategoryKey = "__RuleFlag__";

        /// <summary>
        /// Prefix of the rule formula that computes an option's rule flag output.
        /// </summary>
        public const string RuleFlagFormulaPrefix = "_RF_";

        public SelectionPath(string categoryKey, int selectionKey, string propertyKey)
        {
            CategoryKey = categoryKey ?? throw new ArgumentNullException(nameof(categoryKey));
            SelectionKey = selectionKey;
            PropertyKey = propertyKey;
        }

        public string CategoryKey { get; }

        public int SelectionKey { get; }

        public string PropertyKey { get; }

        public static SelectionPath MakeForSelection(string categoryKey, int selectionKey) => new SelectionPath(categoryKey, selectionKey, null);

        /// <summary>
        /// A null or empty id gives null, so callers can test the result.
        /// </summary>
        public static SelectionPath FromRuleFormula(string ruleFormulaId) =>
            string.IsNullOrEmpty(ruleFormulaId) ? null : new SelectionPath(RuleFormulaCategoryKey, 1, ruleFormulaId);

        public static SelectionPath FromRuleFlagFormula(string optionId) => FromRuleFormula(RuleFlagFormulaPrefix + optionId);

        /// <summary>
        /// Key of an option's copy of a property, for example option "A1" and property "Price" give
        /// "A1/Price".
        /// </summary>
        public static string GetPropertyKeyForRuleFlag(string optionId, string propertyKey) => optionId + "/" + propertyKey;

        public static SelectionPath MakeForRuleFlagPropertyValue(string optionId, string propertyKey) =>
            string.IsNullOrEmpty(optionId) || string.IsNullOrEmpty(propertyKey) ? null
                : new SelectionPath(RuleFlagCategoryKey, 1, GetPropertyKeyForRuleFlag(optionId, propertyKey));

        public SelectionPath GetParent() => PropertyKey == null ? null : new SelectionPath(CategoryKey, SelectionKey, null);

        public SelectionPath ChangePropertyKey(string propertyKey) => new SelectionPath(CategoryKey, SelectionKey, propertyKey);

        public PropertyReference GetPropertyReference() => new PropertyReference(CategoryKey, PropertyKey, false);

        public bool Equals(SelectionPath other) =>
            other != null && SelectionKey == other.SelectionKey
                          && string.Equals(CategoryKey, other.CategoryKey, StringComparison.OrdinalIgnoreCase)
                          && string.Equals(PropertyKey, other.PropertyKey, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as SelectionPath);

        public override int GetHashCode() =>
            (StringComparer.OrdinalIgnoreCase.GetHashCode(CategoryKey) * 31 + SelectionKey) * 31
            + StringComparer.OrdinalIgnoreCase.GetHashCode(PropertyKey ?? string.Empty);

        public override string ToString() => $"{CategoryKey}[{SelectionKey}]" + (PropertyKey == null ? string.Empty : "." + PropertyKey);
    }
}
