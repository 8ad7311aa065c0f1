using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Rules;

namespace Renlerio.MPC.Common
{
	/// <summary>
	/// A rule premise term "F:formulaId": a formula of the property sheet's rule formula range,
	/// true when its cell holds TRUE or a number whose magnitude exceeds 0.001 (the test the
	/// engine applies to the whole range). Rules whose premise names it are in Affects.
	/// </summary>
	public sealed class RuleFormula : IRuleEvaluationElement
	{
		private readonly CompatEngine _engine;

		public RuleFormula(string id, int row, CompatEngine engine)
		{
			Id = id;
			Row = row;
			_engine = engine;
			Affects = engine.RuleMgr.CreateRuleSetRef<RuleFormula>(id, "Affects");
			AffectsDefn = engine.RuleMgr.CreateRuleSetRef<RuleFormula>(id, "AffectsDefn");
		}

		public string Id { get; }

		/// <summary>The formula's row in the property sheet.</summary>
		public int Row { get; }

		public RuleSetRef Affects { get; }

		public RuleSetRef AffectsDefn { get; }

		public bool EvaluateState(int depthCount = 0)
		{
			object val = _engine.Fps.GetArray(Row, 1, 1, 1)[0, 0];
			return !(val is FarPoint.CalcEngine.CalcError) && (val is bool b ? b : val is double d && Math.Abs(d) > 0.001);
		}

		public override string ToString() => "F:" + Id;
	}

	/// <summary>
	/// The rule formulas of an engine in property sheet row order, also found by id (ignoring
	/// case; null for an unknown id).
	/// </summary>
	public sealed class RuleFormulaCollection : IEnumerable<KeyValuePair<string, RuleFormula>>
	{
		private readonly List<RuleFormula> _formulas = new List<RuleFormula>();
		private readonly CaseInsensitiveDictionary<RuleFormula> _byId = new CaseInsensitiveDictionary<RuleFormula>();

		public int Count => _formulas.Count;

		/// <summary>The formula ids, in the order the formulas were added.</summary>
		public IEnumerable<string> Keys => _formulas.Select(f => f.Id);

		public RuleFormula this[int index] => _formulas[index];

		public RuleFormula this[string id] => id != null && _byId.TryGetValue(id, out var f) ? f : null;

		public void Add(RuleFormula formula)
		{
			_byId[formula.Id] = formula;
			_formulas.Add(formula);
		}

		public IEnumerator<KeyValuePair<string, RuleFormula>> GetEnumerator()
		{
			foreach (var f in _formulas)
				yield return new KeyValuePair<string, RuleFormula>(f.Id, f);
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
