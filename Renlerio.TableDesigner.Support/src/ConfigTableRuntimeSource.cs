/*
 * Describes a table source whose rows come from a formula evaluated at runtime. It fixes the
 * source kind and the refresh kind, and keeps the formula's name in the inherited Text with a
 * fixed prefix. The static helpers convert between that prefixed formula id and the bare query id.
 * The copy constructor relies on the constructor not prefixing an already prefixed name twice. A
 * shared None instance stands for "no source", and Clone hands it back rather than copying it.
 */
using System;

namespace Renlerio.TableDesigner.Support.Model
{
    public class ConfigTableRuntimeSource : ConfigTableSource
    {
        /// <summary>
        /// The name is normalized before it reaches the base: "Sales" becomes
        /// "RuntimeListFormula_Sales", an already prefixed name is kept as is, and null or empty
        /// becomes string.Empty.
        /// </summary>
        public ConfigTableRuntimeSource(string formulaName, string formulaText, string queryText = null, FormulaType formulaType = FormulaType.Text)
            : base(ConfigTableSourceType.RuntimeFormula, 
                   ConfigTableSourceRefreshType.RuntimeEvaluated, 
                   string.IsNullOrEmpty(formulaName) ? string.Empty : (!formulaName.StartsWith(FormulaIdPrefix) ? (FormulaIdPrefix + formulaName) : formulaName))
        {
            FormulaText = formulaText;
            FormulaType = formulaType;
            QueryText = queryText;
        }

        protected ConfigTableRuntimeSource()
            : base(ConfigTableSourceType.RuntimeFormula, ConfigTableSourceRefreshType.RuntimeEvaluated, null)
        {
            FormulaText = null;
            FormulaType = FormulaType.Text;
            QueryText = null;
        }

        /// <summary>
        /// Passing the already prefixed Text back through the public constructor does no harm,
        /// because a prefixed name is not prefixed again.
        /// </summary>
        protected ConfigTableRuntimeSource(ConfigTableRuntimeSource copySource)
            : this(copySource.Text, copySource.FormulaText, copySource.QueryText, copySource.FormulaType)
        {
        }

        public static ConfigTableSource None { get; } = new ConfigTableRuntimeSource();

        public string FormulaText { get; set; }
        public string QueryText { get; set; }
        public FormulaType FormulaType { get; set; }

        #region Formula Id Methods

        public const string FormulaIdPrefix = "RuntimeListFormula_";

        public static string ToFormulaId(string queryId)
        {
            // Example: "Sales" and "RuntimeListFormula_Sales" both give
            // "RuntimeListFormula_Sales"; null gives the bare prefix, since concatenating null
            // adds nothing.
            return (IsFormulaId(queryId)) ? queryId : (FormulaIdPrefix + queryId);
        }

        public static string ToQueryId(string formulaId)
        {
            // Strips only a leading prefix: "RuntimeListFormula_Sales" gives "Sales", while
            // "Sales" or null come back unchanged.
            return (IsFormulaId(formulaId)) ? formulaId.Substring(FormulaIdPrefix.Length) : formulaId;
        }

        public static bool IsFormulaId(string formulaName)
        {
            return !string.IsNullOrEmpty(formulaName) && formulaName.StartsWith(FormulaIdPrefix);
        }

        #endregion

        #region Equality

        public bool Equals(ConfigTableRuntimeSource other)
        {
            return Type == other.Type &&
                RefreshType == other.RefreshType &&
                string.Equals(Text, other.Text, StringComparison.Ordinal) &&
                string.Equals(FormulaText, other.FormulaText, StringComparison.Ordinal) &&
                string.Equals(QueryText, other.QueryText, StringComparison.Ordinal);
        }

        public override bool Equals(Object obj)
        {
            bool isEqual = false;

            var configTableSource = obj as ConfigTableSource;
            if (configTableSource != null)
            {
                isEqual = base.Equals(configTableSource);
            }

            return isEqual;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        #endregion

        public override object Clone()
        {
            // Cloning either None sentinel yields this class's None by reference instead of a new
            // object; any other instance is copied through the copy constructor.
            return ((object)this != (object)None && (object)this != (object)ConfigTableSource.None) ?
                    new ConfigTableRuntimeSource(this) : ConfigTableRuntimeSource.None;
        }
    }
}
