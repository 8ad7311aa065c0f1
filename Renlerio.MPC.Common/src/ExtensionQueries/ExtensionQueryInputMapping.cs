/*
 * Binds a query input, identified by Id and of a given parameter type, to the formula that
 * supplies its value. The string constructor parses that formula text; the other takes an already
 * parsed token.
 */
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.ExtensionQueries {
	public class ExtensionQueryInputMapping {
		public ExtensionQueryInputMapping(SqlInputParameterType parameterType, string id, string sourceTokenString) {
			ParameterType = parameterType;
			Id = id;
			Source = FormulaTokenBase.Parse(sourceTokenString);
		}

		public ExtensionQueryInputMapping(SqlInputParameterType parameterType, string id, FormulaTokenBase source) {
			ParameterType = parameterType;
			Id = id;
			Source = source;
		}

		public SqlInputParameterType ParameterType { get; private set; }

		public string Id { get; private set; }

		public FormulaTokenBase Source { get; private set; }
	}
}
