/*
 * Holds the formula behind a query: the formula id, kept in the base Text, plus formula text,
 * query text and formula type, all evaluated at run time. The public constructor adds the
 * "QueryFormula_" prefix to non-empty names that lack it, and Clone copies all four values through
 * the copy constructor.
 */
namespace Renlerio.TableDesigner.Support.Model
{
    public class ConfigQueryFormulaSource : ConfigTableSource
    {
        public string FormulaId { get { return Text; } }
        public string FormulaText { get; set; }
        public string QueryText { get; set; }
        public FormulaType FormulaType { get; set; }

        public const string RuntimeType = "Q";

        /// <summary>
        /// A null or empty name becomes an empty formula id, not the bare prefix.
        /// </summary>
        public ConfigQueryFormulaSource(
            string formulaName, string formulaText, string queryText = null, FormulaType formulaType = FormulaType.Text)
            : base(
            ConfigTableSourceType.QueryFormula,
            ConfigTableSourceRefreshType.RuntimeEvaluated,
            string.IsNullOrEmpty(formulaName) ? string.Empty : ConfigQuery.ToFormulaId(formulaName))
        {
            this.FormulaText = formulaText;
            this.FormulaType = formulaType;
            this.QueryText = queryText;
        }

        protected ConfigQueryFormulaSource()
            : base(ConfigTableSourceType.QueryFormula, ConfigTableSourceRefreshType.RuntimeEvaluated, null)
        {
            this.FormulaText = null;
        }

        /// <summary>
        /// The already-prefixed Text goes back through the public constructor unchanged, since
        /// ToFormulaId leaves prefixed ids as they are.
        /// </summary>
        protected ConfigQueryFormulaSource(ConfigQueryFormulaSource copySource)
            : this(copySource.Text, copySource.FormulaText, copySource.QueryText, copySource.FormulaType)
        {
        }

        public static ConfigQueryFormulaSource GetBlank(string queryId)
        {
            var source = new ConfigQueryFormulaSource(ConfigQuery.ToFormulaId(queryId), null, null, Support.FormulaType.Text);
            return source;
        }

        /// <summary>
        /// Hides the base None with an instance of this type whose Text and FormulaText are null.
        /// </summary>
        public new static ConfigQueryFormulaSource None { get; } = new ConfigQueryFormulaSource();

        /// <summary>
        /// Compares type, refresh type and the three strings ordinally; FormulaType is not part of
        /// this comparison.
        /// </summary>
        public bool Equals(ConfigQueryFormulaSource other)
        {
            return Type == other.Type
                && RefreshType == other.RefreshType
                && string.Equals(Text, other.Text, System.StringComparison.Ordinal)
                && string.Equals(FormulaText, other.FormulaText, System.StringComparison.Ordinal)
                && string.Equals(QueryText, other.QueryText, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Defers to the base comparison for any ConfigTableSource, so the typed overload above
        /// runs only when it is called directly with a ConfigQueryFormulaSource.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool mine = false;
            ConfigTableSource asConfigTableSource = obj as ConfigTableSource;
            if (asConfigTableSource != null)
                mine = base.Equals(asConfigTableSource);
            return mine;
        }

        /// <summary>
        /// A constant hash stays consistent with any Equals definition, because equal objects
        /// always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public override object Clone()
        {
            if (this == ConfigTableSource.None) return this; // Note this is a reference comparison, NOT a ConfigTableSource.Equals() comparison.
            return new ConfigQueryFormulaSource(this);
        }
    }
}
