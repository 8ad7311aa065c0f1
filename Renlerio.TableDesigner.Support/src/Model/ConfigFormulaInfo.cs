/*
 * Immutable record of one formula: its name, formula text, query text, formula type and runtime
 * type, all set once by the constructor and exposed through get-only properties.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.Util;

namespace Renlerio.TableDesigner.Support.Model {
    public sealed class ConfigFormulaInfo {
        /// <summary>
        /// Shared instance with all three strings null, FormulaType.Text and RuntimeType.None;
        /// since it is one static object, callers can test for it by reference.
        /// </summary>
        public static ConfigFormulaInfo Empty { get; } = new ConfigFormulaInfo(null, null, null, FormulaType.Text, RuntimeType.None);

        public ConfigFormulaInfo(string formulaName, string formulaText, string queryText,
            FormulaType formulaType, RuntimeType runtimeType) {
            FormulaName = formulaName;
            FormulaText = formulaText;
            QueryText = queryText;
            FormulaType = formulaType;
            RuntimeType = runtimeType;
        }

        public string FormulaName { get; }
        public string FormulaText { get; }
        public string QueryText { get; }
        public FormulaType FormulaType { get; }
        public RuntimeType RuntimeType { get; }
    }
}
