/*
 * Builds a context-free grammar whose symbol and rule lookups ignore case. Terminals come only
 * from the token types not marked Ignore, and nonterminals are created the first time they are
 * named as the start symbol, a rule's left side or a right-side item. Each rule is filed under its
 * left-hand nonterminal. Parsers read the grammar back through the start rules and the rules whose
 * first right-side symbol matches.
 */
using System.Collections.Generic;
using System.Text;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Compiler
{
	internal sealed class Cfg: IGrammar
	{
		public const char RuleDelimChar = ' ';
		private readonly CfgNonTermSymbol _startSymbol;
		public CfgNonTermSymbol StartSymbol { get { return _startSymbol; } }
		/// <summary>
		/// Rules grouped by the Value of their left-hand nonterminal, so all alternatives for one
		/// nonterminal share a list.
		/// </summary>
		private readonly CaseInsensitiveDictionary<List<CfgRule>> _rules;
		private readonly CaseInsensitiveDictionary<CfgNonTermSymbol> _nonTermSymbols;
		/// <summary>
		/// Filled only in the constructor; ignored token types never become terminals.
		/// </summary>
		private readonly CaseInsensitiveDictionary<CfgTermSymbol> _termSymbols = new CaseInsensitiveDictionary<CfgTermSymbol>();

		public Cfg(TokenType[] tokenTypes, string startSymbol)
		{
			_nonTermSymbols = new CaseInsensitiveDictionary<CfgNonTermSymbol>();
			_startSymbol = chkAddNonTermSymbol(startSymbol);
			_rules = new CaseInsensitiveDictionary<List<CfgRule>>();
			foreach(var curType in tokenTypes)
				if(!curType.Ignore) _termSymbols.Add(curType.Name, new CfgTermSymbol(curType.Name));
		}

		/// <summary>
		/// Returns one shared instance per nonterminal name and creates it on first mention, so the
		/// same object appears in every rule that names it and as the start symbol.
		/// </summary>
		private CfgNonTermSymbol chkAddNonTermSymbol(string symbolVal)
		{
			CfgNonTermSymbol symbol;
			if(_nonTermSymbols.ContainsKey(symbolVal))
			{
				symbol = _nonTermSymbols[symbolVal];
			}
			else
			{
				symbol = new CfgNonTermSymbol(symbolVal);
				_nonTermSymbols.Add(symbolVal, symbol);
			}
			return symbol;
		}

		/// <summary>
		/// rhsList is split on single spaces. An item with a leading colon names a terminal, looked
		/// up without the colon among the non-ignored token types, and any other item is a
		/// nonterminal. For example, AddRule("r1", "Expr", "Term :PLUS Term") yields Expr -&gt;
		/// Term PLUS Term.
		/// </summary>
		internal CfgRule AddRule(string ruleId, string lhs, string rhsList)
		{
			var lhsSymbol = chkAddNonTermSymbol(lhs);
			var rhsItems = rhsList.Split(RuleDelimChar);
			var rhsCount = rhsItems.Length;
			var rhsSymbols = new CfgSymbol[rhsCount];
			for(var i = 0; i < rhsCount; i++)
			{
				var item = rhsItems[i];
				if(item.StartsWith(":")) rhsSymbols[i] = GetTermSymbol(item.Substring(1));
				else
				{
					rhsSymbols[i] = chkAddNonTermSymbol(item);
				}
			}
			return addRule(ruleId, lhsSymbol, rhsSymbols);
		}

		private CfgRule addRule(string ruleId, CfgNonTermSymbol newNonTerm, CfgSymbol[] rhs)
		{
			CfgRule rule;
			var symbolVal = newNonTerm.Value;
			List<CfgRule> ruleList;
			if(_rules.ContainsKey(symbolVal))
			{
				ruleList = _rules[symbolVal];
				rule = new CfgRule(ruleId, newNonTerm, rhs);
				ruleList.Add(rule);
			}
			else
			{
				rule = new CfgRule(ruleId, newNonTerm, rhs);
				ruleList = new List<CfgRule> { rule };
				_rules.Add(symbolVal, ruleList);
			}
			return rule;
		}

		/// <summary>
		/// Returns a copy, so callers may change the list without changing the grammar.
		/// </summary>
		public List<CfgRule> GetStartRules()
		{
			return new List<CfgRule>(_rules[_startSymbol.Value]);
		}

		/// <summary>
		/// Scans every rule of every nonterminal. Split always yields at least one item, so each
		/// rule made by AddRule has a symbol at index 0.
		/// </summary>
		public List<CfgRule> GetRulesStartingWith(CfgSymbol symbol)
		{
			var resultRules = new List<CfgRule>();
			foreach(var curRuleList in _rules.Values)
			{
				foreach(var curRule in curRuleList)
				{
					if(curRule.GetRhs(0).Equals(symbol)) resultRules.Add(curRule);
				}
			}
			return resultRules;
		}

		public CfgTermSymbol GetTermSymbol(string symbolVal) { return _termSymbols[symbolVal]; }
	}

	internal sealed class CfgRule
	{
		#region member properties
		private readonly CfgSymbol[] _rhs;
		public string RuleId { get; private set; }
		public CfgNonTermSymbol Lhs { get; private set; }
		#endregion
		#region member functions
		public CfgRule(string ruleId, CfgNonTermSymbol lhs, CfgSymbol[] rhs)
		{
			RuleId = ruleId;
			Lhs = lhs;
			_rhs = rhs;
		}

		public CfgSymbol GetRhs(int index) { return _rhs[index]; }
		public int RhsLength { get { return _rhs.Length; } }
		public override string ToString()
		{
			var res = new StringBuilder(Lhs.Value);
			res.Append(" ->");
			foreach(var item in _rhs) res.Append(" " + item.Value);
			return res.ToString();
		}
		#endregion
	}

	internal sealed class CfgNonTermSymbol: CfgSymbol
	{
		public CfgNonTermSymbol(string value): base(value) { }
	}

	internal sealed class CfgTermSymbol: CfgSymbol
	{
		public CfgTermSymbol(string value): base(value) { }
	}
}
