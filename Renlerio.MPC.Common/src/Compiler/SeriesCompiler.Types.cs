using System.Collections.Generic;
using System.Text.RegularExpressions;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Compiler
{
	public sealed partial class SeriesCompiler
	{
		/// <summary>
		/// The sign prefix of a function name in a formula: matches the name without its leading
		/// "+" and "-" signs ("-SUM" gives "SUM").
		/// </summary>
		private static readonly Regex _regRemoveInsignificantPrefix = new Regex(@"[^\s+-].*", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// The hide formula of a category property (CT_CatProp.HideFormula) and its formula type.
		/// </summary>
		private sealed class PropStateFormulaData
		{
			public string FormulaId { get; set; }
			public string FormulaType { get; set; }
		}

		/// <summary>
		/// The kinds of property reference found in a formula.
		/// </summary>
		private sealed class FormulaRefInfo
		{
			public FormulaRefType RefType { get; set; }
		}

		/// <summary>
		/// Option ids by model, each model's ids kept once, in the order they were added.
		/// </summary>
		private sealed class ModelOptionList
		{
			private readonly CaseInsensitiveDictionary<UniqueDelimitedString> _options = new CaseInsensitiveDictionary<UniqueDelimitedString>();

			public void Add(string modelId, string optionId)
			{
				if (!_options.TryGetValue(modelId, out var ids))
				{
					ids = new UniqueDelimitedString();
					_options.Add(modelId, ids);
				}
				ids.Append(optionId);
			}

			public IEnumerable<KeyValuePair<string, UniqueDelimitedString>> EnumModelOptions() => _options;
		}
	}
}
