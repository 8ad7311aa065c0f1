using System;
using System.Collections.Generic;
using Renlerio.CalcEngine.Formulas;
using Renlerio.CalcEngine.Formulas.Parsing;

namespace Renlerio.CalcEngine.Context
{
    /// <summary>
    /// What the engine knows of a property key: the type its calculated values are stored as.
    /// </summary>
    public class PropertyContext
    {
        public Type Type { get; set; }
    }

    /// <summary>
    /// Property contexts by property key, ignoring case.
    /// </summary>
    public class PropertyContextLookup : Dictionary<string, PropertyContext>
    {
        public PropertyContextLookup() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>
    /// A property whose value a formula computes.
    /// </summary>
    [CLSCompliant(false)]
    public class PropertyBinding
    {
        public PropertyReference PropRef { get; set; }

        public override string ToString() => PropRef?.ToString();
    }

    /// <summary>
    /// A formula and the properties it computes. With RuleFlagIds set, the formula is evaluated for
    /// that option: its references to the category (or relative ones) read the option's rule flag
    /// property values.
    /// </summary>
    [CLSCompliant(false)]
    public class FormulaRecord
    {
        public string Code { get; set; }

        public bool IsDebug { get; set; }

        public List<PropertyBinding> BoundProperties { get; set; } = new List<PropertyBinding>();

        public (string CategoryId, string OptionId)? RuleFlagIds { get; set; }

        /// <summary>
        /// The parse error of Code, null when it parsed.
        /// </summary>
        public string ParseError { get; internal set; }

        internal FormulaTree Tree { get; set; }
    }

    /// <summary>
    /// Formula records by formula id.
    /// </summary>
    [CLSCompliant(false)]
    public class FormulaRecordLookup : Dictionary<string, FormulaRecord>
    {
        public FormulaRecordLookup() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>
    /// Everything a calculation engine needs of one series: its property types, formulas, the
    /// hook that rewrites parsed formulas and the executor of the external (custom) functions.
    /// </summary>
    [CLSCompliant(false)]
    public class ConfigContext
    {
        public string Id { get; set; }

        public DateTime PublishDate { get; set; }

        public PropertyContextLookup Properties { get; set; } = new PropertyContextLookup();

        /// <summary>
        /// Set by ICalculationEngine.Initialize/InitializeFormulas.
        /// </summary>
        public FormulaRecordLookup Formulas { get; set; }

        public IFormulaParseModifier FormulaParseModifier { get; set; }

        public IExternalFunctionExecutor ExternalFunctions { get; set; }
    }
}
